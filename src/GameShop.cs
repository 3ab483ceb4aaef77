using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Build shop: the city objects sold in the shop, one category at a time (chosen on the wheel of
/// buttons cat_0 to cat_4 around "wheel"), as a horizontally scrolled strip of "shop_item" rows
/// clipped to ITEM_COLS columns. Picking an unlocked object closes the shop and starts placing it
/// on the map; locked objects show why. The info button of a row opens the "shop_info" panel.
/// </summary>
[Serializable]
public class GameShop : BigDialog
{
	[NonSerialized]
	public static GameShop me;

	[NonSerialized]
	public static bool shop_visible;

	[NonSerialized]
	public static int ITEMS_X = 20;

	[NonSerialized]
	public static int ITEMS_Y = 80;

	[NonSerialized]
	public static int ITEM_WIDTH = 170;

	[NonSerialized]
	public static int ITEM_HEIGHT = 250;

	[NonSerialized]
	public static int ITEM_COLS = 4;

	[NonSerialized]
	public static int ITEMS_CLIP_DX;

	[NonSerialized]
	public static int ITEMS_CLIP_PADDING_X = 10;

	[NonSerialized]
	public static int RING_POS_X;

	[NonSerialized]
	public static int RING_POS_Y = -70;

	[NonSerialized]
	public static int SHOP_INFO_Y = 60;

	[NonSerialized]
	public static bool WHEEL_IS_HORIZONTAL = true;

	[NonSerialized]
	public static int CAT_HOUSES;

	[NonSerialized]
	public static int CAT_PRODUCTION = 1;

	[NonSerialized]
	public static int CAT_FARMS = 2;

	[NonSerialized]
	public static int CAT_DECOR = 3;

	[NonSerialized]
	public static int CAT_ROADS = 4;

	[NonSerialized]
	private static int CATEGORIES_N = 5;

	[NonSerialized]
	private static int PRICE_SLOTS = 3;

	[NonSerialized]
	private static int cur_cat;

	[NonSerialized]
	private static GJGUIScene item_prefab;

	private List<CityObjectData> objs = new List<CityObjectData>();

	private List<GJGUIScene> items = new List<GJGUIScene>();

	private GJGUIScenesGroup all_items;

	private GJGUIScene info;

	private GJGUIElement back;

	private Rect items_rect;

	private GJInertia xpos = new GJInertia(2f);

	private Vector2 mouse_down_pos;

	private bool mouse_down;

	private bool was_dragged;

	private int highlight_id;

	private CityObjectData build_obj;

	private DialogDownWheel wheel;

	private bool mouse_down_cat;

	/// <summary>
	/// highlight_id: -1 reopens the last category; a positive id (tutorial) opens its category,
	/// scrolls to it and points the tutorial arrow at it; below -1 opens the category of object
	/// -highlight_id without an arrow (-18 from the HUD food button).
	/// </summary>
	public GameShop(int highlight_id)
	{
		if (me != null)
		{
			return;
		}
		me = this;
		this.highlight_id = highlight_id;
		DrawScene("scene_shop", false);
		if (item_prefab == null)
		{
			item_prefab = GJGUIEngine.GetSceneByName("shop_item");
		}
		back = scene.GetElementByName("back");
		items_rect = new Rect(back.x + ITEMS_X, back.y + ITEMS_Y, ITEM_COLS * ITEM_WIDTH, ITEM_HEIGHT);
		wheel = new DialogDownWheel(scene, "cat_", CATEGORIES_N, new CompilerGenerated.af(delegate(float c) { SwitchCategory((int)c); }));
		wheel.custom_pos_x = RING_POS_X;
		wheel.custom_pos_y = RING_POS_Y;
		if (!WHEEL_IS_HORIZONTAL) wheel.SetVerticalMode();
		int cat = cur_cat;
		CityObjectData d = highlight_id == -1 ? null : MainGame.game_data.GetCOD(highlight_id < 0 ? -highlight_id : highlight_id);
		if (d != null)
		{
			cat = GetCategory(d);
		}
		scene.SetOnPositionChangedListener(new CallableAction(OnWindowMoved));
		wheel.SwitchCategory(cat);
		if (d != null)
		{
			int idx = objs.IndexOf(d);
			xpos.SetPosImmidiate(-Mathf.Clamp(idx, 0, Mathf.Max(0, objs.Count - ITEM_COLS)) * ITEM_WIDTH);
			ScrollPane((int)xpos.pos);
		}
		StartAppearAnimation();
		Sound.Play(Sound.SND_OPEN_SHOP);
		shop_visible = true;
	}

	/// <summary>
	/// A custom shop group wins; otherwise the object type decides (pop-houses with houses,
	/// dummies with decor).
	/// </summary>
	public static int GetCategory(CityObjectData d)
	{
		if (d.all_custom_shop_group != -1) return d.all_custom_shop_group;
		int t = d.all_type;
		if (t == CityObject.T_PRODUCT) return CAT_PRODUCTION;
		if (t == CityObject.T_FARM) return CAT_FARMS;
		if (t == CityObject.T_DECOR || t == CityObject.T_DUMMY) return CAT_DECOR;
		if (t == CityObject.T_ROAD) return CAT_ROADS;
		return CAT_HOUSES;
	}

	private static bool IsSold(CityObjectData d)
	{
		int t = d.all_type;
		return d.all_in_shop && (t == CityObject.T_HOUSE || t == CityObject.T_POPHOUSE || t == CityObject.T_PRODUCT || t == CityObject.T_FARM || t == CityObject.T_DECOR || t == CityObject.T_DUMMY || t == CityObject.T_ROAD);
	}

	private static GameRes GetPrice(CityObjectData d)
	{
		return d.all_type == CityObject.T_ROAD ? d.road_price : d.shop_data.price;
	}

	private void SwitchCategory(int n)
	{
		if (n < 0 || n >= CATEGORIES_N) n = 0;
		cur_cat = n;
		HideInfo();
		objs.Clear();
		foreach (CityObjectData d in MainGame.game_data.obj_data)
		{
			if (IsSold(d) && GetCategory(d) == n) objs.Add(d);
		}
		// The strip is rebuilt with its clipping, one row per object of the category.
		if (all_items != null)
		{
			foreach (GJGUIScene it in items)
			{
				GJGUIEngine.RemoveScene(it);
				scene.UnlinkScene(it);
			}
			all_items.Destroy();
		}
		items.Clear();
		all_items = new GJGUIScenesGroup();
		for (int i = 0; i < objs.Count; i++)
		{
			int k = i;
			GJGUIScene it = item_prefab.Clone();
			items.Add(it);
			GJGUIEngine.DrawScene(it, items_rect.x + i * ITEM_WIDTH, items_rect.y, 0.5f);
			scene.LinkScene(it);
			it.AddListener("button", new CallableAction(delegate { OnPick(k); }));
			it.AddListener("info", new CallableAction(delegate { ShowInfo(k); }));
			FillItem(it, objs[i]);
			all_items.Add(it);
		}
		all_items.SetClipRect(new Rect(0f, 0f, 1f, 1f));
		OnWindowMoved();
		scene.GetElementByName("header").SetText(GJL.L("HDR_SHOP_" + n));
		xpos.SetRangeAndPos(-Mathf.Max(0, objs.Count - ITEM_COLS) * ITEM_WIDTH, 0f, 0f);
		ScrollPane(0);
	}

	private void FillItem(GJGUIScene it, CityObjectData d)
	{
		it.GetElementByName("txt_name").SetText(GJL.L(d.all_name));
		it.GetElementByName("icon").SetSprite(d.GetShopIcon(), GJGUIEngine.atlas_dict);
		int n = GetPrice(d) == null ? 1 : GetPrice(d).DrawNeedOnSmallIconDialog(it, "price_", false);
		for (; n <= PRICE_SLOTS; n++)
		{
			it.GetElementByName("price_i_" + n).visible = it.GetElementByName("price_txt_" + n).visible = false;
		}
		UnlockData u = d.all_unlock_data;
		bool locked = u != null && u.IsLocked(MainGame.player);
		it.GetElementByName("lock").visible = it.GetElementByName("lock_txt").visible = it.GetElementByName("lock_txt_obj").visible = locked;
		if (locked)
		{
			it.GetElementByName("lock_txt").SetText(u.last_lock_case.lock_text);
			it.GetElementByName("lock_txt_obj").SetText(u.last_lock_case.lock_obj_text);
		}
	}

	/// <summary>
	/// Locked objects only repeat their lock condition; others close the shop, and the build
	/// starts once it has slid out. The HUD stays hidden while the object is placed.
	/// </summary>
	private void OnPick(int n)
	{
		if (!dialog_shown || closing_window)
		{
			return;
		}
		CityObjectData d = objs[n];
		UnlockData u = d.all_unlock_data;
		if (u != null && u.IsLocked(MainGame.player))
		{
			PopupText.DrawPopUp(u.last_lock_case.lock_full_text, Input.mousePosition.x - GJScreenCore.width / 2f, Input.mousePosition.y - GJScreenCore.height / 2f, true).z = -90;
			return;
		}
		Sound.Play(Sound.SND_SHOP_ITEM_CLICKED);
		// The tutorial's object must be placed: cancelling its build is blocked.
		if (d.all_id == highlight_id)
		{
			GameGUI.HideAllTutorialArrows();
			GameGUI.only_build_id = d.all_id;
		}
		build_obj = d;
		hide_hud = false;
		Close();
	}

	private void ShowInfo(int n)
	{
		HideInfo();
		CityObjectData d = objs[n];
		info = GJGUIEngine.DrawScene("shop_info", 0f, SHOP_INFO_Y, 0.3f);
		scene.LinkScene(info);
		info.AddListener("close", new CallableAction(delegate { HideInfo(); Sound.Play(Sound.SND_SHOP_INFO_CLOSE); }));
		info.GetElementByName("txt_name").SetText(GJL.L(d.all_name));
		info.GetElementByName("txt_desc").SetText(GJL.L(d.all_name + "_DESC"));
		int secs = 0;
		for (int i = 0; i < d.all_build_step && i < d.build_phase.Count; i++)
		{
			secs += d.build_phase[i].phase_time;
		}
		info.GetElementByName("txt_time").SetText(GJL.L("SHOP_BUILD_TIME", GameGUI.FormatTime(secs)));
		// Text fields are made at the screen centre and take their place on the first update.
		info.UpdatePosition();
		Sound.Play(Sound.SND_SHOP_INFO_CLICKED);
	}

	private void HideInfo()
	{
		if (info == null) return;
		GJGUIEngine.RemoveScene(info);
		scene.UnlinkScene(info);
		info = null;
	}

	private void OnWindowMoved()
	{
		if (all_items == null) return;
		Vector3 p = back.go.transform.position;
		all_items.ChangeClipRect(new Rect(p.x + ITEMS_X - ITEMS_CLIP_PADDING_X + ITEMS_CLIP_DX, p.y - ITEMS_Y, ITEM_COLS * ITEM_WIDTH + 2 * ITEMS_CLIP_PADDING_X, ITEM_HEIGHT));
	}

	/// <summary>
	/// Rows more than one column outside the visible strip are moved 10000 aside so that they
	/// cannot be tapped.
	/// </summary>
	private void ScrollPane(int xx)
	{
		for (int i = 0; i < items.Count; i++)
		{
			int x = (int)items_rect.x + i * ITEM_WIDTH + xx;
			if (x < items_rect.x - ITEM_WIDTH || x > items_rect.xMax) x += 10000;
			items[i].draw_offset_x = x;
			items[i].UpdatePosition();
		}
		scene.UpdatePosition();
		int h = objs.FindIndex(o => o.all_id == highlight_id);
		if (h != -1 && GameGUI.tutorial_arrow_spr != null)
		{
			exSprite spr = items[h].GetElementByName("button").spr;
			GameGUI.tutorial_arrow_spr.renderer.enabled = true;
			GameGUI.tutorial_arrow_spr.transform.position = spr.transform.position + new Vector3(spr.width / 2, -4 * MainGame.prefs.retina_factor, -16);
		}
	}

	public static void Update()
	{
		if (!shop_visible || me == null || me.closing_window)
		{
			return;
		}
		// Inertia moves the strip only while the finger is up.
		if (!me.mouse_down && me.xpos.Update())
		{
			me.ScrollPane((int)me.xpos.pos);
		}
		if (!me.mouse_down_cat && me.wheel.Update()) me.wheel.RedrawCategoryButtons();
	}

	public virtual void OnMouseDown()
	{
		if (closing_window) return;
		if (!items_rect.Contains(GJGUIEngine.MousePos()))
		{
			// A press beside the strip turns the wheel.
			mouse_down_cat = true;
			wheel.OnMouseDown();
			return;
		}
		mouse_down = true;
		was_dragged = false;
		// The press point minus the current scroll, so a drag offset is the new scroll position.
		mouse_down_pos = new Vector2(Input.mousePosition.x - xpos.pos, Input.mousePosition.y);
	}

	public virtual void OnMouseMove(float x, float y)
	{
		if (mouse_down_cat) was_dragged = wheel.OnMouseMove(was_dragged, x, y);
		if (!mouse_down)
		{
			return;
		}
		Vector2 d = new Vector2(x, y) - mouse_down_pos;
		if (d.magnitude >= GJMouseInput.MOVE_TRESHOLD) was_dragged = true;
		if (!was_dragged) return;
		ScrollPane((int)d.x);
		xpos.pos = d.x;
	}

	public virtual void OnMouseUp()
	{
		mouse_down = mouse_down_cat = was_dragged = false;
		xpos.MouseUp();
		wheel.OnMouseUp();
	}

	protected override void Close()
	{
		base.Close();
		if (closing_window) shop_visible = false;
	}

	protected override void CloseDone()
	{
		HideInfo();
		base.CloseDone();
		shop_visible = false;
		if (all_items != null) all_items.Destroy();
		me = null;
		GameGUI.shop = null;
		CityObjectData d = build_obj;
		build_obj = null;
		if (d == null) return;
		// At the end of the frame: this runs inside the slide-out, which still places the shop's
		// elements after it, and the build's buttons would reuse their objects.
		GJGameEngine.AddLateUpdateCall(new CallableAction(delegate
		{
			if (d.all_type == CityObject.T_ROAD) MainGame.me.BuildRoad(d.all_id);
			else MainGame.me.BuildCO(d.all_id);
		}));
	}
}
