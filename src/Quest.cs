using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class Quest
{
	public int id;
	public List<int> progress;
	public List<bool> shown_complete;
	public bool is_read;
	public bool is_new;
	public bool is_finished;
	public int start_time;
	public bool is_achievments;
	public List<int> ach_ready;
	public List<int> is_send_to_gc;
	
	[SerializeField] private int _icon_main;

	[NonSerialized] private QuestDescription _description;

	/// <summary>
	/// If the id is unknown, an error is logged and the lists stay empty. Any per-objective index
	/// access on this quest will then throw.
	/// </summary>
	public Quest(int quest_id) {
		progress = new List<int>();
		shown_complete = new List<bool>();
		is_new = true;
		ach_ready = new List<int>();
		is_send_to_gc = new List<int>();

		id = quest_id;
		_description = MainGame.game_data.GetQuest(quest_id);
		if(_description == null)
			Debug.LogError("new Quest(" + id + ") - id not found");
		else
			foreach (QuestObjective obj in description.objectives)
			{
				// progress, ach_ready, is_send_to_gc and shown_complete each hold one entry per
				// objective, indexed the same as description.objectives. The code that reads
				// progress[i] relies on this.
				progress.Add(0);
				ach_ready.Add(0);
				is_send_to_gc.Add(0);
				shown_complete.Add(false);
			}
	}

	/// <summary>
	/// Used before FromGJCode. The description is looked up lazily through GetDescription once id
	/// and is_achievments are set.
	/// </summary>
	public Quest() {
		progress = new List<int>();
		shown_complete = new List<bool>();
		is_new = true;
		ach_ready = new List<int>();
		is_send_to_gc = new List<int>();
	}

	public Quest(QuestDescription quest_desc) {
		progress = new List<int>();
		shown_complete = new List<bool>();
		is_new = true;
		ach_ready = new List<int>();
		is_send_to_gc = new List<int>();

		id = quest_desc.id;
		_description = quest_desc;
		is_achievments = quest_desc.is_achievment;
		
		foreach (QuestObjective obj in description.objectives)
		{
			progress.Add(0);
			ach_ready.Add(0);
			is_send_to_gc.Add(0);
			shown_complete.Add(false);
		}
	}
	
	public virtual bool is_normal {
		get
		{
			return _description.unlock_exp_id == -1 && _description.upgrade_castle_lvl == -1;
		}
	}

	// ---------------------------------------------------------
	public virtual bool IsQuestLifeTimeOk() {
		// A LOCAL timer also needs remaining time counted from start_time. On failure the quest is
		// handed to the expiry removal as a side effect.
		if(_description.quest_time_ok && (_description.timer_type != QuestDescription.TIMER_LOCAL || QuestLocalTimeLeft() > 0))
		{
			return true;
		}
		MainGame.player.quests.ProcessRemoveQuestExpired(this);
		return false;
	}

	// ---------------------------------------------------------
	public virtual int time_left {
		get {
			return _description.timer_type == QuestDescription.TIMER_GLOBAL ? _description.QuestLifeTimeLeft() 
				: _description.timer_type == QuestDescription.TIMER_LOCAL ? QuestLocalTimeLeft() : 0;
		}
	}

	// ---------------------------------------------------------
	private int QuestLocalTimeLeft() {
		int left;

		// A LOCAL timer's lifetime is counted from start_time. Example: lifetime 3600, started
		// 1000s ago gives 2600 left, clamped at 0.
		left = _description.QuestLifeTimeLeft() - (GJCommon.current_timestamp - start_time);
		if(left < 0) left = 0;

		return left;
	}

	// ---------------------------------------------------------
	public virtual bool IsQuestObjectiveDone(QuestObjective q_obj) {
		for(int i = 0; i < _description.objectives.Count; i++) {
			if(_description.objectives[i].IsEqual(q_obj)) {
				return _description.objectives[i].CheckObjective(progress[i]);
			}
		}
		return false;
	}

	// ---------------------------------------------------------
	public virtual Vector2 GetQuestObjectiveProgress(QuestObjective q_obj) {
		Vector2 ret = new Vector2(0, 0);

		for(int i = 0; i < _description.objectives.Count; i++)
			if(_description.objectives[i].IsEqual(q_obj)) ret = new Vector2(_description.objectives[i].GetCurrentProgress(progress[i]), _description.objectives[i].count);

		return ret;
	}

	// ---------------------------------------------------------
	public virtual string ToGJCode() {
		// Every per-objective list is written in objective order. Example: id 5, new, unread,
		// unfinished, progress [2,0] gives "5^1^0^0^2$0^...".
		string ret = string.Empty;
		
		// общие переменные квеста
		ret += id + "^";
		ret += (is_new ? 1 : 0) + "^";
		ret += (is_read ? 1 : 0) + "^";
		ret += (is_finished ? 1 : 0) + "^";
		
		// сохраняем прогресс выполнения квестовых задач
		string progress_str = string.Empty;
		foreach (int p in progress) {
			if(progress_str.Length > 0) progress_str += "$";
			progress_str += p;
		}

		ret += progress_str + "^";
		
		// сохраняем показывали ли мы окно, что данная задача выполнена
		progress_str = string.Empty;
		foreach (bool b in shown_complete)
		{
			if(progress_str.Length > 0) progress_str += "$";
			progress_str += b ? 1 : 0;
		}

		ret += progress_str + "^";

		// если ачивка
		ret += (is_achievments ? 1 : 0) + "^";

		progress_str = string.Empty;
		foreach (int p in ach_ready) {
			if(progress_str.Length > 0) progress_str += "$";
			progress_str += p;
		}
		
		ret += progress_str + "^";

		//отправили ли мы ачивку
		progress_str = string.Empty;
		foreach (int p in is_send_to_gc)
		{
			if(progress_str.Length > 0) progress_str += "$";
			progress_str += p;
		}

		ret += progress_str + "^";

		// start_time is the last field, and FromGJCode only reads it when there are more than 9
		// fields.
		ret += start_time;
		
		return ret;
	}

	// ---------------------------------------------------------
	public virtual void FromGJCode(string input) {
		// Save format is '^'-separated fields in this order: id, is_new, is_read, is_finished,
		// progress, shown_complete, is_achievments, ach_ready, is_send_to_gc, start_time. Lists
		// inside a field are '$'-separated. Older saves may stop after field 6, 7 or 9, so later
		// fields are read only when present.
		string[] data = input.Split("^"[0]);
		id = int.Parse(data[0]);
		is_new = (data[1] == "1");
		is_read = (data[2] == "1");
		is_finished = (data[3] == "1");

		// получаем сведения о выполнении задачи этим квестом
		string[] data_objectives = data[4].Split("$"[0]);
		foreach (var obj in data_objectives) {
			// Empty entries are skipped, so an empty progress field leaves the list empty instead
			// of failing in int.Parse. The lists are appended to, so this expects a freshly
			// constructed Quest.
			if(obj.Length <= 0) continue;
			progress.Add(int.Parse(obj));
		}
		
		// получаем сведения о том, что по этой задачи было выдано сообщение
		data_objectives = data[5].Split("$"[0]);
		foreach (var obj in data_objectives)
			if(obj.Length > 0) shown_complete.Add(obj == "1");

		if (data.Length >= 7) is_achievments = data[6] == "1";
		
		// A string with exactly 8 fields passes this check but has no data[8], so the read below
		// throws IndexOutOfRangeException. Strings written by ToGJCode always have 10 fields.
		if (data.Length >= 8)
		{
			data_objectives = data[7].Split("$"[0]);
			foreach (var obj in data_objectives)
				if(obj.Length > 0) ach_ready.Add(int.Parse(obj));
		
			//отправили ли мы ачивку
			data_objectives = data[8].Split("$"[0]);
			foreach (var obj in data_objectives) {
				if(obj.Length > 0) is_send_to_gc.Add(int.Parse(obj));
			}
		} else {
			// When the achievement lists are absent, one zero entry per progress entry is added so
			// that all per-objective lists stay index-aligned.
			foreach (var obj in progress) {
				ach_ready.Add(0);
				is_send_to_gc.Add(0); 
			}
		}

		if(data.Length > 9)
			start_time = int.Parse(data[9]);
	}

	// ---------------------------------------------------------
	public virtual void CheckStartObjectives() {
		foreach (QuestObjective obj in description.objectives)
			obj.CheckMe();
	}
	
	// ---------------------------------------------------------
	public virtual QuestDescription description {
		get {
			return GetDescription();
		}
	}

	// ---------------------------------------------------------
	public virtual QuestDescription GetDescription() {
		// The cache is filled from the achievement or quest table depending on is_achievments, so
		// that flag must be restored before the first access.
		if(_description == null)
			if(is_achievments)
				_description = MainGame.game_data.GetAch(id);
			else
				_description = MainGame.game_data.GetQuest(id);

		return _description;
	}

	// ---------------------------------------------------------
	public virtual bool is_manually_complete_quest {
		get {
			return description.unlock_exp_id != -1 || description.upgrade_castle_lvl != -1;
		}
	}

	// ---------------------------------------------------------
	public virtual bool CheckQuest(Player player) {
		// Auto quests count as complete regardless of progress.
		if(description.is_auto) return true;

		for(int i = 0; i < description.objectives.Count; i++)
			if(!description.objectives[i].CheckObjective(progress[i])) return false;

		// Quests that unlock territory or upgrade the castle apply their special rules later, in
		// OnQuestComplete, instead of during the check.
		if(!is_manually_complete_quest) ActSpecialRules();

		return true;
	}

	// ---------------------------------------------------------
	public virtual void OnQuestComplete() {
		if(is_manually_complete_quest)
			ActSpecialRules();
	}

	// ---------------------------------------------------------
	public virtual void ActSpecialRules() {
		for(int i = 0; i < description.objectives.Count; i++)
			description.objectives[i].ActSpecialRules(progress[i]);
	}

	// ---------------------------------------------------------
	public virtual bool IsObjectiveReady(int i) {
		return description.objectives[i].CheckObjective(progress[i]);
	}

	// ---------------------------------------------------------
	private void DoneDonate(int obj_n) {
		progress[obj_n] = QuestObjective.IS_DONATED;
		Sound.Play(Sound.SND_QUEST_DONATE);
	}

	// ---------------------------------------------------------
	public virtual void OnQuestAdded() {
		// This is skipped during game start, when the map may not be ready for bubbles.
		if(!MainGame.game_starting)
			CheckForExpansionOrb();
	}

	// ---------------------------------------------------------
	public virtual void CheckForExpansionOrb() {
		if(description == null) {
			Debug.LogError("CheckForExpansionOrb error: quest id = " + id + " not found!");
			return;
		}

		// если квест открывает территорию
		if(description.unlock_exp_id > 0) {
			var pm = MainGame.player.GetCurrentMap();

			if(pm == null)
				throw new Exception("OnQuestAdded error: player map is null!");

			COExpansion exp_obj = pm.GetCenterExpansionCO( _description.unlock_exp_id );

			if(exp_obj == null) {
				Debug.LogError("CheckForExpansionOrb error: quest id = " + id + ", COExpansion is null");
				return;
			}

			// add new_teritory_orb bubble
			exp_obj.SetBubble( (GameGUI.retina_phone ? @"i_" :string.Empty) + "new_territory_orb", -100);
			exp_obj.UpdateBubblePos();
			exp_obj.bubble_weaving = false;
			// A zero bubble position means the bubble could not be placed yet, so the check is
			// retried in a late update.
			if(exp_obj.bubble_pos == Vector2.zero)
				GJGameEngine.AddLateUpdateCall(new CallableAction(CheckForExpansionOrb));
		}
	}

	// ---------------------------------------------------------
	public virtual void GiveReward() {
		// если квест открывает территорию
		if(_description.unlock_exp_id > 0) {
			MainGame.player.GetCurrentMap().RemoveExpansion(_description.unlock_exp_id);
			MainGame.player.quests.CheckQuestObjective(QuestObjective.ACT_BUY_EXPANSION,  _description.unlock_exp_id);
		}

		// если квест открывает апгрейзд ратуши
		if(_description.upgrade_castle_lvl != -1) {
			// cur_castle_lvl is set to the level before the upgrade, and the upgrade then runs
			// from that level to upgrade_castle_lvl.
			MainGame.player.cur_castle_lvl = _description.upgrade_castle_lvl - 1;
			MainGame.me.StartCastleUpgrade(_description.upgrade_castle_lvl -1, _description.upgrade_castle_lvl);
			CastleBook.SetCastleUpgradeQuestDone(false);
		}

		MainGame.player.AddRes(_description.reward, false);
		GameGUI.UpdateHeaderStats();
	}

	// ---------------------------------------------------------
	public virtual int GetAchStars() {
		for(int i = 0; i < description.objectives.Count; i++) {
			if(!IsObjectiveReady(i))
				return description.objectives.Count > 1 ? i : -1;
		}
		// All objectives are done: 3 stars for tiered achievements, 4 for single ones.
		return description.objectives.Count > 1 ? 3 : 4;
	}

	// ---------------------------------------------------------
	public virtual Vector2 GetAchProgres() {
		for(int i = 0; i < description.objectives.Count; i++)
			if(!IsObjectiveReady(i)) return new Vector2(progress[i], description.objectives[i].count);
		// Once everything is done, this reports the final objective's progress. It would throw on
		// an empty objective list.
		return new Vector2(progress[description.objectives.Count-1], description.objectives[description.objectives.Count-1].count);
	}

	#region if have icon for real quest with red exclamation mark or real achievement
	// ---------------------------------------------------------
	public virtual int icon_main { get { return _icon_main; } }
	#endregion
}
/// <summary>
/// Quest description.
/// </summary>

[Serializable]
public class QuestDescription
{
	// ---------------------------------------------------------
	public int id;						/// id for main desc
	public string name;					/// name for main desc
	public int parent_quest_id;			/// parent quest id (-1 - none)
	public int unlock_lvl;				/// open at lvl
	public string main_text;			/// main quest description text
	public int is_main;					/// main quest flag
	public GameRes reward;				/// reward
	public string icon_tid;				/// tid icon
	public int unlock_exp_id;			/// unlock exp (choose a corresponding prefab : QUEST_ICON_01)
	public int upgrade_castle_lvl;		/// upgrade castle level for quest reward
	public int script_start;			/// scenario id for start quest (-1 none)
	public int script_end;				/// scenario id for end quest (-1 none)

	// ---------------------------------------------------------
	public int maskot;					/// host for achivement
	public bool is_achievment;			/// true - achivments, false - quest
	public bool ignore;					/// true - show and no save
	public bool is_auto;				/// complete without player touching

	public virtual bool is_ready_to_start { 	/// conditions to start the quest
		get {
			bool res = true;
			// A description with no start triggers never starts on its own. Otherwise, all
			// triggers must be on and the timer must allow it.
			if(start_triggers.Count == 0) return false;
			foreach (GameTrigger t in start_triggers)
				res = res && MainGame.player.triggers.GetTrigger(t).is_on;

			return res && quest_time_ok;
		}
	}

    public int timer_type;				/// NONE/GLOBAL/LOCAL
    public int timer_v1;				/// start time or life time remain
    public int timer_v2;				/// end time for GLOBAL - life time for LOCAL

    [NonSerialized] public static int TIMER_NONE = 0;
    [NonSerialized] public static int TIMER_GLOBAL = 1;
    [NonSerialized] public static int TIMER_LOCAL = 2;
    /// <summary>
    /// GLOBAL: timer_v1 is the start time and timer_v2 is the end. LOCAL: timer_v1 is the lifetime,
    /// and it is also required to be at or before the current timestamp here.
    /// </summary>
    public virtual bool quest_time_ok { get { return timer_type == TIMER_NONE || ( timer_v1 <= GJCommon.current_timestamp && QuestLifeTimeLeft() > 0); } }

	// ----------------------------------------------------------------------------
	public QuestDescription() {
		name = string.Empty;
		main_text = string.Empty;
		unlock_exp_id = -1;
		upgrade_castle_lvl = -1;
		script_start = -1;
		script_end = -1;
		objectives = new List<QuestObjective>();
		start_triggers = new List<GameTrigger>();
	}

    // -----------------------------------------------------
    public virtual int QuestLifeTimeLeft() {
        int left;

        left = default(int);

        if(timer_type == TIMER_GLOBAL)
            left = timer_v2 - GJCommon.current_timestamp;
        else if(timer_type == TIMER_LOCAL)
            left = timer_v1;

        // The result is never negative. An unknown timer type yields 0.
        return left > 0 ? left : 0;
    }

	// objectives to get quest reward
	public List<QuestObjective> objectives;

	// triggers which start the new quest
	public List<GameTrigger> start_triggers;

	// ---------------------------------------------------------
	public virtual void OnQuestCompleteDialogClosed() {
		// сценарий окончания квеста (например: появление рыцаря, который пойдет затем вглубь столицы)
		if(script_end != -1)
			GameScriptEngine.ExecuteScriptByID( script_end );

		// Fires the finish-quest objective so that quests depending on this one can advance.
		MainGame.player.quests.CheckQuestObjective(QuestObjective.ACT_FINISH_QUEST, id);
	}
}
