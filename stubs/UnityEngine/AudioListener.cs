// Stand-in for the engine's AudioListener: marks where sounds are heard from; nothing is heard.
namespace UnityEngine
{
    public class AudioListener : Behaviour
    {
    }
}
