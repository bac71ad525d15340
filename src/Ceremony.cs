using AssemblyCSharp;
using UnityEngine;

/// <summary>
/// A short scripted moment around an actor (a death, a level gained) that holds up the turn while
/// it plays. Its action instances it, starts it, and stops it when the action ends; it completes
/// its action once DurationInSeconds has passed.
/// </summary>
public class Ceremony : MonoBehaviour
{
    public float DurationInSeconds = 1f;

    private Actor m_actor;
    private ActionCeremony m_action;
    private float m_timeLeft = -1f;

    public Actor Actor { get { return m_actor; } }

    public void InitializeCeremony(Actor actor, ActionCeremony action, Ceremony prefab)
    {
        m_actor = actor;
        m_action = action;
        transform.position = actor.Trans.position;
    }

    public void StartCeremony()
    {
        m_timeLeft = DurationInSeconds;
    }

    public void StopCeremony()
    {
        m_timeLeft = -1f;
        m_action = null;
    }

    void Update()
    {
        if (m_timeLeft < 0f || m_action == null)
        {
            return;
        }
        m_timeLeft -= Time.deltaTime;
        if (m_timeLeft <= 0f)
        {
            m_timeLeft = -1f;
            m_action.CompleteAction();
        }
    }
}
