// Stand-in for the engine's scene loading: a scene is what the host registers under its name, built in code when it is loaded.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        private static Dictionary<string, Action> s_builders = new Dictionary<string, Action>();
        internal static HashSet<GameObject> s_kept = new HashSet<GameObject>();

        /// <summary>Host: what loading the scene builds.</summary>
        public static void Register(string sceneName, Action build)
        {
            s_builders[sceneName] = build;
        }

        /// <summary>
        /// Destroys every root object not kept by DontDestroyOnLoad, then builds the scene; both at
        /// once, so the scene's objects exist when this returns.
        /// </summary>
        public static void LoadScene(string sceneName)
        {
            Action build;
            if (sceneName == null || !s_builders.TryGetValue(sceneName, out build))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded: it is not registered");
                return;
            }
            foreach (GameObject gameObject in GameObject.s_live.ToArray())
            {
                if ((object)gameObject.transform.parent == null && !s_kept.Contains(gameObject))
                {
                    Object.DestroyImmediate(gameObject);
                }
            }
            build();
        }

        internal static void Reset()
        {
            s_builders.Clear();
            s_kept.Clear();
        }
    }
}
