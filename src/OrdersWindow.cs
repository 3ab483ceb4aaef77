using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public partial class OrdersWindow : BigDialog
{
	[System.NonSerialized]
	private static int ITEM_ROWS = 2;
	
	[System.NonSerialized]
	private static int ITEM_COLS = 2;
	
	[System.NonSerialized]
	public static int ITEM_WIDTH = 295;
	
	[System.NonSerialized]
	public static int ITEM_HEIGHT = 244;
	
	[System.NonSerialized]
	public static int ITEMS_X = 22;
	
	[System.NonSerialized]
	public static int ITEMS_Y = 92;
	
	protected List<GJGUIScene> items;
	
	private COProduct co;
	
	[System.NonSerialized]
	public static OrdersWindow me;
	
	[System.NonSerialized]
	private static GJGUIScene item_prefab;
	
	[System.NonSerialized]
	private static GJGUIScene item_up_prefab;
	
	private int order_only;
	
	private int page;
	
	private int firs_lock;
	
	protected override void ShowDone()
	{
		base.ShowDone();
		GameScriptEngine.TextIDEvent("orders");
	}
	
	/// <summary>
	/// Clones a plain or upgrade prefab, links it and draws it at grid cell (x, y) from the "back"
	/// element.
	/// </summary>
	private GJGUIScene SetItem(bool improve, int x, int y)
	{
		GJGUIScene item = null;
		int left = (int)(scene.GetElementByName("back").x + OrdersWindow.ITEMS_X);
		int top = (int)(scene.GetElementByName("back").y + OrdersWindow.ITEMS_Y);
		if (improve)
		{
			item = OrdersWindow.item_up_prefab.Clone();
		}
		else
		{
			item = OrdersWindow.item_prefab.Clone();
		}
		items.Add(item);
		scene.LinkScene(item);
		GJGUIEngine.DrawScene(item, (float)(OrdersWindow.ITEM_WIDTH * x + left), (float)(OrdersWindow.ITEM_HEIGHT * y + top), 0.5f);
		if (improve)
		{
			// Shares the clone's element index cache with its prefab.
			item.CopyIndexCacheToPrefabScene(OrdersWindow.item_up_prefab);
		}
		else
		{
			item.CopyIndexCacheToPrefabScene(OrdersWindow.item_prefab);
		}
		return item;
	}
	
	public virtual void ShowLockHint(int n, object o)
	{
		// Hint depends on why the order is locked; type 0 just points the tutorial arrow at order
		// n.
		UnlockData unlockData = o as UnlockData;
		int type = unlockData.last_lock_case.type;
		if (type == LockDesc.T_CASTLE_LVL)
		{
			new SideFairyBubble(GJL.L("ORDER_LOCK_HINT_TXT"), string.Empty, GJL.L("FAIRY_BTN_CASTLE_UP"), ShowCastle, false);
		}
		else if (type == LockDesc.T_LVL)
		{
			new SideFairyBubble(GJL.L("ORDER_LOCK_LVL_HINT_TXT", unlockData.last_lock_case.need_amount), string.Empty, GJL.L("OK"), null, false);
		}
		else if (type == 0)
		{
			GameGUI.ShowTutorialArrowGUI("order_" + n);
		}
	}
	
	public virtual void ShowCastle()
	{
		SideFairyBubble.CloseAny();
		CastleBook.OpenCastleUpgradeQuest();
	}
	
	private void OnRandomItemClick(string random_items)
	{
		new SideFairyBubble(GJL.L("RANDON_DROP_DESC"), random_items, GJL.L("OK"), null, false);
	}
	
	public virtual void FillOrder(GJGUIScene item, CityObjectOrder order, bool locked, UnlockData u_data)
	{
		List<GameResDescription> income = order.order_income.GetResourcesDescription();
		List<GameResDescription> cost = order.order_cost.GetResourcesDescription();
		GJGUIElement lock_obj_txt = item.GetElementByName("lock_obj_txt");
		GJGUIElement lock_txt = item.GetElementByName("lock_txt");
		GJGUIElement tape = item.GetElementByName("tape");
		GJGUIElement back_2 = item.GetElementByName("back_2");
		// Lock overlay, tape and lock texts all show exactly when the order is locked.
		lock_obj_txt.visible = lock_txt.visible = tape.visible = back_2.visible = locked;
		if (income.Count > 0)
		{
			item.GetElementByName("txt_income2").SetText(string.Empty + income[0].need_amount);
			item.GetElementByName("icon_income").visible = true;
			item.GetElementByName("icon_income").SetSprite(income[0].GetShopIconName());
			item.GetElementByName("txt_income").SetText(GJL.L("INCOME"));
		}
		else
		{
			item.GetElementByName("txt_income2").SetText(string.Empty);
			item.GetElementByName("icon_income").visible = false;
		}
		item.GetElementByName("txt_price").SetText(GJL.L("PRICE"));
		int slot = order.order_cost.DrawNeedOnSmallIconDialog(item, "price_", false);
		// Up to five price slots exist; those past the drawn cost are hidden.
		while (slot < 5)
		{
			GJGUIElement price_icon = item.GetElementByName("price_i_" + slot);
			GJGUIElement price_txt = item.GetElementByName("price_txt_" + slot);
			price_icon.visible = price_txt.visible = false;
			slot++;
		}
		GJGUIElement txt_button = item.GetElementByName("txt_button");
		GJGUIElement button = item.GetElementByName("button");
		// Start button shows only when the tape is hidden, that is when unlocked.
		txt_button.visible = button.visible = !item.GetElementByName("tape").visible;
		item.GetElementByName("txt_name").SetText(GJL.L(order.name));
		item.temp_id = order.id;
		item.GetElementByName("icon").SetSprite(order.icon_tid, GJGUIEngine.atlas_dict);
		item.GetElementByName("txt_income").SetText(GJL.L("INCOME"));
		item.GetElementByName("txt_button").SetText(GJL.L("START_ORDER"));
		item.GetElementByName("txt_time").SetText(GameGUI.FormatTime(order.order_time));
		SetRandomItemIcons(item, order.icon_chance);
		if (locked)
		{
			if (u_data != null)
			{
				item.GetElementByName("lock_obj_txt").SetText(u_data.last_lock_case.lock_obj_text);
				item.GetElementByName("lock_txt").SetText(u_data.last_lock_case.lock_text);
			}
			else
			{
				item.GetElementByName("lock_obj_txt").SetText(string.Empty);
				item.GetElementByName("lock_txt").SetText(string.Empty);
			}
		}
	}
	
	private void OnImprove()
	{
		co.Upgrade();
		Close();
	}
	
	private void OnOrderStart(object o)
	{
		// Clear order-only mode first, or the Close below would be ignored.
		order_only = -1;
		CityObjectOrder order = o as CityObjectOrder;
		UnityEngine.Debug.Log("Order start");
		co.ChooseOrderToProduct(order);
		co.particle_fx_enabled = true;
		Close();
		Sound.Play(Sound.SND_START_ORDER);
	}
	
	public static void SetOrderOnlyMode(int id)
	{
		if (me == null)
		{
			return;
		}
		me.order_only = id;
	}
	
	/// <summary>
	/// In order-only mode the window refuses to close until the required order starts.
	/// </summary>
	protected override void Close()
	{
		if (order_only != -1)
		{
			return;
		}
		firs_lock = 0;
		GameGUI.HideTutorialArrowGUI("close");
		GameGUI.HideTutorialArrowGUI("order");
		GameGUI.HideTutorialArrowGUI("ordern");
		base.Close();
	}
	
	public static void ShowTutorialArrowAtOrderID(int id)
	{
		if (me == null || GameGUI.tutorial_arrow_spr == null)
		{
			return;
		}
		foreach (GJGUIScene item in me.items)
		{
			if (item.temp_id == id)
			{
				GameGUI.tutorial_arrow_spr.renderer.enabled = true;
				exSprite spr = item.GetElementByName("button").spr;
				// Arrow sits at the button's horizontal centre, four scaled units down.
				GameGUI.tutorial_arrow_spr.transform.position = spr.transform.position + new Vector3((float)(spr.width / 2), ((float)(-4))*(MainGame.prefs.retina_factor), 0f);
				break;
			}
		}
	}
	
	protected override void CloseDone()
	{
		GameGUI.scene_main.SetSingleInteractionMode(string.Empty);
		base.CloseDone();
		me = null;
		GameScriptEngine.TextIDEvent("orders_close");
	}

	/// <summary>
	/// Orders of an idle product building ("orders"), ITEM_COLS x ITEM_ROWS a page: its orders in
	/// data order, then the improve slot ("orders_improve") when a next upgrade exists. An order
	/// shows locked while it needs a higher upgrade than the building has, or while unlock_craft
	/// locks it; "prev"/"next" turn the pages.
	/// </summary>
	public OrdersWindow(COProduct co)
	{
		me = this;
		this.co = co;
		// Not in order-only mode until a script asks for it; Close refuses otherwise.
		order_only = -1;
		items = new List<GJGUIScene>();
		DrawScene("orders", false);
		if (item_prefab == null)
		{
			item_prefab = GJGUIEngine.GetSceneByName("order_item");
		}
		if (item_up_prefab == null)
		{
			item_up_prefab = GJGUIEngine.GetSceneByName("orders_improve");
		}
		scene.GetElementByName("txt_header").SetText(GJL.L(co.data.all_name));
		scene.AddListener("prev", new CallableAction(delegate { DrawPage(page - 1); }));
		scene.AddListener("next", new CallableAction(delegate { DrawPage(page + 1); }));
		DrawPage(0);
		StartAppearAnimation();
		Sound.Play(Sound.SND_OPEN_ORDERS);
	}

	/// <summary>
	/// Replaces the slots with page p (clamped to the pages there are).
	/// </summary>
	private void DrawPage(int p)
	{
		foreach (GJGUIScene it in items)
		{
			scene.UnlinkScene(it);
			GJGUIEngine.RemoveScene(it);
		}
		items.Clear();
		List<CityObjectOrder> orders = co.data.product_order_list;
		CityObjectPhase next = co.GetUpgrade(co.cur_upgrade + 1);
		int slots = ITEM_ROWS * ITEM_COLS;
		int total = orders.Count + (next != null ? 1 : 0);
		page = Mathf.Clamp(p, 0, Mathf.Max(0, (total - 1) / slots));
		for (int i = page * slots; i < total && i < (page + 1) * slots; i++)
		{
			int k = i - page * slots;
			GJGUIScene item = SetItem(i == orders.Count, k % ITEM_COLS, k / ITEM_COLS);
			if (i == orders.Count) FillImprove(item, next);
			else FillOrderItem(item, orders[i]);
		}
		scene.GetElementByName("prev").visible = page > 0;
		scene.GetElementByName("next").visible = (page + 1) * slots < total;
	}

	/// <summary>
	/// Start pays order_cost first, then OnOrderStart runs. A locked order's overlay tells why; an
	/// order waiting for an upgrade has a lock of type 0, whose hint points at the improve slot
	/// (temp_id -1).
	/// </summary>
	private void FillOrderItem(GJGUIScene item, CityObjectOrder order)
	{
		UnlockData u = order.unlock_craft;
		if (order.upgrade > co.cur_upgrade)
		{
			u = new UnlockData();
			u.last_lock_case = new LockDesc(0);
			// A type 0 lock has no object text, so the texts are written here.
			FillOrder(item, order, true, null);
			item.GetElementByName("lock_txt").SetText(u.last_lock_case.lock_text);
		}
		else
		{
			bool locked = u != null && u.IsLocked(MainGame.player);
			FillOrder(item, order, locked, u);
			if (!locked)
			{
				item.AddListener("button", new CallableAction(delegate
				{
					// Taps during the slide-in or the close are ignored, so nothing is paid twice.
					if (!dialog_shown) return;
					MainGame.player.SpendRes(order.order_cost, delegate { OnOrderStart(order); });
				}));
				return;
			}
		}
		item.AddListener("back_2", new CallableAction(delegate { ShowLockHint(-1, u); }));
	}

	/// <summary>
	/// The next upgrade's price and time; the button pays the price, then OnImprove starts it.
	/// </summary>
	private void FillImprove(GJGUIScene item, CityObjectPhase next)
	{
		item.temp_id = -1;
		item.GetElementByName("txt_name").SetText(GJL.L("ORDERS_IMPROVE"));
		item.GetElementByName("txt_price").SetText(GJL.L("PRICE"));
		item.GetElementByName("txt_time").SetText(GameGUI.FormatTime(next.phase_time));
		item.GetElementByName("txt_button").SetText(GJL.L("IMPROVE"));
		for (int slot = next.price.DrawNeedOnSmallIconDialog(item, "price_", false); slot < 5; slot++)
		{
			item.GetElementByName("price_i_" + slot).visible = item.GetElementByName("price_txt_" + slot).visible = false;
		}
		item.AddListener("button", new CallableAction(delegate
		{
			if (!dialog_shown) return;
			MainGame.player.SpendRes(next.price, OnImprove);
		}));
	}

	/// <summary>
	/// ids: the items the order may drop besides its income, as item ids separated by commas (the
	/// order's icon_chance, empty for none). Their icons fill rnd_1, rnd_2... of the row and the
	/// rest are hidden; tapping one tells about the random drop, showing all of them.
	/// </summary>
	public virtual void SetRandomItemIcons(GJGUIScene item, string ids)
	{
		string[] list = string.IsNullOrEmpty(ids) ? new string[0] : ids.Split(',');
		for (int n = 1; item.IsElementPresent("rnd_" + n); n++)
		{
			GJGUIElement icon = item.GetElementByName("rnd_" + n);
			icon.visible = n <= list.Length;
			if (icon.visible)
			{
				icon.SetSprite(MainGame.game_data.GetItem(int.Parse(list[n - 1])).icon, GJGUIEngine.atlas_dict);
				item.AddListener("rnd_" + n, new CallableAction(delegate { OnRandomItemClick(ids); }));
			}
		}
	}
}
