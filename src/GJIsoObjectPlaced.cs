using UnityEngine;

/// <summary>
/// An object put on a map: which iso object, its CityObject type code, its cell, rotation, and the
/// build phase and charm it starts with.
/// </summary>
[System.Serializable]
public class GJIsoObjectPlaced
{
	public int obj_id;
	public int type;
	public int x;
	public int y;
	public int rotation;
	/// <summary>
	/// Expansion the object belongs to (fog blocks and fences).
	/// </summary>
	public int exp_id;
	/// <summary>
	/// Build phase used when the object is placed with phase -1.
	/// </summary>
	public int def_phase;
	public bool def_charmed;

	public GJIsoObjectPlaced()
	{
	}

	public GJIsoObjectPlaced(int obj_id, int type, int x, int y)
	{
		this.obj_id = obj_id;
		this.type = type;
		this.x = x;
		this.y = y;
	}
}
