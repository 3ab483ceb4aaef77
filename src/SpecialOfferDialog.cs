using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The current special offer: its picture, the time left and a row of "special_offer_item"
/// cards, one per product, each with its reward, its store price and a buy button. The cards
/// scroll sideways by dragging. A purchase goes through the store; once paid, the purchase queue
/// gives the reward.
/// </summary>
[Serializable]
public class SpecialOfferDialog : BigDialog
{
	[NonSerialized]
	public static SpecialOfferDialog me;

	[NonSerialized]
	public static bool visible;

	[NonSerialized]
	public static int ITEMS_X = 20;

	[NonSerialized]
	public static int ITEMS_Y = 100;

	[NonSerialized]
	public static int ITEMS_INTERVAL = 220;

	[NonSerialized]
	private static GJGUIScene item_prefab;

	private SpecialOffer offer;

	private GJGUIElement back;

	private List<GJGUIScene> items = new List<GJGUIScene>();

	private GJGUIScenesGroup all_items = new GJGUIScenesGroup();

	private GJInertia pos = new GJInertia(2f);

	private Rect click_area;

	private bool mouse_down;

	private bool was_dragged;

	private Vector2 mouse_down_pos;

	private float mouse_down_scroll;

	/// <summary>
	/// Opens on the offer the HUD badge shows; one dialog at a time, and none without an offer.
	/// </summary>
	public SpecialOfferDialog()
	{
		offer = MainGame.game_data.GetCurrentSpecialOffer();
		if (me != null || offer == null)
		{
			return;
		}
		me = this;
		DrawScene("special_offer", false);
		back = scene.GetElementByName("back");
		if (item_prefab == null)
		{
			item_prefab = GJGUIEngine.GetSceneByName("special_offer_item");
		}
		scene.GetElementByName("header").SetText(GJL.L("SPECIAL_OFFER_HDR"));
		scene.GetElementByName("icon").SetSpriteFromAtlas(offer.icon_img);
		GJGUIEngine.AddAutoupdate(scene.GetElementByName("txt_time"), new CompilerGenerated.ai(GetTimeLeftText));
		click_area = new Rect(back.x, back.y + ITEMS_Y, back.width, back.height - ITEMS_Y);
		for (int n = 0; n < offer.products.Count; n++)
		{
			DrawItem(n, offer.products[n]);
		}
		all_items.SetClipRect(new Rect(0f, 0f, 1f, 1f));
		OnWindowMoved();
		scene.SetOnPositionChangedListener(new CallableAction(OnWindowMoved));
		ScrollPane(0);
		StartAppearAnimation();
		visible = true;
		// Stops on whole cards; the last card ends at the right edge of the list.
		pos.SetQuant(ITEMS_INTERVAL, 6);
		pos.SetRange(0f, Mathf.Max(0f, offer.products.Count * ITEMS_INTERVAL - (back.width - 2 * ITEMS_X)));
	}

	private string GetTimeLeftText()
	{
		return GJL.L("SPECIAL_OFFER_TIME_LEFT", GameGUI.FormatTime(offer.GetSecondsLeft()));
	}

	private void DrawItem(int n, SpecialOfferItem product)
	{
		GJGUIScene item = item_prefab.Clone();
		items.Add(item);
		GJGUIEngine.DrawScene(item, back.x + ITEMS_X + n * ITEMS_INTERVAL, back.y + ITEMS_Y, 0.5f);
		scene.LinkScene(item);
		all_items.Add(item);
		product.reward.DrawOnDialog(item, false);
		AtomDonatePrice price = MainGame.prices.GetProd(product.offer_id);
		item.GetElementByName("txt_price").SetText((price == null) ? string.Empty : price.price_str);
		item.GetElementByName("txt_button").SetText(GJL.L("SPECIAL_OFFER_BUY"));
		item.AddListener("button", new CallableAction(delegate
		{
			// A tap that ends a drag buys nothing.
			if (!was_dragged)
			{
				PlatformSpecific.me.BuyProduct(product.offer_id);
			}
		}));
	}

	public virtual void OnMouseDown()
	{
		if (!closing_window && click_area.Contains(GJGUIEngine.MousePos()))
		{
			mouse_down = true;
			was_dragged = false;
			mouse_down_pos = Input.mousePosition;
			mouse_down_scroll = pos.pos;
		}
	}

	/// <summary>
	/// The cards follow the finger only after it has moved the drag threshold, so taps reach the
	/// buy buttons.
	/// </summary>
	public virtual void OnMouseMove(float x, float y)
	{
		if (closing_window || !mouse_down)
		{
			return;
		}
		float dx = x - mouse_down_pos.x;
		if (Mathf.Abs(dx) >= GJMouseInput.MOVE_TRESHOLD)
		{
			was_dragged = true;
		}
		if (was_dragged)
		{
			ScrollPane((int)(mouse_down_scroll - dx));
			pos.pos = mouse_down_scroll - dx;
		}
	}

	public virtual void OnMouseUp()
	{
		mouse_down = false;
		pos.MouseUp();
	}

	/// <summary>
	/// Inertia moves the cards only while the finger is up.
	/// </summary>
	public static void Update()
	{
		if (!visible || me == null)
		{
			return;
		}
		if (!me.mouse_down && me.pos.Update())
		{
			me.ScrollPane((int)me.pos.pos);
		}
	}

	private void OnWindowMoved()
	{
		Vector3 p = back.go.transform.position;
		all_items.ChangeClipRect(new Rect(p.x + ITEMS_X, p.y - ITEMS_Y, back.width - 2 * ITEMS_X, back.height - ITEMS_Y));
	}

	/// <summary>
	/// Cards wholly outside the list are moved 10000 aside, so their clipped buttons take no taps.
	/// </summary>
	private void ScrollPane(int xx)
	{
		float left = back.x + ITEMS_X;
		for (int n = 0; n < items.Count; n++)
		{
			float x = left - xx + n * ITEMS_INTERVAL;
			if (x <= left - ITEMS_INTERVAL || x >= left + back.width - 2 * ITEMS_X)
			{
				x -= 10000f;
			}
			items[n].draw_offset_x = (int)x;
			items[n].UpdatePosition();
		}
		scene.UpdatePosition();
	}

	protected override void CloseDone()
	{
		base.CloseDone();
		if (me == this)
		{
			me = null;
			visible = false;
			all_items.Destroy();
		}
	}
}
