/*
 * A single animation frame: a texture with its name and path, an offset, a duration, a cycle count
 * and an alpha fade, plus unserialized runtime sprite and progress fields.
 */
using UnityEngine;

[System.Serializable]
public class GJIsoObjectFrame
{
	[System.NonSerialized]
	private Texture _texture;
	public string _texture_name;
	public string _texture_path;
	public int x;
	public int y;
	public float time;
	public float alpha_start;
	public float alpha_end;
	public int cycles;
	[System.NonSerialized]
	public int spr_index;
	[System.NonSerialized]
	public exAtlas spr_atlas;
	[System.NonSerialized]
	public float cur_anim_percent;

	public GJIsoObjectFrame()
	{
		time = 1;
		alpha_start = 1f;
		alpha_end = 1f;
		cycles = 1;
		spr_index = -1;
	}

	public virtual string texture_name
	{
		get
		{
			return _texture_name;
		}
	}

	public virtual string texture_path
	{
		get
		{
			return _texture_path;
		}
		set
		{
			_texture_path = value;
		}
	}

	public virtual Texture texture
	{
		get
		{
			return _texture;
		}
		set
		{
			_texture = value;
			// Keeps the stored name in step with the texture. A null texture gives an empty name.
			_texture_name = value != null ? value.name : string.Empty;
		}
	}

	public virtual GJIsoObjectFrame Clone()
	{
		// Every field except _texture is copied, so the clone keeps the name and path but has no
		// texture until one is set.
		GJIsoObjectFrame frame = new GJIsoObjectFrame();
		frame._texture_name = _texture_name;
		frame._texture_path = _texture_path;
		frame.alpha_end = alpha_end;
		frame.alpha_start = alpha_start;
		frame.cycles = cycles;
		frame.cur_anim_percent = cur_anim_percent;
		frame.spr_atlas = spr_atlas;
		frame.spr_index = spr_index;
		frame.time = time;
		frame.x = x;
		frame.y = y;
		return frame;
	}

	public virtual void ResetTexture()
	{
		_texture = null;
	}

	public virtual float GetAlpha()
	{
		// When start and end alpha match, alpha_end is returned without calling the tween.
		// Otherwise cur_anim_percent drives the fade.
		return alpha_start != alpha_end ? GJTween.GetLinearTween(alpha_start, alpha_end, cur_anim_percent) : alpha_end;
	}
}
