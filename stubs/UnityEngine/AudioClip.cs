// Stand-in for the engine's AudioClip: a sound asset with a length; nothing is played.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        /// <summary>Seconds.</summary>
        public float length { get; set; }
    }
}
