using UnityEngine;

namespace AssemblyCSharp
{
	/// <summary>
	/// A rope a RopeSkill casts from a source actor to a target. Its end is an actor of its own,
	/// off the cells of the map, that travels from the source to the target; the rope lasts until
	/// Complete.
	/// </summary>
	public class Rope
	{
		/// <summary>
		/// Where on the source the rope is tied.
		/// </summary>
		public enum AnchorPosition
		{
			ActorMissilePoint,
		}

		public class CreateSettings
		{
			public Actor Source;
			public AnchorPosition SourceAnchorPosition;
			public CombatTarget CombatTarget;
			/// <summary>
			/// Scales the speed the end travels at.
			/// </summary>
			public float SpeedMultiplier = 1f;
			/// <summary>
			/// Whether the rope may be out along with others of its skill; otherwise casting it
			/// completes those.
			/// </summary>
			public bool MultiRopes;
			/// <summary>
			/// The rope's end reveals nothing on its way.
			/// </summary>
			public bool DisableReveal;
		}

		private Tween.IID m_travelTweenId;

		/// <summary>
		/// Sends the end from where it stands to the destination over the time given; on arrival
		/// onArrived is called with the rope as its param.
		/// </summary>
		public Rope(Actor anchorEnd, Vector3 destination, float travelSeconds, Tween.TweenCallback onArrived)
		{
			AnchorEnd = anchorEnd;
			PositionTween.PositionSettings travel = new PositionTween.PositionSettings();
			travel.Transform = anchorEnd.Trans;
			travel.Space = PositionTween.Space.Global;
			travel.Destination = destination;
			travel.TweenSettings.DurationInSeconds = travelSeconds;
			travel.TweenSettings.OnComplete = onArrived;
			travel.TweenSettings.OnCompleteParam = this;
			m_travelTweenId = TweenManager.Instance.StartPositionTween(travel);
		}

		/// <summary>
		/// The travelling end; null once the rope is complete.
		/// </summary>
		public Actor AnchorEnd { get; private set; }

		/// <summary>
		/// Stops the end where it is, if still travelling, so it never reports reaching the target,
		/// and takes it away. A complete rope stays complete.
		/// </summary>
		public void Complete()
		{
			TweenManager.Instance.Kill(ref m_travelTweenId);
			if (AnchorEnd != null)
			{
				AnchorEnd.Destroy();
				AnchorEnd = null;
			}
		}
	}
}
