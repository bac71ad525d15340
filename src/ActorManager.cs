using System.Collections.Generic;
using AssemblyCSharp;
using UnityEngine;

/// <summary>
/// Hands out actor ids, each once per game, finds live actors by id, and holds the actor classes
/// the game's rules test for. A system of the Game, made from its prefab.
/// </summary>
public class ActorManager : MonoBehaviour
{
    public ActorClass AutoPickupClass;
    public ActorClass ShieldActorClassPrefab;
    public ActorClass AIIgnoresClassPrefab;
    public ActorClass ArmorActorClassPrefab;
    public ActorClass WeaponActorClassPrefab;
    public ActorClass WeaponSpellClass;

    private Dictionary<Actor.IID, Actor> m_actorsById;
    private int m_nextId;

    /// <summary>
    /// Null when no game or no actor manager exists.
    /// </summary>
    public static ActorManager Instance
    {
        get
        {
            Game game = Game.Instance;
            return (game != null) ? game.ActorManager : null;
        }
    }

    void Awake()
    {
        m_actorsById = new Dictionary<Actor.IID, Actor>();
        m_nextId = 1;
    }

    /// <summary>
    /// An id no actor of this game has had; ids start at 1.
    /// </summary>
    public Actor.IID NewActorId()
    {
        return (Actor.IID)m_nextId++;
    }

    /// <summary>
    /// Makes the actor findable by its id. An id taken by another live actor is refused; a loaded
    /// id moves the next new id past it.
    /// </summary>
    public bool AddActor(Actor actor)
    {
        if (actor.Id == Actor.IID.Invalid)
        {
            Debug.LogError("Actor " + actor + " has no id to add");
            return false;
        }
        Actor existing;
        if (m_actorsById.TryGetValue(actor.Id, out existing) && existing != null && existing != actor)
        {
            Debug.LogError("Actor id " + (int)actor.Id + " of " + actor + " is already used by " + existing);
            return false;
        }
        m_actorsById[actor.Id] = actor;
        if ((int)actor.Id >= m_nextId)
        {
            m_nextId = (int)actor.Id + 1;
        }
        return true;
    }

    public void RemoveActor(Actor actor)
    {
        Actor existing;
        if (m_actorsById.TryGetValue(actor.Id, out existing) && (object)existing == (object)actor)
        {
            m_actorsById.Remove(actor.Id);
        }
    }

    /// <summary>
    /// Null for an id whose actor is gone.
    /// </summary>
    public Actor GetActor(Actor.IID id)
    {
        Actor actor;
        if (m_actorsById.TryGetValue(id, out actor) && actor != null)
        {
            return actor;
        }
        return null;
    }

    /// <summary>
    /// The next new id, so a loaded game never hands out an id its saved maps already use. A read
    /// never moves it back.
    /// </summary>
    public bool Transfer(Archive archive)
    {
        int nextId = m_nextId;
        archive.TransferInt(ref nextId);
        if (nextId > m_nextId)
        {
            m_nextId = nextId;
        }
        return true;
    }
}
