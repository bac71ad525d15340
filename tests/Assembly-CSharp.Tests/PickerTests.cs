/*
 * Tests a weighted random picker whose draws are made repeatable by a seeded generator. Entries
 * carry integer weights, Choose draws in proportion to them, its remove flag takes the drawn entry
 * out, and RemoveAt fills the hole with the last entry. Every test builds its picker through
 * newPicker so that Initialize runs before any Add.
 */
using System.Collections.Generic;
using AssemblyCSharp;
using Xunit;

public class PickerTests
{
    static Picker<string> newPicker(int seed)
    {
        var picker = new Picker<string>();
        // The second argument is the value Choose hands back when there is nothing left to draw.
        picker.Initialize(new System.Random(seed), "none", new List<string>(), new List<int>(), null);
        return picker;
    }

    [Fact]
    public void ChooseFollowsTheWeights()
    {
        var picker = newPicker(1);
        picker.Add("rare", 1);
        picker.Add("common", 9);
        // A weight of 0 leaves the entry out of NumChoices, so it can never be drawn.
        picker.Add("never", 0);
        Assert.Equal(2, picker.NumChoices);

        int common = 0;
        for (int i = 0; i < 1000; i++)
        {
            string pick;
            Assert.True(picker.Choose(out pick));
            Assert.NotEqual("never", pick);
            if (pick == "common")
            {
                common++;
            }
        }
        // Weights 9 out of 10 give about 900 "common" picks in 1000 draws, and the range allows
        // for spread.
        Assert.InRange(common, 850, 950);
    }

    [Fact]
    public void ChooseWithRemoveEmptiesThePickerThenFails()
    {
        var picker = newPicker(2);
        picker.Add("a", 3);
        picker.Add("b", 1);

        var seen = new HashSet<string>();
        string pick;
        Assert.True(picker.Choose(out pick, true));
        seen.Add(pick);
        Assert.True(picker.Choose(out pick, true));
        seen.Add(pick);
        Assert.Equal(new HashSet<string> { "a", "b" }, seen);

        // With both entries removed, Choose fails and puts out the "none" default set in
        // newPicker.
        Assert.False(picker.Choose(out pick));
        Assert.Equal("none", pick);
    }

    [Fact]
    public void RemoveAtSwapsInTheLastEntryAndKeepsTheTotal()
    {
        var picker = newPicker(3);
        picker.Add("a", 5);
        picker.Add("b", 1);
        picker.Add("c", 1);

        // Removing index 0 from [a, b, c] moves "c" into slot 0 and leaves [c, b].
        picker.RemoveAt(0);
        Assert.Equal("c", picker[0]);
        Assert.Equal("b", picker[1]);
        // Index 7 is past the end, and the count stays at 2.
        picker.RemoveAt(7);
        Assert.Equal(2, picker.NumChoices);

        // With "a" and its weight gone, the draws split between the two weight-1 entries.
        var counts = new Dictionary<string, int> { { "b", 0 }, { "c", 0 } };
        string pick;
        for (int i = 0; i < 200; i++)
        {
            picker.Choose(out pick);
            counts[pick]++;
        }
        Assert.InRange(counts["b"], 70, 130);
    }
}
