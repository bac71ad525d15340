/*
 * Records a snapshot of a player at death (name, guid, rank, gold, healing potion count, killer,
 * location and game stats) and writes it to, or reads it from, one archive file per player under a
 * hall-of-fame folder. Saving clones the player's qualifying armor and weapons into m_items, then
 * writes the header fields, the stats and the items through the same transfer routine that reading
 * uses, and destroys the clones afterwards. Loading points m_dataFilepath at an existing file and
 * reads the same sequence, with the items only if asked. EulogySorter supplies the ordering used
 * to rank eulogies against each other.
 */
using System;
using System.Collections.Generic;
using System.IO;
using AssemblyCSharp;
using UnityEngine;

public class Eulogy {

    /// <summary>
    /// With a null player every field keeps its default, and this is the form Load fills in from a
    /// file; the killer is only read when a player is given. IsDead comes from the player's current
    /// state, so a eulogy can also describe a player who is still alive.
    /// </summary>
    public Eulogy(Player player, Actor killer) {

        if( player != null ) {
            m_playerName = player.TranslateDisplayName();
            m_playerGuid = player.Guid;
            m_rankBase = player.GetRankBase();
            m_goldAtDeath = player.Properties.GetInt(Property.Gold);
            // Only healing items carried on the person are counted, as set by the OnPerson filter.
            m_healingPotionCount = player.Inventories.GetCountOfType(LootManager.Instance.HealingItemPrefab, Inventory.Filter.OnPerson);
            m_timeOfDeath = DateTime.Now;
            m_new = true;
            m_dead = player.IsAlive() == false;

            if( player.IsInWorld() )
                m_locationName = player.Map.Level.GetDisplayName();
            else
                m_locationName = "Unknown";

            // The stats are taken through Clone rather than by holding the running game's own
            // GameStats object.
            m_gameStats = Game.Instance.GameStats.Clone() as GameStats;

            if( killer != null )
                m_killerName = killer.TranslateDisplayName(out m_killerNameIsProperName);
        }
    }

    /// <summary>
    /// File suffix for saved eulogies: Save appends it to the file name and HallOfFame.Load
    /// searches with it.
    /// </summary>
    public static string TopPlayerExtension = ".eulogy";

    public string PlayerName {
        get { return m_playerName; }
    }

    public Guid PlayerGuid {
        get { return m_playerGuid; }
    }

    public int RankBase {
        get { return m_rankBase; }
    }

    public int GoldAtDeath {
        get { return m_goldAtDeath; }
    }

    public int HealingPotionCount {
        get { return m_healingPotionCount; }
    }

    public DateTime TimeOfDeath {
        get { return m_timeOfDeath; }
    }

    /// <summary>
    /// True only for eulogies built from a live player. ClearNew resets it, and because it is not
    /// stored in the archive, every loaded eulogy reads as not new.
    /// </summary>
    public bool IsNew {
        get { return m_new; }
    }

    public void ClearNew() {
        m_new = false;
    }

    public string KillerName {
        get { return m_killerName; }
    }

    public bool KillerNameIsProperName {
        get { return m_killerNameIsProperName; }
    }

    public string LocationName {
        get { return m_locationName; }
    }

    public bool IsDead {
        get { return m_dead; }
    }

    public GameStats GameStats {
        get { return m_gameStats; }
    }

    public override string ToString() {
        return string.Format("{0}, Rank={1}, Guid={2}", m_playerName, m_rankBase, m_playerGuid);
    }

    /// <summary>
    /// The file is deleted first. If deletion throws, the error is logged and false is returned
    /// with all in-memory data left intact; a null path, as on a eulogy that was never saved or
    /// loaded, throws this way. File.Delete does not throw for a missing file, so that case counts
    /// as success. On success the held item clones are destroyed and only the identifying fields
    /// are blanked; gold, stats and killer data stay as they were.
    /// </summary>
    public bool ClearAndDelete() {

        try {
            File.Delete(m_dataFilepath);
        } catch( Exception e ) {
            Debug.LogErrorFormat("Error deleting file {0}, exception={1}", m_dataFilepath, e.ToString());
            return false;
        }

        DestroyItems();

        m_playerName = string.Empty;
        m_rankBase = 0;
        m_timeOfDeath = DateTime.MinValue;
        m_dataFilepath = string.Empty;

        return true;
    }

    /// <summary>
    /// HallOfFame calls this without items. With transferItems true, the item list must already be
    /// empty or the read fails.
    /// </summary>
    public bool Load(string dataFilepath, bool transferItems) {
        m_dataFilepath = dataFilepath;
        return transferTopPlayer(Archive.Mode.Read, transferItems);
    }

    /// <summary>
    /// Only armor or weapons qualify, and anything that is also a weapon spell is excluded even
    /// when it is a weapon.
    /// </summary>
    private bool isValidTopPlayerItem(Actor actor) {
        ActorManager am = ActorManager.Instance;
        if( ( actor.IsA(am.ArmorActorClassPrefab) || actor.IsA(am.WeaponActorClassPrefab) ) && actor.IsA(am.WeaponSpellClass) == false )
            return true;
        return false;
    }

    /// <summary>
    /// Null entries are skipped, and the list ends up empty in every case.
    /// </summary>
    public void DestroyItems() {
        for( int i = 0; i < m_items.Count; i++ ) {
            Actor actor = m_items[i];
            if( actor != null )
                actor.Destroy();
        }

        m_items.Clear();
    }

    /// <summary>
    /// Clones every qualifying actor from the player's equipment inventories into m_items. If one
    /// clone fails, enumeration stops and DestroyItems runs, so on failure the list ends up empty,
    /// including any items an earlier call had left in it.
    /// </summary>
    public bool AddItems(Player player) {

        if( player == null ) {
            Debug.LogErrorFormat("Can't save items from null player");
            return false;
        }

        bool error = false;
        InventoryCollection.EnumerateOption eo = InventoryCollection.EnumerateOption.EquipmentInventories;
        foreach( Actor actor in player.Inventories.EnumerateActors(eo) ) {
            if( isValidTopPlayerItem(actor) ) {
                Actor itemCopy = actor.Clone();
                if( itemCopy != null )
                    m_items.Add(itemCopy);
                else {
                    Debug.LogErrorFormat("Error cloning actor {0} for eulogy archive", actor);
                    error = true;
                    break;
                }
            }
        }

        if( error )
            DestroyItems();

        return error == false;
    }

    /// <summary>
    /// Requires a hall of fame and a filled name and guid. The file name is the name, a space, the
    /// guid and the extension, e.g. "Name g.eulogy" for a player called Name with guid g, placed in
    /// the hall's folder, which is created if missing. An existing file is never overwritten. Items
    /// are cloned only for the write and are destroyed afterwards whether or not the write
    /// succeeded.
    /// </summary>
    public bool Save(HallOfFame hallOfFame, Player player) {

        if( hallOfFame == null ) {
            Debug.LogErrorFormat("Hall of fame required to save eulogy {0}", this);
            return false;
        }

        if( string.IsNullOrEmpty(m_playerName) || m_playerGuid == Guid.Empty ) {
            Debug.LogErrorFormat("Eulogy {0} data not set, cannot save", this);
            return false;
        }

        string folderPath = hallOfFame.GetHallOfFameFolderPath(true);
        string filename = string.Format("{0} {1}{2}", m_playerName, m_playerGuid.ToString(), TopPlayerExtension);
        // The path is stored even if the checks below fail, so a failed save still leaves the
        // eulogy pointing at this file.
        m_dataFilepath = Path.Combine(folderPath, filename);

        if( File.Exists(m_dataFilepath) ) {
            Debug.LogErrorFormat("Eulogy file already exists! {0}", m_dataFilepath);
            return false;
        }

        // Add items from player
        if( AddItems(player) == false ) {
            Debug.LogErrorFormat("Error adding items from {0} to eulogy {1}", player, this);
            return false;
        }

        bool success = transferTopPlayer(Archive.Mode.Write, true);

        DestroyItems();

        return success;
    }

    /// <summary>
    /// Read and write share this path: it checks the file path, requires an existing file for
    /// reads, opens the stream in the matching mode and passes an Archive over it to transfer.
    /// Exceptions are logged and turned into false, and the stream is closed in every case.
    /// </summary>
    private bool transferTopPlayer(Archive.Mode mode, bool transferItems) {

        // Transfer the top player data to/from a file

        if( string.IsNullOrEmpty(m_dataFilepath) ) {
            Debug.LogErrorFormat("Invalid data filename {0} for eulogy", m_dataFilepath);
            return false;
        }

        if( mode == Archive.Mode.Read ) {
            if( File.Exists(m_dataFilepath) == false ) {
                Debug.LogErrorFormat("Eulogy file {0} does not exist", m_dataFilepath);
                return false;
            }
        }

        bool success = false;
        FileStream fileStream = null;
        try {
            // File.OpenWrite does not truncate an existing file; Save has already refused to write
            // when the file exists.
            fileStream = mode == Archive.Mode.Read ? File.OpenRead(m_dataFilepath) : File.OpenWrite(m_dataFilepath);
            Archive.Flag flags = Archive.Flag.AssignNewActorIds; // Assign a new actor Id's as we don't want to collide with the play's id's
            Archive playerDataArchive = new Archive(mode, fileStream, ArchiveComponentStore.Instance, flags);
            success = transfer(playerDataArchive, transferItems);
        } catch( Exception e ) {
            Debug.LogErrorFormat("Exception with eulgoy file. mode={0}, filePath={1}, exception={2}", mode, m_dataFilepath, e.ToString());
        } finally {
            if( fileStream != null ) {
                fileStream.Close();
                fileStream = null;
            }
        }

        if( success == false )
            Debug.LogErrorFormat("Error using eulgoy file. mode={0}, filePath-{1}", mode, m_dataFilepath);

        return success;
    }

    /// <summary>
    /// Fields are read or written in one fixed order that is the same in both directions. Adding,
    /// removing or reordering a field here changes the file layout, and files written in the old
    /// order can then no longer be read. m_new and m_dataFilepath are not stored.
    /// </summary>
    private bool transfer(Archive archive, bool transferItems) {
        archive.TransferString(ref m_playerName);
        archive.TransferGuid(ref m_playerGuid);
        archive.TransferInt(ref m_rankBase);
        archive.TransferInt(ref m_goldAtDeath);
        archive.TransferInt(ref m_healingPotionCount);
        archive.TransferDateTime(ref m_timeOfDeath);
        archive.TransferString(ref m_killerName);
        archive.TransferBool(ref m_killerNameIsProperName);
        archive.TransferString(ref m_locationName);
        archive.TransferBool(ref m_dead);

        // The stats follow the header fields; if they fail, the method returns before any items
        // are touched.
        if( m_gameStats.Transfer(archive) == false )
            return false;

        // Top Players items
        if( transferItems ) {

            if( archive.IsRead() ) {
                if( m_items.Count != 0 ) {
                    Debug.LogErrorFormat("Expected 0 items in eulogy item list but found {0}", m_items.Count);
                    return false;
                }
            }

            // On write, numItems is the list count; on read, the same call replaces it with the
            // stored count, which then drives the loop.
            int numItems = m_items.Count;
            archive.TransferInt(ref numItems);

            for( int i = 0; i < numItems; i++ ) {
                // On read the actor starts as null and TransferToFromArchive supplies it; on write
                // the existing clone is passed in.
                Actor actor = archive.IsWrite() ? m_items[i] : null;
                if( Actor.TransferToFromArchive(ref actor, archive) == false ) {
                    return false;
                }
                if( archive.IsRead() )
                    m_items.Add(actor);
            }
        }

        return true;
    }

    private string m_playerName = string.Empty;
    private Guid m_playerGuid;
    private int m_rankBase;
    private int m_goldAtDeath;
    private int m_healingPotionCount;
    private DateTime m_timeOfDeath;
    private bool m_new;
    private string m_killerName = string.Empty;
    private bool m_killerNameIsProperName;
    private string m_locationName = string.Empty;
    private bool m_dead;

    /// <summary>
    /// Path of the backing file: set by Save or Load and blanked by ClearAndDelete.
    /// </summary>
    private string m_dataFilepath;
    private GameStats m_gameStats = new GameStats();
    /// <summary>
    /// Item clones. They are only held between AddItems and the end of Save, or after a Load with
    /// items.
    /// </summary>
    List<Actor> m_items = new List<Actor>();
}

namespace AssemblyCSharp {

    public static class EulogySorter {

        public static SorterByScore ByScore = new SorterByScore();

        public class SorterByScore : IComparer<Eulogy> {
            /// <summary>
            /// Orders best first: for descending keys b is compared with a, and steps is the one
            /// key compared a with b. Each tie falls through to the next key, and the final guid
            /// tie-break is also descending. For example, with equal ranks and kills, 40 items
            /// against 25 puts the 40-item eulogy first.
            /// </summary>
            public int Compare(Eulogy a, Eulogy b) {

                // Sort by
                // 1) Descending: Player level: if you're too hardcore to die, go play magicka
                // 2) Descending: Enemies killed: you've done something
                // 3) Descending: Items collected
                // 4) Desceding: Gold
                // 5) Ascending: Steps taken: Dying faster is better
                // 6) Descending: Time of death
                // 7) Guid: So at least they're consistent

                int iCmp = b.RankBase.CompareTo(a.RankBase);
                if( iCmp == 0 ) {

                    iCmp = b.GameStats.EnemiesKilled.CompareTo(a.GameStats.EnemiesKilled);
                    if( iCmp == 0 ) {

                        iCmp = b.GameStats.ItemsPickedUp.CompareTo(a.GameStats.ItemsPickedUp);
                        if( iCmp == 0 ) {

                            iCmp = b.GameStats.GoldAcquired.CompareTo(a.GameStats.GoldAcquired);
                            if( iCmp == 0 ) {

                                iCmp = a.GameStats.StepsTaken.CompareTo(b.GameStats.StepsTaken);
                                if( iCmp == 0 ) {

                                    iCmp = b.TimeOfDeath.CompareTo(a.TimeOfDeath);
                                    if( iCmp == 0 )
                                        iCmp = b.PlayerGuid.CompareTo(a.PlayerGuid);
                                }
                            }
                        }
                    }
                }

                return iCmp;
            }
        }
    }

}
