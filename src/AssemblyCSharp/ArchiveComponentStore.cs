/*
 * Builds, once at construction, lookup tables from every ArchiveComponent's ClassId to its runtime
 * type and from every ArchivePrefabComponent's PrefabKey to the component, so archives can resolve
 * them later whether or not their GameObjects are active. The constructor walks all scene
 * GameObjects, including inactive ones. considerGameObject and considerObject call each other
 * recursively, following MonoBehaviours, child transforms and the values of public instance
 * fields, with ICollection fields expanded item by item. Two visited sets stop repeat visits and
 * reference cycles during the walk and are emptied once it ends. After construction only the two
 * lookup methods read the tables.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Reflection;

namespace AssemblyCSharp
{
	// This class is used to reference all Archive Components and Archive Prefab Components in the
	// Game for the purposes of Saving and Loading when Game objects are active or inactive.
	public class ArchiveComponentStore
	{
		/// <summary>
		/// Keyed by PrefabKey. The first component recorded for a key stays, and later ones with
		/// the same key are not stored.
		/// </summary>
		private Dictionary<string, ArchivePrefabComponent> m_componentPrefabsByKey = new Dictionary<string, ArchivePrefabComponent>();
		/// <summary>
		/// Keyed by ClassId. Holds the type of the first component seen with that id.
		/// </summary>
		private Dictionary<string, Type> m_componentTypesByClassId = new Dictionary<string, Type>();
		/// <summary>
		/// Visited sets used only during the constructor's walk. Each GameObject and object is
		/// processed at most once, so reference cycles between components end.
		/// </summary>
		private HashSet<GameObject> m_consideredGameObjects = new HashSet<GameObject>();
		private HashSet<object> m_consideredObjects= new HashSet<object> ();

		public ArchiveComponentStore()
		{
			// Find all Game objects (include inactive). Recursively look for Archive components
			// which are MonoBehaviours in each object. Within the behaviour recursively consider 
			// any serializable fields. Record all found Archive components and Archive prefab components.
			GameObject[] gameObjects = UnityEngine.Object.FindObjectsOfType(typeof(GameObject), true) as GameObject[];
			// The returned array also holds child objects, so a child is reached here even when
			// the recursion from its parent skips children.
			foreach (GameObject gameObject in gameObjects) {
				considerGameObject (gameObject);
			}

			// The lookup tables keep their contents. Only the visited sets, which would otherwise
			// hold references to every walked object, are emptied.
			m_consideredGameObjects.Clear ();
			m_consideredObjects.Clear ();
		}

		/// <summary>
		/// Reads the store owned by Director.Instance. This getter never constructs one.
		/// </summary>
		public static ArchiveComponentStore Instance {
			get {
				return Director.Instance.ComponentStore;
			}
		}
			
		public Type GetArchiveComponentTypeByClassId (string classId)
		{
			Type type;
			if (m_componentTypesByClassId.TryGetValue (classId, out type)) {
				return type;
			}
			return null;
		}

		public ArchivePrefabComponent GetPrefabComponentByKey (string prefabKey)
		{
			ArchivePrefabComponent archivePrefabComponent;
			if (m_componentPrefabsByKey.TryGetValue (prefabKey, out archivePrefabComponent)) {
				return archivePrefabComponent;
			}
			return null;
		}
		
		private void recordArchivePrefabComponent (ArchivePrefabComponent component)
		{
			if (component == null) {
				Debug.LogError ("Component is null!");
				return;
			}
			if (component.PrefabKey == null) {
				Debug.LogErrorFormat ("Componet {0} prefab key is null", component);
				return;
			}
			ArchivePrefabComponent prevComponent;
			// A duplicate key on the same GameObject is accepted silently, and one on another
			// GameObject is logged. In both cases the first entry is kept.
			if (!m_componentPrefabsByKey.TryGetValue (component.PrefabKey, out prevComponent)) {
				m_componentPrefabsByKey.Add (component.PrefabKey, component);
			} else {
				// This is not necessarily an error! Some prefab components are siblings on the same game object!
				if (prevComponent.gameObject != component.gameObject) {
					Debug.LogError ("PrefabKey collision archive componenets.  PrefabKey=" + component.PrefabKey + ", ArchiveComponent1=" + component + ", ArchiveComponent2=" + prevComponent);
				}
			}
		}

		private void recordArchiveComponent (ArchiveComponent component)
		{
			string classId = component.ClassId;
			Type type;
			if (!m_componentTypesByClassId.TryGetValue (classId, out type)) {
				m_componentTypesByClassId.Add (classId, component.GetType ());
			} else {
				// Seeing the same ClassId again with the same type is expected when several
				// instances exist. A different type is logged, and the first mapping is kept.
				if (type != component.GetType ()) {
					Debug.LogError (string.Format ("ClassId collision. Component={0}, Type={1}, ExistingType={2}", component, component.GetType (), type));
				}
			}
		}

		private bool isIgnored(GameObject gameObject)
		{
			// A null GameObject is never ignored. The name test is a substring match, so any name
			// containing the marker counts.
			if (gameObject != null && gameObject.name.Contains ("PrefabKeyIgnore")) {
				return true;
			}
			return false;
		}

		private bool canConsiderChildren(GameObject gameObject)
		{
			// Recursion never descends from the Game object or from an ignored object into its
			// children.
			if (Game.Instance != null && gameObject == Game.Instance.gameObject) {
				return false;
			}
			if (isIgnored (gameObject)) {
				return false;
			}
			return true;
		}

		private void considerGameObject (GameObject gameObject)
		{
			// Marking the object before visiting its components stops the component-to-owner
			// recursion in considerObject from looping back here.
			if (m_consideredGameObjects.Contains (gameObject)) {
				return;
			}

			m_consideredGameObjects.Add (gameObject);

			MonoBehaviour[] components = gameObject.GetComponents<MonoBehaviour>();
			foreach(MonoBehaviour component in components) {
				considerObject (component);
			}

			if (canConsiderChildren (gameObject)) {
				int numChildren = gameObject.transform.childCount;
				for (int childIndex = 0; childIndex < numChildren; ++childIndex) {
					Transform child = gameObject.transform.GetChild (childIndex);
					considerGameObject (child.gameObject);
				}
			}
		}

		private void considerObject (System.Object obj)
		{
			if (obj == null) {
				return;
			}
				
			if (m_consideredObjects.Contains (obj)) {
				return;
			}
			m_consideredObjects.Add (obj);

			MonoBehaviour monoBehaviour = obj as MonoBehaviour;
			// An object already marked visited is not revisited. Ignored objects, and components
			// on ignored GameObjects, record nothing and are not walked further.
			if (isIgnored (obj as GameObject) || (monoBehaviour != null && isIgnored (monoBehaviour.gameObject))) {
				return;
			}

			ArchiveComponent archiveComponent = obj as ArchiveComponent;
			if (archiveComponent != null) {
				recordArchiveComponent (archiveComponent);
			}
			ArchivePrefabComponent archivePrefabComponent = obj as ArchivePrefabComponent;
			if (archivePrefabComponent != null) {
				recordArchivePrefabComponent (archivePrefabComponent);
			}

			// For a component, its owning GameObject is also walked, which pulls in sibling
			// components and children.
			if (monoBehaviour != null) {
				considerGameObject (monoBehaviour.gameObject);
			} else {
				GameObject gameObject = obj as GameObject;
				if (gameObject != null) {
					considerGameObject (gameObject);
				}
			}

			// Only public instance fields are followed. Private fields and properties are not.
			Type objType = obj.GetType ();
			BindingFlags bindingFlags = BindingFlags.Instance | BindingFlags.Public;
			FieldInfo[] fieldInfos = objType.GetFields (bindingFlags);
			foreach (FieldInfo fieldInfo in fieldInfos) {
				object fieldValue = fieldInfo.GetValue (obj);
				if (fieldValue == null) {
					continue;
				}
				// Each item of a collection is considered, but the collection object itself is not
				// walked.
				ICollection fieldValueColl = fieldValue as ICollection;
				if (fieldValueColl != null) {
					foreach (object itemObj in fieldValueColl) {
						considerObject (itemObj);
					}
				} else {
					considerObject (fieldValue);
				}
			}
		}
	}
}
