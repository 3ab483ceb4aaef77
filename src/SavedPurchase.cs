using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Paid purchases not yet given to the player, kept in PlayerPrefs so that a purchase survives a
/// restart. MainGame replays the queue once billing is ready; the queue waits while the price
/// list that names the products has not come yet.
/// </summary>
[Serializable]
public class SavedPurchase
{
	[NonSerialized]
	public static string SAVE_KEY = "saved_purchases";

	[NonSerialized]
	private List<string> queue;

	/// <summary>Read at first use, so the PlayerPrefs file is the one set for this run.</summary>
	private List<string> GetQueue()
	{
		if (queue == null)
		{
			queue = new List<string>(PlayerPrefs.GetString(SAVE_KEY).Split(new char[] { '|' }, StringSplitOptions.RemoveEmptyEntries));
		}
		return queue;
	}

	public virtual bool has_purchases
	{
		get { return GetQueue().Count > 0; }
	}

	public virtual void AddPurchase(string prod_id)
	{
		GetQueue().Add(prod_id);
		Save();
		MainGame.need_process_purchases_queue_after_init = true;
	}

	/// <summary>
	/// Each purchase leaves the queue as it is handed to the price list, which gives it to the
	/// player (or says the product is unknown).
	/// </summary>
	public virtual void ProcessQueue()
	{
		if (!MainGame.prices.has_prod_id)
		{
			MainGame.need_process_purchases_queue_after_init = has_purchases;
			return;
		}
		while (GetQueue().Count > 0)
		{
			string prod_id = queue[0];
			queue.RemoveAt(0);
			Save();
			MainGame.prices.ProcessProduct(prod_id);
		}
	}

	private void Save()
	{
		PlayerPrefs.SetString(SAVE_KEY, string.Join("|", queue));
	}
}
