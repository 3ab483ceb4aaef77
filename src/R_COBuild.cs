using System;
using UnityEngine;

[Serializable]
public partial class R_COBuild : GJGameRule
{
	public R_COBuild(int[] ge_types) : base()
	{
		GJGameObjectTypeGroup group = new GJGameObjectTypeGroup(ge_types);
		groups.Add(group);
	}
	
    /// <summary>
    /// Disabled objects, unavailable objects and objects that ignore rules are skipped. The build
    /// check runs before the tap is handled.
    /// </summary>
    public override void Update()
    {
		for (int i = 0; i < groups[0].objects.Count; i ++)
		{
			GJGameObject obj = groups[0].objects[i];
			
			if (obj.ignore_rules)
			{
				continue;
			}
			
			
			CityObject cur_co = obj as CityObject;	
			
			if ((cur_co.temporary_disabled)||(!cur_co.is_object_available))
			{
				continue;
			}

			CheckBuild(cur_co, GJCommon.current_timestamp);
			ShowBuildMenu(cur_co);			
		}
    }
	
	private void ShowBuildMenu(CityObject cur_co)
	{
		// Taps outside the main state are dropped, so they don't fire later.
		if (!MainGame.IfGlobalStateIs(MainGame.GSTATE_MAIN))
		{
			cur_co.UnClick();
		}
		else
		if (!cur_co.is_build)
		if (cur_co.is_clicked)
		{
			cur_co.UnClick();
			if (!cur_co.IsObjectAvailable()) return;
			
			if (cur_co.build_is_in_progress)
				cur_co.ShowBuildInProgressHint();
			else
				cur_co.ShowBuildUpMenu();
		}
	}
	
	private void OnCheckBuildSuccessed(System.Object obj)
	{
		CityObject cur_co = obj as CityObject;
		
		cur_co.StartBuildPhase();
		
		// The flag is cleared after playing, so the effect plays only once.
		if (cur_co.need_to_play_finish_build_effect)
		{
			cur_co.PlayFinishBuildingEffect();
			cur_co.need_to_play_finish_build_effect = false;
		}
	}
	
	/// <summary>
	/// A new object (step 0, never started) is charged its first phase once and starts it when
	/// paid; unpaid, it waits for the build window (start time 0: asked). A phase in progress
	/// ends once more than its phase_time has passed, as in the other rules: start 1000 with 60 s
	/// ends at 1061. Until then its build frames follow the time done.
	/// </summary>
	private void CheckBuild(CityObject cur_co, int now)
	{
		if (cur_co.is_build)
			return;
		
		if (cur_co.build_is_in_progress)
		{
			if (now - cur_co.build_phase_start_time > cur_co.phase_build_time)
			{
				cur_co.build_is_in_progress = false;
				MainGame.player.SetDirty();
				CityObjectHint.OnRemoved(cur_co);
			}
			else
				cur_co.DrawBuildPhaseAnimation();
		}
		else if (cur_co.build_step == 0 && cur_co.build_phase_start_time == -1)
		{
			cur_co.build_phase_start_time = 0;
			MainGame.player.SpendRes(cur_co.GetCurBuildPhase().price, delegate { OnCheckBuildSuccessed(cur_co); }, cur_co.GetPopTextCoords());
		}
	}
}
