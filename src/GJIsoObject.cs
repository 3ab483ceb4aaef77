using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Static description of one iso object, stored in a GJIsoPack: footprint, sort layer, map-cell
/// type and one entry of art per rotation.
/// </summary>
[System.Serializable]
public class GJIsoObject
{
	public int id;
	public string name;
	public int size_x;
	public int size_y;
	/// <summary>
	/// Id of a GJIsoLayerDescription of the engine; also the first sort key.
	/// </summary>
	public int layer;
	/// <summary>
	/// Value written into the map grid under the footprint; 0 leaves the cells as they are.
	/// </summary>
	public byte map_type;
	public bool map_walk_busy;
	/// <summary>
	/// Only rotation 0 is drawn, flipped for the other rotations.
	/// </summary>
	public bool mirrored_rotations;
	public bool totally_not_interracted;
	/// <summary>
	/// Index = rotation id.
	/// </summary>
	public List<GJIsoObjectRotation> rotations;
	/// <summary>
	/// Found at runtime from the atlas dictionary, never stored.
	/// </summary>
	[System.NonSerialized]
	public exAtlas atlas;

	public GJIsoObject()
	{
		name = string.Empty;
		size_x = 1;
		size_y = 1;
		rotations = new List<GJIsoObjectRotation>();
	}
}
