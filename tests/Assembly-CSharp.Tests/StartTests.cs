/*
 * Boots the program with no arguments and two blank input lines, expecting exit code 0, no logged
 * error, the main singletons in place with one EventScheduler and one PickerManager, and exit code
 * 2 for an unknown argument.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void HostBootsToTheTitle()
    {
        PlayerLoop.Reset();
        Assert.DoesNotContain("Error:", Boot.LogOf(() => Assert.Equal(0, Program.Run(new string[0], new StringReader("\n\n")))));

        Assert.NotNull(AppServices.Instance);
        Assert.NotNull(Director.Instance);
        Assert.NotNull(Game.Instance);
        Assert.False(Game.IsPlaying);
        Assert.Same(EventScheduler.Instance, Object.FindObjectsOfType(typeof(EventScheduler))[0]);
        Assert.Single(Object.FindObjectsOfType(typeof(EventScheduler)));
        Assert.Single(Object.FindObjectsOfType(typeof(PickerManager)));
        Assert.Equal(2, Program.Run(new[] { "nonsense" }, new StringReader("")));
    }
}
