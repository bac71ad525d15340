using UnityEngine;
using System;
using System.Collections.Generic;
using AssemblyCSharp;

public class WorldMap : Parchment
{
	/// <summary>
	/// Local Z offset given to every marker relative to the background plane.
	/// </summary>
	static float s_markerZOffset = -0.1f;
	delegate void IterateMarkerCallback( MapMarker marker, object userData );

	public Transform MarkerParent;
	public LocalizedText TravelToTitlePrefab;
	public LocalizedText TravelToTextPrefab;
	public UIButtonEx ButtonDebugRegen;
	public List<MapMarker> MapMarkerPrefabs;

	List<MapMarker> m_markers;

	/// <summary>
	/// Do this after close to move the camera first.
	/// </summary>
	Level m_destinationTravelToLevel;

	/// <summary>
	/// Represents the singleton instance if present in the scene, otherwise null.
	/// </summary>
	public static WorldMap Instance
	{
		get
		{
			return TownUI.Instance == null ? null : TownUI.Instance.WorldMap;
		}
	}

	/// <summary>
	/// Rebuilds from scratch each time. All markers go back to the pool, then every currently
	/// visible chain is re-added.
	/// </summary>
	void refresh()
	{
		ClearMarkers();

		foreach( LevelChain lc in Game.Instance.LevelChains.EnumerateLevelChains() )
		{
			if( lc.IsVisibleOnWorldMap() )
			{
				addLevelChain( lc );
			}
		}
	}

	public override void OnSystemCreated()
	{
		base.OnSystemCreated();
		Validate.Reference( this, MarkerParent );
		Validate.Reference( this, TravelToTitlePrefab );
		Validate.Reference( this, TravelToTextPrefab );

		// ClearMarkers and GetMapMarker accept a null list before this point.
		m_markers = new List<MapMarker>();
	}

	/// <summary>
	/// Removes the cavern marker representing the given cavern.
	/// </summary>
	/// <param name="levelChain">LevelChain.</param>
	public bool RemoveLevelChain( LevelChain levelChain )
	{
		MapMarker mapMarker = GetMapMarker( levelChain );
		if( mapMarker != null )
		{
			// The marker is returned to the pool even when it was not in the list. Only the return
			// value reports that case.
			bool removed = m_markers.Remove( mapMarker );

			if( !removed )
			{
				Debug.LogError( "Map marker not found in world map " + mapMarker );
			}

			mapMarker.gameObject.ClipHierarchy( false );

			GameObjectPools.Instance.FreeObject<MapMarker>( mapMarker );

			return removed;
		}

		return false;
	}

	MapMarker addLevelChain( LevelChain levelChain )
	{
		if( levelChain == null )
		{
			Debug.LogError( "Invalid level chain to add to world map" );
			return null;
		}

		if( !Validate.Verify( MarkerParent != null, "No marker container in parchment map" ) )
		{
			return null;
		}
		else if ( !Validate.Verify( Background != null, "No background for parchment map" ) )
		{
			return null;
		}

		// Null when no prefab matches the chain's icon id, because FindMapMarkerPrefab logs and
		// returns null.
		MapMarker markerInst =
			GameObjectPools.Instance.NewObject<MapMarker>( FindMapMarkerPrefab( levelChain.WorldMapMarkerIconId ) );

		if( markerInst == null )
		{
			Debug.LogError( string.Format( "Unable to instance map marker for levelChain {0}", levelChain ) );
			return null;
		}

		// add
		m_markers.Add( markerInst );

		// Clamped and converted against the background size, see mapLocationToLocalPosition.
		Vector3 localPosition = mapLocationToLocalPosition( levelChain.WorldMapPosition );

		markerInst.transform.parent = MarkerParent.transform;
		markerInst.transform.localPosition = localPosition;

		UIButton uiButton = markerInst.GetComponent<UIButton>();
		if( uiButton != null )
		{
			uiButton.soundOnClick = GameObjectUtils.FindWithTag<AudioSource>( MarkerPressedSoundTag );
		}

		markerInst.gameObject.SetActive( true );

		markerInst.gameObject.ClipHierarchy( false ); // clip each individually with proper rect

		markerInst.SetDestination( levelChain, this );

		return markerInst;
	}

	public void MapToggle()
	{
		ParchmentToggle();
	}

	protected override void onParchmentOpening()
	{
		// Markers must exist before pulseMarkers walks MarkerParent.
		refresh();

		base.onParchmentOpening();

		// Recursive: every UIButtonEx anywhere under MarkerParent is switched, not only the
		// top-level markers.
		pulseMarkers( MarkerParent, true );

		ButtonDebugRegen.gameObject.SetActive( AppServices.Instance.CheatsEnabled && AppServices.Instance.DebugUIVisible );
	}

	protected override void onParchmentClosed()
	{
		// Pulsing is turned off before the base close handling.
		pulseMarkers( MarkerParent, false );

		base.onParchmentClosed();
	}

	protected override void onParchmentOpen()
	{
		base.onParchmentOpen();
	}

	protected override void onParchmentClosing()
	{
		base.onParchmentClosing();
	}

	/// <summary>
	/// Sets a pulsing highlight on or off for all map markers
	/// </summary>
	void pulseMarkers( Transform transform, bool enabled )
	{
		UIButtonEx markerButton = transform.GetComponent<UIButtonEx>();
		if( markerButton != null )
		{
			markerButton.EnablePulse( enabled );
		}

		for( int i = 0; i < transform.childCount; i++ )
		{
			pulseMarkers( transform.GetChild( i ), enabled );
		}
	}

	/// <summary>
	/// Clears all markers.
	/// </summary>
	public void ClearMarkers()
	{
		if( m_markers != null )
		{
			for( int i = 0; i < m_markers.Count; i++ )
			{
				MapMarker mmarker = m_markers[ i ];
				mmarker.gameObject.ClipHierarchy( false );

				// All markers go back to the pool, then the list is emptied, so ClearMarkers can
				// be called repeatedly.
				GameObjectPools.Instance.FreeObject<MapMarker>( mmarker );
			}

			m_markers.Clear();
		}
	}

	/// <summary>
	/// Gets the map marker for the level chain, or null if none is found.
	/// </summary>
	public MapMarker GetMapMarker( LevelChain levelChain )
	{
		if( levelChain == null )
		{
			Debug.LogError( "Invalid level chain param to get map marker" );
			return null;
		}

		if( m_markers != null )
		{
			for( int i = 0; i < m_markers.Count; i++ )
			{
				MapMarker marker = m_markers[ i ];
				// Compares against the root level's MapId, the value SetDestination stores.
				if( marker.GetDestination() == levelChain.RootLevel.MapId )
				{
					return marker;
				}
			}
		}

		return null;
	}

	/// <summary>
	/// Converts a normalized map coord (0-1, bottom left to top right including each map edge)
	/// to the corresponding local coordinate inside the background sprite.
	/// </summary>
	Vector3 mapLocationToLocalPosition( Vector2 normalizedMapLocation )
	{
		Vector3 localPos = Vector3.zero;
		if( Background != null && MarkerParent != null )
		{
			// Out-of-range coordinates snap to the nearest edge. Y is subtracted from the top
			// edge, so y = 0 lands on the top. Example: an 800x600 background with (0.25, 0.5)
			// gives top-left (-400, 300) and local position (-200, 0, -0.1).
			normalizedMapLocation.x = Mathf.Clamp( normalizedMapLocation.x, 0.0f, 1.0f );
			normalizedMapLocation.y = Mathf.Clamp( normalizedMapLocation.y, 0.0f, 1.0f );

			float bgWidth = Background.width;
			float bgHeight = Background.height;

			Vector3 mapTl = new Vector3( -bgWidth / 2.0f, bgHeight / 2.0f, 0.0f );
			localPos = mapTl + new Vector3( bgWidth * normalizedMapLocation.x, -bgHeight * normalizedMapLocation.y, s_markerZOffset );
		}

		return localPos;
	}

	/// <summary>
	/// Walks the marker parent transform and invokes callback with the script
	/// attached for each transform found.  Assumes each entry is only a parent of one marker.
	/// </summary>
	void iterateMarkers( IterateMarkerCallback callback, object userData )
	{
		if( MarkerParent != null )
		{
			int markerCount = MarkerParent.transform.childCount;

			// Walks backwards so a callback that removes or reparents the current child does not
			// skip the next one.
			for( int i = markerCount - 1; i >= 0; i-- )
			{
				Transform markerTransform = MarkerParent.transform.GetChild( i );
				MapMarker marker = markerTransform.GetComponent<MapMarker>();
				if( marker != null )
				{
					callback.Invoke( marker, userData );
				}
			}
		}
	}

	/// <summary>
	/// Order matters: the travel quest must be accepted before the map closes. Any failure returns
	/// early, leaving the map state and input unchanged.
	/// </summary>
	public void CloseAndTravelTo( Level destination )
	{
		if( destination == null )
		{
			Debug.LogError( "Invalid destination" );
			return;
		}

		Player player = Player.GetPlayer( Player.Index.One );
		if( player == null )
		{
			Debug.LogErrorFormat( "Expected player when travelling to {0}", destination );
			return;
		}

		// make sure the quest is unlocked
		TravelGate travelGate = MapBase.Instance.TownTravelGate;
		if( travelGate == null )
		{
			Debug.LogErrorFormat( "Expected travel gate" );
			return;
		}

		Quest quest = travelGate.Quests.GetQuest( destination.LevelChain.QuestId );
		if( quest == null )
		{
			Debug.LogErrorFormat( "Unable to find quest on travel gate for destination {0}", destination );
			return;
		}

		// accept the travel permission quest for that map
		if( !quest.Accept( player.Quests ) )
		{
			Debug.LogErrorFormat( "Unable to accept quest {0} for destination {1} for player {2}", quest, destination, player );
			return;
		}

		// Kept for doTravel. Input stays disabled for the whole sequence, and nothing in this
		// class turns it back on before the map load.
		m_destinationTravelToLevel = destination;
		SetState( State.Closed );
		InputManager.Instance.Enable( false );
		// Waits for the parchment to finish closing before the camera sequence starts.
		EventScheduler.Instance.AddEvent
			(
				TimeSpan.FromSeconds( CloseTimeInSeconds ),
				null,
				onContinueTravelTo,
				null
			);
	}

	void onContinueTravelTo( object param )
	{
		// The sequence is: move over closeTime / 2 (1s), music stop, zoom and UI fade over
		// closeTime (2s), then fadeOutPortal (0.25s), then doTravel. That is about 2.25s after the
		// close delay.
		const float closeTime = 2.0f;
		float endZoom = 10.0f;

		CameraManager cameraManager = CameraManager.Instance;
		Camera camera = cameraManager.MainCamera;
		MapBase mapBase = MapBase.Instance;
		Player player = Player.GetPlayer( Player.Index.One );

		// Always zoom real close because we are going to fade to black and hide it anyway.
		Vector3 cameraPos = camera.transform.position;
		if( player != null && player.IsInWorld() )
		{
			Cell playerCell = player.Cell;
			cameraPos.x = playerCell.Trans.position.x;
			cameraPos.y = playerCell.Trans.position.y;
		}
		else if( mapBase.TownTravelGate != null )
		{
			Bounds gateBounds = mapBase.TownTravelGate.Actor.WorldBounds();
			cameraPos.x = gateBounds.center.x;
			cameraPos.y = gateBounds.center.y;

			// endZoom is the target orthographic size, so 2.5 frames the gate much tighter than
			// the default 10.
			endZoom = 2.5f;

			// switch gate to build layer to make sure it is in view even after final camera move
			CameraManager.Instance.BuildCamera.AddRef();
			// Drawn by the build camera, which fadeOutPortal fades last, so the gate stays visible
			// through the UI fade.
			mapBase.TownTravelGate.Actor.SwitchToLayer( Render.Layer.Build );
		}

		// Move near player
		cameraManager.MoveCamera( camera, cameraPos, true, closeTime / 2.0f, cameraManager.DefaultEaseMove, null, null, null );

		// Fade music
		MusicManager.Instance.Stop( closeTime );

		// zoom character in
		cameraManager.ZoomCamera( camera, camera.orthographicSize, endZoom, closeTime, cameraManager.DefaultEaseZoom, null );

		// And fade to black
		cameraManager.FadeTo( CameraManager.Instance.UICamera, Color.clear, Color.black, closeTime,
				cameraManager.DefaultEaseFade, fadeOutPortal, null );
	}

	void fadeOutPortal( Camera camera, object userParam )
	{
		CameraManager cameraManager = CameraManager.Instance;

		// fade out the portals
		cameraManager.FadeTo( CameraManager.Instance.BuildCamera, Color.clear, Color.black, 0.25f, cameraManager.DefaultEaseFade, doTravel, null );
	}

	void doTravel( Camera camera, object userParam )
	{
		// Null if the sequence has already travelled, because the field is cleared below before
		// GotoMap.
		if( m_destinationTravelToLevel == null )
		{
			Debug.LogErrorFormat( "No destination travel to level" );
			return;
		}

		Debug.Log( "Travelling to level: " + m_destinationTravelToLevel );

		// Remember the current map, where to arrive, etc.
		StartLocation startLocation = StartLocation.Create( m_destinationTravelToLevel.MapId );
		// Arrival uses the last recorded player coordinate on that map.
		startLocation.ArriveAtLastPlayerCoord = true;

		m_destinationTravelToLevel = null;

		Player.GetPlayer( Player.Index.One ).JoinNextRecruit();
		Game.Instance.GotoMap( startLocation, null, 0.25f );
	}

	public override InputEvent.EventResult ProcessInputEvent( InputEvent inputEvent )
	{
		switch( inputEvent.Action )
		{
			case InputEvent.EventAction.Command:
				Command.Id commandId = inputEvent.Data[ 0 ].CommandId;
				switch( commandId )
				{
					// Close and Map both toggle, so either key closes an open map.
					case Command.Id.Close:
					case Command.Id.Map:
						MapToggle();
						return InputEvent.EventResult.Consumed;
				}
				break;
		}

		return base.ProcessInputEvent( inputEvent );
	}

	public MapMarker FindMapMarkerPrefab( MapMarker.IconId iconId )
	{
		// Invalid or unmatched ids log and return null. With duplicate ids, the first matching
		// prefab wins.
		if( iconId != MapMarker.IconId.Invalid && MapMarkerPrefabs != null )
		{
			for( int i = 0; i < MapMarkerPrefabs.Count; i++ )
			{
				MapMarker prefab = MapMarkerPrefabs[ i ];
				if( prefab != null && prefab.MarkerIconId == iconId )
				{
					return prefab;
				}
			}
		}

		Debug.LogError( string.Format( "Map Marker prefab not found for icon id {0}", iconId ) );
		return null;
	}

	/// <summary>
	/// Test travel permission quests.
	/// </summary>
	public void OnDebugRegenerateQuests()
	{
		TravelGate travelGate = MapBase.Instance.TownTravelGate;
		if( travelGate != null )
		{
			// Forces quest regeneration, then rebuilds the markers so the results show
			// immediately.
			travelGate.Quests.TryGenerateQuests( Player.GetPlayer( Player.Index.One ), true );
			refresh();
		}
	}
}
