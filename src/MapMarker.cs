using UnityEngine;

/// <summary>
/// A marker on the world map that opens the travel UI for its destination level.
/// </summary>
[RequireComponent( typeof( UIButtonEx ) )]
public class MapMarker : MonoBehaviour
{
	/// <summary>
	/// FindMapMarkerPrefab matches these against each prefab's MarkerIconId. Invalid (0) never
	/// matches.
	/// </summary>
	public enum IconId
	{
		Invalid = 0,

		// Normal area icons.  Also see MapBase.IsDungeonMap
		Dungeon = 100,
		Cosmic = 200,
		Cavern = 300,
		Lava = 400,
		Plasma = 500,
		
		// rifts.
		RiftFire = 1000,
		RiftEarth = 1100,
		RiftSky = 1200,
		RiftNature = 1300,
		RiftIce = 1400,
		RiftCosmic = 1500,
	}

	public MapMarker.IconId MarkerIconId;

	MapBase.MapId m_destinationMapId;
	System.Collections.Generic.List<PackedSpriteEx> m_difficultyIcons;

	/// <summary>
	/// Icons stay as children for reuse and are only hidden. Resetting the destination makes a
	/// reused marker do nothing on click until SetDestination runs.
	/// </summary>
	public void OnReturningToPool()
	{
		hideDifficultyIcons();

		m_destinationMapId = MapBase.MapId.Invalid;
	}

	void Start()
    {
        UIButtonEx button = GetComponent<UIButtonEx>();
        if ( button != null )
        {
            button.scriptWithMethodToInvoke = this;
            // The method is invoked by name, so renaming TravelToMap silently breaks marker
            // clicks.
            button.methodToInvoke = "TravelToMap";
		}
    }

	/// <summary>
	/// Returns the level that this marker was placed near, or null if an invalid
	/// marker destination was set.
	/// </summary>
	public Level GetDestinationLevel()
	{
		return Game.Instance.GetLevelById( m_destinationMapId );
	}

	/// <summary>
	/// Returns true if the player has visited the destination marker.
	/// </summary>
	public bool HasVisited()
	{
		Level destinationLevel = GetDestinationLevel();
		if( destinationLevel != null )
		{
			return destinationLevel.HasVisited;
		}

		return false;
	}

	public void SetDestination( LevelChain destLevelChain, WorldMap ownerWorldMap )
	{
		// Only the root level's MapId is kept. WorldMap.GetMapMarker matches on this same value.
		m_destinationMapId = destLevelChain.RootLevel.MapId;

		setDifficulty( destLevelChain );
	}

	public MapBase.MapId GetDestination()
	{
		return m_destinationMapId;
	}

	public void TravelToMap()
	{
		// Select this marker and begin travel.
		if( m_destinationMapId != MapBase.MapId.Invalid )
		{
			Game game = Game.Instance;

			Level markerDest = game.GetLevelById( m_destinationMapId );
			if( markerDest == null )
			{
				Debug.LogError( "Map has a marker on it with no associated level " + this );
				return;
			}
			else if( MapBase.Instance.Id == m_destinationMapId )
			{
				Debug.Log( "At the destination already: " + m_destinationMapId );
				return;
			}

			// The icon's screen position is passed so the panel can open from it.
			Vector3 destinationIconScreenPos = CameraManager.Instance.UICamera.WorldToScreenPoint( this.transform.position );

			TravelUI.Instance.Open( markerDest, destinationIconScreenPos );
		}
	}

	void hideDifficultyIcons()
	{
		// hide active difficulty icons
		if( m_difficultyIcons != null )
		{
			for( int i = 0; i < m_difficultyIcons.Count; i++ )
			{
				m_difficultyIcons[ i ].gameObject.SetActive( false );
			}
		}
	}

	void setDifficulty( LevelChain destLevelChain )
	{
		if( destLevelChain == null )
		{
			return;
		}

		hideDifficultyIcons();

		if( destLevelChain.ShowDifficulty )
		{
			// Get difficulty, convert to number of icons.  Let the UI designers choose how many
			// difficulty ratings makes sense for their UI.  Counting backwards to reveal
			// from difficult to easy.
			int diff = 0;
			PackedSpriteEx source = QuestManager.Instance.DifficultyIconPrefab;

			// pool and reuse icons.
			if( m_difficultyIcons == null )
			{
				m_difficultyIcons = new System.Collections.Generic.List<PackedSpriteEx>();
			}

			UIButtonEx button = GetComponent<UIButtonEx>();
			float buttonWidth = button.width;
			float buttonHeight = button.height;
			float spriteWidth = source.width;
			int difficulty = diff;
			int index = 0;
			// Post-decrement, so the loop runs diff times. Zero or a negative value places no
			// icons.
			while( difficulty-- > 0 )
			{
				PackedSpriteEx icon = null;

				// Reuses the first inactive icon. hideDifficultyIcons just deactivated all of
				// them, so earlier icons are reused before new ones are made.
				for( int i = 0; i < m_difficultyIcons.Count; i++ )
				{
					PackedSpriteEx candidate = m_difficultyIcons[ i ];
					if( !candidate.gameObject.activeSelf )
					{
						icon = candidate;
						break;
					}
				}

				if( icon == null )
				{
					icon = GameObject.Instantiate<PackedSpriteEx>( source );
					icon.Trans.parent = this.transform;

					m_difficultyIcons.Add( icon );
				}

				icon.gameObject.SetActive( true );

				// Stack the icons starting on the left, offsetting by half the width
				// of the marker, and by a bit of the width of the icon (eyeballing it for now).
				float xscale = 0.4f;
				float yscale = 0.7f;
				// Example: a 100x60 button and a 20-wide sprite put index 0 at (20, 21, -0.1) and
				// index 1 at (32, 21, -0.1). The step of 12 is 0.6 of the sprite width, so icons
				// overlap.
				Vector3 iconPos = new Vector3( buttonWidth / 2.0f * xscale + spriteWidth * 0.6f * index++, buttonHeight / 2.0f * yscale, -0.1f );
				icon.Trans.localPosition = iconPos;
			}
		}
	}
}
