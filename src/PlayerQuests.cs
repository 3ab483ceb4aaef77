/*
 * Tracks the player's quests: active Quest objects plus id lists of done quests, expired quests
 * and delayed objectives, all written to and read from one '#'-separated string. Quests enter
 * through InitQuestSystem, CheckTriggerQuest or AddQuestByID, each ending in AddQuest. Progress
 * reports go through CheckQuestObjective, which finishes completed quests and moves their ids to
 * the done list with a reward. Many steps return early while MainGame.game_starting is set. After
 * loading, DoFinalQuestsInit runs per-quest checks and replays objectives stored by
 * DelayQuestObjective.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public partial class PlayerQuests
{
	
	#region data
	
	public System.Collections.Generic.List<Quest> quests = new System.Collections.Generic.List<Quest>();
	public System.Collections.Generic.List<int> quest_done = new System.Collections.Generic.List<int>();
	public System.Collections.Generic.List<int> quest_expired = new System.Collections.Generic.List<int>();
	/// <summary>
	/// Holds objective type values that are replayed later by CompleteDelayedQuestObjectives.
	/// </summary>
	private System.Collections.Generic.List<int> delayed_quest_objectives = new System.Collections.Generic.List<int>();
	//-----------------saved-----------------------------------

	protected bool is_achievments = false;
	#endregion

	public virtual void  InitQuestSystem (){

		Debug.Log ("already done count = " + quest_done.Count);

		//触发器如果为真，并且task完成度未完成，则加入start列表
		var new_quests = new List<QuestDescription> ();

		// Triggers are linked for every description, even ones that are done or expired. Only the
		// quest list is filtered.
		foreach ( var q in MainGame.game_data.quest_description) {
			MainGame.player.triggers.TryToAddTrigerIfItAlreadyExistThenJustLink (q);
			
			if (!quest_done.Contains (q.id) && !quest_expired.Contains (q.id) && q.is_ready_to_start) {
				new_quests.Add (q);
			}
		}
		Debug.Log ("find new quests count =" + new_quests.Count);

		// AddQuestsByDescriptions also drops quests already held.
		AddQuestsByDescriptions(new_quests);
		
		CheckCastleUpgradeQuest();
	}
	
	/// <summary>
	/// Builds four '#'-separated sections: done ids, quest codes, expired ids and delayed objective
	/// types. Example: done {3,5}, no quests, expired {9}, no delayed entries gives "3|5##|9#".
	/// FromGJCode splits on both '#' and '|', so a quest's own code must contain neither to read
	/// back.
	/// </summary>
	public virtual string ToGJCode (){
		var s = string.Empty;
			
		foreach (var id in quest_done) {
			if (s.Length > 0) {
				s += "|";
			}
			s += id;
		}
		// The later sections prefix every entry with '|'. FromGJCode skips the empty piece this
		// leaves.
		s += "#";
			
		foreach (var q in this.quests) {
			s += "|" + q.ToGJCode ();
		}
		s += "#";
			
		foreach (var id in quest_expired) {
			s += "|" + id;
		}

		s += "#";

		foreach (var obj_id in delayed_quest_objectives) {
			s += "|" + obj_id;
		}

		return s;
	}

	public virtual void  CompleteDelayedQuestObjectives (){
		foreach (var obj_id in delayed_quest_objectives) {
			// Each stored value is passed as the objective type, with id -1, which matches any
			// target.
			CheckQuestObjective (obj_id, -1);
		}
		delayed_quest_objectives.Clear ();
		MainGame.player.SetDirty ();
	}

	public virtual void  DelayQuestObjective ( int obj ){
		delayed_quest_objectives.Add (obj);
		MainGame.player.SetDirty ();
		// Saved at once, unlike most changes here, which only mark the player dirty.
		MainGame.player.SerializeAndSave();
	}

	public virtual void  DoFinalQuestsInit (){
		foreach (var q in quests) {
			q.CheckForExpansionOrb ();
		}
		CompleteDelayedQuestObjectives ();
	}
			
	public virtual void  FromGJCode ( string input ){
			// Appends to the current lists without clearing them. Two sections are required;
			// expired ids and delayed objectives are read only when present. int.Parse throws on a
			// non-numeric id.
			var list = input.Split (new char[]{"#"[0]});
			if (list.Length < 2) {
				Debug.LogError ("PlayerQuests params error: " + input);
				return;
			}

			var done = list [0].Split (new char[]{"|"[0]});
			foreach (var s in done) {
				if (s.Length == 0) {
					continue;
				}
				var id = int.Parse (s);
				quest_done.Add (id);
			}
		
			var quest_codes = list [1].Split (new char[]{"|"[0]});
			foreach (var s in quest_codes) {
				if (s.Length == 0) {
					continue;
				}
				// Restored quests skip AddQuest, so no start time, start trigger or start script
				// is applied here.
				var s_quest = new Quest ();
				s_quest.FromGJCode (s);
				quests.Add (s_quest);
				s_quest.OnQuestAdded();
			}
	
			if (list.Length > 2) {
				done = list [2].Split (new char[]{"|"[0]});
				foreach (var s in done) {
					if (s.Length == 0) {
						continue;
					}
					var id = int.Parse (s);
					quest_expired.Add (id);
				}
			}
			if (list.Length > 3) {
				done = list [3].Split (new char[]{"|"[0]});
				foreach (var s in done) {
					if (s.Length == 0) {
						continue;
					}
					var id = int.Parse (s);
					delayed_quest_objectives.Add (id);
				}
			}
	}
		
	public virtual void  CheckQuestObjective ( int type, int id ){
		// A count of 0 advances a matching objective by one.
		CheckQuestObjective (type, id, 0);
	}
	
	public virtual bool  IsQuestObjectiveComplete ( int quest_id, int obj_n ){
		foreach (var q in quests) {
			if (q.description.id == quest_id) {
				// obj_n indexes the description's objectives, so an out-of-range value throws.
				// Only quests still held are searched.
				return q.IsQuestObjectiveDone (q.description.objectives [obj_n]);
			}
		}
		Debug.LogError ("Player has no quest id = " + quest_id);
		return false;
	}

	/// <summary>
	/// True for a quest already done, or one still held whose objectives are all met (a quest
	/// completed by hand waits in the list until then).
	/// </summary>
	public virtual bool  IsQuestComplete ( int quest_id ){
		foreach (var q in quests) {
			if (q.description.id == quest_id) {
				return q.is_finished;
			}
		}
		return quest_done.Contains (quest_id);
	}

	public static void  CheckCastleUpgradeQuest (){
		// While the game starts, AddQuest runs for quests that are being set up, so the castle
		// check waits.
		if (MainGame.game_starting) {
			return;//add_quest directly call for inited quests... we have to skip this quest in this situation.
		}
		var castle_upgrade = CastleBook.GetCastleUpgradeQuest ();
		if (castle_upgrade != null) {
			// The finished flag is recomputed from the player's state and passed on to CastleBook.
			castle_upgrade.is_finished = castle_upgrade.CheckQuest (MainGame.player);
			CastleBook.SetCastleUpgradeQuestDone (castle_upgrade.is_finished);
		}
	}

	public virtual void  FinishQuest ( System.Collections.Generic.List<Quest> finished_quests ){
		foreach ( var fq in finished_quests) {
			Debug.Log ("FinishQuest #" + fq.id + ", is_manually_complete_quest = " + fq.is_manually_complete_quest);
			// Quests completed by hand keep is_finished set and stay in the list.
			if (!fq.is_manually_complete_quest) {
				OnQuestFinished (fq);
			}
		}
		
		MainGame.player.SetDirty ();
	}
	
	public virtual bool  QuestIsAlreadyTake ( int id ){
		foreach (var q in quests) {
			if (q.id == id) {
				return true;
			}
		}
		return false;
	}
	
	public virtual void  CheckTriggerQuest ( System.Collections.Generic.List<int> q_list_index )
	{
		var new_quests = new List<QuestDescription> ();

		var q_t_list = new List<QuestDescription> ();
		
		
		foreach (var q_i in q_list_index) {
			// Ids with no description are dropped silently.
			var q_t = MainGame.game_data.GetQuest (q_i);
			if (q_t!= null) {
				q_t_list.Add (q_t);
			}
		}
		
		foreach (var q in q_t_list) {
			// Done and already held quests are filtered out later by AddQuestsByDescriptions.
			if (q.is_ready_to_start && !quest_expired.Contains (q.id)) {
				Debug.Log ("qadd = " + q.id);
				new_quests.Add (q);
			}
		}

		AddQuestsByDescriptions(new_quests);

		// If the HUD is hidden, only a flag is set, so the quest bar is redrawn when the HUD
		// shows.
		if (GameGUI.hud_visible){
			QuestBar.Redraw ();
		}else {
			GameGUI.redraw_quest_on_show_hud = true;
		}
	}

	public virtual void  AddQuestByID ( int id ){
		var desc = MainGame.game_data.GetQuest (id);
		if (desc == null) {
			Debug.LogError ("AddQuestByID(" + id + ") - not found!");
		} else {
			// Unlike AddQuestsByDescriptions, this adds the quest without checking the done,
			// expired or held lists.
			AddQuest (desc);
		}
	}
	
	public virtual void  AddQuestsByDescriptions ( List<QuestDescription> new_quests ){
		new_quests = CheckNewQuest (new_quests);
		foreach (var q in new_quests) {
			AddQuest (q);
		}
	}

	public virtual List<QuestDescription> CheckNewQuest ( List<QuestDescription> new_quests ){
		var result = new List<QuestDescription> ();
		foreach (var q in new_quests) {
			// Checks only the current lists. Quests are added after this filter has run.
			if (!quest_done.Contains (q.id) && !quest_expired.Contains (q.id) && !QuestIsAlreadyTake (q.id)) {
				result.Add (q);
			}
		}
		return result;
	}
	
	/// <summary>
	/// 在当前 Quest 列表中删除 Desc 对应的那一项并返回它。
	/// </summary>
	/// <param name="quest">Quest.</param>
	private Quest RemoveQuest ( Quest quest){
		Quest q = null;
		// Matches by id and removes the first match. It returns the list's own instance, which may
		// differ from the argument.
		foreach (var quest_item in quests) {		
			if (quest_item.id == quest.id) {
				q = quest_item;
				break;
			}
		}

		if (q == null) {
			Debug.LogError ("RemoveQuest: couldn't find quest id = " + quest.id + " in player quests!");
			return null;
		} else {
			quests.Remove (q);
			return q;
		}
	}

	/// <summary>
	/// The expired id is recorded before the quest is removed. A quest no longer taken is
	/// neither recorded nor removed again.
	/// </summary>
	public virtual void  ProcessRemoveQuestExpired ( Quest quest ){
		if (MainGame.game_starting) {//apply_quest_data will be called later. and then function OnLevelReadyForInit call.
			return;//trigers checked again after game load
		}
		if (quest == null) {
			Debug.LogError ("ProcessRemoveQuestExpired: quest is null!");
			return;
		}
		if (!QuestIsAlreadyTake (quest.id)) {
			return;
		}
		// The id is recorded before removal, so the quest is not offered again by CheckNewQuest or
		// CheckTriggerQuest.
		quest_expired.Add (quest.id);

		RemoveQuest (quest);
		
		MainGame.player.SetDirty ();
	}
	
	public virtual void  OnQuestFinished ( Quest quest ){
		Debug.Log ("OnQuestFinished #" + quest.id);
		ProcessRemoveQuestAndComplete (quest);
		StatEngine.OnQuestStatus (quest.id, true);
	}

	/// <summary>
	/// A new quest starts its local timer now; "have" objectives that are already met count at
	/// once.
	/// </summary>
	public virtual void  AddQuest ( QuestDescription desc ){
		var q = new Quest (desc);
		// The timestamp is set before OnQuestAdded, so the quest's add hook already sees its start
		// time.
		q.start_time = GJCommon.current_timestamp;
		quests.Add (q);
		q.OnQuestAdded ();
		MainGame.player.SetDirty ();
		// During game start only the list entry exists; the taken trigger, start script and start
		// objectives run only for quests added in play.
		if (MainGame.game_starting) {
			return;
		}
		MainGame.player.triggers.CheckGameTrigger (GameTrigger.TR_QUEST_TAKEN, q.id);
		// A script_start of -1 means there is no start script.
		if (desc.script_start != -1) {
			GameScriptEngine.ExecuteScriptByID (desc.script_start);
		}
		q.CheckStartObjectives ();
	}

	/// <summary>
	/// The quest is recorded as done, its reward given and the complete dialog queued.
	/// </summary>
	public virtual void  ProcessRemoveQuestAndComplete ( Quest quest ){
		// The id is marked done before removal and reward, so triggers fired by the reward already
		// see the quest as complete.
		quest_done.Add (quest.id);
		RemoveQuest (quest);
		quest.GiveReward ();
		// The description is copied to a local so the queued dialog still has it when the window
		// opens later.
		QuestDescription desc = quest.description;
		WindowStacker.OpenWindow (new CompilerGenerated.Callable (delegate { QuestCompleteDialog.OpenWindow (desc); }));
		MainGame.player.triggers.CheckGameTrigger (GameTrigger.TR_QUEST_COMPLETE, quest.id);
		MainGame.player.SetDirty ();
	}

	/// <summary>
	/// Adds count (one when 0) to every objective of this type whose targets hold id (-1 matches
	/// any); "have" objectives read the player's state instead. Quests that become complete are
	/// finished, achievements open their new grade. Nothing is counted while the game loads.
	/// </summary>
	public virtual void  CheckQuestObjective ( int type, int id, int count ){
		if (MainGame.game_starting) {
			return;
		}
		// A quest instance first forwards the same report to the player's achievements.
		// Achievements do not forward it again.
		if (!is_achievments) {
			MainGame.player.achievments.CheckQuestObjective (type, id, count);
		}
		var finished = new List<Quest> ();
		// Iterates a copy, because FinishQuest removes quests from the list.
		foreach (var q in new List<Quest> (quests)) {
			var objs = q.description.objectives;
			var changed = false;
			for (int i = 0; i < objs.Count; i++) {
				// Objectives whose progress equals IS_DONATED are left unchanged.
				if (objs [i].type != type || q.progress [i] == QuestObjective.IS_DONATED) {
					continue;
				}
				// Storage is reported with the zero-based level, its target is one-based (see
				// QuestObjective.GetCurrentProgress): any storage report re-checks it.
				if (id != -1 && objs [i].target_id.Count > 0 && !objs [i].IsObjectTarget (id) && type != QuestObjective.ACT_HAVE_STORAGE) {
					continue;
				}
				// Example: a count of 0 adds 1 and a count of 5 adds 5.
				q.progress [i] += count > 0 ? count : 1;
				changed = true;
				// ach_ready[i] marks that grade i has already been announced. i is copied to grade
				// so each queued window gets its own index rather than the loop's final value.
				if (is_achievments && q.ach_ready [i] == 0 && q.IsObjectiveReady (i)) {
					q.ach_ready [i] = 1;
					int grade = i;
					WindowStacker.OpenWindow (delegate { NewAchievement.OpenWindow (grade, q); });
				}
			}
			// Achievements are never finished here; quests are checked only when one of their
			// objectives changed.
			if (changed && !is_achievments && !q.is_finished && q.CheckQuest (MainGame.player)) {
				q.is_finished = true;
				finished.Add (q);
			}
		}
		if (finished.Count > 0) {
			FinishQuest (finished);
		}
		MainGame.player.SetDirty ();
	}
}
