using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The store side of the game: the server of the price list, the store's prices of the products
/// and purchases through the store's billing service. A purchase is answered later: MainGame
/// polls CheckResult while one is open (need_update).
/// </summary>
[Serializable]
public class PlatformSpecific : PlatformSpecific_Common
{
	[NonSerialized]
	public static PlatformSpecific me;

	/// <summary>
	/// Server of products.txt and versions.txt: the one that MainGame.Start picked from the
	/// config for the ref server.
	/// </summary>
	public string SERVER_URL;
	public bool inited;
	public bool need_update;
	public bool pdata_in_progress;

	/// <summary>
	/// Purchases saved in an earlier run and not given yet are replayed once the game runs.
	/// </summary>
	public static void CreateInstanse()
	{
		me = new PlatformSpecific();
		me.SERVER_URL = RefFactory.SERVER_URL + "/";
		me.inited = true;
		MainGame.need_process_purchases_queue_after_init = MainGame.cache_purchases.has_purchases;
	}

	/// <summary>
	/// The store's price text of every product of the list.
	/// </summary>
	public virtual void GetProductData(DonatePrices prices)
	{
		foreach (List<AtomDonatePrice> list in new List<AtomDonatePrice>[] { prices.cri_price, prices.coin_price, prices.offers_price })
		{
			foreach (AtomDonatePrice p in list)
			{
				p.price_str = Billing.GetPrice(p.prod_id);
			}
		}
		prices.has_data = true;
	}

	/// <summary>
	/// Asks the store to sell the product; a second purchase waits until the first is answered.
	/// </summary>
	public virtual void BuyProduct(string prod_id)
	{
		if (need_update)
		{
			return;
		}
		Debug.Log("BuyProduct " + prod_id);
		Billing.Purchase(prod_id);
		need_update = true;
	}

	/// <summary>
	/// A paid purchase is saved to the purchase queue, which gives it to the player; a refused
	/// or cancelled one changes nothing.
	/// </summary>
	public virtual void CheckResult()
	{
		bool paid;
		string prod_id = Billing.TakeResult(out paid);
		if (prod_id == null)
		{
			return;
		}
		need_update = false;
		if (paid)
		{
			MainGame.cache_purchases.AddPurchase(prod_id);
		}
		else
		{
			Debug.Log("Purchase not completed: " + prod_id);
		}
	}

	/// <summary>
	/// Called once the purchase is given, so that the store lets the product be bought again.
	/// </summary>
	public virtual void ConsumeProduct(AtomDonatePrice p)
	{
		Billing.Consume(p.prod_id);
	}
}
