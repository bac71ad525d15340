using System.Collections.Generic;
using System.IO;
using AssemblyCSharp;
using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void HostBootsToTheTitle()
    {
        PlayerLoop.Reset();
        TextWriter stdout = System.Console.Out;
        StringWriter log = new StringWriter();
        System.Console.SetOut(log);
        Assert.Equal(0, Program.Run(new string[0], new StringReader("\n\n")));
        System.Console.SetOut(stdout);
        Assert.DoesNotContain("Error:", log.ToString());

        Assert.NotNull(AppServices.Instance);
        Assert.NotNull(Director.Instance);
        Assert.NotNull(Game.Instance);
        Assert.False(Game.IsPlaying);
        Assert.Same(EventScheduler.Instance, Object.FindObjectsOfType(typeof(EventScheduler))[0]);
        Assert.Single(Object.FindObjectsOfType(typeof(EventScheduler)));
        Assert.Single(Object.FindObjectsOfType(typeof(PickerManager)));
        Assert.Equal(2, Program.Run(new[] { "nonsense" }, new StringReader("")));
    }

    class CountingSystem : MonoBehaviour, IPrefabSystem
    {
        public int Created;

        public void OnSystemCreated()
        {
            Created++;
        }
    }

    [Fact]
    public void InstanceSystemParentsTheCloneAndTellsItOnce()
    {
        Boot.Scene();
        var holder = new GameObject("Holder");
        holder.SetActive(false);
        CountingSystem prefab = holder.AddComponent<CountingSystem>();

        CountingSystem system = PrefabSystem.InstanceSystem(prefab, Director.Instance.gameObject);

        Assert.Equal(1, system.Created);
        Assert.Equal(0, prefab.Created);
        Assert.Same(Director.Instance.transform, system.transform.parent);
    }

    [Fact]
    public void PooledPickersAreReusedAndAvoidWhatTheyAreAskedTo()
    {
        Boot.Scene();
        Picker<string> picker = PickerManager.Instance.NewPicker<string>(new System.Random(1), null);
        picker.Add("a");
        picker.Free();
        Picker<string> again = PickerManager.Instance.NewPicker<string>(new System.Random(1), null);
        Assert.Same(picker, again);
        Assert.Equal(0, again.NumChoices);

        var list = new List<string> { "a", "b" };
        var rand = new System.Random(3);
        for (int i = 0; i < 20; i++)
        {
            Assert.Equal("b", list.Random(rand, "a"));
        }
    }
}
