/*
 * Represents one save slot file and performs all reads and writes on it through GameArchive. Each
 * public operation hands a private worker to manipulateGameFile, which opens the file in the
 * requested mode, builds a GameArchive over it and returns the worker's result. Workers that need
 * extra inputs or outputs get them through member fields set just before the call and cleared just
 * after it. The file holds a header, then the game data, then the markers block; the header
 * records the markers position, the start of the game data and an SHA-512 hash of everything from
 * that start to the end of the file. Slot numbers are parsed from and formatted into file names,
 * and temporary files are finished by stripping their last extension.
 */
using UnityEngine;
using System.Security.Cryptography;
using System;
using System.IO;

namespace AssemblyCSharp
{
	public class SaveGame
	{
		public static string FilenamePrefix = "Rogue_Wizards_Slot";
		public static string FileExtension = ".savegame";
		/// <summary>
		/// Joins prefix and slot number. GetSlotFromFilepath locates the slot by the last
		/// occurrence of this character.
		/// </summary>
		private static char s_indexSeparator = '_';

		public static string TempExtension = ".temp";
		public static string MoveExtension = ".moving";

		private const int kBufSize = 4096;

		private string m_filePath;
		/// <summary>
		/// Stays -1 when no usable slot could be derived from an existing path.
		/// </summary>
		private int m_slotIndex = -1;
		private DateTime m_createTime;
		private DateTime m_lastModifiedTime;
		private SaveGameHeader m_header;
		private bool m_isValid;
		private string m_saveGameFolder;
		private SaveGame m_previousSaveGame;
		private bool m_useTempFile;
		private bool m_dataIntegrityVerified;

		/// <summary>
		/// Scratch state passed between a public method and its worker callback. Each field is set
		/// before manipulateGameFile runs and reset afterwards.
		/// </summary>
		private Player m_loadPlayerResult;
		private MapBase m_mapToLoad;
		private SaveGameMarkers.MapDataMarker m_copyMapSource;
		private GameArchive m_copyMapDestArchive;
		private byte[] m_copyBuffer;

		public string FilePath { get { return m_filePath; } }
		public string Filename { get { return Path.GetFileName (m_filePath); } }
		public DateTime CreateTime { get { return m_createTime; } }
		public DateTime LastModifiedTime { get { return m_lastModifiedTime; } }
		public short Version { get { return m_header.Version; } }
		public int SlotIndex { get { return m_slotIndex; } }
		public SaveGameMarkers Markers { get; private set; }
		public string PlayerName { get { return Markers.PlayerName; } }
		public string LocationName { get { return Markers.CurrentLevelLocalizedName; } }
		public bool IsPermaDead { get { return Markers.IsPermaDead; } }
		public bool IsValid { get { return m_isValid; } }
		public bool IsGauntlet { get { return m_header.GameMode == GameSettings.Mode.Gauntlet; } }
		public SaveGame PreviousSaveGame { get { return m_previousSaveGame; } }
		public bool IsDataIntegrityVerifyed { get { return m_dataIntegrityVerified; } }

		// Useful for debugging.
		public override string ToString ()
		{
			return string.Format ("SaveGame {0} version={1}, slot={2}, file={3}", m_header.HD ? "HD" : string.Empty, Version, SlotIndex, FilePath);
		}

		/// <summary>
		/// A null filePath builds a new path from slotIndex, where -1 means the lowest free slot. A
		/// given path must contain a parsable slot, or m_filePath becomes null.
		/// </summary>
		public SaveGame(int slotIndex, string filePath, SaveGame previousSaveGame, bool useTempFile)
		{
			m_useTempFile = useTempFile;
			m_saveGameFolder = GetSaveGameFolder ();
			m_previousSaveGame = previousSaveGame;
			m_createTime = DateTime.Now;
			m_lastModifiedTime = m_createTime;
			m_header = new SaveGameHeader ();
			Markers = new SaveGameMarkers();
			m_filePath = filePath;
			if (m_filePath == null) {
				m_filePath = getSaveFilepath(slotIndex, out m_slotIndex); // Returns null if it could not find an appropriate save slot
			} else {
				m_slotIndex = GetSlotFromFilepath(m_filePath);
				if (m_slotIndex < 0) {
					Debug.LogError ("Error extracting slot from existing save filepath " + m_filePath);
					m_filePath = null;
				}
			}
			// File.Exists returns false for a null path, so for new or unresolved files the times
			// stay at construction time.
			if (File.Exists (m_filePath)) {
				m_createTime = File.GetCreationTime (m_filePath);
				m_lastModifiedTime = File.GetLastWriteTime (m_filePath);
			}
		}

		// Tells us if this save game object is setup with a compatible header version number.
		public bool CanBeVersioned ()
		{
			// Version comes from the header, which holds the current version until a header is
			// read from a file.
			if (Version < SaveGameVersion.BackwardsCompatible) {
				return false;
			}
			return true;
		}

		public static string GetSaveGameFolder()
		{
			string persistentFolder = AppServices.GetPersistantSaveDataFolder ();
			string saveGameFolder = Path.Combine (persistentFolder, "Saved Games");
			// Directory.CreateDirectory also succeeds when the folder already exists and returns
			// its info.
			if (Directory.CreateDirectory (saveGameFolder) == null) {
				Debug.LogError ("Unable to create save game folder " + saveGameFolder);
				return null;
			}
			return saveGameFolder;
		}

		public void ClearPreviousSaveGame()
		{
			if (m_previousSaveGame == null) {
				Debug.LogError ("No previous save game found. saveGame=" + this);
				return;
			}
			m_previousSaveGame = null;
		}
			
		#region Save File IO / Archiving
		// The most general purpose method for reading / writing save game data.
		// The actual semantics for which are accomplished by the passed-in callback.
		private delegate bool GameFileWorker(GameArchive archive);

		/// <summary>
		/// Exceptions from opening the file or from the worker are logged and reported as false.
		/// The stream is closed in every case, so workers must not keep the archive after they
		/// return.
		/// </summary>
		private bool manipulateGameFile(Archive.Mode mode, GameFileWorker callback)
		{
			bool result = false;
			FileStream fileStream = null;
			try {
				if (mode == Archive.Mode.Write) {
					// Writing starts from an empty file, so no bytes from a longer earlier save
					// remain past the new end, where they would enter the data hash.
					File.Delete (m_filePath);
				}
				if (mode == Archive.Mode.Read) {
					fileStream = File.OpenRead (m_filePath);
				} else {
					fileStream = File.Open (m_filePath, FileMode.OpenOrCreate, FileAccess.ReadWrite);
				}
				// The archive takes this object's current m_previousSaveGame, so
				// ClearPreviousSaveGame affects every archive built afterwards.
				GameArchive archive = new GameArchive (this, Game.Instance, mode, fileStream, ArchiveComponentStore.Instance, m_previousSaveGame);
				result = callback (archive);
			} catch( Exception e )
			{
				Debug.LogError (string.Format("Exception with save file. mode={0}, filePath={1}, exception={2}", mode, m_filePath, e.ToString()));
			} finally {
				if (fileStream != null) {
					fileStream.Close ();
					fileStream = null;
				}
			}

			if (!result) {
				Debug.LogError ("Error using save file. mode=" + mode);
			}

			return result;
		}

		public bool LoadSummary()
		{
			return manipulateGameFile (Archive.Mode.Read, doLoadSummary);
		}

		private bool doLoadSummary(GameArchive archive)
		{
			if (!m_header.Transfer (archive)) {
				return false;
			}
				
			// A position still at PositionInvalid means no markers block can be located.
			if (m_header.SaveMarkersDataPos == Archive.PositionInvalid) {
				Debug.LogErrorFormat ("Save game {0} has no marker data pos", this);
				return false;
			}

			// We should be able to Transfer the game state, but we don't need that just to get a summary.
			// Also we can't even Transfer the game state unless we set the director to use the correct version.
			// So instead we do code which mimics what is in the GameState.Transfer() method, but does the bare
			// minimum required for a summary and uses static serializers.
			archive.Seek (m_header.SaveMarkersDataPos, SeekOrigin.Begin);
			// The markers are read straight from their recorded position, skipping the game data
			// entirely.
			if (!Markers.Transfer (archive)) {
				return false;
			}

			if (archive.Version >= SaveGameVersion.AddedSaveGameDataHash) {
				if (m_header.FirstDataPos == Archive.PositionInvalid) {
					Debug.LogErrorFormat ("Save game {0} has no first data pos", this);
					return false;
				}
				archive.Seek (m_header.FirstDataPos, SeekOrigin.Begin);
				// The hash covers every byte from the start of the game data to the end of the
				// stream, the same range hashed when writing.
				SHA512Managed sha512Managed = new SHA512Managed ();
				byte[] computedHash = sha512Managed.ComputeHash (archive.Stream);
				m_dataIntegrityVerified = m_header.IsDataHashMatch (computedHash);
				if (!m_dataIntegrityVerified) {
					// A mismatch does not fail the summary. It is recorded in
					// m_dataIntegrityVerified, and AppSettings is flagged through SetHD.
					AppSettings.Instance.SetHD ("SaveGame HD");
				}
			} else {
				// Just assume it is verified in legacy
				m_dataIntegrityVerified = true;
			}

			m_isValid = true;

			return true;
		}
			
		public bool Transfer(Archive.Mode mode, Game game)
		{
			bool success = manipulateGameFile(mode, doGameTransfer);

			// Get rid of unused memory
			MemoryManager.Instance.Clean ();

			return success;
		}

		private bool doGameTransfer(GameArchive archive)
		{
			// Order matters here. The header is transferred first to reserve its space, the game
			// data and markers follow, and the header is then transferred again in place so that,
			// on write, it carries the final positions and hash.
			long headerStartPos = archive.Position;

			if (!m_header.Transfer (archive)) {
				return false;
			}

			long firstDataPos = archive.Position;
			// On write this records where the game data begins. The value reaches the file only
			// through the second header transfer.
			m_header.SetFirstDataPos (firstDataPos);

			if (!archive.Game.Transfer (archive)) {
				return false;
			}

			// The markers block follows the game data directly, and its start is stored for
			// doLoadSummary to seek to.
			m_header.SetSaveMarkersDataPos (archive.Position);
			if (!Markers.Transfer (archive)) {
				return false;
			}

			if (archive.IsWrite ()) {
				// Update Data Hash, now that data has been written out
				archive.Seek (firstDataPos, SeekOrigin.Begin);
				SHA512Managed sha512Managed = new SHA512Managed ();
				// ComputeHash reads from the current stream position to the end, covering both the
				// game data and the markers.
				m_header.SetDataHash (sha512Managed.ComputeHash (archive.Stream));
				m_dataIntegrityVerified = true;
			}

			// Rewinds to the header so the second transfer overwrites the placeholder written by
			// the first.
			archive.Seek (headerStartPos, SeekOrigin.Begin);
			if (!m_header.Transfer (archive)) {
				return false;
			}

			// The header has a fixed size for a given version, so the second pass must end exactly
			// where the first did. Otherwise it has overwritten game data.
			if (archive.Position != firstDataPos) {
				Debug.LogError("Save game header is variable size and overwrote data!");
				return false;
			}

			return true;
		}
		#endregion

		private int findOpenSaveSlot()
		{
			// The scan restarts whenever a file uses the candidate slot, which yields the lowest
			// unused number. Example with slots 0, 2, 1: 0 matches, so the candidate becomes 1;
			// rescan, 1 matches, giving 2; rescan, 2 matches, giving 3; a full pass finds no 3, so
			// 3 is returned.
			int foundSlot = 0;
			string[] allFiles = Directory.GetFiles (m_saveGameFolder, "*" + FileExtension);
			if (allFiles != null) {
				for (int fileIndex = 0; fileIndex < allFiles.Length; ++fileIndex) {
					string filePath = allFiles [fileIndex];
					int fileSlot = GetSlotFromFilepath (filePath);
					if (fileSlot != -1) {
						if (foundSlot == fileSlot) {
							foundSlot += 1;
							// Set to -1 so the loop increment restarts the scan at index 0.
							fileIndex = -1;
						}
					}
				}
			}
			return foundSlot;
		}

		public static int GetSlotFromFilepath(string filePath)
		{
			// Example: for a path ending in Prefix_12.savegame.temp, the last separator comes just
			// before 12 and the last FileExtension comes just after it, so the text between them
			// parses to 12. Extensions appended after FileExtension do not matter.
			int slotPosStart = filePath.LastIndexOf (s_indexSeparator);
			if (slotPosStart == -1) {
				Debug.LogError ("Save file has invalid name format " + filePath);
				return -1;
			}
			int slotPosEnd = filePath.LastIndexOf (FileExtension);
			if (slotPosEnd == -1) {
				Debug.LogError ("Save file has invalid extension format " + filePath);
				return -1;
			}

			int slotSubStart = slotPosStart + 1;
			int slotLen = slotPosEnd - slotSubStart;
			string slotValue = filePath.Substring (slotSubStart, slotLen);

			int slot;
			if (!Int32.TryParse (slotValue, out slot)) {
				Debug.LogError ("Save file has invalid slot format " + filePath);
				return -1;
			}

			return slot;
		}

		public static string GetSaveGameFilename(int slot)
		{
			return string.Format ("{0}{1}{2}{3}", FilenamePrefix, s_indexSeparator, slot, FileExtension);
		}

		private string getSaveFilepath(int slotRequested, out int slotActual)
		{
			// -1 requests the lowest free slot. Any other value is used as given, even if its file
			// already exists.
			if (slotRequested == -1) {
				slotActual = findOpenSaveSlot ();
			} else {
				slotActual = slotRequested;
			}
			if (slotActual == -1) {
				return null;
			}
			string filename = GetSaveGameFilename (slotActual);
			string filePath = Path.Combine (m_saveGameFolder, filename);
			// A temp save gets TempExtension appended after FileExtension. MakePermanent later
			// removes it.
			if (m_useTempFile) {
				filePath += TempExtension;
			}
			return filePath;
		}

		public bool AddFileExtension(string extension)
		{
			bool success = false;
			string newFilepath = m_filePath;
			// Accepts the extension with or without its leading dot.
			if (extension.StartsWith (".")) {
				newFilepath += extension;
			} else {
				newFilepath = newFilepath + "." + extension;
			}

			try {
				// Any file already at the target name is deleted first, because File.Move fails
				// when the destination exists.
				if (File.Exists (newFilepath)) {
					File.Delete (newFilepath);
				}
				File.Move (m_filePath, newFilepath);
				m_filePath = newFilepath;
				success = true;
			} catch(Exception e) {
				Debug.LogError(string.Format("Error adding save file extension from {0} to {1}. exception {2}", m_filePath, newFilepath, e.ToString()));
			}

			return success;
		}

		public bool RemoveLastFileExtension()
		{
			bool success = false;
			// Example: Prefix_3.savegame.temp becomes Prefix_3.savegame.
			int extensionStart = m_filePath.LastIndexOf ('.');
			if (extensionStart == -1) {
				Debug.LogError ("Save file has no last extension to remove " + m_filePath);
				return false;
			}
			string newFilepath = m_filePath.Substring (0, extensionStart);
			try {
				File.Move(m_filePath, newFilepath);
				success = true;
				m_filePath = newFilepath;
			} catch(Exception e) {
				Debug.LogError(string.Format("Error removing last extension from save file {0}, exception {1}", m_filePath, e.ToString()));
			}

			return success;
		}

		public bool DeleteFile()
		{
			try {
				File.Delete (m_filePath);
			} catch (Exception e) {
				Debug.LogError (string.Format ("Could not delete save game {0}, exception: {1}", this, e.ToString ()));
				return false;
			}
			return true;
		}

		public bool MakePermanent() // Removes .temp extension
		{
			if (!m_useTempFile) {
				Debug.LogError ("Tried to make a non temp save file permanent " + this);
				return false;
			}
			bool success = RemoveLastFileExtension ();
			if (success) {
				// The flag is cleared only after the rename succeeds, so a failed rename leaves
				// the object still treated as temp.
				m_useTempFile = false;
			}
			return success;
		}

		// Loads the player from the file.
		// The Player object is considered instanced until it's Destroy() method is called.
		// So once the player is loaded, it needs to be destroyed by someone other than the SaveGame object
		// that loaded it.
		public Player LoadPlayer()
		{
			// The result is moved out of the member field, so this object keeps no reference to
			// the loaded player and the caller owns it.
			m_loadPlayerResult = null;
			manipulateGameFile(Archive.Mode.Read, doLoadPlayer);
			Player result = m_loadPlayerResult;
			m_loadPlayerResult = null;
			return result;
		}

		private bool doLoadPlayer(GameArchive archive)
		{
			m_loadPlayerResult = null;

			SaveGameMarkers.DataMarker playerMarker = Markers.GetPlayerDataMarker ();
			// Markers must already be filled by an earlier LoadSummary or Transfer, because this
			// worker reads only the player block.
			if (!playerMarker.IsValid ()) {
				return false;
			}
				
			archive.Seek (playerMarker.DataPos, SeekOrigin.Begin);

			Player player = null;
			if (!archive.TransferPlayer (ref player, true)) {
				return false;
			}

			// TransferPlayer checks size and position against the marker before reading. This
			// second check confirms the reader consumed exactly the recorded byte count.
			long archiveSize = archive.Position - playerMarker.DataPos;
			if (archiveSize != playerMarker.DataSize) {
				Debug.LogError(string.Format("Player data size mismatch when loading. Found {0}, Expected {1}", archiveSize, playerMarker.DataSize));
				// The read has already instanced the player, so it is destroyed here on failure
				// rather than leaked.
				player.Destroy ();
				return false;
			}

			m_loadPlayerResult = player;

			return true;
		}

		// Loads a single map from the save game into the current game.
		// The map should be the current map in the game.
		public bool LoadMap(MapBase baseMap)
		{
			m_mapToLoad = baseMap;
			bool success = manipulateGameFile (Archive.Mode.Read, doLoadMap);
			m_mapToLoad = null;
			return success;
		}

		private bool doLoadMap (GameArchive archive)
		{
			MapBase map = m_mapToLoad;
			if (map == null) {
				Debug.LogError ("A map is required for loading");
				return false;
			}
			// The map's data is located by its Id through the markers, so only that map's block is
			// read.
			SaveGameMarkers.MapDataMarker mapMarker = Markers.GetMapDataMarker (map.Id);
			if (!mapMarker.IsValid ()) {
				Debug.LogError ("Loading map, but map location not found in save file " + map);
				return false;
			}
			archive.Seek (mapMarker.DataMarker.DataPos, SeekOrigin.Begin);
			if (!map.Transfer (null, map.LevelSpec, archive)) {
				Debug.LogError ("Error loading map from save game. map=" + map + ", saveGame=" + this);
				return false;
			}
			return true;
		}

		// This code copies the map data from the save into a dest archive. This way, the
		// SaveGame can be in write mode, with the destination archive being the original save game.
		public bool CopyMapTo(MapBase.MapId mapId, GameArchive destArchive)
		{
			if (destArchive == null) {
				Debug.LogError ("Invalid dest archive to copy map to");
				return false;
			}
			SaveGameMarkers.MapDataMarker mapMarker = Markers.GetMapDataMarker (mapId);
			// A map absent from the markers counts as success with nothing copied.
			if (!mapMarker.IsValid ()) {
				// It's legit if the map doesn't exist.
				return true;
			}
			m_copyMapSource = mapMarker;
			m_copyMapDestArchive = destArchive;
			bool success = manipulateGameFile (Archive.Mode.Read, doCopyMap);
			// The scratch fields are reset even after a failed copy, so a later call cannot see
			// stale source or destination values.
			m_copyMapSource.Clear ();
			m_copyMapDestArchive = null;
			return success;
		}

		private bool doCopyMap (GameArchive archive)
		{
			if (!m_copyMapSource.IsValid ()) {
				Debug.LogError ("Invalid source map to copy " + m_copyMapSource);
				return false;
			}
			if (m_copyMapDestArchive == null) {
				Debug.LogError ("Invalid dest archive for map copy");
				return false;
			}
			archive.Seek (m_copyMapSource.DataMarker.DataPos, SeekOrigin.Begin);

			// The copy buffer is allocated once and reused by later copies from this object.
			if (m_copyBuffer == null) {
				m_copyBuffer = new byte[kBufSize];
			}
			// Copies the raw recorded bytes without deserializing them, DataSize bytes in chunks
			// of kBufSize.
			return archive.CopyBytesTo (m_copyMapDestArchive, m_copyMapSource.DataMarker.DataSize, m_copyBuffer, kBufSize);
		}

		public static void CleanupTempFiles()
		{
			try
			{
				string saveGameFolder = SaveGame.GetSaveGameFolder ();
				string searchPattern = string.Format("{0}*", FilenamePrefix);
				string[] files = Directory.GetFiles(saveGameFolder, searchPattern);
				foreach (string absoluteFilePath in files) {
					// Only files starting with FilenamePrefix and ending in TempExtension or
					// MoveExtension are deleted, so finished saves are kept. An exception stops
					// the cleanup and is logged.
					if (absoluteFilePath.EndsWith (SaveGame.TempExtension) || absoluteFilePath.EndsWith (SaveGame.MoveExtension)) {
						Debug.Log (string.Format ("Cleaning up temp save game file {0} ", Path.GetFileName (absoluteFilePath)));
						File.Delete (absoluteFilePath);
					}
				}
			}
			catch(Exception e) {
				Debug.LogError(string.Format("Exception during savegame temp file cleanup. Exception={0}", e.ToString()));
			}
		}
	}
}
