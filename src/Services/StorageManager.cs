using System.IO;
using UnityEngine;

namespace Services
{
	/// <summary>
	/// Files the game keeps on the device: a name is a file in the persistent data folder, a
	/// location is a full path.
	/// </summary>
	public static class StorageManager
	{
		public static void Write(string name, byte[] data)
		{
			File.WriteAllBytes(Path.Combine(Application.persistentDataPath, name), data);
		}

		public static byte[] Read(string name)
		{
			return ReadFromLocation(Path.Combine(Application.persistentDataPath, name));
		}

		public static byte[] ReadFromLocation(string path)
		{
			return File.ReadAllBytes(path);
		}
	}
}
