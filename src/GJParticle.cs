using System;
using UnityEngine;

/// <summary>
/// One particle of a GJParticleSystem: an ex2D sprite with its position relative to the particle
/// camera, a velocity in units per frame, scale, rotation (radians), alpha and two free int
/// params that the systems use as they like (Birds: animation phase and direction).
/// </summary>
public class GJParticle
{
	public exSprite spr;
	public float x, y;
	public float vx, vy;
	public float scale = 1f;
	public float rotation = 0f;
	public float alpha = 1f;
	public int param1, param2;

	/// <summary>
	/// Half the visible area and the world point of its centre, set by GJParticleSystem from the
	/// Weather Camera.
	/// </summary>
	[NonSerialized] public static float half_width = 100f, half_height = 100f;
	[NonSerialized] public static Vector3 origin = new Vector3(0f, 0f, 0f);

	[NonSerialized] protected float applied_scale = 1f;
	[NonSerialized] protected float applied_rotation = 0f;

	public GJParticle(exSprite spr)
	{
		this.spr = spr;
	}

	/// <summary>
	/// Somewhere in the visible area grown by padding on every side.
	/// </summary>
	public virtual void SetRandomPos(float padding = 0f)
	{
		x = UnityEngine.Random.Range(-half_width - padding, half_width + padding);
		y = UnityEngine.Random.Range(-half_height - padding, half_height + padding);
		UpdateSprite();
	}

	/// <summary>
	/// Advances by the velocity. Returns true when the particle left the visible area grown by
	/// bounds/2 on every side; it then comes back in on the opposite side.
	/// </summary>
	public virtual bool Move(float bounds)
	{
		x += vx;
		y += vy;
		bool left = Wrap(bounds);
		UpdateSprite();
		return left;
	}

	/// <summary>
	/// Shifts by a camera offset (parallax), wrapping like Move.
	/// </summary>
	public virtual void MoveBy(float dx, float dy, float bounds)
	{
		x += dx;
		y += dy;
		Wrap(bounds);
		UpdateSprite();
	}

	protected virtual bool Wrap(float bounds)
	{
		float w = half_width + bounds / 2, h = half_height + bounds / 2;
		bool left = false;
		if (x < -w) { x += 2 * w; left = true; }
		else if (x > w) { x -= 2 * w; left = true; }
		if (y < -h) { y += 2 * h; left = true; }
		else if (y > h) { y -= 2 * h; left = true; }
		return left;
	}

	/// <summary>
	/// Scale and rotation are written only when they changed, so a flip done on the sprite stays.
	/// </summary>
	public virtual void UpdateSprite()
	{
		if (spr == null)
			return;
		spr.transform.position = new Vector3(origin.x + x, origin.y + y, origin.z);
		if (scale != applied_scale)
		{
			spr.scale = new Vector2(scale, scale);
			applied_scale = scale;
		}
		if (rotation != applied_rotation)
		{
			// Velocity (sin a, cos a) turns clockwise from up, Euler z turns counter-clockwise.
			spr.transform.rotation = Quaternion.Euler(new Vector3(0f, 0f, -rotation * 57.29578f));
			applied_rotation = rotation;
		}
	}

	/// <summary>
	/// The sprite shows alpha times the given factor and is hidden at zero.
	/// </summary>
	public virtual void SetAlpha(float k)
	{
		if (spr == null)
			return;
		Color c = spr.color;
		c.a = alpha * k;
		spr.color = c;
		if (spr.renderer != null)
			spr.renderer.enabled = c.a > 0f;
	}
}
