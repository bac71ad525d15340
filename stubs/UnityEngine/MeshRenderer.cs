// Stand-in for the engine's MeshRenderer: a renderer of a mesh; nothing is drawn.
namespace UnityEngine
{
    public class MeshRenderer : Renderer
    {
    }
}
