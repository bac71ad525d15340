using UnityEngine;

namespace AssemblyCSharp
{
	public static class PrefabSystem
	{
		/// <summary>
		/// Instantiates the system prefab as a child of parent, then calls OnSystemCreated on it
		/// when it is an IPrefabSystem. worldPositionStays is handed to Transform.SetParent.
		/// </summary>
		public static T InstanceSystem<T>(T prefab, GameObject parent, bool worldPositionStays = true) where T : MonoBehaviour
		{
			T system = Object.Instantiate(prefab);
			if (system == null)
			{
				Debug.LogError("Unable to instance system from prefab " + prefab);
				return null;
			}

			system.transform.SetParent(parent.transform, worldPositionStays);
			Debug.Log("Created system " + system.name);

			IPrefabSystem prefabSystem = system as IPrefabSystem;
			if (prefabSystem != null)
			{
				prefabSystem.OnSystemCreated();
			}
			return system;
		}
	}
}
