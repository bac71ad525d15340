using UnityEngine;

/// <summary>
/// A tutorial tip on screen.
/// </summary>
public class TutorialMessage
{
    public class MessageSettings
    {
        public LocalizedText Text;
        /// <summary>
        /// Where on the screen the tip points.
        /// </summary>
        public Vector3 ScreenPosition;
        /// <summary>
        /// The tip leaves input to the game instead of waiting to be dismissed.
        /// </summary>
        public bool NonBlocking;
        /// <summary>
        /// The tip is shown near its position without pointing at it.
        /// </summary>
        public bool DisablePointer;
    }
}
