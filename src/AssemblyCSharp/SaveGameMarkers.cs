using System;
using System.Collections.Generic;
using UnityEngine;

namespace AssemblyCSharp
{
    /// <summary>
    /// Each entry is the first version that contains its change. Readers test archive.Version &gt;=
    /// entry, as SaveGameMarkers.Transfer does for AddedGameDifficulty.
    /// </summary>
    public static class SaveGameVersion
    {
        public static bool AutoWipeUnloadableGames = false;

        /// <summary>
        /// Equals the newest entry (AddedNewAffixFlag, 165), so adding an entry means raising this
        /// to that entry's value.
        /// </summary>
        public static short CurrentVersion = 165;           //Target version for loaded and saved games
        /// <summary>
        /// Same value as the structural-change entry at 137 further down.
        /// </summary>
        public static short BackwardsCompatible = 137;      //Backwards compatibility down to this version.
        public static short RecommendedNewGame = 137;       //New games are clamped to at least this version.

        //Beta Versions
        public static short RemoveHeaderVersion = 100;
        public static short AddedKeyMappings = 108;                 //Key mappings now saved in App settings, frustrum offset in options
        public static short HelpTooltipsEnabledSetting = 110;       //Help tooltips now appears as popup setting in pause menu.
        public static short RemovedResolutionFromAppSettings = 111; //Resolution isn't saved explicitly.
        public static short AddedResolutionEvaluation = 112;        //Determines optimal resolution for the device on launch.
        public static short AddedTurnVisualOption = 113;            //Added Turn Visual appearance option.

        
        public static short AddedSaveGameDataHash = 128;            //Added hash data to verify the complete save game data upon load

        public static short HDInAppSettings = 130;                  //High-Definition setting now read/written to app settings, instead of each save game

        public static short AddedGameDifficulty = 131;              //Added game difficulty

        public static short HDPropagatedToSaveGames = 136;          //HD setting is propagated from app settings to new/existing save games.

        public static short BetaWipeJune2016 = 137;                 //Beta June 2016 - structural changes. older save games are incompatible.
        public static short AddedGameSettingsMode = 138;            //Separate game setting for ToME / RoT

        //1.0
        public static short AddedGauntletManager = 139;
        public static short AddedPlayerGuid = 140;                  //Each players gets a random GUID assigned, overriding the old interal IDs
        public static short AddedDeathStats = 141;

        public static short AddedActorCreateTurn = 142;             //Actors now have their creation turn saved, defaults 0 for old games.

        public static short AddedRadiusAndOccupiedCellsToGoo = 143; //Goos now have radius and occupied cells saved/restored
    
        public static short RandomFollowerPopulation = 144;         //Added random follower population on save games(previously default population was done).

        public static short ClosedQuestCountInStoryline = 145;      //Adds Closed Quest Count for Storline

        public static short QuestManagerQuestRank = 146;
        public static short RemovedQuestRank = 147;                 //Clear TutorialQuestManager quest back to rank 1

        public static short RemovedMusicToggle = 148;               //Setting default to Music ON.

        public static short StoryLocationsPickedUsingSelector = 149;//Story locations are now selected using LocationSelector, preserving rarity.

        public static short ResetSavedAudioSettings = 150;          //Resets sounds settings back to 100%, after the updated formatting.
        public static short AddedDeviceSettings = 151;              //Added device settings as part of app settings.

        public static short AddedDebugAINoMove = 152;               //AI DEBUG Setting

        public static short AddedActorChangeTeam = 153;             //Migrated game saves have team id converted to ActorChangeTeam

        public static short AddedPopulatedEnemiesToLevel =154;      //Added persistent tracking toto track how many enemies generated on which levels
        public static short AddedUsedArchitectPlansToLevelChain = 155;//Added persistent tracking to track the architect plans already used by each level chain
        public static short AddedPlayerNextPet = 156;              //Added the player name to congratulate at the on set of his next pet.

        public static short FollowerRecruits = 157;                 //Follower recruiting

        public static short ChestAdditionalLoot = 158;              //Added numberof additinonal loot models to spawn in a chest as debug chest model.

        public static short DebugDamageMode = 159;                  //Added debug combat color mode, for player awareness of damage and threats.

        public static short DebugAutoResetDemoGames = 160;          //Added app auto-reset setting

        public static short RandomFollowerNames = 161;              //Added random follower name

        public static short RemovedChampionTitle = 162;             //Removed the champion title from being chosen by players, perform preemptive title changes.
        public static short EnchantingChangeNormalQualityOnly = 163;//Changed enchanting - magical items can only change to normal quality items. previously it switched to weapon or armor.
        public static short BackerUnlocks = 164;                    //Added backer unlocks which unlock enchanting scrolls and provide additional gold to gain on wipe.
        public static short AddedNewAffixFlag = 165;                //Adds a new flag to track if affixes were gained after loading a game (In a new build)
    }

    /// <summary>
    /// Index for a save. It records where the player data and each map's data sit in the archive,
    /// plus the player name, permadeath flag and level name shown when continuing from the main
    /// menu.
    /// </summary>
    public class SaveGameMarkers
    {
        /// <summary>
        /// Byte range of one block inside the archive. A cleared marker has DataPos set to
        /// Archive.PositionInvalid, which is the only thing IsValid tests; DataSize is not
        /// consulted.
        /// </summary>
        public struct DataMarker
        {
            public long DataPos;
            public long DataSize;

            public void Clear()
            {
                DataPos = Archive.PositionInvalid;
                DataSize = 0;
            }

            public override string ToString()
            {
                return string.Format("DataPos={0}, DataSize={1}", DataPos, DataSize);
            }

            /// <summary>
            /// Read and write share this method, so the field order here is the stored layout:
            /// position first, then size. It always returns true.
            /// </summary>
            public bool Transfer(Archive archive)
            {
                archive.TransferFixedLong(ref DataPos);
                archive.TransferFixedSize(ref DataSize);
                return true;
            }

            public bool IsValid()
            {
                return (DataPos != Archive.PositionInvalid);
            }

            /// <summary>
            /// Equals and GetHashCode keep the default value-type behaviour. Only == and != are
            /// written out, and they compare both fields.
            /// </summary>
            public override bool Equals(object obj)
            {
                return base.Equals(obj);
            }

            public override int GetHashCode()
            {
                return base.GetHashCode();
            }

            public static bool operator==(DataMarker a, DataMarker b)
            {
                return a.DataPos == b.DataPos && a.DataSize == b.DataSize;
            }

            public static bool operator!=(DataMarker a, DataMarker b)
            {
                return a.DataPos != b.DataPos || a.DataSize != b.DataSize;
            }
        }

        /// <summary>
        /// Ties a map id to its data block. Validity depends only on MapId, not on the inner
        /// DataMarker.
        /// </summary>
        public struct MapDataMarker
        {
            /// <summary>
            /// Never assigned here, so it holds default field values. Lookups return it when no map
            /// matches.
            /// </summary>
            public static MapDataMarker Invalid;

            public MapBase.MapId MapId;
            public DataMarker DataMarker;

            public bool IsValid()
            {
                return MapId != MapBase.MapId.Invalid;
            }

            public void Clear()
            {
                MapId = MapBase.MapId.Invalid;
                DataMarker.Clear();
            }

            public override bool Equals(object obj)
            {
                return base.Equals(obj);
            }

            public override int GetHashCode()
            {
                return base.GetHashCode();
            }

            public override string ToString()
            {
                return string.Format("MapId={0}, DataMarker={1}", MapId, DataMarker);
            }

            /// <summary>
            /// The id goes through a UInt64, so the archive stores the enum as an unsigned 64-bit
            /// value.
            /// </summary>
            public bool Transfer(Archive archive)
            {
                UInt64 mapId = (UInt64)MapId;
                archive.TransferUInt64(ref mapId);
                MapId = (MapBase.MapId)mapId;

                if (!DataMarker.Transfer(archive))
                {
                    return false;
                }

                return true;
            }

            public static bool operator ==(MapDataMarker a, MapDataMarker b)
            {
                return a.MapId == b.MapId && a.DataMarker == b.DataMarker;
            }

            public static bool operator !=(MapDataMarker a, MapDataMarker b)
            {
                return a.MapId != b.MapId || a.DataMarker != b.DataMarker;
            }
        }

        private int m_version;
        /// <summary>
        /// Written ahead of the markers on every save. Raise it when the layout of this class's
        /// data changes.
        /// </summary>
        private static int s_markersCurrentVersion = 1; //Bump of the format of this data

        private DataMarker m_playerDataMarker;
        private string m_playerName;                    //Player name for main menu continue display
        private bool m_permaDead;                       //If player has died on permadeath       
        /// <summary>
        /// Holds at most one entry per MapId, because SetMapDataMarker drops duplicates.
        /// </summary>
        private List<MapDataMarker> m_mapDataMarkers;   //Inside, data markers are different per version
        private string m_currentLevelLocalizedName;     //Current level, for main menu continue display


        public string PlayerName { get { return m_playerName; } }
        public bool IsPermaDead { get { return m_permaDead; } }
        public string CurrentLevelLocalizedName { get { return m_currentLevelLocalizedName; } }

        public SaveGameMarkers()
        {
            // Initial capacity only; the list grows past 16 maps.
            m_mapDataMarkers = new List<MapDataMarker>(16);

            Clear();
        }

        /// <summary>
        /// Only the markers are reset. Player name, permadeath flag and level name keep their
        /// values.
        /// </summary>
        public void Clear()
        {
            m_playerDataMarker.Clear();
            m_mapDataMarkers.Clear();
        }

        public void SetPlayerDataMarker(long dataPos, long dataSize)
        {
            m_playerDataMarker.DataPos = dataPos;
            m_playerDataMarker.DataSize = dataSize;
        }

        public DataMarker GetPlayerDataMarker()
        {
            return m_playerDataMarker;
        }

        /// <summary>
        /// A second marker for a MapId already present is logged and dropped, and the first one
        /// stays.
        /// </summary>
        public void SetMapDataMarker(MapDataMarker mapDataMarker)
        {
            MapDataMarker exisitingDataMarker = GetMapDataMarker(mapDataMarker.MapId);
            if (exisitingDataMarker.IsValid())
            {
                Debug.LogError(string.Format("Duplicate map data marker. Existing={0}, New={1}", exisitingDataMarker, mapDataMarker));
                return;
            }

            m_mapDataMarkers.Add(mapDataMarker);
        }

        /// <summary>
        /// Linear search by MapId. It returns MapDataMarker.Invalid when none matches, so callers
        /// check IsValid() on the result.
        /// </summary>
        public MapDataMarker GetMapDataMarker(MapBase.MapId mapId)
        {
            for (int i = 0; i < m_mapDataMarkers.Count; i++)
            {
                MapDataMarker marker = m_mapDataMarkers[i];
                if (marker.MapId == mapId)
                {
                    return marker;
                }
            }

            return MapDataMarker.Invalid;
        }

        public void SetPermaDead(bool permaDead)
        {
            m_permaDead = permaDead;
        }

        /// <summary>
        /// Null or empty names are refused and the previous name is kept. Returns whether the name
        /// was stored.
        /// </summary>
        public bool SetPlayerName(string playerName)
        {
            if (!String.IsNullOrEmpty(playerName))
            {
                m_playerName = playerName;
                return true;
            }

            return false;
        }

        /// <summary>
        /// A null level fails with false. A level chain without a display name still returns true
        /// but stores "Unknown".
        /// </summary>
        public bool SetCurrentLevelDetails(Level level)
        {
            if(level == null)
            {
                Debug.LogError("No current level to record details for in save game markers");
                return false;
            }

            if (level.LevelChain.DisplayName == null)
            {
                Debug.LogError(string.Format("Level {0} does not have a localized name to save in save game summary", level));
                m_currentLevelLocalizedName = "Unknown";
            }
            else
            {
                m_currentLevelLocalizedName = level.LevelChain.DisplayName.Translate(LocalizedText.TranslateFlag.None);
            }

            return true;
        }

        public bool Transfer(Archive archive)
        {
            // On write this puts the current marker format into the archive; on read the stored
            // value overwrites it.
            m_version = s_markersCurrentVersion;

            archive.TransferInt(ref m_version);

            if (!m_playerDataMarker.Transfer(archive))
            {
                return false;
            }

            archive.TransferString(ref m_playerName);
            // Archives from before AddedGameDifficulty (131) have no permadeath flag, so on read
            // the field keeps its current value.
            if (archive.Version >= SaveGameVersion.AddedGameDifficulty)
            {
                archive.TransferBool(ref m_permaDead);
            }

            // On write the count comes from the list; on read it is replaced by the stored count.
            int count = m_mapDataMarkers.Count;
            archive.TransferInt(ref count);

            // Reading rebuilds the list from scratch, so markers set before loading are discarded.
            if (archive.IsRead())
            {
                m_mapDataMarkers.Clear();
            }

            for (int i = 0; i < count; i++)
            {
                // Writing sends the existing entries. Reading fills a fresh struct and appends it
                // once it has been transferred.
                MapDataMarker marker = archive.IsWrite() ? m_mapDataMarkers[i] : new MapDataMarker();
                if (!marker.Transfer(archive))
                {
                    return false;
                }

                if (archive.IsRead())
                {
                    m_mapDataMarkers.Add(marker);
                }
            }

            // The level name comes last in the stored order, after all map markers.
            archive.TransferString(ref m_currentLevelLocalizedName);
            return true;
        }
    }
}
