/*
 * Keeps the minimap markers spawned for cells, places each one through the minimap given to
 * Initialize, and fades them all together through IFadable. AddMarker creates a marker,
 * initializes it for its actor, positions it on its cell and applies the current alpha, then
 * widens the recorded z range. UpdateMarkers and UpdateMarkerAlphas re-run position and alpha for
 * every marker, and FadableSetAlpha stores a new alpha before re-applying it. Initialize must be
 * called first, since m_minimap is passed to every position and alpha update.
 */
using UnityEngine;
using System.Collections.Generic;
using AssemblyCSharp;

/// <summary>
/// Contains a collection of generic minimap markers.  These markers are meant to be
/// lightweight objects that represent a cell's coordinates on the map + some sprite art
/// I don't want to take the time to port the complete grid markers to the minimap at this time.
/// </summary>
public class MinimapMarkerCollection : MonoBehaviour, IFadable
{
	Minimap m_minimap;
	List<MinimapMarker> m_markers;

	float m_alpha = 1.0f;
	/// <summary>
	/// These start at the opposite extremes, so the first marker added sets both to its own z.
	/// After that they only widen, and RemoveMarker leaves them unchanged.
	/// </summary>
	float m_foremostMarkerLocalZ = float.MaxValue;
	float m_backmostMarkerLocalZ = float.MinValue;

	public float ForemostMarkerLocalZ
    {
        get
        {
            return m_foremostMarkerLocalZ;
        }
    }

    public float BackmostMarkerLocalZ
    {
        get
        {
            return m_backmostMarkerLocalZ;
        }
    }

	public void Initialize( Minimap minimap )
	{
		m_minimap = minimap;
	}

	public MinimapMarker AddMarker( MinimapMarker markerPrefab, Cell cell, Actor actor )
	{
		if( markerPrefab == null )
		{
			Debug.LogError( "Marker prefab required for minimap marker" );
			return null;
		}
		if( cell == null )
		{
			Debug.LogError( "Cell required for minimap marker, prefab=" + markerPrefab + ", actor=" + actor );
			return null;
		}
		if( m_markers == null )
		{
			m_markers = new List<MinimapMarker>();
		}

		MinimapMarker markerInst = GameObject.Instantiate<MinimapMarker>( markerPrefab );

		if( markerInst == null )
		{
			Debug.LogError( "Unable to instance minimap marker " + markerPrefab );
			return null;
		}

		markerInst.Initialize( actor );

		m_markers.Add( markerInst );
		markerInst.SetLocation( cell, m_minimap );

		// The collection's own local position is what each marker's alpha calculation receives as
		// the minimap position.
		Vector3 minimapLocalPos = transform.localPosition;
		markerInst.UpdateAlpha( m_minimap, minimapLocalPos, m_alpha );

		m_foremostMarkerLocalZ = Mathf.Min( m_foremostMarkerLocalZ, markerInst.transform.localPosition.z );
		m_backmostMarkerLocalZ = Mathf.Max( m_backmostMarkerLocalZ, markerInst.transform.localPosition.z );

		return markerInst;
	}

	public bool RemoveMarker( MinimapMarker marker )
	{
		if( marker == null )
		{
			Debug.LogError( "Trying to remove a null marker" );
			return false;
		}

		if( !m_markers.Remove( marker ) )
		{
			Debug.LogError( "Trying to remove marker, but marker not found in collection. marker=" + marker );
			return false;
		}

		// Detaching before Destroy takes the marker out from under this transform at once, since
		// Destroy only takes effect later in the frame.
		marker.transform.parent = null;
		GameObject.Destroy( marker.gameObject );

		return true;
	}

	public void UpdateMarkers()
	{
		if( m_markers != null )
		{
			foreach( MinimapMarker mmarker in m_markers )
			{
				mmarker.UpdateScreenPosition( m_minimap );
			}
		}
	}

	public void UpdateMarkerAlphas()
	{
		Vector3 minimapLocalPos = transform.localPosition;

		if( m_markers != null )
		{
			for( int i = 0; i < m_markers.Count; i++ )
			{
				MinimapMarker mmarker = m_markers[ i ];
				mmarker.UpdateAlpha( m_minimap, minimapLocalPos, m_alpha );
			}
		}
	}

	public void ShowInteractives( bool show, bool doTransitions )
	{
		if( m_markers != null )
		{
			for( int i = 0; i < m_markers.Count; i++ )
			{
				MinimapMarker mmarker = m_markers[ i ];
				mmarker.ShowInteractive( show, doTransitions );
			}
		}
	}

	/// <summary>
	/// The stored alpha is also applied to markers added later, because AddMarker passes m_alpha to
	/// UpdateAlpha.
	/// </summary>
	public void FadableSetAlpha( float alpha )
	{
		m_alpha = alpha;
		UpdateMarkerAlphas();
	}

	public float FadableGetAlpha()
	{
		return m_alpha;
	}
}
