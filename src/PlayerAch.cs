/*
 * Uses the inherited quest machinery for achievements: the constructor sets the achievement flag
 * that changes how CheckQuestObjective behaves, InitAchSystem adds achievement descriptions not
 * yet held, and the two properties count held and met achievements.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class PlayerAch : PlayerQuests
{
	public PlayerAch (){
		is_achievments = true;
	}
	
	[NonSerialized]
	private static int _total_ach = -1;
	public virtual int total_ach {
		get {
			if (_total_ach == -1) {
				_total_ach = quests.Count;
			}
			return _total_ach;
		}
	}

	public virtual int ready_ach {
		get {
			var count = 0;
			foreach (var q in quests) {
				if (q.CheckQuest (MainGame.player)) {
					++count;
				}
			}
			return count;
		}
	}
	
	public virtual void  InitAchSystem (){
		var new_ach = new List<QuestDescription>();
		foreach ( var q in MainGame.game_data.achievments_desc) {
			if (!QuestIsAlreadyTake(q.id)) {
				new_ach.Add (q);
				var quest = new Quest (q);
				// Inserted at index 0, so newly found achievements lead the list.
				quests.Insert (0, quest);
			}
		}
		Debug.Log ("!!!find new achievments count =" + new_ach.Count);
		MainGame.player.SetDirty ();
	}
}
