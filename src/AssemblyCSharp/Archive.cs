using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace AssemblyCSharp
{
	/// <summary>
	/// Reads or writes save data on a seekable stream. Each Transfer call reads into its argument
	/// in Read mode and writes its argument in Write mode, so one sequence of calls serves both and
	/// is the data's layout. Numbers and bools are fixed width, so a block can be rewritten in
	/// place. The archive's version is written first (SaveGameVersion.CurrentVersion) and read back
	/// first, so it is known before any field.
	/// </summary>
	public class Archive
	{
		public enum Mode
		{
			Read,
			Write,
		}

		[Flags]
		public enum Flag
		{
			None = 0,
			/// <summary>
			/// Loaded actors get fresh ids instead of the stored ones.
			/// </summary>
			AssignNewActorIds = 1 << 0,
		}

		/// <summary>
		/// Never a real stream position.
		/// </summary>
		public const long PositionInvalid = -1;

		private Mode m_mode;
		private Flag m_flags;
		private Stream m_stream;
		private BinaryReader m_reader;
		private BinaryWriter m_writer;
		private ArchiveComponentStore m_componentStore;
		private Dictionary<Actor.IID, Actor.IID> m_newActorIds = new Dictionary<Actor.IID, Actor.IID>();

		public Archive(Archive.Mode mode, Stream stream, ArchiveComponentStore componentStore, Archive.Flag flags)
		{
			m_mode = mode;
			m_flags = flags;
			m_stream = stream;
			m_componentStore = componentStore;

			short version = SaveGameVersion.CurrentVersion;
			if (mode == Mode.Write)
			{
				m_writer = new BinaryWriter(stream);
				m_writer.Write(version);
			}
			else
			{
				m_reader = new BinaryReader(stream);
				version = m_reader.ReadInt16();
			}
			Version = version;
		}

		public short Version { get; private set; }

		public long Position { get { return m_stream.Position; } }

		/// <summary>
		/// The underlying stream, at the archive's position.
		/// </summary>
		public Stream Stream
		{
			get
			{
				flush();
				return m_stream;
			}
		}

		public bool IsRead()
		{
			return m_mode == Mode.Read;
		}

		public bool IsWrite()
		{
			return m_mode == Mode.Write;
		}

		public long Seek(long offset, SeekOrigin origin)
		{
			flush();
			return m_stream.Seek(offset, origin);
		}

		public void Skip(long byteCount)
		{
			Seek(byteCount, SeekOrigin.Current);
		}

		private void flush()
		{
			if (m_writer != null)
			{
				m_writer.Flush();
			}
		}

		/// <summary>
		/// Copies byteCount bytes from this archive's position to dest's, advancing both, at most
		/// bufferSize bytes at a time. False when this archive ends first.
		/// </summary>
		public bool CopyBytesTo(Archive dest, long byteCount, byte[] buffer, int bufferSize)
		{
			flush();
			dest.flush();
			while (byteCount > 0)
			{
				int count = m_stream.Read(buffer, 0, (int)Math.Min(byteCount, bufferSize));
				if (count <= 0)
				{
					Debug.LogErrorFormat("Archive ended with {0} bytes left to copy", byteCount);
					return false;
				}
				dest.m_stream.Write(buffer, 0, count);
				byteCount -= count;
			}
			return true;
		}

		public void TransferInt(ref int value)
		{
			if (IsWrite()) m_writer.Write(value); else value = m_reader.ReadInt32();
		}

		public void TransferInt16(ref short value)
		{
			if (IsWrite()) m_writer.Write(value); else value = m_reader.ReadInt16();
		}

		public void TransferInt64(ref long value)
		{
			if (IsWrite()) m_writer.Write(value); else value = m_reader.ReadInt64();
		}

		public void TransferUInt64(ref ulong value)
		{
			if (IsWrite()) m_writer.Write(value); else value = m_reader.ReadUInt64();
		}

		public void TransferByte(ref byte value)
		{
			if (IsWrite()) m_writer.Write(value); else value = m_reader.ReadByte();
		}

		/// <summary>
		/// One byte.
		/// </summary>
		public void TransferBool(ref bool value)
		{
			if (IsWrite()) m_writer.Write(value); else value = m_reader.ReadBoolean();
		}

		/// <summary>
		/// Exactly 8 bytes, so a size written as a placeholder can be patched in place.
		/// </summary>
		public void TransferFixedSize(ref long value)
		{
			TransferInt64(ref value);
		}

		public void TransferFixedLong(ref long value)
		{
			TransferInt64(ref value);
		}

		/// <summary>
		/// Transfers the 8-byte value at position, then returns to where the archive was.
		/// </summary>
		public void TransferFixedSizeAt(long position, ref long value)
		{
			long current = Position;
			Seek(position, SeekOrigin.Begin);
			TransferFixedSize(ref value);
			Seek(current, SeekOrigin.Begin);
		}

		/// <summary>
		/// Transfers the byte at position, then returns to where the archive was.
		/// </summary>
		public void TransferByteAt(long position, ref byte value)
		{
			long current = Position;
			Seek(position, SeekOrigin.Begin);
			TransferByte(ref value);
			Seek(current, SeekOrigin.Begin);
		}

		/// <summary>
		/// A presence flag, then the text, so null survives the round trip.
		/// </summary>
		public void TransferString(ref string value)
		{
			bool present = value != null;
			TransferBool(ref present);
			if (!present)
			{
				value = null;
			}
			else if (IsWrite())
			{
				m_writer.Write(value);
			}
			else
			{
				value = m_reader.ReadString();
			}
		}

		public void TransferGuid(ref Guid value)
		{
			if (IsWrite()) m_writer.Write(value.ToByteArray()); else value = new Guid(m_reader.ReadBytes(16));
		}

		public void TransferDateTime(ref DateTime value)
		{
			if (IsWrite()) m_writer.Write(value.ToBinary()); else value = DateTime.FromBinary(m_reader.ReadInt64());
		}

		public void TransferTimeSpan(ref TimeSpan value)
		{
			if (IsWrite()) m_writer.Write(value.Ticks); else value = new TimeSpan(m_reader.ReadInt64());
		}

		public void TransferColor(ref Color value)
		{
			if (IsWrite())
			{
				m_writer.Write(value.r);
				m_writer.Write(value.g);
				m_writer.Write(value.b);
				m_writer.Write(value.a);
			}
			else
			{
				value = new Color(m_reader.ReadSingle(), m_reader.ReadSingle(), m_reader.ReadSingle(), m_reader.ReadSingle());
			}
		}

		/// <summary>
		/// Stored as 8 bytes whatever the enum's underlying type.
		/// </summary>
		public bool TransferEnum<T>(ref T value) where T : struct, Enum
		{
			long number = IsWrite() ? Convert.ToInt64(value) : 0;
			TransferInt64(ref number);
			if (IsRead())
			{
				value = (T)Enum.ToObject(typeof(T), number);
			}
			return true;
		}

		/// <summary>
		/// Under Flag.AssignNewActorIds a read gives each stored id a fresh one from the
		/// ActorManager, the same one every time that id comes up in this archive, so references
		/// between the loaded actors still match. Invalid stays Invalid.
		/// </summary>
		public void TransferActorId(ref Actor.IID value)
		{
			int id = (int)value;
			TransferInt(ref id);
			value = (Actor.IID)id;
			if (IsRead() && (m_flags & Flag.AssignNewActorIds) != 0 && value != Actor.IID.Invalid)
			{
				Actor.IID newId;
				if (!m_newActorIds.TryGetValue(value, out newId))
				{
					ActorManager actorManager = ActorManager.Instance;
					if (actorManager == null)
					{
						Debug.LogErrorFormat("No actor manager to assign a new id for actor id {0}", id);
						return;
					}
					newId = actorManager.NewActorId();
					m_newActorIds.Add(value, newId);
				}
				value = newId;
			}
		}

		public void TransferMapId(ref MapBase.MapId value)
		{
			ulong id = (ulong)value;
			TransferUInt64(ref id);
			value = (MapBase.MapId)id;
		}

		/// <summary>
		/// Transfers a prefab key; on read the key must name a prefab component the store knows.
		/// </summary>
		public bool TransferPrefabKey(ref string prefabKey)
		{
			TransferString(ref prefabKey);
			if (IsRead() && prefabKey != null && m_componentStore.GetPrefabComponentByKey(prefabKey) == null)
			{
				Debug.LogErrorFormat("Unknown prefab key {0}", prefabKey);
				return false;
			}
			return true;
		}

		/// <summary>
		/// A collection of prefab references: the count, then each one. On read the collection is
		/// cleared and filled again; a reference that can't be resolved fails the transfer.
		/// </summary>
		public bool TransferPrefabReferences<T>(ICollection<T> prefabs) where T : ArchivePrefabComponent
		{
			List<T> written = new List<T>(prefabs);
			int count = written.Count;
			TransferInt(ref count);
			if (IsRead())
			{
				prefabs.Clear();
			}
			for (int i = 0; i < count; i++)
			{
				T prefab = IsWrite() ? written[i] : null;
				if (!TransferPrefabReference(ref prefab))
				{
					return false;
				}
				if (IsRead())
				{
					prefabs.Add(prefab);
				}
			}
			return true;
		}

		/// <summary>
		/// Stores a prefab by its key and finds it again through the component store on read.
		/// A null prefab is refused unless allowNull is set.
		/// </summary>
		public bool TransferPrefabReference<T>(ref T prefab, bool allowNull = false) where T : ArchivePrefabComponent
		{
			string prefabKey = (prefab != null) ? prefab.PrefabKey : null;
			TransferString(ref prefabKey);
			if (prefabKey == null)
			{
				prefab = null;
				if (!allowNull)
				{
					Debug.LogErrorFormat("Missing {0} prefab reference", typeof(T).Name);
					return false;
				}
				return true;
			}
			if (IsRead())
			{
				prefab = m_componentStore.GetPrefabComponentByKey(prefabKey) as T;
				if (prefab == null)
				{
					Debug.LogErrorFormat("Unable to resolve {0} prefab key {1}", typeof(T).Name, prefabKey);
					return false;
				}
			}
			return true;
		}
	}
}
