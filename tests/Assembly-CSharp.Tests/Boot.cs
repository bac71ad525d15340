using System;
using System.IO;
using UnityEngine;
using Xunit;

// The engine stand-in keeps one scene for the process, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Clears the scene and builds the boot scene the way the host does, then runs the first frame.
/// </summary>
static class Boot
{
    /// <summary>
    /// addToScene runs before the first frame, so what it makes is in the scene the component
    /// store is built from.
    /// </summary>
    public static void Scene(Action addToScene = null)
    {
        PlayerLoop.Reset();
        string dataFolder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", dataFolder);
        BootScene.Build();
        if (addToScene != null)
        {
            addToScene();
        }
        PlayerLoop.RunFrame();
    }

    public static void Frames(int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerLoop.RunFrame();
        }
    }
}
