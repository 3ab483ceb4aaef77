using System;
using UnityEngine;

/// <summary>
/// An item of the balance data (inventory, collections, craft ingredients). Ids from
/// ID_CITY_OBJECT up are no data row: they stand for a building kept in the inventory, the
/// building's id being id - ID_CITY_OBJECT.
/// </summary>
[Serializable]
public class GameItem
{
	/// <summary>
	/// Type 0 is an ordinary item kept in the inventory; an auto-use item is never kept: picking
	/// it up gives its use_res at once.
	/// </summary>
	public const int TYPE_AUTO_USE_AND_RES = 1;

	[NonSerialized]
	public static int ID_CITY_OBJECT = 100000;

	public int id;
	public string name;
	public string icon;
	public int type;
	public int group;
	public int sell_coins;
	public bool usable;
	public bool is_collectable;
	public GameRes buy_res = new GameRes();
	/// <summary>What using the item gives, dropped on the map.</summary>
	public GameRes use_res;
	/// <summary>Id of the building that makes the item, named by its hint; 0 for none.</summary>
	public int hint_co;

	public GameItem()
	{
	}

	/// <summary>
	/// A building kept in the inventory: it shows with the building's name and shop icon on the
	/// first inventory tab, and using it builds it.
	/// </summary>
	public GameItem(int id)
	{
		this.id = id;
		CityObjectData d = MainGame.game_data.GetCOD(id - ID_CITY_OBJECT);
		if (d == null)
		{
			Debug.LogError("GameItem: no city object for item id " + id);
			return;
		}
		name = d.all_name;
		icon = d.GetShopIcon();
		group = 1;
		usable = true;
	}

	/// <summary>
	/// A building is placed for building from the inventory (the copy is spent when it is
	/// finished); any other item is spent and its use_res dropped in the middle of the screen.
	/// </summary>
	public virtual void UseItem()
	{
		if (id >= ID_CITY_OBJECT)
		{
			InventoryDialog.CloseInventory();
			// Placed with the HUD hidden, as from the shop; the placement shows it again.
			GameGUI.HideHUD();
			MainGame.SetGlobalState(MainGame.GSTATE_INV_BUILDING);
			MainGame.me.BuildCO(id - ID_CITY_OBJECT);
			return;
		}
		MainGame.player.SpendRes(new GameRes(id, 1), delegate { AutoUseItem(0f, 0f); });
	}

	/// <summary>
	/// Drops use_res at the screen point x, y (centre-relative, the camera offset removed).
	/// </summary>
	public virtual void AutoUseItem(float x, float y)
	{
		if (use_res != null)
		{
			use_res.ProcessDrop(x, y);
		}
	}

	/// <summary>
	/// Tells which building makes the item; false, with nothing shown, when no building does.
	/// </summary>
	public virtual bool ShowHintCO()
	{
		CityObjectData d = hint_co == 0 ? null : MainGame.game_data.GetCOD(hint_co);
		if (d == null)
		{
			return false;
		}
		new SimpleWindow(GJL.L(name), GJL.L("ITEM_HINT_CO", GJL.L(d.all_name)), GJL.L("OK"), null, false, true).SetItem(string.Empty, this);
		return true;
	}
}
