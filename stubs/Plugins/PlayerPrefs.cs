// Stand-in for the PreviewLabs PlayerPrefs script (file-backed preferences): the values live in PlayerPrefs.json in
// Application.persistentDataPath, so they last from one run to the next.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

namespace PreviewLabs {

	public static class PlayerPrefs {
		static string file;
		static Dictionary<string, string> values;

		// Read again whenever persistentDataPath has changed.
		static Dictionary<string, string> Values {
			get {
				string path = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
				if (path != file) {
					file = path;
					values = File.Exists(path) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) : new Dictionary<string, string>();
				}
				return values;
			}
		}

		public static bool HasKey(string key) {
			return Values.ContainsKey(key);
		}

		public static string GetString(string key) {
			return Values.TryGetValue(key, out string value) ? value : "";
		}

		public static void SetString(string key, string value) {
			Values[key] = value;
		}

		public static void Flush() {
			string json = JsonSerializer.Serialize(Values);
			File.WriteAllText(file, json);
		}
	}
}
