using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Hit zone of a rotation, in sprite pixels (x from the left, y down from the top), as
/// GJIsoEngine hands the clicked point.
/// </summary>
[System.Serializable]
public class GJPolygon
{
	public List<Vector2> points;

	public GJPolygon()
	{
		points = new List<Vector2>();
	}

	/// <summary>
	/// Even-odd rule: a ray from the point to the right crosses the outline an odd number of times
	/// when the point is inside. Fewer than three points hold nothing.
	/// </summary>
	public virtual bool IsPointInside(int x, int y)
	{
		bool inside = false;
		for (int i = 0, j = points.Count - 1; i < points.Count; j = i++)
		{
			Vector2 a = points[i];
			Vector2 b = points[j];
			if ((a.y > y) != (b.y > y) && x < (b.x - a.x) * (y - a.y) / (b.y - a.y) + a.x)
				inside = !inside;
		}
		return inside;
	}
}
