/// <summary>
/// Describes a timed server preset, such as an x3 or sx3 bank bonus, whose start and end in unix
/// seconds are compared against GJCommon.current_timestamp. The modifier string sets type, and
/// is_live decides whether the preset applies now.
/// </summary>
[System.Serializable]
public class GamePresets {

	
	[System.NonSerialized]
	public static int PRESET_TYPE_UNKNOWN = 0;
	
	[System.NonSerialized]
	public static int PRESET_TYPE_X3 = 1;
	
	[System.NonSerialized]
	public static int PRESET_TYPE_SX3 = 2;
	
	
	public int id;
	public long start_date;
	public long end_date;
	public int type;
	private string _modifier;
	
	public bool preset_endless;

	public GamePresets () {
		_modifier = "";
	}
	
	/// <summary>
	/// A value other than x3 or sx3 sets type to unknown but leaves the stored modifier string
	/// unchanged.
	/// </summary>
	public virtual object modifier {
		set {
			if (value as string == "x3") {
				_modifier = value as string;
				type = PRESET_TYPE_X3;
			} else if (value as string == "sx3") {
				_modifier = value as string;
				type = PRESET_TYPE_SX3;
			} else {
				type = PRESET_TYPE_UNKNOWN;
			}
		}
	}
	
	
	public virtual int time_left {
		get {
			return (int)(end_date-GJCommon.current_timestamp);
		}
	}
	
	/// <summary>
	/// Once time runs out, the matching x3 or sx3 display of an open bank window is hidden and
	/// 00:00 is returned.
	/// </summary>
	public virtual string AutoUpdateTimeListener () {
        if (preset_endless) {
            return GJL.L("ENDLESS");
        }
        if (time_left > 0) {
            return GJL.L(GameGUI.FormatTime(time_left + 1));
        } 
        if (BankWindow.visible) {
            if (type == PRESET_TYPE_X3) {
                BankWindow.me.HideDrawX3();
            } else if (type == PRESET_TYPE_SX3) {
                BankWindow.me.HideDrawSX3();
            }
        }
        return "00:00";
	}	
	
	/// <summary>
	/// Only live x3 presets count here.
	/// </summary>
	public static int GetBestBankModifier () {
		if (MainGame.game_data.GetLivePresetOfType(PRESET_TYPE_X3)==null) return 1;
		return 3;
	}
	
	/// <summary>
	/// The end second itself still counts as live, and an endless preset only needs to have
	/// started.
	/// </summary>
	public virtual bool is_live {
		get {
			int ts = GJCommon.current_timestamp;
			if (ts < start_date) return false;
			if (preset_endless) return true;
			if (end_date < ts) return false;
			return true;
		}
	}
	
	public override string ToString() { 
		return "{"+id+","+start_date+","+end_date+","+type+"}";
	}
}
