using System;
using System.Collections.Generic;
using Boo.Lang;
using UnityEngine;

/// <summary>
/// The save-game root: resources and inventory, levels, castle/chest/storage, the map, quests,
/// achievements, triggers, counters and referral data. The whole state is saved as one GJCode
/// string in PlayerPrefs under SAVE_KEY: the parts' own codes joined by '\n', which none of
/// them contains.
/// </summary>
[Serializable]
public class Player : PlayerCounters
{
	[NonSerialized] public static string SAVE_KEY = "player_save";
	[NonSerialized] public static float AUTOSAVE_PERIOD = 5f;

	/// <summary>Amounts are the wallet, items the inventory.</summary>
	public GameRes resources = new GameRes();
	public PlayerQuests quests = new PlayerQuests();
	public PlayerAch achievments = new PlayerAch();
	public AchievementsProgress achievment_progress = new AchievementsProgress();
	public GameTriggerSystem triggers = new GameTriggerSystem();
	private PlayerMap map = new PlayerMap();

	public int cur_level, prew_xp, cur_castle_lvl, cur_chest_lvl, cur_storage_lvl, population;
	/// <summary>Coins in the castle chest; it fills from tax_start over castle_chest.tax_time.</summary>
	public int tax_value, tax_start;
	/// <summary>Timestamp of the last save, for PlayerMap.GenerateJunk after a load.</summary>
	public int last_save_time;
	public string unique_id, ref_code = string.Empty, ref_password = string.Empty;
	public bool ref_reg, tutorial_active, is_new;

	private bool dirty;
	private float saved_at;

	public virtual int coins { get { return resources.coins; } }
	public virtual int cri { get { return resources.cri; } }
	public virtual int wood { get { return resources.wood; } }
	public virtual int food { get { return resources.food; } }
	public virtual int amber { get { return resources.amber; } }
	public virtual int ore { get { return resources.ore; } }
	public virtual int xp { get { return resources.xp; } }
	public virtual int level { get { return cur_level; } }

	public virtual TaxInfo castle_chest { get { return ChestRow(cur_chest_lvl); } }
	public virtual TaxInfo castle_next_chest { get { return ChestRow(cur_chest_lvl + 1); } }
	public virtual TaxInfo castle_prev_chest { get { return ChestRow(cur_chest_lvl - 1); } }

	private TaxInfo ChestRow(int n)
	{
		List<TaxInfo> l = MainGame.game_data.chest_levels;
		return l[Mathf.Clamp(n, 0, l.Count - 1)];
	}

	public virtual void CreatePlayer()
	{
		GameData d = MainGame.game_data;
		resources = new GameRes();
		resources.Add(d.start_res);
		prew_xp = xp;
		cur_level = d.GetLevelFromXP(xp);
		tax_start = last_save_time = GJCommon.current_timestamp;
		unique_id = Guid.NewGuid().ToString("N");
		is_new = true;
		tutorial_active = !d.editor_ignore_tutorial;
	}

	#region Save
	public override string ToGJCode()
	{
		return string.Join("\n", new string[] {
			resources.ToGJCode(), map.ToGJCode(), quests.ToGJCode(), achievments.ToGJCode(),
			achievment_progress.ToGJCode(), triggers.ToGJCode(), base.ToGJCode(), GameScriptEngine.ToGJCode(),
			cur_castle_lvl + "", cur_chest_lvl + "", cur_storage_lvl + "", population + "", tax_start + "",
			last_save_time + "", unique_id, ref_code, ref_password, ref_reg ? "1" : "0", tutorial_active ? "1" : "0" });
	}

	/// <summary>
	/// The map comes back unplaced (PlaceSavedObjects is the loader's), and running game scripts
	/// are handed to MainGame, which restores them after init.
	/// </summary>
	public override void FromGJCode(string s)
	{
		string[] p = s.Split('\n');
		resources.FromGJCode(p[0]);
		map = PlayerMap.FromGJCode(p[1]);
		quests.FromGJCode(p[2]);
		achievments.FromGJCode(p[3]);
		achievment_progress.FromGJCode(p[4]);
		triggers.FromGJCode(p[5]);
		base.FromGJCode(p[6]);
		MainGame.restore_gamescripts = p[7];
		MainGame.need_restore_gamescripts = p[7].Length > 0;
		cur_castle_lvl = int.Parse(p[8]);
		cur_chest_lvl = int.Parse(p[9]);
		cur_storage_lvl = int.Parse(p[10]);
		population = int.Parse(p[11]);
		tax_start = int.Parse(p[12]);
		last_save_time = int.Parse(p[13]);
		unique_id = p[14];
		ref_code = p[15];
		ref_password = p[16];
		ref_reg = p[17] == "1";
		tutorial_active = p[18] == "1";
		prew_xp = xp;
		cur_level = MainGame.game_data.GetLevelFromXP(xp);
	}

	/// <summary>
	/// Restores the saved state into this player (set MainGame.player first); false when there is
	/// no save or the balance data asks for a clean player.
	/// </summary>
	public virtual bool Load()
	{
		if (MainGame.game_data.clear_player_on_run || !PlayerPrefs.HasKey(SAVE_KEY)) return false;
		FromGJCode(PlayerPrefs.GetString(SAVE_KEY));
		return true;
	}

	public virtual void SerializeAndSave()
	{
		last_save_time = GJCommon.current_timestamp;
		PlayerPrefs.SetString(SAVE_KEY, ToGJCode());
		dirty = false;
		saved_at = GJCommon.ticks_in_seconds;
	}

	public virtual void SetDirty()
	{
		dirty = true;
	}

	/// <summary>
	/// Every frame: fills the castle chest and saves a dirty state at most every AUTOSAVE_PERIOD s.
	/// </summary>
	public virtual void Update()
	{
		TaxInfo t = castle_chest;
		int full = t.income.coins;
		tax_value = t.tax_time <= 0 ? full : (int)Math.Min(full, (long)full * (GJCommon.current_timestamp - tax_start) / t.tax_time);
		if (dirty && GJCommon.ticks_in_seconds - saved_at >= AUTOSAVE_PERIOD) SerializeAndSave();
	}
	#endregion

	#region Resources
	public virtual void SpendRes(GameRes price, OnSpendSuccess on_success, Vector2 popup_pos = default(Vector2))
	{
		DoSpendRes(price, on_success == null ? null : new CallableAction(on_success.Invoke), popup_pos, true);
	}

	public virtual void SpendRes(GameRes price, ICallable on_success, Vector2 popup_pos)
	{
		DoSpendRes(price, on_success, popup_pos, true);
	}

	public virtual void SpendRes(GameRes price, ICallable on_success, bool need_spend_res)
	{
		DoSpendRes(price, on_success, default(Vector2), need_spend_res);
	}

	/// <summary>
	/// Buys a missing part for cri crystals, recorded as a resource purchase; on_bought adds it.
	/// </summary>
	public virtual void BuyWithCrystals(int cri, OnSpendSuccess on_bought, Vector2 popup_pos = default(Vector2))
	{
		SpendRes(new GameRes(0, 0, 0, 0, 0, cri), delegate
		{
			StatEngine.OnCriSpend(StatEngine.T_BUY_RESOURSES, cri);
			on_bought();
		}, popup_pos);
	}

	/// <summary>
	/// Enough: the price is taken (unless need_spend_res is false), shown as popups and
	/// on_success runs. Short of crystals only: the bank opens. Short of an item that has no
	/// crystal price: its hint shows. Otherwise the bubble offers the missing part for crystals
	/// and, once bought, spends the price again.
	/// </summary>
	private void DoSpendRes(GameRes price, ICallable on_success, Vector2 pos, bool need_spend_res)
	{
		if (price == null) price = new GameRes();
		if (!resources.IsEnough(price))
		{
			GameRes need = price.GetNeededRes();
			if (need.IsCriOnly()) GameGUI.ShowNotEnoughResDialog();
			else if (need.ResHasZeroCostItem())
			{
				foreach (ItemsCount i in need.items)
					if (i.item.buy_res == null || i.item.buy_res.cri == 0) { i.item.ShowHintCO(); break; }
			}
			else
			{
				BuyResBubble b = new BuyResBubble();
				b.res_to_buy = need;
				b.res_needed = price;
				b.price = price.GetTotalBuyingPrice();
				b.on_buy_func = on_success;
				b.need_spend_res = need_spend_res;
				b.pos_popup = pos;
			}
			return;
		}
		if (need_spend_res)
		{
			resources.Substract(price);
			total_food_spent += price.food;
			price.CheckQuestSpendTarget(this);
			int n = 0;
			foreach (GameResDescription d in price.GetResourcesDescription())
				PopupText.DrawPopUp("-" + d.popup_text, pos.x, pos.y + 30 * n++, false);
			SetDirty();
			GameGUI.UpdateHeaderStats();
		}
		if (on_success != null) on_success.Call(new object[0]);
	}

	public virtual void AddRes(GameRes res)
	{
		AddRes(res, true);
	}

	/// <summary>
	/// A copy is added, cut to the storage capacity when check_storage is set. Quests, triggers
	/// and the level-up check see what was really added.
	/// </summary>
	public virtual void AddRes(GameRes res, bool check_storage)
	{
		if (res == null) return;
		GameRes r = new GameRes();
		r.Add(res);
		if (check_storage) r.SubstractToStorageCap(this);
		prew_xp = xp;
		resources.Add(r);
		r.CheckQuestAddTarget(this);
		SetDirty();
		GameGUI.UpdateHeaderStats();
	}

	public virtual void AddResOverCap(GameRes res)
	{
		AddRes(res, false);
	}

	/// <summary>
	/// on_ok runs when res fits in storage (drops on the way counted); otherwise the player is
	/// told (when show_msg) and on_fail runs.
	/// </summary>
	public virtual void TryStorage(GameRes res, ICallable on_ok, ICallable on_fail, bool show_msg)
	{
		if (res.CanFitInStorage(this))
		{
			if (on_ok != null) on_ok.Call(new object[0]);
			return;
		}
		if (show_msg) new SimpleWindow(GJL.L("HDR_STORAGE_FULL"), GJL.L("TXT_STORAGE_FULL"), string.Empty, null);
		if (on_fail != null) on_fail.Call(new object[0]);
	}

	public virtual GameRes GetCurStorageCapacity()
	{
		return MainGame.game_data.storage_levels[cur_storage_lvl].capacity;
	}

	/// <summary>Null at the last storage level.</summary>
	public virtual StorageLevel GetNextStorageLvl()
	{
		List<StorageLevel> l = MainGame.game_data.storage_levels;
		return cur_storage_lvl + 1 < l.Count ? l[cur_storage_lvl + 1] : null;
	}
	#endregion

	#region Levels
	/// <summary>0 when there is no next level.</summary>
	public virtual int GetNextLevelXP()
	{
		List<PlayerLevel> l = MainGame.game_data.levels;
		return level >= 1 && level <= l.Count ? l[level - 1].xp : 0;
	}

	public virtual int GetPrevLevelXP()
	{
		List<PlayerLevel> l = MainGame.game_data.levels;
		return level >= 2 && level - 2 < l.Count ? l[level - 2].xp : 0;
	}
	#endregion

	#region Castle chest, taxes, population
	public virtual int GetSecondsToNextTax()
	{
		return Mathf.Max(0, tax_start + castle_chest.tax_time - GJCommon.current_timestamp);
	}

	/// <summary>Timer text for the castle book: time until the chest is full.</summary>
	public virtual string AutoUpdateTaxCollectTime()
	{
		int s = GetSecondsToNextTax();
		return s > 0 ? GameGUI.FormatTime(s) : string.Empty;
	}

	public virtual void CollectTax()
	{
		Update();
		if (tax_value <= 0) return;
		AddRes(new GameRes(tax_value, 0, 0, 0, 0, 0));
		tax_start = GJCommon.current_timestamp;
		tax_value = 0;
	}

	/// <summary>Raises the chest level as far as the population reaches.</summary>
	public virtual void TryNewChestLvl()
	{
		while (cur_chest_lvl + 1 < MainGame.game_data.chest_levels.Count && population >= castle_next_chest.need_pop)
		{
			cur_chest_lvl++;
			quests.CheckQuestObjective(QuestObjective.ACT_HAVE_CHEST_LVL, -1);
			SetDirty();
		}
	}

	/// <summary>Shows the chest dialog when the population just crossed the next level.</summary>
	public virtual void IsChestLevelUp(int old_population)
	{
		int need = castle_next_chest.need_pop;
		if (cur_chest_lvl + 1 < MainGame.game_data.chest_levels.Count && old_population < need && population >= need)
		{
			TryNewChestLvl();
			ChestUpDialog.ShowDialog();
		}
	}

	public virtual void OnPopulationChange()
	{
		quests.CheckQuestObjective(QuestObjective.ACT_HAVE_POPULATION, -1);
		SetDirty();
	}

	public virtual void RecalcPopulation()
	{
		population = map.GetPopulation();
		OnPopulationChange();
	}
	#endregion

	#region Map
	public virtual PlayerMap GetCurrentMap()
	{
		return map;
	}

	public virtual void PlaceObjectForBuild(int co_id, Vector2 pos)
	{
		MainGame.old_building_position = new Vector3(-777.77f, 0, 0);
		map.PlaceBuilding(MainGame.game_data.GetCOD(co_id), new Vector3(pos.x, pos.y, 0), false);
	}

	/// <summary>
	/// A moved object stays where it is; a new one is placed for real in place of its preview,
	/// built already when it comes from the inventory (whose copy is used up here, as MainGame
	/// only charges farms, decorations and dummies).
	/// </summary>
	public virtual void FinishObjectForBuild()
	{
		CityObject bo = MainGame.building_object;
		MainGame.SetBuildingObject(null);
		if (MainGame.IfGlobalStateIs(MainGame.GSTATE_MAP_EDITING)) bo.SetObjectTypeCollectionDirty();
		else
		{
			bool inv = MainGame.IfGlobalStateIs(MainGame.GSTATE_INV_BUILDING);
			int t = bo.co_type;
			if (inv && t != CityObject.T_FARM && t != CityObject.T_DECOR && t != CityObject.T_DUMMY)
				resources.Substract(new GameRes(GameItem.ID_CITY_OBJECT + bo.data.all_id, 1));
			map.PlaceBuilding(bo.data, new Vector3(bo.x, bo.y, bo.rotation), true, inv ? bo.data.all_build_step : -1);
			bo.KillMe();
			MainGame.SetGlobalState(MainGame.GSTATE_MAIN);
		}
		EndBuild();
	}

	/// <summary>A moved object goes back to its old place; a new one is dropped.</summary>
	public virtual void CancelObjectForBuild()
	{
		CityObject bo = MainGame.building_object;
		if (bo == null) return;
		MainGame.SetBuildingObject(null);
		if (MainGame.IfGlobalStateIs(MainGame.GSTATE_MAP_EDITING))
		{
			bo.rotation = (int)MainGame.old_building_position_rot;
			bo.MoveTo(MainGame.old_building_position.x, MainGame.old_building_position.y);
			bo.SetZ(MainGame.old_building_position.z);
			bo.SetRedColor(false);
		}
		else
		{
			bo.KillMe();
			MainGame.SetGlobalState(MainGame.GSTATE_MAIN);
		}
		EndBuild();
	}

	private void EndBuild()
	{
		map.HideAllBonus();
		map.InitDecorationBonusForAllObj();
		map.FillGridMap();
		BuildGrid.Hide();
		BonusGrid.Hide();
		SetDirty();
	}

	public virtual CityObject PlaceMovingObject(int obj_id, Vector2 pos)
	{
		return map.PlaceMovingObject(obj_id, pos, CityObject.T_MOVING_OBJECT);
	}

	public virtual bool HasBuilding(int id)
	{
		return map.GetObjectCountOnMap(id) > 0;
	}

	public virtual int GetNumberOfBuildings()
	{
		return map.map_house.Count + map.map_pophouse.Count + map.map_product.Count + map.map_farm.Count;
	}

	public virtual bool TryAddBuildingVariant(int id)
	{
		return map.TryAddBuildingVariant(id);
	}

	public virtual int GetBuildingVariantCount()
	{
		return map.GetBuildingVariantCount();
	}
	#endregion
}
