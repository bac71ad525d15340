/*
 * Timed modifiers on an actor, each with its own property collection nested into the owner's
 * properties, and the per-actor collection that adds, stacks, ages, saves and removes them. Only
 * root modifiers sit in ModifierCollection.Modifiers; later instances of a Stack prototype form a
 * linked chain behind the root, each nesting its properties under the previous link's properties.
 * Modifier.Enable is where properties are linked or unlinked, the owner's ModifierCount and
 * ModifierCountByType change, roots are tracked and enable or disable effects fire. Each turn the
 * collection forwards OnNewTurn to every root and then ages the roots by one turn; a root that
 * reaches zero turns disables itself.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace AssemblyCSharp
{
	/// <summary>
	/// One applied instance of a ModifierPrototype; m_parentModifier and m_childModifier link the
	/// stacking chain, and the root has no parent.
	/// </summary>
	public class Modifier
	: IPropertyListener
	, IPropertyOwner
	{
		public static float		ZOffsetBurn		= -0.1f;

		/// <summary>
		/// Expired is reported only by a root that ran out of turns; Dead makes the collection stop
		/// the turn and return Invalid.
		/// </summary>
		public enum Status
		{
			Ok,
			Expired,
			Dead,
		}

		// public 
		public ModifierPrototype	Prototype			{ get; private set; }
		public PropertyCollection	Properties			{ get { return m_properties; } }
		public int					TurnsRemaining		{ get { return m_turnsRemaining; } }

		/// <summary>
		/// Read through the collection, so it is null until ModifierCollection.SetOwner is called
		/// and again after Clear.
		/// </summary>
		public Actor				Owner				{ get { return m_parentCollection.Owner; } }
		public Team					SourceTeamPrefab	{ get { return m_sourceTeamPrefab; } }
		public Actor.IID			SourceActorId		{ get { return m_sourceActorId; } }

		// functions
		public override string ToString()
		{
			return string.Format("{0}, TurnsRemaining={1}", Prototype.name, m_turnsRemaining);
		}

		/// <summary>
		/// Removes only this link: a stacked child survives and, if this was the root, becomes the
		/// new root.
		/// </summary>
		public void DestroyModifier()
		{
			Enable(false);
		}

		/// <summary>
		/// AddModifier calls this with true on each new instance; the owner's counters stay right
		/// only if every true is matched by one false.
		/// </summary>
		public void Enable(bool enable)
		{
			Actor owner = m_parentCollection.Owner;

			PropertyCollection propertiesParent = Owner.Properties;
			// A stacked link nests its properties under the previous link instead of the owner.
			if (m_parentModifier != null)
			{
				propertiesParent = m_parentModifier.Properties;
			}

			propertiesParent.AddOrRemoveChild(Properties, enable);

			if (enable)
			{
				if (m_parentModifier == null)
				{
					m_parentCollection.TrackModifier(this, true);
				}

				// increment count of the whole type
				owner.Properties.Increment(Property.ModifierCount);

				// increment count of this specific duration type
				owner.Properties.Increment(Property.ModifierCountByType, new PropertyParam(Prototype));

				// get current count of this duration type
				int count = Owner.Properties.GetInt(Property.ModifierCountByType, new PropertyParam(Prototype));

				// separate function for enabling (for a derived class to handle)
				onModifierEnabled(true);

				// initial spawn of the modifier effect(s), if first instance of this duration
				if (count == 1)
				{
					// spawn effects across the duration of the modifier
					spawnEffects(Prototype.EffectsOnEnable, true);

					// Sound plays at the owner's coord, so it is skipped while the owner is off
					// the map.
					if (Owner.IsInWorld() && Prototype.SoundOnEnable != null)
					{
						Prototype.SoundOnEnable.Play(Owner.Coord);
					}
				}
			}
			else
			{
				if (m_parentModifier == null)
				{
					m_parentCollection.TrackModifier(this, false);
				}

				// reparent
				if (m_childModifier != null)
				{
					// track child modifier, which becomes the root when this instance is one
					if (m_parentModifier == null)
					{
						// The orphaned child takes this root's place; TrackModifier appends it at
						// the end of the list.
						m_parentCollection.TrackModifier(m_childModifier, true);
					}

					// Child properties move to propertiesParent, the owner's collection for a root
					// or the previous link's otherwise, so the nesting stays unbroken.
					PropertyCollection childProperties = m_childModifier.Properties;

					// detach child from parent
					Properties.RemoveChild(childProperties);

					// attach to grandparent (existing modifier or owner)
					propertiesParent.AddChild(childProperties);
				}
				// Splice this link out: A -> B -> C with B disabled leaves A -> C.
				if (m_parentModifier != null)
				{
					m_parentModifier.m_childModifier = m_childModifier;
				}
				if (m_childModifier != null)
				{
					m_childModifier.m_parentModifier = m_parentModifier;
				}

				m_parentModifier = null;
				m_childModifier = null;

				// decrement count of the whole type
				owner.Properties.Decrement(Property.ModifierCount);

				// decrement count of this specific duration type
				owner.Properties.Decrement(Property.ModifierCountByType, new PropertyParam(Prototype));


				// destroy all persistent effects on exit
				if (m_persistentEffects != null)
				{
					// Ids that no longer resolve to an actor are skipped.
					for (int i = 0; i < m_persistentEffects.Count; i++)
					{
						Actor actor = ActorManager.Instance.GetActor(m_persistentEffects[i]);

						if (actor != null)
						{
							actor.Destroy();
						}
					}

					m_persistentEffects.Clear();
				}

				// get current count of this duration type
				int count = Owner.Properties.GetInt(Property.ModifierCountByType, new PropertyParam(Prototype));
				// Disable effects fire only when the last instance of this prototype goes,
				// mirroring the count == 1 check on enable, and are not tracked as persistent.
				if (count == 0)
				{
					spawnEffects(Prototype.EffectsOnDisable, false);

					if (Owner.IsInWorld() && Prototype.SoundOnDisable != null)
					{
						Prototype.SoundOnDisable.Play(Owner.Coord);
					}
				}

				// separate function for disabling (for a derived class to handle)
				onModifierEnabled(false);
			}
		}

		/// <summary>
		/// Creates each non-null prefab at the owner's coord and hands it this modifier; nothing
		/// spawns while the owner is out of the world. Effects marked PersistOverLifetime are
		/// recorded when trackPersistent is true, so Enable(false) destroys them.
		/// </summary>
		private void spawnEffects(List<Actor> effects, bool trackPersistent)
		{
			if (effects != null)
			{
				Actor owner = Owner;
				if (owner.IsInWorld())
				{
					for (int i = 0; i < effects.Count; i++)
					{
						Actor effect = effects[i];

						if (effect != null)
						{
							ActorSpec spec = new ActorSpec(effect);

							Actor actor = owner.Map.CreateActorAtCoord(spec, owner.Coord, MapBase.CreateActorFlags.None);

							if (actor != null)
							{
								ModifierEffect modifierEffect = actor.GetComponent<ModifierEffect>();
								if (modifierEffect != null)
								{
									modifierEffect.InitializeModifierEffect(this);

									if (trackPersistent)
									{
										if (modifierEffect.PersistOverLifetime)
										{
											addPersistentEffectActorId(actor.Id);
										}
									}
								}
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Called after the counters change; overrides should call the base so the applied turn is
		/// still recorded.
		/// </summary>
		protected virtual void onModifierEnabled(bool enable)
		{
			if (enable)
			{
				trackLastAppliedTurn();
			}
		}

		/// <summary>
		/// Fills properties from the prototype's initial values using Owner.Random, so the owner
		/// must be reachable, then stores the source's rank as RankBase. A second call logs and
		/// changes nothing.
		/// </summary>
		private void instanceProperties(Actor source)
		{
			if (m_properties != null)
			{
				Debug.LogError("Trying to double create properties for modifier " + this);
				return;
			}

			m_properties = new PropertyCollection(this);

			if (Prototype != null)
			{
				PropertyCollectionPrototype propertiesPrototype = Prototype.InitialProperties;
				if (propertiesPrototype != null)
				{
					m_properties.AddPrototypeValues(propertiesPrototype, Owner.Random);
				}
			}

			if (source != null)
			{
				m_properties.SetInt(Property.RankBase, source.GetRank());
			}
		}

		/// <summary>
		/// Only positive counts age, so a zero-duration modifier never expires here. Example: 3
		/// remaining and numTurns 5 gives max(-2, 0) = 0, and the modifier disables itself.
		/// </summary>
		public Status PassTime(int numTurns)
		{
			Status status = Status.Ok;

			if (m_turnsRemaining > 0)
			{
				m_turnsRemaining = Math.Max(m_turnsRemaining - numTurns, 0);

				if (m_turnsRemaining == 0)
				{
					// A non-root link reaching zero still disables itself but returns Ok.
					if (m_parentModifier == null)
					{
						status = Status.Expired;
					}

					Enable(false);
				}
			}

			return status;
		}

		private void trackLastAppliedTurn()
		{
			if (Prototype.TrackLastAppliedTurn)
			{
				PropertyParam param = new PropertyParam(Prototype);
				Owner.Properties.SetInt(Property.ModifierLastAppliedTurn, ActionManager.Instance.CurrentTurn, param);
			}
		}

		/// <summary>
		/// Forwards down the chain so a Dead anywhere reaches the collection; time is not passed
		/// here.
		/// </summary>
		public virtual Status OnNewTurn(int turnNumber)
		{
			trackLastAppliedTurn();

			if (m_childModifier != null)
			{
				if (m_childModifier.OnNewTurn(turnNumber) == Status.Dead)
				{
					return Status.Dead;
				}
			}

			return Status.Ok;
		}

		public void OnPropertyChanged(PropertyChange change)
		{
		}

		public virtual void OnDie(Actor killer)
		{
			if (Prototype.EffectOnDie != null)
			{
				Actor owner = m_parentCollection.Owner;
				if (owner != null && owner.IsInWorld())
				{
					Actor effect = Prototype.EffectOnDie.Random(Game.Instance.Random);
					if (effect != null)
					{
						owner.Map.CreateActorAtCoord(new ActorSpec(effect), owner.Coord, MapBase.CreateActorFlags.None);
					}
				}
			}
		}

		public virtual void OnStartSkillAction(ActionSkill action)
		{
		}

		protected void setTurnsRemaining(int turnsRemaining)
		{
			m_turnsRemaining = turnsRemaining;
		}

		/// <summary>
		/// Minimum over this link and all later links: root 4 and child 2 give 2; a link with 0
		/// turns gives 0.
		/// </summary>
		public int MinStackedTurnsRemaining()
		{
			int minTurn = m_turnsRemaining;

			if (m_childModifier != null)
			{
				int childMin = m_childModifier.MinStackedTurnsRemaining();
				return Mathf.Min(minTurn, childMin);
			}

			return minTurn;
		}

		/// <summary>
		/// Fixed order on both read and write: turns, source id, team prefab, properties,
		/// persistent effect ids, child flag, then the child recursively. Returns false at the
		/// first failed step.
		/// </summary>
		public bool Transfer(Archive archive)
		{
			archive.TransferInt(ref m_turnsRemaining);
			archive.TransferActorId(ref m_sourceActorId);

			if (!archive.TransferPrefabReference(ref m_sourceTeamPrefab, true))
			{
				return false;
			}

			bool hasProperties = m_properties != null;
			archive.TransferBool(ref hasProperties);
			if (hasProperties)
			{
				if (!m_properties.Transfer(archive, false))
				{
					return false;
				}
			}

			int numPersistentEffects = m_persistentEffects != null ? m_persistentEffects.Count : 0;
			archive.TransferInt(ref numPersistentEffects);
			for (int i = 0; i < numPersistentEffects; i++)
			{
				Actor.IID actorId = archive.IsWrite() ? m_persistentEffects[i] : Actor.IID.Invalid;
				archive.TransferActorId(ref actorId);

				if (archive.IsRead())
				{
					addPersistentEffectActorId(actorId);
				}
			}

			bool hasChildModifier = m_childModifier != null;
			archive.TransferBool(ref hasChildModifier);
			if (hasChildModifier)
			{
				if (archive.IsWrite())
				{
					if (!m_childModifier.Transfer(archive))
					{
						return false;
					}
				}
				else
				{
					// On read the child is rebuilt through AddModifier; for a Stack prototype this
					// appends it at the chain's tail, and its Transfer then overwrites turns,
					// source and properties.
					Modifier childModifier = m_parentCollection.AddModifier(Prototype, null, Prototype.DurationInTurnsDefault);
					if (!childModifier.Transfer(archive))
					{
						return false;
					}
				}
			}

			return true;
		}

		private void addPersistentEffectActorId(Actor.IID actorId)
		{
			if (actorId == Actor.IID.Invalid)
			{
				Debug.LogErrorFormat("Invalid persistent effect actor id for modifier {0}", this);
				return;
			}

			if (m_persistentEffects == null)
			{
				m_persistentEffects = new List<Actor.IID>();
			}

			m_persistentEffects.Add(actorId);
		}

		public Modifier FindChildModifier(Actor.IID sourceActorId)
		{
			for (Modifier child = m_childModifier; child != null; child = child.m_childModifier)
			{
				if (child.m_sourceActorId == sourceActorId)
				{
					return child;
				}
			}

			return null;
		}

		public virtual void OnAttacking(Actor target)
		{
		}

		public virtual Combat.Result OnAttacked(Actor source, Actor instrument, DamagePayload incomingDamage, Combat.CombatFlag flags = Combat.CombatFlag.None)
		{
			return Combat.Result.None;
		}

		private List<Actor.IID> m_persistentEffects;
		private PropertyCollection m_properties;
		private int m_turnsRemaining;
		private ModifierCollection m_parentCollection;
		private Team m_sourceTeamPrefab;
		private Actor.IID m_sourceActorId;
		private Modifier m_parentModifier;
		private Modifier m_childModifier;

		/// <summary>
		/// Only the source's id and team prefab are kept, not the actor.
		/// </summary>
		public Modifier(Modifier parentModifier, ModifierCollection parentCollection, ModifierPrototype prototype, Actor source, int durationInTurns)
		{
			m_sourceActorId = source != null ? source.Id : Actor.IID.Invalid;
			m_sourceTeamPrefab = source != null ? source.TeamPrefab : null;
			m_parentModifier = parentModifier;
			m_parentCollection = parentCollection;
			Prototype = prototype;

			// Register as the last child of the chain before anything else reads it, so the
			// children already stacked stay linked.
			if (m_parentModifier != null)
			{
				// m_parentModifier ends up as the current tail, not necessarily the modifier
				// passed in, and Enable nests the properties under it.
				while (m_parentModifier.m_childModifier != null)
					m_parentModifier = m_parentModifier.m_childModifier;
				m_parentModifier.m_childModifier = this;
			}

			int currentTurn = ActionManager.Instance.CurrentTurn;
			int turnCount = durationInTurns;

			// increment the turn duration by 1 if an actor who has acted this turn receives a modifier
			if (turnCount > 0)
			{
				// Example: a 2-turn modifier given to an owner whose LastActionTurn is the current
				// turn starts with 3; zero durations stay 0.
				if (m_parentCollection.Owner.LastActionTurn == currentTurn)
				{
					turnCount++;
				}
			}

			setTurnsRemaining(turnCount);

			// Runs last because it reads Prototype and Owner, which need the fields set above.
			instanceProperties(source);
		}
	}

	/// <summary>
	/// Per-actor list of root modifiers with turn and event dispatch; loops that may disable a
	/// modifier run backwards because disabling changes the list.
	/// </summary>
	public class ModifierCollection
	{
		public enum NewTurnResult
		{
			Ok,
			Invalid,
		}

		public List<Modifier> Modifiers		{ get; private set; }

		public Actor Owner					{ get; private set; }

		public ModifierCollection()
		{
			Modifiers = new List<Modifier>();
		}

		public override string ToString()
		{
			StringBuilder builder = new StringBuilder();
			builder.AppendFormat("Modifiers: {0}", Modifiers.Count);
			for (int i = 0; i < Modifiers.Count; i++)
			{
				Modifier modifier = Modifiers[i];
				builder.AppendFormat("\n{0}) {1}", i+1, modifier.ToString());
			}

			return builder.ToString();
		}

		/// <summary>
		/// Set once; the same owner again is a no-op, a different one is logged and ignored until
		/// Clear resets it.
		/// </summary>
		public void SetOwner(Actor owner)
		{
			if (Owner == owner)
			{
				return;
			}

			if (Owner == null)
			{
				Owner = owner;
			}
			else
			{
				Debug.LogError(string.Format("Modifier Collection {0} already has owner, can't set new owner {1}", this, owner));
			}
		}

		public void OnAwayForTurns(int numTurnsPassed)
		{
			passTime(numTurnsPassed);
		}

		/// <summary>
		/// Only roots age; a stacked child keeps its count until promoted. An expiring root's child
		/// is appended past the current index, so it is not aged again in the same pass.
		/// </summary>
		private void passTime(int numTurns)
		{
			if (Modifiers.Count > 0)
			{
				for (int i = Modifiers.Count - 1; i >= 0; i--)
				{
					Modifier modifier = Modifiers[i];
					modifier.PassTime(numTurns);
				}
			}
		}

		/// <summary>
		/// Returns Invalid without aging anything when the owner is missing or dead, or as soon as
		/// the owner is gone or dead or a modifier returns Dead; only a full pass ends with
		/// passTime(1).
		/// </summary>
		public NewTurnResult OnNewTurn(int turnNumber)
		{
			if (Owner == null || Owner.TestStatus(Actor.Status.Dead))
			{
				return NewTurnResult.Invalid;
			}

			Actor.IID ownerId = Owner.Id;
			ActorManager actorMgr = ActorManager.Instance;

			for (int i = Modifiers.Count - 1; i >= 0; i--)
			{
				// Re-fetched by id on every iteration, so the loop stops if an earlier modifier's
				// turn left the owner missing or dead.
				Actor actor = actorMgr.GetActor(ownerId);
				if (actor == null || actor.TestStatus(Actor.Status.Dead))
				{
					return NewTurnResult.Invalid;
				}
				
				Modifier modifier = Modifiers[i];
				Modifier.Status status = modifier.OnNewTurn(turnNumber);
				if (status == Modifier.Status.Dead)
				{
					return NewTurnResult.Invalid;
				}
			}

			passTime(1);

			return NewTurnResult.Ok;
		}

		/// <summary>
		/// Immunity, a hallucinating owner or a null prototype return null; a negative duration
		/// means the prototype default, while 0 is kept and never counts down. Owner must already
		/// be set.
		/// </summary>
		public Modifier AddModifier(ModifierPrototype prototype, Actor source, int durationInTurns = 0)
		{
			if (prototype == null)
			{
				Debug.LogError("Cannot create modifier, invalid prototype");
				return null;
			}

			if (Owner.HasModifierImmunity(prototype))
			{
				return null;
			}

			if (durationInTurns < 0)
			{
				durationInTurns = prototype.DurationInTurnsDefault;
			}

			if (Owner.IsHallucination())
			{
				return null;
			}

			// For Stack the existing root is passed on as parent, so the new instance joins its
			// chain instead of the list.
			Modifier existingModifier = findModifierByPrototype(prototype);
			if (prototype.StackingBehavior != ModifierPrototype.Stacking.Stack)
			{
				if (existingModifier != null)
				{
					switch (prototype.StackingBehavior)
					{
						case ModifierPrototype.Stacking.TakeFirst:
						{
							// done - take first existing
							return existingModifier;
						}

						case ModifierPrototype.Stacking.TakeLast:
						{
							// remove existing, allow new
							existingModifier.Enable(false);
							existingModifier = null;
						}
							break;

						case ModifierPrototype.Stacking.TakeLongest:
						{
							// Example: existing chain minimum 2; a request for 3 turns replaces
							// it, a request for 2 keeps the existing one.
							if (existingModifier.MinStackedTurnsRemaining() >= durationInTurns)
							{
								// existing wins, done
								return existingModifier;
							}
							else
							{
								// remove existing, allow new
								existingModifier.Enable(false);
								existingModifier = null;
							}
						}
							break;
					}
				}
			}

			// CreateModifier
			Modifier modifier = prototype.NewInstance(existingModifier, this, source, durationInTurns);
			if (modifier != null)
			{
				// Runs before the new modifier is enabled, destroying every root of the nullified
				// prototype.
				if (modifier.Prototype.NullifyModifierPrototype != null)
				{
					for (int i = Modifiers.Count-1; i >= 0; i--)
					{
						Modifier rootModifier = Modifiers[i];
						if (rootModifier.Prototype == modifier.Prototype.NullifyModifierPrototype)
						{
							rootModifier.DestroyModifier();
						}
					}
				}

				modifier.Enable(true);
			}

			return modifier;
		}

		/// <summary>
		/// An Invalid source id matches the first root of the prototype; otherwise the root or any
		/// link in its chain with that source is returned.
		/// </summary>
		public Modifier GetModifier(Actor.IID sourceActorId, ModifierPrototype modifierPrototype)
		{
			for (int i = 0; i < Modifiers.Count; i++)
			{
				Modifier modifier = Modifiers[i];

				if (modifier.Prototype == modifierPrototype)
				{
					if (sourceActorId == Actor.IID.Invalid || modifier.SourceActorId == sourceActorId)
					{
						return modifier;
					}

					Modifier childModifier = modifier.FindChildModifier(sourceActorId);
					if (childModifier != null)
					{
						return childModifier;
					}
				}
			}

			return null;
		}

		/// <summary>
		/// At most one root per prototype is expected; extras are logged and the first match wins.
		/// </summary>
		private Modifier findModifierByPrototype(ModifierPrototype prototype)
		{
			Modifier foundModifer = null;

			for (int i = 0; i < Modifiers.Count; i++)
			{
				Modifier modifier = Modifiers[i];

				if (modifier.Prototype == prototype)
				{
					if (foundModifer != null)
					{
						Debug.LogError("More than one modifier of the same prototype is at the root level " + modifier);
					}
					else
					{
						foundModifer = modifier;
					}
				}
			}

			return foundModifer;
		}

		public void TrackModifier(Modifier modifier, bool track)
		{
			if (track)
			{
				if (Modifiers.Contains(modifier))
				{
					Debug.LogError("Modifier already tracked by collection " + modifier);
					return;
				}

				Modifiers.Add(modifier);
			}
			else
			{
				int index = Modifiers.IndexOf(modifier);
				if (index == -1)
				{
					Debug.LogError("Trying to untrack a modifier that was not tracked " + modifier);
					return;
				}

				Modifiers.RemoveAtSwapLast(index);
			}
		}

		/// <summary>
		/// Always takes Modifiers[0]: DestroyModifier untracks it and a promoted child is added
		/// back, so the loop ends only when every chain is gone. Clearing Owner lets SetOwner
		/// accept a new one.
		/// </summary>
		public void Clear()
		{
			if (Modifiers != null)
			{
				while (Modifiers.Count > 0)
				{
					Modifier modifier = Modifiers[0];
					modifier.DestroyModifier();
				}
			}

			Owner = null;
		}

		/// <summary>
		/// Disables each root flagged RemoveOnDetectHidden unless the revealer is the owner, and
		/// reports whether any was removed.
		/// </summary>
		public bool OnRevealHidden(Actor revealer)
		{
			bool removedHide = false;

			for (int i = Modifiers.Count - 1; i >= 0; i--)
			{
				Modifier modifier = Modifiers[i];

				if (modifier.Prototype.RemoveOnDetectHidden)
				{
					// Modifiers cannot reveal themselves
					if (revealer != modifier.Owner)
					{
						modifier.Enable(false);
						removedHide = true;
					}
				}
			}

			return removedHide;
		}

		public void OnAttacking(Actor target)
		{
			// target may be null, but it's up to derived modifiers to not try and access it
			for (int i = Modifiers.Count - 1; i >= 0; i--)
			{
				Modifier modifier = Modifiers[i];
				modifier.OnAttacking(target);
			}
		}

		public void OnConversation(Dialog dialog)
		{
			for (int i = Modifiers.Count - 1; i >= 0; i--)
			{
				Modifier modifier = Modifiers[i];
				
				if (modifier.Prototype.RemoveOnConversation)
				{
					modifier.DestroyModifier();
				}
			}
		}

		/// <summary>
		/// Every root gets OnDie, even those kept; stacked children do not, since the call is not
		/// forwarded.
		/// </summary>
		public void OnDie(Actor killer)
		{
			for (int i = Modifiers.Count - 1; i >= 0; i--)
			{
				Modifier modifier = Modifiers[i];
				modifier.OnDie(killer);
				if (modifier.Prototype.RemoveOnDeath)
				{
					modifier.DestroyModifier();
				}
			}
		}

		public void OnStartSkillAction(ActionSkill action)
		{
			for (int i = Modifiers.Count - 1; i >= 0; i--)
			{
				Modifier modifier = Modifiers[i];
				modifier.OnStartSkillAction(action);
			}
		}

		/// <summary>
		/// Write reserves a count byte, writes each saved root's prototype and chain, then patches
		/// the real count in; Saved false roots are skipped and more than 255 fail.
		/// </summary>
		public bool Transfer(Archive archive)
		{
			long position = archive.Position;

			byte modifierCount = 0;
			archive.TransferByte(ref modifierCount);

			if (archive.IsWrite())
			{
				for (int i = 0; i < Modifiers.Count; i++)
				{
					Modifier modifier = Modifiers[i];

					if (!modifier.Prototype.Saved)
					{
						continue;
					}

					if (modifierCount == byte.MaxValue)
					{
						Debug.LogErrorFormat("Too many modifiers in collection {0}", this);
						return false;
					}

					modifierCount++;

					ModifierPrototype prototype = modifier.Prototype;
					if (!archive.TransferPrefabReference(ref prototype, true))
					{
						return false;
					}

					if (!modifier.Transfer(archive))
					{
						return false;
					}
				}

				archive.TransferByteAt(position, ref modifierCount);
			}
			else
			{
				// Each root is rebuilt through AddModifier and then overwritten from the archive;
				// if AddModifier returns null, as for an immune or hallucinating owner, the whole
				// read fails.
				for (int i = 0; i < modifierCount; i++)
				{
					ModifierPrototype prototype = null;
					if (!archive.TransferPrefabReference(ref prototype, true))
					{
						return false;
					}

					Modifier modifier = AddModifier(prototype, null, prototype.DurationInTurnsDefault); 
					if (modifier == null)
					{
						Debug.LogError("Can't add modifier from archive " + prototype);
						return false;
					}

					if (!modifier.Transfer(archive))
					{
						return false;
					}
				}
			}

			return true;
		}

		public void RemoveNegative()
		{
			if (Modifiers.Count > 0)
			{
				// Backwards, because disabling untracks and swaps the last element into the
				// current slot. A promoted stacked child is tracked at the end, so the walk
				// starts again from the end after each removal.
				for (int i = Modifiers.Count - 1; i >= 0; i--)
				{
					Modifier modifier = Modifiers[i];

					if (modifier != null && modifier.Prototype.ModifierStyle == ModifierPrototype.Style.Negative)
					{
						modifier.Enable(false);
						i = Modifiers.Count;
					}
				}
			}
		}
	}
}
