/*
 * Describes one reason why something is locked and turns it into localized display strings. The
 * public fields carry a type code, an object id and amounts, and serialization stores them, while
 * the static T_ codes do not travel with each instance. Each of the three text properties checks
 * type against the T_ codes in turn and builds its string with GJL.L. Quest, house and item locks
 * also read lock_obj_id, and house and item locks look that id up through MainGame.game_data.
 */
using System;
using UnityEngine;

[Serializable]
public class LockDesc
{
	/// <summary>
	/// Holds one of the T_ codes. Any other value gets the generic upgrade texts from lock_text and
	/// lock_full_text, and null from lock_obj_text.
	/// </summary>
	public int type;

	/// <summary>
	/// Only quest, house and item locks read this, either as a quest number or as an id to look up
	/// in game_data.
	/// </summary>
	public int lock_obj_id;

	public int cur_amount;

	public int need_amount;

	/// <summary>
	/// These codes are static fields rather than const, so they cannot be switch case labels, and
	/// the properties test them in if chains instead.
	/// </summary>
	[NonSerialized]
	public static int T_LVL = 1;

	[NonSerialized]
	public static int T_POP = 2;

	[NonSerialized]
	public static int T_QUEST = 3;

	[NonSerialized]
	public static int T_CASTLE_LVL = 4;

	[NonSerialized]
	public static int T_NEED_HOUSE = 5;

	[NonSerialized]
	public static int T_MAX_CO = 6;

	[NonSerialized]
	public static int T_ITEM = 7;

	/// <summary>
	/// Only T_MAX_CO locks read this, and the value -1 selects the capped text, which shows no
	/// level.
	/// </summary>
	public int unlock_lvl;

	/// <summary>
	/// Only type is set here, so the other fields stay 0 until the caller assigns them.
	/// </summary>
	public LockDesc(int type)
	{
		this.type = type;
	}

	public virtual string lock_text
	{
		get
		{
			string text = null;
			int lock_type = this.type;
			if (lock_type != T_LVL)
			{
				if (lock_type != T_POP)
				{
					if (lock_type != T_QUEST)
					{
						if (lock_type != T_CASTLE_LVL)
						{
							if (lock_type != T_NEED_HOUSE)
							{
								if (lock_type != T_MAX_CO)
								{
									if (lock_type != T_ITEM)
									{
										text = GJL.L("Need_upgrade");
									}
									else
									{
										text = GJL.L("Need_item");
									}
								}
								else
								{
									text = GJL.L("Max_count");
								}
							}
							else
							{
								text = GJL.L("Need_house");
							}
						}
						else
						{
							text = GJL.L("Need_castle_lvl");
						}
					}
					else
					{
						text = GJL.L("Need_quest");
					}
				}
				else
				{
					text = GJL.L("Need_pop");
				}
			}
			else
			{
				text = GJL.L("Need_lvl");
			}
			return text;
		}
	}

	public virtual string lock_full_text
	{
		get
		{
			string text = null;
			if (this.type == T_LVL)
			{
				text = GJL.L("Need_lvl_full", this.need_amount);
			}
			else
			{
				if (this.type == T_POP)
				{
					text = GJL.L("Need_pop_full", this.need_amount);
				}
				else
				{
					if (this.type == T_QUEST)
					{
						// For example, lock_obj_id 12 gives the key "Q_12_NAME". Its localized
						// name goes into QUEST_DLG_REWARDS, and that result goes into
						// Need_quest_full.
						text = GJL.L("Need_quest_full", GJL.L("QUEST_DLG_REWARDS", GJL.L("Q_" + this.lock_obj_id + "_NAME")));
					}
					else
					{
						if (this.type == T_CASTLE_LVL)
						{
							text = GJL.L("Need_castle_lvl_full", this.need_amount);
						}
						else
						{
							if (this.type == T_NEED_HOUSE)
							{
								// all_name is itself a localization key, so it is passed through
								// GJL.L before it goes into the sentence.
								text = GJL.L("Need_house_full", GJL.L(MainGame.game_data.GetCOD(this.lock_obj_id).GetShopData().all_name));
							}
							else
							{
								if (this.type == T_MAX_CO)
								{
									if (this.unlock_lvl == -1)
									{
										text = GJL.L("Max_count_cap_full");
									}
									else
									{
										text = GJL.L("Max_count_full", this.unlock_lvl);
									}
								}
								else
								{
									if (this.type == T_ITEM)
									{
										text = GJL.L("Need_item_full", GJL.L(MainGame.game_data.GetItem(this.lock_obj_id).name));
									}
									else
									{
										text = GJL.L("Need_upgrade_full");
									}
								}
							}
						}
					}
				}
			}
			return text;
		}
	}

	public virtual string lock_obj_text
	{
		get
		{
			string text = null;
			if (this.type == T_LVL)
			{
				text = string.Empty + this.need_amount;
			}
			else
			{
				if (this.type == T_POP)
				{
					text = string.Empty + this.need_amount;
				}
				else
				{
					if (this.type == T_QUEST)
					{
						// Quest locks show a single space here, not the quest name.
						text = " ";
					}
					else
					{
						if (this.type == T_CASTLE_LVL)
						{
							text = string.Empty + this.need_amount;
						}
						else
						{
							if (this.type == T_NEED_HOUSE)
							{
								text = string.Empty + GJL.L(MainGame.game_data.GetCOD(this.lock_obj_id).GetShopData().all_name);
							}
							else
							{
								if (this.type == T_MAX_CO)
								{
									// For example, cur_amount 3 and need_amount 5 give "3/5".
									text = this.cur_amount + "/" + this.need_amount;
								}
								else
								{
									// There is no final else, so an unknown type returns null
									// here.
									if (this.type == T_ITEM)
									{
										text = GJL.L(MainGame.game_data.GetItem(this.lock_obj_id).name);
									}
								}
							}
						}
					}
				}
			}
			return text;
		}
	}
}
