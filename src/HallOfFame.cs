/*
 * Keeps up to five eulogies for one data folder, ranked by EulogySorter, and mirrors them as files
 * in that folder. Load rebuilds the list, without items, from every eulogy file found there.
 * TryInductPlayer adds a new death: it writes the eulogy's file only when the eulogy makes the
 * list, and deletes the file of any eulogy it replaces or pushes out.
 */
using System;
using System.Collections.Generic;
using System.IO;
using AssemblyCSharp;
using UnityEngine;

public class HallOfFame : MonoBehaviour
{
    public GameSettings.Difficulty Difficulty;
    public LocalizedText LocTitle;
    public bool ShowDifficultyInTitle;

    public string DataFolder;
    const int MaxTopPlayers = 5;
    List<Eulogy> m_topEulogies = new List<Eulogy>();

    public List<Eulogy> TopPlayers {
        get { return m_topEulogies; }
    }

    /// <summary>
    /// All halls share a root "Hall of Fame" folder under the persistent save folder, and each hall
    /// adds its DataFolder below it.
    /// </summary>
    public static string GetRootHallOfFameFolder() {
        string hallOfFameFolder = AppServices.GetPersistantSaveDataFolder();
        string rootHallOfFameDataFolder = Path.Combine(hallOfFameFolder, "Hall of Fame");
        return rootHallOfFameDataFolder;
    }

    public string GetHallOfFameFolderPath(bool forceExist = true) {
        string rootHallOfFameDataFolder = GetRootHallOfFameFolder();
        string rangerHallOfFameDataFolder = Path.Combine(rootHallOfFameDataFolder, DataFolder);
        // CreateDirectory does nothing if the folder already exists, so the path can be requested
        // on every call.
        if( forceExist )
            Directory.CreateDirectory(rangerHallOfFameDataFolder);
        return rangerHallOfFameDataFolder;
    }

    public void Load() {

        // Load the existing top player data from archives

        if( m_topEulogies.Count != 0 ) {
            Debug.LogErrorFormat("Expected 0 top players, but found {0}", m_topEulogies.Count);
            m_topEulogies.Clear();
        }

        // Hall of fame
        string hallOfFameFolderPath = GetHallOfFameFolderPath();
        string fileSearchPattern = string.Format("*{0}", Eulogy.TopPlayerExtension);
        string[] eulogyFiles = Directory.GetFiles(hallOfFameFolderPath, fileSearchPattern, SearchOption.TopDirectoryOnly);
        if( eulogyFiles != null )
            for( int iFile = 0; iFile < eulogyFiles.Length; iFile++ ) {
                string eulogyFile = eulogyFiles[iFile];
                Eulogy eulogy = new Eulogy(null, null);
                // Files are read without items, so only the summary fields and stats are held in
                // memory.
                if( eulogy.Load(eulogyFile, false) ) {
                    // A duplicate guid, or any file beyond the fifth, is rejected and left on
                    // disk; with more than five files, which ones are kept depends on the order
                    // GetFiles returns them.
                    if( addEulogy(eulogy) == false )
                        Debug.LogErrorFormat("Error adding eulogy {0}", eulogy);
                } else
                    Debug.LogErrorFormat("Error loading eulogy file {0}", eulogyFile);
            }
    }

    public Eulogy TryInductPlayer(Player player, Actor killer) {

        // Try to add the specified player to the top players list

        if( player == null )
            return null;

        Eulogy eulogy = new Eulogy(player, killer);

        // Ensure we don't add duplicates
        for( int i = 0; i < m_topEulogies.Count; i++ ) {
            Eulogy topEulogy = m_topEulogies[i];
            if( topEulogy.PlayerGuid == eulogy.PlayerGuid ) {
                m_topEulogies.Remove(topEulogy);
                topEulogy.ClearAndDelete();
            }
        }

        // While there is room, the eulogy joins the list only if its file saves.
        if( m_topEulogies.Count < MaxTopPlayers ) {
            if( eulogy.Save(this, player) )
            {
                m_topEulogies.Add(eulogy);
                m_topEulogies.Sort(EulogySorter.ByScore);
            }
        } else {
            // List full, add anyway to see if anything drops off
            m_topEulogies.Add(eulogy);
            m_topEulogies.Sort(EulogySorter.ByScore);

            // When the list is full, the new eulogy is sorted in as a sixth entry. If it lands
            // last it is removed and nothing is written; otherwise it is saved, and the entry now
            // last is dropped along with its file, bringing the list back to five.
            if( m_topEulogies.Last() != eulogy ) {
                if( eulogy.Save(this, player) ) {
                    Eulogy zombieEulogy = m_topEulogies.Last();
                    m_topEulogies.Remove(zombieEulogy);
                    zombieEulogy.ClearAndDelete();
                } else {
                    m_topEulogies.Remove(eulogy);
                }
            } else
                m_topEulogies.Remove(eulogy);
        }

        // The eulogy is returned even when it did not make the list.
        return eulogy;
    }

    private bool addEulogy(Eulogy eulogy) {

        for( int i = 0; i < m_topEulogies.Count; i++ ) {
            Eulogy existingEulogy = m_topEulogies[i];
            if( existingEulogy.PlayerGuid == eulogy.PlayerGuid ) {
                Debug.LogErrorFormat("Ignoring eulogy {0}, is a duplicate of {1}", eulogy, existingEulogy);
                return false;
            }
        }

        if( m_topEulogies.Count >= MaxTopPlayers ) {
            Debug.LogErrorFormat("Out of capacity to add eulogy {0}", eulogy);
            return false;
        }

        m_topEulogies.Add(eulogy);
        m_topEulogies.Sort(EulogySorter.ByScore);

        return true;
    }

    public void ClearNew() {
        for( int i = 0; i < m_topEulogies.Count; i++ )
            m_topEulogies[i].ClearNew();
    }
}
