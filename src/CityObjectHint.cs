/*
 * Shows a popup hint over a city object, with its running timer and speed-up price, a pop house's
 * mini event need, or its next upgrade. All state is static, so there is one current hint whatever
 * instance is made. The constructor first clears any open hint with HideImmidiate, draws the
 * "co_hint" scene, picks an element set with SwitchHintType and wires the button to
 * OnButtonClicked and the timer text to AutoUpdateTimeListener. Hide animates out and then calls
 * HideImmidiate, which clears scene and cur_co. Move, OnMouseDown and OnRemoved act only while a
 * scene is open.
 */
using System;
using Boo.Lang.Runtime;

[Serializable]
public partial class CityObjectHint
{
	/// <summary>
	/// The object the open hint describes; the button, the timer listener and OnRemoved all read
	/// it, and HideImmidiate sets it to null.
	/// </summary>
	[NonSerialized]
	protected static CityObject cur_co;

	/// <summary>
	/// The open hint scene, or null when no hint is shown; most static methods return early on
	/// null.
	/// </summary>
	[NonSerialized]
	protected static GJGUIScene scene;

	/// <summary>
	/// Set while the zoom-out animation runs, so repeated Hide calls, such as each timer tick after
	/// the time runs out, start it only once.
	/// </summary>
	[NonSerialized]
	private static bool hiding_hint = false;

	public CityObjectHint(CityObject co)
	{
		// All the work happens in the two-argument constructor through static fields, so neither
		// instance keeps anything.
		new CityObjectHint(co, true);
	}

	/// <summary>
	/// A marker price: when set, the crystal icon is hidden and the price text shows FREE instead
	/// of a number.
	/// </summary>
	[NonSerialized]
	private static int FASTEN_IS_FREE = -777;

	public static void Move(float dx, float dy)
	{
		if (scene == null)
		{
			return;
		}
		// The offsets are truncated to whole pixels, so 2.7 moves by 2.
		scene.MoveBy((int)dx, (int)dy);
	}

	private static void LockHint(bool @lock, LockDesc lock_desc)
	{
		scene.GetElementByName("lock").visible = @lock;
		scene.GetElementByName("lock_st").visible = @lock;
		scene.GetElementByName("lock_txt").visible = @lock;
		scene.GetElementByName("lock_txt_obj").visible = @lock;
		// Texts are set only when showing, so LockHint(false, null) needs no lock data.
		if (@lock)
		{
			scene.GetElementByName("lock_txt").SetText(lock_desc.lock_text);
			scene.GetElementByName("lock_txt_obj").SetText(lock_desc.lock_obj_text);
		}
	}

	public static void Hide()
	{
		if (hiding_hint || scene == null)
		{
			return;
		}
		// Cleared again by HideImmidiate when the animation ends.
		hiding_hint = true;
		Sound.Play(Sound.SND_CLOSE_PAPER_DIALOG);
		scene.AnimateFX(GJGUIScene.FX_ZOOM_OUT, GameGUI.APPEAR_HINT_ZOOM_OUT_ANIMATION_TIME, new CompilerGenerated.l(HideImmidiate));
	}

	public static void HideImmidiate()
	{
		if (scene == null)
		{
			return;
		}
		GJGUIEngine.RemoveScene(scene);
		scene = null;
		cur_co = null;
		hiding_hint = false;
	}

	private static void SwitchHintType(bool upgrade_hint)
	{
		// Hides the four upgrade slots, 1 to 4, so only the slots filled later are shown.
		int slot = 1;
		while (slot < 5)
		{
			UnityEngine.Debug.Log(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition("up_i_", slot), " , "), "up_txt_"), slot));
			scene.GetElementByName(RuntimeServices.op_Addition("up_i_", slot)).visible = false;
			scene.GetElementByName(RuntimeServices.op_Addition("up_txt_", slot)).visible = false;
			slot++;
		}
		// The two element sets are exact opposites, so one call fully switches between the timer
		// view and the upgrade view.
		if (upgrade_hint)
		{
			scene.GetElementByName("txt_hint_desc").visible = false;
			scene.GetElementByName("txt_hint_left").visible = false;
			scene.GetElementByName("txt_time_left").visible = false;
			scene.GetElementByName("txt_crist").visible = false;
			scene.GetElementByName("crist_fasten").visible = false;
			scene.GetElementByName("txt_fasten").visible = false;
			scene.GetElementByName("up_header").visible = true;
			scene.GetElementByName("up_txt_time").visible = true;
			scene.GetElementByName("up_i_time").visible = true;
			scene.GetElementByName("up_txt_btn").visible = true;
		}
		else
		{
			scene.GetElementByName("txt_hint_desc").visible = true;
			scene.GetElementByName("txt_hint_left").visible = true;
			scene.GetElementByName("txt_time_left").visible = true;
			scene.GetElementByName("txt_crist").visible = true;
			scene.GetElementByName("crist_fasten").visible = true;
			scene.GetElementByName("txt_fasten").visible = true;
			scene.GetElementByName("up_header").visible = false;
			scene.GetElementByName("up_txt_time").visible = false;
			scene.GetElementByName("up_i_time").visible = false;
			scene.GetElementByName("up_txt_btn").visible = false;
		}
	}

	public static void OnMouseDown()
	{
		// Clicks that land on GUI elements, the hint's own button included, leave the hint open.
		if (scene != null && !GJMouseInput.mouse_down_on_gui)
		{
			Hide();
		}
	}

	private static void HideUpgrade()
	{
		int slot = 1;
		while (slot < 5)
		{
			UnityEngine.Debug.Log(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition("up_i_", slot), " , "), "up_txt_"), slot));
			scene.GetElementByName(RuntimeServices.op_Addition("up_i_", slot)).visible = false;
			scene.GetElementByName(RuntimeServices.op_Addition("up_txt_", slot)).visible = false;
			slot++;
		}
		// Unlike SwitchHintType, this leaves the timer elements as they were, so the upgrade view
		// shows nothing but what the caller turns on.
		scene.GetElementByName("up_header").visible = false;
		scene.GetElementByName("up_txt_time").visible = false;
		scene.GetElementByName("up_i_time").visible = false;
		scene.GetElementByName("up_txt_btn").visible = false;
	}

	private static void SwitchHintToUpgrade()
	{
		// Called from inside the constructor, so this nested constructor replaces the hint that
		// was about to be built; the outer call returns straight after.
		new CityObjectHint(cur_co, false);
	}

	public static void OnRemoved(CityObject co)
	{
		// Uses Boo's runtime equality, so it also works when cur_co is null.
		if (RuntimeServices.EqualityOperator(cur_co, co))
		{
			Hide();
		}
	}

	/// <summary>
	/// True when the open hint is the upgrade view; OnButtonClicked reads it to choose between the
	/// mini event and DoHintAction.
	/// </summary>
	[NonSerialized]
	private static bool upgrade_view;

	/// <summary>
	/// Opens the hint over co in place of any open one. pick_view true (the one-argument
	/// constructor) picks the view from the object's state: a running timer (build phase, rent,
	/// order or upgrade) with its speed-up price, or a pop house's ready mini event with what it
	/// needs; an idle pop house goes on to the upgrade view. pick_view false (SwitchHintToUpgrade)
	/// is the upgrade view: the next phase's price and time, or why it is locked.
	/// </summary>
	public CityObjectHint(CityObject co, bool pick_view)
	{
		// Removes any open hint at once, without animation, so its scene and state can't mix with
		// the new one.
		HideImmidiate();
		cur_co = co;
		COPopHouse pop_house = co as COPopHouse;
		// A built pop house that isn't upgrading; it opens on the mini event view if its event is
		// ready, and otherwise on the upgrade view.
		bool idle_pop_house = pop_house != null && co.is_build_ready && !co.upgrading;
		if (pick_view && idle_pop_house && !pop_house.mini_event_ready)
		{
			SwitchHintToUpgrade();
			return;
		}
		upgrade_view = !pick_view;
		scene = GJGUIEngine.DrawScene("co_hint", 0f, 0f, 1f);
		// Placed over the object as GameGUI places the move buttons; Move then follows the camera.
		UnityEngine.Vector2 coords = co.GetGraphicCoords();
		float zf = GJIsoEngine.GetZoomFactor();
		UnityEngine.Vector3 cam = UnityEngine.Camera.main.transform.position;
		// For example coords.x 400, zoom 2, camera x 100.6 and screen width 1024 give 200 - 50 +
		// 512 = 662; the y term adds the camera where x subtracts it.
		scene.MoveTo((int)(coords.x / zf - UnityEngine.Mathf.Floor(cam.x) / zf + (float)(GJGUIEngine.screen_width / 2)), (int)(coords.y / zf + UnityEngine.Mathf.Floor(cam.y) / zf + (float)(GJGUIEngine.screen_height / 2)));
		scene.AddListener("btn", new CompilerGenerated.l(OnButtonClicked));
		SwitchHintType(upgrade_view);
		LockHint(false, null);
		string name = GJL.L(co.data.all_name);
		if (upgrade_view)
		{
			// The phase after the current upgrade; null means there are no further upgrades.
			CityObjectPhase next = co.GetUpgrade(co.cur_upgrade + 1);
			scene.GetElementByName("up_header").SetText(GJL.L("HINT_UPGRADE", name));
			scene.GetElementByName("up_txt_btn").SetText(GJL.L("UPGRADE"));
			// No button is shown either when there is no next phase or when its unlock data is
			// locked for the player.
			if (next == null || (next.all_unlock_data != null && next.all_unlock_data.IsLocked(MainGame.player)))
			{
				HideUpgrade();
				scene.GetElementByName("btn").visible = false;
				if (next != null)
				{
					LockHint(true, next.all_unlock_data.last_lock_case);
				}
				else
				{
					scene.GetElementByName("txt_hint_desc").visible = true;
					scene.GetElementByName("txt_hint_desc").SetText(GJL.L("HINT_NO_UPGRADE", name));
				}
			}
			else
			{
				// Fills the "up_" slots that SwitchHintType hid.
				next.price.DrawNeedOnSmallIconDialog(scene, "up_", false);
				scene.GetElementByName("up_txt_time").SetText(GameGUI.FormatTime(next.phase_time));
			}
		}
		else if (idle_pop_house)
		{
			// A ready mini event that needs resources: the need in the upgrade slots, and the
			// button gives it.
			scene.GetElementByName("txt_hint_desc").SetText(GJL.L("HINT_MINIEVENT", name));
			scene.GetElementByName("txt_hint_left").visible = false;
			scene.GetElementByName("txt_time_left").visible = false;
			scene.GetElementByName("txt_crist").visible = false;
			scene.GetElementByName("crist_fasten").visible = false;
			pop_house.cur_minievent.need.DrawNeedOnSmallIconDialog(scene, "up_", false);
			scene.GetElementByName("txt_fasten").SetText(GJL.L("HINT_GIVE"));
		}
		else
		{
			// The speed-up price comes from the same state checks as the text below: not built,
			// then upgrading, then house rent, then product order.
			int price = co.CanFastFree() ? FASTEN_IS_FREE : GetFastenPrice(co);
			string desc = !co.is_build_ready ? "HINT_BUILDING" : (co.upgrading ? "HINT_UPGRADING" : ((co is COHouse) ? "HINT_RENT" : "HINT_ORDER"));
			scene.GetElementByName("txt_hint_desc").SetText(GJL.L(desc, name));
			scene.GetElementByName("txt_hint_left").SetText(GJL.L("HINT_TIME_LEFT"));
			// The time text is refreshed by AutoUpdateTimeListener instead of being set once here.
			GJGUIEngine.AddAutoupdate(scene.GetElementByName("txt_time_left"), new CompilerGenerated.ai(AutoUpdateTimeListener));
			scene.GetElementByName("crist_fasten").visible = price != FASTEN_IS_FREE;
			scene.GetElementByName("txt_crist").SetText((price == FASTEN_IS_FREE) ? GJL.L("FREE") : price.ToString());
			scene.GetElementByName("txt_fasten").SetText(GJL.L("FASTEN"));
		}
		scene.AnimateFX(GJGUIScene.FX_ZOOM_IN, GameGUI.APPEAR_HINT_ZOOM_ANIMATION_TIME);
		Sound.Play(Sound.SND_OPEN_PAPER_DIALOG);
		// Tells the script engine which object's hint was opened.
		GameScriptEngine.CityObjectHint(co.id);
	}

	/// <summary>
	/// The crystals that Fasten of the object would charge for its running timer, as the Fasten
	/// overrides pick them.
	/// </summary>
	private static int GetFastenPrice(CityObject co)
	{
		GameRes price = null;
		if (!co.is_build_ready)
		{
			price = co.GetCurBuildPhase().fasten_price;
		}
		else if (co.upgrading)
		{
			price = co.GetUpgrade(co.cur_upgrade + 1).fasten_price;
		}
		else if (co is COHouse)
		{
			price = co.GetCurBuildPhase().house_rent_fasten;
		}
		else if (co is COProduct && ((COProduct)co).order_in_production != null)
		{
			price = ((COProduct)co).order_in_production.fasten_price;
		}
		// 0 when no case matched or the phase has no speed-up price, for example a product with no
		// order running.
		return (price == null) ? 0 : price.cri;
	}

	private static string AutoUpdateTimeListener()
	{
		if (cur_co is COHouse)
		{
			return ((COHouse)cur_co).AutoUpdateTimeHintListener();
		}
		if (cur_co is COProduct)
		{
			return ((COProduct)cur_co).AutoUpdateTimeHintListener();
		}
		if (cur_co is COPopHouse)
		{
			return ((COPopHouse)cur_co).AutoUpdateTimeHintListener();
		}
		// Objects of other kinds show their build timer.
		int left = cur_co.GetBuildLeftTime();
		// A negative time means the timer has ended; the hint closes and shows zero while it fades
		// out.
		if (left < 0)
		{
			Hide();
			return "00:00";
		}
		// Adding one second means a timer with 0 seconds left still shows one second, not zero.
		return GJL.L(GameGUI.FormatTime(left + 1));
	}

	/// <summary>
	/// A built pop house gives its ready mini event, or in the upgrade view (and while upgrading)
	/// runs DoHintAction; every other object speeds up its timer.
	/// </summary>
	private static void OnButtonClicked()
	{
		// Read once, so the object can't change between the checks and the action.
		CityObject co = cur_co;
		if (co == null)
		{
			return;
		}
		COPopHouse pop_house = co as COPopHouse;
		if (pop_house != null && co.is_build_ready)
		{
			// In this file the upgrade view only opens for idle pop houses, so a pop house that is
			// upgrading or shows its upgrade view gets DoHintAction.
			if (!upgrade_view && !co.upgrading)
			{
				pop_house.ProcessMiniEvent();
			}
			else
			{
				pop_house.DoHintAction();
			}
		}
		else
		{
			// Covers objects still being built and all objects that aren't pop houses.
			co.Fasten();
		}
	}
}
