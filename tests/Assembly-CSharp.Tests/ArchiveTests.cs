/*
 * Checks that Archive round-trips values through a stream. Every Transfer call takes its value by
 * ref: in Write mode it writes the value, and in Read mode it overwrites it. Each test writes into
 * a MemoryStream and rewinds it. It then opens a Read-mode Archive on the same stream and repeats
 * the same calls in the same order, because the reads must follow the write order. The
 * prefab-reference tests also need ArchiveComponentStore.Instance, so they boot a scene first.
 */
using System;
using System.IO;
using AssemblyCSharp;
using UnityEngine;
using Xunit;

public class ArchiveTests
{
    /// <summary>
    /// Byte-backed, with B at 200 (past sbyte's range), so the round trip checks that TransferEnum
    /// keeps a value above 127 for a byte enum.
    /// </summary>
    enum Tiny : byte { A, B = 200 }

    [Fact]
    public void ValuesReadBackInTheOrderTheyWereWritten()
    {
        var stream = new MemoryStream();
        var write = new Archive(Archive.Mode.Write, stream, null, Archive.Flag.None);
        // Edge values: a negative int, a short past byte range, and the maxima of long and ulong,
        // so both sign and width must survive.
        int i = -5; short s = 300; long l = long.MaxValue; ulong u = ulong.MaxValue; byte b = 9; bool t = true;
        // none is null, so TransferString must tell null apart from any string; the read side
        // starts it at "x" to show that the read really replaces it.
        string text = "hero", none = null; Guid guid = Guid.NewGuid(); DateTime when = new DateTime(2020, 1, 2, 3, 4, 5);
        TimeSpan span = TimeSpan.FromMinutes(90); Color color = new Color(0.25f, 0.5f, 0.75f, 1f); Tiny tiny = Tiny.B;
        write.TransferInt(ref i); write.TransferInt16(ref s); write.TransferInt64(ref l); write.TransferUInt64(ref u);
        write.TransferByte(ref b); write.TransferBool(ref t); write.TransferString(ref text); write.TransferString(ref none);
        write.TransferGuid(ref guid); write.TransferDateTime(ref when); write.TransferTimeSpan(ref span);
        write.TransferColor(ref color); write.TransferEnum(ref tiny);

        stream.Position = 0;
        var read = new Archive(Archive.Mode.Read, stream, null, Archive.Flag.None);
        // Each target starts at a value unlike the written one, so a transfer that left its
        // argument alone would fail the comparison.
        int i2 = 0; short s2 = 0; long l2 = 0; ulong u2 = 0; byte b2 = 0; bool t2 = false;
        string text2 = null, none2 = "x"; Guid guid2 = Guid.Empty; DateTime when2 = DateTime.MinValue;
        TimeSpan span2 = TimeSpan.Zero; Color color2 = Color.clear; Tiny tiny2 = Tiny.A;
        read.TransferInt(ref i2); read.TransferInt16(ref s2); read.TransferInt64(ref l2); read.TransferUInt64(ref u2);
        read.TransferByte(ref b2); read.TransferBool(ref t2); read.TransferString(ref text2); read.TransferString(ref none2);
        read.TransferGuid(ref guid2); read.TransferDateTime(ref when2); read.TransferTimeSpan(ref span2);
        read.TransferColor(ref color2); read.TransferEnum(ref tiny2);

        Assert.Equal(SaveGameVersion.CurrentVersion, read.Version);
        // One tuple comparison covers all twelve round-tripped values.
        Assert.Equal((i, s, l, u, b, t, text, guid, when, span, color, tiny), (i2, s2, l2, u2, b2, t2, text2, guid2, when2, span2, color2, tiny2));
        Assert.Null(none2);
        // The reader ends exactly at the stream's end, so it consumed every written byte and
        // nothing was left over.
        Assert.Equal(stream.Length, read.Position);
    }

    [Fact]
    public void FixedSizeFieldsArePatchedInPlace()
    {
        var stream = new MemoryStream();
        var archive = new Archive(Archive.Mode.Write, stream, null, Archive.Flag.None);
        long start = archive.Position;
        long size = 0;
        // The placeholder takes 8 bytes, as asserted next; a field whose width varied with its
        // value could not be overwritten later without shifting the bytes after it.
        archive.TransferFixedSize(ref size);
        Assert.Equal(start + 8, archive.Position);
        byte count = 0;
        archive.TransferByte(ref count);
        int payload = 42;
        archive.TransferInt(ref payload);

        long end = archive.Position;
        // size is 13: 8 for the size field, 1 for count and 4 for the int, as the reader asserts.
        size = end - start;
        // The At variants write at the given offset and leave the position at end, so appending
        // can carry on afterwards.
        archive.TransferFixedSizeAt(start, ref size);
        count = 3;
        // start + 8 is the count byte, right after the 8-byte size.
        archive.TransferByteAt(start + 8, ref count);
        Assert.Equal(end, archive.Position);

        stream.Position = 0;
        var read = new Archive(Archive.Mode.Read, stream, null, Archive.Flag.None);
        long readSize = 0;
        byte readCount = 0;
        read.TransferFixedSize(ref readSize);
        read.TransferByte(ref readCount);
        Assert.Equal(13, readSize);
        Assert.Equal(3, readCount);
    }

    [Fact]
    public void PrefabReferencesResolveThroughTheComponentStore()
    {
        Boot.Scene();
        var stream = new MemoryStream();
        var write = new Archive(Archive.Mode.Write, stream, ArchiveComponentStore.Instance, Archive.Flag.None);
        LevelChain unknown = new GameObject("Unknown").AddComponent<LevelChain>();
        // No prefab in the store has this PrefabId, so the reference writes but does not resolve
        // when read.
        unknown.PrefabId = "unknown";
        LevelChain none = null;
        Assert.False(write.TransferPrefabReference(ref none));
        Assert.True(write.TransferPrefabReference(ref none, true));
        Assert.True(write.TransferPrefabReference(ref unknown));

        stream.Position = 0;
        var read = new Archive(Archive.Mode.Read, stream, ArchiveComponentStore.Instance, Archive.Flag.None);
        // result starts non-null so that the null-allowed read visibly clears it.
        LevelChain result = unknown;
        Assert.False(read.TransferPrefabReference(ref result));
        Assert.True(read.TransferPrefabReference(ref result, true));
        Assert.Null(result);
        Assert.False(read.TransferPrefabReference(ref result));
    }

    [Fact]
    public void TheComponentStoreRecordsPrefabsUnderAnInactiveRoot()
    {
        LevelChain chain = null;
        Boot.Scene(() =>
        {
            chain = Boot.Prefab<LevelChain>("Chain", Boot.NewPrefabs());
            chain.PrefabId = "chain";
        });
        // Assert.Same shows that the store returns the very component created in the callback,
        // found by its PrefabId.
        Assert.Same(chain, ArchiveComponentStore.Instance.GetPrefabComponentByKey("chain"));
    }
}
