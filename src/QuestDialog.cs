using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Quest details: name, text, time left, reward and one "quest_obj" row per objective with its
/// progress, a donate button that buys the objective off, and a find button that points at the
/// object to use. Opened from the quest bar, the dialog steps through the bar's quests with the
/// prev/next buttons or a horizontal swipe. Manually completed quests (expansions, castle
/// upgrades) get the bottom button that completes them.
/// </summary>
[Serializable]
public class QuestDialog : BigDialog
{
	[NonSerialized]
	public static QuestDialog me;

	[NonSerialized]
	public static bool dlg_visible;

	[NonSerialized]
	public static int ITEMS_X = 30;

	[NonSerialized]
	public static int ITEMS_Y = 200;

	[NonSerialized]
	public static int ITEM_HEIGHT = 80;

	[NonSerialized]
	private static GJGUIScene item_prefab;

	protected Quest quest;

	/// <summary>
	/// True when the dialog can step through the quests of the bar; set in OnConstructed.
	/// </summary>
	protected bool use_quest_wheel = true;

	private List<Quest> quests = new List<Quest>();

	private List<GJGUIScene> items = new List<GJGUIScene>();

	private GJGUIElement back;

	private GameRes drawn_reward;

	private int cur;

	private int q_find = -1;

	private int last_refresh;

	private bool mouse_down;

	private Vector2 mouse_down_pos;

	private float swipe_dx;

	public QuestDialog(QuestIcon icon)
	{
		foreach (QuestIcon i in QuestBar.icons)
		{
			quests.Add(i.quest);
		}
		icon.DestroyTag();
		Init(icon.quest);
	}

	public QuestDialog(Quest q)
	{
		quests.Add(q);
		Init(q);
	}

	/// <summary>
	/// Only one quest dialog is open at a time; a second one is left undrawn.
	/// </summary>
	private void Init(Quest q)
	{
		if (me != null)
		{
			return;
		}
		me = this;
		quest = q;
		cur = Mathf.Max(0, quests.IndexOf(q));
		OnConstructed();
		DrawScene("quest", false);
		if (item_prefab == null)
		{
			item_prefab = GJGUIEngine.GetSceneByName("quest_obj");
		}
		back = scene.GetElementByName("back");
		scene.GetElementByName("txt_reward").SetText(GJL.L("QUEST_DLG_REWARD"));
		scene.GetElementByName("txt_button").SetText(GJL.L("QUEST_DLG_COMPLETE"));
		scene.AddListener("button", new CallableAction(OnBottomButtonPressed));
		scene.AddListener("prev", new CallableAction(delegate { SwitchQuest(-1); }));
		scene.AddListener("next", new CallableAction(delegate { SwitchQuest(1); }));
		scene.GetElementByName("prev").visible = scene.GetElementByName("next").visible = use_quest_wheel && quests.Count > 1;
		FillQuestWithCur();
		Refresh();
		StartAppearAnimation();
		Sound.Play(Sound.SND_OPEN_QUEST_DIALOG);
		dlg_visible = true;
	}

	protected virtual void OnConstructed()
	{
	}

	protected virtual float GetItemsXOffset()
	{
		return 0;
	}

	/// <summary>
	/// Shows the quest chosen on the wheel, or the one the dialog was opened with.
	/// </summary>
	protected virtual void FillQuestWithCur()
	{
		if (use_quest_wheel && cur < quests.Count)
		{
			quest = quests[cur];
		}
		FillDialogWithQuest();
	}

	/// <summary>
	/// Steps to the next (1) or previous (-1) quest of the bar, wrapping around.
	/// </summary>
	private void SwitchQuest(int d)
	{
		if (!use_quest_wheel || quests.Count < 2 || q_find != -1)
		{
			return;
		}
		cur = (cur + d + quests.Count) % quests.Count;
		FillQuestWithCur();
		Refresh();
		Sound.PlayWheelClick();
	}

	public virtual void FillDialogWithQuest()
	{
		QuestDescription d = quest.description;
		quest.is_new = false;
		quest.is_read = true;
		scene.GetElementByName("header").SetText(GJL.L("Q_" + quest.id + "_NAME"));
		scene.GetElementByName("txt").SetText(GJL.L("Q_" + quest.id + "_TXT"));
		if (!GJGUIEngine.atlas_dict.SetSprite(scene.GetElementByName("icon").spr, "qi_" + d.icon_tid))
		{
			GJGUIEngine.atlas_dict.SetSprite(scene.GetElementByName("icon").spr, "qi_fairy");
		}
		// The earlier quest's reward layout is put back before another reward is drawn over it.
		if (drawn_reward != null)
		{
			drawn_reward.RestoreDrawOnDialog(scene);
		}
		drawn_reward = d.reward;
		d.reward.DrawOnDialog(scene, false);
		UpdateTime();
		foreach (GJGUIScene it in items)
		{
			GJGUIEngine.RemoveScene(it);
			scene.UnlinkScene(it);
		}
		items.Clear();
		for (int i = 0; i < d.objectives.Count; i++)
		{
			int n = i;
			GJGUIScene it = item_prefab.Clone();
			items.Add(it);
			GJGUIEngine.DrawScene(it, back.x + (float)ITEMS_X + GetItemsXOffset(), back.y + (float)ITEMS_Y + (float)(i * ITEM_HEIGHT), 0.5f);
			scene.LinkScene(it);
			it.AddListener("donate", new CallableAction(delegate { OnDonate(n); }));
			it.AddListener("info", new CallableAction(delegate { OnFind(n); }));
			FillItem(n);
		}
	}

	/// <summary>
	/// Progress is capped at the goal, and a donated or finished objective reads as complete.
	/// </summary>
	private void FillItem(int n)
	{
		QuestObjective o = quest.description.objectives[n];
		GJGUIScene it = items[n];
		bool done = quest.IsObjectiveReady(n);
		Vector2 p = quest.GetQuestObjectiveProgress(o);
		if (done || p.x > p.y)
		{
			p.x = p.y;
		}
		if (p.x < 0)
		{
			p.x = 0;
		}
		it.GetElementByName("txt").SetText(GJL.L("Q_" + quest.id + "_OBJ_" + (n + 1)));
		it.GetElementByName("txt_progress").SetText((int)p.x + "/" + (int)p.y);
		if (!string.IsNullOrEmpty(o.icon_tid))
		{
			it.GetElementByName("icon").SetSprite(o.icon_tid, GJGUIEngine.atlas_dict);
		}
		it.GetElementByName("done").visible = done;
		bool donate = !done && o.price != null && !o.price.IsResEmpty();
		it.GetElementByName("donate").visible = it.GetElementByName("txt_donate").visible = donate;
		it.GetElementByName("donate_i_1").visible = it.GetElementByName("donate_txt_1").visible = false;
		if (donate)
		{
			it.GetElementByName("txt_donate").SetText(GJL.L("QUEST_DLG_DONATE"));
			o.price.DrawNeedOnSmallIconDialog(it, "donate_", false);
		}
		it.GetElementByName("info").visible = !done && o.hint_on_co > 0;
	}

	/// <summary>
	/// Buys the objective off: once the price is paid its progress becomes IS_DONATED, and a quest
	/// that this completes is finished as if the last objective had been reached.
	/// </summary>
	private void OnDonate(int n)
	{
		if (q_find != -1 || closing_window)
		{
			return;
		}
		Quest q = quest;
		GameRes price = q.description.objectives[n].price;
		MainGame.player.SpendRes(price, (OnSpendSuccess)delegate
		{
			q.progress[n] = QuestObjective.IS_DONATED;
			Sound.Play(Sound.SND_QUEST_DONATE);
			StatEngine.OnCriSpend(StatEngine.T_SKIP_QUEST_OBJ, price.cri);
			MainGame.player.SetDirty();
			// The price may be paid after the dialog was closed (through the buy bubble).
			bool open = me == this && !closing_window && quest == q;
			if (!q.is_manually_complete_quest && !q.is_finished && q.CheckQuest(MainGame.player))
			{
				q.is_finished = true;
				if (open) Close();
				MainGame.player.quests.FinishQuest(new List<Quest> { q });
			}
			else if (open)
			{
				FillQuestWithCur();
				Refresh();
			}
		});
	}

	/// <summary>
	/// Closes the dialog and points the tutorial arrow at the object the objective needs (at the
	/// shop button when the map has none).
	/// </summary>
	private void OnFind(int n)
	{
		int co_id = quest.description.objectives[n].hint_on_co;
		if (q_find != -1)
		{
			GameGUI.HideTutorialArrowGUI("qfind_" + (q_find + 1));
			q_find = -1;
		}
		Close();
		GameGUI.ShowTutorialArrowOnCOID(co_id);
	}

	/// <summary>
	/// Redraws what changes while the dialog is open: time left, objective progress and whether
	/// the quest can be completed by hand.
	/// </summary>
	protected virtual void Refresh()
	{
		UpdateTime();
		for (int i = 0; i < items.Count; i++)
		{
			FillItem(i);
		}
		ShowBottomButton(quest.is_manually_complete_quest && quest.CheckQuest(MainGame.player));
	}

	private void UpdateTime()
	{
		bool has_timer = quest.description.timer_type != QuestDescription.TIMER_NONE;
		scene.GetElementByName("txt_time").visible = has_timer;
		if (has_timer)
		{
			scene.GetElementByName("txt_time").SetText(GJL.L("QUEST_DLG_TIME_LEFT", GameGUI.FormatTime(quest.time_left)));
		}
	}

	public virtual void ShowBottomButton(bool show)
	{
		scene.GetElementByName("button").visible = scene.GetElementByName("txt_button").visible = show;
	}

	protected virtual void OnBottomButtonPressed()
	{
		TryToCompleteQuest();
	}

	/// <summary>
	/// Completes a manually completed quest whose objectives are met: its special rules are
	/// applied, then it is removed, rewarded and the quest complete dialog is queued.
	/// </summary>
	public virtual void TryToCompleteQuest()
	{
		if (closing_window || !quest.CheckQuest(MainGame.player))
		{
			return;
		}
		Quest q = quest;
		q.OnQuestComplete();
		q.is_finished = true;
		Close();
		MainGame.player.quests.OnQuestFinished(q);
	}

	public virtual GJGUIScene GetItem(int n)
	{
		return items[n];
	}

	/// <summary>
	/// Tutorial: only objective n's find button takes taps, and the dialog cannot be closed until
	/// it is pressed.
	/// </summary>
	public virtual void SetQFindMode(int n)
	{
		q_find = n;
		scene.SetSingleInteractionMode("-");
		for (int i = 0; i < items.Count; i++)
		{
			items[i].SetSingleInteractionMode(i == n ? "info" : "-");
		}
	}

	public static void Update()
	{
		if (!dlg_visible || me == null || me.closing_window)
		{
			return;
		}
		// A quest that expired or was completed meanwhile closes the dialog.
		if (!MainGame.player.quests.quests.Contains(me.quest))
		{
			me.Close();
			return;
		}
		if (GJCommon.current_timestamp != me.last_refresh)
		{
			me.last_refresh = GJCommon.current_timestamp;
			me.Refresh();
		}
	}

	public virtual void OnMouseDown()
	{
		Vector2 p = GJGUIEngine.MousePos();
		mouse_down = use_quest_wheel && new Rect(back.x, back.y, back.width, back.height).Contains(p);
		mouse_down_pos = Input.mousePosition;
		swipe_dx = 0;
	}

	public virtual void OnMouseMove(float x, float y)
	{
		if (mouse_down)
		{
			swipe_dx = x - mouse_down_pos.x;
		}
	}

	/// <summary>
	/// A swipe of three drag thresholds or more steps to the next quest (leftwards) or the
	/// previous one (rightwards).
	/// </summary>
	public virtual void OnMouseUp()
	{
		if (mouse_down && Mathf.Abs(swipe_dx) >= GJMouseInput.MOVE_TRESHOLD * 3)
		{
			SwitchQuest(swipe_dx < 0 ? 1 : -1);
		}
		mouse_down = false;
		swipe_dx = 0;
	}

	protected override void Close()
	{
		if (q_find != -1)
		{
			return;
		}
		base.Close();
	}

	protected override void CloseDone()
	{
		if (scene != null && drawn_reward != null)
		{
			drawn_reward.RestoreDrawOnDialog(scene);
		}
		base.CloseDone();
		items.Clear();
		if (me == this)
		{
			me = null;
			dlg_visible = false;
		}
	}
}
