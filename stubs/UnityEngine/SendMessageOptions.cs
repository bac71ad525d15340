// Stand-in for the engine's UnityEngine.SendMessageOptions: whether SendMessage and BroadcastMessage require a receiver.
namespace UnityEngine
{
    public enum SendMessageOptions
    {
        RequireReceiver = 0,
        DontRequireReceiver = 1,
    }
}
