// Stand-in for the engine's AudioSource: a component that plays a clip; nothing is played.
namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
    }
}
