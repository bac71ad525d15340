// Stand-in for the engine's Touch: one finger on the screen.
namespace UnityEngine
{
    public struct Touch
    {
        public Touch(int fingerId, Vector2 position, TouchPhase phase)
        {
            this.fingerId = fingerId;
            this.position = position;
            this.phase = phase;
        }

        public int fingerId { get; private set; }
        public Vector2 position { get; private set; }
        public TouchPhase phase { get; private set; }
    }
}
