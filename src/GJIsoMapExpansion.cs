/*
 * Describes a rectangular map region by id, origin and size. It converts the region to and from a
 * colon-separated text code and finds which region in a list covers a point.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class GJIsoMapExpansion
{
	public int id;
	public int x;
	public int y;
	public int width;
	public int height;

	[System.NonSerialized]
	public bool debug_visible;

	public GJIsoMapExpansion()
	{
		width = 20;
		height = 20;
	}

	public virtual string ToGJCode()
	{
		return id + ":" + x + ":" + y + ":" + width + ":" + height;
	}

	public static GJIsoMapExpansion FromGJCode(string input)
	{
		// Parts are read in the order ToGJCode writes them, for example "3:40:60:20:20". Fewer
		// than five parts, or a part that is not an integer, makes this throw.
		GJIsoMapExpansion expansion = new GJIsoMapExpansion();
		string[] data = input.Split(new char[]{':'});
		expansion.id = int.Parse(data[0]);
		expansion.x = int.Parse(data[1]);
		expansion.y = int.Parse(data[2]);
		expansion.width = int.Parse(data[3]);
		expansion.height = int.Parse(data[4]);
		return expansion;
	}

	public static GJIsoMapExpansion FindExpansionUnderXY(List<GJIsoMapExpansion> active_expansions, int x, int y)
	{
		for (int i = 0; i < active_expansions.Count; i++)
		{
			GJIsoMapExpansion exp = active_expansions[i];
			// The bounds are half-open. With x 40 and width 20, x values 40 to 59 match and 60
			// does not, and the first match in list order wins.
			if (x >= exp.x && y >= exp.y && x < exp.x + exp.width && y < exp.y + exp.height)
			{
				return exp;
			}
		}
		return null;
	}

	public static bool IsPointOnExpansion(List<GJIsoMapExpansion> active_expansions, int x, int y)
	{
		return FindExpansionUnderXY(active_expansions, x, y) != null;
	}
}
