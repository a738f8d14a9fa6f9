using System;
using System.IO;

using UnityEngine;

namespace CoreFramework
{
	/// <summary>
	/// Files under the device's cache or persistent data folders, by path relative to them.
	/// </summary>
	public static class FileSystem
	{
		public enum Location
		{
			Cache,
			Persistent
		}

		public static string GetAbsolutePath(string path, Location location)
		{
			string root = location == Location.Cache ? Application.temporaryCachePath : Application.persistentDataPath;

			return Path.Combine(root, path);
		}

		public static void DeleteFile(string path, Location location)
		{
			string absolutePath = GetAbsolutePath(path, location);

			if (File.Exists(absolutePath))
			{
				File.Delete(absolutePath);
			}
		}

		/// <summary>
		/// Writes the file, creating its folder, and then calls back; here it completes at once.
		/// </summary>
		public static void WriteBinaryFileAsync(byte[] data, string path, Location location, Action onComplete)
		{
			string absolutePath = GetAbsolutePath(path, location);

			Directory.CreateDirectory(Path.GetDirectoryName(absolutePath));
			File.WriteAllBytes(absolutePath, data);

			onComplete.SafeInvoke();
		}
	}
}
