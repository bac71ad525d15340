/*
 * Checks the collection, random-number, string and angle helpers on small inputs whose results are
 * traced in the assertions.
 */
using System.Collections.Generic;
using AssemblyCSharp;
using Xunit;

public class ExtensionsTests
{
    [Fact]
    public void RemoveAtSwapLastMovesTheLastEntryIntoTheGap()
    {
        var list = new List<string> { "a", "b", "c", "d" };
        Assert.Equal("b", list.RemoveAtSwapLast(1));
        // The last entry "d" fills index 1, so the order after the gap is not kept.
        Assert.Equal(new[] { "a", "d", "c" }, list);
        Assert.Equal("c", list.RemoveLast());
        Assert.Null(new List<string>().First());
    }

    [Fact]
    public void EquivalentComparesWithOrOutOfOrder()
    {
        var list = new List<int> { 1, 2, 3 };
        Assert.True(list.Equivalent(new List<int> { 3, 2, 1 }, false));
        Assert.False(list.Equivalent(new List<int> { 3, 2, 1 }, true));
        Assert.False(list.Equivalent(null, false));
        // An empty list counts as equivalent to null, while a non-empty one does not.
        Assert.True(new List<int>().Equivalent(null, true));
    }

    [Fact]
    public void RandomNextIncludesBothEnds()
    {
        var rand = new System.Random(5);
        var seen = new HashSet<int>();
        for (int i = 0; i < 200; i++)
        {
            seen.Add(RandomExtensions.Next(rand, 2, 4));
        }
        Assert.Equal(new HashSet<int> { 2, 3, 4 }, seen);
        // When the maximum is below the minimum, the minimum (6) comes back.
        Assert.Equal(6, RandomExtensions.Next(rand, 6, 1));
    }

    [Fact]
    public void WhitespaceAndAngleWrap()
    {
        Assert.True("  \t".IsNullOrWhitespace());
        Assert.False(" x ".IsNullOrWhitespace());
        // Wrap brings angles into range: -30 becomes 330, and 725 minus two full turns becomes 5.
        Assert.Equal(330f, Angle.Wrap(-30f));
        Assert.Equal(5f, Angle.Wrap(725f));
    }
}
