/*
 * Shows one world map destination before travel: its translated name, a display copy of its map
 * marker and the quest listing for its level chain. Open fills the panel from a Level, using
 * pooled objects for the marker and the listing. OnOk records the destination and closes through
 * the cancel path. When the scroll is hidden, onScrollHidden hands that destination to
 * WorldMap.CloseAndTravelTo, and when the background has closed, onBackgroundClosed returns the
 * marker and the listing to their pools.
 */
using UnityEngine;

using AssemblyCSharp;

public class TravelUI : VerticalScroll
{
	public SpriteTextEx TextDestination;
	public SpriteTextEx TextDifficultyHeader;
	public Transform QuestListingParent;
	public Transform DestinationIconParent;
	public Transform DifficultyIconParent;

	Level m_destination;
	Level m_destinationAfterClose; // store destination in separate var, because it changes when the menu closes
	MapMarker m_destinationMarker;
	QuestListing m_questListing;

	public static TravelUI Instance
	{
		get
		{
			return TownUI.Instance.TravelUI;
		}
	}

	public override void OnSystemCreated()
	{
		base.OnSystemCreated();
		Validate.Reference( this, TextDestination );
		Validate.Reference( this, QuestListingParent );
		Validate.Reference( this, DestinationIconParent );
		Validate.Reference( this, DifficultyIconParent );
	}

	/// <summary>
	/// Only a level whose chain has a world map marker is accepted. All setup waits until the base
	/// Open(screen position) returns true.
	/// </summary>
	public void Open( Level destination, Vector3 destinationIconScreen )
	{
		if( destination == null )
		{
			Debug.LogError( "Invalid destination for travel UI" );
			return;
		}

		// Ensure we have permission to show this map.
		if( destination.LevelChain == null || !destination.LevelChain.HasWorldMapMarker )
		{
			Debug.LogError( "Destination has no marker " + destination );
			return;
		}

		if( Open( destinationIconScreen ) )
		{
			// The marker prefab is picked by the chain's icon id and parented at the origin of
			// DestinationIconParent, then moved onto this UI's layer.
			m_destinationMarker = GameObjectPools.Instance.NewObject<MapMarker>( 
				WorldMap.Instance.FindMapMarkerPrefab( destination.LevelChain.WorldMapMarkerIconId )
				);

			if( m_destinationMarker == null )
			{
				Debug.LogError( "Unable to instance destination marker for " + destination );
				return;
			}

			m_destinationMarker.transform.parent = DestinationIconParent;
			m_destinationMarker.transform.localPosition = Vector3.zero;

			m_destinationMarker.gameObject.SwitchToLayer( gameObject.layer );

			UIButtonEx destinationIconButton = m_destinationMarker.GetComponent<UIButtonEx>();

			if( destinationIconButton != null )
			{
				// The button is disabled so that clicking the copy does not run
				// MapMarker.TravelToMap, which would open this UI again.
				destinationIconButton.controlIsEnabled = false;
			}

			m_destination = destination;

			TextDestination.Text = destination.LevelChain.DisplayName.Translate();

			// Set difficulty display.
			int difficultyRating = 0;
			TextDifficultyHeader.gameObject.SetActive( difficultyRating > 0 );
			if( difficultyRating > 0 )
			{
				setDifficultyIcons( DifficultyIconParent, difficultyRating );
			}

			setQuest();
		}
	}

	/// <summary>
	/// Examine the destination level and return the first found level quest relating to
	/// this destination.
	/// </summary>
	Quest getDestinationQuest()
	{
		if( m_destination != null )
		{
			LevelChain levelChain = m_destination.LevelChain;
			if( levelChain != null && levelChain.QuestId != 0 )
			{
				TravelGate travelGate = MapBase.Instance.TownTravelGate;
				if( travelGate != null )
				{
					return travelGate.Quests.GetQuest( levelChain.QuestId );
				}
			}
		}

		return null;
	}

	/// <summary>
	/// The listing is cleared of data and detached before it goes back to the pool, so a reused
	/// listing starts empty.
	/// </summary>
	void destroyListing()
	{
		if( m_questListing != null )
		{
			m_questListing.SetListingData( null );
			m_questListing.transform.parent = null;

			GameLogicUI.Instance.QuestListingPool.Free( m_questListing );
			m_questListing = null;
		}
	}

	void setQuest()
	{
		// A listing left over from an earlier open is logged and freed, so one Open never holds
		// two listings.
		if( m_questListing != null )
		{
			Debug.LogError( "Travel UI already has a quest listing " + m_questListing );
			destroyListing();
		}

		Quest destinationQuest = getDestinationQuest();

		if( destinationQuest != null )
		{
			m_questListing = GameLogicUI.Instance.QuestListingPool.New();
			m_questListing.SetListingData( destinationQuest );
			m_questListing.transform.parent = QuestListingParent;
			m_questListing.transform.localPosition = Vector3.zero;
		}
	}

	/// <summary>
	/// Cancel leaves m_destinationAfterClose null, so closing without OK does not travel. It is
	/// cleared after use so a later close does not travel again.
	/// </summary>
	protected override void onScrollHidden( float alpha, IFadable fadable, object callbackParam )
	{
		base.onScrollHidden( alpha, fadable, callbackParam );

		m_destination = null;

		if( m_destinationAfterClose != null )
		{
			// Travel after closing.
			WorldMap.Instance.CloseAndTravelTo( m_destinationAfterClose );
		}

		m_destinationAfterClose = null;
	}

	/// <summary>
	/// The marker and listing are freed only once the background has finished closing, so they stay
	/// visible during the close animation.
	/// </summary>
	protected override void onBackgroundClosed( Tween tween, object param )
	{
		base.onBackgroundClosed( tween, param );

		// Free marker on release from cache.
		GameObjectPools.Instance.FreeObject<MapMarker>( m_destinationMarker );
		m_destinationMarker = null;

		destroyListing();
	}

	public override void OnOk()
	{
		m_destinationAfterClose = m_destination;

		OnCancel();
	}

	/// <summary>
	/// The Map command closes this panel as well as the base close commands.
	/// </summary>
	protected override bool isCloseUICommand( Command.Id commandId )
	{
		if( commandId == Command.Id.Map )
		{
			return true;
		}

		return base.isCloseUICommand( commandId );
	}
}
