// Stand-in for the engine's KeyCode: the keys the game maps to commands.
namespace UnityEngine
{
    public enum KeyCode
    {
        None,
        Escape,
        B,
        I,
        M,
    }
}
