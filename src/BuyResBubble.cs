/*
 * Offers to buy the missing resources for a crystal price. Pressing the button spends the price
 * and closes the bubble; when that payment completes, BuyRes adds the bought resources beyond the
 * cap and then spends the needed amount, passing on on_buy_func.
 */
using System;
using Boo.Lang;
using UnityEngine;

[Serializable]
public class BuyResBubble : SideFairyBubble
{
	public GameRes res_to_buy;

	public GameRes res_needed;

	public GameRes price;

	public ICallable on_buy_func;

	public bool need_spend_res;

	public Vector2 pos_popup;

	/// <summary>
	/// Offers what is missing for its crystal price; the button buys it.
	/// </summary>
	protected override void Draw()
	{
		string missing = string.Join(", ", res_to_buy.GetResourcesDescription().ConvertAll(d => d.popup_text));
		Show(GJL.L("BUY_RES_TXT", missing), string.Empty, GJL.L("BUY_RES_BTN", price.cri), OnBuyRes, false);
	}

	private void OnBuyRes()
	{
		PayForRes();
	}

	private void PayForRes()
	{
		// BuyRes runs as the callback of this payment, and the bubble closes right after the
		// request.
		MainGame.player.SpendRes(price, new CallableAction(BuyRes), pos_popup);
		if (price.IsCriOnly())
		{
			StatEngine.OnCriSpend(StatEngine.T_BUY_RESOURSES, price.cri);
		}
		OnClosePressed();
	}

	private void BuyRes()
	{
		MainGame.player.AddResOverCap(res_to_buy);
		MainGame.player.SpendRes(res_needed, on_buy_func, need_spend_res);
	}
}
