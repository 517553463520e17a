/*
 * Writes and reads whole save files as text.
 */
using UnityEngine;
using System.IO;

namespace fenlarix.rip
{
	public sealed class SaveGame
	{
		public static void SaveData(string data, string path)
		{
			// Creates any missing parent folders; FileMode.Create then replaces an existing file.
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			using (FileStream stream = new FileStream(path, FileMode.Create))
			{
				using (StreamWriter writer = new StreamWriter(stream))
				{
					writer.Write(data);
				}
			}
		}

		public static string LoadData(string path)
		{
			string data = null;
			try
			{
				using (FileStream stream = new FileStream(path, FileMode.Open))
				{
					using (StreamReader reader = new StreamReader(stream))
					{
						data = reader.ReadToEnd();
					}
				}
			}
			catch (FileNotFoundException)
			{
				// Only a missing file is caught, and it makes the method return null; other IO
				// errors, such as a missing directory, still throw.
				Debug.Log("File not found: " + path);
			}

			return data;
		}
	}
}
