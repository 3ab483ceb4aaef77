// Stand-in for UnityEngine.PlayerPrefs: string settings kept as a small JSON dictionary in the
// file PLAYERPREFS_FILE names, read at first use and written at every change.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static Dictionary<string, string> prefs;

		static string FilePath => Environment.GetEnvironmentVariable("PLAYERPREFS_FILE") is string f && f != ""
			? f : Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.json");

		static Dictionary<string, string> Prefs => prefs ??= File.Exists(FilePath)
			? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) : new Dictionary<string, string>();

		public static bool HasKey(string key) => Prefs.ContainsKey(key);

		public static string GetString(string key) => Prefs.TryGetValue(key, out var v) ? v : "";

		public static void SetString(string key, string value)
		{
			Prefs[key] = value;
			File.WriteAllText(FilePath, JsonSerializer.Serialize(prefs, new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }));
		}
	}
}
