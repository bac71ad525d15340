/*
 * Holds the fixed-layout header at the start of a save file and transfers it in both directions
 * through one Transfer method, which reads or writes each field depending on the archive mode.
 * Which fields exist depends on the archive version: a legacy 16-bit value, the markers position,
 * the first-data position and data hash, the HD flag and the game mode. SaveGame sets the
 * positions and hash before the final write, and after reading it compares a computed hash with
 * IsDataHashMatch.
 */
using UnityEngine;

namespace AssemblyCSharp
{
	public class SaveGameHeader
	{
		/// <summary>
		/// SHA-512 produces 64 bytes, the size SaveGame computes and this header stores.
		/// </summary>
		private const int DataHashLength = 64;

		private short m_saveGameVersion;
		private long m_saveMarkersDataPos;
		private long m_firstDataPos;
		private bool m_hd;
		private GameSettings.Mode m_gameMode;
		private byte[] m_dataHash = new byte[DataHashLength];

		public short Version { get { return m_saveGameVersion; } }
		public long FirstDataPos { get { return m_firstDataPos; } }
		public long SaveMarkersDataPos { get { return m_saveMarkersDataPos; } }
		public bool HD { get { return m_hd; } }
		public GameSettings.Mode GameMode { get { return m_gameMode; } }

		public SaveGameHeader()
		{
			m_saveGameVersion = SaveGameVersion.CurrentVersion;
			// Starts out invalid, so a header that was never read or written reports no markers
			// block.
			m_saveMarkersDataPos = Archive.PositionInvalid;
		}

		public bool Transfer(Archive archive)
		{
			// Older versions stored a 16-bit field. It is still read, or written as zero, so that
			// later fields stay in their positions.
			if (archive.Version < SaveGameVersion.RemoveHeaderVersion) {
				short removedHeaderData = 0;
				archive.TransferInt16 (ref removedHeaderData);
			}			
			// The header version always follows the archive's version, replacing the value set in
			// the constructor.
			m_saveGameVersion = archive.Version;
			archive.TransferInt64 (ref m_saveMarkersDataPos);
			if (archive.Version >= SaveGameVersion.AddedSaveGameDataHash) {
				archive.TransferInt64 (ref m_firstDataPos);
				// The length byte is written as 64 and on read must equal 64, so a mismatching
				// length fails before any hash byte is read.
				byte dataHashLength = (byte)m_dataHash.Length;
				archive.TransferByte (ref dataHashLength);
				if (dataHashLength != m_dataHash.Length) {
					Debug.LogErrorFormat ("Save game header data hash length is {0} but expected {1}", dataHashLength, DataHashLength);
					return false;
				}
				for (int i = 0; i < m_dataHash.Length; ++i) {
					byte dataByte = m_dataHash[i];
					archive.TransferByte (ref dataByte);
					m_dataHash[i] = dataByte;
				}
			}

			if (archive.Version >= SaveGameVersion.HDPropagatedToSaveGames) {
				// On write the flag comes from AppSettings. On read the transfer replaces it with
				// the stored value.
				m_hd = AppSettings.Instance.IsHD;
				archive.TransferBool (ref m_hd);
			}

			// Game mode uses the same pattern: the current setting is written, and on read the
			// stored byte replaces it. The range check keeps the value below 255 so the cast to
			// byte loses nothing.
			m_gameMode = GameSettings.Instance.GameMode;
			if (archive.Version >= SaveGameVersion.AddedGameSettingsMode) {
				if (m_gameMode < 0 || m_gameMode >= (GameSettings.Mode)byte.MaxValue) {
					Debug.LogErrorFormat ("Game mode value {0} not in allowed range", m_gameMode);
					return false;
				}
				byte gameMode = (byte)m_gameMode;
				archive.TransferByte (ref gameMode);
				m_gameMode = (GameSettings.Mode)gameMode;
				// Only Story and Gauntlet are accepted, so an unknown stored byte fails the
				// header.
				switch (m_gameMode) {
					case GameSettings.Mode.Story:
					case GameSettings.Mode.Gauntlet:
					// OK
					break;
				default:
					Debug.LogErrorFormat ("GameMode {0} from value {1} is not valid", m_gameMode, gameMode);
					return false;
				}
			}

			return true;
		}

		public void SetSaveMarkersDataPos(long dataPos)
		{
			m_saveMarkersDataPos = dataPos;
		}

		public void SetFirstDataPos(long dataPos)
		{
			m_firstDataPos = dataPos;
		}

		public bool IsDataHashMatch(byte[] dataHash)
		{
			// An array of any length other than 64 never matches.
			if (dataHash == null || dataHash.Length != DataHashLength) {
				return false;
			}
			for (int i = 0; i < dataHash.Length; ++i) {
				if (m_dataHash [i] != dataHash [i]) {
					return false;
				}
			}
			return true;
		}

		public bool SetDataHash(byte[] dataHash)
		{
			if (dataHash == null || dataHash.Length != DataHashLength) {
				Debug.LogErrorFormat ("Invalid data hash: dataHash={0}, length={1}", dataHash, dataHash != null ? dataHash.Length : -1);
				return false;
			}
			for (int i = 0; i < dataHash.Length; ++i) {
				m_dataHash [i] = dataHash [i];
			}
			return true;
		}
	}
}
