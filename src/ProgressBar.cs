using UnityEngine;
using System.Collections.Generic;
using Boo.Lang;
using Boo.Lang.Runtime;

[System.Serializable]
public class ProgressBar : object
{
	[System.NonSerialized]
	private static List<ProgressBar> bars = new List<ProgressBar>();

	private ICallable lisneter;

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
		// A new timer for an object replaces its old one. The old one is removed from bars before
		// Create adds this one.
		ProgressBar progressBar = null;
		foreach (ProgressBar current in bars)
		{
			if (RuntimeServices.EqualityOperator(current.linked_co, co))
			{
				progressBar = current;
				break;
			}
		}
		if (!RuntimeServices.EqualityOperator(progressBar, null))
		{
			progressBar.Destroy();
		}
		lisneter = on_done_listener;
		time = time_seconds;
		linked_co = co;
		start_time = System.DateTime.Now.Ticks;
		scene = scene_prefab.Clone();
		GJGUIEngine.DrawScene(scene, 0f, 0f, co.GetZ(), false);
		// bar_size is shared by all timers and is taken from the first element's sprite width;
		// SetScale uses it to keep the scaled scene centred.
		bar_size = scene.elements[0].spr.width;
		UpdateCoordinates();
		scene.SetMovingMode();
		scene.SetLayer(GJIsoEngine.LAYER_MOVING_ITEMS);
		// Charmed objects show the uncharm icon; others show an icon for their current orb.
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
		ProgressBar progressBar = this;
		Vector2 vector = Camera.main.WorldToScreenPoint(linked_co.bubble_pos);
		// Adds the camera offset to turn the screen point into GUI coordinates, then flips y
		// because GUI y grows downward.
		vector += (Vector2)(Camera.main.transform.position * MainGame.prefs.cam_size_divider / GJIsoEngine.GetZoomFactor());
		progressBar.crd_x = (int)(vector.x / MainGame.prefs.cam_size_divider);
		progressBar.crd_y = (int)((0f - vector.y) / MainGame.prefs.cam_size_divider + GJGUIEngine.screen_height);
		progressBar.MoveToCoords();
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
		ProgressBar progressBar = this;
		scene.scale = s;
		// Shifts by half the size lost to scaling so the timer shrinks around its centre. Example:
		// scale 0.5 with bar_size 100 gives a shift of 25.
		shift_crd = (0f - s + 1f) / 2f * bar_size;
		progressBar.MoveToCoords();
	}

	public virtual void OnUpdate()
	{
		ProgressBar progressBar = this;
		// DateTime ticks are 100 ns, so dividing by 10,000,000 gives seconds.
		float num = (float)(System.DateTime.Now.Ticks - start_time) / 10000000f;
		float num3;
		if (disappearing)
		{
			num -= time;
			if (num >= 0.3f)
			{
				progressBar.Destroy();
				return;
			}
			progressBar.SetScale(GJTween.GetZoomInBounceParameter((0.4f - num) / 0.4f));
			scene.alpha = (0.3f - num) / 0.3f;
			return;
		}
		// For the first 0.4 s the timer fades in and bounces in. After that, scale and alpha are
		// fixed at 1 exactly once.
		if (num >= 0.4f)
		{
			if (animating)
			{
				animating = false;
				progressBar.SetScale(1);
				scene.alpha = 1f;
			}
		}
		else
		{
			progressBar.SetScale(GJTween.GetZoomInBounceParameter(num / 0.3f + 0.1f));
			scene.alpha = num / 0.4f;
		}
		if (!(num >= time))
		{
			// Fraction of time left. Below 1% the sweep snaps to a full circle of 2π.
			num3 = (time - num) / time;
			spr_ang.angle = ((!(num3 < 0.01f)) ? ((1f - num3) * Mathf.PI * 2f) : (Mathf.PI * 2f));
			return;
		}
		// Runs once: the timer fires its listener and then spends 0.3 s fading out before it is
		// destroyed. Because time is measured from the start, the fade begins at num equal to
		// time.
		disappearing = true;
		linked_co.SetTendingMode(false);
		linked_co.showing_progressbar = false;
		if (!RuntimeServices.EqualityOperator(lisneter, null))
		{
			lisneter.Call(new object[0]);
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
