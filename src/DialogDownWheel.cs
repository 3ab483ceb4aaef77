/*
 * Turns a ring of category buttons by drag, click or inertia and reports the category at the
 * selection point. RedrawCategoryButtons maps catpos to an angle per button, places each on a
 * circle and calls listener when the category changes. Update only advances catpos and the sound;
 * buttons move only when RedrawCategoryButtons runs.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class DialogDownWheel
{
	protected GJInertia catpos;

	private Vector2 mouse_down_cat_pos;
	private List<GJGUIElement> cat_buttons = new List<GJGUIElement>();

	/// <summary>
	/// RING_ICONS_DISTANCE is the angle in radians between buttons, RING_POS_SENSITIVITY the catpos
	/// units per radian, and RING_ADJUST an angle added to every button.
	/// </summary>
	[System.NonSerialized] private static int RING_RADIUS = 140;
	[System.NonSerialized] private static float RING_ICONS_DISTANCE = 0.7692308f;
	[System.NonSerialized] private static int RING_POS_Y = -88 + 18;
	[System.NonSerialized] private static float RING_POS_SENSITIVITY = 160;
	[System.NonSerialized] private static float RING_ADJUST = 2.8915927f;

	private Boo.Lang.ICallable listener;

	private int icons_n;
	protected GJGUIScene scene;
	private string cat_button_prefix;
	private int current_category;
	private bool is_horizontal;
	private float custom_ring_adjust;

	public float custom_pos_x;
	public float custom_pos_y;
	public int cat_adjust;

	public virtual void SwitchCategory(int cat)
	{
		current_category = cat;
		listener.Call(new object[] { current_category });

		catpos.SetPosImmidiate(RING_POS_SENSITIVITY * RING_ICONS_DISTANCE * (cat - icons_n + RING_ADJUST + custom_ring_adjust));
		RedrawCategoryButtons();
	}

	/// <summary>
	/// Kicks toward the clicked category the short way round, steps wrapped into [-icons_n/2,
	/// icons_n/2): with 6 icons, current 5, clicked 0, x = -5 becomes 1.
	/// </summary>
	private void OnButtonClicked(int category)
	{
		int x = category - current_category;
		if (!(x >= -icons_n * 1.0f / 2)) x += icons_n;
		if (!(x < icons_n * 1.0f / 2)) x -= icons_n;

		catpos.Kick(x * 18.3f * RING_ICONS_DISTANCE);
	}

	public virtual bool OnMouseMove(bool was_dragged, float x, float y)
	{
		Vector2 p = new Vector2(x, y);
		Vector2 offset = (p - mouse_down_cat_pos) / (MainGame.prefs.retina_factor);

		offset = p - mouse_down_cat_pos;

		if (offset.magnitude >= GJMouseInput.MOVE_TRESHOLD) was_dragged = true;
		if (!was_dragged) return was_dragged;

		catpos.pos = is_horizontal ? offset.x : offset.y;
		RedrawCategoryButtons();

		return was_dragged;
	}

	/// <summary>
	/// Each button's angle is its index step back from the turn, wrapped into one full turn and
	/// offset by the adjust angles. The category is the rounded step count wrapped modulo icons_n
	/// and mirrored.
	/// </summary>
	public virtual void RedrawCategoryButtons()
	{
		int n = 0;
		float max_pos = icons_n * RING_ICONS_DISTANCE;
		foreach (GJGUIElement button in cat_buttons)
		{
			float pos = -n * RING_ICONS_DISTANCE + (catpos.pos - 80) / RING_POS_SENSITIVITY;
			if (pos > max_pos || pos < 0) pos -= max_pos * Mathf.Floor(pos / max_pos);
			pos += RING_ADJUST + custom_ring_adjust;
			button.spacing_hor = Mathf.Cos(pos) * RING_RADIUS + custom_pos_x;
			button.spacing_vert = Mathf.Sin(pos) * RING_RADIUS + RING_POS_Y + custom_pos_y;
			n++;
		}

		scene.UpdatePosition();
		int cat = (int)(Mathf.Round(icons_n + RING_ADJUST + custom_ring_adjust - catpos.pos / (RING_POS_SENSITIVITY * RING_ICONS_DISTANCE)) + cat_adjust);
		// With 6 icons: 8 wraps to 2 and mirrors to 4; 6 wraps to 0, mirrors to 6 and becomes 0.
		if (cat >= icons_n || cat < 0) cat = (int)(cat - icons_n * Mathf.Floor((float)cat / icons_n));
		cat = icons_n - cat;
		if (cat == icons_n) cat = 0;
		if (cat != current_category)
		{
			listener.Call(new object[] { cat });
			current_category = cat;
			// No click sound before the first Update, so setup via SwitchCategory stays quiet.
			if (!initing) Sound.PlayWheelClick();
		}
	}

	public virtual void SetVerticalMode()
	{
		is_horizontal = false;
		custom_ring_adjust = -Mathf.PI / 2;
	}

	private bool initing = true;
	/// <summary>
	/// The wheel sound stops only once the press is released.
	/// </summary>
	public virtual bool Update()
	{
		initing = false;
		bool turning = catpos.Update();
		if (turning) Sound.PlayWheelSound();
		else if (!mouse_down) Sound.StopWheelSound();
		return turning;
	}

	public virtual void OnMouseUp()
	{
		catpos.MouseUp();
		mouse_down = false;
	}

	private bool mouse_down = false;
	public virtual void OnMouseDown()
	{
		// Storing the press minus the current turn makes OnMouseMove's offset resume from there.
		mouse_down_cat_pos = is_horizontal ? new Vector2(Input.mousePosition.x - catpos.pos, Input.mousePosition.y) : new Vector2(Input.mousePosition.x, Input.mousePosition.y - catpos.pos);
		mouse_down = true;
	}

	/// <summary>
	/// The wheel turns the category buttons cat_button_prefix + 0 .. icons_n - 1 of scene (button i
	/// is category i) on a ring around their parent; listener is called with the category (an int)
	/// that comes to the selection point. The owner then sets custom_pos_x/y, cat_adjust and
	/// SetVerticalMode as its layout needs, and SwitchCategory to the category to open on.
	/// </summary>
	public DialogDownWheel(GJGUIScene scene, string cat_button_prefix, int icons_n, Boo.Lang.ICallable listener)
	{
		this.scene = scene;
		this.cat_button_prefix = cat_button_prefix;
		this.icons_n = icons_n;
		this.listener = listener;
		is_horizontal = true;
		catpos = new GJInertia(2f);
		// One icon is one step: a released wheel settles with a button on the selection point, and
		// the angle wraps after a full turn of icons_n steps.
		catpos.SetQuant(RING_POS_SENSITIVITY * RING_ICONS_DISTANCE, 6);
		catpos.SetCycle(RING_POS_SENSITIVITY * RING_ICONS_DISTANCE * icons_n);
		for (int i = 0; i < icons_n; i++)
		{
			// A per-iteration copy; otherwise every listener would share the loop variable.
			int cat = i;
			cat_buttons.Add(scene.GetElementByName(cat_button_prefix + i));
			scene.AddListener(cat_button_prefix + i, new CallableAction(delegate { OnButtonClicked(cat); }));
		}
	}
}
