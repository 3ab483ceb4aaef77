/*
 * Handles junk that is cleared in build steps. Starting a step checks unlock rules, spends the
 * phase price and runs a progress bar for phase_build_time. When the bar ends, setting
 * removing_is_in_progress to false grants the step's drop and moves build_step forward. Reaching
 * the last step removes the object and rebuilds the grid map, and the state is saved as
 * "start:flag".
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Boo.Lang.Runtime;

[Serializable]
public class COJunk : CityObject
{
	private bool _removing_is_in_progress;
	/// <summary>
	/// Timestamp when the current removal step began; -1 until one starts.
	/// </summary>
	public int removing_start_time;
	
	public COJunk()
	{
		this.removing_start_time = -1;

		List<int> get_actions = new List<int>();
		get_actions.Add(GEOT.T_CO_JUNK);
		InitGETypes(get_actions);
	}
	
	protected override void OnPreInit()
	{
		base.OnPreInit();
		need_text = false;
	}
	
	public override string ToObjGJCode()
	{
		string s = string.Empty;
		
		// Uses the same layout as the house: "-1:0" before any removal and, for example, "5000:1"
		// during one.
		s = RuntimeServices.op_Addition(s, RuntimeServices.op_Addition(RuntimeServices.op_Addition(removing_start_time, ":"), !_removing_is_in_progress?"0":"1"));
		
		return(s);
	}
	
	public override string GetCurrentOrbID()
	{
		return(data.all_orb_icon);
	}
	
	public override void FromObjGJCode(string s)
	{
		string[] vals = s.Split(":"[0]);
		removing_start_time = int.Parse(vals[0]);
		_removing_is_in_progress = vals[1]=="1";
	}
	
	public virtual bool removing_is_in_progress
	{
		get
		{
			return(_removing_is_in_progress);
		}
		set
		{
			// False ends a step. True only asks to start one and leaves the field untouched;
			// OnStartRemove sets it after the price is paid.
			if (!value)
			{
				RemoveJunkPhase();
				_removing_is_in_progress = false;
			}
			else
			{
				if (!showing_progressbar)
				{
					// If the junk is locked, a window names the item it needs and nothing is
					// spent.
					if (data.all_unlock_data.IsLocked(MainGame.player))
					{
						SimpleWindow window = new SimpleWindow(data.all_unlock_data.last_lock_case.lock_text, data.all_unlock_data.last_lock_case.lock_obj_text, string.Empty, null, true);
						
						window.SetItem(GJL.L("Need_to_remove_junk"), MainGame.game_data.GetItem(data.all_unlock_data.last_lock_case.lock_obj_id));
					}
					else
					{
						MainGame.player.SpendRes(GetCurBuildPhase().price, new CompilerGenerated.l(OnStartRemove), GetPopTextCoords());
					}
				}
			}
		}
	}

	private void OnStartRemove()
	{
		DoClickBounce();

		removing_start_time = GJCommon.current_timestamp;
		ProgressBar.Create(this, phase_build_time, new CompilerGenerated.l(StartRemove));
		
		if (data.all_custom_sound!=0)
		{
			Sound.Play(data.all_custom_sound);
		}
		// Set only here, after the spend has succeeded and the progress bar has been created.
		_removing_is_in_progress = true;
	}

	public virtual void StartRemove()
	{
		removing_is_in_progress = false;
	}
	
	private void RemoveJunkPhase()
	{
		// Read before build_step changes, so the transition animation runs from the finished phase
		// to the next one.
		string old_anim = data.build_phase[build_step].animation_name;
		GetCurBuildPhase().universal_drop.ProcessDrop(this);

		build_step = build_step+1;
		GameScriptEngine.Tend(id);
		// With all_build_step 3, going from step 2 to 3 removes the object. Going from 1 to 2
		// plays the phase change animation instead, if that phase exists.
		if (build_step==data.all_build_step)
		{
			MainGame.player.quests.CheckQuestObjective(QuestObjective.ACT_REMOVE_JUNK, data.all_id);
			MainGame.player.GetCurrentMap().RemoveObject(this);
			MainGame.player.GetCurrentMap().FillGridMap();
		}
		else
		if (data.build_phase.Count>build_step)
		{
			PlayPhaseChangeAnimation(old_anim, data.build_phase[build_step].animation_name);
		}
	}
	
	public virtual string AutoUpdateTimeHintListener()
	{
		int time_left = GetRemoveLeftTime();

		// Junk whose steps are all done has no timer hint, even though time_left was already
		// computed.
		if (is_build_ready)
		{
			return(string.Empty);
		}

		if (time_left<0)
		{
			CityObjectHint.Hide();
			return("00:00");
		}
		return(GJL.L(GameGUI.FormatTime(time_left+1)));
	}
	
	public virtual int GetRemoveLeftTime()
	{
		// Measures against phase_build_time of the current step, using GetNowTimestamp instead of
		// current_timestamp.
		return(phase_build_time - (GJCommon.GetNowTimestamp() - removing_start_time));
	}
	
	public override Vector2 GetBubbleOffset()
	{
		Vector2 offset = base.GetBubbleOffset();
		Vector2 return_value;
		
		// The bubble is raised only on the last step and only for object ids 500 and 502, by 115
		// and 100.
		if (build_step<(data.all_build_step-1))
		{
			return_value = offset;
		}
		else
		{
			int object_id = id;
			
			if (object_id==500)
			{
				offset.y += 115;
			}
			else
			{
				if (object_id==502)
				{
					offset.y += 100;
				}
			}
			return_value = offset;
		}
		return(return_value);
	}
}
