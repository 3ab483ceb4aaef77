/*
 * Rolls random rewards and describes resource amounts for a game economy. GameResBonus holds
 * weighted GameResVariation entries. GetValue and the one-of item roll pick a single entry with
 * one random number walked along the running sum of chances. The set-of roll tests every entry on
 * its own. GameResDescription keeps a numeric resource type with needed and current amounts, and
 * setting the type fills its name and icon. Popup text, shop price, icon names and conversion to
 * GameRes all branch on that type, reading items and prices from MainGame.game_data.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class GameResBonus {

	[SerializeField]
	public List<GameResVariation> bonuses;
	[SerializeField]
	public bool is_set_of;
	public GameResBonus() {
		this.bonuses = new List<GameResVariation>();
	}
	
	public virtual int GetValue() {
		if (bonuses.Count == 0) {
			return 0;
		} else {
			// Random.Range with int bounds excludes the maximum, so r runs from 0 to 0.999998.
			// With chances 0.3 and 0.5 and r = 0.6, the sums are 0.3 then 0.8, so the second entry
			// wins. If r is above the total of all chances, res stays 0.
			var r = (((float)UnityEngine.Random.Range(0,999999))/1000000f);
			var chance_summ = 0.0f;
			var res = 0;
			foreach (GameResVariation i in bonuses) {
				chance_summ += i.chance;
				if (r<=chance_summ) {
					res = i.GetValue();
					break;
				}
			}

			Debug.Log("Random r = "+r+", res = "+res);
			return res;
		}
	}

	private ItemsCount GetItemIdValueOneOf() {
		if (bonuses.Count == 0) {
			return null;
		} else {
			var r = (((float)UnityEngine.Random.Range(0,999999))/1000000f);
			var chance_summ = 0.0f;
			// Stays null when r exceeds the summed chances, and the caller then receives a null
			// entry.
			ItemsCount res = null;
			foreach (GameResVariation i in bonuses) {
				chance_summ += i.chance;
				if (r<=chance_summ) {
					res = i.GetItemIdValue();
					break;
				}
			}
			
			Debug.Log("Random r = "+r+", res = "+res);
			return res;
		}
	}
	
	private List<ItemsCount> GetItemIdValueSetOf() {
		List<ItemsCount> list = new List<ItemsCount>();
		
		if (bonuses.Count == 0) {
			return list;
		} else {
			var r = 0f;
			Debug.LogWarning("all bonus drop count = "+bonuses.Count);
			ItemsCount res = null;
			foreach (GameResVariation i in bonuses) {
				// A fresh number for each entry makes the drops independent: an entry with chance
				// 0.25 is added on about a quarter of calls, and several or none may be added.
				r = (((float)UnityEngine.Random.Range(0,999999))/1000000f);
				if (r<=i.chance) {
					res = i.GetItemIdValue();
					list.Add(res);
				}
			}
			// Only the last roll and the last added item reach this log.
			Debug.Log("Random r = "+r+", res = "+res);
			return list;
		}	
	}
	
	public virtual List<ItemsCount> GetItemIdValue(bool set_of) {
		var list = new List<ItemsCount>();
		// The set-of roll runs on both branches; when set_of is false its result is only logged
		// and its random numbers are still drawn.
		var setOf = GetItemIdValueSetOf();
		Debug.LogWarning("bonus drop count = "+setOf.Count);

		if (set_of) {
			foreach (ItemsCount i in setOf) {
				list.Add(i);
			}
		} else {
			// The list then holds exactly one element, which may be null.
			list.Add(GetItemIdValueOneOf());
		}

		return list;
	}
}


[System.Serializable]
public class GameResDescription {

	/// <summary>
	/// Type codes shared by the type setter, popup_text, buy_need_price and ToGameRes; 77 marks a
	/// game item looked up by item_id.
	/// </summary>
	[System.NonSerialized]
	public static int T_XP = 1;
	[System.NonSerialized]
	public static int T_CRI = 2;
	[System.NonSerialized]
	public const int T_COINS = 3;
	[System.NonSerialized]
	public const int T_FOOD = 4;
	[System.NonSerialized]
	public const int T_AMBER = 5;
	[System.NonSerialized]
	public const int T_WOOD = 6;
	[System.NonSerialized]
	public const int T_ORE = 7;
	[System.NonSerialized]
	public static int T_POPULATION = 8;
	[System.NonSerialized]
	public static int T_ITEM = 77;

	public string name;
	public float cur_amount;
	public float need_amount;
	public int item_id;
	
	public string icon;
	[SerializeField]
	private int _type;
	
	public GameResDescription(int type) {
		this.name = "res_name";
		this.icon = string.Empty;

		this.type = type;
	}

	public GameResDescription(int item, int item_n) {
		this.name = "res_name";
		this.icon = string.Empty;

		// item_id must be set before type, because the type setter looks up the item by item_id.
		// In the other order it would look up the default id.
		item_id = item;
		need_amount = item_n;

		type = T_ITEM;
	}

	public GameResDescription() {
		this.name = "res_name";
		this.icon = string.Empty;
	}
	
	public virtual string GetShopIconName() {
	// re-applies name and icon for the current type
	type = type + 0;
	string iconName = icon;
	// A coins description gives "s_res_coins" and wood gives "s_res_wood".
	if (iconName == "res_coin2") { iconName = "res_coins";}
		return "s_"+iconName;
	}

	public virtual string GetLargeIconName() {
	// re-applies name and icon for the current type
	type = type + 0;
		return icon;
	}
	
	public virtual int need_more {
		get {
			// The cast truncates toward zero: need 10.7 and current 3 give 7. A surplus is clamped
			// to 0.
			var res = (int)((this.need_amount - this.cur_amount));
			if (res<0) {
				res = 0;
			}
			return res;
		}
	}

	public virtual string popup_text {
		get {
		string res = null;
		int resType = _type;
		// XP, population and unknown types leave res null; only unknown types log a warning.
		if (resType == T_COINS) { res = this.need_amount + " " + GJL.L("RES_COINS");}
		else if (resType == T_AMBER) { res = this.need_amount + " " + GJL.L("RES_AMBER");}
		else if (resType == T_ORE) { res = this.need_amount + " " + GJL.L("RES_ORE");}
		else if (resType == T_WOOD) { res = this.need_amount + " " + GJL.L("RES_WOOD");}
		else if (resType == T_FOOD) { res = this.need_amount + " " + GJL.L("RES_FOOD");}
		else if (resType == T_CRI) { res = this.need_amount + " " + GJL.L("RES_CRI");}
		else if (resType == T_ITEM) {
var i = MainGame.game_data.GetItem(item_id);
res = this.need_amount + " " + (i==null?string.Empty:GJL.L(i.name));
		} else { Debug.LogWarning("Unknown type = "+_type); }
			return res;
		}
	}

	public virtual float buy_need_price {
		get {
			var resType = _type;
			// Price is the missing amount times the unit price, rounded up: 7 missing at 1.5 each
			// gives 10.5, then 11. Crystals cost one each, and unknown types cost 0.
			if (resType == T_COINS) { return Mathf.Ceil(need_more*MainGame.game_data.GetAtomResPrice(T_COINS));}
			if (resType == T_AMBER) { return Mathf.Ceil(need_more*MainGame.game_data.GetAtomResPrice(T_AMBER));}
			if (resType == T_ORE) { return Mathf.Ceil(need_more*MainGame.game_data.GetAtomResPrice(T_ORE));}
			if (resType == T_WOOD) { return Mathf.Ceil(need_more*MainGame.game_data.GetAtomResPrice(T_WOOD));}
			if (resType == T_FOOD) { return Mathf.Ceil(need_more*MainGame.game_data.GetAtomResPrice(T_FOOD));}
			if (resType == T_CRI) { return Mathf.Ceil(need_more*1);}
			if (resType == T_ITEM) {
var i = MainGame.game_data.GetItem(item_id);
// Items are priced by their crystal buy cost; an item missing from the data has no price.
if (i == null) { Debug.LogError("Game item ID = " + item_id + " not found during buy_need_price"); return 0; }
return Mathf.Ceil(need_more*i.buy_res.cri);
			}
			return 0;
		}
	}
	
	public virtual int type {
		get { 
			return this._type; 
		}
		set { 
			// For a code outside the list, or an item id that is not found, name and icon keep
			// their previous values.
			this._type = value;
int resType = _type;
if (resType == T_COINS) { name = "RES_COINS"; icon = "res_coin2";}
else if (resType == T_CRI) { name = "RES_CRI"; icon = "res_cri";}
else if (resType == T_AMBER) { name = "RES_AMBER"; icon = "res_amber";}
else if (resType == T_ORE) { name = "RES_ORE"; icon = "res_ore";}
else if (resType == T_WOOD) { name = "RES_WOOD"; icon = "res_wood";}
else if (resType == T_FOOD) { name = "RES_FOOD"; icon = "res_food";}
else if (resType == T_XP) { name = "RES_XP"; icon = "res_xp";}
else if (resType == T_POPULATION) { name = "RES_POPULATION"; icon = "res_population";}
else if (resType == T_ITEM) {
var item = MainGame.game_data.GetItem(item_id);
if (item == null) {
	Debug.LogError("Item is null, id = "+item_id);
} else {
	name = item.name;
	icon = item.icon;
}}
		}
	}

	public virtual string GetResAmountStr() {
		return this.need_amount + "/" + this.cur_amount;
	}
	
	public virtual GameRes ToGameRes(int n) {
		GameRes result = null;
int resType = type;
// GameRes takes amounts by position: coins, wood, food, amber, ore, crystals, with XP as a seventh
// argument. Items use the (id, count) form, and any other type returns null.
if (resType == T_COINS) { result = new GameRes(n, 0, 0, 0, 0, 0);}
else if (resType == T_CRI) { result = new GameRes(0, 0, 0, 0, 0, n);}
else if (resType == T_ORE) { result = new GameRes(0, 0, 0, 0, n, 0);}
else if (resType == T_WOOD) { result = new GameRes(0, n, 0, 0, 0, 0);}
else if (resType == T_AMBER) { result = new GameRes(0, 0, 0, n, 0, 0);}
else if (resType == T_FOOD) { result = new GameRes(0, 0, n, 0, 0, 0);}
else if (resType == T_XP) { result = new GameRes(0, 0, 0, 0, 0, 0, n);}
else if (resType == T_ITEM) { result = new GameRes(item_id, n);}
		return result;
	}

	public override string ToString() {
		// Population and unset types have no GameRes, so they show their name and amount.
		GameRes r = ToGameRes();
		return r == null ? name + " = " + need_amount : r.ToString();
	}

	public virtual void DrawOnInterface(GJGUIScene item, string icon, string value) {
		// icon and value name scene elements, not this object's fields, and the icon parameter
		// hides the field of the same name.
		item.GetElementByName(value).visible = true;
		item.GetElementByName(value).SetText(this.need_amount + string.Empty);
		item.GetElementByName(icon).visible = true;
		item.GetElementByName(icon).SetSprite(GetShopIconName());
	}

	public virtual GameRes ToGameRes() {
		// Truncates the needed amount, so 2.9 becomes 2.
		return ToGameRes((int)this.need_amount);
	}
}
