/*
 * Queues gameplay analytics events in a shared list and posts them as one JSON array to a stats
 * server, and also starts and ends Flurry sessions. Each static entry point works through the
 * instance held in me, which the constructor sets, and does nothing when no instance exists.
 * Player, quest, level and payment recorders flush at once. Spend and session events stay queued
 * until a later flush. DoFlushStats sends one request at a time, so a flush made while a request
 * is running leaves the events queued for the next call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ex2D;

[Serializable()]
public class StatEngine
{
	[NonSerialized()]
	public static StatEngine me;
	[NonSerialized()]
	static private string URL = "http://collect.stats.example:8080/batch/";
	List<StatEvent> events;
	StatEvent player_info;
	[NonSerialized()]
	public static int T_FASTEN_BUILDING = 1;
	[NonSerialized()]
	public static int T_FASTEN_ORDER = 2;
	[NonSerialized()]
	public static int T_BUY_RESOURSES = 3;
	[NonSerialized()]
	public static int T_FASTEN_UPGRADING = 4;
	[NonSerialized()]
	public static int T_SKIP_QUEST_OBJ = 5;
	[NonSerialized()]
	public static int T_BUY_SHOP = 6;
	[NonSerialized()]
	private static string FLURRY_APP_ID = "YOUR_FLURRY_API_KEY";
	int session_start_time;
	WWW www;
	bool session_opened;
	[NonSerialized()]
	public static int temp_price;

	public StatEngine()
	{
		events = new List<StatEvent>();
		// The most recently constructed instance becomes the target of every static recorder.
		me = this;
	}

	public static void FlushStats()
	{
		if (me == null)
			return;

		me.DoFlushStats();
	}

	public static void OnCriSpend(int spend_type, int amount)
	{
		// The spend type becomes the classificator text and the amount becomes the value; do_flush
		// false leaves the event queued.
		OnGameAttribute("cri_spend", spend_type + "", amount, false);
		temp_price = 0;
	}

	public static void OnCriSpend(int spend_type, GameRes amount)
	{
		// A zero cri amount records nothing.
		if (amount.cri == 0) return;
		OnCriSpend(spend_type, amount.cri);
	}

	void DoFlushStats()
	{
		// If the previous request is still running, events stay queued for a later call.
		if ((www != null) && !www.isDone)
			return;

		// ToJSON writes MainGame.player.unique_id into every event, so nothing is sent until that
		// id exists.
		if ((MainGame.player == null) || (MainGame.player.unique_id == null))
			return;

		if (events.Count == 0)
			return;

		string stats = "[";

		if (player_info != null)
		{
			stats += player_info.ToJSON();
			if (events.Count > 0)
				stats += ",\n";
		}

		for (int i = 0; i < events.Count; i++)
		{
			StatEvent e = events[i];
			stats += e.ToJSON();
			if (i < events.Count - 1)
				stats += ",\n";
		}

		stats += "]";
		// The queue is cleared as soon as the body is built, so these events are not included
		// again by a later flush.
		events.Clear();

		var form = new WWWForm ();
		form.AddField ("json", stats);

		// The form is used only for its headers: the body sent is the raw JSON bytes from
		// GJCommon.StringToByteArray, and Content-Type is replaced with application/json.
		Hashtable headers = form.headers;
		headers ["Content-Type"] = "application/json";

		www = new WWW (
			URL, 
			GJCommon.StringToByteArray (stats), 
			headers
		);

		Debug.Log("Sending stats:\n" + stats);
	}

	public static void OnShopOpened()
	{
	}

	public static void OnShopClosed()
	{
	}

	public static void OnRefWindowOpened()
	{
	}

	public static void OnRefWindowClosed()
	{
	}

	public static void OnPlayerCreated()
	{
		if (me == null) return;
		me.events.Add(new StatEvent(StatEvent.T_PLAYER_REGISTERED, 0, 0, false));
		FlushStats();
	}

	public virtual void SetPlayerInfo(Player player)
	{
	}

	public static void OnGameAttribute(string attr, string classificator, int value, bool do_flush)
	{
		if (me == null) return;
		me.events.Add(new StatEvent(StatEvent.T_GAME_ATTRIBUTE, value, 0, attr, classificator));
		if (do_flush)
			FlushStats();
	}

	public static void OnSessionClosed()
	{
		_OnSessionClosed();
	}

	public static void OnSessionStarted()
	{
		// The start event is queued before the player check, so it is recorded even when the
		// player is missing.
		_OnSessionStarted(0, "", "");
		if (MainGame.player == null)
		{
			Debug.LogError("player is null at session start");
			return;
		} 
		Debug.Log ("Init flurry");
		try {
			FlurryAndroid.setUserID(MainGame.player.unique_id);
			FlurryAndroid.onStartSession(FLURRY_APP_ID, false, false);
			// Flurry continues the same session if the app returns within 3*60*1000 = 180000 ms,
			// that is three minutes.
			FlurryAndroid.setContinueSessionMillis(3*60 * 1000);
		} catch (Exception e) {
			Debug.LogError ("Flurry init error: " + e);
		}
		Debug.Log ("End init flurry");
	}

	public static void OnSessionPaused()
	{
		if (MainGame.player == null)
			return;

		_OnSessionClosed();
	}

	public static void OnSessionUnpaused()
	{
		if (MainGame.player == null)
			return;

		_OnSessionStarted(0, "", "");
	}

	static void _OnSessionClosed()
	{
		if (me == null) return;
		// Closing without an open session does nothing, so repeated pauses queue only one close
		// event.
		if (!me.session_opened)
			return;

		// For example, a session started at 1000 and closed at 1090 gives a duration of 90; a
		// negative difference is clamped to 0.
		int duration = GJCommon.current_timestamp - me.session_start_time;
		if (duration < 0)
			duration = 0;

		me.events.Add(new StatEvent(StatEvent.T_SESSION_CLOSED, duration, 0, 0));
		
		me.session_opened = false;
		
		FlurryAndroid.onEndSession();
	}

	public static void _OnSessionStarted(int addr, string ref_type, string ref_id)
	{
		if (me == null) return;

		// Repeated starts or unpauses while a session is open neither queue another start event
		// nor reset the start time.
		if (me.session_opened)
			return;

		me.events.Add(new StatEvent(StatEvent.T_SESSION_STARTED, addr, 0, ref_type, ref_id));
		me.session_start_time = GJCommon.current_timestamp;
		me.session_opened = true;
		FlurryAndroid.onStartSession(FLURRY_APP_ID, false, false);
	}

	public static void OnQuestStatus(int quest_id, bool finished)
	{
		if (me == null) return;
		
		// The quest id goes into the first string slot as text, and the finished flag goes into
		// the first boolean slot.
		me.events.Add(new StatEvent(StatEvent.T_QUEST_STATUS, 0, 0, 0, 0, 0, 0, 0, finished, false, quest_id+"", ""));
		FlushStats();
	}

    public static void OnLevelStatus(int level, bool tutorial)
    {
        if (me == null) return;

        me.events.Add(new StatEvent(StatEvent.T_LEVEL_STATUS, level, 0, tutorial));
        FlushStats();
    }

    public static void OnPaymentDone(string prod_id)
    {
        if (me == null) return;

        me.events.Add(new StatEvent(StatEvent.T_PAYMENT_DONE, 0, 0, prod_id, ""));
        FlushStats();
    }
}
