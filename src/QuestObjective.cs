/*
 * Holds one quest objective (a type code, target ids and a required count) and decides whether it
 * is met. CheckObjective compares count with GetCurrentProgress. For counted action types that
 * method returns the caller's progress unchanged; for "have" types it reads live values from
 * MainGame.player instead. CheckMe asks the player's quest list to re-check state-based
 * objectives, and ActSpecialRules takes the objective's resources from the player when
 * special_rule asks for it. The class is Serializable, so its public instance fields can be
 * stored, except text, which is NonSerialized.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class QuestObjective{
	public int type;
	/// <summary>
	/// Most types read only target_id[0]; ACT_HAVE_UPGRADE also reads target_id[1].
	/// </summary>
	public List<int> target_id;
	public int count;
	/// <summary>
	/// Not serialized, so it stays unset after loading until something assigns it; here it only
	/// appears in error logs.
	/// </summary>
	[NonSerialized] public string text;
	public string icon_tid;
	public GameRes price;
	public int hint_on_co = -1;
	/// <summary>
	/// Zero means no special rule; ActSpecialRules acts only when this equals SR_SPEND_OBJ_RES.
	/// </summary>
	public int special_rule = 0;
	public GameRes obj_reward;

	/// <summary>
	/// Sentinel progress value: CheckObjective treats it as met whatever count is, and
	/// ActSpecialRules spends nothing for it.
	/// </summary>
	[NonSerialized] static public int IS_DONATED = -99;
	/// <summary>
	/// The ACT_ codes are the values the type field is compared against throughout this class.
	/// </summary>
	[NonSerialized] static public int ACT_COLLECT_ITEM = 1;
	[NonSerialized] static public int ACT_HAVE_ITEM = 2;
	[NonSerialized] static public int ACT_HARVEST = 3;
	[NonSerialized] static public int ACT_COLLECT_BUSINESS = 4;
	[NonSerialized] static public int ACT_COLLECT_HOUSE_RENT = 5;
	[NonSerialized] static public int ACT_PLACE_BUILDING = 6;
	[NonSerialized] static public int ACT_HAVE_POPULATION = 7;
	[NonSerialized] static public int ACT_HAVE_COINS = 8;
	[NonSerialized] static public int ACT_BUY_EXPANSION = 9;
	[NonSerialized] static public int ACT_FINISH_BUILD = 10;
	[NonSerialized] static public int ACT_PLANT = 11;
	[NonSerialized] static public int ACT_HAVE_BUILDING = 12;
	[NonSerialized] static public int ACT_REMOVE_JUNK = 13;
	[NonSerialized] static public int ACT_SUPPLY_BUSINESS = 14;
	[NonSerialized] static public int ACT_COLLECT_COMMUNITY = 15;
	[NonSerialized] static public int ACT_MOVE = 16;
	[NonSerialized] static public int ACT_PLACE_DECOR = 17;
	[NonSerialized] static public int ACT_UNCHARM = 18;
	[NonSerialized] static public int ACT_HAVE_FOOD = 19;
	[NonSerialized] static public int ACT_HAVE_WOOD = 20;
	[NonSerialized] static public int ACT_HAVE_ORE = 21;
	[NonSerialized] static public int ACT_HAVE_AMBER = 22;
	[NonSerialized] static public int ACT_COMPLETE_MINI_EVENT = 23;
	[NonSerialized] static public int ACT_USE_ITEM = 24;
	[NonSerialized] static public int ACT_TEND_CO = 25;
	[NonSerialized] static public int ACT_SPEND_COINS = 26;
	[NonSerialized] static public int ACT_SPEND_CRI = 27;
	[NonSerialized] static public int ACT_SPEND_ORE = 28;
	[NonSerialized] static public int ACT_SPEND_WOOD = 29;
	[NonSerialized] static public int ACT_SPEND_FOOD = 30;
	[NonSerialized] static public int ACT_SPEND_AMBER = 31;
	[NonSerialized] static public int ACT_SPEND_ITEM = 32;
	[NonSerialized] static public int ACT_UPGRADE_OBJ = 33;
	[NonSerialized] static public int ACT_COLLECT_TAX = 34;
	[NonSerialized] static public int ACT_FAST_BUILD = 35;
	[NonSerialized] static public int ACT_FAST_ACTION = 36;
	[NonSerialized] static public int ACT_CRAFT_START = 37;
	[NonSerialized] static public int ACT_CRAFT_DONE = 38;
	[NonSerialized] static public int ACT_HAVE_CASTLE_LVL = 39;
	[NonSerialized] static public int ACT_HAVE_CHEST_LVL = 40;
	[NonSerialized] static public int ACT_FINISH_BUILD_POPH = 41;
	[NonSerialized] static public int ACT_FINISH_QUEST = 42;
	[NonSerialized] static public int ACT_PURCHASE = 43;
	[NonSerialized] static public int ACT_BUILD_N_BUILDING = 44;
	[NonSerialized] static public int ACT_COLLECT_FOOD = 45;
	[NonSerialized] static public int ACT_COLLECT_WOOD = 46;
	[NonSerialized] static public int ACT_COLLECT_ORE = 47;
	[NonSerialized] static public int ACT_COLLECT_AMBER = 48;
	[NonSerialized] static public int ACT_COLLECT_COINS = 49;
	[NonSerialized] static public int ACT_RATE_US = 50;
	[NonSerialized] static public int ACT_HAVE_STORAGE = 51;
	[NonSerialized] static public int ACT_HAVE_UPGRADE = 52;
	[NonSerialized] static public int ACT_INVREF_USE = 53;
	[NonSerialized] static public int ACT_FACEBOOK_LOGIN = 54;
	[NonSerialized] static public int ACT_GET_SPONSORPAY_CRY = 55;
	[NonSerialized] static public int ACT_FACEBOOK_GROUP = 56;
	[NonSerialized] static public int ACT_ROTATE = 57;
	[NonSerialized] static public int ACT_POST_FB = 58;

	[NonSerialized] static public int SR_SPEND_OBJ_RES = 1;

	/// <summary>
	/// The ids are copied one by one into a new list, so later changes to the caller's list do not
	/// reach this objective.
	/// </summary>
	public QuestObjective(int _type, List<int> _target_id, int _count) {
		target_id = new List<int>();
		type = _type;
		foreach( int id in _target_id){
			target_id.Add(id);
		}
		count = _count;
	}
	
	/// <summary>
	/// Example: an ACT_HARVEST objective with count 5 is not met at progress 3 but is met at
	/// progress 5. For "have" types the progress argument is ignored, apart from the IS_DONATED
	/// check.
	/// </summary>
	public virtual bool CheckObjective( int progress ){
		if( progress == IS_DONATED)
			return true;
		else
			return count <= GetCurrentProgress(progress);
	} 

	public virtual int GetCurrentProgress( int progress ){
		// An unmatched type leaves r at -1, which fails any objective whose count is 0 or more.
		int r = -1;
		// These types count events, so the running total the caller passes in is itself the
		// progress.
		if(	type == ACT_COLLECT_ITEM ||
			type == ACT_COLLECT_BUSINESS ||
			type == ACT_COLLECT_HOUSE_RENT ||
			type == ACT_PLACE_BUILDING ||
			type == ACT_FINISH_BUILD ||
			type == ACT_REMOVE_JUNK ||
			type == ACT_SUPPLY_BUSINESS ||
			type == ACT_COLLECT_COMMUNITY ||
			type == ACT_UNCHARM ||
			type == ACT_TEND_CO ||
			type == ACT_USE_ITEM ||
			type == ACT_COMPLETE_MINI_EVENT ||
			type == ACT_SPEND_COINS ||
			type == ACT_SPEND_CRI ||
			type == ACT_SPEND_ORE ||
			type == ACT_SPEND_WOOD ||
			type == ACT_SPEND_FOOD ||
			type == ACT_SPEND_AMBER ||
			type == ACT_SPEND_ITEM ||
			type == ACT_UPGRADE_OBJ ||
			type == ACT_COLLECT_TAX ||
			type == ACT_FAST_BUILD ||
			type == ACT_FAST_ACTION ||
			type == ACT_CRAFT_START ||
			type == ACT_CRAFT_DONE ||
			type == ACT_FINISH_BUILD_POPH ||
			type == ACT_FINISH_QUEST ||
			type == ACT_PURCHASE ||
			type == ACT_PLACE_DECOR ||
			type == ACT_BUY_EXPANSION ||
			type == ACT_MOVE ||
			type == ACT_PLANT ||
			type == ACT_HARVEST ||
			type == ACT_COLLECT_FOOD ||
			type == ACT_COLLECT_WOOD ||
			type == ACT_COLLECT_ORE ||
			type == ACT_COLLECT_AMBER ||
			type == ACT_COLLECT_COINS ||
			type == ACT_RATE_US ||
			type == ACT_FACEBOOK_LOGIN ||
			type == ACT_INVREF_USE ||
			type == ACT_FACEBOOK_GROUP ||
			type == ACT_GET_SPONSORPAY_CRY ||
			type == ACT_ROTATE ||
			type == ACT_POST_FB)
			r = progress;
		else if(type == ACT_HAVE_POPULATION)
			r = MainGame.player.population;
		else if(type == ACT_HAVE_COINS)
			r = MainGame.player.coins;
		else if(type == ACT_HAVE_AMBER)
			r = MainGame.player.amber;
		else if(type == ACT_HAVE_FOOD)
			r = MainGame.player.food;
		else if(type == ACT_HAVE_ORE)
			r = MainGame.player.ore;
		else if(type == ACT_HAVE_WOOD)
			r = MainGame.player.wood;
		else if(type == ACT_HAVE_CASTLE_LVL)
			r = MainGame.player.cur_castle_lvl;
		else if(type == ACT_HAVE_CHEST_LVL)
			r = MainGame.player.cur_chest_lvl;
		else if(type == ACT_HAVE_ITEM)
		{
			// An empty target list is logged and gives 0 progress rather than throwing on
			// target_id[0].
			if(target_id.Count == 0){
				Debug.LogError("QuestObjective.GetCurrentProgress target_id is empty! type = " + type +", text: " + text);
				return 0;
			}
			r = MainGame.player.resources.GetItemsCount(target_id[0]);
		}
		else if(type == ACT_BUILD_N_BUILDING)
			r = MainGame.player.GetBuildingVariantCount();
		else if(type == ACT_HAVE_BUILDING)
		{
			if(target_id.Count == 0){
				Debug.LogError("QuestObjective.GetCurrentProgress target_id is empty! type = " + type +", text: " + text);
				return 0;
			}
			// Progress here is only 1 or 0, depending on whether the player has the building.
			r = MainGame.player.HasBuilding(target_id[0])?1:0;
		}
		else if(type == ACT_HAVE_STORAGE)
		{
			if(target_id.Count == 0){
				Debug.LogError("QuestObjective.GetCurrentProgress target_id is empty! type = " + type +", text: " + text);
				return 0;
			}
			// Also 1 or 0. For example, with cur_storage_lvl 2 and target 3, 2 + 1 >= 3 gives 1.
			r = MainGame.player.cur_storage_lvl + 1 >= target_id[0]?1:0;
		}
		else if(type == ACT_HAVE_UPGRADE){
			// Needs two ids, which go in order to GetObjectCountOnMap. With fewer ids, progress is
			// 0 and an error is logged.
			if(target_id.Count < 2){
				r = 0;
				Debug.LogError("QuestObjective.GetCurrentProgress target_id is wrong! type = " + type +", text: " + text);
			}
			else
				r = MainGame.player.GetCurrentMap().GetObjectCountOnMap(target_id[0],target_id[1]);
		}
		else
			Debug.LogError("GetCurrentProgress, type not found = " + type);
		
		return r;
	}

	/// <summary>
	/// State types are re-checked with -1 as the id. Types tied to a target pass target_id[0], so
	/// they need a non-empty list. ACT_FINISH_QUEST is re-checked only once the target quest id is
	/// in quest_done.
	/// </summary>
	public virtual void CheckMe(){
		if( type == ACT_HAVE_POPULATION ||
			type == ACT_HAVE_COINS ||
			type == ACT_HAVE_AMBER ||
			type == ACT_HAVE_FOOD ||
			type == ACT_HAVE_ORE ||
			type == ACT_HAVE_WOOD ||
			type == ACT_HAVE_CASTLE_LVL ||
			type == ACT_HAVE_CHEST_LVL ||
			type == ACT_HAVE_STORAGE )
			MainGame.player.quests.CheckQuestObjective(type, -1);
		else if(
			type == ACT_HAVE_ITEM ||
			type == ACT_BUILD_N_BUILDING ||
			type == ACT_HAVE_BUILDING ||
			type == ACT_HAVE_UPGRADE )
			MainGame.player.quests.CheckQuestObjective(type, target_id[0]);
		else if( type == ACT_FINISH_QUEST && MainGame.player.quests.quest_done.Contains(target_id[0]))
			MainGame.player.quests.CheckQuestObjective(type, target_id[0]);
	}
	
	/// <summary>
	/// Spends count units of the objective's resource when the rule is SR_SPEND_OBJ_RES. Item types
	/// use GameRes(id, count); the others fill one slot of the six-value GameRes. For example,
	/// ACT_HAVE_WOOD with count 50 builds GameRes(0,50,0,0,0,0). Other types and donated progress
	/// spend nothing.
	/// </summary>
	public virtual void ActSpecialRules(int progress){
		if(special_rule == SR_SPEND_OBJ_RES && progress != IS_DONATED){
			if( type == ACT_COLLECT_ITEM )
				MainGame.player.SpendRes( new GameRes(target_id[0], count ), null);
			else if( type == ACT_HAVE_ITEM )
				MainGame.player.SpendRes( new GameRes(target_id[0], count ), null);
			else if( type == ACT_HAVE_WOOD )
				MainGame.player.SpendRes( new GameRes(0,count,0,0,0,0), null);
			else if( type == ACT_HAVE_ORE )
				MainGame.player.SpendRes( new GameRes(0,0,0,0,count,0), null);
			else if( type == ACT_HAVE_FOOD )
				MainGame.player.SpendRes( new GameRes(0,0,count,0,0,0), null);
			else if( type == ACT_HAVE_AMBER )
				MainGame.player.SpendRes( new GameRes(0,0,0,count,0,0), null);
			else if( type == ACT_HAVE_COINS )
				MainGame.player.SpendRes( new GameRes(count,0,0,0,0,0), null);
		}
	}

	/// <summary>
	/// Only type, count and target_id are compared, and the ids must match in order. Text, icon,
	/// price, rewards and special_rule are ignored.
	/// </summary>
	public virtual bool IsEqual(QuestObjective q_o){
		if(q_o.type != type || q_o.count != count)
			return false;
		if(target_id.Count != q_o.target_id.Count)
			return false;
		for(int i = 0; i < target_id.Count; ++i)
			if(target_id[i] != q_o.target_id[i])
				return false;
		return true;
	}
	
	/// <summary>
	/// A linear search over target_id: true on the first match, false for an empty list.
	/// </summary>
	public virtual bool IsObjectTarget(int id){
		foreach(int obj_id in target_id)
			if(obj_id == id)
				return true;
		return false; 
	}
}
