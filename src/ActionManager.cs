using System.Collections.Generic;
using AssemblyCSharp;
using UnityEngine;

/// <summary>
/// Runs the turns. The world waits for the player: once player one has a command queued that
/// can start and nothing is running, a turn begins; a command refused before it starts costs no
/// turn. Every actor on the player's map then takes its modifiers'
/// new-turn step, and in ActionActorSorter order each actor with an action point left generates
/// its action (queued commands first, then its AI). The actions run one at a time in that order;
/// a running action blocks the rest until it completes or is cancelled. When all have run, the
/// turn ends and every actor gets its action point back.
/// Actions come from pools here and go back to them a frame after they are destroyed.
/// </summary>
public class ActionManager : MonoBehaviour
{
    [System.Flags]
    public enum CancelFlag
    {
        None = 0,
    }

    public static ActionManager Instance
    {
        get
        {
            Game game = Game.Instance;
            return (game != null) ? game.ActionManager : null;
        }
    }

    public readonly HeapObjectPool<ActionSkill> ActionSkillPool = new HeapObjectPool<ActionSkill>(4);
    public readonly HeapObjectPool<ActionUse> ActionUsePool = new HeapObjectPool<ActionUse>(2);
    public readonly HeapObjectPool<ActionCeremony> ActionCeremonyPool = new HeapObjectPool<ActionCeremony>(1);
    public readonly HeapObjectPool<ActionCounterDamage> ActionCounterDamagePool = new HeapObjectPool<ActionCounterDamage>(2);
    public readonly HeapObjectPool<ActionDialog> ActionDialogPool = new HeapObjectPool<ActionDialog>(1);
    public readonly HeapObjectPool<ActionMove> ActionMovePool = new HeapObjectPool<ActionMove>(4);
    public readonly HeapObjectPool<ActionPass> ActionPassPool = new HeapObjectPool<ActionPass>(2);

    private int m_lastActionId;
    private Dictionary<TurnAction.IID, TurnAction> m_registered = new Dictionary<TurnAction.IID, TurnAction>();
    private List<TurnAction> m_queue = new List<TurnAction>();
    private List<TurnAction> m_destroyed = new List<TurnAction>();
    private TurnAction m_running;
    private bool m_turnInProgress;
    private List<Actor> m_turnActors = new List<Actor>();

    /// <summary>
    /// The number of the turn in play; 0 before the first.
    /// </summary>
    public int CurrentTurn { get; private set; }

    /// <summary>
    /// The game's saved turn count comes back on load.
    /// </summary>
    internal void SetCurrentTurn(int turn)
    {
        CurrentTurn = turn;
    }

    #region action life cycle
    private TurnAction.IID newActionId()
    {
        return (TurnAction.IID)(++m_lastActionId);
    }

    public bool RegisterAction(TurnAction action)
    {
        if (m_registered.ContainsKey(action.Id))
        {
            Debug.LogError("Action id already registered: " + action);
            return false;
        }
        m_registered.Add(action.Id, action);
        return true;
    }

    public bool UnregisterAction(TurnAction action)
    {
        return m_registered.Remove(action.Id);
    }

    /// <summary>
    /// The live action with the id; null when it is gone or destroyed.
    /// </summary>
    public TurnAction GetAction(TurnAction.IID id)
    {
        TurnAction action;
        if (m_registered.TryGetValue(id, out action) && !action.IsDestroyed())
        {
            return action;
        }
        return null;
    }

    /// <summary>
    /// Takes the action out of the queue and marks it destroyed; it is reset and returned to
    /// its pool on the next update, so code still on the stack may look at it.
    /// </summary>
    public void DestroyAction(TurnAction action, bool warnIfUntracked)
    {
        if (action == null || action.IsDestroyed())
        {
            return;
        }
        bool tracked = m_queue.Remove(action);
        if (m_running == action)
        {
            m_running = null;
            tracked = true;
        }
        if (!tracked && warnIfUntracked && !action.TestFlag(TurnAction.Flag.DisableUntrackedWarning))
        {
            Debug.LogWarning("Destroying untracked action " + action);
        }
        action.SetFlag(TurnAction.Flag.Destroyed, true);
        m_destroyed.Add(action);
    }

    /// <summary>
    /// The turn visual marks whose action is playing; it is on for one actor at a time.
    /// </summary>
    public bool EnableTurnVisual(Actor actor, bool enable)
    {
        return actor != null && actor.IsInWorld();
    }

    public bool IsCeremonyRunning()
    {
        return m_running is ActionCeremony && m_running.TestFlag(TurnAction.Flag.Started);
    }

    /// <summary>
    /// Cancels every queued and running action of the actor.
    /// </summary>
    public void CancelActions(Actor actor, CancelFlag flags)
    {
        for (int i = m_queue.Count - 1; i >= 0; i--)
        {
            if (m_queue[i].Actor == actor)
            {
                m_queue[i].CancelAction(false);
            }
        }
        if (m_running != null && m_running.Actor == actor)
        {
            m_running.CancelAction(false);
        }
    }
    #endregion

    #region factories
    public TurnAction NewActionSkill(Actor actor, Skill skill, CombatTarget target, Interact.Method method, ActionSkill.InitFlag flags)
    {
        ActionSkill action = ActionSkillPool.New();
        return initialized(action, action.Initialize(newActionId(), actor, skill, target, method, MapCoord.Invalid, flags));
    }

    public TurnAction NewActionUse(Actor actor, MapCoord useCoord, Interact.Method method, TurnAction.Run runMode, TurnAction.ActionPointCost cost)
    {
        ActionUse action = ActionUsePool.New();
        return initialized(action, action.Initialize(newActionId(), actor, useCoord, method, runMode, cost));
    }

    public TurnAction NewActionMove(Actor actor, Map.Direction direction, TurnAction.Run runMode, TurnAction.ActionPointCost cost)
    {
        ActionMove action = ActionMovePool.New();
        return initialized(action, action.Initialize(newActionId(), actor, direction, runMode, cost));
    }

    public TurnAction NewActionPass(Actor actor, bool usesActionPoint, bool visualizeTurn)
    {
        ActionPass action = ActionPassPool.New();
        return initialized(action, action.Initialize(newActionId(), actor, usesActionPoint, visualizeTurn));
    }

    /// <summary>
    /// A failed initialize gives null, and the action goes back to its pool.
    /// </summary>
    private TurnAction initialized(TurnAction action, bool ok)
    {
        if (ok)
        {
            return action;
        }
        DestroyAction(action, false);
        return null;
    }
    #endregion

    #region turns
    void Update()
    {
        Player player = Player.GetPlayer(Player.Index.One);
        if (player == null || player.Map == null)
        {
            return;
        }
        runQueue(player);
    }

    /// <summary>
    /// The actions done with this frame are reset and pooled before the frame's destroys take
    /// their actors.
    /// </summary>
    void LateUpdate()
    {
        recycleDestroyed();
    }

    private void recycleDestroyed()
    {
        while (m_destroyed.Count > 0)
        {
            TurnAction action = m_destroyed[0];
            m_destroyed.RemoveAt(0);
            action.Reset();
            action.ReturnToPool(this);
        }
    }

    private void runQueue(Player player)
    {
        while (m_running == null)
        {
            if (m_queue.Count == 0)
            {
                if (m_turnInProgress)
                {
                    endTurn(player.Map);
                }
                CommandStack commands = player.CommandStack;
                if (commands == null || commands.Count == 0)
                {
                    return;
                }
                TurnAction command = player.GenerateAction();
                if (command == null)
                {
                    return;
                }
                if (command.CanStart() == TurnAction.StartStatus.Never)
                {
                    command.CancelAction(false);
                    continue;
                }
                beginTurn(player.Map, command);
                if (m_queue.Count == 0)
                {
                    return;
                }
            }

            TurnAction action = m_queue[0];
            TurnAction.StartStatus canStart = action.CanStart();
            if (canStart == TurnAction.StartStatus.Wait)
            {
                return;
            }
            if (canStart == TurnAction.StartStatus.Never)
            {
                action.CancelAction(false);
                continue;
            }

            m_queue.RemoveAt(0);
            m_running = action;
            TurnAction.Status status = action.Start(this);
            if (status == TurnAction.Status.Waiting && !action.TestFlag(TurnAction.Flag.Started))
            {
                // Not started: it stays first in line and is tried again next frame.
                m_running = null;
                m_queue.Insert(0, action);
                return;
            }
            if (action.IsDestroyed())
            {
                continue;
            }
            action.PayActionPoints();
            if (status == TurnAction.Status.Completed)
            {
                action.CompleteAction(false);
            }
            else if (status == TurnAction.Status.Cancelled || status == TurnAction.Status.Invalid)
            {
                action.CancelAction(false);
            }
        }
    }

    /// <summary>
    /// Starts the next turn on the map and queues each actor's action for it, the player's
    /// command for the player.
    /// </summary>
    private void beginTurn(Map map, TurnAction command)
    {
        CurrentTurn++;
        GameStats.Instance.TurnsTaken++;
        m_turnInProgress = true;
        m_turnActors.Clear();
        m_turnActors.AddRange(map.Actors);
        foreach (Actor actor in m_turnActors)
        {
            if (actor != null && !actor.TestStatus(Actor.Status.Dead))
            {
                actor.OnNewTurn(CurrentTurn);
            }
        }

        for (int i = m_turnActors.Count - 1; i >= 0; i--)
        {
            Actor actor = m_turnActors[i];
            if (actor == null || !actor.IsInWorld() || actor.TestStatus(Actor.Status.Dead))
            {
                m_turnActors.RemoveAt(i);
            }
        }
        m_turnActors.Sort(ActionActorSorter.Instance);
        foreach (Actor actor in m_turnActors)
        {
            if (actor == null || !actor.IsInWorld() || actor.ActionPointsRemaining <= 0)
            {
                continue;
            }
            TurnAction action = (actor == command.Actor) ? command : actor.GenerateAction();
            if (action != null)
            {
                m_queue.Add(action);
            }
        }
    }

    /// <summary>
    /// Every actor on the map gets its action point back for the next turn.
    /// </summary>
    private void endTurn(Map map)
    {
        m_turnInProgress = false;
        foreach (Actor actor in map.Actors)
        {
            if (actor != null)
            {
                actor.RestoreActionPoints();
            }
        }
    }
    #endregion
}
