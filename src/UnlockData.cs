using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Conditions that keep an object, order or storage level locked.
/// </summary>
[Serializable]
public class UnlockData
{
	public List<LockDesc> locks = new List<LockDesc>();

	/// <summary>The condition that failed in the last IsLocked, null when none did.</summary>
	[NonSerialized]
	public LockDesc last_lock_case;

	/// <summary>
	/// Level, population, castle level (one-based, as shown) and items need at least need_amount;
	/// a quest must be done and a building on the map. T_MAX_CO locks once need_amount objects
	/// stand on the map, until the player reaches unlock_lvl (-1: for good). Other types lock
	/// nothing here. cur_amount is filled in for the texts.
	/// </summary>
	public virtual bool IsLocked(Player p)
	{
		last_lock_case = null;
		foreach (LockDesc l in locks)
		{
			int t = l.type, id = l.lock_obj_id;
			if (t == LockDesc.T_LVL) l.cur_amount = p.level;
			else if (t == LockDesc.T_POP) l.cur_amount = p.population;
			else if (t == LockDesc.T_CASTLE_LVL) l.cur_amount = p.cur_castle_lvl + 1;
			else if (t == LockDesc.T_ITEM) l.cur_amount = p.resources.GetItemsCount(id);
			else if (t == LockDesc.T_QUEST) l.cur_amount = p.quests.quest_done.Contains(id) ? 1 : 0;
			else if (t == LockDesc.T_NEED_HOUSE) l.cur_amount = p.HasBuilding(id) ? 1 : 0;
			else if (t == LockDesc.T_MAX_CO) l.cur_amount = p.GetCurrentMap().GetObjectCountOnMap(id);
			else continue;
			bool locked = t == LockDesc.T_MAX_CO
				? l.cur_amount >= l.need_amount && (l.unlock_lvl == -1 || p.level < l.unlock_lvl)
				: l.cur_amount < Mathf.Max(1, l.need_amount);
			if (locked)
			{
				last_lock_case = l;
				return true;
			}
		}
		return false;
	}
}
