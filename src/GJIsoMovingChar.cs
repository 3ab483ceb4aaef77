using UnityEngine;

/// <summary>
/// Walking directions of characters. The four values go round clockwise, so dir + 1 and dir - 1 are
/// the side directions and dir + 2 the way back; the helpers take any int and wrap it into 0..3.
/// </summary>
public static class GJIsoMovingChar
{
	public const int DIR_DL = 0; // x + 1
	public const int DIR_DR = 1; // y + 1
	public const int DIR_UR = 2; // x - 1
	public const int DIR_UL = 3; // y - 1

	/// <summary>
	/// One cell step in map coordinates.
	/// </summary>
	public static Vector2 GetIsometricDirVector(int dir)
	{
		switch (((dir % 4) + 4) % 4)
		{
			case DIR_DL: return new Vector2(1, 0);
			case DIR_DR: return new Vector2(0, 1);
			case DIR_UR: return new Vector2(-1, 0);
			default: return new Vector2(0, -1);
		}
	}

	/// <summary>
	/// Screen direction of that step with x of length 1: a cell is cell_size.x across and
	/// cell_size.y high, and map x + 1 goes down-left, y + 1 down-right (see GJIsoScreenEngine).
	/// </summary>
	public static Vector2 GetScreenDirVector(int dir)
	{
		Vector2 d = GetIsometricDirVector(dir);
		Vector2 cell = GJIsoEngine.GetMe().cell_size;
		return new Vector2(d.y - d.x, -(d.x + d.y) * cell.y / cell.x);
	}
}
