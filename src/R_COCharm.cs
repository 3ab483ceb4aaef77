/*
 * Game rule that runs over its group each update, skipping objects that ignore rules, are disabled
 * or are unavailable. A built object whose current phase has a charm start time becomes charmed
 * once more than that time has passed since its last action, and the population is then recounted.
 * Clicking a charmed object in the main state opens an uncharm dialog.
 */
using System;
using UnityEngine;

[Serializable]
public class R_COCharm : GJGameRule
{
	public R_COCharm(int[] ge_types) : base()
	{
		GJGameObjectTypeGroup group = new GJGameObjectTypeGroup(ge_types);
		groups.Add(group);
	}
	
    public override void Update()
    {
		int now = GJCommon.current_timestamp;
		
		foreach (GJGameObject  obj in groups[0].objects)
		{
			if (obj.ignore_rules)
				continue;
			
			
			CityObject cur_co = obj as CityObject;
			
			if ((!cur_co.is_object_available)||(cur_co.temporary_disabled))
				continue;
			
			CheckCharm(cur_co, now);
			TryToUncharm(cur_co, now);
		}
    }
	
	private void CheckCharm(CityObject cur_obj, int now)
	{
		if (cur_obj.is_build_ready)
		{
			CityObjectPhase phase = cur_obj.GetCurBuildPhase();
			
			if (phase == null)
				Debug.LogError("Null phase, build step = " + cur_obj.build_step + ", id = " + cur_obj.id);
			else
			{
				// A value of -1 means this phase never charms.
				if (phase.all_charm_start_time == -1)
					return;
				
				// For example, a last action at 500 with a charm time of 100 charms at now = 601.
				if ((!cur_obj.is_charmed)&&(now - cur_obj.last_action_time > phase.all_charm_start_time))
				{
					cur_obj.Charm();
					MainGame.player.RecalcPopulation();
					MainGame.player.SetDirty();
				}
			}
		}
	}
	
	private void TryToUncharm(CityObject cur_obj, int now)
	{
		// Outside the main state, clicks are dropped so they are not acted on later.
		if (!MainGame.IfGlobalStateIs(MainGame.GSTATE_MAIN))
		{
			cur_obj.UnClick();
		}
		else
		if (cur_obj.is_charmed) 
		{
			if (cur_obj.is_clicked)
			{
				// No dialog opens while an uncharm is processing, but UnClick still consumes the
				// click.
				if ((!cur_obj.uncharm_processing)&&(cur_obj.IsObjectAvailable()))
					new UncharmDialog(cur_obj);
	
				cur_obj.UnClick();
			}
		}
	}
}
