/*
 * Shows the player's held items in a two-row strip that scrolls sideways, filtered by a category
 * wheel. Eight fixed slot scenes (items) show ITEM_COLS columns, and four spare slots (ditems)
 * show the column just left and just right of them, so the edges stay filled while dragging.
 * Dragging or inertia passes a pixel offset to ScrollPane, which splits it into whole columns and
 * a remainder. SwitchPage rebinds slot contents for the whole columns, and the remainder moves the
 * slots. SwitchCategory rebuilds objs and the scroll range, and the static Update drives inertia
 * and the wheel while the dialog is visible.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class InventoryDialog : BigDialog
{
	[System.NonSerialized]
	private List<GJGUIScene> items;
	
	private GJGUIScenesGroup all_items;
	
	[System.NonSerialized]
	private List<GJGUIScene> ditems;
	
	[System.NonSerialized]
	public static int ITEM_ROWS = 2;
	
	[System.NonSerialized]
	public static int ITEM_COLS = 4;
	
	[System.NonSerialized]
	public static int ITEM_WIDTH = 152;
	
	[System.NonSerialized]
	public static int ITEM_HEIGHT = 141;
	
	[System.NonSerialized]
	public static int RING_RADIUS = 140;
	
	[System.NonSerialized]
	public static float RING_ICON_DIST = 2f / 2.6f;
	
	[System.NonSerialized]
	public static int CUT_RECT_PADDING = 26;
	
	[System.NonSerialized]
	public static int ITEMS_X = 9;
	
	[System.NonSerialized]
	public static int ITEMS_Y = 30;
	
	/// <summary>
	/// Whole columns scrolled. Grid slot i shows objs entry i + xshift * ITEM_ROWS.
	/// </summary>
	private int xshift;
	
	/// <summary>
	/// The most negative pixel offset the strip may take. It is 0 when the category fits in
	/// ITEM_COLS columns.
	/// </summary>
	private int minxshift;
	
	private float x0;
	
	private float y0;
	
	private int current_category;
	
	private Vector2 mouse_down_pos;
	
	private Vector2 mouse_down_cat_pos;
	
	private bool was_dragged;
	
	private bool mouse_down;
	
	private bool mouse_down_cat;
	
	/// <summary>
	/// Entries of the current category. For category 0 this is the player's own items list, not a
	/// copy.
	/// </summary>
	private List<ItemsCount> objs;
	
	[System.NonSerialized]
	public static int ITEMS_X_RECT_PADDING;
	
	private GJInertia xpos;
	
	private Rect dlg_rect;
	
	private Rect cat_rect;
	
	public DialogDownWheel wheel;
	
	[System.NonSerialized]
	public static float RING_POS_X;
	
	[System.NonSerialized]
	public static float RING_POS_Y;
	
	[System.NonSerialized]
	public static InventoryDialog me;
	
	[System.NonSerialized]
	public static bool visible;
	
	[System.NonSerialized]
	public static int WHEEL_CAT_ADJUST;
	
	[System.NonSerialized]
	private static GJGUIScene item_scene_prefab;
	
	/// <summary>
	/// Static, so reopening the inventory turns the wheel back to the category shown last.
	/// </summary>
	[System.NonSerialized]
	private static int cur_cat = 1;
	
	[System.NonSerialized]
	private static int CATEGORIES_N = 5;
	
	[System.NonSerialized]
	public static bool WHEEL_IS_HORIZONTAL = true;
	
	private void OnItemUse(int n)
	{
		// n is a slot index. The item comes from the temp_id that DrawInventoryItem set, and
		// nothing is used when none is held.
		if (n >= items.Count || n < 0)
		{
			return;
		}
		int held_n = MainGame.player.resources.GetItemsCount(items[n].temp_id);
		if (held_n == 0)
		{
			return;
		}
		held_n -= 1;
		GameItem item = MainGame.game_data.GetItem(items[n].temp_id);
		item.UseItem();
	}
	
	public static void CloseInventory()
	{
		if (me != null)
		{
			me.Close();
		}
	}
	
	private void AddItemPrice(int coins)
	{
		MainGame.player.AddRes(new GameRes(coins, 0, 0, 0, 0, 0));
		// The popup is placed at the mouse, shifted so the screen centre is the origin, raised 45
		// units times retina_factor, and set to z -90.
		PopupText.DrawPopUp("+" + coins + " " + GJL.L("RES_COINS"), Input.mousePosition.x - GJScreenCore.width / 2f, Input.mousePosition.y - GJScreenCore.height / 2f + ((float)45 * MainGame.prefs.retina_factor), true).z = -90;
	}
	
	public static new void Update()
	{
		if (!visible || me == null || me.closing_window)
		{
			return;
		}
		// Inertia moves the strip only while it is not held. While it is held, OnMouseMove scrolls
		// it directly.
		if (!me.mouse_down && me.xpos.Update())
		{
			me.ScrollPane((int)me.xpos.pos);
		}
		if (!me.mouse_down_cat && me.wheel.Update())
		{
			me.wheel.RedrawCategoryButtons();
		}
	}
	
	private void DrawInventoryItem(ItemsCount d, GJGUIScene scene)
	{
		scene.temp_id = d.item.id;
		scene.GetElementByName("txt_header").SetText(GJL.L(d.item.name));
		scene.GetElementByName("txt_num").SetText(string.Empty + d.count);
		scene.GetElementByName("icon").SetSprite(d.icon_name);

		scene.GetElementByName("button_sell").visible = d.item.sell_coins > 0;
		scene.GetElementByName("button_use").visible = d.item.usable;

		if (scene.IsElementPresent("icon_sell"))
		{
			scene.GetElementByName("icon_sell").visible = d.item.sell_coins > 0;
			scene.GetElementByName("icon_use").visible = d.item.usable;
		}

		scene.temp_id = d.item.id;
	}
	
	private void SwitchPage(int xshift, bool redraw_anyway)
	{
		if (!redraw_anyway && xshift == this.xshift)
		{
			return;
		}
		// Each column holds ITEM_ROWS entries, so with xshift 3 the first grid slot shows entry 6.
		int first_entry = xshift * InventoryDialog.ITEM_ROWS;
		for (int i = 0; i < items.Count + ditems.Count; i++)
		{
			int entry = i + first_entry;
			GJGUIScene slot;
			if (i < items.Count)
			{
				slot = items[i];
			}
			else
			{
				slot = ditems[i - items.Count];
			}
			int spare_n = i - items.Count;
			if (i >= items.Count)
			{
				// Spare pair k shows row k of the columns beside the grid. With 8 slots and
				// first_entry 2, spare 0 shows entry 10 (right column) and spare 1 shows entry 0
				// (left column).
				entry = (int)((float)items.Count + Mathf.Floor((float)(spare_n / 2)) + (float)first_entry);
				if (spare_n % 2 == 1)
				{
					entry = first_entry - InventoryDialog.ITEM_ROWS + (int)Mathf.Floor((float)(spare_n / 2));
				}
			}
			// Entries outside objs hide their slot. For example, at xshift 0 the left spares map
			// to entries -2 and -1.
			if (entry >= objs.Count || entry < 0)
			{
				slot.visible = false;
			}
			else
			{
				slot.visible = true;
				DrawInventoryItem(objs[entry], slot);
			}
		}
		this.xshift = xshift;
	}
	
	private void ScrollPane(int xx)
	{
		int shift = 0;
		// Whole columns go to shift and the rest stays in xx. For -200, xx becomes -48 and shift
		// becomes 1, so xx always ends strictly between -ITEM_WIDTH and ITEM_WIDTH.
		while (xx >= InventoryDialog.ITEM_WIDTH)
		{
			xx -= InventoryDialog.ITEM_WIDTH;
			shift--;
		}
		while (xx <= -InventoryDialog.ITEM_WIDTH)
		{
			xx += InventoryDialog.ITEM_WIDTH;
			shift++;
		}
		if (shift != xshift)
		{
			SwitchPage(shift, false);
		}
		// The x just past the grid's last column: with 8 slots in 2 rows, x0 + 4 * 152 = x0 + 608.
		int block_right = (int)((float)Mathf.FloorToInt((float)items.Count / (float)InventoryDialog.ITEM_ROWS) * (float)InventoryDialog.ITEM_WIDTH + x0);
		int spare_right_x = block_right + xx;
		for (int i = 0; i < items.Count + ditems.Count; i++)
		{
			GJGUIScene slot;
			if (i < items.Count)
			{
				slot = items[i];
			}
			else
			{
				slot = ditems[i - items.Count];
			}
			int column = (int)Mathf.Floor((float)(i / InventoryDialog.ITEM_ROWS));
			if (i >= items.Count)
			{
				if ((i - items.Count) % 2 == 1)
				{
					slot.x = -InventoryDialog.ITEM_WIDTH + x0 + (float)xx;
				}
				else
				{
					slot.x = spare_right_x;
				}
			}
			else
			{
				slot.x = (float)(InventoryDialog.ITEM_WIDTH * column) + x0 + (float)xx;
			}
			// Slots at or beyond block_right are moved 1000 units away, out of the clip rect.
			// Because xx is smaller than one column, only the right-hand spares are affected, and
			// only when xx >= 0.
			if (slot.x >= (float)block_right)
			{
				slot.x += 1000f;
			}
		}
	}
	
	private void SwitchCategory(int n)
	{
		// Wraps around once: 5 becomes 0 and 6 becomes 1.
		if (n >= CATEGORIES_N)
		{
			n -= CATEGORIES_N;
		}
		cur_cat = n;
		// 0 or less shows every item. Any other n keeps only items whose group equals n.
		if (n <= 0)
		{
			objs = MainGame.player.resources.items;
		}
		else
		{
			objs = new List<ItemsCount>();
			foreach (ItemsCount entry in MainGame.player.resources.items)
			{
				if (entry.item.group == n)
				{
					objs.Add(entry);
				}
			}
		}
		UnityEngine.Debug.Log("SwitchCategory(" + n + ")");
		// For 11 entries: ceil(11 / 2) = 6 columns, minus 4 visible, gives 2, times -152 = -304.
		// For 5 entries the result is +152, which is clamped to 0 below.
		minxshift = (int)((0f - (Mathf.Ceil((float)objs.Count * 1f / (float)InventoryDialog.ITEM_ROWS) - (float)InventoryDialog.ITEM_COLS)) * (float)InventoryDialog.ITEM_WIDTH);
		if (minxshift > 0)
		{
			minxshift = 0;
		}
		// Forced redraw, because xshift may already be 0 while objs has changed.
		SwitchPage(0, true);
		ScrollPane(0);
		xpos.SetRangeAndPos((float)minxshift, 0f, 0f);
		scene.GetElementByName("txt_header").SetText(GJL.L("HDR_INVENTORY_" + n));
	}
	
	public virtual void OnMouseMove(float x, float y)
	{
		var mouse_pos = new Vector2(x, y);
		// mouse_down_pos already has xpos.pos subtracted, so drag.x is the strip's absolute
		// offset. Pressed at 400 with pos -152, moving to 350 gives -202.
		var drag = mouse_pos - mouse_down_pos;
		if (mouse_down)
		{
			if (drag.magnitude >= GJMouseInput.MOVE_TRESHOLD)
			{
				was_dragged = true;
			}
			if (!was_dragged)
			{
				return;
			}
			ScrollPane((int)drag.x);
			xpos.pos = drag.x;
		}
		if (mouse_down_cat)
		{
			// The wheel decides whether this movement counts as a drag and returns the updated
			// flag.
			was_dragged = wheel.OnMouseMove(was_dragged, x, y);
		}
	}
	
	public virtual void OnMouseUp()
	{
		mouse_down_cat = false;
		mouse_down = false;
		was_dragged = false;
		xpos.MouseUp();
		wheel.OnMouseUp();
	}
	
	public virtual void OnMouseDown()
	{
		var mouse_pos = GJGUIEngine.MousePos();
		// The item strip is tested before the wheel area. A press outside both leaves the drag
		// state unchanged.
		if (dlg_rect.Contains(mouse_pos))
		{
			mouse_down = true;
			was_dragged = false;
			mouse_down_cat = false;
			mouse_down_pos = new Vector2(Input.mousePosition.x - xpos.pos, Input.mousePosition.y);
		}
		else if (cat_rect.Contains(mouse_pos))
		{
			mouse_down_cat = true;
			was_dragged = false;
			mouse_down = false;
			wheel.OnMouseDown();
		}
	}
	
	protected override void CloseDone()
	{
		base.CloseDone();
		visible = false;
		all_items.RemoveSpriteFromClipping(GameGUI.tutorial_arrow_spr);
		all_items.Destroy();
		GameGUI.inv = null;
	}

	/// <summary>
	/// Draws the "inventory" window: ITEM_COLS x ITEM_ROWS "inventory_item" slots from "back" and
	/// a spare column for each side (ditems) that fills the edge while the strip scrolls, clipped
	/// to the strip, and the category wheel on the buttons cat_0..cat_4 around "wheel", turned to
	/// the category shown last.
	/// </summary>
	public InventoryDialog()
	{
		me = this;
		DrawScene("inventory", false);
		if (item_scene_prefab == null)
		{
			item_scene_prefab = GJGUIEngine.GetSceneByName("inventory_item");
		}
		GJGUIElement back = scene.GetElementByName("back");
		x0 = back.x + ITEMS_X;
		y0 = back.y + ITEMS_Y;
		dlg_rect = new Rect(x0, y0, ITEM_COLS * ITEM_WIDTH, ITEM_ROWS * ITEM_HEIGHT);
		GJGUIElement ring = scene.GetElementByName("wheel");
		cat_rect = new Rect(ring.x, ring.y, ring.width, ring.height);
		items = new List<GJGUIScene>();
		ditems = new List<GJGUIScene>();
		all_items = new GJGUIScenesGroup();
		xpos = new GJInertia(2f);
		// A released strip settles on whole columns.
		xpos.SetQuant(ITEM_WIDTH, 6);
		int n = ITEM_COLS * ITEM_ROWS;
		for (int i = 0; i < n + 2 * ITEM_ROWS; i++)
		{
			GJGUIScene it = item_scene_prefab.Clone();
			// Spare slots come in pairs, one for each side, one row down per pair; ScrollPane sets
			// every x.
			int row = i < n ? i % ITEM_ROWS : (i - n) / 2;
			GJGUIEngine.DrawScene(it, x0, y0 + row * ITEM_HEIGHT, 0.5f);
			scene.LinkScene(it);
			all_items.Add(it);
			if (i >= n)
			{
				ditems.Add(it);
				continue;
			}
			items.Add(it);
			int k = i;
			it.AddListener("button_use", new CallableAction(delegate
			{
				// Empty slots are hidden but their buttons stay in place.
				if (!items[k].visible) return;
				OnItemUse(k);
				Redraw();
			}));
			it.AddListener("button_sell", new CallableAction(delegate { OnItemSell(k); }));
		}
		all_items.SetClipRect(new Rect(0f, 0f, 1f, 1f));
		// Taken out again in CloseDone.
		all_items.AddSpriteToClipping(GameGUI.tutorial_arrow_spr);
		OnWindowMoved();
		scene.SetOnPositionChangedListener(new CallableAction(OnWindowMoved));
		wheel = new DialogDownWheel(scene, "cat_", CATEGORIES_N, new CompilerGenerated.af(delegate(float cat) { SwitchCategory((int)cat); }));
		wheel.custom_pos_x = RING_POS_X;
		wheel.custom_pos_y = RING_POS_Y;
		wheel.cat_adjust = WHEEL_CAT_ADJUST;
		if (!WHEEL_IS_HORIZONTAL)
		{
			wheel.SetVerticalMode();
		}
		wheel.SwitchCategory(cur_cat);
		StartAppearAnimation();
		Sound.Play(Sound.SND_OPEN_INVENTORY);
		visible = true;
	}

	/// <summary>
	/// The clip rect follows "back" in world units (y up) while the window slides: the strip with
	/// ITEMS_X_RECT_PADDING at the sides and CUT_RECT_PADDING above and below.
	/// </summary>
	private void OnWindowMoved()
	{
		if (scene == null)
		{
			return;
		}
		Vector3 p = scene.GetElementByName("back").go.transform.position;
		all_items.ChangeClipRect(new Rect(p.x + ITEMS_X - ITEMS_X_RECT_PADDING, p.y - ITEMS_Y + CUT_RECT_PADDING, ITEM_COLS * ITEM_WIDTH + 2 * ITEMS_X_RECT_PADDING, ITEM_ROWS * ITEM_HEIGHT + 2 * CUT_RECT_PADDING));
	}

	/// <summary>
	/// Sells one of the item in slot n for its sell_coins.
	/// </summary>
	private void OnItemSell(int n)
	{
		if (!items[n].visible)
		{
			return;
		}
		GameItem item = MainGame.game_data.GetItem(items[n].temp_id);
		MainGame.player.SpendRes(new GameRes(item.id, 1), delegate
		{
			AddItemPrice(item.sell_coins);
			Redraw();
		});
	}

	/// <summary>
	/// After a use or a sale the category is read again (an item used up leaves it), keeping the
	/// scroll within the new range. Nothing is redrawn once the window is closing.
	/// </summary>
	private void Redraw()
	{
		if (scene == null || closing_window)
		{
			return;
		}
		float p = xpos.pos;
		SwitchCategory(cur_cat);
		xpos.SetRangeAndPos((float)minxshift, 0f, Mathf.Max(p, (float)minxshift));
		ScrollPane((int)xpos.pos);
	}
}
