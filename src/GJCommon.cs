using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

/// <summary>
/// Engine helpers shared by the game: the two clocks, resource loading, number and time
/// formatting, texture settings and hashing.
/// </summary>
public static class GJCommon
{
	private static Stopwatch clock = Stopwatch.StartNew();

	/// <summary>
	/// Seconds since the game started, read once per frame by UpdateTicks; every animation and
	/// timer of a frame compares against this same value.
	/// </summary>
	public static float ticks_in_seconds = GetTicksInSeconds();

	/// <summary>Unix time in seconds, read once per frame by UpdateTicks; saved times use it.</summary>
	public static int current_timestamp = GetNowTimestamp();

	public static bool USE_ETC_TEXTURES;
	public static bool PVR_SUPPORTED;
	public static string DEFAULT_SHADER_NAME = "ex2D/Alpha Blended";

	public static void UpdateTicks()
	{
		ticks_in_seconds = GetTicksInSeconds();
		current_timestamp = GetNowTimestamp();
	}

	public static float GetTicksInSeconds()
	{
		return (float)clock.Elapsed.TotalSeconds;
	}

	public static int GetNowTimestamp()
	{
		return (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds();
	}

	public static UnityEngine.Object LoadResource(string path)
	{
		return Resources.Load(path);
	}

	public static UnityEngine.Object LoadResource(string path, Type type)
	{
		return Resources.Load(path, type);
	}

	/// <summary>
	/// With ETC textures on, an "_ETC" variant of the atlas is taken when one exists, as the
	/// downloaded bundles do.
	/// </summary>
	public static exAtlas LoadAtlasResource(string path)
	{
		exAtlas atlas = null;
		if (USE_ETC_TEXTURES) atlas = Resources.Load(path + "_ETC", typeof(exAtlas)) as exAtlas;
		if (atlas == null) atlas = Resources.Load(path, typeof(exAtlas)) as exAtlas;
		return atlas;
	}

	/// <summary>Thousands are separated by commas: 1234567 gives "1,234,567".</summary>
	public static string FormatInt(int v)
	{
		return v.ToString("#,0", CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// The largest unit and the next one when it is not zero, e.g. "1 d. 4 hr", "2 min",
	/// "5 min 10 sec", "7 sec". Negative times show as "0 sec".
	/// </summary>
	public static string FormatTime(int secs, string d, string h, string m, string s)
	{
		if (secs < 0) secs = 0;
		int[] v = { secs / 86400, secs / 3600 % 24, secs / 60 % 60, secs % 60 };
		string[] u = { d, h, m, s };
		int i = 0;
		while (i < 3 && v[i] == 0) i++;
		string res = v[i] + " " + u[i];
		if (i < 3 && v[i + 1] != 0) res += " " + v[i + 1] + " " + u[i + 1];
		return res;
	}

	/// <summary>
	/// Covers the area with squares, the largest size first, row by row; cells that no size fits
	/// stay uncovered. A 20x20 area with the size 4 gives 25 squares.
	/// </summary>
	public static List<Rect> FillRectWithSquares(List<int> sizes, Vector2 area)
	{
		int w = (int)area.x;
		int h = (int)area.y;
		bool[,] used = new bool[Math.Max(w, 0), Math.Max(h, 0)];
		List<int> order = new List<int>(sizes);
		order.Sort();
		order.Reverse();
		List<Rect> res = new List<Rect>();
		foreach (int s in order)
		{
			if (s <= 0) continue;
			for (int y = 0; y + s <= h; y++)
			{
				for (int x = 0; x + s <= w; x++)
				{
					if (!IsFree(used, x, y, s)) continue;
					for (int i = 0; i < s; i++) for (int j = 0; j < s; j++) used[x + i, y + j] = true;
					res.Add(new Rect(x, y, s, s));
				}
			}
		}
		return res;
	}

	private static bool IsFree(bool[,] used, int x, int y, int s)
	{
		for (int i = 0; i < s; i++) for (int j = 0; j < s; j++) if (used[x + i, y + j]) return false;
		return true;
	}

	/// <summary>MD5 of the UTF-8 bytes, as 32 lowercase hex digits.</summary>
	public static string MD5Sum(string s)
	{
		return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(s))).ToLowerInvariant();
	}

	public static byte[] StringToByteArray(string s)
	{
		return Encoding.UTF8.GetBytes(s);
	}
}
