// Stands in for the engine's player: boots the scene, then runs the frame loop headless.
using System;
using System.IO;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        return Run(args, Console.In);
    }

    /// <summary>
    /// Boots, starts the mode the arguments name (none: the title), runs one frame for each line
    /// of input, then runs until the game is idle. Returns the exit code.
    /// </summary>
    public static int Run(string[] args, TextReader input)
    {
        if (args.Length > 0)
        {
            Console.Error.WriteLine("Unknown mode: " + string.Join(" ", args));
            return 2;
        }

        BootScene.Build();
        PlayerLoop.RunFrame();
        if (!Game.IsPlaying)
        {
            Debug.Log("At the title: no game in play.");
        }

        int frames = 1;
        while (input.ReadLine() != null)
        {
            PlayerLoop.RunFrame();
            frames++;
        }

        PlayerLoop.RunFrame();
        Debug.Log("Stopped after " + (frames + 1) + " frames.");
        return 0;
    }
}
