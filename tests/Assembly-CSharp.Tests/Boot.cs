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
    /// Frames enough for an attack of the host's actors to play its half-second animation through.
    /// </summary>
    public const int AttackFrames = 35;

    /// <summary>
    /// addToScene runs before the first frame, so what it makes is in the scene the component
    /// store is built from.
    /// </summary>
    public static void Scene(Action addToScene = null)
    {
        NewDataFolder();
        BootScene.Build();
        if (addToScene != null)
        {
            addToScene();
        }
        PlayerLoop.RunFrame();
    }

    /// <summary>
    /// An empty scene and a data folder of its own, as the app finds them before it boots.
    /// </summary>
    public static void NewDataFolder()
    {
        PlayerLoop.Reset();
        string dataFolder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
        Environment.SetEnvironmentVariable("GAME_DATA_PATH", dataFolder);
    }

    /// <summary>
    /// A prefab component on an object of its own under parent. An archive prefab is named for
    /// the component store and listed where the store finds it.
    /// </summary>
    public static T Prefab<T>(string name, Transform parent, TestPrefabList list) where T : Component
    {
        T component = new GameObject(name).AddComponent<T>();
        component.transform.SetParent(parent, false);
        AssemblyCSharp.ArchivePrefabComponent archivePrefab = component as AssemblyCSharp.ArchivePrefabComponent;
        if (archivePrefab != null)
        {
            archivePrefab.PrefabId = name;
            list.Prefabs.Add(component);
        }
        return component;
    }

    /// <summary>
    /// A new gauntlet's first level with the host's player on it, and an inactive holder for the
    /// test's prefabs, made after the level's scene has loaded so the load leaves it be.
    /// </summary>
    public static Player Gauntlet(out Transform prefabs)
    {
        Scene();
        Game.Instance.NewGame(AssemblyCSharp.GameSettings.Mode.Gauntlet);
        prefabs = new GameObject("TestPrefabs").transform;
        prefabs.gameObject.SetActive(false);
        return Player.GetPlayer(Player.Index.One);
    }

    /// <summary>
    /// What the action logs.
    /// </summary>
    public static string LogOf(Action action)
    {
        TextWriter stdout = Console.Out;
        StringWriter log = new StringWriter();
        Console.SetOut(log);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(stdout);
        }
        return log.ToString();
    }

    public static void Frames(int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerLoop.RunFrame();
        }
    }
}
