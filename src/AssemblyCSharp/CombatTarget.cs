namespace AssemblyCSharp
{
	/// <summary>
	/// What a skill is aimed at: an actor, or a coordinate on a map. An actor target follows the
	/// actor: its coordinate is where the actor stands now.
	/// </summary>
	public struct CombatTarget
	{
		public static readonly CombatTarget Invalid = new CombatTarget();

		private Actor m_actor;
		private bool m_actorSet;
		private Map m_map;
		private MapCoord m_coord;

		public CombatTarget(Actor actor)
			: this(actor, (actor != null) ? actor.Coord : MapCoord.Invalid)
		{
		}

		public CombatTarget(Actor actor, MapCoord coord)
		{
			m_actor = actor;
			m_actorSet = (actor != null);
			m_map = (actor != null) ? actor.Map : null;
			m_coord = coord;
		}

		public CombatTarget(Cell cell)
			: this((cell != null) ? cell.Map : null, (cell != null) ? cell.Coord : MapCoord.Invalid)
		{
		}

		public CombatTarget(Map map, MapCoord coord)
		{
			m_actor = null;
			m_actorSet = false;
			m_map = map;
			m_coord = coord;
		}

		/// <summary>
		/// The targeted actor; null when none was given or it has been destroyed since.
		/// </summary>
		public Actor TargetActor { get { return (m_actor != null) ? m_actor : null; } }

		public MapCoord TargetCoord
		{
			get { return (IsActorSet && m_actor.Coord != MapCoord.Invalid) ? m_actor.Coord : m_coord; }
		}

		public Map TargetMap
		{
			get { return (IsActorSet && m_actor.Map != null) ? m_actor.Map : m_map; }
		}

		/// <summary>
		/// An actor was given and still exists.
		/// </summary>
		public bool IsActorSet { get { return m_actorSet && m_actor != null; } }

		/// <summary>
		/// An actor was given, whether or not it still exists.
		/// </summary>
		public bool WasActorSet { get { return m_actorSet; } }

		/// <summary>
		/// An actor target that still exists, or a coordinate on a map.
		/// </summary>
		public bool IsValid()
		{
			if (m_actorSet)
			{
				return m_actor != null;
			}
			return m_map != null && m_coord != MapCoord.Invalid;
		}

		/// <summary>
		/// The targeted actor still stands on the coordinate it was targeted at.
		/// </summary>
		public bool IsActorAtTargetCoord()
		{
			return IsActorSet && m_actor.Coord == m_coord;
		}

		public void Clear()
		{
			this = Invalid;
		}

		public override string ToString()
		{
			return string.Format("target(actor={0}, coord={1})", m_actor, m_coord);
		}
	}
}
