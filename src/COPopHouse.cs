/*
 * Runs a population house that, once built, cycles through random mini events from its data. Each
 * event becomes ready at ready_time and may need resources. Collecting it plays a progress bar,
 * grants the event's drop and draws the next event. Finishing construction or an upgrade drops
 * population tokens equal to the population gained. CheckPeriod is the polling entry: it keeps the
 * bubble in step and turns a click into finishing an upgrade, running the event or opening a hint.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Boo.Lang.Runtime;
using UnityScript.Lang;

[Serializable]
public class COPopHouse : CityObject
{
	/// <summary>
	/// Timestamp at which the current mini event becomes collectable; -1 before one is drawn.
	/// </summary>
	[SerializeField]
	private int ready_time;
	/// <summary>
	/// Id of the current event within data.pophouse_events. -1 means none has been drawn yet, and
	/// CheckPeriod handles that case.
	/// </summary>
	[SerializeField]
	private int cur_minievent_id;
	
	public COPopHouse()
	{
		ready_time = -1;
		cur_minievent_id = -1;

		List<int> get_actions = new List<int>();
		get_actions.Add(GEOT.T_CO_REMOVE);
		get_actions.Add(GEOT.T_CO_TO_INVENTORY);
		get_actions.Add(GEOT.T_CO_CHARM);
		get_actions.Add(GEOT.T_CO_MOVE);
		get_actions.Add(GEOT.T_CO_BUILD);
		get_actions.Add(GEOT.T_CO_POP_HOUSE);
		InitGETypes(get_actions);
	}

	private CityObjectMiniEvent GetMiniEventByID(int id)
	{
		// Scans the list in order by id, coercing items to CityObjectMiniEvent where needed.
		IEnumerator events = UnityRuntimeServices.GetEnumerator(data.pophouse_events);
		while (events.MoveNext())
		{
			object current = events.Current;

			if (!(current is CityObjectMiniEvent))
			{
				current = RuntimeServices.Coerce(current, typeof(CityObjectMiniEvent));
			}

			CityObjectMiniEvent mini_event = (CityObjectMiniEvent) current;
			if (mini_event.id==id)
			{
				return(mini_event);
			}
		}
		// On a miss, the available ids are logged with a leading comma, as in ",3,7", and a new
		// event is drawn. The caller gets null, but the next lookup uses the new id.
		UnityEngine.Debug.LogError(RuntimeServices.op_Addition("COPopHouse.GetMiniEventByID not found id = ", id));
		string available = string.Empty;
		
		IEnumerator all_events = UnityRuntimeServices.GetEnumerator(data.pophouse_events);
		while (all_events.MoveNext())
		{
			object current = all_events.Current;

			if (!(current is CityObjectMiniEvent))
			{
				current = RuntimeServices.Coerce(current, typeof(CityObjectMiniEvent));
			}
			
			CityObjectMiniEvent mini_event = (CityObjectMiniEvent) current;
			available = RuntimeServices.op_Addition(available, RuntimeServices.op_Addition(",", mini_event.id));
			UnityRuntimeServices.Update(all_events, mini_event);
		}
		UnityEngine.Debug.LogError(RuntimeServices.op_Addition("Available minievents: ", available));
		GenerateMiniEvent();
		return(null);
	}
	
	public virtual CityObjectMiniEvent cur_minievent
	{
		get
		{
			CityObjectMiniEvent mini_event = GetMiniEventByID(cur_minievent_id);
			
			// The retry works because the failed lookup already replaced cur_minievent_id through
			// GenerateMiniEvent; the result can still be null when the list is empty.
			if (RuntimeServices.EqualityOperator(mini_event, null))
			{
				mini_event = GetMiniEventByID(cur_minievent_id);
			}
			return(mini_event);
		}
	}
	
	private void GenerateMiniEvent()
	{
		if (data.pophouse_events.Count==0)
		{
			UnityEngine.Debug.LogError(RuntimeServices.op_Addition("No minievents for pop house id = ", id));
		}
		else
		{
			// The float range tops out at Count − 0.0001, so the floor is always a valid index:
			// with 3 events it yields 0, 1 or 2.
			CityObjectMiniEvent mini_event = data.pophouse_events[(int) UnityEngine.Mathf.Floor(UnityEngine.Random.Range(0, data.pophouse_events.Count - 0.0001f))];
			
			if (RuntimeServices.EqualityOperator(mini_event, null))
			{
				UnityEngine.Debug.LogError(RuntimeServices.op_Addition("Couldn't generate minievent for pop house id = ", id));
			}
			else
			{
				cur_minievent_id = mini_event.id;
				// Adds a delay of period plus or minus variation, with the low end never below 5:
				// period 60 with variation 20 gives from 40 up to 80.
				ready_time = GJCommon.current_timestamp + UnityEngine.Random.Range(UnityEngine.Mathf.Max(5, data.pophouse_period - data.pophouse_variation), data.pophouse_period + data.pophouse_variation);
			}
		}
	}
	
	public virtual bool IsUpgradePossible()
	{
		bool possible = is_build_ready;
		
		if (possible)
		{
			possible = has_next_upgrade;
		}
		return(possible);
	}

	public override string GetCurrentOrbID()
	{
		string orb_id;
		
		// A finished upgrade waiting to be claimed takes priority over the mini event's orb.
		if (is_upgrade_ready && upgrading)
		{
			orb_id = "population";
		}
		else
		{
			CityObjectMiniEvent mini_event = cur_minievent;

			if (RuntimeServices.EqualityOperator(mini_event, null))
			{
				UnityEngine.Debug.LogError(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition("Minievent is null at pop house id = ", id), ", "), data.all_name));
				// Drawing a new event here lets the next call find a valid one, while this call
				// returns an empty orb id.
				GenerateMiniEvent();
				orb_id = string.Empty;
			}
			else
			{
				orb_id = cur_minievent.orb_tid;
			}
		}
		return(orb_id);
	}
	
	public virtual void CheckPeriod()
	{
		// Charmed houses skip all polling.
		if (is_charmed)
		{
			return;
		}

		if (cur_minievent_id==-1)
		{
			GenerateMiniEvent(); 
			return;
		}

		// While a progress bar runs, the bubble is left as it is.
		if (!showing_progressbar)
		{
			if (is_build_ready)
			{
				if (upgrading)
				{
					if (is_upgrade_ready)
					{
						SetBubble("orb_population");
					}
					else
					{
						SetBubble(string.Empty);
					}
				}
				else
				{
					// A ready event shows its orb; in every other case here the bubble is cleared.
					if (mini_event_ready)
					{
						SetBubble(RuntimeServices.op_Addition("orb_", GetCurrentOrbID()));
					}
					else
					{
						if (IsUpgradePossible())
						{
							SetBubble(string.Empty);
						}
						else
						{
							SetBubble(string.Empty);
						}
					}
				}
			}
		}

		// Outside the main state, or while an object is being placed, the house is deselected.
		if (!MainGame.IfGlobalStateIs(MainGame.GSTATE_MAIN) || !RuntimeServices.EqualityOperator(MainGame.building_object, null))
		{
			UnClick();
		}

		// The click is used up here: after acting on it, the house is unclicked, so the next poll
		// does not repeat the action.
		if (is_build_ready && is_clicked)
		{
			if (showing_progressbar)
			{
				UnClick(); 
			}
			else
			{
				if (upgrading && is_upgrade_ready)
				{
					FinishUpgrade();
				}
				else
				{
					if (mini_event_ready)
					{
						// Events with no requirements run at once; events that need resources open
						// the hint instead.
						if (cur_minievent.need.IsResEmpty())
						{
							ProcessMiniEvent();
						}
						else
						{
							new CityObjectHint(this);
						}
					}
					else
					{
						new CityObjectHint(this);
					}
				}

				if (is_build_ready)
				{
					UnClick();
				}
			}
		}
	}
	
	public virtual void ProcessMiniEvent()
	{
		if (!showing_progressbar)
		{
			// The need is spent first, and StartMiniEvent runs only as the spend callback.
			MainGame.player.SpendRes(cur_minievent.need, new CompilerGenerated.l(StartMiniEvent), GetPopTextCoords());
		}
	}

	protected override void OnBuildReady()
	{
		base.OnBuildReady();

		// While the game is starting, build-ready events drop no population and mark nothing
		// dirty.
		if (MainGame.game_starting)
		{
			return;
		}
		
		ProcessDropPopulation();
		SetObjectTypeCollectionDirty();
		MainGame.player.SetDirty();
	}

	public virtual int GetCurrentPopulation()
	{
		int pop;
		
		// Each upgrade level stores a population figure, and only the gain is dropped: 10 at level
		// 1 and 16 at level 2 gives 6 on reaching level 2.
		if (cur_upgrade>0)
		{
			CityObjectPhase current = GetUpgrade(cur_upgrade);
			CityObjectPhase prev = GetUpgrade(cur_upgrade - 1);
			pop = current.house_population - prev.house_population;
		}
		else
		{
			pop = GetCurBuildPhase().house_population;
		}
		return(pop);
	}
	
	public virtual void ProcessDropPopulation()
	{
		Vector2 drop = GetDropCoords();
		int pop = GetCurrentPopulation();
		
		for (int i = 0; i<pop; i = i+1)
		{
			// Drops one population token per person, all at the same drop point.
			DropObject.AddDrop(DropObject.DO_POPULATION, 1, drop.x, drop.y);
		}
	}

	private void StartMiniEvent()
	{
		DoClickBounce();
		SetBubble(string.Empty);

		if (!RuntimeServices.EqualityOperator(current_rt.GetAnimationByName("tending"), null))
		{
			PlayAnimation("tending");
		}
		
		// Collection runs a progress bar of length 4, after which CollectDone grants the reward.
		ProgressBar.Create(this, 4, new CompilerGenerated.l(CollectDone));
		Sound.Play(Sound.SND_COLLECT_FROM_HOUSE);

		CityObjectHint.Hide();
	}

	private void CollectDone()
	{
		cur_minievent.drop_uni.ProcessDrop(this, income_bonus);
		MainGame.player.quests.CheckQuestObjective(QuestObjective.ACT_COMPLETE_MINI_EVENT, cur_minievent_id);
		// Drawing the next event also resets ready_time, which starts the wait for the next
		// collection.
		GenerateMiniEvent(); 

		GameScriptEngine.Tend(id);

		SetObjectTypeCollectionDirty();
	}

	public virtual bool mini_event_ready
	{
		get
		{
			// Events are never ready during an upgrade, whatever the time.
			return(!_upgrade_in_progress && (GJCommon.current_timestamp>=ready_time));
		}
	}
	
	public override string ToObjGJCode()
	{
		return((RuntimeServices.op_Addition(RuntimeServices.op_Addition(ready_time, ":"), cur_minievent_id)));
	}

	public virtual string AutoUpdateTimeHintListener()
	{
		int time_left = default(int);
		
		if (is_build_ready)
		{
			if (upgrading)
			{
				time_left = GetUpgradeLeftTime();
				
				// An overdue upgrade is finished right here, from the hint's refresh.
				if (time_left<0)
				{
					CityObjectHint.Hide(); 
					FinishUpgrade();
					return("00:00");
				}
			}
		}
		else
		{
			time_left = GetBuildLeftTime();
			if (time_left<0)
			{
				CityObjectHint.Hide();
				return("00:00");
			}
		}
		// Shifted by one, so a remaining 0 still shows as one unit.
		++time_left;
		return(GJL.L(GameGUI.FormatTime(time_left)));
	}

	public override bool CanFastFree()
	{
		bool can_fast;

		if (is_build_ready)
		{
			if (upgrading)
			{
				// Uses the next upgrade level's duration: it must be at least 600 long with no
				// more than 60 left.
				can_fast = GetUpgrade(cur_upgrade+1).phase_time >=  600;

				if (can_fast)
				{
					can_fast = GetUpgradeLeftTime() <=  60;
				}
			}
			else
			{
				// Outside an upgrade, fastening is never free.
				can_fast = false;
			}
		}
		else
		{
			can_fast = (phase_build_time >=  600);
			
			if (can_fast)
			{
				can_fast = GetBuildLeftTime() <= 60;
			}
		}
		return(can_fast);
	}

	public virtual void DoHintAction()
	{
		CityObjectPhase next_phase = GetUpgrade(cur_upgrade+1);
		
		// While upgrading, the hint action fastens the upgrade, for free when CanFastFree allows
		// and otherwise for the next level's fasten_price. When not upgrading, it pays the next
		// level's price to start the upgrade.
		if (upgrading)
		{
			if (CanFastFree())
			{
				UpgradeFast();
			}
			else
			{
				// Records the cri part of the fasten price before spending it.
				StatEngine.temp_price = next_phase.fasten_price.cri;
				MainGame.player.SpendRes(next_phase.fasten_price,
				new CompilerGenerated.l(UpgradeFast), GetPopTextCoords());
			}
		}
		else
		{
			MainGame.player.SpendRes(next_phase.price,
			new CompilerGenerated.l(Upgrade), GetPopTextCoords());
		}
	}
	
	public override void Upgrade()
	{
		base.Upgrade();
		GameGUI.UpdateHeaderStats();
		CityObjectHint.Hide();
	}

	public override void FinishUpgrade()
	{
		base.FinishUpgrade();
		// Drops the population gained by the new level and draws a new mini event, because events
		// cannot become ready during the upgrade.
		ProcessDropPopulation();
		GenerateMiniEvent(); 
	}
	
	protected override void DoProcessUncharm()
	{
		base.DoProcessUncharm();
		WalkingChars.Recalc();
	}
	
	protected override void FinishBuildPhase()
	{
		base.FinishBuildPhase();
		// The first mini event is drawn once construction completes.
		GenerateMiniEvent(); 
	}
	
	public override void FromObjGJCode(string s)
	{
		// Reads the two ':' fields written by ToObjGJCode, and both must parse as integers.
		string[] vals = s.Split(":"[0]);

		ready_time = int.Parse(vals[0]);
		cur_minievent_id = int.Parse(vals[1]);
	}
}
