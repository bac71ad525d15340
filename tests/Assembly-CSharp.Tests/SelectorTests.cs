/*
 * Checks that the theme selector favours themes it has not used lately. It records two manual
 * picks, saves its history through an Archive, then loads that history into 300 fresh selectors
 * and counts what each one picks. After Clear the saved history is empty and the three themes come
 * up about equally. countPicks seeds its Random with 1, so the counts are the same on every run.
 */
using System.Collections.Generic;
using System.IO;
using AssemblyCSharp;
using UnityEngine;
using Xunit;

public class SelectorTests
{
    /// <summary>
    /// Returns crypt, forest and mines in that order, so the test's choices[0] and choices[1] are
    /// crypt and forest.
    /// </summary>
    static List<LocationTheme> themes()
    {
        var holder = new GameObject("Themes");
        var list = new List<LocationTheme>();
        foreach (string id in new[] { "crypt", "forest", "mines" })
        {
            LocationTheme theme = new GameObject(id).AddComponent<LocationTheme>();
            theme.PrefabId = id;
            theme.transform.parent = holder.transform;
            list.Add(theme);
        }
        return list;
    }

    static byte[] save(LocationThemeSelector selector)
    {
        var stream = new MemoryStream();
        Assert.True(selector.Transfer(new Archive(Archive.Mode.Write, stream, ArchiveComponentStore.Instance, Archive.Flag.None)));
        return stream.ToArray();
    }

    /// <summary>
    /// One pick each from 300 selectors loaded from the same saved history.
    /// </summary>
    static Dictionary<string, int> countPicks(byte[] history, List<LocationTheme> choices)
    {
        var counts = new Dictionary<string, int> { { "crypt", 0 }, { "forest", 0 }, { "mines", 0 } };
        var rand = new System.Random(1);
        for (int i = 0; i < 300; i++)
        {
            // A fresh selector for each pick means every pick starts from the saved history, not
            // from the picks before it.
            LocationThemeSelector selector = new GameObject("Selector").AddComponent<LocationThemeSelector>();
            Assert.True(selector.Transfer(new Archive(Archive.Mode.Read, new MemoryStream(history), ArchiveComponentStore.Instance, Archive.Flag.None)));
            counts[selector.SelectPrefab(rand, choices).PrefabId]++;
            Object.DestroyImmediate(selector.gameObject);
        }
        return counts;
    }

    [Fact]
    public void RecentlyUsedPrefabsComeUpLessOften()
    {
        List<LocationTheme> choices = null;
        Boot.Scene(() => choices = themes());
        LocationThemeSelector selector = new GameObject("Selector").AddComponent<LocationThemeSelector>();
        selector.ManualPick(choices[0]);
        // The pause gives the two picks different times, so crypt is strictly the older one.
        System.Threading.Thread.Sleep(2);
        selector.ManualPick(choices[1]);

        // Weights: crypt (older) 5, forest (newest) 1, never used mines 149.
        Dictionary<string, int> counts = countPicks(save(selector), choices);
        // Mines holds 149 of the 155 weight, so about 300 × 149 / 155 ≈ 288 picks; after Clear
        // each theme has a third, about 100.
        Assert.InRange(counts["mines"], 270, 299);
        Assert.True(counts["crypt"] > counts["forest"]);

        selector.Clear();
        Assert.InRange(countPicks(save(selector), choices)["mines"], 70, 130);
    }
}
