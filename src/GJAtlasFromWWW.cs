using System;
using UnityEngine;

/// <summary>
/// An exAtlas of one element made at run time from a picture downloaded with WWW (special-offer
/// icons). CheckLoaded polls the download and builds the atlas once it has arrived. The picture
/// is taken as drawn in design units, so scale is GJGUIEngine.multiplier.
/// </summary>
public class GJAtlasFromWWW
{
	public exAtlas atlas;
	public Vector2 scale = Vector2.one;
	public string url;
	public bool is_loaded = false;
	public bool failed = false;

	[NonSerialized] protected WWW www;

	public GJAtlasFromWWW(string url)
	{
		this.url = url;
		www = new WWW(url);
	}

	/// <summary>
	/// True once the atlas is ready. A failed download is logged once and stays failed.
	/// </summary>
	public virtual bool CheckLoaded()
	{
		if (is_loaded || failed)
			return is_loaded;
		if (!www.isDone)
			return false;
		Texture2D tex = new Texture2D(2, 2);
		if (www.error != null || !tex.LoadImage(www.bytes))
		{
			Debug.LogWarning("GJAtlasFromWWW: couldn't load '" + url + "': " + www.error);
			failed = true;
			www = null;
			return false;
		}
		string name = url.Substring(url.LastIndexOf('/') + 1);
		tex.name = name;
		exAtlas.Element el = new exAtlas.Element();
		el.name = name;
		el.width = tex.width;
		el.height = tex.height;
		atlas = ScriptableObject.CreateInstance(typeof(exAtlas)) as exAtlas;
		atlas.name = name;
		atlas.elements = new exAtlas.Element[] { el };
		atlas.texture = tex;
		scale = Vector2.one * GJGUIEngine.multiplier;
		is_loaded = true;
		www = null;
		return true;
	}
}
