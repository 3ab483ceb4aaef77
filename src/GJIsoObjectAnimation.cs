/*
 * A named animation made of layers at an x,y position that can name an animation to play after it
 * ends. Texture resets pass to every layer.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class GJIsoObjectAnimation
{
	public string name;
	public List<GJIsoObjectLayer> layers;
	public int id;
	public int x;
	public int y;
	public string play_after_end;
	public bool do_play_after_end;

	public GJIsoObjectAnimation()
	{
		name = string.Empty;
		layers = new List<GJIsoObjectLayer>();
		id = 1;
		play_after_end = string.Empty;
		do_play_after_end = true;
	}

	public virtual void ResetTextures()
	{
		for (int i = 0; i < layers.Count; ++i)
		{
			GJIsoObjectLayer layer = layers[i];
			layer.ResetTextures();
		}
	}
}
