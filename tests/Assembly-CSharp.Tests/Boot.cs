using UnityEngine;
using Xunit;

// The engine stand-in keeps one scene for the process, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Clears the scene and builds the boot scene the way the host does, then runs the first frame.
/// </summary>
static class Boot
{
    public static void Scene()
    {
        PlayerLoop.Reset();
        BootScene.Build();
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
