// Stand-in for the engine's Application: where the player keeps its data.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        /// <summary>
        /// The environment variable GAME_DATA_PATH when set, otherwise a folder under the user's home.
        /// </summary>
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                {
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "dungeon-game");
                }
                Directory.CreateDirectory(path);
                return path;
            }
        }
    }
}
