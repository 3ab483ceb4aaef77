using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One sprite layer of an animation: its frames and a pixel offset added to the rotation's and the
/// frame's offsets.
/// </summary>
[System.Serializable]
public class GJIsoObjectLayer
{
	public List<GJIsoObjectFrame> frames;
	public int x;
	public int y;
	public bool random_start;

	public GJIsoObjectLayer()
	{
		frames = new List<GJIsoObjectFrame>();
	}

	/// <summary>
	/// Drops the cached texture of every frame; names and paths stay.
	/// </summary>
	public virtual void ResetTextures()
	{
		for (int i = 0; i < frames.Count; ++i)
		{
			frames[i].ResetTexture();
		}
	}
}
