/*
 * Holds one city object definition, with each field prefix (all_, product_, decor_, pophouse_,
 * res_, road_, dummy_) grouping the settings for one kind of object. The displayed name depends on
 * all_type: resource packs and roads keep their own name fields, and other types read the name of
 * the build phase chosen by all_build_step. Shop icon and order lookups work only on the fields
 * held here.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class CityObjectData
{
	public int all_build_step;

	public int all_id;

	public int all_type;

	public byte all_need_map_type;

	public UnlockData all_unlock_data;

	public int all_bonus_type;

	public int all_category;

	public int all_custom_sound;

	public bool all_in_shop;

	public string all_income_str;

	public string all_income_icon;

	public string all_hint_icon;

	public string all_income_name;

	public string all_custom_hint;

	public string all_orb_icon;

	public int all_custom_shop_group;

	public bool all_movable;

	public bool all_is_special;

	public bool all_can_put_in_inv;

	public int all_bar_id;

	public int all_bar_color;

	public string all_shop_icon;

	public List<CityObjectOrder> product_order_list;

	public int product_min_income;

	public int product_max_income;

	public int decor_rad;

	public int decor_profit;

	public int pophouse_period;

	public int pophouse_variation;

	public List<CityObjectMiniEvent> pophouse_events;

	public int pophouse_char_id;

	public int res_type;

	public GameRes res_price;

	public GameRes res_income;

	public string res_name;

	public GameRes road_price;

	public string road_name;

	public bool dummy_can_delete;

	public List<CityObjectPhase> build_phase;

	/// <summary>
	/// Same result as GetShopData. The list indexer throws when all_build_step is outside
	/// build_phase, which includes any object that has no phases.
	/// </summary>
	public virtual CityObjectPhase shop_data
	{
		get
		{
			return this.build_phase[this.all_build_step];
		}
	}

	public virtual string all_name
	{
		get
		{
			return this.GetAllName();
		}
	}

	/// <summary>
	/// The defaults leave every list non-null and every text field empty, and a custom shop group
	/// of -1.
	/// </summary>
	public CityObjectData()
	{
		this.all_in_shop = true;
		this.all_income_str = string.Empty;
		this.all_income_icon = string.Empty;
		this.all_hint_icon = string.Empty;
		this.all_income_name = string.Empty;
		this.all_custom_hint = string.Empty;
		this.all_orb_icon = string.Empty;
		this.all_custom_shop_group = -1;
		this.all_movable = true;
		this.all_shop_icon = string.Empty;
		this.product_order_list = new List<CityObjectOrder>();
		this.pophouse_events = new List<CityObjectMiniEvent>();
		this.build_phase = new List<CityObjectPhase>();
	}

	public virtual CityObjectPhase GetShopData()
	{
		return this.build_phase[this.all_build_step];
	}

	/// <summary>
	/// Only respack and road objects avoid build_phase, so every other type needs a phase at
	/// all_build_step.
	/// </summary>
	public virtual string GetAllName()
	{
		int objectType = this.all_type;
		if (objectType == CityObject.T_RESPACK)
		{
			return this.res_name;
		}
		if (objectType != CityObject.T_ROAD)
		{
			return this.GetShopData().all_name;
		}
		return this.road_name;
	}

	public override string ToString()
	{
		return "[CityObjectData id=" + this.all_id + ", name: " + this.GetAllName() + ", type: " + this.all_type + "]";
	}

	public virtual bool is_locked
	{
		get
		{
			return false;
		}
	}

	/// <summary>
	/// Linear search that returns the first order with a matching id, or null when none matches.
	/// </summary>
	public virtual CityObjectOrder GetProductOrderDataByID(int order_id)
	{
		foreach (CityObjectOrder product_order_data in this.product_order_list)
		{
			if (product_order_data.id == order_id)
			{
				return product_order_data;
			}
		}
		return null;
	}

	/// <summary>
	/// An empty all_shop_icon falls back to a name built from the id, so id 42 gives "coi_42".
	/// </summary>
	public virtual string GetShopIcon()
	{
		if (this.all_shop_icon != string.Empty)
		{
			return this.all_shop_icon;
		}
		return "coi_" + this.all_id;
	}
}
