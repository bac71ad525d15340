using UnityEngine;
using System;
using AssemblyCSharp;

namespace AssemblyCSharp
{
	// This component also inherits from ArchiveComponent to support the use case where the
	// GameObject is active at SaveGame time. Because prefab components are normally archived
	// when their parent GameObject is inactive, they can never be archived at SaveGameTime this way.
	public class ArchivePrefabComponent : ArchiveComponent
	{
		/// <summary>
		/// Serves as the key in ArchiveComponentStore. It must stay unique across game objects, or
		/// lookups return the first component recorded.
		/// </summary>
		public string PrefabId;

		public string PrefabKey { get { return PrefabId; } } // This is here for code readability.

		public override bool Transfer (Archive archive)
		{
			// Still reports success after logging, so the surrounding archive operation continues.
			Debug.LogError (string.Format("Archive prefab component {0} with prefab key {1} is executing Transfer()", this, PrefabKey));

			return true;
		}

		/// <summary>
		/// Unity calls Reset when the component is added or reset in the editor. Passing false
		/// keeps any id already assigned.
		/// </summary>
		public void Reset ()
		{
			TryAssignId (false);
		}

		// This is public as a script will also call it.
		public bool TryAssignId (bool regenerate)
		{
			// Passing true replaces an existing id as well, giving the component a new key.
			if (regenerate || string.IsNullOrEmpty (PrefabId)) {
				PrefabId = System.Guid.NewGuid ().ToString ();
				Debug.Log (string.Format ("Generated new PrefabId {0} for {1}", PrefabId, this));
				return true;
			}
			return false;
		}

	}
}

public class AutoArchivePrefabComponentSet : AutoPrefabSet<ArchivePrefabComponent>
{
}
