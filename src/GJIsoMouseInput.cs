/*
 * Drives the isometric map camera from mouse and touch input: dragging with inertia, pinch, wheel
 * and button zoom, and timed automatic slides to a target. Every move goes through
 * DoDragMainScene, which rounds the position, clamps it to limits derived from the map bounds and
 * the zoom, and then notifies the engine and the grids. Most state is static and shared by all
 * instances, and the constructor stores the latest instance in me. InitMaxCoord must run before
 * the limits are first computed, and SetZoom recomputes them whenever the zoom changes.
 */
using UnityEngine;

[System.Serializable]
public class GJIsoMouseInput : GJMouseInput
{
	/// <summary>
	/// Map bounds set by InitMaxCoord. CalculateMapDragLimits turns them into camera position
	/// limits.
	/// </summary>
	[System.NonSerialized]
	public static int max_x;
	[System.NonSerialized]
	public static int min_x;
	[System.NonSerialized]
	public static int max_y;
	[System.NonSerialized]
	public static int min_y;
	[System.NonSerialized]
	public static float DRAG_INERTIA = 0.9f;
	[System.NonSerialized]
	private static Vector2 last_drag_vector = new Vector2(0, 0);
	[System.NonSerialized]
	private static float CAMERA_AUTO_MOVE_MAX_STEP = 30;
	[System.NonSerialized]
	public static bool enabled_pinching = true;
	[System.NonSerialized]
	public static bool enabled_dragging = true;
	[System.NonSerialized]
	private static float ZOOM_TIME = 1;
	[System.NonSerialized]
	public static bool map_clicks_enabled = true;
	[System.NonSerialized]
	public static int map_clicks_only_by_id = -1;
	[System.NonSerialized]
	public static GJIsoMouseInput me;
	/// <summary>
	/// Orthographic size captured when a pinch starts, so each pinch step is measured from the
	/// start and not from the previous step.
	/// </summary>
	private float camera_size_before_pinch;
	[System.NonSerialized]
	public static bool camera_auto_moving;
	[System.NonSerialized]
	private static Vector2 camera_auto_move_dest;
	[System.NonSerialized]
	private static Vector2 camera_auto_move_orig;
	[System.NonSerialized]
	private static float camera_auto_move_start_time;
	[System.NonSerialized]
	private static float CAMERA_AUTO_SLIDE_TIME = 1.3f;
	[System.NonSerialized]
	private static Vector2 camera_auto_move_mistake;
	[System.NonSerialized]
	private static Boo.Lang.ICallable camera_auto_move_done_listener;
	/// <summary>
	/// Camera position limits. GetFixedCameraPosition treats zero in both x limits as not yet
	/// computed.
	/// </summary>
	[System.NonSerialized]
	private static float pos_x_min;
	[System.NonSerialized]
	private static float pos_x_max;
	[System.NonSerialized]
	private static float pos_y_max;
	[System.NonSerialized]
	private static float pos_y_min;
	[System.NonSerialized]
	private static float zoom_to;
	[System.NonSerialized]
	private static float zoom_from;

	/// <summary>
	/// Adapts a float action to the timer callback interface. The first argument is converted to
	/// float and passed on, and null is returned.
	/// </summary>
	private class ZoomTimerCallable : Boo.Lang.ICallable
	{
		private readonly System.Action<float> action;

		public ZoomTimerCallable(System.Action<float> action)
		{
			this.action = action;
		}

		public object Call(object[] args)
		{
			action(System.Convert.ToSingle(args[0]));
			return null;
		}
	}

	public GJIsoMouseInput()
	{
		me = this;
	}

	/// <summary>
	/// A zero drag without inertia rounds and clamps the current camera position and fires the
	/// change notifications.
	/// </summary>
	public static void Init()
	{
		DoDragMainScene(0, 0, false);
	}

	/// <summary>
	/// The destination is clamped before it is stored, so the slide ends inside the limits. Update
	/// then runs the slide until it completes and calls the listener once.
	/// </summary>
	public static void CameraAutoMove(int x, int y, Boo.Lang.ICallable on_camera_auto_move_done)
	{
		camera_auto_moving = true;
		camera_auto_move_dest = GetFixedCameraPosition(new Vector2(x, y));
		camera_auto_move_orig = GJScreenCore.GetMainCameraXY();
		camera_auto_move_mistake = new Vector2(0, 0);
		camera_auto_move_start_time = GJCommon.ticks_in_seconds;
		camera_auto_move_done_listener = on_camera_auto_move_done;
	}

	public static void CameraAutoMove(int x, int y)
	{
		CameraAutoMove(x, y, null);
	}

	public static void InitMaxCoord(int m_x, int mx_x, int m_y, int mx_y)
	{
		max_x = mx_x;
		min_x = m_x;
		max_y = mx_y;
		min_y = m_y;
	}

	public static Vector2 GetIsoCoordCenter()
	{
		// The camera position is scaled by the zoom, with y negated, before conversion to iso
		// coordinates.
		return GJIsoEngine.GetMe().ConvertToIsoCoords(Camera.main.transform.position.x * GJIsoEngine.GetZoomFactor(), -Camera.main.transform.position.y * GJIsoEngine.GetZoomFactor());
	}

	/// <summary>
	/// The base class gets viewport coordinates and the engine gets the raw screen coordinates.
	/// True is returned only when the base class handled the click.
	/// </summary>
	protected override bool OnMouseClick(float x, float y)
	{
		var viewport_pos = (Vector2)Camera.main.ScreenToViewportPoint(new Vector2(x, y));
		if (base.OnMouseClick(viewport_pos.x, viewport_pos.y))
		{
			return true;
		}
		if (map_clicks_enabled)
		{
			GJIsoEngine.OnMouseClick(x, y);
		}
		return false;
	}

	/// <summary>
	/// Keeps half a screen, scaled by the zoom, between the camera and each map edge. For example,
	/// min_x 0, screen width 800 and zoom 1.5 give pos_x_min 600. The y limits use negated map y.
	/// </summary>
	private static void CalculateMapDragLimits()
	{
		float zoom = GJIsoEngine.GetZoomFactor();
		pos_x_min = min_x + GJGUIEngine.screen_width / 2 * zoom;
		pos_x_max = max_x - GJGUIEngine.screen_width / 2 * zoom;
		pos_y_max = -min_y - GJGUIEngine.screen_height / 2 * zoom;
		pos_y_min = -max_y + GJGUIEngine.screen_height / 2 * zoom;
	}

	/// <summary>
	/// The negated comparisons also replace NaN with the limit. When the minimum exceeds the
	/// maximum, the maximum check runs second and wins, so with limits of 800 and 600 any x becomes
	/// 600.
	/// </summary>
	private static Vector2 GetFixedCameraPosition(Vector2 pos)
	{
		if (pos_x_min == 0 && pos_x_max == 0)
		{
			CalculateMapDragLimits();
		}
		if (!(pos.x >= pos_x_min))
		{
			pos.x = pos_x_min;
		}
		if (!(pos.x <= pos_x_max))
		{
			pos.x = pos_x_max;
		}
		if (!(pos.y >= pos_y_min))
		{
			pos.y = pos_y_min;
		}
		if (!(pos.y <= pos_y_max))
		{
			pos.y = pos_y_max;
		}
		return pos;
	}

	private static void FixCameraPosition()
	{
		GJScreenCore.SetMainCameraXY(GetFixedCameraPosition(GJScreenCore.GetMainCameraXY()));
	}

	/// <summary>
	/// Moves the camera against the drag direction, scaled by the zoom. It runs only when map
	/// dragging is available and no modal is shown, or at any time during an auto move, since
	/// &amp;&amp; binds tighter than ||.
	/// </summary>
	private static void DoDragMainScene(float dx, float dy, bool do_inertia)
	{
		if (GJIsoEngine.map_drag_available && !GJGUIEngine.IsModal() || camera_auto_moving)
		{
			bool interger_rendering = true;
			Vector2 new_pos = GJScreenCore.GetMainCameraXY();
			Vector2 old = new_pos;
			new_pos -= new Vector2(dx, dy) * GJIsoEngine.GetZoomFactor();
			if (interger_rendering)
			{
				new_pos = new Vector2(Mathf.Round(new_pos.x), Mathf.Round(new_pos.y));
			}
			float dcx = interger_rendering ? Mathf.Round(dx) : dx;
			float dcy = interger_rendering ? Mathf.Round(dy) : dy;
			GJScreenCore.SetMainCameraXY(new_pos);
			FixCameraPosition();
			// Taken from where the camera actually ended up, so a drag pushing against a limit
			// gives zero and its inertia stops there.
			dcx = -Mathf.Round(GJScreenCore.GetMainCameraXY().x - old.x);
			dcy = -Mathf.Round(GJScreenCore.GetMainCameraXY().y - old.y);
			if (do_inertia)
			{
				last_drag_vector = new Vector2(dcx, dcy);
			}
			// Dividing by the zoom gives the engine the offset in unzoomed units.
			GJIsoEngine.OnChangedCameraOffset(Mathf.Round(dcx / GJIsoEngine.GetZoomFactor()), Mathf.Round(dcy / GJIsoEngine.GetZoomFactor()));
			GJIsoEngine.HideInactiveParticles();
			BuildGrid.OnCameraPosChanged();
			BonusGrid.OnCameraPosChanged();
			if (GJMouseInput.is_mouse_down)
			{
				CityObjectHint.Hide();
			}
		}
	}

	public static void DragMainScene(float dx, float dy)
	{
		DoDragMainScene(dx, dy, true);
	}

	/// <summary>
	/// Drags only while the mouse is held, scaling the offset down by the preference divider.
	/// </summary>
	public override void OnMouseOffset(float dx, float dy)
	{
		if (GJMouseInput.is_mouse_down && enabled_dragging)
		{
			DragMainScene(dx / MainGame.prefs.cam_size_divider, dy / MainGame.prefs.cam_size_divider);
		}
	}

	protected override void OnPinchStarted()
	{
		camera_size_before_pinch = Camera.main.orthographicSize;
	}

	protected override void OnPinchDistanceChanged(float dist)
	{
		if (!enabled_pinching || GJGUIScene.global_dim_square)
		{
			return;
		}
		float src_size = Camera.main.orthographicSize;
		// Size at start times start distance over current distance. For example, size 10 with the
		// fingers going from 100 to 200 apart gives 5, so the ratio 0.5 is applied.
		float target_size = camera_size_before_pinch * pinch_start_distance / dist;
		ChangeZoomBy(target_size / src_size);
	}

	/// <summary>
	/// Multiplies the engine zoom factor, applies the result, and moves any object manipulation
	/// interface to match.
	/// </summary>
	public override void ChangeZoomBy(float dzoom)
	{
		float new_zoom = GJIsoEngine.MultiplyZoomFactorBy(dzoom);
		SetZoom(new_zoom);
		if (MainGame.building_object != null)
		{
			GameGUI.MoveObjectManipulationInterface(MainGame.building_object);
		}
	}

	/// <summary>
	/// Stores the start and end zoom, then starts a timer of ZOOM_TIME seconds that feeds
	/// OnZoomChanging the value the timer passes.
	/// </summary>
	public override void StartZoomChange(float new_zoom)
	{
		zoom_from = GJIsoEngine.GetZoomFactor();
		zoom_to = new_zoom;
		MainGame.me.AddTimer(ZOOM_TIME, new ZoomTimerCallable(OnZoomChanging), null);
	}

	private void OnZoomChanging(float p)
	{
		// Eases from zoom_from to zoom_to by p. The zoom is then set without the engine's range
		// check.
		float zoom = GJTween.GetEasedParameter(GJTween.TWEEN_EASE_OUT, 1.5f, zoom_from, zoom_to, p);
		GJIsoEngine.SetZoomFactorNoCheck(zoom);
		SetZoom(zoom);
	}

	public override void SetZoom(float dz)
	{
		GJIsoEngine.OnChangedCameraZoom(dz);
		GameGUI.OnChangedCameraZoom(dz);
		// The limits follow the new zoom before the camera is clamped against them.
		CalculateMapDragLimits();
		DoDragMainScene(0, 0, false);
		BuildGrid.OnCameraZoomChanged();
		BonusGrid.OnCameraZoomChanged();
	}

	public override void ZoomIn()
	{
		if (enabled_pinching)
		{
			// This 1.2 and the 0.8 in ZoomOut are not inverses: zooming in and then out leaves
			// 0.96 of the factor.
			ChangeZoomBy(1.2f);
		}
	}

	public override void ZoomOut()
	{
		if (enabled_pinching)
		{
			ChangeZoomBy(0.8f);
		}
	}

	/// <summary>
	/// Holding the pointer still clears the inertia, so releasing it does not fling the camera.
	/// </summary>
	protected override void OnMouseDidntMove()
	{
		if (GJMouseInput.is_mouse_down)
		{
			last_drag_vector = new Vector2(0, 0);
		}
	}

	protected override void ProcessCameraAutoMove()
	{
		Vector2 pos = GJScreenCore.GetMainCameraXY();
		// Progress is elapsed time over 1.3 seconds, so 0.65 seconds in gives 0.5.
		float p = (GJCommon.ticks_in_seconds - camera_auto_move_start_time) / CAMERA_AUTO_SLIDE_TIME;
		float goal_x = GJTween.GetEasedParameter(GJTween.TWEEN_EASE_OUT, 1.6f, camera_auto_move_orig.x, camera_auto_move_dest.x, p);
		float goal_y = GJTween.GetEasedParameter(GJTween.TWEEN_EASE_OUT, 1.6f, camera_auto_move_orig.y, camera_auto_move_dest.y, p);
		float dcx = goal_x - pos.x;
		float dcy = goal_y - pos.y;
		// The deltas are negated because DoDragMainScene subtracts them, and divided by the zoom
		// that it multiplies them by.
		DoDragMainScene(-dcx / GJIsoEngine.GetZoomFactor(), -dcy / GJIsoEngine.GetZoomFactor(), false);
		// The frame where progress reaches 1 still moves the camera before the flag clears and the
		// listener fires.
		if (!(p < 1))
		{
			camera_auto_moving = false;
			if (camera_auto_move_done_listener != null)
			{
				camera_auto_move_done_listener.Call(new object[0]);
			}
			return;
		}
	}

	public override void Update()
	{
		base.Update();
		// An auto move takes priority over inertia, and inertia glides only while the mouse is up.
		if (camera_auto_moving)
		{
			ProcessCameraAutoMove();
		}
		else if (!GJMouseInput.is_mouse_down && last_drag_vector.magnitude > 0)
		{
			last_drag_vector *= DRAG_INERTIA;
			if (!(last_drag_vector.magnitude >= 0.1f))
			{
				last_drag_vector = new Vector2(0, 0);
			}
			else
			{
				DoDragMainScene(last_drag_vector.x, last_drag_vector.y, false);
				if (MainGame.building_object != null)
				{
					GameGUI.MoveObjectManipulationInterface(MainGame.building_object);
				}
			}
		}
		GJIsoEngine.Update();
	}

	protected override void OnMouseWheelUp()
	{
		if (GJGUIScene.global_dim_square)
		{
			return;
		}
		ZoomOut();
	}

	protected override void OnMouseWheelDown()
	{
		if (GJGUIScene.global_dim_square)
		{
			return;
		}
		ZoomIn();
	}
	/// <summary>
	/// Empty hook for subclasses to override.
	/// </summary>
	public virtual void OnBuildingMoved(float x, float y) {}
}
