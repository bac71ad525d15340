/*
 * Holds the difficulty and mode of the current game as a component that Initialize names and
 * parents at the origin of the Game object, and that other code reaches through
 * Game.Instance.Settings. Transfer reads or writes difficulty first, then mode only when the
 * archive version is at least AddedGameSettingsMode. Older saves therefore keep the default mode,
 * Story, which is the enum's zero value.
 */
using UnityEngine;

namespace AssemblyCSharp
{
    public class GameSettings : MonoBehaviour
    {
        public enum Difficulty
        {
            Invalid = 0,
            Normal = 100,
            Hard   = 200,
        }

        public enum Mode
        {
            Story,
            Gauntlet
        }

        private Mode m_mode;
        /// <summary>
        /// Starts at Normal, so a fresh instance never holds Invalid (0) unless SetDifficulty or a
        /// loaded save puts it there.
        /// </summary>
        private Difficulty m_difficulty = Difficulty.Normal;

        public Difficulty GameDifficulty { get { return m_difficulty; } }
        /// <summary>
        /// Perma-death has no flag of its own and is true only for Hard.
        /// </summary>
        public bool IsPermaDeath { get { return m_difficulty == Difficulty.Hard; } }
        public Mode GameMode { get { return m_mode; } }
        public bool IsGauntlet { get { return m_mode == Mode.Gauntlet; } }
        public bool IsStory { get { return m_mode == Mode.Story; } }

        public static GameSettings Instance
        {
            get
            {
                Game game = Game.Instance;
                // Yields null while no Game exists, so callers must check before use.
                return (game != null) ? game.Settings : null;
            }
        }

        public void Initialize(Game game)
        {
            name = "Game Settings";
            transform.parent = game.transform;
            transform.localPosition = Vector3.zero;
        }

        public bool Transfer(GameArchive archive)
        {
            // A failed transfer returns false at once and skips the mode, so the order difficulty
            // then mode must match on read and write.
            if (!archive.TransferEnum(ref m_difficulty))
                return false;

            if (archive.Version >= SaveGameVersion.AddedGameSettingsMode)
            {
                if (!archive.TransferEnum(ref m_mode))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// This should only be called I you are sure you know what you are doing!!
        /// </summary>
        public void SetGameMode(Mode mode)
        {
            m_mode = mode;
        }

        /// <summary>
        /// This should only be called I you are sure you know what you are doing!!
        /// </summary>
        public void SetDifficulty(Difficulty difficulty)
        {
            m_difficulty = difficulty;
        }
    }
}
