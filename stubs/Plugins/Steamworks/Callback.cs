// Stand-in for Steamworks.NET's Callback<T>: a handler for one kind of answer from Steam, called from SteamAPI.RunCallbacks.
using System;
using System.Collections.Generic;

namespace Steamworks
{
    public sealed class Callback<T>
    {
        public delegate void DispatchDelegate(T param);

        private DispatchDelegate m_func;

        /// <summary>
        /// Registers func for the answers of type T that arrive from now on, until the API shuts down.
        /// </summary>
        public static Callback<T> Create(DispatchDelegate func)
        {
            Callback<T> callback = new Callback<T>();
            callback.m_func = func;
            CallbackDispatcher.Register(typeof(T), callback.dispatch);
            return callback;
        }

        private void dispatch(object answer)
        {
            m_func((T)answer);
        }
    }

    /// <summary>
    /// The answers waiting for the next pump and the handlers registered for each kind. An answer
    /// of a kind with no handler when it is delivered is lost.
    /// </summary>
    internal static class CallbackDispatcher
    {
        private static readonly List<KeyValuePair<Type, Action<object>>> s_handlers = new List<KeyValuePair<Type, Action<object>>>();
        /// <summary>
        /// Answers, and makers of answers (Func&lt;object&gt;) to be called as they are delivered.
        /// </summary>
        private static readonly List<object> s_pending = new List<object>();

        internal static void Register(Type type, Action<object> handler)
        {
            s_handlers.Add(new KeyValuePair<Type, Action<object>>(type, handler));
        }

        internal static void Post(object answer)
        {
            s_pending.Add(answer);
        }

        /// <summary>
        /// The answer is made when the pump delivers it.
        /// </summary>
        internal static void PostMadeOnDelivery(Func<object> makeAnswer)
        {
            s_pending.Add(makeAnswer);
        }

        /// <summary>
        /// Delivers the answers posted before this pump; those the handlers post wait for the next.
        /// </summary>
        internal static void Run()
        {
            object[] pending = s_pending.ToArray();
            s_pending.Clear();
            foreach (object post in pending)
            {
                Func<object> makeAnswer = post as Func<object>;
                object answer = (makeAnswer != null) ? makeAnswer() : post;
                foreach (KeyValuePair<Type, Action<object>> handler in s_handlers.ToArray())
                {
                    if (handler.Key == answer.GetType())
                    {
                        handler.Value(answer);
                    }
                }
            }
        }

        internal static void Clear()
        {
            s_handlers.Clear();
            s_pending.Clear();
        }
    }
}
