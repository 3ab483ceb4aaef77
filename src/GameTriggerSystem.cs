/*
 * Keeps the shared list of game triggers that quests start from. Quests register their start
 * triggers through TryToAddTrigerIfItAlreadyExistThenJustLink, which reuses an equal trigger and
 * records the quest id in its links. Game code then calls CheckGameTrigger with a type, and
 * optionally an object id, to re-evaluate the matching triggers. The list is saved as trigger
 * codes joined by '!' and rebuilt by FromGJCode, which restores no links.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Boo.Lang.Runtime;

// ===================================
// games rules managment
// ===================================
[System.Serializable]
public class GameTriggerSystem
{
	public List<GameTrigger>ingame_trigger;

	public GameTriggerSystem()
	{
		ingame_trigger = new List<GameTrigger> ();
	}

	/// <summary>
	/// Re-checks every trigger of this type, whatever its object, through the -1 wildcard.
	/// </summary>
	public virtual void CheckGameTrigger(int type)
	{
		CheckGameTrigger(type, -1);
	}

	// ====================================================================================================================
	// ищем триггер в списке
	// если он активируется, проверем их все, возможно квесты становятся доступны
	// ====================================================================================================================
	public virtual void CheckGameTrigger(int type, int id)
	{
		foreach (GameTrigger trig in ingame_trigger)
		{
			if ( !trig.IsEqualTo(type, id) )
			{
				continue;
			}
			// The player is marked dirty once for each matching trigger, whether or not its state
			// changed.
			trig.CheckState();
			MainGame.player.SetDirty();
		}
	}
	
	/// <summary>
	/// Returns the first stored trigger that is equal by type, object and range, or null.
	/// </summary>
	public virtual GameTrigger GetTrigger(GameTrigger gt)
	{
		foreach (GameTrigger trig in ingame_trigger)
		{
			if ( trig.IsEqualTo(gt) )
			{
				return trig;
			}
		}
		
		return null;
	}
	
	public virtual void ClearAllTriggersLink()
	{
		foreach (GameTrigger trig in ingame_trigger)
		{
			trig.linked_quest.Clear();
		}
	}
	
	/// <summary>
	/// Returns the stored instance, either an existing equal trigger or a newly added clone. g_t
	/// itself is never stored, and no quest link is added.
	/// </summary>
	public virtual GameTrigger TryToAddTrigerIfItAlreadyExistThenJustLink(GameTrigger g_t)
	{
		GameTrigger gt_now;
		gt_now = GetTrigger(g_t);
		if ( gt_now == null )
		{
			gt_now = g_t.Clone();
			ingame_trigger.Add(gt_now);
		}
		return gt_now;
	}
	
	/// <summary>
	/// Links quest q_d.id to each of its start triggers and adds a clone when no equal trigger
	/// exists. The Contains check keeps repeated registration from duplicating the id.
	/// </summary>
	public virtual void TryToAddTrigerIfItAlreadyExistThenJustLink(QuestDescription q_d)
	{
		for ( int i = 0; i < q_d.start_triggers.Count; i++ )
		{
			GameTrigger gt_now;
			gt_now = GetTrigger(q_d.start_triggers[ i ]);
			if ( gt_now == null )
			{
				gt_now = q_d.start_triggers[ i ].Clone();
				gt_now.linked_quest.Add(q_d.id);
				ingame_trigger.Add(gt_now);
			}
			else
			 if ( !gt_now.linked_quest.Contains(q_d.id) )
			{
				
				gt_now.linked_quest.Add(q_d.id);
				
				
			}
		}
	}
	
	public virtual string ToGJCode()
	{
		string result= string.Empty;
		for ( int i= 0; i < ingame_trigger.Count; i++ )
		{
			if ( i != 0 )
			{
				result = RuntimeServices.op_Addition(result, "!");
			}
			result = RuntimeServices.op_Addition(result, ingame_trigger[ i ].ToGJCode());
		}
		return result;
	}
	
	public virtual void FromGJCode( string input )
	{
		// Appends to the current list without clearing it. Empty pieces, such as those from empty
		// input, are skipped.
		string[] triggers= input.Split(new char[] {'!'});
		GameTrigger gt;
		{
			int index = 0, count = triggers.Length;
			for ( ; index < count; index++ )
			{
				if ( triggers[ index ].Length == 0 )
				{
					continue;
				}
				gt = new GameTrigger();
				gt.FromGJCode(triggers[ index ]);
				ingame_trigger.Add(gt);
			}
		}
	}
}
