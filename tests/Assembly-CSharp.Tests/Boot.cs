using System;
using System.Collections.Generic;
using System.IO;
using AssemblyCSharp;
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
    /// Input lines that play a new story's intro cinematic through, until the town takes input.
    /// </summary>
    public const string StoryIntro = "wait 100\ntap 10 10\nwait 100\ntap 10 10\nwait 100\ntap 10 10\nwait 100\ntap 10 10\nwait 200\n";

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
    /// An inactive holder for a test's prefabs, so they don't wake.
    /// </summary>
    public static Transform NewPrefabs()
    {
        Transform prefabs = new GameObject("TestPrefabs").transform;
        prefabs.gameObject.SetActive(false);
        return prefabs;
    }

    /// <summary>
    /// A prefab component on an object of its own under parent. With a list, an archive prefab is
    /// named for the component store and listed where the store finds it.
    /// </summary>
    public static T Prefab<T>(string name, Transform parent, TestPrefabList list = null) where T : Component
    {
        T component = new GameObject(name).AddComponent<T>();
        component.transform.SetParent(parent, false);
        ArchivePrefabComponent archivePrefab = component as ArchivePrefabComponent;
        if (archivePrefab != null && list != null)
        {
            archivePrefab.PrefabId = name;
            list.Prefabs.Add(component);
        }
        return component;
    }

    /// <summary>
    /// A skill prefab under parent that costs nothing and hits with the first damage type.
    /// </summary>
    public static T Skill<T>(string name, Transform parent, TestPrefabList list = null) where T : SkillPrototype
    {
        T skill = Prefab<T>(name, parent, list);
        skill.Cost = new SkillCost();
        skill.PayloadPrefab = new List<SkillPrototype.Payload> { new SkillPrototype.Payload { DamageTypePrefab = CombatManager.Instance.AllDamageTypePrefabs[0] } };
        return skill;
    }

    /// <summary>
    /// A new gauntlet's first level with the host's player on it, after its first frame, and an
    /// inactive holder for the test's prefabs, made after the level's scene has loaded so the load
    /// leaves it be.
    /// </summary>
    public static Player Gauntlet(out Transform prefabs)
    {
        Scene();
        Game.Instance.NewGame(GameSettings.Mode.Gauntlet);
        prefabs = NewPrefabs();
        PlayerLoop.RunFrame();
        return Player.GetPlayer(Player.Index.One);
    }

    /// <summary>
    /// As Gauntlet, with a team for the test's monsters.
    /// </summary>
    public static Player Gauntlet(out Transform prefabs, out Team monsters)
    {
        Player player = Gauntlet(out prefabs);
        monsters = new GameObject("Monsters").AddComponent<Team>();
        return player;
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

    /// <summary>
    /// The pointer pressed at the screen position for a frame, then released there for a frame.
    /// </summary>
    public static void Tap(Vector2 at)
    {
        Input.Press(at);
        PlayerLoop.RunFrame();
        Input.Release(at);
        PlayerLoop.RunFrame();
    }

    /// <summary>
    /// A tap where no control is.
    /// </summary>
    public static void Tap()
    {
        Tap(new Vector2(10f, 10f));
    }

    public static void Key(KeyCode key, int frames)
    {
        Input.PressKey(key);
        Frames(frames);
    }

    /// <summary>
    /// The first open cell around the actor, row by row from the north-west, after skipping skip
    /// of them; Invalid when there is none.
    /// </summary>
    public static MapCoord OpenAround(Actor actor, int skip = 0)
    {
        for (int dy = -1; dy <= 1; dy++)
            for (int dx = -1; dx <= 1; dx++)
            {
                Cell cell = actor.Map.GetCell(actor.Coord.X + dx, actor.Coord.Y + dy);
                if (cell != null && cell.IsOpen() && skip-- == 0)
                    return cell.Coord;
            }
        return MapCoord.Invalid;
    }
}

/// <summary>
/// An input listener that records the events it is given, consuming them when told to.
/// </summary>
class TestListener : IInputListener
{
    public List<InputEvent.EventAction> Seen = new List<InputEvent.EventAction>();
    public List<Command.Id> Commands = new List<Command.Id>();
    public bool Consume;

    public InputEvent.EventResult ProcessInputEvent(InputEvent inputEvent)
    {
        Seen.Add(inputEvent.Action);
        if (inputEvent.Action == InputEvent.EventAction.Command)
        {
            Commands.Add(inputEvent.Data[0].CommandId);
        }
        return Consume ? InputEvent.EventResult.Consumed : InputEvent.EventResult.Unused;
    }
}
