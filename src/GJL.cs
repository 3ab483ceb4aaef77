using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// One locale's string table (asset Resources "Locales/lng_&lt;code&gt;", or "lng_&lt;code&gt;" in
/// the balance bundle), plus the static lookup the game calls. keys[i] is translated by
/// values[i]; in a text, {0}, {1}... are replaced by the extra arguments of L.
/// </summary>
[Serializable]
public class GJL : ScriptableObject
{
	[NonSerialized]
	public static string[] AVAILABLE_LOCALES = { "en" };

	/// <summary>Loaded tables by locale code; AssetsVer fills it.</summary>
	[NonSerialized]
	public static Dictionary<string, GJL> langs = new Dictionary<string, GJL>();

	public List<string> keys = new List<string>();
	public List<string> values = new List<string>();

	[NonSerialized]
	private Dictionary<string, string> table;

	/// <summary>
	/// The text of key in the current locale (English when the current table lacks it), with
	/// {i} replaced by args[i]; a key found nowhere is returned itself, with the same replacing.
	/// </summary>
	public static string L(string key, params object[] args)
	{
		string text = Find(GetLocaleCode(), key) ?? Find(AVAILABLE_LOCALES[0], key) ?? key;
		if (args != null)
		{
			for (int i = 0; i < args.Length; i++)
			{
				text = text.Replace("{" + i + "}", Convert.ToString(args[i], CultureInfo.InvariantCulture));
			}
		}
		return text;
	}

	private static string Find(string code, string key)
	{
		GJL lang;
		if (key == null || !langs.TryGetValue(code, out lang) || lang == null) return null;
		if (lang.table == null)
		{
			lang.table = new Dictionary<string, string>();
			for (int i = 0; i < lang.keys.Count && i < lang.values.Count; i++) lang.table[lang.keys[i]] = lang.values[i];
		}
		string text;
		return lang.table.TryGetValue(key, out text) ? text : null;
	}

	/// <summary>The balance data's override_locale when it names an available locale, else the first one.</summary>
	public static string GetLocaleCode()
	{
		string code = MainGame.game_data != null ? MainGame.game_data.override_locale : null;
		if (string.IsNullOrEmpty(code) || Array.IndexOf(AVAILABLE_LOCALES, code) < 0) code = AVAILABLE_LOCALES[0];
		return code;
	}

	public static string GetAndroidLowMessage()
	{
		return L("ANDROID_LOW_MEMORY");
	}

	public static string GetNeedToDownloadMessage()
	{
		return L("NEED_TO_DOWNLOAD");
	}
}
