/*
 * Models one game condition and the quests waiting on it. The conditions are reaching a player
 * level, holding coins, food or a number of items, owning buildings, or having taken or finished a
 * quest. A trigger is built from text such as "bld,12,2:5": the type word is looked up in
 * TRIGGER_TYPES, and the rest is parsed into an object id and an inclusive amount range.
 * CheckState reads the matching value from MainGame.player and assigns is_on, and the setter
 * passes linked_quest to the player's quest list only when the trigger turns on. Reading is_on
 * re-runs that check first, and ToGJCode and FromGJCode save and restore the defining fields and
 * state as a brace-separated string without the quest links.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Boo.Lang.Runtime;

[System.Serializable]
public class GameTrigger
{
    /// <summary>
    /// Type ids are indexes into TRIGGER_TYPES, so TR_HAVE_COINS = 2 pairs with "coins".
    /// </summary>
    [NonSerialized]
    static public int TR_PLAYER_LEVEL= 1; 
		
    [NonSerialized]
    static public int TR_HAVE_COINS= 2; 
		
    [NonSerialized]
    static public int TR_HAVE_FOOD= 3; 
		
    [NonSerialized]
    static public int TR_HAVE_ITEM= 4; 
		
    [NonSerialized]
    static public int TR_HAVE_BUILDING= 5; 
		
    [NonSerialized]
    public static int TR_HAVE_REWARD= 6; 
		
    [NonSerialized]
    static public int TR_QUEST_TAKEN= 7; 
		
    [NonSerialized]
    static public int TR_QUEST_COMPLETE= 8; 
		
    [NonSerialized]
    static public int TR_TIME_SPENT= 9; 
		
    /// <summary>
    /// Type words in id order. Slot 0 is empty so that the TR_* values 1 to 9 line up with their
    /// words. As a result, an empty type word matches slot 0, which none of InitTriger's branches
    /// handles.
    /// </summary>
    [NonSerialized]
    public static string[] TRIGGER_TYPES= new string[]{
        string.Empty,
        "lvl",
        "coins",
        "food",
        "item",
        "bld",
        "rew",
        "q",
        "qdone",
        "time"
    }; 	


    /// <summary>
    /// Ids of quests that depend on this trigger, handed to the player's quest list when the
    /// trigger turns on. They are not part of the saved code.
    /// </summary>
    public List<int> linked_quest;
		
    /// <summary>
    /// Index into TRIGGER_TYPES, or -1 when unset or unknown.
    /// </summary>
    public int type; 
		
    /// <summary>
    /// Item, building or quest id, depending on type. CheckState does not read it for level, coins
    /// or food checks.
    /// </summary>
    public int obj_id; 
		
    /// <summary>
    /// Together with amount_max, this forms an inclusive range that the measured value must fall
    /// in. An amount_max of -1 means no upper bound, so the defaults of 1 and -1 mean "at least
    /// one".
    /// </summary>
    public int amount_min; 
		
    public int amount_max; 
		
    /// <summary>
    /// Current amount, carried through the GJ code as it is saved and restored.
    /// </summary>
    private int _amount_cur; 
		
    /// <summary>
    /// Backing value of is_on. Only FromGJCode writes it directly, so that loading does not fire
    /// quest checks.
    /// </summary>
    private bool _trigger_on; 
		
    private bool initialized;

    public GameTrigger()
    {
        // initialized is always false on a new object, so this early return is never taken and the
        // defaults are always applied.
        if ( initialized )
        {
            return;
        }
        linked_quest = new List<int>();
        type = - 1;
        amount_min = 1;
        amount_max = - 1;
				
        initialized = true;
    }
	
    /// <summary>
    /// Takes "type,description" and splits at the first comma only, so "bld,12,2:5" passes "bld"
    /// and "12,2:5" on. Without a comma it logs an error and keeps the defaults, which leaves type
    /// at -1.
    /// </summary>
    public GameTrigger( string trigger )
    {
        if ( !initialized )
        {
            linked_quest = new List<int>();
            type = - 1;
            amount_min = 1;
            amount_max = - 1;
            initialized = true;
        }
        int sep_pos = trigger.IndexOf(",");
        if ( sep_pos == - 1 )
        {
            Debug.LogError(RuntimeServices.op_Addition(RuntimeServices.op_Addition("GameTrigger constructor: syntax error in parameter \'", trigger), "\'!"));
            return;
        }
        InitTriger(trigger.Substring(0, sep_pos), trigger.Substring(sep_pos + 1));
    }
	
    /// <summary>
    /// Same setup as the single-string form, with the type and description already separated.
    /// </summary>
    public GameTrigger( string trigger_type ,  string trigger_desc )
    {
        if ( !initialized )
        {
            linked_quest = new List<int>();
            type = - 1;
            amount_min = 1;
            amount_max = - 1;
            initialized = true;
        }
        InitTriger(trigger_type, trigger_desc);
    }

	/// <summary>
	/// Measures the player's current value for this type and turns the trigger on when that value
	/// lies in amount_min to amount_max. Quest types yield 1 or 0, so with the default minimum of 1
	/// they turn on once the quest is taken or done. Types with no branch here, including reward
	/// and time, measure as 0. For example, a level trigger with range 5..-1 and a player at level
	/// 7 passes 7 &gt;= 5 with no upper bound, so is_on becomes true.
	/// </summary>
	public virtual  void  CheckState()
	{
	    int cur_state= 0;
	    int cur_type = type;
	    if ( cur_type == TR_PLAYER_LEVEL )
	    {
	        // игрока ждут
	        cur_state = MainGame.player.level;
	    }
	    else
	      {
	        if ( cur_type == TR_HAVE_COINS )
	        {
	            // игрок должен накопить денег
	            cur_state = MainGame.player.coins;
	        }
	        else
	          {
	            if ( cur_type == TR_HAVE_FOOD )
	            {
	                // игрок должен накопить еды
	                cur_state = MainGame.player.food;
	            }
	            else
	              {
	                if ( cur_type == TR_HAVE_ITEM )
	                {
	                    // игрок должен заиметь определенное количество предметов
	                    cur_state = MainGame.player.resources.GetItemsCount(obj_id);
	                }
	                else
	                  {
	                    if ( cur_type == TR_HAVE_BUILDING )
	                    {
	                        // Counts objects with this id on the map returned by GetCurrentMap.
	                        cur_state = MainGame.player.GetCurrentMap().GetObjectCountOnMap(obj_id);
	                    }
	                    else
	                      {
	                        if ( cur_type == TR_HAVE_REWARD )
	                        {
	                        }
	                        else
	                          {
	                            if ( cur_type == TR_QUEST_TAKEN )
	                            {
	                                cur_state = (MainGame.player.quests.QuestIsAlreadyTake(obj_id)) ? 1 : 0;
	                            }
	                            else
	                              {
	                                if ( cur_type == TR_QUEST_COMPLETE )
	                                {
	                                    cur_state = (MainGame.player.quests.quest_done.Contains(obj_id)) ? 1 : 0;
	                                }
	                              }
	                          }
	                      }
	                  }
	              }
	          }
	    }
	    // Assigns through the setter rather than _trigger_on, so an off-to-on change notifies
	    // linked quests. The setter never reads is_on, so this causes no recursion.
	    is_on = (cur_state >= amount_min) && (amount_max == - 1 || cur_state <= amount_max);
	}

    /// <summary>
    /// This is the identity used to share one trigger between quests: type, object and amount range
    /// must all match. Links, current amount and on state are ignored.
    /// </summary>
    public virtual  bool  IsEqualTo( GameTrigger trigger )
    {
        return (
            type == trigger.type) && (obj_id == trigger.obj_id) && (
            amount_min == trigger.amount_min) && (
            amount_max == trigger.amount_max);
    }
	
    /// <summary>
    /// Matches by type, and an obj_id of -1 acts as a wildcard for any object; amounts are not
    /// compared. CheckGameTrigger(type) relies on the wildcard to re-check every trigger of a type.
    /// </summary>
    public virtual  bool  IsEqualTo( int type ,  int obj_id )
    {
        return ((this.type == type) && (
            obj_id == - 1 || this.obj_id == obj_id));
    }

	// создает копию, не затрагивает список линков
	public virtual  GameTrigger Clone()
	{
	    // The copy gets its own empty linked_quest list from the default constructor, an off state
	    // and a zero current amount.
	    GameTrigger copy= new GameTrigger();
	    copy.obj_id = obj_id;
	    copy.amount_max = amount_max;
	    copy.amount_min = amount_min;
	    copy.type = type;
	    return copy;
	}
	
	protected virtual  void  InitTriger( string trigger_type ,  string trigger_desc )
	{
	    // Reset first so that an unmatched word leaves -1 rather than an earlier type.
	    type = - 1;
	    {
	        for ( int i = 0; i < TRIGGER_TYPES.Length; i++ )
	        {
	            if ( trigger_type == TRIGGER_TYPES[i] )
	            {
	                type = i;
	                break;
	            }
	        }
	    }
	    string[] param_strs= trigger_desc.Split(new char[] {','});
	    // The empty-description test runs before the type test, so an unknown type with no
	    // parameters is reported here rather than as "not found".
	    if ( param_strs.Length == 0 || trigger_desc.Length == 0 )
	    {
	        Debug.LogError(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition("GameTrigger \'", trigger_type), "\' creation failed! No parameters: "), trigger_desc));
	        return;
	    }
	    // int.Parse throws on text that is not a whole number or does not fit an int, and the
	    // catch below logs it. Fields set before the throw keep their new values, so "bld" with
	    // "x" leaves type at 5 and obj_id unchanged.
	    try
	    {
	        int cur_type = type;
	        if ( cur_type == - 1 )
	        {
	            Debug.LogError(RuntimeServices.op_Addition(RuntimeServices.op_Addition("GameTrigger creation failed! Trigger type \'", trigger_type), "\' not found."));
	            return;
	        }
	        else
	          {
	            // Level, coins and food triggers take only an amount in the first field, for
	            // example "lvl,5:10". Any further fields are ignored.
	            if ( cur_type == TR_PLAYER_LEVEL )
	            {
	                ParseAmountFromString(param_strs[0]);
	                return;
	            }
	            else
	              {
	                if ( cur_type == TR_HAVE_COINS )
	                {
	                    ParseAmountFromString(param_strs[0]);
	                    return;
	                }
	                else
	                  {
	                    if ( cur_type == TR_HAVE_FOOD )
	                    {
	                        ParseAmountFromString(param_strs[0]);
	                        return;
	                    }
	                    else
	                      {
	                        if ( cur_type == TR_HAVE_BUILDING )
	                        {
	                            // Building and item triggers take an id and an optional amount:
	                            // "12" means at least one, and "12,3" means at least three. Fields
	                            // after the second are ignored.
	                            obj_id = int.Parse(param_strs[0]);
	                            if ( param_strs.Length == 1 )
	                            {
	                                amount_min = 1;
	                                amount_max = - 1;
	                            }
	                            else
	                            {
	                                ParseAmountFromString(param_strs[1]);
	                            }
	                            return;
	                        }
	                        else
	                          {
	                            if ( cur_type == TR_HAVE_ITEM )
	                            {
	                                obj_id = int.Parse(param_strs[0]);
	                                if ( param_strs.Length == 1 )
	                                {
	                                    amount_min = 1;
	                                    amount_max = - 1;
	                                }
	                                else
	                                {
	                                    ParseAmountFromString(param_strs[1]);
	                                }
	                                return;
	                            }
	                            else
	                              {
	                                // Reward and quest triggers read only an id. The amount range
	                                // keeps the values it already had, which are 1 and -1 after
	                                // construction.
	                                if ( cur_type == TR_HAVE_REWARD )
	                                {
	                                    obj_id = int.Parse(param_strs[0]);
	                                    return;
	                                }
	                                else
	                                  {
	                                    if ( cur_type == TR_QUEST_COMPLETE )
	                                    {
	                                        obj_id = int.Parse(param_strs[0]);
	                                        return;
	                                    }
	                                    else
	                                      {
	                                        if ( cur_type == TR_QUEST_TAKEN )
	                                        {
	                                            obj_id = int.Parse(param_strs[0]);
	                                            return;
	                                        }
	                                        else
	                                          {
	                                            // Time triggers take an amount in the first field,
	                                            // just like level, coins and food.
	                                            if ( cur_type == TR_TIME_SPENT )
	                                            {
	                                                ParseAmountFromString(param_strs[0]);
	                                                return;
	                                            }
	                                            else
	                                            {
	                                              // Type 0, matched by an empty type word, ends here
	                                              // with nothing parsed.
	                                              return;
	                                            }
	                                          }
	                                      }
	                                  }
	                              }
	                          }
	                      }
	                  }
	              }
	          }
	    }
	    catch ( Exception )
	    {
	        Debug.LogError(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition("GameTrigger \'", trigger_type), "\' creation failed! Syntax error in parameters: "), trigger_desc));
	        return;
	    }
	}

	// разбираем amount строку:
	// trigger,%amount%,...
	// %amount% - либо "%amount_min%:%amount_max%", либо "%amount_min%"
	private void  ParseAmountFromString( string s )
	{
	    // Parses the amount range: "5" gives min 5 and max -1, "2:7" gives 2 and 7, and "1:2:3" is
	    // rejected with a log and changes nothing. Errors are caught here, so they never reach
	    // InitTriger's catch. InitTriger calls this only after the type was found, so
	    // TRIGGER_TYPES[type] in the messages is a valid index.
	    try
	    {
	        string[] amount_strs= s.Split(new char[] {':'});
	        if ( amount_strs.Length == 0 || amount_strs.Length > 2 )
	        {
	            Debug.LogError(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition("GameTrigger \'", TRIGGER_TYPES[type]), "\' creation failed! Syntax error in amount: "), s));
	            return;
	        }
	        amount_min = int.Parse(amount_strs[0]);
	        // min is assigned before max is parsed, so "4:x" sets min to 4 and then fails, leaving
	        // max as it was.
	        amount_max = (amount_strs.Length != 1) ? int.Parse(amount_strs[1]) : - 1;
	    }
	    catch ( Exception e )
	    {
	        Debug.LogError(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition("GameTrigger \'", TRIGGER_TYPES[type]), "\' creation failed! Syntax error in amount: "), s), "\n"), e));
	        return;
	    }
	}
	
	/// <summary>
	/// Reading re-evaluates the state first, so the value reflects the player at that moment. The
	/// read may itself fire the linked-quest check.
	/// </summary>
	public virtual  bool is_on
	{
		get
		{
			// проверяем состояния триггера при доступе
			// потому что иногда события периода меняются прямо под носом у слежки
			CheckState();
			return _trigger_on;
		}
		set
		{
			// Only an off-to-on transition notifies quests. Turning off, or staying on, does
			// nothing more.
			bool old_state= _trigger_on;
			_trigger_on = value;
			// если ну наш взгляд триггер активировался
			// то проверяем все квесты, возможно их можно взять или все готово
			if ( _trigger_on && !old_state )
			{
				CheckLinkedToTrigerOnEvents();
			}
		}
	}
	
	/// <summary>
	/// Hands the linked quest ids to the player's quest list so it can re-check them.
	/// </summary>
	public virtual  void  CheckLinkedToTrigerOnEvents()
	{
		
			MainGame.player.quests.CheckTriggerQuest(linked_quest);
	}

    // trigger encoding:
    // %dec byte trigger_type%{%dec short 127 trigger_object%{%dec short 127 trigger_amount_min%{%dec short 127 trigger_amount_max%{%dec short 127 trigger_amount_current%{%0 or 1 trigger_on%
    public virtual  string  ToGJCode()
    {
        // For example, type 5, obj_id 12, range 2..-1, current amount 0 and on gives
        // "5{12{2{-1{0{1". Links are not written, so they must be rebuilt after loading.
        string result= string.Empty;
        result = RuntimeServices.op_Addition(result, RuntimeServices.op_Addition(type, "{"));
        result = RuntimeServices.op_Addition(result, RuntimeServices.op_Addition(obj_id, "{"));
        result = RuntimeServices.op_Addition(result, RuntimeServices.op_Addition(amount_min, "{"));
        result = RuntimeServices.op_Addition(result, RuntimeServices.op_Addition(amount_max, "{"));
        result = RuntimeServices.op_Addition(result, RuntimeServices.op_Addition(_amount_cur, "{"));
        result = RuntimeServices.op_Addition(result, (!_trigger_on) ? "0" : "1");
        return result;
    }
    // trigger decoding:
    // %dec byte trigger_type%{%dec short 127 trigger_object%{%dec short 127 trigger_amount_min%{%dec short 127 trigger_amount_max%{%dec short 127 trigger_amount_current%{%0 or 1 trigger_on%
    public virtual  void  FromGJCode( string input )
    {
        // Needs at least six fields, and any extra fields are ignored. int.Parse errors are not
        // caught here and reach the caller. Only "1" counts as on.
        string[] vals= input.Split(new char[] {'{'});
        if ( vals.Length < 6 )
        {
            Debug.LogError(RuntimeServices.op_Addition("GameTrigger.FromGJCode error: ", input));
            return;
        }
        type = int.Parse(vals[0]);
        obj_id = int.Parse(vals[1]);
        amount_min = int.Parse(vals[2]);
        amount_max = int.Parse(vals[3]);
        _amount_cur = int.Parse(vals[4]);
        // Writes the backing field and bypasses the setter, so restoring an on trigger does not
        // notify quests.
        _trigger_on = vals[5] == "1";
    }

	/// <summary>
	/// For example: "[GameTrigger type=5, obj_id=12, amount=2..-1]".
	/// </summary>
	public override string ToString()
	{
		return 
			"[GameTrigger type=" + 
			type + 
			", obj_id=" + 
			obj_id + 
			", amount=" + 
			amount_min + 
			".." + 
			amount_max + 
			"]";
	}
}
