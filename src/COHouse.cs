/*
 * Runs a house that earns rent: rent builds up for house_rent_time from rent_start_time, and then
 * rent_ready shows an orb bubble. Collecting plays a short progress bar and then asks the player's
 * storage to accept the phase's drop. If storage accepts, the rent timer restarts and quests are
 * credited; if not, the ready bubble comes back. Fasten skips the rent wait, for free near the end
 * or for a price, and the state is saved as "start:flag".
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Boo.Lang.Runtime;

[Serializable]
public class COHouse : CityObject
{
	/// <summary>
	/// Timestamp of the current rent cycle, -1 until set; GetRentLeftTime subtracts the time
	/// elapsed since it from house_rent_time.
	/// </summary>
	public int rent_start_time;
	[SerializeField]
	private bool _rent_ready;

	public COHouse()
	{
		rent_start_time = -1;

		List<int> get_actions = new List<int>();
		get_actions.Add(GEOT.T_CO_REMOVE);
		get_actions.Add(GEOT.T_CO_TO_INVENTORY);
		get_actions.Add(GEOT.T_CO_CHARM);
		get_actions.Add(GEOT.T_CO_MOVE);
		get_actions.Add(GEOT.T_CO_HOUSE);
		get_actions.Add(GEOT.T_CO_BUILD);
		InitGETypes(get_actions);
	}

	public override string ToObjGJCode()
	{
		// Produces "-1:0" for a new house, or for example "12345:1" when rent is waiting;
		// FromObjGJCode reads the same two fields back.
		return(RuntimeServices.op_Addition(RuntimeServices.op_Addition(rent_start_time, ":"), !_rent_ready?"0":"1"));
	}
	
	public override void FromObjGJCode(string s)
	{
		// Splits on the ':' character, so the string must hold both fields for vals[1] to exist.
		string[] vals = s.Split(":"[0]);
		rent_start_time = int.Parse(vals[0]);
		_rent_ready = vals[1]=="1";
	}

	public virtual void CollectRent()
	{
		// A running progress bar means a collection is already under way, so another click is
		// ignored.
		if (showing_progressbar)
		{
			return;
		}
		DoClickBounce();
		SetBubble(string.Empty);

		if (!RuntimeServices.EqualityOperator(current_rt.GetAnimationByName("tending"), null))
		{
			PlayAnimation("tending");
		}
		
		ProgressBar.Create(this, 2, new CompilerGenerated.l(CollectRentDone));
		Sound.Play(Sound.SND_COLLECT_FROM_HOUSE);
	}

	public virtual void CollectRentDone()
	{
		// TryStorage decides the outcome: OnCollectRent runs when the drop fits and
		// OnFailCollectRent runs when it does not.
		MainGame.player.TryStorage(GetCurBuildPhase().all_universal_drop.res, new CompilerGenerated.l(OnCollectRent), new CompilerGenerated.l(OnFailCollectRent), true);
	}
	
	private void OnCollectRent()
	{
		// Setting the property rather than the field also clears the bubble.
		rent_ready = false;

		rent_start_time = GJCommon.current_timestamp;
		GetCurBuildPhase().all_universal_drop.ProcessDrop(this, income_bonus);
		// Both timestamps take the same value, so the tend action and the new rent cycle start
		// together.
		last_action_time = rent_start_time;
		GameScriptEngine.Tend(id);
		MainGame.player.quests.CheckQuestObjective(QuestObjective.ACT_COLLECT_HOUSE_RENT, data.all_id);
		SetObjectTypeCollectionDirty();
	}

	public override string GetCurrentOrbID()
	{
		return(data.all_orb_icon);
	}
	
	private void OnFailCollectRent()
	{
		SetBubble(string.Empty);
		SetBubble(RuntimeServices.op_Addition("orb_", GetCurrentOrbID()));
		// Setting the property shows the orb bubble again, so the player can try collecting again.
		rent_ready = true;
	}
	
	public override void Fasten()
	{
		// Once the house is built, fastening applies to the rent timer; during construction the
		// base class handles it.
		if (is_build_ready)
		{
			if (CanFastFree())
			{
				FastRent();
			}
			else
			{
				MainGame.player.SpendRes(GetCurBuildPhase().house_rent_fasten, new CompilerGenerated.l(FastRent), GetPopTextCoords());
			}
		}
		else
		{
			base.Fasten();
		}
	}

	private void FastRent()
	{
		MainGame.player.quests.CheckQuestObjective(QuestObjective.ACT_FAST_ACTION, data.all_id);
		// Leaves the rent 3 units overdue: with house_rent_time 3600 and now 10000, start becomes
		// 6397 and GetRentLeftTime gives 3600 − 3603 = −3.
		rent_start_time = GJCommon.current_timestamp - GetCurBuildPhase().house_rent_time - 3;
		CityObjectHint.Hide();
		SetObjectTypeCollectionDirty();
	}
	
	public virtual bool rent_ready
	{
		get
		{
			return(_rent_ready);
		}
		set
		{
			_rent_ready = value;

			if (_rent_ready)
			{
				string bubble_id = GetCurrentOrbID();

				// If no orb icon is set, the code logs a warning and falls back to the "task"
				// bubble.
				if (bubble_id==string.Empty)
				{
					UnityEngine.Debug.LogWarning(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition("Orb icon is not set for CO #", id), " '"), (data.all_name)), "'!"));
					bubble_id = "task";
				}
				
				SetBubble(RuntimeServices.op_Addition("orb_", bubble_id));
			}
			else
			{
				SetBubble(string.Empty);
			}
		}
	}

	public virtual void DrawOrb()
	{
	}
	
	public virtual string AutoUpdateTimeHintListener()
	{
		int time_left = default(int);
		
		if (is_build_ready)
		{
			time_left = GetRentLeftTime();
		}
		else
		{
			time_left = GetBuildLeftTime();
		}

		if (time_left<0)
		{
			CityObjectHint.Hide();
			// An overdue timer closes the hint and shows a fixed "00:00"; otherwise the value is
			// shifted by one, so a remaining 0 still shows as one unit.
			return("00:00");
		}
		return(GJL.L(GameGUI.FormatTime(time_left+1)));
	}
	
	public override bool CanFastFree()
	{
		bool can_fast;

		if (is_build_ready)
		{
			// Free fastening needs a total duration of at least 600 and no more than 60 left. A
			// 600-long timer with 45 left qualifies, while a 300-long timer never does.
			can_fast = GetCurBuildPhase().house_rent_time >=  600;

			if (can_fast)
			{
				can_fast = GetRentLeftTime() <=  60;
			}
		}
		else
		{
			can_fast = (phase_build_time >=  600);

			if (can_fast)
			{
				can_fast = GetBuildLeftTime() <=  60;
			}
		}
		return(can_fast);
	}

	public virtual int GetRentLeftTime()
	{
		// Becomes negative once the rent is overdue, and the callers treat a negative value as
		// ready.
		return(GetCurBuildPhase().house_rent_time - (GJCommon.current_timestamp - rent_start_time));
	}
}
