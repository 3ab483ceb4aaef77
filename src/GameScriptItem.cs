/*
 * Describes one step of a scripted sequence and holds the word tables that script text is matched
 * against. Each CMD_* and EVENT_* value is the index of its word in COMMANDS or EVENTS. Adding a
 * command therefore means appending its word and a constant with the next index, in the same
 * order. An item carries a command index plus numeric, string, condition and list parameters, and
 * ToString turns the index back into its word. ParsePosParams folds position words into a sum of
 * flags, and Error collects parse problems into a message for each item and a static flag shared
 * by all items.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Boo.Lang.Runtime;

[System.Serializable]
public class GameScriptItem
{
    /// <summary>
    /// Command ids are indexes into COMMANDS: CMD_SET_ZOOM = 1 selects "zoom", and CMD_GOTO = 0
    /// below selects the first entry, "goto".
    /// </summary>
    [NonSerialized]
    static public int CMD_SET_ZOOM= 1; 
		
    [NonSerialized]
    static public int CMD_ZOOM_TO= 2;
		
    [NonSerialized]
    static public int CMD_ENABLE_ZOOM= 3;
		
    [NonSerialized]
    static public int CMD_ENABLE_DRAG= 4;
		
    [NonSerialized]
    static public int CMD_WAIT= 5;
		
    [NonSerialized]
    static public int CMD_GIVE_QUEST= 6;
		
    [NonSerialized]
    static public int CMD_ARROW_CO= 7;
		
    [NonSerialized]
    static public int CMD_SPEECH_SHOW= 8;
		
    [NonSerialized]
    static public int CMD_SPEECH_HIDE= 9;
		
    [NonSerialized]
    static public int CMD_FAIRY_SHOW= 10;
		
    [NonSerialized]
    static public int CMD_FAIRY_HIDE= 11;
		
    [NonSerialized]
    static public int CMD_SET_CAMERA_POS= 12;
		
    [NonSerialized]
    static public int CMD_SLIDE_CAMERA_TO= 13;
		
    [NonSerialized]
    static public int CMD_CINEMATIC= 14;
		
    [NonSerialized]
    static public int CMD_FAIRY_MOVE_TO= 15;
		
    [NonSerialized]
    static public int CMD_HUD_SHOW= 16;
		
    [NonSerialized]
    static public int CMD_GIVE_ITEM= 17;
		
    [NonSerialized]
    static public int CMD_FADE_TO_BLACK= 18;
		
    [NonSerialized]
    static public int CMD_SHOW_BACK= 19;
		
    [NonSerialized]
    static public int CMD_MAP_ENABLE= 20;
		
    [NonSerialized]
    static public int CMD_ARROW_SHOP_CO= 21;
		
    [NonSerialized]
    static public int CMD_MASKOT= 22;
		
    [NonSerialized]
    static public int CMD_MAP_ONLY= 23;
		
    [NonSerialized]
    static public int CMD_BACK_MASKOT= 24;
		
    [NonSerialized]
    static public int CMD_BACK_TEXT= 25;
		
    [NonSerialized]
    static public int CMD_HUD_ONLY= 26;
		
    [NonSerialized]
    static public int CMD_ARROW_GUI= 27;
		
    [NonSerialized]
    static public int CMD_SHOP_ONLY= 28;
		
    [NonSerialized]
    static public int CMD_ORDER_ONLY= 29;
		
    [NonSerialized]
    static public int CMD_CHANGE_CO= 30;
		
    [NonSerialized]
    static public int CMD_SIMPLE_WINDOW= 31;
		
    [NonSerialized]
    static public int CMD_SAVE= 32;
		
    [NonSerialized]
    static public int CMD_NO_CLOSE= 33;
		
    [NonSerialized]
    static public int CMD_END_TUTORIAL= 34;
		
    [NonSerialized]
    static public int CMD_NO_CLOSE_OFF= 35;
		
    [NonSerialized]
    static public int CMD_SPEECH_SHOW_DOWN= 36;

	[NonSerialized]
    static public int CMD_TAPJOY_TRIGGER = 37;

    /// <summary>
    /// Zero is the first slot in COMMANDS, so this id is declared last but its word is listed
    /// first.
    /// </summary>
    [NonSerialized]
    static public int CMD_GOTO= 0;
		
    /// <summary>
    /// Command words in id order, 38 entries for ids 0 to 37. ToString treats any command outside 0
    /// to Length - 1 as invalid, so this table sets the valid range.
    /// </summary>
    [NonSerialized]
    static public string[] COMMANDS= new string[]{
        "goto",
        "zoom",
        "zoomto",
        "enable_zoom",
        "enable_dragmap",
        "wait",
        "give_quest",
        "arrow_co",
        "speech_show",
        "speech_hide",
        "fairy_show",
        "fairy_hide",
        "camerapos",
        "cameraslide",
        "cinematic",
        "fairy_move",
        "hud",
        "give_item",
        "fade",
        "back",
        "map",
        "arrow_shop_co",
        "maskot",
        "map_only",
        "back_maskot",
        "back_text",
        "hud_only",
        "arrow_gui",
        "shop_only",
        "order_only",
        "change_co",
        "window",
        "save",
        "noclose",
        "end_tutorial",
        "noclose_off",
        "speech_show_d",
	    "tapjoy_trigger"
    }; 
		
    /// <summary>
    /// Event ids index EVENTS the same way: EVENT_TAP = 1 is "tap", and EVENT_ZOOM_END = 0 below is
    /// the first word.
    /// </summary>
    [NonSerialized]
    static public int EVENT_TAP= 1; 
		
    [NonSerialized]
    static public int EVENT_CAM_SLIDE_END= 2; 
		
    [NonSerialized]
    static public int EVENT_CINEMATIC_END= 3; 
		
    [NonSerialized]
    static public int EVENT_TEND= 4; 
		
    [NonSerialized]
    static public int EVENT_UNCHARM= 5; 
		
    [NonSerialized]
    static public int EVENT_FAIRY_REACHED= 6; 
		
    [NonSerialized]
    static public int EVENT_BUILD_PLACE= 7; 
		
    [NonSerialized]
    static public int EVENT_CASTLE= 8; 
		
    [NonSerialized]
    static public int EVENT_CASTLE_CLOSE= 9; 
		
    [NonSerialized]
    static public int EVENT_CASTLE_TAX= 10; 
		
    [NonSerialized]
    static public int EVENT_CO_HINT= 11; 
		
    [NonSerialized]
    static public int EVENT_BUILD_2= 12; 
		
    [NonSerialized]
    static public int EVENT_BUILD_FINISH= 13; 
		
    [NonSerialized]
    static public int EVENT_OPEN_UNCHARM= 14; 
		
    [NonSerialized]
    static public int EVENT_ZOOM_END= 0; 
		
    /// <summary>
    /// Event words in id order, 15 entries for ids 0 to 14. The trailing comma after the last word
    /// is legal in a C# array initializer and adds no entry.
    /// </summary>
    [NonSerialized]
    static public string[] EVENTS= new string[]{
        "zoom_end",
        "tap",// - игрок клинкнул на любой объект
        "slide_end",// - окончание слайда камеры
        "cinematic_end",// - если идет кинематика, то конец кинематики
        "tend",// - когда отпускают палец
        "uncharm",// - когда Убрать заколдованный объект - хватает немазку
        "fairy",// - останавливается фея, объект, к которому шла фея
        "build",// - когда строят сооружение
        "castle",// - когда заходят в замок замок
        "castle_close",// - выход из игры
        "tax", //- когда заходят в меню налогов
        "co_hint",
        "build_2",//- когда строят сооружение только со считанным фонарем
        "build_finish",//- когда строят сооружение до конца
        "open_uncharm", //- когда фея подлетает к объекту
    }; 
	
    [NonSerialized]
    static public int COND_QUEST_PROGRESS= 1; 
		
    [NonSerialized]
    static public int COND_QUEST_COMPLETE= 2; 
		
    [NonSerialized]
    static public int COND_SIGN_EQUAL= 0; 
		
    [NonSerialized]
    static public int COND_SIGN_NOT_EQUAL= 1; 
		
    [NonSerialized]
    static public int COND_SIGN_MORE= 2; 
		
    [NonSerialized]
    static public int COND_SIGN_LESS= 3; 
		
    /// <summary>
    /// Alignment flags are distinct powers of two, with vertical choices in 1, 2 and 4 and
    /// horizontal ones in 8, 16 and 32, so one int can carry a choice from each group.
    /// </summary>
    [NonSerialized]
    static public int POS_V_TOP= 1; 
		
    [NonSerialized]
    static public int POS_V_BOTTOM= 2; 
		
    [NonSerialized]
    static public int POS_V_MIDDLE= 4; 
		
    [NonSerialized]
    static public int POS_H_LEFT= 8; 
		
    [NonSerialized]
    static public int POS_H_RIGHT= 16; 
		
    [NonSerialized]
    static public int POS_H_CENTER= 32; 	


    /// <summary>
    /// Index into COMMANDS, which ToString checks against that table's bounds.
    /// </summary>
    public int command; 
		
    public float param; 
		
    public float param2; 
		
    public int param_i; 
		
    public int param_i2; 
		
    public bool use_param2; 
		
    public string param_s;
		
    public string param_s2;
		
    public int condition; 
		
    public float condition_param_1; 
		
    public float condition_param_2; 
		
    public int condition_sign; 
		
    public float condition_need; 
		
    public List<int> param_list; 
		
    /// <summary>
    /// Because this field is static, one failed parse on any item stays visible here for every
    /// item. Error sets it to true, and this class never resets it.
    /// </summary>
    [NonSerialized]
    static private bool was_error_during_parse= false; 
		
    /// <summary>
    /// Holds this item's own error messages joined by "; ". The constructor starts it empty so that
    /// Error can test its length.
    /// </summary>
    private string parse_error; 
		
    /// <summary>
    /// Creates the list and the empty error string so that param_list can be filled and Error can
    /// append without null checks.
    /// </summary>
    public GameScriptItem()
    {
        {
            param_list= new List<int>();
            parse_error= string.Empty;
        }
    }
	
    /// <summary>
    /// Appends err to this item's message and puts "; " before it only when a message already
    /// exists, so two errors read "a; b". It also raises the static flag shared by all items.
    /// </summary>
    void  Error( string s ,  string err )
    {
        if ( parse_error.Length > 0 )
        {
            // RuntimeServices.op_Addition from the Boo runtime is used here and throughout as
            // string concatenation.
            parse_error = RuntimeServices.op_Addition(parse_error, "; ");
        }
        parse_error = RuntimeServices.op_Addition(parse_error, err);
        was_error_during_parse = true;
    }

    /// <summary>
    /// Searches EVENTS in order for an exact, case-sensitive match. It returns the word's index,
    /// which equals its EVENT_* id, or -1 when the word is not listed: "tap" gives 1 and "Tap"
    /// gives -1.
    /// </summary>
    static int ParseEvent( string ev )
    {
        int event_id= - 1;
        {
            for ( int i = 0; i < EVENTS.Length; i++ )
            {
                if ( EVENTS[i] == ev )
                {
                    event_id = i;
                    break;
                }
            }
        }
        return event_id;
    }

    public override string  ToString()
    {
        // Rejects negative ids and ids at or past COMMANDS.Length before indexing, which would
        // otherwise throw. The logged text carries param, param2 and param_s to help find the bad
        // item, and the caller receives an empty string.
        if ( command < 0 || command >= COMMANDS.Length )
        {
            Debug.LogError(RuntimeServices.op_Addition(
                RuntimeServices.op_Addition(
                    RuntimeServices.op_Addition(
                        RuntimeServices.op_Addition(
                            RuntimeServices.op_Addition(
                                RuntimeServices.op_Addition(
                                    RuntimeServices.op_Addition(
                                        "GameScriptItem command = ", 
                                        command), 
                                    " is out of range! param="), 
                                param), 
                            ", param2="), 
                        param2), 
                    ", param_s="), 
                param_s)
                );
            return string.Empty;
        }
        // A valid id renders as its command word: command 13 gives "[GameScriptItem command:
        // cameraslide]".
        return 
            RuntimeServices.op_Addition(
                RuntimeServices.op_Addition(
                    "[GameScriptItem command: ", 
                    COMMANDS[command]), 
                "]");
    }

    /// <summary>
    /// Turns space-separated position words into a sum of POS_* flags: "top left" gives 1 + 8 = 9,
    /// and "bottom center" gives 2 + 32 = 34. Words are added rather than OR-ed, so a repeated word
    /// counts twice. Matching is exact and case-sensitive.
    /// </summary>
    private int ParsePosParams( string s )
    {
        int result= 0;
        // Splitting on single spaces leaves empty pieces where spaces lead or repeat, and the loop
        // skips them.
        string[] param_strs= s.Split(new char[] {' '});
        {
            int index = 0, count = param_strs.Length;
            string ps;
            for ( ; index < count; index++ )
            {
                if ( param_strs[index].Length == 0 )
                {
                    continue;
                }
                ps = param_strs[index];
                if ( ps == "top" )
                {
                    result = result + POS_V_TOP;
                }
                else
                 if ( ps == "bottom" )
                {
                    result = result + POS_V_BOTTOM;
                }
                else
                 if ( ps == "middle" )
                {
                    result = result + POS_V_MIDDLE;
                }
                else
                 if ( ps == "left" )
                {
                    result = result + POS_H_LEFT;
                }
                else
                 if ( ps == "right" )
                {
                    result = result + POS_H_RIGHT;
                }
                else
                 if ( ps == "center" )
                {
                    result = result + POS_H_CENTER;
                }
                else
                {
                    // An unknown word adds nothing to the result and is recorded through Error.
                    // Parsing then continues with the remaining words.
                    Error(s, RuntimeServices.op_Addition(RuntimeServices.op_Addition("Wrong align parameter \'", param_strs[index]), "\'"));
                }
            }
        }
        // Empty or all-space input returns 0, which means no alignment flag is set.
        return result;
    }
}
