// Small replacement of the Soomla SDK: KeyValueStorage, a string map kept in a file in
// Application.persistentDataPath (read again whenever that folder changes).
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

namespace Soomla
{
	public static class KeyValueStorage
	{
		private static string _path;
		private static Dictionary<string, string> _values;

		private static Dictionary<string, string> Values
		{
			get
			{
				string path = Path.Combine(Application.persistentDataPath, "soomla.json");
				if (path != _path)
				{
					_path = path;
					_values = File.Exists(path)
						? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path))
						: new Dictionary<string, string>();
				}
				return _values;
			}
		}

		public static string GetValue(string key)
		{
			string value;
			return Values.TryGetValue(key, out value) ? value : null;
		}

		public static void SetValue(string key, string val)
		{
			Values[key] = val;
			Directory.CreateDirectory(Path.GetDirectoryName(_path));
			File.WriteAllText(_path, JsonSerializer.Serialize(_values));
		}
	}
}
