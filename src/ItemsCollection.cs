/*
 * Describes a set of item ids that can be traded for a reward. Exchange asks the player to spend
 * one of each listed item and, through the TradeCollection callback, grants the reward even above
 * resource caps.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class ItemsCollection {
	public List<int> items;
	public GameRes reward;
	public string icon;
	public string rew_name;
	public string name;
	public int id;
	[System.NonSerialized]
	public bool all_ingr_available;

	public ItemsCollection() {
		items = new List<int>();
		reward = new GameRes();

		all_ingr_available = true;
	}
	
	public virtual void Exchange () {
		GameRes rew_conditions = new GameRes();
		foreach (int it in items) {
			rew_conditions.AddItem(new ItemsCount(it, 1));
		}

		MainGame.player.SpendRes(rew_conditions, TradeCollection);
	}

	private void TradeCollection () {
		MainGame.player.AddResOverCap(reward);
	}
}
