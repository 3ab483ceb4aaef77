using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sprite name -> atlas and index, over every atlas loaded into it. The first atlas to hold a
/// name keeps it, so atlases loaded earlier (device-specific, downloaded) win over later ones.
/// </summary>
public class GJAtlasDictionary
{
	protected Dictionary<string, GJAtlasDictItem> sprites = new Dictionary<string, GJAtlasDictItem>();

	public GJAtlasDictionary()
	{
	}

	/// <summary>
	/// Loads the atlas asset at this Resources path and adds it.
	/// </summary>
	public virtual void LoadAtlas(string name)
	{
		exAtlas atlas = GJCommon.LoadAtlasResource(name);
		if (atlas == null)
		{
			Debug.LogError("GJAtlasDictionary.LoadAtlas('" + name + "'): atlas not found");
			return;
		}
		LoadAtlas(atlas);
	}

	public virtual void LoadAtlas(exAtlas atlas)
	{
		if (atlas == null || atlas.elements == null)
			return;
		for (int i = 0; i < atlas.elements.Length; i++)
		{
			exAtlas.Element el = atlas.elements[i];
			if (el != null && el.name != null && !sprites.ContainsKey(el.name))
				sprites.Add(el.name, new GJAtlasDictItem(atlas, i));
		}
	}

	/// <summary>
	/// Null when no loaded atlas has the name.
	/// </summary>
	public virtual GJAtlasDictItem GetSprite(string name)
	{
		GJAtlasDictItem item;
		if (name == null || !sprites.TryGetValue(name, out item))
			return null;
		return item;
	}

	public virtual exAtlas GetAtlasForSprite(string name)
	{
		GJAtlasDictItem item = GetSprite(name);
		return item != null ? item.atlas : null;
	}

	/// <summary>
	/// Sets the sprite to the named image; false (sprite unchanged) when the name is unknown.
	/// </summary>
	public virtual bool SetSprite(exSprite spr, string name)
	{
		GJAtlasDictItem item = GetSprite(name);
		if (item == null)
		{
			Debug.LogWarning("GJAtlasDictionary.SetSprite: sprite '" + name + "' not found");
			return false;
		}
		spr.SetSprite(item.atlas, item.index, false);
		return true;
	}
}
