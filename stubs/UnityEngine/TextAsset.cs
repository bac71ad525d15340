// Stand-in for the engine's TextAsset: a text asset the scripts only pass around and compare.
namespace UnityEngine
{
    public class TextAsset : Object
    {
    }
}
