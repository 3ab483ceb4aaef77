/*
 * Shows the crafting dialog for one production building: a scrolling list with one row per order
 * in cur_co.production_list, and three tabs for same-type buildings on the current map. The
 * constructor draws the scene, fills the tabs with FillCOList and the rows with RedrawItem, and
 * registers the window in me. The static Update drives the open window: it advances progress bars
 * while show_progress is set and scrolls through the inertia in pos. Row actions change the order,
 * then rebuild rows and the all_items clip group with RecreateClipRect.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public partial class CraftWindow : BigDialog
{
	/// <summary>
	/// Layout in GUI units relative to back: rows start ITEMS_X right of it and ITEMS_Y below it,
	/// one row every ITEMS_INTERVAL; the same pitch is the scroll step of pos.
	/// </summary>
	[System.NonSerialized] public static int ITEMS_X = 46;
	[System.NonSerialized] public static int ITEMS_Y = 133;
	[System.NonSerialized] public static int ITEMS_INTERVAL = 197;

	/// <summary>
	/// Row scenes, kept in the order of cur_co.production_list, so items[i] shows order i.
	/// </summary>
	private List<GJGUIScene> items = new List<GJGUIScene>();

	/// <summary>
	/// The one open window; the constructor bails out while it is set, and CloseDone clears it.
	/// </summary>
	[System.NonSerialized] public static CraftWindow me;
	/// <summary>
	/// While true, Update refreshes progress bars each tick.
	/// </summary>
	[System.NonSerialized] public static bool show_progress;
	[System.NonSerialized] public static bool visible;

	/// <summary>
	/// The building the window was opened for; it fixes the building type of the tabs, while cur_co
	/// is the tab shown.
	/// </summary>
	private COProduct co;

	private COProduct cur_co;

	private GJGUIElement back;

	/// <summary>
	/// Row templates fetched once and cloned per row: item_prefab for pending or running orders,
	/// item_done_prefab for finished ones.
	/// </summary>
	[System.NonSerialized] private static GJGUIScene item_prefab;
	[System.NonSerialized] private static GJGUIScene item_done_prefab;

	private Rect items_area;
	private Rect click_area;

	private GJGUIScenesGroup all_items = new GJGUIScenesGroup();
	private bool was_dragged;
	private bool mouse_down;
	private bool mouse_down_items;
	private bool closing;

	private Vector2 mouse_down_pos;

	/// <summary>
	/// Scroll offset of the list, eased by the inertia object; larger values move rows up.
	/// </summary>
	private GJInertia pos = new GJInertia(2.0f);

	private int scroll_to;

	/// <summary>
	/// Wraps a System.Action as a Boo callable so delegates can be given to GUI listeners; call
	/// arguments are ignored and null is returned.
	/// </summary>
	private class CallableAction : Boo.Lang.ICallable
	{
		private readonly System.Action action;

		public CallableAction(System.Action action)
		{
			this.action = action;
		}

		public object Call(object[] args)
		{
			action();
			return null;
		}
	}

	public CraftWindow(COProduct co)
	{
		// A second window is not built while one is open: it returns before drawing or touching
		// any state.
		if (me != null) return;
		me = this;
		this.co = co;
		cur_co = co;

		me = this;
		// The scene must be drawn before any GetElementByName call below.
		DrawScene("craft", false);
		if (item_prefab == null) item_prefab = GJGUIEngine.GetSceneByName("craft_obj_1");
		if (item_done_prefab == null) item_done_prefab = GJGUIEngine.GetSceneByName("craft_obj_2");

		scene.GetElementByName("txt_back").SetText(GJL.L("CRAFT_HDR"));

		FillCOList();
		back = scene.GetElementByName("back");
		// Presses only start a scroll inside this rect, back without its top ITEMS_Y: with back at
		// y 100 and height 500 it covers y 233 to 600.
		click_area = new Rect(back.x, back.y + ITEMS_Y, back.width, back.height - ITEMS_Y);

		// Builds the rows and sets scroll_to to the last running order, used for the start scroll
		// below.
		RedrawItem(cur_co);
		// A unit clip rect is set first; OnWindowMoved replaces it with the real area, and the
		// listener keeps that area following the window.
		all_items.SetClipRect(new Rect(0, 0, 1, 1));
		OnWindowMoved();

		scene.SetOnPositionChangedListener(new CallableAction(OnWindowMoved));

		Debug.LogWarning("Scroll to item " + scroll_to);
		me.ScrollPane(scroll_to * ITEMS_INTERVAL);
		visible = true;

		// Scroll snaps to whole rows. Retina phones may scroll to the last row, others only to the
		// second to last; with 5 orders the non-retina maximum is 3 × 197 = 591.
		pos.SetQuant(ITEMS_INTERVAL, 6);
		if (GameGUI.retina_phone)
			pos.SetRange(0, (cur_co.production_list.Count - 1) * ITEMS_INTERVAL);
		else
			pos.SetRange(0, (cur_co.production_list.Count - 2) * ITEMS_INTERVAL);
		// Sets the inertia to the start scroll without easing, so pos agrees with the scroll
		// ScrollPane already applied.
		pos.SetPosImmidiate(scroll_to * ITEMS_INTERVAL);

		// The header icon follows the building type; a building with a custom sound plays it on
		// open.
		scene.GetElementByName("icon").SetSprite("icon_craft_back_" + cur_co.data.all_id);
		if (cur_co.data.all_custom_sound > 0) Sound.Play(cur_co.data.all_custom_sound);

		if (show_progress) me.UpdateProgressBar();

		StartAppearAnimation();

		WindowStacker.modal_on_close = new CallableAction(CloseDone);
	}

	private int cur_co_pos;

	private List<COProduct> oc_craft_list = new List<COProduct>();

	/// <summary>
	/// Collects, in map order, at most the first three buildings of co's type on the current map,
	/// and records cur_co's tab index. Example: map holds A (type 5), B (type 7), C (type 5) and co
	/// is C; the list becomes A, C and cur_co_pos is 1. If cur_co is not among them, cur_co_pos
	/// keeps its earlier value.
	/// </summary>
	private void FillCOList()
	{
		oc_craft_list.Clear();
		for (int i = 0; i < MainGame.player.GetCurrentMap().map_product.Count; i++)
		{
			COProduct b = (COProduct)MainGame.player.GetCurrentMap().map_product[i];
			if (b.data.all_id == co.data.all_id && oc_craft_list.Count < 3)
			{
				oc_craft_list.Add(b);
				if (cur_co == b) cur_co_pos = oc_craft_list.Count - 1;
			}
		}
	}

	/// <summary>
	/// Recomputes the clip area from back's world position: full screen width centred on x 0, y at
	/// back's y minus ITEMS_Y, two rows high, or 1.6 rows plus 20 and shifted by 20 on retina
	/// phones.
	/// </summary>
	private void OnWindowMoved()
	{
		if (GameGUI.retina_phone) items_area = new Rect(-GJGUIEngine.screen_width / 2, back.go.transform.position.y - ITEMS_Y + 20, GJGUIEngine.screen_width, 1.6f * ITEMS_INTERVAL + 20);
		else items_area = new Rect(-GJGUIEngine.screen_width / 2, back.go.transform.position.y - ITEMS_Y, GJGUIEngine.screen_width, 2 * ITEMS_INTERVAL);
		all_items.ChangeClipRect(items_area);
	}

	/// <summary>
	/// closing blocks further mouse input; show_progress and visible are cleared so the static
	/// Update stops working on this window.
	/// </summary>
	protected override void Close()
	{
		show_progress = false;
		closing = true;
		base.Close();
		visible = false;
	}

	/// <summary>
	/// Runs CloseDone right after Close rather than leaving it to the close callback.
	/// </summary>
	public virtual void DoCloseImmidiate()
	{
		Close();
		CloseDone();
	}

	public virtual void DoClose()
	{
		Close();
	}

	/// <summary>
	/// Scrolling by 100 rows makes rows 0 to 99 fail the visibility test in ScrollPane, so they are
	/// shifted 10000 away before the group is destroyed; the static state is then cleared so a new
	/// window can open.
	/// </summary>
	protected override void CloseDone()
	{
		ScrollPane(ITEMS_INTERVAL * 100);
		WindowStacker.modal_on_close = null;

		show_progress = false;
		base.CloseDone();
		me = null;

		visible = false;
		all_items.Destroy();
	}

	/// <summary>
	/// Destroys the clip group, resets the unit clip rect, recomputes the area and adds every
	/// current row back; callers destroy all_items before changing rows and call this afterwards.
	/// </summary>
	private void RecreateClipRect()
	{
		Debug.Log("RecreateClipRect");
		all_items.Destroy();
		all_items.SetClipRect(new Rect(0, 0, 1, 1));
		OnWindowMoved();
		foreach (GJGUIScene itm in items)
			all_items.Add(itm);
	}

	/// <summary>
	/// Progress ticking is turned on only if some order of cur_co is running.
	/// </summary>
	protected override void ShowDone()
	{
		base.ShowDone();
		show_progress = cur_co.SomeOrderInProgress();
	}

	/// <summary>
	/// Appends one row per order and leaves scroll_to at the last running order, unchanged if none
	/// runs. The count follows cop while AddItemToPos reads cur_co, so both callers pass cur_co.
	/// </summary>
	public virtual void RedrawItem(COProduct cop)
	{
		items.Clear();
		int n = 0;
		foreach (ProductionOrder itm in cop.production_list)
		{
			AddItemToPos(n);
			if (itm.order_is_in_progress)
			{
				Debug.Log(scroll_to);
				scroll_to = n;
			}
			n++;
		}

		DrawCraftBuildingList();
	}

	/// <summary>
	/// Replaces every row with a fresh clone matching its order's state; ChangeItem does nothing
	/// while the window is hidden or animating.
	/// </summary>
	public virtual void ChangeAllItems()
	{
		int n = 0;
		foreach (ProductionOrder itm in cur_co.production_list)
		{
			ChangeItem(n);
			n++;
		}
	}

	/// <summary>
	/// Always draws three tabs: tab i+1 for oc_craft_list[i], or an empty "+" tab when the list is
	/// shorter.
	/// </summary>
	public virtual void DrawCraftBuildingList()
	{
		for (int i = 0; i < 3; i++)
		{
			if (oc_craft_list.Count >= i + 1) DrawCraftBuildingIcon(i + 1, oc_craft_list[i]);
			else DrawCraftBuildingIcon(i + 1, null);
		}
	}

	/// <summary>
	/// n is 1-based. The current tab does nothing; otherwise the row scenes are unlinked and
	/// removed, rows are rebuilt for the new building and the list scrolls to the top before the
	/// clip group is rebuilt.
	/// </summary>
	public virtual void TabChange(int n)
	{
		if (n - 1 == cur_co_pos) return;
		all_items.Destroy();
		cur_co = oc_craft_list[n - 1];
		cur_co_pos = n - 1;
		foreach (GJGUIScene i in items)
		{
			scene.UnlinkScene(i);
			GJGUIEngine.RemoveScene(i);
		}
		items.Clear();
		DrawCraftBuildingList();
		RedrawItem(cur_co);
		pos.pos = 0;
		ScrollPane(0);

		RecreateClipRect();
	}

	/// <summary>
	/// Closes any fairy bubble, points the shop tutorial arrow at building type n and opens the
	/// shop.
	/// </summary>
	public virtual void ShowShop(int n)
	{
		SideFairyBubble.CloseAny();
		GameGUI.ShowTutorialArrowShop(n);
		GameGUI.ShowShop();
	}

	/// <summary>
	/// Clones the prefab matching order n's readiness, inserts it at n in items, draws it at its
	/// unscrolled place n rows down, links it to the window scene, fills it and adds it to the clip
	/// group.
	/// </summary>
	public virtual void AddItemToPos(int n)
	{
		ProductionOrder prod_order = cur_co.production_list[n];
		GJGUIScene itm;
		if (!prod_order.is_ready)
			itm = item_prefab.Clone();
		else
			itm = item_done_prefab.Clone();
		items.Insert(n, itm);
		GJGUIEngine.DrawScene(itm, back.x + ITEMS_X, back.y + ITEMS_Y + n * ITEMS_INTERVAL, 0.5f);
		scene.LinkScene(itm);
		DrawItem(n);
		all_items.Add(itm);
	}

	/// <summary>
	/// Only a finished order is collected: the player gets its income, the building rechecks its
	/// orders, the quest objective counts, particles go off and every row is rebuilt.
	/// </summary>
	public virtual void OnCollect(int n)
	{
		ProductionOrder prod_order = cur_co.production_list[n];
		if (!prod_order.is_ready) return;
		all_items.Destroy();
		prod_order.TakeIncome(MainGame.player);
		cur_co.CheckReadyOrder();
		MainGame.player.quests.CheckQuestObjective(QuestObjective.ACT_CRAFT_DONE, prod_order.order.id);
		cur_co.SetObjectTypeCollectionDirty();
		cur_co.particle_fx_enabled = false;
		ChangeAllItems();
		if (scene != null)
		{
			scene.UpdatePosition();
			RecreateClipRect();
		}
	}

	/// <summary>
	/// Swaps row n for a new clone, which takes the done prefab once the order is ready; the clone
	/// is drawn unscrolled, so the current scroll is reapplied. While hidden or animating the old
	/// row stays.
	/// </summary>
	public virtual void ChangeItem(int n)
	{
		if (!visible) return;
		if (scene.is_animating_window) return;
		Debug.Log("ChangeItem(" + n + ")");
		GJGUIScene itm = items[n];
		GJGUIEngine.RemoveScene(itm);
		items.Remove(itm);
		all_items.Remove(itm);
		scene.UnlinkScene(itm);
		AddItemToPos(n);
		itm = items[n];
		ScrollPane((int)pos.pos);
	}

	/// <summary>
	/// Shows the running-order elements (bar, texts, clock, reward, speed-up buttons) when progress
	/// is true and hides them otherwise; DrawItem then picks which speed-up button stays.
	/// </summary>
	public virtual void SetProgressMod(GJGUIScene item, bool progress)
	{
		GJGUIElement p_back = item.GetElementByName("p_back");
		GJGUIElement p_bar = item.GetElementByName("p_bar");
		GJGUIElement p_txt = item.GetElementByName("p_txt");
		p_back.visible = p_bar.visible = p_txt.visible = progress;
		GJGUIElement p_clock_i = item.GetElementByName("p_clock_i");
		GJGUIElement p_clock_txt = item.GetElementByName("p_clock_txt");
		GJGUIElement p_item_i = item.GetElementByName("p_item_i");
		GJGUIElement p_item_txt = item.GetElementByName("p_item_txt");

		p_clock_i.visible = p_clock_txt.visible = p_item_i.visible = p_item_txt.visible = progress;

		GJGUIElement p_but = item.GetElementByName("p_but");
		GJGUIElement p_but_txt = item.GetElementByName("p_but_txt");
		GJGUIElement p_but_cri = item.GetElementByName("p_but_cri");
		GJGUIElement p_but_cri_i = item.GetElementByName("p_but_cri_i");
		GJGUIElement p_but_free = item.GetElementByName("p_but_free");
		p_but.visible = p_but_txt.visible = p_but_cri.visible = p_but_cri_i.visible = p_but_free.visible = progress;

		GJGUIElement p_bar_txt = item.GetElementByName("p_txt");
		GJGUIElement p_bar_txt_2 = item.GetElementByName("p_txt_2");
		GJGUIElement p_bar_L = item.GetElementByName("p_bar_L");
		GJGUIElement p_bar_R = item.GetElementByName("p_bar_R");
		p_bar_txt.visible = p_bar_txt_2.visible = p_bar_L.visible = p_bar_R.visible = progress;
	}

	/// <summary>
	/// Refills every row's contents in place without recloning.
	/// </summary>
	public virtual void ReFillItems()
	{
		for (int i = 0; i < items.Count; i++)
			DrawItem(i);
	}

	public virtual void EnableProgressBar(GJGUIScene item, bool flag)
	{
		if (!flag)
		{
			foreach (GJGUIScene itm in items)
			{
				if (itm == item) continue;
				flag = flag || item.GetElementByName("p_bar").visible;
			}
		}

		// show_progress is recomputed from cur_co and one Update tick runs at once.
		show_progress = cur_co.SomeOrderInProgress();
		Update();
	}

	/// <summary>
	/// Hides ingredient slots 1 to 3, plus signs, arrow, start button and reward slot 4, so
	/// DrawItem shows only what the order needs.
	/// </summary>
	private void ClearAdditionalInfo(GJGUIScene item)
	{
		for (int i = 1; i < 4; i++)
		{
			item.GetElementByName("buy_" + i).visible = false;
			item.GetElementByName("buy_" + i).visible = false;
			item.GetElementByName("name_" + i).visible = false;
			item.GetElementByName("iback_" + i).visible = false;
			item.GetElementByName("icon_" + i).visible = false;
			item.GetElementByName("info_" + i).visible = false;
			item.GetElementByName("n_" + i).visible = false;
			GJGUIElement txt_crist = item.GetElementByName("txt_crist_" + i);

			GJGUIElement crist_buy = item.GetElementByName("crist_buy_" + i);
			txt_crist.visible = crist_buy.visible = false;
		}

		item.GetElementByName("plus_1").visible = item.GetElementByName("plus_2").visible = item.GetElementByName("arrow").visible = false;

		item.GetElementByName("do_it").visible = item.GetElementByName("txt_do_it").visible = false;

		item.GetElementByName("iback_4").visible = false;
		item.GetElementByName("n_4").visible = false;
		item.GetElementByName("name_4").visible = false;
		item.GetElementByName("icon_4").visible = false;
		item.GetElementByName("time_ic_4").visible = false;
	}

	/// <summary>
	/// A row whose order has become ready is marked as not running and swapped to the done prefab;
	/// a running row gets its bar fraction and, once CanFastFree holds, the free button instead of
	/// the price. A null building, row, order or bar ends the pass.
	/// </summary>
	public virtual void UpdateProgressBar()
	{
		for (int i = 0; i < items.Count; i++)
		{
			GJGUIScene item = items[i];
			if (cur_co == null) return;
			ProductionOrder prod_order = cur_co.production_list[i];
			if (item == null || prod_order == null) return;
			if (prod_order.is_ready)
			{
				all_items.Destroy();
				prod_order.order_is_in_progress = false;
				ChangeItem(i);
				RecreateClipRect();
				show_progress = cur_co.SomeOrderInProgress();
			}
			else
			{
				GJGUIElement p_bar = item.GetElementByName("p_bar");
				if (p_bar == null) return;
				if (p_bar.visible)
				{
					ProductionOrder order = cur_co.production_list[i];
					// Requiring the crystal icon to be visible makes this switch happen once per
					// row.
					if (order.CanFastFree() && item.GetElementByName("p_but_cri_i").visible)
					{
						item.GetElementByName("p_but_cri").visible = false;
						item.GetElementByName("p_but_cri_i").visible = false;
						item.GetElementByName("p_but_free").visible = true;
						item.GetElementByName("p_but_free").SetText(GJL.L("CRAFT_FREE"));
					}
					// Elapsed share as a float: order_time 600 with 150 left gives (600 - 150) /
					// 600 = 0.75.
					p_bar.scale_x = (order.order.order_time - order.GetProdLeftTime() * 1.0f) / order.order.order_time;
					item.UpdatePosition();
				}
			}
		}
	}

	/// <summary>
	/// Called after a crystal purchase: adds the resource and refills rows so counts and buy
	/// buttons update.
	/// </summary>
	private void BuyCraftRes(object o)
	{
		GameRes res = o as GameRes;
		MainGame.player.AddRes(res);
		ReFillItems();
	}

	/// <summary>
	/// The stored y has pos.pos subtracted, so later move offsets continue from the current scroll.
	/// </summary>
	public virtual void OnMouseDown()
	{
		if (closing) return;
		Vector2 p = GJGUIEngine.MousePos();
		if (click_area.Contains(p))
		{
			mouse_down = mouse_down_items = true;
			mouse_down_pos = new Vector2(Input.mousePosition.x, Input.mousePosition.y - pos.pos);
		}
	}

	/// <summary>
	/// Ends the drag and hands the scroll back to the inertia.
	/// </summary>
	public virtual void OnMouseUp()
	{
		mouse_down_items = mouse_down = false;
		was_dragged = false;
		pos.MouseUp();
	}

	public virtual void OnMouseMove(float x, float y)
	{
		if (closing) return;
		Vector2 p = new Vector2(x, y);
		Vector2 offset = p - mouse_down_pos;
		if (mouse_down_items)
		{
			// Below the move threshold the press still counts as a click, and the list does not
			// scroll. The finger's own move is measured, without the scroll held in offset.
			if (new Vector2(offset.x, offset.y - pos.pos).magnitude >= GJMouseInput.MOVE_TRESHOLD) was_dragged = true;
			if (!was_dragged) return;
			ScrollPane((int)offset.y);
			pos.pos = offset.y;
		}
	}

	/// <summary>
	/// Does nothing unless the window is visible and shown; the inertia moves the list only when no
	/// drag is held.
	/// </summary>
	public static void Update()
	{
		if (!visible || me == null || !me.dialog_shown) return;
		if (show_progress) me.UpdateProgressBar();
		if (!me.mouse_down_items && me.pos.Update()) me.ScrollPane((int)me.pos.pos);
	}

	/// <summary>
	/// Places row n at back.y + ITEMS_Y - yy + n × ITEMS_INTERVAL and shifts rows not below back.y
	/// + ITEMS_Y - ITEMS_INTERVAL by 10000. With yy 394, row 0 gets back.y - 261 and row 1 back.y -
	/// 64, both shifted; row 2 gets back.y + 133.
	/// </summary>
	private void ScrollPane(int yy)
	{
		int n = 0;
		foreach (GJGUIScene itm in items)
		{
			itm.draw_offset_y = (int)(back.y + ITEMS_Y - yy + n * ITEMS_INTERVAL);
			if (!(itm.draw_offset_y > back.y + ITEMS_Y - ITEMS_INTERVAL)) itm.draw_offset_y = itm.draw_offset_y - 10000;
			n++;
			itm.UpdatePosition();
		}
		scene.UpdatePosition();
	}

	/// <summary>
	/// Starts order n unless running, enables progress ticking and counts the quest objective, then
	/// refills rows, rebuilds the clip group and turns the building's particles on.
	/// </summary>
	public virtual void StartProduction(int n)
	{
		ProductionOrder prod_order = cur_co.production_list[n];
		if (!prod_order.order_is_in_progress)
		{
			Debug.Log("Order " + prod_order.order.name + " Start!");
			prod_order.StartOrder();
			show_progress = true;
			MainGame.player.quests.CheckQuestObjective(QuestObjective.ACT_CRAFT_START, prod_order.order.id);
		}
		all_items.Destroy();
		ReFillItems();
		DrawItem(n);
		RecreateClipRect();
		cur_co.SetObjectTypeCollectionDirty();
		cur_co.particle_fx_enabled = true;
	}

	/// <summary>
	/// Speeds up order n if running and counts the objective for the building type, then the
	/// building rechecks its orders and row n is swapped.
	/// </summary>
	public virtual void FastProduction(int n)
	{
		ProductionOrder prod_order = cur_co.production_list[n];
		if (prod_order.order_is_in_progress)
		{
			Debug.Log("in if  Order " + prod_order.order.name + " Faten!");
			prod_order.FastOrder();
			MainGame.player.quests.CheckQuestObjective(QuestObjective.ACT_FAST_ACTION, cur_co.data.all_id);
		}

		Debug.Log("Order " + prod_order.order.name + " Faten!");
		cur_co.CheckReadyOrder();
		all_items.Destroy();
		ChangeItem(n);
		ReFillItems();
		RecreateClipRect();
		cur_co.SetObjectTypeCollectionDirty();
	}

	/// <summary>
	/// Tab n (1-based) of the same-type buildings: it switches to co, shows how long co's longest
	/// running craft still takes, and is marked while co is shown. A tab without a building opens
	/// the shop pointing at this building type, so another one can be built.
	/// </summary>
	public virtual void DrawCraftBuildingIcon(int n, COProduct co)
	{
		GJGUIElement txt = scene.GetElementByName("tab_txt_" + n);
		// The old updater is removed first so redrawing tabs never leaves two on one text.
		GJGUIEngine.RemoveAutoupdate(txt);
		scene.GetElementByName("tab_sel_" + n).visible = co != null && co == cur_co;
		if (co == null)
		{
			txt.SetText("+");
			// The parameter co is null here, so the shop points at the window's own building type
			// through this.co.
			scene.AddListener("tab_" + n, new CallableAction(delegate { ShowShop(this.co.data.all_id); }));
			return;
		}
		GJGUIEngine.AddAutoupdate(txt, new CompilerGenerated.ai(co.AutoUpdateLongestCraft));
		scene.AddListener("tab_" + n, new CallableAction(delegate { TabChange(n); }));
	}

	/// <summary>
	/// Fills row index for its order. A finished row ("craft_obj_2", the prefab without do_it)
	/// collects. A running order shows its bar, time left, reward and speed-up price (free in the
	/// last minute of a long order). An idle one shows up to three ingredients as held/needed,
	/// with a crystal price to buy the missing part, the reward with the craft time, and the start
	/// button, or instead the lock reason while unlock_craft locks the order.
	/// </summary>
	public virtual void DrawItem(int index)
	{
		ProductionOrder prod_order = cur_co.production_list[index];
		CityObjectOrder order = prod_order.order;
		GJGUIScene item = items[index];
		item.temp_id = order.id;
		item.GetElementByName("txt_name").SetText(GJL.L(order.name));
		item.GetElementByName("icon").SetSprite(order.icon_tid, GJGUIEngine.atlas_dict);
		// The row kind follows its prefab, which UpdateProgressBar swaps only after the order has
		// finished.
		if (!item.IsElementPresent("do_it"))
		{
			item.GetElementByName("txt_collect").SetText(GJL.L("CRAFT_COLLECT"));
			item.AddListener("collect", new CallableAction(delegate { OnCollect(index); }));
			return;
		}
		ItemsCount reward = order.order_income.GetItemCraftReward();
		// Three items read "3 x " plus the name; one item shows the name alone; no reward gives an
		// empty string.
		string reward_name = reward == null ? string.Empty : (reward.count > 1 ? reward.count + " x " : string.Empty) + GJL.L(reward.item.name);
		bool progress = prod_order.order_is_in_progress;
		ClearAdditionalInfo(item);
		SetProgressMod(item, progress);
		if (progress)
		{
			bool free = prod_order.CanFastFree();
			item.GetElementByName("p_txt").SetText(GJL.L("CRAFT_IN_PROGRESS"));
			item.GetElementByName("p_txt_2").SetText(GJL.L("CRAFT_TIME_LEFT"));
			item.GetElementByName("p_bar").scale_x = (order.order_time - prod_order.GetProdLeftTime() * 1.0f) / order.order_time;
			GJGUIElement clock = item.GetElementByName("p_clock_txt");
			GJGUIEngine.RemoveAutoupdate(clock);
			// The clock recomputes from the order on every autoupdate, so it counts down without
			// redrawing the row.
			GJGUIEngine.AddAutoupdate(clock, new CompilerGenerated.ai(delegate { return GameGUI.FormatTime(prod_order.GetProdLeftTime() + 1); }));
			item.GetElementByName("p_item_i").visible = item.GetElementByName("p_item_txt").visible = reward != null;
			if (reward != null)
			{
				item.GetElementByName("p_item_i").SetSprite(reward.item.icon, GJGUIEngine.atlas_dict);
				item.GetElementByName("p_item_txt").SetText(reward_name);
			}
			item.GetElementByName("p_but_txt").SetText(GJL.L("CRAFT_FASTEN"));
			item.GetElementByName("p_but_cri").SetText(string.Empty + order.fasten_price.cri);
			item.GetElementByName("p_but_free").SetText(GJL.L("CRAFT_FREE"));
			item.GetElementByName("p_but_cri").visible = item.GetElementByName("p_but_cri_i").visible = !free;
			item.GetElementByName("p_but_free").visible = free;
			item.AddListener("p_but", new CallableAction(delegate { Fasten(index); }));
			return;
		}
		List<GameResDescription> need = order.order_cost.GetResourcesDescription();
		// At most three ingredients are shown; unused slots stay hidden from ClearAdditionalInfo.
		for (int i = 1; i <= 3 && i <= need.Count; i++)
		{
			GameResDescription d = need[i - 1];
			item.GetElementByName("iback_" + i).visible = true;
			GJGUIElement icon = item.GetElementByName("icon_" + i);
			icon.visible = true;
			icon.SetSprite(d.GetLargeIconName(), GJGUIEngine.atlas_dict);
			GJGUIElement name = item.GetElementByName("name_" + i);
			name.visible = true;
			name.SetText(GJL.L(d.name));
			GJGUIElement cnt = item.GetElementByName("n_" + i);
			cnt.visible = true;
			// Held amount is capped at the need: 7 held of 5 needed shows 5/5.
			cnt.SetText((d.cur_amount <= d.need_amount ? d.cur_amount : d.need_amount) + "/" + d.need_amount);
			if (d.type == GameResDescription.T_ITEM)
			{
				item.GetElementByName("info_" + i).visible = true;
				// d is declared inside the loop, so each listener captures its own ingredient.
				item.AddListener("info_" + i, new CallableAction(delegate { MainGame.game_data.GetItem(d.item_id).ShowHintCO(); }));
			}
			// Only what has a crystal price can be bought.
			if (d.need_more > 0 && d.buy_need_price > 0)
			{
				GJGUIElement price = item.GetElementByName("txt_crist_" + i);
				price.visible = item.GetElementByName("buy_" + i).visible = item.GetElementByName("crist_buy_" + i).visible = true;
				// A fraction is raised to 1: 0.4 casts to 0 and shows 1, the amount BuyIngredient
				// charges.
				price.SetText(string.Empty + Mathf.Max(1, (int)d.buy_need_price));
				item.AddListener("buy_" + i, new CallableAction(delegate { BuyIngredient(d); }));
			}
			if (i > 1)
			{
				// Slot 2 shows plus_1 and slot 3 plus_2.
				item.GetElementByName("plus_" + (i - 1)).visible = true;
			}
		}
		item.GetElementByName("arrow").visible = true;
		item.GetElementByName("iback_4").visible = item.GetElementByName("icon_4").visible = item.GetElementByName("name_4").visible = reward != null;
		if (reward != null)
		{
			item.GetElementByName("icon_4").SetSprite(reward.item.icon, GJGUIEngine.atlas_dict);
			item.GetElementByName("name_4").SetText(reward_name);
		}
		item.GetElementByName("time_ic_4").visible = item.GetElementByName("n_4").visible = true;
		item.GetElementByName("n_4").SetText(GameGUI.FormatTime(order.order_time));
		UnlockData u = order.unlock_craft;
		// A locked order hides the start button but keeps its text, which shows the lock reason.
		bool locked = u != null && u.IsLocked(MainGame.player);
		item.GetElementByName("do_it").visible = !locked;
		item.GetElementByName("txt_do_it").visible = true;
		item.GetElementByName("txt_do_it").SetText(locked ? u.last_lock_case.lock_full_text : GJL.L("CRAFT_START"));
		item.AddListener("do_it", new CallableAction(delegate { StartOrder(index); }));
	}

	/// <summary>
	/// The order of row n starts once its order_cost is paid; short of it, SpendRes offers the
	/// rest and starts it after the purchase.
	/// </summary>
	private void StartOrder(int n)
	{
		ProductionOrder prod_order = cur_co.production_list[n];
		// A running or finished order is left alone, so a repeated click does not start it twice.
		if (prod_order.order_is_in_progress || prod_order.is_ready)
		{
			return;
		}
		MainGame.player.SpendRes(prod_order.order.order_cost, delegate { StartProduction(n); });
	}

	/// <summary>
	/// Speeds up the running order of row n: free in the last minute of a long order, otherwise
	/// after paying its fasten_price, as COProduct.Fasten does for the building's own order.
	/// </summary>
	private void Fasten(int n)
	{
		ProductionOrder prod_order = cur_co.production_list[n];
		if (!prod_order.order_is_in_progress || prod_order.is_ready)
		{
			return;
		}
		if (prod_order.CanFastFree())
		{
			FastProduction(n);
			return;
		}
		GameRes price = prod_order.order.fasten_price;
		MainGame.player.SpendRes(price, delegate
		{
			// The crystal spend is recorded before the order is sped up.
			StatEngine.OnCriSpend(StatEngine.T_FASTEN_ORDER, price.cri);
			FastProduction(n);
		});
	}

	/// <summary>
	/// Buys the missing part of ingredient d for its crystal price (at least 1).
	/// </summary>
	private void BuyIngredient(GameResDescription d)
	{
		// Only need_more is bought; BuyCraftRes adds it once the purchase goes through.
		GameRes missing = d.ToGameRes(d.need_more);
		MainGame.player.BuyWithCrystals(Mathf.Max(1, (int)d.buy_need_price), delegate { BuyCraftRes(missing); });
	}
}
