using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// An authored start map (Resources/GJ_Iso_Maps/): the objects placed on it and its expansion
/// zones.
/// </summary>
[System.Serializable]
public class GJIsoMap : ScriptableObject
{
	[NonSerialized]
	public static string RESOURCES_PATH = "GJ_Iso_Maps";

	public string map_name;
	public List<GJIsoObjectPlaced> objects;
	public List<GJIsoMapExpansion> expansions;

	public GJIsoMap()
	{
		map_name = string.Empty;
		objects = new List<GJIsoObjectPlaced>();
		expansions = new List<GJIsoMapExpansion>();
	}

	/// <summary>
	/// The resources path the map loads from again, as the player's save keeps it.
	/// </summary>
	public virtual string filename
	{
		get
		{
			return RESOURCES_PATH + "/" + map_name;
		}
	}

	/// <summary>
	/// First expansion with this id, or null.
	/// </summary>
	public virtual GJIsoMapExpansion GetExpansionById(int id)
	{
		foreach (GJIsoMapExpansion exp in expansions)
		{
			if (exp.id == id)
				return exp;
		}
		return null;
	}
}
