/*
 * Wraps a TimeSpan as an in-game timestamp; Now reads Game.Instance.CurrentTime, or Zero when no
 * game exists. Equality, hashing, ordering and arithmetic all defer to ElapsedTime, so two values
 * are equal exactly when their spans match. Adding or subtracting a TimeSpan yields a new
 * GameTime, while subtracting two GameTimes yields a TimeSpan.
 */
using System;
using UnityEngine;

namespace AssemblyCSharp
{
    /// <summary>
    /// Contains GameTime attributes.
    /// </summary>
    public struct GameTime
    {
        /// <summary>
        /// Creates a TimeSPan time stamp.
        /// </summary>
        public GameTime(TimeSpan time)
            : this()
        {
            // The this() chain zero-initializes the struct, which the language requires before a
            // struct constructor can assign through an auto-property setter.
            ElapsedTime = time;
        }
        public static GameTime Zero = new GameTime(TimeSpan.Zero);
        public TimeSpan ElapsedTime { get; private set; }

        public static GameTime Now
        {
            get
            {
                Game game = Game.Instance;
                if (game != null)
                {
                    return game.CurrentTime;
                }
                return Zero;
            }
        }

        #region overrides
        public override bool Equals(object obj)
        {
            // A null or non-GameTime argument fails the type test and returns false.
            return obj is GameTime && ElapsedTime.Equals(((GameTime)obj).ElapsedTime);
        }

        public override int GetHashCode()
        {
            return ElapsedTime.GetHashCode();
        }
        #endregion

        #region operator overloads
        /// <summary>
        /// Follows TimeSpan.CompareTo, giving negative, zero or positive, but the struct does not
        /// declare IComparable, so generic sorts will not find it on their own.
        /// </summary>
        public int CompareTo(GameTime other)
        {
            return ElapsedTime.CompareTo(other.ElapsedTime);
        }

        public static GameTime operator +(GameTime a, TimeSpan time)
        {
            return new GameTime(a.ElapsedTime + time);
        }
        
        /// <summary>
        /// Gives the duration between two timestamps: 10 s minus 3 s gives 7 s, and the result is
        /// negative when b is later.
        /// </summary>
        public static TimeSpan operator -(GameTime a, GameTime b)
        {
            return a.ElapsedTime - b.ElapsedTime;
        }

        public static GameTime operator -(GameTime a, TimeSpan time)
        {
            return new GameTime(a.ElapsedTime - time);
        }

        public static bool operator <(GameTime a, GameTime b)
        {
            return a.ElapsedTime < b.ElapsedTime;
        }

        public static bool operator >(GameTime a, GameTime b)
        {
            return a.ElapsedTime > b.ElapsedTime;
        }
        
        public static bool operator <=(GameTime a, GameTime b)
        {
            return a.ElapsedTime <= b.ElapsedTime;
        }

        public static bool operator >=(GameTime a, GameTime b)
        {
            return a.ElapsedTime >= b.ElapsedTime;
        }

        public static bool operator ==(GameTime a, GameTime b)
        {
            return a.ElapsedTime == b.ElapsedTime;
        }

        public static bool operator !=(GameTime a, GameTime b)
        {
            return a.ElapsedTime != b.ElapsedTime;
        }
        #endregion
    }
}
