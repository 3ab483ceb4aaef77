using System;
using Boo.Lang.Runtime;

[Serializable]
public partial class CityObjectHint
{
	[NonSerialized]
	protected static CityObject cur_co;

	[NonSerialized]
	protected static GJGUIScene scene;

	[NonSerialized]
	private static bool hiding_hint = false;

	public CityObjectHint(CityObject co)
	{
		new CityObjectHint(co, true);
	}

	[NonSerialized]
	private static int FASTEN_IS_FREE = -777;

	public static void Move(float dx, float dy)
	{
		if (scene == null)
		{
			return;
		}
		// The casts truncate toward zero, so a move of 2.7 by -1.9 becomes 2 by -1.
		scene.MoveBy((int)dx, (int)dy);
	}

	private static void LockHint(bool @lock, LockDesc lock_desc)
	{
		scene.GetElementByName("lock").visible = @lock;
		scene.GetElementByName("lock_st").visible = @lock;
		scene.GetElementByName("lock_txt").visible = @lock;
		scene.GetElementByName("lock_txt_obj").visible = @lock;
		// lock_desc is only read when locking, so it is not used when hiding the lock.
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
		// Set before the zoom-out starts so that further Hide calls during the animation return
		// early instead of replaying the sound. HideImmidiate clears it.
		hiding_hint = true;
		Sound.Play(Sound.SND_CLOSE_PAPER_DIALOG);
		// HideImmidiate runs as the animation's completion callback and is what actually removes
		// the scene.
		scene.AnimateFX(GJGUIScene.FX_ZOOM_OUT, GameGUI.APPEAR_HINT_ZOOM_OUT_ANIMATION_TIME, new CompilerGenerated.l(HideImmidiate));
	}

	public static void HideImmidiate()
	{
		if (scene == null)
		{
			return;
		}
		GJGUIEngine.RemoveScene(scene);
		// Clearing the static state makes Move, Hide and OnMouseDown no-ops until a new hint is
		// shown.
		scene = null;
		cur_co = null;
		hiding_hint = false;
	}

	private static void SwitchHintType(bool upgrade_hint)
	{
		int num = 1;
		// Clears upgrade slots 1 to 4 before either view is shown.
		while (num < 5)
		{
			UnityEngine.Debug.Log(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition("up_i_", num), " , "), "up_txt_"), num));
			scene.GetElementByName(RuntimeServices.op_Addition("up_i_", num)).visible = false;
			scene.GetElementByName(RuntimeServices.op_Addition("up_txt_", num)).visible = false;
			num++;
		}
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
		// Only clicks that did not land on GUI close the hint.
		if (scene != null && !GJMouseInput.mouse_down_on_gui)
		{
			Hide();
		}
	}

	private static void HideUpgrade()
	{
		int num = 1;
		while (num < 5)
		{
			UnityEngine.Debug.Log(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition("up_i_", num), " , "), "up_txt_"), num));
			scene.GetElementByName(RuntimeServices.op_Addition("up_i_", num)).visible = false;
			scene.GetElementByName(RuntimeServices.op_Addition("up_txt_", num)).visible = false;
			num++;
		}
		scene.GetElementByName("up_header").visible = false;
		scene.GetElementByName("up_txt_time").visible = false;
		scene.GetElementByName("up_i_time").visible = false;
		scene.GetElementByName("up_txt_btn").visible = false;
	}

	private static void SwitchHintToUpgrade()
	{
		CityObject co = cur_co;
		new CityObjectHint(co, false);
	}

	public static void OnRemoved(CityObject co)
	{
		// Only the hint for the removed building closes; other buildings' removals leave it open.
		if (RuntimeServices.EqualityOperator(cur_co, co))
		{
			Hide();
		}
	}
}
