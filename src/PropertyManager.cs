/*
 * Holds the shared pools for lists, property enumerators and property changes, reached through
 * Game.Instance. OnSystemCreated creates the pools, so it must run before any New or Free call.
 */
using UnityEngine;
using AssemblyCSharp;

public class PropertyManager : MonoBehaviour, IPrefabSystem
{
	public AssemblyCSharp.ListPool ListPool;
	public HeapObjectPool<AssemblyCSharp.PropertyCollection.PropertyEnumerator> PropertyEnumeratorEnumeratorPool;
	private HeapObjectPool<AssemblyCSharp.PropertyChange> m_propertyChangePool;
	
	public static PropertyManager Instance
	{
		get{ return Game.Instance.PropertyManager; }
	}

	public virtual void OnSystemCreated()
	{
		ListPool = new ListPool();
		PropertyEnumeratorEnumeratorPool = new HeapObjectPool<AssemblyCSharp.PropertyCollection.PropertyEnumerator>( 4 );
		m_propertyChangePool = new HeapObjectPool<AssemblyCSharp.PropertyChange>( 4 );
	}

	public AssemblyCSharp.PropertyChange NewPropertyChange()
	{
		return m_propertyChangePool.New();
	}
	
	public void FreePropertyChange( AssemblyCSharp.PropertyChange change )
	{
		// The change is cleared before it goes back to the pool, so a later NewPropertyChange gets
		// an empty one.
		change.Clear();
		m_propertyChangePool.Free( change );
	}
}
