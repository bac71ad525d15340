// Stand-in for the zip plug-in: the calls the game makes, handed on to System.IO.Compression.
using System;
using System.IO;
using System.IO.Compression;

public static class lzip
{
    /// <summary>
    /// Zips a folder's files into a new archive, which replaces one already there; includeRoot puts
    /// them under the folder's own name.
    /// </summary>
    public static int compressDir(string sourceDir, int levelOfCompression, string zipArchive, bool includeRoot)
    {
        if (!Directory.Exists(sourceDir))
        {
            return -1;
        }
        try
        {
            File.Delete(zipArchive);
            ZipFile.CreateFromDirectory(sourceDir, zipArchive, compressionLevel(levelOfCompression), includeRoot);
            return 1;
        }
        catch (Exception)
        {
            return -1;
        }
    }

    /// <summary>
    /// Adds inFile to the zip under fileName (its own name when empty): with append to the zip
    /// there, else to a new zip in place of any old one. Returns 1 on success.
    /// </summary>
    public static int compress_File(int levelOfCompression, string zipArchive, string inFile, bool append, string fileName, string comment)
    {
        try
        {
            if (!append)
            {
                File.Delete(zipArchive);
            }
            using (ZipArchive zip = ZipFile.Open(zipArchive, append && File.Exists(zipArchive) ? ZipArchiveMode.Update : ZipArchiveMode.Create))
            {
                ZipArchiveEntry entry = zip.CreateEntryFromFile(inFile, string.IsNullOrEmpty(fileName) ? Path.GetFileName(inFile) : fileName, compressionLevel(levelOfCompression));
                if (!string.IsNullOrEmpty(comment))
                {
                    entry.Comment = comment;
                }
            }
            return 1;
        }
        catch (Exception)
        {
            return -1;
        }
    }

    private static CompressionLevel compressionLevel(int level)
    {
        return level <= 0 ? CompressionLevel.NoCompression : level >= 9 ? CompressionLevel.SmallestSize : CompressionLevel.Optimal;
    }
}
