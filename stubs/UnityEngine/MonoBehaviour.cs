// Stand-in for the engine's UnityEngine.MonoBehaviour: the base of the game's scripts.
namespace UnityEngine
{
    /// <summary>
    /// Base of the game's scripts. The lifecycle messages (Awake, Start, Update, LateUpdate, OnApplicationPause, OnDestroy)
    /// are found by name, see PlayerLoop.
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
    }
}
