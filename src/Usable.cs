using AssemblyCSharp;
using UnityEngine;

/// <summary>
/// Makes an actor usable by others: a user on or beside it triggers its use, which a derived
/// usable (a chest, a door, a trap) does in doUse.
/// </summary>
public class Usable : MonoBehaviour
{
    public enum UseAction
    {
        Execute,
    }

    public enum UseError
    {
        None,
        NothingToUse,
        TooFar,
    }

    public Actor Actor { get; private set; }

    void Awake()
    {
        Actor = GetComponent<Actor>();
    }

    /// <summary>
    /// The user must stand on the usable's cell or next to it.
    /// </summary>
    public UseError TryUse(Actor user, UseAction useAction, Interact.Method method)
    {
        if (user == null || !user.IsInWorld() || !Actor.IsInWorld() || user.TileDistanceTo(Actor) > 1)
        {
            return UseError.TooFar;
        }
        doUse(user, useAction, method);
        return UseError.None;
    }

    /// <summary>
    /// A plain usable doesn't count its uses: it always has one more.
    /// </summary>
    public virtual int NumUsesRemaining()
    {
        return 1;
    }

    /// <summary>
    /// What the use does; a plain usable is used without effect.
    /// </summary>
    protected virtual void doUse(Actor user, UseAction useAction, Interact.Method method)
    {
    }
}
