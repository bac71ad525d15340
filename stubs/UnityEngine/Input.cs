// Stand-in for the engine's Input: the input device. The host feeds it (Press, Release, Scroll, PressKey, Type, SetTouches); each frame the game reads it through the engine's calls.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        private static Vector3 s_mousePosition;
        private static bool s_mouseHeld;
        private static bool s_mouseHeldLastFrame;
        private static float s_scroll;
        private static float s_scrollThisFrame;
        private static HashSet<KeyCode> s_keys = new HashSet<KeyCode>();
        private static HashSet<KeyCode> s_keysThisFrame = new HashSet<KeyCode>();
        private static string s_typed = string.Empty;
        private static string s_typedThisFrame = string.Empty;
        private static List<Vector2> s_touchPositions = new List<Vector2>();
        private static Touch[] s_touches = new Touch[0];

        /// <summary>Pixels from the bottom-left corner of the screen.</summary>
        public static Vector3 mousePosition { get { return s_mousePosition; } }

        public static Vector2 mouseScrollDelta { get { return new Vector2(0f, s_scrollThisFrame); } }

        public static bool GetMouseButton(int button)
        {
            return button == 0 && s_mouseHeld;
        }

        public static bool GetMouseButtonDown(int button)
        {
            return button == 0 && s_mouseHeld && !s_mouseHeldLastFrame;
        }

        public static bool GetMouseButtonUp(int button)
        {
            return button == 0 && !s_mouseHeld && s_mouseHeldLastFrame;
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return s_keysThisFrame.Contains(key);
        }

        /// <summary>The characters typed this frame; '\b' is a backspace.</summary>
        public static string inputString { get { return s_typedThisFrame; } }

        public static int touchCount { get { return s_touches.Length; } }

        public static Touch GetTouch(int index)
        {
            return s_touches[index];
        }

        /// <summary>Host: the pointer goes down, or moves while down, at position.</summary>
        public static void Press(Vector2 position)
        {
            s_mousePosition = position;
            s_mouseHeld = true;
        }

        /// <summary>Host: the pointer comes up at position.</summary>
        public static void Release(Vector2 position)
        {
            s_mousePosition = position;
            s_mouseHeld = false;
        }

        /// <summary>Host: the wheel turns by delta in the next frame.</summary>
        public static void Scroll(float delta)
        {
            s_scroll += delta;
        }

        /// <summary>Host: the key is pressed in the next frame.</summary>
        public static void PressKey(KeyCode key)
        {
            s_keys.Add(key);
        }

        /// <summary>Host: the text is typed in the next frame.</summary>
        public static void Type(string text)
        {
            s_typed += text;
        }

        /// <summary>Host: the fingers on the screen from the next frame on; none to lift them all.</summary>
        public static void SetTouches(params Vector2[] positions)
        {
            s_touchPositions = new List<Vector2>(positions);
        }

        /// <summary>Called by the frame loop before the frame's messages: what the host fed becomes this frame's state.</summary>
        internal static void BeginFrame()
        {
            s_scrollThisFrame = s_scroll;
            s_scroll = 0f;
            s_keysThisFrame = s_keys;
            s_keys = new HashSet<KeyCode>();
            s_typedThisFrame = s_typed;
            s_typed = string.Empty;

            Touch[] touches = new Touch[s_touchPositions.Count];
            for (int i = 0; i < touches.Length; i++)
            {
                bool existed = i < s_touches.Length;
                touches[i] = new Touch(i, s_touchPositions[i], !existed ? TouchPhase.Began : s_touches[i].position == s_touchPositions[i] ? TouchPhase.Stationary : TouchPhase.Moved);
            }
            s_touches = touches;
        }

        /// <summary>Called by the frame loop after the frame's messages.</summary>
        internal static void EndFrame()
        {
            s_mouseHeldLastFrame = s_mouseHeld;
        }

        internal static void Reset()
        {
            s_mouseHeld = false;
            s_mouseHeldLastFrame = false;
            s_scroll = 0f;
            s_scrollThisFrame = 0f;
            s_keys.Clear();
            s_keysThisFrame.Clear();
            s_typed = string.Empty;
            s_typedThisFrame = string.Empty;
            s_touchPositions.Clear();
            s_touches = new Touch[0];
        }
    }
}
