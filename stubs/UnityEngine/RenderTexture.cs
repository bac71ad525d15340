// Stand-in for the engine's RenderTexture: a texture a camera renders into; it holds no pixels.
namespace UnityEngine
{
    public class RenderTexture : Object
    {
    }
}
