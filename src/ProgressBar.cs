/*
 * Shows a circular countdown timer above a city object and calls a listener when the time runs
 * out. Create builds a timer, replacing any existing one on the same object, and adds it to a
 * static list. Static Update then advances every timer each frame: pop-in animation, sweep of the
 * angle shader, and a fade-out that ends in removal from the list. Screen positions are recomputed
 * from the object's bubble position whenever the camera zoom changes.
 */
using UnityEngine;
using System.Collections.Generic;
using Boo.Lang;
using Boo.Lang.Runtime;

[System.Serializable]
public class ProgressBar : object
{
	[System.NonSerialized]
	private static List<ProgressBar> bars = new List<ProgressBar>();

	private ICallable listener;

	private float time;

	private long start_time;

	public GJGUIScene scene;

	[System.NonSerialized]
	private static GJGUIScene scene_prefab;

	private GJGUIElement txt;

	private GJGUIElement back;

	private string cur_txt;

	private int cur_spr;

	public CityObject linked_co;

	[System.NonSerialized]
	private static Shader shader_prefab;

	private AngleShader spr_ang;

	private float shift_crd;

	private int crd_x;

	private int crd_y;

	/// <summary>
	/// Shared by all timers and overwritten by each new one with the width of its first scene
	/// element; SetScale uses it to keep the scaled scene centred.
	/// </summary>
	[System.NonSerialized]
	private static float bar_size;

	private bool animating;

	private bool disappearing;

	public ProgressBar(CityObject co, float time_seconds, ICallable on_done_listener)
	{
		cur_txt = string.Empty;
		cur_spr = -1;
		animating = true;
		if (scene_prefab == null)
		{
			scene_prefab = GJGUIEngine.GetSceneByName("progress_bar");
		}
		ProgressBar old_bar = null;
		// An object keeps at most one timer: an existing one is destroyed, which also removes it
		// from `bars`, before the new one is set up.
		foreach (ProgressBar current in bars)
		{
			if (RuntimeServices.EqualityOperator(current.linked_co, co))
			{
				old_bar = current;
				break;
			}
		}
		if (!RuntimeServices.EqualityOperator(old_bar, null))
		{
			old_bar.Destroy();
		}
		listener = on_done_listener;
		time = time_seconds;
		linked_co = co;
		start_time = System.DateTime.Now.Ticks;
		scene = scene_prefab.Clone();
		GJGUIEngine.DrawScene(scene, 0f, 0f, co.GetZ(), false);
		bar_size = scene.elements[0].spr.width;
		UpdateCoordinates();
		scene.SetMovingMode();
		scene.SetLayer(GJIsoEngine.LAYER_MOVING_ITEMS);
		string name = "pb_uncharm";
		if (!co.is_charmed)
		{
			name = "pb_" + co.GetCurrentOrbID();
		}
		scene.GetElementByName("icon").SetSprite(name);
		scene.is_moving_gui = true;
		back = scene.GetElementByName("back");
		back.SetShader(Shader.Find("CyreVex/AngleShader"));
		spr_ang = back.go.AddComponent("AngleShader") as AngleShader;
		spr_ang.OnSetSprite(back.spr);
		// Runs one update right away so the first frame starts at the pop-in's initial scale and
		// zero alpha.
		OnUpdate();
	}

	public virtual void SetBuildingIcon()
	{
		scene.GetElementByName("icon").SetSprite("pb_compbui");
	}

	private void MoveToCoords()
	{
		scene.MoveTo((int)Mathf.Round(crd_x + shift_crd), (int)Mathf.Round(crd_y + shift_crd));
	}

	public virtual void UpdateCoordinates()
	{
		// Projects the object's bubble point to the screen, adds the camera offset in the same
		// units, then divides by the camera size divider and flips y so it counts down from the
		// top of the GUI screen.
		Vector2 screen_p = Camera.main.WorldToScreenPoint(linked_co.bubble_pos);
		screen_p += (Vector2)(Camera.main.transform.position * MainGame.prefs.cam_size_divider / GJIsoEngine.GetZoomFactor());
		crd_x = (int)(screen_p.x / MainGame.prefs.cam_size_divider);
		crd_y = (int)((0f - screen_p.y) / MainGame.prefs.cam_size_divider + GJGUIEngine.screen_height);
		MoveToCoords();
	}

	public static ProgressBar Create(CityObject co, float time_seconds, ICallable on_done_listener)
	{
		co.showing_progressbar = true;
		ProgressBar progressBar = new ProgressBar(co, time_seconds, on_done_listener);
		bars.Add(progressBar);
		return progressBar;
	}

	private void SetScale(float s)
	{
		scene.scale = s;
		// Offsets the position by half the lost width so the scene shrinks around its centre; e.g.
		// scale 0.5 with bar_size 100 gives a shift of 25.
		shift_crd = (0f - s + 1f) / 2f * bar_size;
		MoveToCoords();
	}

	public virtual void OnUpdate()
	{
		// DateTime ticks are 100 ns, so dividing by 10,000,000 yields seconds.
		float elapsed = (float)(System.DateTime.Now.Ticks - start_time) / 10000000f;
		float left_part;
		if (disappearing)
		{
			// During the fade, elapsed counts seconds since the timer ran out; the scene shrinks
			// with a bounce while alpha drops to zero over 0.3 s.
			elapsed -= time;
			if (elapsed >= 0.3f)
			{
				Destroy();
				return;
			}
			SetScale(GJTween.GetZoomInBounceParameter((0.4f - elapsed) / 0.4f));
			scene.alpha = (0.3f - elapsed) / 0.3f;
			return;
		}
		if (elapsed >= 0.4f)
		{
			if (animating)
			{
				animating = false;
				SetScale(1);
				scene.alpha = 1f;
			}
		}
		else
		{
			// For the first 0.4 s the timer grows with a bounce and fades in.
			SetScale(GJTween.GetZoomInBounceParameter(elapsed / 0.3f + 0.1f));
			scene.alpha = elapsed / 0.4f;
		}
		if (!(elapsed >= time))
		{
			left_part = (time - elapsed) / time;
			// The swept angle grows as time runs out; with time 10 and elapsed 2.5, left_part is
			// 0.75 and the angle is π/2, and under 1% left it snaps to a full circle.
			spr_ang.angle = ((!(left_part < 0.01f)) ? ((1f - left_part) * Mathf.PI * 2f) : (Mathf.PI * 2f));
			return;
		}
		// Runs once: the timer fires its listener and then spends 0.3 s fading out before it is
		// destroyed. Because time is measured from the start, the fade begins at elapsed equal to
		// time.
		disappearing = true;
		linked_co.SetTendingMode(false);
		linked_co.showing_progressbar = false;
		if (!RuntimeServices.EqualityOperator(listener, null))
		{
			listener.Call(new object[0]);
		}
	}

	/// <summary>
	/// Removes this timer from bars while Update may be looping over that list; Update loops from
	/// the end, so no other timer is skipped for that frame.
	/// </summary>
	private void Destroy()
	{
		linked_co.UnClick();
		GJGUIEngine.RemoveScene(scene);
		scene = null;
		bars.Remove(this);
	}

	public static void OnChangedCameraOffset(float dx, float dy)
	{
	}

	public static void OnChangedCameraZoom(float dzoom)
	{
		for (int i = 0; i < bars.Count; i++)
		{
			bars[i].UpdateCoordinates();
		}
	}

	public static void Update()
	{
		for (int i = bars.Count - 1; i >= 0; i--)
		{
			bars[i].OnUpdate();
		}
	}
}
