using System;
using UnityEngine;

/// <summary>
/// Easing functions of the GUI and iso animations. t runs from 0 to 1 and is clamped to it, as
/// callers may pass a little past 1 on the last frame.
/// </summary>
public static class GJTween
{
	public const int TWEEN_EASE_IN = 1;
	public const int TWEEN_EASE_OUT = 2;

	public static float GetLinearTween(float from, float to, float t)
	{
		return from + (to - from) * t;
	}

	/// <summary>
	/// tween_param is the power of the curve: EASE_IN starts slowly (t^p), EASE_OUT ends slowly
	/// (1 - (1-t)^p); any other tween is linear. From 0 to 10 with EASE_OUT, power 2, at t = 0.5
	/// gives 7.5.
	/// </summary>
	public static float GetEasedParameter(int tween, float tween_param, float from, float to, float t)
	{
		t = Mathf.Clamp01(t);
		if (tween == TWEEN_EASE_IN) t = Mathf.Pow(t, tween_param);
		else if (tween == TWEEN_EASE_OUT) t = 1f - Mathf.Pow(1f - t, tween_param);
		return GetLinearTween(from, to, t);
	}

	/// <summary>A scale from 0 to 1 that overshoots to about 1.1 before settling (back-out curve).</summary>
	public static float GetZoomInBounceParameter(float t)
	{
		const float k = 1.70158f;
		t = Mathf.Clamp01(t) - 1f;
		return 1f + (k + 1f) * t * t * t + k * t * t;
	}

	/// <summary>
	/// A dropped ball: x slows from 0 to 1, y is the height above the ground in three bounces of
	/// heights 1, 0.3 and 0.1, landing at t = 0.5, 0.8 and 1.
	/// </summary>
	public static Vector2 GetBounceBall(float t)
	{
		t = Mathf.Clamp01(t);
		float x = 1f - (1f - t) * (1f - t);
		float y;
		if (t < 0.5f) y = Arc(t / 0.5f, 1f);
		else if (t < 0.8f) y = Arc((t - 0.5f) / 0.3f, 0.3f);
		else y = Arc((t - 0.8f) / 0.2f, 0.1f);
		return new Vector2(x, y);
	}

	private static float Arc(float p, float height)
	{
		return 4f * height * p * (1f - p);
	}
}
