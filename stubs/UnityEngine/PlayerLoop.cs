// Stand-in for the engine player's frame loop (not an engine type): the host calls it to run frames; it also delivers the lifecycle messages by name.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// The engine player's frame loop, called by the host. Messages (Awake, Start, Update, LateUpdate,
    /// OnApplicationPause, OnDestroy and SendMessage targets) are methods found by name, public or not, taking the
    /// nearest declaration in the class chain. An exception thrown by a message is logged and the loop goes on.
    /// </summary>
    public static class PlayerLoop
    {
        private static readonly Dictionary<(Type, string), MethodInfo[]> s_methods = new Dictionary<(Type, string), MethodInfo[]>();

        /// <summary>
        /// One frame: advances Time, runs Start on the enabled behaviours in an active hierarchy that have not had it,
        /// then Update and LateUpdate on the started ones, then the deferred destroys.
        /// </summary>
        public static void RunFrame()
        {
            Time.advance();
            Input.BeginFrame();
            foreach (GameObject go in GameObject.s_live.ToArray())
            {
                foreach (Component component in go.m_components.ToArray())
                {
                    if (component is Behaviour behaviour && !behaviour.m_started && behaviour.m_awoken && isRunnable(behaviour))
                    {
                        behaviour.m_started = true;
                        sendMessage(behaviour, "Start", null, false);
                    }
                }
            }
            runPass("Update");
            runPass("LateUpdate");
            Input.EndFrame();
            Object.processPendingDestroys();
        }

        private static void runPass(string message)
        {
            foreach (GameObject go in GameObject.s_live.ToArray())
            {
                foreach (Component component in go.m_components.ToArray())
                {
                    if (component is Behaviour behaviour && behaviour.m_started && isRunnable(behaviour))
                        sendMessage(behaviour, message, null, false);
                }
            }
        }

        private static bool isRunnable(Behaviour behaviour)
        {
            return !behaviour.m_destroyed && behaviour.enabled && behaviour.gameObject.activeInHierarchy;
        }

        /// <summary>Destroys every live object at once, drops the pending destroys and resets Time, the instance ids and the Random seed, as a new start of the player finds them.</summary>
        public static void Reset()
        {
            foreach (GameObject go in GameObject.s_live.ToArray())
            {
                if ((object)go.transform.m_parent == null)
                    Object.DestroyImmediate(go);
            }
            foreach (GameObject go in GameObject.s_live.ToArray())
                Object.DestroyImmediate(go);
            GameObject.s_live.Clear();
            Object.resetAll();
            Time.reset();
            Random.reset();
            Input.Reset();
            SceneManagement.SceneManager.Reset();
        }

        /// <summary>Sends OnApplicationQuit to every live behaviour, as the player does when it quits.</summary>
        public static void Quit()
        {
            foreach (GameObject go in GameObject.s_live.ToArray())
            {
                foreach (Component component in go.m_components.ToArray())
                {
                    if (component is Behaviour behaviour && !behaviour.m_destroyed)
                        sendMessage(behaviour, "OnApplicationQuit", null, false);
                }
            }
        }

        /// <summary>
        /// Calls the named method on the target; with an argument it prefers the one-parameter declaration, without one
        /// the parameterless one. Returns whether the target has such a method.
        /// </summary>
        internal static bool sendMessage(Component target, string methodName, object argument, bool hasArgument)
        {
            MethodInfo[] methods = findMethods(target.GetType(), methodName);
            MethodInfo chosen = null;
            foreach (MethodInfo method in methods)
            {
                int count = method.GetParameters().Length;
                if (chosen == null || count == (hasArgument ? 1 : 0))
                    chosen = method;
            }
            if (chosen == null)
                return false;
            object[] arguments = chosen.GetParameters().Length == 0 ? null : new object[] { argument };
            try
            {
                chosen.Invoke(target, arguments);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException);
            }
            catch (ArgumentException e)
            {
                Debug.LogError(e);
            }
            return true;
        }

        /// <summary>The declarations (with at most one parameter) of the name in the nearest class of the chain that has any.</summary>
        private static MethodInfo[] findMethods(Type type, string methodName)
        {
            if (s_methods.TryGetValue((type, methodName), out MethodInfo[] cached))
                return cached;
            MethodInfo[] found = Array.Empty<MethodInfo>();
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Transform); t = t.BaseType)
            {
                var declared = new List<MethodInfo>();
                foreach (MethodInfo method in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (method.Name == methodName && !method.IsGenericMethodDefinition && method.GetParameters().Length <= 1)
                        declared.Add(method);
                }
                if (declared.Count > 0)
                {
                    found = declared.ToArray();
                    break;
                }
            }
            s_methods[(type, methodName)] = found;
            return found;
        }
    }
}
