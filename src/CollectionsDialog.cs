/*
 * Shows a scrolling list of item collections, one cloned row per collection, where the player can
 * drag the list, buy missing items with crystals and trade a full set for its reward. The
 * constructor registers a single static instance, builds rows through RedrawItems, DrawItemToPos
 * and FillItem, and scrolls to the requested collection. While the mouse is held the rows follow
 * the pointer directly. After release the static Update lets the inertia object drive ScrollPane.
 * Close and CloseDone clear the shared static state, after which FillItem does nothing.
 */
using System;
using System.Collections.Generic;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public partial class CollectionsDialog : BigDialog
{
	/// <summary>
	/// The one open dialog. Static Update and FillItem both check it, and CloseDone resets it to
	/// null.
	/// </summary>
	[NonSerialized]
	public static CollectionsDialog me;

	private GJGUIElement back;

	[NonSerialized]
	public static int ITEMS_X = -30;

	[NonSerialized]
	public static int ITEMS_Y = 5;

	[NonSerialized]
	public static int ITEMS_INTERVAL = 164;

	[NonSerialized]
	public static bool visible;

	/// <summary>
	/// Rows in the same order as MainGame.game_data.collections, so a row index is also a
	/// collection index.
	/// </summary>
	private List<GJGUIScene> items = new List<GJGUIScene>();

	[NonSerialized]
	private static GJGUIScene item_prefab;

	private Rect items_area;

	private Rect click_area;

	private GJGUIScenesGroup all_items = new GJGUIScenesGroup();

	private bool was_dragged;

	private bool mouse_down;

	private bool mouse_down_items;

	private bool closing;

	private Vector2 mouse_down_pos;

	/// <summary>
	/// Scroll offset in pixels; 0 shows the first row at the top.
	/// </summary>
	private GJInertia pos = new GJInertia(2f);

	public CollectionsDialog(int collection_id)
	{
		// While another dialog is registered, this one returns here and draws nothing.
		if (!RuntimeServices.EqualityOperator(me, null))
		{
			return;
		}
		me = this;
		DrawScene("collection", false);
		back = scene.GetElementByName("back");
		if (item_prefab == null)
		{
			item_prefab = GJGUIEngine.GetSceneByName("collection_obj");
		}
		// Presses register only below the first ITEMS_Y pixels of the back element.
		click_area = new Rect(back.x, back.y + (float)ITEMS_Y, back.width, back.height - ITEMS_Y);
		scene.GetElementByName("header").SetText(GJL.L("COLLECTIONS_HDR"));
		int selected = RedrawItems(collection_id);
		all_items.SetClipRect(new Rect(0f, 0f, 1f, 1f));
		OnWindowMoved();
		scene.SetOnPositionChangedListener(new CallableAction(delegate
		{
			OnWindowMoved();
		}));
		// Starts scrolled so the selected row is on top, e.g. index 2 gives offset 328.
		ScrollPane(ITEMS_INTERVAL * selected);
		StartAppearAnimation();
		visible = true;
		pos.SetQuant(ITEMS_INTERVAL, 6);
		// With 5 collections the offset ranges over 0..492, so the last scroll position still
		// shows two rows, matching the two-row clip height.
		pos.SetRangeAndPos(0f, (MainGame.game_data.collections.Count - 2) * ITEMS_INTERVAL, ITEMS_INTERVAL * selected);
	}

	public virtual int RedrawItems(int collection_id)
	{
		Debug.Log(RuntimeServices.op_Addition("Collction dialog RedrawItems ", collection_id));
		items.Clear();
		int index = 0;
		int result = 0;
		foreach (ItemsCollection collection in MainGame.game_data.collections)
		{
			DrawItemToPos(index, collection);
			if (collection.id == collection_id)
			{
				result = index;
			}
			index++;
		}
		// A match on the last row (when it is not also the first) steps back one, so two rows stay
		// visible. For example, a match at index 4 of 5 returns 3. With no match the result is 0.
		if (result != 0 && result == index - 1)
		{
			result--;
		}
		Debug.Log(RuntimeServices.op_Addition("res = ", result));
		return result;
	}

	public virtual void DrawItemToPos(int n, ItemsCollection p)
	{
		GJGUIScene item_scene = item_prefab.Clone();
		// Items was cleared in RedrawItems, so n always equals the list length here.
		items.Insert(n, item_scene);
		GJGUIEngine.DrawScene(item_scene, back.x + (float)ITEMS_X, back.y + (float)ITEMS_Y + (float)(n * ITEMS_INTERVAL), 0.5f);
		scene.LinkScene(item_scene);
		FillItem(n, p);
		all_items.Add(item_scene);
	}

	private void Pick(int colection_n, object obj)
	{
		ItemsCollection collection = obj as ItemsCollection;
		Debug.Log("Pick");
		if (collection.all_ingr_available)
		{
			// The reward popup appears only if the latest FillItem found every item held.
			PopupText.DrawPopUp(GJL.L(collection.rew_name), Input.mousePosition.x - (float)(GJScreenCore.width / 2), Input.mousePosition.y - (float)(GJScreenCore.height / 2) + 45f * MainGame.prefs.retina_factor, true).z = -90;
		}
		collection.Exchange();
		// Refreshes counts after the exchange.
		FillItem(colection_n, collection);
	}

	private void BuyIngr(int n, object o)
	{
		Debug.Log(RuntimeServices.op_Addition("BuyIngr", n));
		GameRes res = o as GameRes;
		MainGame.player.AddRes(res);
		// n is the row index, which is also the collection index.
		FillItem(n, MainGame.game_data.collections[n]);
	}

	public virtual void OnMouseDown()
	{
		if (!closing)
		{
			Vector2 mouse_pos = GJGUIEngine.MousePos();
			if (click_area.Contains(mouse_pos))
			{
				mouse_down = mouse_down_items = true;
				// Subtracting the current offset makes delta.y in OnMouseMove the new absolute
				// offset. For example, with offset 164 and a press at y 300, this stores 136;
				// moving to 350 gives an offset of 214.
				mouse_down_pos = new Vector2(Input.mousePosition.x, Input.mousePosition.y - pos.pos);
			}
		}
	}

	public virtual void OnMouseUp()
	{
		mouse_down_items = mouse_down = false;
		was_dragged = false;
		pos.MouseUp();
	}

	public virtual void OnMouseMove(float x, float y)
	{
		if (!closing)
		{
			Vector2 mouse_pos = new Vector2(x, y);
			Vector2 delta = mouse_pos - mouse_down_pos;
			if (mouse_down_items)
			{
				if (!(delta.magnitude < GJMouseInput.MOVE_TRESHOLD))
				{
					was_dragged = true;
				}
				// Once the threshold is passed, dragging stays on until mouse up.
				if (was_dragged)
				{
					ScrollPane((int)delta.y);
					// Keeps the inertia position in step, so after release it continues from the
					// dragged offset.
					pos.pos = delta.y;
				}
			}
		}
	}

	public static void Update()
	{
		// Inertia is ignored while the user holds the rows.
		if (visible && !RuntimeServices.EqualityOperator(me, null) && !me.mouse_down_items && me.pos.Update())
		{
			me.ScrollPane((int)me.pos.pos);
		}
	}

	private void OnWindowMoved()
	{
		// The clip spans the full screen width and two rows plus a margin in height. It is rebuilt
		// whenever the window moves.
		items_area = new Rect(-GJGUIEngine.screen_width / 2, back.go.transform.position.y - (float)ITEMS_Y, GJGUIEngine.screen_width, (float)(2 * ITEMS_INTERVAL) + 40f * MainGame.prefs.retina_factor);
		all_items.ChangeClipRect(items_area);
	}

	private void ScrollPane(int yy)
	{
		int index = 0;
		foreach (GJGUIScene item in items)
		{
			// Row y is back.y + ITEMS_Y - offset + index * ITEMS_INTERVAL.
			item.draw_offset_y = (int)(back.y + (float)ITEMS_Y - (float)yy + (float)(index * ITEMS_INTERVAL));
			index++;
			item.UpdatePosition();
		}
		scene.UpdatePosition();
	}

	protected override void Close()
	{
		// Setting closing stops presses and drags during the close animation.
		closing = true;
		base.Close();
		visible = false;
	}

	protected override void CloseDone()
	{
		base.CloseDone();
		// Clearing me turns any later FillItem call from a pending purchase into a no-op.
		me = null;
		visible = false;
		all_items.Destroy();
	}

	/// <summary>
	/// Fills row index: the collection's name and reward, and a slot per item with the count
	/// held. A slot whose item is lacking gets a buy button at the item's price (none when the
	/// item has no crystal price); slots past the collection's items are hidden. "pick" trades a
	/// full set for the reward. A dialog closed meanwhile (an item's hint window replaces it) is
	/// not filled: its rows' objects have gone back to be reused.
	/// </summary>
	public virtual void FillItem(int index, ItemsCollection c)
	{
		if (me != this)
		{
			return;
		}
		GJGUIScene item = items[index];
		item.GetElementByName("txt_header").SetText(GJL.L(c.name));
		item.GetElementByName("txt_reward").SetText(GJL.L(c.rew_name));
		item.GetElementByName("icon").SetSprite(c.icon, GJGUIEngine.atlas_dict);
		item.GetElementByName("txt_pick").SetText(GJL.L("COLLECTION_EXCHANGE"));
		// Assumed true here; any listed item with a count of zero clears it.
		c.all_ingr_available = true;
		// Walks ic_1, ic_2 and so on for as long as the row template has that slot.
		for (int i = 1; item.IsElementPresent("ic_" + i); i++)
		{
			GameItem it = (i <= c.items.Count) ? MainGame.game_data.GetItem(c.items[i - 1]) : null;
			int count = (it == null) ? 0 : MainGame.player.resources.GetItemsCount(it.id);
			bool can_buy = it != null && count == 0 && it.buy_res != null && it.buy_res.cri > 0;
			if (it != null && count == 0)
			{
				c.all_ingr_available = false;
			}
			item.GetElementByName("ic_" + i).visible = item.GetElementByName("txt_" + i).visible = it != null;
			item.GetElementByName("buy_" + i).visible = item.GetElementByName("txt_buy_" + i).visible = can_buy;
			if (it == null)
			{
				continue;
			}
			item.GetElementByName("ic_" + i).SetSprite(it.icon, GJGUIEngine.atlas_dict);
			item.GetElementByName("txt_" + i).SetText(count.ToString());
			if (!can_buy)
			{
				continue;
			}
			GameRes price = it.buy_res;
			// Price and one are fresh per iteration, so each button buys its own item. The
			// purchase adds one unit and then refills this row.
			GameRes one = new GameRes(it.id, 1);
			item.GetElementByName("txt_buy_" + i).SetText(price.cri.ToString());
			item.AddListener("buy_" + i, new CallableAction(delegate { MainGame.player.BuyWithCrystals(price.cri, delegate { BuyIngr(index, one); }); }));
		}
		item.AddListener("pick", new CallableAction(delegate
		{
			Pick(index, c);
		}));
	}
}
