/*
 * Runs scripts of GameScriptItem commands that steer the camera, zoom, HUD, fairy, speech bubbles,
 * quests and rewards. GameScriptEngine keeps a queue in running: ExecuteScript appends a script,
 * only the head of the queue is started, and TerminateScript removes a finished script and starts
 * the next one. Each frame GameScriptEngine.Update calls Update on every queued script, but only
 * an active one steps. DoStep feeds items to DoOneStep until one makes the script wait; Update
 * resolves timed and polled waits, and the engine's broadcast methods (Tap, Uncharm, ...) resolve
 * event waits. Queue progress is saved as "id[pos" pairs and restored to the nearest CMD_SAVE
 * checkpoint.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Boo.Lang.Runtime;

[Serializable]
public class GameResVariation
{
	public float chance;
	public int max;
	public int min;
	public int item_id;

	public GameResVariation()
	{
		item_id = -1;
	}

	/// <summary>
	/// Returns a whole number from min to max, both included: with min 2 and max 4, Random.Range
	/// draws from 2 to 4.999999 and Floor gives 2, 3 or 4.
	/// </summary>
	public virtual  int GetValue()
	{
		return (int)Mathf.Floor(UnityEngine.Random.Range((float)min,((float)max + 0.999999f)));
	}

	public virtual  ItemsCount GetItemIdValue()
	{
		// Same draw as GetValue, paired with item_id; item_id stays -1 unless data sets it.
		int itemsCountValue = (int)Mathf.Floor(UnityEngine.Random.Range((float)min,((float)max + 0.999999f)));
		return new ItemsCount(item_id, itemsCountValue);
	}
}

[Serializable]
public partial class GameScript
{
	/// <summary>
	/// Label name to the index in items that CMD_GOTO jumps to.
	/// </summary>
	[SerializeField]
	protected Dictionary<string, int> labels;

	[SerializeField]
	protected List<GameScriptItem> items;

	[SerializeField]
	public int id;

	[NonSerialized]
	protected bool active;

	/// <summary>
	/// Index of the next item to run; DoOneStep has already moved it past the item being waited on.
	/// </summary>
	[NonSerialized]
	public int pos;

	/// <summary>
	/// 0 means not waiting, so the next Update steps on; other values are the STATE_WAITING_* codes
	/// below.
	/// </summary>
	[NonSerialized]
	protected int state;

	/// <summary>
	/// Time in GJCommon.ticks_in_seconds at which a timed wait or a zoom wait ends.
	/// </summary>
	[NonSerialized]
	protected float end_time;

	/// <summary>
	/// Item id that OnTerminate reports as a quest ACT_USE_ITEM objective; -1 reports nothing.
	/// </summary>
	[NonSerialized]
	public int check_item_use_after_end;

	/// <summary>
	/// Name given to the current CMD_WAIT; only text-id waits compare it.
	/// </summary>
	private string cur_waiting_str;

	/// <summary>
	/// These are static fields, not constants, so EVENT_STATES, which is initialised from them,
	/// must stay below them in this class: static initialisers run in textual order, and moved
	/// above they would still read 0.
	/// </summary>
	[NonSerialized]
	private static int STATE_WAITING_TIME = 1;

	[NonSerialized]
	private static int STATE_WAITING_TAP = 2;

	[NonSerialized]
	private static int STATE_WAITING_ENDZOOM = 3;

	[NonSerialized]
	private static int STATE_WAITING_ENDCAMERASLIDE = 4;

	[NonSerialized]
	private static int STATE_WAITING_ENDCINEMATIC = 5;

	[NonSerialized]
	private static int STATE_WAITING_UNCHARM = 6;

	[NonSerialized]
	private static int STATE_WAITING_TEND = 7;

	[NonSerialized]
	private static int STATE_WAITING_FAIRY = 8;

	[NonSerialized]
	private static int STATE_WAITING_BUILD_PLACE = 9;

	[NonSerialized]
	private static int STATE_WAITING_CASTLE = 10;

	[NonSerialized]
	private static int STATE_WAITING_CASTLE_CLOSE = 11;

	[NonSerialized]
	private static int STATE_WAITING_CASTLE_TAX = 12;

	[NonSerialized]
	private static int STATE_WAITING_FADE = 13;

	[NonSerialized]
	private static int STATE_WAITING_TEXT_ID = 14;

	[NonSerialized]
	private static int STATE_WAITING_CO_HINT = 15;

	[NonSerialized]
	private static int STATE_WAITING_BUILD_2 = 16;

	[NonSerialized]
	private static int STATE_WAITING_BUILD_FINISH = 17;

	[NonSerialized]
	private static int STATE_WAITING_BUILD_1 = 18;

	[NonSerialized]
	private static int STATE_WAITING_OPEN_UNCHARM = 19;

	/// <summary>
	/// Static lists shared by all scripts; nothing in this class writes them.
	/// </summary>
	[NonSerialized]
	public static List<int> _error_lines = new List<int>();

	[NonSerialized]
	public static List<string> _error_names = new List<string>();

	public GameScript()
	{
		labels = new Dictionary<string, int>();
		items = new List<GameScriptItem>();
		check_item_use_after_end = -1;
	}

	/// <summary>
	/// Starts from the first item. Unlike OnExecute(int) it keeps check_item_use_after_end, so a
	/// value set before ExecuteScript survives when the script starts at once as the only queued
	/// one.
	/// </summary>
	public virtual  void OnExecute()
	{
		pos = 0;
		active = true;
		state = 0;
	}

	/// <summary>
	/// Starts or resumes at item p; the engine calls this for a new head of the queue and for a
	/// script restored from a save, and it clears check_item_use_after_end.
	/// </summary>
	public virtual  void OnExecute(int p)
	{
		pos = p;
		active = true;
		state = 0;
		check_item_use_after_end = -1;
	}

	public virtual  void OnTerminate()
	{
		active = false;
		state = 0;
		// A script queued again later starts from its first item.
		pos = 0;
		if (check_item_use_after_end != -1)
		{
			MainGame.player.quests.CheckQuestObjective(QuestObjective.ACT_USE_ITEM, check_item_use_after_end);
		}
	}

	private  bool OnlyCharmed(CityObject co)
	{
		return co.is_charmed;
	}

	/// <summary>
	/// Save form "id[pos", e.g. "12[5"; GameScriptEngine.ToGJCode joins these with "?".
	/// </summary>
	public virtual  string ToGJCode()
	{
		return id + "[" + pos;
	}

	/// <summary>
	/// Clamps the saved index to the last item, then walks back to the nearest CMD_SAVE at or
	/// before it, or to 0 if there is none. With items A, SAVE, B, C and a saved index of 3, the
	/// loop stops at index 1, so the save item runs again and the script resumes after it.
	/// </summary>
	public virtual  void SetPosAfterLoad(int n_pos)
	{
		if (n_pos >= items.Count)
		{
			n_pos = items.Count - 1;
		}
		for (int p=n_pos; p > 0; p--)
		{
			if (items[p].command == GameScriptItem.CMD_SAVE)
			{
				break;
			}
			else
			{
				n_pos = p - 1;
			}
		}
		pos = n_pos;
	}

	/// <summary>
	/// Runs items one after another until DoOneStep reports a wait or the end.
	/// </summary>
	private  void DoStep()
	{
		while (DoOneStep())
		{
		}
	}

	public virtual  void OnFadeDone()
	{
		if (state == STATE_WAITING_FADE)
		{
			DoStep();
		}
	}

	/// <summary>
	/// Every handler below is called by the matching GameScriptEngine broadcast for each queued
	/// script; only a script waiting in that exact state steps on.
	/// </summary>
	public virtual  void OnTap()
	{
		if (state == STATE_WAITING_TAP)
		{
			DoStep();
		}
	}

	public virtual  void OnCastleOpened()
	{
		if (state == STATE_WAITING_CASTLE)
		{
			DoStep();
		}
	}

	public virtual  void OnCastleClosed()
	{
		if (state == STATE_WAITING_CASTLE_CLOSE)
		{
			DoStep();
		}
	}

	public virtual  void OnTaxCollected()
	{
		if (state == STATE_WAITING_CASTLE_TAX)
		{
			DoStep();
		}
	}

	public virtual  void OnFairyReached()
	{
		if (state == STATE_WAITING_FAIRY)
		{
			DoStep();
		}
	}

	public virtual  void OnCityObjectHint(int co_id)
	{
		// items[pos - 1] is the CMD_WAIT item being waited on, and its param_i names the city
		// object whose event ends the wait; events for other objects are ignored.
		if ((state == STATE_WAITING_CO_HINT && items[(pos - 1)].param_i == co_id))
		{
			DoStep();
		}
	}

	public virtual  void OnBuildPlace(int co_id)
	{
		if ((state == STATE_WAITING_BUILD_PLACE && items[(pos - 1)].param_i == co_id))
		{
			DoStep();
		}
	}

	public virtual  void OnBuild2(int co_id)
	{
		if ((state == STATE_WAITING_BUILD_2 && items[(pos - 1)].param_i == co_id))
		{
			DoStep();
		}
	}

	public virtual  void OnOpenedUncharm(int co_id)
	{
		if ((state == STATE_WAITING_OPEN_UNCHARM && items[(pos - 1)].param_i == co_id))
		{
			DoStep();
		}
	}

	public virtual  void OnBuildFinish(int co_id)
	{
		if ((state == STATE_WAITING_BUILD_FINISH && items[(pos - 1)].param_i == co_id))
		{
			DoStep();
		}
	}

	public virtual  void OnUncharm(int co_id)
	{
		if ((state == STATE_WAITING_UNCHARM && items[(pos - 1)].param_i == co_id))
		{
			DoStep();
		}
	}

	public virtual  void OnTextIDEvent(string id)
	{
		if ((state == STATE_WAITING_TEXT_ID && cur_waiting_str == id))
		{
			DoStep();
		}
	}

	public virtual  void OnTend(int co_id)
	{
		if ((state == STATE_WAITING_TEND && items[(pos - 1)].param_i == co_id))
		{
			DoStep();
		}
	}

	/// <summary>
	/// Called each frame through GameScriptEngine.Update. Queued scripts that were never started
	/// are inactive and return here, so only the head of the queue runs.
	/// </summary>
	public virtual  void Update()
	{
		if (!active)
		{
			return;
		}
		int cur_state = state;
		if (cur_state == STATE_WAITING_TIME)
		{
			if (GJCommon.ticks_in_seconds >= end_time)
			{
				DoStep();
			}
			return;
		}
		// Event waits do nothing here; only the matching On* handler can end them.
		if (cur_state == STATE_WAITING_TAP
			|| cur_state == STATE_WAITING_TEND
			|| cur_state == STATE_WAITING_UNCHARM
			|| cur_state == STATE_WAITING_BUILD_PLACE
			|| cur_state == STATE_WAITING_CASTLE
			|| cur_state == STATE_WAITING_CASTLE_CLOSE
			|| cur_state == STATE_WAITING_CASTLE_TAX
			|| cur_state == STATE_WAITING_FADE
			|| cur_state == STATE_WAITING_TEXT_ID
			|| cur_state == STATE_WAITING_FAIRY
			|| cur_state == STATE_WAITING_OPEN_UNCHARM
			|| cur_state == STATE_WAITING_CO_HINT
			|| cur_state == STATE_WAITING_BUILD_1
			|| cur_state == STATE_WAITING_BUILD_2
			|| cur_state == STATE_WAITING_BUILD_FINISH)
		{
			return;
		}
		// Camera slides and cinematics report no event and are polled each frame until they stop.
		if (cur_state == STATE_WAITING_ENDCAMERASLIDE)
		{
			if (!GJIsoMouseInput.camera_auto_moving)
			{
				DoStep();
			}
			return;
		}
		if (cur_state == STATE_WAITING_ENDCINEMATIC)
		{
			if (!GameGUI.cinematic_animating && !GameGUI.cinematic_fade_animating)
			{
				DoStep();
			}
			return;
		}
		// Reached with state 0, right after OnExecute, and with STATE_WAITING_ENDZOOM, where
		// DoOneStep itself holds the script until end_time.
		UnityEngine.Debug.Log("GameScript: Waiting default state => DoStep");
		DoStep();
	}

	/// <summary>
	/// Normalises script text before parsing: line breaks and encoded newlines become "\n", tabs
	/// and non-breaking spaces become spaces, and runs of spaces collapse to one.
	/// </summary>
	public static  string PrepareStringForParse(string s)
	{
		s = s.Replace("\r", "\n");
		s = s.Replace("&#xA;", "\n");
		// This is a single pass: "\r\n" becomes "\n\n" and then "\n", but three newlines in a row
		// end up as two.
		s = s.Replace("\n\n", "\n");
		s = s.Replace("\t", " ");
		s = s.Replace("&quot;", "\"");
		// Both replacements turn a non-breaking space, as its two UTF-8 bytes (0xC2 0xA0, read
		// one by one) or as one character, into a plain space, so the space collapse below also
		// removes them.
		s = s.Replace(Convert.ToChar(0xC2).ToString() + Convert.ToChar(160), " ");
		s = s.Replace(Convert.ToChar(160).ToString(), " ");
		// Repeats until no double space is left; one Replace pass turns four spaces into two.
		while (s.IndexOf("  ") != -1)
		{
			s = s.Replace("  ", " ");
		}
		return s;
	}

	/// <summary>
	/// The wait state of each event, in the order of GameScriptItem.EVENTS.
	/// </summary>
	[NonSerialized]
	private static int[] EVENT_STATES = new int[] { STATE_WAITING_ENDZOOM, STATE_WAITING_TAP,
		STATE_WAITING_ENDCAMERASLIDE, STATE_WAITING_ENDCINEMATIC, STATE_WAITING_TEND, STATE_WAITING_UNCHARM,
		STATE_WAITING_FAIRY, STATE_WAITING_BUILD_PLACE, STATE_WAITING_CASTLE, STATE_WAITING_CASTLE_CLOSE,
		STATE_WAITING_CASTLE_TAX, STATE_WAITING_CO_HINT, STATE_WAITING_BUILD_2, STATE_WAITING_BUILD_FINISH,
		STATE_WAITING_OPEN_UNCHARM };

	/// <summary>
	/// Runs items[pos] and moves pos past it. True goes on with the next item at once; false means
	/// the script now waits (state, and end_time for timed waits) or has ended. Ids of city objects
	/// are in param_i (param_i2 != 0: charmed ones only), flags in param_i (0 = off), texts in
	/// param_s/param_s2, seconds, zoom and x, y (use_param2) in param/param2.
	/// </summary>
	private bool DoOneStep()
	{
		// The end of a zoom sends no event: Update polls it here until the zoom time is over.
		if (state == STATE_WAITING_ENDZOOM && GJCommon.ticks_in_seconds < end_time)
		{
			return false;
		}
		state = 0;
		// Past the last item, or jumped there, the script ends; TerminateScript also starts the
		// next queued script, which first steps on a later Update.
		if (pos >= items.Count)
		{
			GameScriptEngine.TerminateScript(this);
			return false;
		}
		GameScriptItem it = items[pos++];
		// An item whose condition fails is skipped.
		if (!IsConditionMet(it))
		{
			return true;
		}
		int c = it.command;
		bool on = it.param_i != 0;
		// A missing label logs an error and falls through to the next item.
		if (c == GameScriptItem.CMD_GOTO)
		{
			if (labels.ContainsKey(it.param_s)) pos = labels[it.param_s];
			else UnityEngine.Debug.LogError("GameScript " + id + ": no label '" + it.param_s + "'");
		}
		else if (c == GameScriptItem.CMD_WAIT)
		{
			if (string.IsNullOrEmpty(it.param_s))
			{
				state = STATE_WAITING_TIME;
				// Timed wait: with param 2.5 at tick time 10, the script resumes in the first
				// Update at or after 12.5.
				end_time = GJCommon.ticks_in_seconds + it.param;
			}
			else
			{
				// A name that is no event is a text id that the GUI reports ("hud", "back", "orders"...).
				int ev = Array.IndexOf(GameScriptItem.EVENTS, it.param_s);
				// end_time is not changed here, so a zoom_end wait uses the time set by the
				// preceding CMD_ZOOM_TO.
				state = ev == -1 ? STATE_WAITING_TEXT_ID : EVENT_STATES[ev];
				cur_waiting_str = it.param_s;
			}
			return false;
		}
		else if (c == GameScriptItem.CMD_FADE_TO_BLACK)
		{
			// param_i picks the fade direction; the script waits until GameScriptEngine.FadeDone.
			GameGUI.StartCinematicFade(on);
			state = STATE_WAITING_FADE;
			return false;
		}
		else if (c == GameScriptItem.CMD_SET_ZOOM)
		{
			GJIsoEngine.SetZoomFactor(it.param);
			// Reads the factor back from GJIsoEngine so mouse input uses the value the engine
			// holds.
			GJIsoMouseInput.me.SetZoom(GJIsoEngine.GetZoomFactor());
		}
		else if (c == GameScriptItem.CMD_ZOOM_TO)
		{
			GJIsoMouseInput.me.StartZoomChange(it.param);
			// The zoom tween runs 1 s (GJIsoMouseInput.ZOOM_TIME); "wait zoom_end" waits for it.
			end_time = GJCommon.ticks_in_seconds + 1;
		}
		else if (c == GameScriptItem.CMD_ENABLE_ZOOM) GJIsoMouseInput.enabled_pinching = on;
		else if (c == GameScriptItem.CMD_ENABLE_DRAG) GJIsoMouseInput.enabled_dragging = on;
		else if (c == GameScriptItem.CMD_MAP_ENABLE) GJIsoMouseInput.map_clicks_enabled = on;
		else if (c == GameScriptItem.CMD_MAP_ONLY) GJIsoMouseInput.map_clicks_only_by_id = it.param_i;
		else if (c == GameScriptItem.CMD_SET_CAMERA_POS || c == GameScriptItem.CMD_SLIDE_CAMERA_TO)
		{
			// use_param2 uses the coordinates param and param2; otherwise a city object is looked
			// up, and if none is found the coordinates are used anyway.
			CityObject co = it.use_param2 ? null : FindCO(it);
			// A slide only starts; a following CMD_WAIT on the slide event holds the script until
			// GJIsoMouseInput.camera_auto_moving is false.
			if (c == GameScriptItem.CMD_SLIDE_CAMERA_TO && co != null) co.ScrollMapToMe(null);
			else if (c == GameScriptItem.CMD_SLIDE_CAMERA_TO) GJIsoMouseInput.CameraAutoMove((int)it.param, (int)it.param2);
			else
			{
				GJScreenCore.SetMainCameraXY(co != null ? (Vector2)co.spr[0].transform.position : new Vector2(it.param, it.param2));
				// Called after the camera is moved directly so mouse input starts from the new
				// camera position.
				GJIsoMouseInput.Init();
			}
		}
		else if (c == GameScriptItem.CMD_CINEMATIC) GameGUI.StartCinematicAnimation(on);
		else if (c == GameScriptItem.CMD_HUD_SHOW)
		{
			if (on) GameGUI.ShowHUD(); else GameGUI.HideHUD();
		}
		else if (c == GameScriptItem.CMD_HUD_ONLY) GameGUI.scene_main.SetSingleInteractionMode(it.param_s);
		else if (c == GameScriptItem.CMD_FAIRY_SHOW) Fairy.Show(it.param_i);
		else if (c == GameScriptItem.CMD_FAIRY_HIDE) Fairy.Hide();
		else if (c == GameScriptItem.CMD_FAIRY_MOVE_TO)
		{
			CityObject co = it.use_param2 ? null : FindCO(it);
			// Moves the fairy to the object's bubble position, lifted by Fairy.ORBITING_Y_SHIFT.
			if (co != null) Fairy.MoveTo(co.bubble_pos.x, co.bubble_pos.y + Fairy.ORBITING_Y_SHIFT);
			else Fairy.MoveTo(it.param, it.param2);
		}
		else if (c == GameScriptItem.CMD_SPEECH_SHOW || c == GameScriptItem.CMD_SPEECH_SHOW_DOWN)
		{
			// Text is localised through GJL.L; the last argument places the bubble low for
			// CMD_SPEECH_SHOW_DOWN.
			new SideFairyBubble(GJL.L(it.param_s), string.Empty, string.Empty, null, c == GameScriptItem.CMD_SPEECH_SHOW_DOWN);
		}
		else if (c == GameScriptItem.CMD_SPEECH_HIDE) SideFairyBubble.CloseAny();
		else if (c == GameScriptItem.CMD_ARROW_CO)
		{
			// Hides the other arrows first, so only this object's arrow is left.
			GameGUI.HideAllTutorialArrows();
			GameGUI.ShowTutorialArrowOnCOID(it.param_i);
		}
		else if (c == GameScriptItem.CMD_ARROW_SHOP_CO) GameGUI.ShowTutorialArrowShop(it.param_i);
		else if (c == GameScriptItem.CMD_ARROW_GUI)
		{
			// An empty name hides every tutorial arrow instead of showing one.
			if (string.IsNullOrEmpty(it.param_s)) GameGUI.HideAllTutorialArrows();
			else GameGUI.ShowTutorialArrowGUI(it.param_s);
		}
		else if (c == GameScriptItem.CMD_SHOP_ONLY) GameGUI.only_build_id = it.param_i;
		else if (c == GameScriptItem.CMD_ORDER_ONLY) OrdersWindow.SetOrderOnlyMode(it.param_i);
		else if (c == GameScriptItem.CMD_NO_CLOSE) GameGUI.close_enabled = false;
		else if (c == GameScriptItem.CMD_NO_CLOSE_OFF) GameGUI.close_enabled = true;
		else if (c == GameScriptItem.CMD_GIVE_QUEST)
		{
			// Adding a quest does not redraw the bar (CheckTriggerQuest redraws it itself).
			MainGame.player.quests.AddQuestByID(it.param_i);
			QuestBar.Redraw();
		}
		else if (c == GameScriptItem.CMD_GIVE_ITEM) MainGame.player.AddRes(new GameRes(it.param_i, it.param_i2));
		else if (c == GameScriptItem.CMD_CHANGE_CO) MainGame.player.GetCurrentMap().ChangeCO(it.param_s);
		else if (c == GameScriptItem.CMD_SHOW_BACK)
		{
			if (string.IsNullOrEmpty(it.param_s)) BackgroundPicture.Hide();
			else new BackgroundPicture(it.param_s);
		}
		else if (c == GameScriptItem.CMD_BACK_MASKOT) BackgroundPicture.DoShowMaskot(it.param_s);
		else if (c == GameScriptItem.CMD_BACK_TEXT) BackgroundPicture.DoSetText(GJL.L(it.param_s));
		else if (c == GameScriptItem.CMD_MASKOT) MaskotWindow.OpenWindow(it.param_i, it.param_s, it.param_s2);
		else if (c == GameScriptItem.CMD_SIMPLE_WINDOW) new SimpleWindow(GJL.L(it.param_s), GJL.L(it.param_s2), string.Empty, null);
		else if (c == GameScriptItem.CMD_SAVE) MainGame.player.SetDirty();
		else if (c == GameScriptItem.CMD_END_TUTORIAL)
		{
			MainGame.player.tutorial_active = false;
			MainGame.player.SetDirty();
		}
		else if (c == GameScriptItem.CMD_TAPJOY_TRIGGER) MainGame.OnTutorialEndTrigger();
		else UnityEngine.Debug.LogError("GameScript " + id + ": unknown command " + it);
		// Every command that does not wait goes straight on to the next item.
		return true;
	}

	/// <summary>
	/// COND_QUEST_COMPLETE reads IsQuestComplete(param_1), COND_QUEST_PROGRESS
	/// IsQuestObjectiveComplete(param_1, param_2), as 1 or 0 compared with condition_need.
	/// </summary>
	private bool IsConditionMet(GameScriptItem it)
	{
		// Condition 0 means the item always runs.
		if (it.condition == 0)
		{
			return true;
		}
		PlayerQuests q = MainGame.player.quests;
		int quest_id = (int)it.condition_param_1;
		// Any condition other than COND_QUEST_COMPLETE takes the objective path.
		bool b = it.condition == GameScriptItem.COND_QUEST_COMPLETE ? q.IsQuestComplete(quest_id) : q.IsQuestObjectiveComplete(quest_id, (int)it.condition_param_2);
		float v = b ? 1 : 0;
		int sign = it.condition_sign;
		// For example, with sign EQUAL and need 1 the item runs only when the check holds; any
		// sign that is not EQUAL, NOT_EQUAL or MORE counts as less-than.
		if (sign == GameScriptItem.COND_SIGN_EQUAL) return v == it.condition_need;
		if (sign == GameScriptItem.COND_SIGN_NOT_EQUAL) return v != it.condition_need;
		if (sign == GameScriptItem.COND_SIGN_MORE) return v > it.condition_need;
		return v < it.condition_need;
	}

	/// <summary>
	/// The city object with id param_i nearest the camera; charmed ones only when param_i2 != 0.
	/// </summary>
	private CityObject FindCO(GameScriptItem it)
	{
		// An unknown id is logged, and callers then use the coordinates in param and param2.
		CityObject co = MainGame.player.GetCurrentMap().FindObjectOfType(CityObject.T_ANY_TYPE, it.param_i, it.param_i2 != 0 ? new OnlyCharmedCondition(this) : null);
		if (co == null)
		{
			UnityEngine.Debug.LogError("GameScript " + id + ": no city object id = " + it.param_i);
		}
		return co;
	}

	/// <summary>
	/// OnlyCharmed as the special condition of PlayerMap.FindObjectOfType.
	/// </summary>
	private class OnlyCharmedCondition : Boo.Lang.ICallable
	{
		private readonly GameScript script;

		public OnlyCharmedCondition(GameScript script)
		{
			this.script = script;
		}

		public object Call(object[] args)
		{
			// Called once per candidate object by FindObjectOfType.
			return script.OnlyCharmed(args[0] as CityObject);
		}
	}
}

[Serializable]
public class GameScriptEngine
{
	[NonSerialized]
	public static List<GameScript> running = new List<GameScript>();

	public  static void Update()
	{
		for (int n=0; n < GameScriptEngine.running.Count; n++)
		{
			GameScriptEngine.running[n].Update();
		}
	}

	/// <summary>
	/// E.g. scripts 3 at pos 4 and 9 at pos 0 give "3[4?9[0"; an empty queue gives an empty string.
	/// </summary>
	public  static string ToGJCode()
	{
		string o = string.Empty;
		for (int n=0; n < GameScriptEngine.running.Count; n++)
		{
			if (n != 0)
			{
				o = RuntimeServices.op_Addition(o, "?");
			}
			o = RuntimeServices.op_Addition(o, GameScriptEngine.running[n].ToGJCode());
		}
		return o;
	}

	/// <summary>
	/// Appends the saved scripts to running in saved order, each moved back to its checkpoint, and
	/// starts only the first. Empty entries, such as the one from an empty string, are skipped; an
	/// entry without "[" is logged.
	/// </summary>
	public  static void FromGJCode(string s)
	{
		string[] entries = s.Split(new char[] {"?"[0]});
		GameScript scr = default(GameScript);
		int id = default(int);
		string[] pos_pair = default(string[]);
		int index = 0;
		int count = entries.Length;
		while (index < count)
		{
			if (entries[index].Length == 0)
			{
				index += 1;
				continue;
			}
			pos_pair = entries[index].Split(new char[] {"["[0]});
			if (pos_pair.Length < 2)
			{
				UnityEngine.Debug.LogError(RuntimeServices.op_Addition("GameScriptEngine.FromGJCode error: ", entries[index]));
			}
			else
			{
				id = int.Parse(pos_pair[0]);
				// A script id that the game data no longer holds is logged and skipped. int.Parse
				// throws on non-numeric text.
				scr = GetScriptByID(id);
				if (scr == null)
				{
					UnityEngine.Debug.LogError(RuntimeServices.op_Addition("GameScriptEngine.FromGJCode: no script id = ", id));
					index += 1;
					continue;
				}
				scr.SetPosAfterLoad(int.Parse(pos_pair[1]));
				GameScriptEngine.running.Add(scr);
			}
			index += 1;
		}
		if (GameScriptEngine.running.Count > 0)
		{
			// OnExecute(pos) keeps the restored checkpoint instead of starting at 0.
			GameScriptEngine.running[0].OnExecute(GameScriptEngine.running[0].pos);
		}
	}

	public  static void FadeDone()
	{
		for (int n=0; n < GameScriptEngine.running.Count; n++)
		{
			GameScriptEngine.running[n].OnFadeDone();
		}
	}

	/// <summary>
	/// Each broadcast goes to every queued script; the state check in each handler lets only a
	/// script waiting on this event react.
	/// </summary>
	public  static void Tap()
	{
		for (int n=0; n < GameScriptEngine.running.Count; n++)
		{
			GameScriptEngine.running[n].OnTap();
		}
	}

	public  static void TextIDEvent(string id)
	{
		for (int n=0; n < GameScriptEngine.running.Count; n++)
		{
			GameScriptEngine.running[n].OnTextIDEvent(id);
		}
	}

	public  static void FairyReached()
	{
		for (int n=0; n < GameScriptEngine.running.Count; n++)
		{
			GameScriptEngine.running[n].OnFairyReached();
		}
	}

	public  static void Uncharm(int co_id)
	{
		for (int n=0; n < GameScriptEngine.running.Count; n++)
		{
			GameScriptEngine.running[n].OnUncharm(co_id);
		}
	}

	public  static void BuildPlace(int co_id)
	{
		for (int n=0; n < GameScriptEngine.running.Count; n++)
		{
			GameScriptEngine.running[n].OnBuildPlace(co_id);
		}
	}

	public  static void Build2(int co_id)
	{
		for (int n=0; n < GameScriptEngine.running.Count; n++)
		{
			GameScriptEngine.running[n].OnBuild2(co_id);
		}
	}

	public  static void BuildFinish(int co_id)
	{
		for (int n=0; n < GameScriptEngine.running.Count; n++)
		{
			GameScriptEngine.running[n].OnBuildFinish(co_id);
		}
	}

	public  static void OpenedUncharm(int co_id)
	{
		for (int n=0; n < GameScriptEngine.running.Count; n++)
		{
			GameScriptEngine.running[n].OnOpenedUncharm(co_id);
		}
	}

	public  static void CityObjectHint(int co_id)
	{
		for (int n=0; n < GameScriptEngine.running.Count; n++)
		{
			GameScriptEngine.running[n].OnCityObjectHint(co_id);
		}
	}

	public  static void CastleOpened()
	{
		for (int n=0; n < GameScriptEngine.running.Count; n++)
		{
			GameScriptEngine.running[n].OnCastleOpened();
		}
	}

	public  static void CastleClosed()
	{
		for (int n=0; n < GameScriptEngine.running.Count; n++)
		{
			GameScriptEngine.running[n].OnCastleClosed();
		}
	}

	public  static void TaxCollected()
	{
		for (int n=0; n < GameScriptEngine.running.Count; n++)
		{
			GameScriptEngine.running[n].OnTaxCollected();
		}
	}

	public  static void Tend(int co_id)
	{
		// Tending is reported to quests first, whether or not a script waits on it.
		MainGame.player.quests.CheckQuestObjective(QuestObjective.ACT_TEND_CO, co_id);
		for (int n=0; n < GameScriptEngine.running.Count; n++)
		{
			GameScriptEngine.running[n].OnTend(co_id);
		}
	}

	public  static void TerminateScript(GameScript script)
	{
		UnityEngine.Debug.Log(RuntimeServices.op_Addition("TerminateScript ", script));
		script.OnTerminate();
		// After removal, the new head of the queue starts at its pos: 0, or the checkpoint of a
		// script restored from a save.
		GameScriptEngine.running.Remove(script);
		if (GameScriptEngine.running.Count > 0)
		{
			GameScriptEngine.running[0].OnExecute(GameScriptEngine.running[0].pos);
		}
	}

	public  static GameScript GetScriptByID(int id)
	{
		// script_ids and scripts are parallel lists: the id's index in one picks the script in the
		// other.
		int index = MainGame.game_data.script_ids.IndexOf(id);
		if (index != -1)
		{
			return MainGame.game_data.scripts[index];
		}
		else
		{
			return null;
		}
	}

	public  static GameScript ExecuteScriptByID(int id)
	{
		UnityEngine.Debug.Log(RuntimeServices.op_Addition(RuntimeServices.op_Addition("ExecuteScriptByID(", id), ")"));
		GameScript scr = GetScriptByID(id);
		if (scr == null)
		{
			UnityEngine.Debug.LogError("Script not found!");
			return null;
		}
		ExecuteScript(scr);
		return scr;
	}

	public  static void ExecuteScript(GameScript script)
	{
		UnityEngine.Debug.Log(RuntimeServices.op_Addition("ExecuteScript ", script));
		if (script == null)
		{
			UnityEngine.Debug.LogError("ExecuteScript script is null");
			return;
		}
		// A script queued behind others waits inactive until TerminateScript makes it the head.
		GameScriptEngine.running.Add(script);
		if (GameScriptEngine.running.Count == 1)
		{
			script.OnExecute();
		}
	}
}
