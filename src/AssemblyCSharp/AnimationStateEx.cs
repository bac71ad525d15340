/*
 * Recycles Spine track entries through a free list, so entries the base animation state releases
 * are handed out again instead of being reallocated. Each newly built entry gets its event,
 * complete and end callbacks wired to the skeleton's SpineController.
 */
using System.Collections.Generic;

using Spine;

namespace AssemblyCSharp
{
	public class AnimationStateEx : AnimationState
	{
		private SkeletonAnimationEx m_skeleton;

		private List<TrackEntry> m_freeTrackEntries;

		public AnimationStateEx(SkeletonAnimationEx skeleton, AnimationStateData data) : base (data)
		{
			m_skeleton = skeleton;

			m_freeTrackEntries = new List<TrackEntry> ();
		}

		protected override TrackEntry newTrackEntry (Animation animation)
		{
			if (m_freeTrackEntries.Count > 0)
			{
				// Taking from the end of the list means removal shifts no other elements.
				int index = m_freeTrackEntries.Count - 1;
				TrackEntry retVal = m_freeTrackEntries [index];
				m_freeTrackEntries.RemoveAt (index);
				return retVal;
			}
			else
			{
				TrackEntry retVal = new TrackEntry ();

				SpineController spineController = m_skeleton.SpineController;
				// Handlers are attached only when an entry is first built, and reused entries keep
				// those subscriptions. An entry built while no controller was found never gets
				// them.
				if (spineController != null)
				{
					retVal.Event += spineController.OnAnimationEvent;
					retVal.Complete += spineController.OnAnimationComplete;
					retVal.End += spineController.OnAnimationEnd;
				}

				return retVal;
			}
		}

		protected override void freeTrackEntry (TrackEntry entry)
		{
			if (entry != null)
			{
				m_freeTrackEntries.Add (entry);
			}
		}
	}
}
