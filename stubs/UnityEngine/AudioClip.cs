// Stand-in for the engine's AudioClip: a sound asset; nothing is played.
namespace UnityEngine
{
    public class AudioClip : Object
    {
    }
}
