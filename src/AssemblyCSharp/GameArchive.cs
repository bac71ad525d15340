using UnityEngine;
using System.IO;

namespace AssemblyCSharp
{
	public class GameArchive : Archive
	{
		// The actual game object
		public Game Game { get; private set; }

		// The save game encapsulates the file containing this game
		public SaveGame SaveGame { get; private set; }

		// The previous saveGame from which we are basing this one.
		// This is intended for scenarios where the current save game file is not modified,
		// but data from the previous save games copied into this one.
		public SaveGame PreviousSaveGame { get; private set; }

		public static short CurrentVersion = 1;

		public GameArchive (SaveGame saveGame, Game game, Archive.Mode mode, Stream data, ArchiveComponentStore componentStore, SaveGame previousSaveGame = null, Archive.Flag flags = Archive.Flag.None)
		: base(mode, data, componentStore, flags)
		{
			SaveGame = saveGame;
			Game = game;
			PreviousSaveGame = previousSaveGame;
		}
			
		/// <summary>
		/// Layout: an 8-byte size field followed by the player data. The stored size is counted
		/// from curPos, so it includes those 8 bytes.
		/// </summary>
		public bool TransferPlayer (ref Player player, bool instancePlayerOnLoad)
		{
			// Record the size and pos so that we can skip the player data
			// (which might not be the final data serialize operation).
			long curPos = this.Position;
			long curDataSize = 0;
			// On write this reserves the size slot with 0. On read it loads the stored size.
			this.TransferFixedSize(ref curDataSize);

			if (this.IsWrite ()) {
				if (!Player.TransferPlayerToFromArchive (this, ref player)) {
					Debug.LogError ("Error writing player");
					return false;
				}

				// Example: 120 bytes of player data give a size of 128, written back into the
				// reserved slot.
				curDataSize = this.Position - curPos;
				this.TransferFixedSizeAt (curPos, ref curDataSize);

				this.SaveGame.Markers.SetPlayerDataMarker (curPos, curDataSize);
			} else {
				// Check data size and position
				SaveGameMarkers.DataMarker saveMarker = this.SaveGame.Markers.GetPlayerDataMarker();
				// Stored size and position must both match the markers, so a shifted layout fails
				// before any player bytes are interpreted.
				if (saveMarker.DataSize != curDataSize) {
					Debug.LogError(string.Format("Player data size mismatch. Expected {0}, Found {1}", saveMarker.DataSize, curDataSize));
					return false;
				}
				if (saveMarker.DataPos != curPos) {
					Debug.LogError (string.Format ("Player data pos mismatch.  Expected {0}, Found {1}", saveMarker.DataPos, curPos));
					return false;
				}

				if (instancePlayerOnLoad) {
					if (!Player.TransferPlayerToFromArchive (this, ref player)) {
						Debug.LogError ("Error loading player");
						return false;
					}
				} else {
					// Skip over so archive is ready for subsequent data
					long playerDataSize = curDataSize - 8; // 8 is already archived above
					// Example: a stored size of 128 skips the remaining 120 bytes.
					this.Skip (playerDataSize);
				}


			}

			return true;
		}
	}
}
