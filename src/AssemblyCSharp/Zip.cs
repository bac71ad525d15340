/*
 * Wraps the lzip plugin to compress a whole directory or a single file into an archive at level 9,
 * returning whether it succeeded and logging an error when it did not.
 */
using UnityEngine;
using System.IO;


namespace AssemblyCSharp
{
	/// <summary>
	/// Utility class to do lz compression.
	/// </summary>
	public static class Zip
	{
		static int s_levelOfCompression = 9;

		public static bool CompressDirectory(string directoryPath, string destArchiveFilepath)
		{
			// Success is judged afterwards only by whether the archive file exists, because the
			// result of compressDir is not checked.
			lzip.compressDir(directoryPath, s_levelOfCompression, destArchiveFilepath, true);

			if(!File.Exists(destArchiveFilepath))
			{
				Debug.LogError(string.Format("Unable to compress folder {0} to target file {1}", directoryPath, destArchiveFilepath));
				return false;
			}

			return true;
		}

		public static bool CompressFile(string sourceFilepath, string destArchiveFilepath)
		{
			// compress_File signals success by returning 1; any other value is treated as failure.
			if(lzip.compress_File(s_levelOfCompression, destArchiveFilepath, sourceFilepath, false, string.Empty, string.Empty) != 1)
			{
				Debug.LogError(string.Format("Unable to compress file {0} to target file {1}", sourceFilepath, destArchiveFilepath));
				return false;
			}
			
			return true;
		}
	}
}
