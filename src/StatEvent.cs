/*
 * Holds one analytics event as a type code plus generic string, int, long and boolean slots,
 * stamped with GJCommon.current_timestamp when built. Each constructor fills a subset of the
 * slots, and the rest keep their default values. ToJSON builds a JSON object by string
 * concatenation: it writes the common fields first, then the fields for the event's type, read
 * from the slots that type uses. It reads MainGame.player, so it must only run while a player
 * exists.
 */
using System;
using UnityEngine;
using ex2D;

[Serializable()]
public class StatEvent
{
	[NonSerialized()]
	public static int T_LEVEL_STATUS = 1;
	[NonSerialized()]
	public static int T_PAYMENT_DONE = 2;
	[NonSerialized()]
	public static int T_PLAYER_INFO = 3;
	[NonSerialized()]
	public static int T_PLAYER_REGISTERED = 4;
	[NonSerialized()]
	public static int T_QUEST_STATUS = 5;
	[NonSerialized()]
	public static int T_SESSION_CLOSED = 6;
	[NonSerialized()]
	public static int T_SESSION_STARTED = 7;
	[NonSerialized()]
	public static int T_SOCIAL_INFO = 8;
	/// <summary>
	/// It has no initializer, so its value is 0, which is the position of "GAME_ATTRIBUTE" in
	/// EVENT_IDS.
	/// </summary>
	[NonSerialized()]
	public static int T_GAME_ATTRIBUTE;

	/// <summary>
	/// Indexed by type code: each T_ value from 0 to 8 is the position of its name here, so
	/// T_QUEST_STATUS 5 gives "QUEST_STATUS".
	/// </summary>
	[NonSerialized()]
	public static string[] EVENT_IDS = new string[]{
		"GAME_ATTRIBUTE",
		"LEVEL_STATUS",
		"PAYMENT_DONE",
		"PLAYER_INFO",
		"PLAYER_REGISTERED",
		"QUEST_STATUS",
		"SESSION_CLOSED",
		"SESSION_STARTED",
		"SOCIAL_INFO",
		
	};

	[NonSerialized()]
	public static string APP = "FableKingdom";
	[NonSerialized()]
	public static string NET = "Android";

	int type;
	string ps1;
	string ps2;
	int pi1;
	int pi2;
	int pi3;
	int pi4;
	int pi5;
	int pl1;
	int pl2;
	bool pb1;
	bool pb2;
	long date;

	public StatEvent(int type, int int1, int int2, int int3, int int4, int int5, long long1, long long2, bool boolean1, bool boolean2, string string1, string string2)
	{
		InitDate();

		this.type = type;
		ps1 = string1;
		ps2 = string2;
		pi1 = int1;
		pi2 = int2;
		pi3 = int3;
		pi4 = int4;
		pi5 = int5;
		pb1 = boolean1;
		pb2 = boolean2;
		// The long arguments are cast to int; in C#'s default unchecked context only their low 32
		// bits are kept.
		pl1 = (int)long1;
		pl2 = (int)long2;
	}

	public StatEvent(int type, int int1, int int2, int int3)
	{
		InitDate();

		this.type = type;
		pi1 = int1;
		pi2 = int2;
		pi3 = int3;
	}

	public StatEvent(int type, int int1, int int2, bool boolean1)
	{
		InitDate();

		this.type = type;
		pi1 = int1;
		pi2 = int2;
		pb1 = boolean1;
	}

	public StatEvent(int type, int int1, int int2, string string1, string string2)
	{
		InitDate();

		this.type = type;
		ps1 = string1;
		ps2 = string2;
		pi1 = int1;
		pi2 = int2;
	}

	void InitDate()
	{
		date = GJCommon.current_timestamp;
	}

	string GetParam1Boolean() {
		return pb1 ? "true" : "false";	
	}
	
	public virtual string ToJSON()
	{
		string json = "{";
		// A type outside 0..8 throws IndexOutOfRangeException at the EVENT_IDS lookup.
		json += 
				"\"type\":\"" + EVENT_IDS[type] + 
				"\", \"app\":\"" + APP + 
				"\", \"net\":\"" + NET + 
				"\", \"date\":" + date + 
				", " +
				"\"login\": \"" + MainGame.player.unique_id + "\", ";
		
		if (type == T_GAME_ATTRIBUTE)
		{
				json += 
						"\"attribute\":\"" + ps1 + 
						"\", \"classificator\":\"" + ps2 + 
						"\", \"value\":" + pi1;
		}
		else if (type == T_LEVEL_STATUS)
		{
				// The tutorial value is read from the player's tutorial_active at serialization
				// time, not from the boolean passed to the constructor.
				json += 
						"\"level\":" + pi1 + 
						", \"tutorial\":" + (MainGame.player.tutorial_active ? "true" : "false");
		}
		else if (type == T_PAYMENT_DONE)
		{
				json += 
						"\"productId\":\"" + ps1 + "\"";
		}
		else if (type == T_PLAYER_INFO)
		{
				// Every player-info field is written as a fixed 0, not taken from the event's
				// slots.
				json += 
						"\"step\":" + 0 + 
						", \"level\":" + 0 + 
						", \"friends\":" + 0 + 
						", \"bucks\":" + 0 + 
						", \"bigBucks\":" + 0;
		}
		else if (type == T_PLAYER_REGISTERED)
		{
				// Registration always reports true, with empty refType and refId.
				json += 
						"\"registered\":" + "true" + 
						", \"refType\":\"" + "" + 
						"\", \"refId\":\"" + "" +
						"\"";
		}
		else if (type == T_QUEST_STATUS)
		{
				json += 
						"\"quest\":\"" + ps1 + 
						"\", \"finished\":" + GetParam1Boolean();
		}
		else if (type == T_SESSION_CLOSED)
		{
				json += 
						"\"duration\":" + pi1;
		}
		else if (type == T_SESSION_STARTED)
		{
				// refType and refId come from the two string slots, which _OnSessionStarted fills
				// from its ref_type and ref_id arguments.
				json += 
						"\"refType\":\"" + ps1 + 
						"\", \"refId\":\"" + ps2 + 
						"\"";
		}
		else if (type == T_SOCIAL_INFO)
		{
				// Every social-info field is written as a fixed 0; the string fields hold the text
				// "0".
				json += 
						"\"gender\":" + 0 + 
						", \"birthdate\":\"" + 0 + 
						"\", \"country\":\"" + 0 + 
						"\", \"city\":\"" + 0 + 
						"\", \"friends\":" + 0;
		}
		
		json += "}";
		
		return json;
	}
}
