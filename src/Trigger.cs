using AssemblyCSharp;
using UnityEngine;

/// <summary>
/// Sits on an actor and hears when the actor's actions start; it counts them, so a trap or a
/// script can tell whether the actor has acted.
/// </summary>
public class Trigger : MonoBehaviour
{
    public int ActionsStarted { get; private set; }

    public void OnTriggerActionStarted(TurnAction action)
    {
        ActionsStarted++;
    }
}
