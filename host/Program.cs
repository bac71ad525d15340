// Stands in for the engine's player: boots the scene, then runs the frame loop headless, feeding the input device from standard input.
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

public static class Program
{
    const int kMoveSteps = 10;

    static int s_frames;

    public static int Main(string[] args)
    {
        return Run(args, Console.In);
    }

    /// <summary>
    /// Boots, starts the mode the arguments name (none: the title; a new game's mode may be
    /// followed by `hard`), plays each line of input on the input device, then runs one more frame
    /// and quits as the engine does (a game in play is saved). Returns the exit code.
    /// </summary>
    public static int Run(string[] args, TextReader input)
    {
        string mode = (args.Length > 0) ? args[0] : null;
        int slot = 0;
        bool hard = args.Length == 2 && args[1] == "hard";
        bool known = (mode == null && args.Length == 0) || ((mode == "gauntlet" || mode == "story") && (args.Length == 1 || hard)) ||
            (mode == "continue" && args.Length == 2 && int.TryParse(args[1], out slot));
        if (!known)
        {
            Console.Error.WriteLine("Unknown mode: " + string.Join(" ", args));
            return 2;
        }

        s_frames = 0;
        BootScene.Build();
        frames(1);
        if (mode == "gauntlet" || mode == "story")
        {
            Game.Instance.NewGame((mode == "story") ? AssemblyCSharp.GameSettings.Mode.Story : AssemblyCSharp.GameSettings.Mode.Gauntlet,
                hard ? AssemblyCSharp.GameSettings.Difficulty.Hard : AssemblyCSharp.GameSettings.Difficulty.Normal);
            frames(1);
        }
        else if (mode == "continue" && !Game.Instance.Load(slot))
        {
            return 1;
        }
        if (!Game.IsPlaying)
        {
            Debug.Log("At the title: no game in play.");
        }

        string line;
        while ((line = input.ReadLine()) != null)
        {
            if (!(line.StartsWith("type ") ? type(line.Substring(5)) : play(line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))))
            {
                Console.Error.WriteLine("Unknown input line: " + line);
            }
        }

        frames(1);
        PlayerLoop.Quit();
        Debug.Log("Stopped after " + s_frames + " frames.");
        return 0;
    }

    static void frames(int count)
    {
        for (int i = 0; i < count; i++)
        {
            PlayerLoop.RunFrame();
            s_frames++;
        }
    }

    static float number(string text)
    {
        return float.Parse(text, CultureInfo.InvariantCulture);
    }

    /// <summary>
    /// Types the text, as it stands after `type `, in a frame; `\b` is a backspace.
    /// </summary>
    static bool type(string text)
    {
        Input.Type(text.Replace("\\b", "\b"));
        frames(1);
        return true;
    }

    /// <summary>
    /// Plays one input line: `tap X Y`, `hold X Y N`, `drag X1 Y1 X2 Y2`, `wheel D`, `pinch FROM TO`,
    /// `key NAME`, `wait N`; an empty line is one frame. Positions are pixels from the bottom-left corner.
    /// </summary>
    static bool play(string[] words)
    {
        if (words.Length == 0)
        {
            frames(1);
            return true;
        }
        // Past its first word, every line but a key's is numbers.
        for (int i = 1; i < words.Length && words[0] != "key"; i++)
        {
            if (!float.TryParse(words[i], CultureInfo.InvariantCulture, out _)) return false;
        }
        switch (words[0])
        {
            case "tap":
                if (words.Length != 3) return false;
                Vector2 at = new Vector2(number(words[1]), number(words[2]));
                Input.Press(at);
                frames(1);
                Input.Release(at);
                frames(1);
                return true;
            case "hold":
                if (words.Length != 4 || !int.TryParse(words[3], out int held)) return false;
                Vector2 point = new Vector2(number(words[1]), number(words[2]));
                for (int frame = 0; frame < held; frame++)
                {
                    Input.Press(point);
                    frames(1);
                }
                Input.Release(point);
                frames(1);
                return true;
            case "drag":
                if (words.Length != 5) return false;
                Vector2 from = new Vector2(number(words[1]), number(words[2]));
                Vector2 to = new Vector2(number(words[3]), number(words[4]));
                for (int step = 0; step <= kMoveSteps; step++)
                {
                    Input.Press(from + (to - from) * ((float)step / kMoveSteps));
                    frames(1);
                }
                Input.Release(to);
                frames(1);
                return true;
            case "wheel":
                if (words.Length != 2) return false;
                Input.Scroll(number(words[1]));
                frames(1);
                return true;
            case "pinch":
                if (words.Length != 3) return false;
                Vector2 center = new Vector2(Screen.width / 2f, Screen.height / 2f);
                float start = number(words[1]);
                float end = number(words[2]);
                for (int step = 0; step <= kMoveSteps; step++)
                {
                    float half = (start + (end - start) * step / kMoveSteps) / 2f;
                    Input.SetTouches(center - new Vector2(half, 0f), center + new Vector2(half, 0f));
                    frames(1);
                }
                Input.SetTouches();
                frames(1);
                return true;
            case "key":
                KeyCode key;
                if (words.Length != 2 || !Enum.TryParse(words[1], out key)) return false;
                Input.PressKey(key);
                frames(1);
                return true;
            case "wait":
                int count;
                if (words.Length != 2 || !int.TryParse(words[1], out count)) return false;
                frames(count);
                return true;
        }
        return false;
    }
}
