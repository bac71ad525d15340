/*
 * Picks each turn's action for a follower actor. For a player-owned follower, GenerateAction first
 * teleports it beside its owner when it strays too far, or steps it into the owner's previous cell
 * when a diagonal owner move left it one tile behind. Ghost followers then wander. Other followers
 * take the base AI's action, except that a move onto a detected trap becomes a tap on that cell.
 * Wandering heads toward the owner player, or else toward another follower, before falling back to
 * the base wander. OnActorCreated must run first, because the other methods use the follower it
 * stores.
 */
using UnityEngine;
using AssemblyCSharp;

public class FollowerAI : AI 
{
    private const int s_absoluteLeashDist = 7;   // These need to be larger than the anticipated teleport-skill range
    private const int s_outOfSightLeashDist = 4; //  or the follower will not follow when summoned.
    private Follower m_follower;    
    private Skill   m_teleportSkill;

    //
    // Virtual methods
    //

    public virtual void OnActorCreated(Actor actor)
    {
        // A non-follower actor leaves m_follower null after the logged error.
        m_follower = actor as Follower;

        if (m_follower == null)
        {
            UnityEngine.Debug.LogError( string.Format( "Actor {0} given to follower AI is not a follower", actor));
        }
    }

    public override TurnAction GenerateAction()
    {
        Actor ultimateOwner = m_follower.GetUltimateOwner();
        Player player = ultimateOwner as Player;
        bool isPlayerOwned = player != null;

        if (isPlayerOwned)
        {
            int distance = ultimateOwner.TileDistanceTo(m_follower);

            // At distance 5, the follower teleports only if its line of sight to the owner is
            // blocked; at 8 it teleports regardless. If no teleport action can be made, the
            // catch-up checks below still run.
            if (distance > s_absoluteLeashDist ||
               (distance > s_outOfSightLeashDist && !m_follower.ClearLineOfSightTo(ultimateOwner.Coord)))
            {
                TurnAction teleportAction = generateTeleportToOwnerAction(ultimateOwner);

                if (teleportAction != null)
                {
                    return teleportAction;
                }
            }


            // Sometimes the follower falls behind a turn when the player moves diagonally. 
            // This corrects for that: they step into the owner's last cell to catch up.
            MapCoord deltaCoordNow = ultimateOwner.Coord - m_follower.Coord;

            // The owner is at follower + (0,1) after a (-1,+1) move, so its previous cell is
            // follower + (1,0), the cell East of the follower.
            if (deltaCoordNow.X == 0 && deltaCoordNow.Y == 1)
            {
                MapCoord deltaCoordPrev = ultimateOwner.Coord - ultimateOwner.PrevCoord;

                if (deltaCoordPrev.X == -1 && deltaCoordPrev.Y == 1)
                {
                    Cell prevOwnerCell = ultimateOwner.Map.GetCell(ultimateOwner.PrevCoord);

                    // The follower steps in only if it may enter with no special flags; otherwise
                    // control falls through to the normal logic.
                    if (prevOwnerCell.CanMoveTo(m_follower, Cell.CanMoveToFlags.None))
                    {
                        return ActionManager.Instance.NewActionMove(m_follower, Map.Direction.East, TurnAction.Run.Parallel, TurnAction.ActionPointCost.One);
                    }
                }
            }
            else if (deltaCoordNow.X == 1 && deltaCoordNow.Y == 0)
            {
                // This is the mirror case: the owner is at follower + (1,0) after a (+1,-1) move,
                // so its previous cell is follower + (0,1), which is South in the direction table.
                MapCoord deltaCoordPrev = ultimateOwner.Coord - ultimateOwner.PrevCoord;

                if (deltaCoordPrev.X == 1 && deltaCoordPrev.Y == -1)
                {
                    Cell prevOwnerCell = ultimateOwner.Map.GetCell(ultimateOwner.PrevCoord);

                    if (prevOwnerCell.CanMoveTo(m_follower, Cell.CanMoveToFlags.None))
                    {
                        return ActionManager.Instance.NewActionMove(m_follower, Map.Direction.South, TurnAction.Run.Parallel, TurnAction.ActionPointCost.One);
                    }
                }
            }
       }

        // Ghosts skip the base AI entirely: they wander, or pass the turn when wandering yields
        // nothing.
        if (m_follower.IsGhost)
        {
            TurnAction wanderAction = generateWander(m_follower);
            if (wanderAction != null)
                return wanderAction;
            return ActionManager.Instance.NewActionPass(m_follower, true, false);
        }

       TurnAction action = base.GenerateAction();
       if (action != null)
       {
           // Only moves are inspected. The destination is the actor's coord plus the unit offset
           // of the move's direction.
           ActionMove actionMove = action as ActionMove;

           if (actionMove != null)
           {
               MapCoord deltaCoord = Map.DirectionToCoord(actionMove.Direction);
               Cell cell = Actor.Map.GetCell(deltaCoord + Actor.Coord);

               if (cell != null)
               {
                   foreach (Actor actor in cell.EnumerateActors(EnumDirection.Forward, null))
                   {
                       TrapUse trapUse = actor.Usable as TrapUse;

                       // A detected trap among the destination's actors makes the follower discard
                       // the planned move and instead use the cell with a tap. Undetected traps
                       // leave the move unchanged.
                       if (trapUse != null && trapUse.IsDetected)
                       {
                           ActionManager.Instance.DestroyAction(action, false);
                           action = ActionManager.Instance.NewActionUse(Actor, cell.Coord, Interact.Method.Tap, TurnAction.Run.Blocking,  TurnAction.ActionPointCost.One);
                           break;
                       }
                   }
               }
           }
       }

        return action;
    }

    //
    // Private methods
    //

    Skill getTeleportSkill()
    {
        // The skill instance is created on the first teleport and reused afterwards.
        if (m_teleportSkill == null)
        {
            m_teleportSkill = CombatManager.Instance.TeleportToOwnerSkillPrototype.NewInstance(m_follower);
        }

        return m_teleportSkill;
    }

    TurnAction generateTeleportToOwnerAction(Actor owner)
    {
        Skill teleportSkill = getTeleportSkill();
        // An invalid coord means no spot around the owner was found. The method then returns null,
        // so GenerateAction goes on to its other checks.
        MapCoord teleportToCoord = m_follower.FindFollowerCoordAroundOwner();

        if (teleportToCoord != MapCoord.Invalid)
        {
            CombatTarget target = new CombatTarget( m_follower, teleportToCoord );
            
            return ActionManager.Instance.NewActionSkill(m_follower, teleportSkill, target, Interact.Method.Tap, ActionSkill.InitFlag.None);
        }

        return null;        
    }

    protected override TurnAction generateWander(Actor actor)
    {
        Player ownerPlayer = m_follower.GetUltimateOwner() as Player;

        // Ownerless followers skip wandering on even turns, which halves how often they wander.
        // For a ghost, this null makes it pass its turn.
        if (ownerPlayer == null && ((ActionManager.Instance.CurrentTurn % 2) == 0))
        {
            // Wander slower without a player present
            return null;
        }

        TurnAction turnAction = null;
        Player player = m_follower.GetOwnerPlayer();

        if (player != null)
        {
            // The follower moves toward the owner player first. If that gives nothing, it moves
            // toward the first other follower, in inventory order, that yields a move.
            turnAction = generateMoveTowards(player);

            if (turnAction == null)
            {
                Inventory followers = player.PlayerInventories.Followers;

                if (followers != null && followers.ActorCount > 1)
                {
                    for (int idx = 0; idx < followers.ActorCount; ++idx)
                    {
                        Actor otherFollower = followers.GetActor(idx);
                        
                        if (otherFollower != m_follower)
                        {
                            turnAction = generateMoveTowards(otherFollower);

                            if (turnAction != null)
                            {
                                break;
                            }
                        }
                    }
                }
            }
        }

        if (turnAction == null)
            turnAction = base.generateWander(actor);

        // An action from wandering has a 1-in-100 chance of a quip, because Next(0,100) returns 0
        // to 99.
        if (turnAction != null && actor.Random.Next(0,100) == 0)
        {
            m_follower.SayQuip(QuipSet.QuipId.Wander, false);
        }

        return turnAction;
    }
    
    protected override AI.Stance selectStance(int numRangedOptionsTotal, int numMeleeOptionsTotal, SkillDecisions skillDecisions)
    {
        // Any available melee option forces melee stance, whatever ranged options exist.
        if (skillDecisions.GetNumOptions(SkillDecisions.OptionType.Melee) > 0)
        {
            return AI.Stance.Melee;
        }
        else
        {
            return base.selectStance(numRangedOptionsTotal, numMeleeOptionsTotal, skillDecisions);
        }
    }

    protected override Pathfinder.PathFlag getPathFlags(out Skill meleeSkill)
    {
        Pathfinder.PathFlag pathFlags = base.getPathFlags(out meleeSkill);

        // Traps are avoided only when the follower is not standing on a trap and is not a ghost.
        if (Actor.Cell.NumTraps == 0 && !Actor.IsGhost)
        {
            pathFlags = pathFlags | Pathfinder.PathFlag.AvoidTraps;
        }

        return pathFlags;
    }
}
