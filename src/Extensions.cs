using UnityEngine;
using System.IO;
using System.Collections.Generic;

public static class Extensions
{
	/// <summary>
	/// A missing key yields null; casting that to a value type such as bool throws.
	/// </summary>
	public static T Get<T>(this Dictionary<string, object> d, string key)
	{
		object value;
		d.TryGetValue(key, out value);
		return (T)value;
	}

	public static void DirectoryCopy(string sourceDirName, string destDirName, bool copySubDirs)
	{
		DirectoryInfo dir = new DirectoryInfo(sourceDirName);
		// Listing subdirectories happens before the existence check, so a missing source throws
		// from GetDirectories rather than the message below.
		DirectoryInfo[] dirs = dir.GetDirectories();
		
		if (!dir.Exists)
		{
			throw new DirectoryNotFoundException("Source directory does not exist or could not be found: " + sourceDirName);
		}
		
		// If the destination directory doesn't exist, create it.
		if (!Directory.Exists(destDirName))
		{
			Directory.CreateDirectory(destDirName);
		}
		
		// Get the file contents of the directory to copy.
		FileInfo[] files = dir.GetFiles();
		foreach (FileInfo file in files)
		{
			// Create the path to the new copy of the file.
			string temppath = Path.Combine(destDirName, file.Name);
			
			// Copy the file.
			file.CopyTo(temppath, false);
		}
		
		// If copySubDirs is true, copy the subdirectories.
		if (copySubDirs)
		{
			foreach (DirectoryInfo subdir in dirs)
			{
				// Create the subdirectory.
				string temppath = Path.Combine(destDirName, subdir.Name);
				
				// Copy the subdirectories.
				DirectoryCopy(subdir.FullName, temppath, copySubDirs);
			}
		}
	}
}
