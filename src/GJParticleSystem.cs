using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Software 2D particle system: a set of ex2D sprites drawn by the Weather Camera (on the layer of
/// its GameObject), moved every frame by UpdateParticleSystems and shifted with the map camera by
/// OnCameraOffset. Every system is kept in a static registry, so dialogs can fade them all.
/// </summary>
[Serializable]
public class GJParticleSystem
{
	public List<GJParticle> particles = new List<GJParticle>();

	/// <summary>
	/// Direction of the running dialog fade: 1 fading in, -1 fading out, 0 none.
	/// </summary>
	public int fading_alpha = 0;

	[NonSerialized] protected float alpha = 1f; // own alpha, SetAlpha
	[NonSerialized] protected float fade = 1f; // dialog fade factor
	[NonSerialized] protected float fade_from = 1f;
	[NonSerialized] protected float fade_start_time = 0f;

	[NonSerialized] public static float FADE_TIME = 0.5f;
	[NonSerialized] protected static List<GJParticleSystem> systems = new List<GJParticleSystem>();
	[NonSerialized] protected static int layer = 0;

	public GJParticleSystem()
	{
		systems.Add(this);
		InitArea();
	}

	/// <summary>
	/// Creates max_particles sprites, set to sprite_name from the GUI or iso atlases when a name is
	/// given (an empty name leaves the atlas to the subclass).
	/// </summary>
	public GJParticleSystem(int max_particles, string sprite_name) : this()
	{
		exAtlas atlas = null;
		int index = -1;
		if (!string.IsNullOrEmpty(sprite_name))
		{
			atlas = GJGUIEngine.atlas_dict.GetAtlasForSprite(sprite_name);
			if (atlas == null && GJIsoEngine.atlas_dict != null && GJIsoEngine.atlas_dict.ContainsKey(sprite_name))
				atlas = GJIsoEngine.atlas_dict[sprite_name];
			if (atlas != null)
				index = atlas.GetIndexByName(sprite_name);
			if (index == -1)
				Debug.LogError("GJParticleSystem: sprite '" + sprite_name + "' not found in any atlas");
		}
		for (int i = 0; i < max_particles; i++)
		{
			GameObject go = GJex2D.CreateEx2DSprite("Particle " + sprite_name);
			go.layer = layer;
			exSprite spr = go.GetComponent("exSprite") as exSprite;
			spr.anchor = exPlane.Anchor.MidCenter;
			if (index != -1)
				spr.SetSprite(atlas, index, false);
			GJParticle p = new GJParticle(spr);
			particles.Add(p);
			p.UpdateSprite();
		}
	}

	/// <summary>
	/// The visible area of the Weather Camera, in its units, centred on it.
	/// </summary>
	protected static void InitArea()
	{
		GameObject go = GameObject.Find("Weather Camera");
		Camera cam = go != null ? go.camera : null;
		if (cam == null)
		{
			GJParticle.half_height = GJGUIEngine.screen_height / 2f;
			GJParticle.half_width = GJGUIEngine.screen_width / 2f;
			return;
		}
		layer = go.layer;
		GJParticle.half_height = cam.orthographicSize;
		GJParticle.half_width = cam.orthographicSize * GJGUIEngine.screen_width / GJGUIEngine.screen_height;
		Vector3 pos = cam.transform.position;
		GJParticle.origin = new Vector3(pos.x, pos.y, pos.z + 10f);
	}

	public static void UpdateParticleSystems()
	{
		for (int i = 0; i < systems.Count; i++)
			systems[i].Update();
	}

	public static void OnCameraOffset(float dx, float dy)
	{
		for (int i = 0; i < systems.Count; i++)
			systems[i].OnSetCameraOffset(dx, dy);
	}

	public static void FadeOutAllParticleSystems()
	{
		foreach (GJParticleSystem s in systems)
			s.StartFade(-1);
	}

	public static void FadeInAllParticleSystems()
	{
		foreach (GJParticleSystem s in systems)
			s.StartFade(1);
	}

	protected virtual void StartFade(int dir)
	{
		fading_alpha = dir;
		fade_from = fade;
		fade_start_time = GJCommon.ticks_in_seconds;
	}

	/// <summary>
	/// Moves every particle, wrapping at the edges of the visible area.
	/// </summary>
	protected virtual void Update()
	{
		foreach (GJParticle p in particles)
			p.Move(0f);
		if (fading_alpha != 0)
			UpdateAlpha();
	}

	/// <summary>
	/// Subclasses shift their particles first; the base then writes every position to its sprite.
	/// </summary>
	public virtual void OnSetCameraOffset(float x, float y)
	{
		foreach (GJParticle p in particles)
			p.UpdateSprite();
	}

	/// <summary>
	/// Steps the dialog fade (FADE_TIME seconds from 0 to 1) and ends it at the end it runs to
	/// (0 fading out, 1 fading in), not at the end it starts from.
	/// </summary>
	public virtual void UpdateAlpha()
	{
		fade = fade_from + fading_alpha * (GJCommon.ticks_in_seconds - fade_start_time) / FADE_TIME;
		if (fading_alpha < 0 ? fade <= 0f : fade >= 1f)
		{
			fade = fading_alpha < 0 ? 0f : 1f;
			fading_alpha = 0;
		}
		ApplyAlpha();
	}

	/// <summary>
	/// The system's own alpha (0..1), multiplied with the dialog fade and each particle's alpha.
	/// </summary>
	public virtual void SetAlpha(float a)
	{
		alpha = a < 0f ? 0f : (a > 1f ? 1f : a);
		ApplyAlpha();
	}

	protected virtual void ApplyAlpha()
	{
		foreach (GJParticle p in particles)
			p.SetAlpha(alpha * fade);
	}
}
