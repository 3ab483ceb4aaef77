/*
 * In map-editing state only, a click on an available, movable object starts moving it: its
 * position and rotation are saved, it becomes the building object and moving starts. A charmed
 * object shows a refusal window instead.
 */
using System;
using UnityEngine;

[Serializable]
public class R_COMove : GJGameRule
{
	public R_COMove(int[] ge_types) : base()
	{
		GJGameObjectTypeGroup group = new GJGameObjectTypeGroup(ge_types);
		groups.Add(group);
	}
	
    public override void Update()
    {
		if (!MainGame.IfGlobalStateIs(MainGame.GSTATE_MAP_EDITING)) return;

		foreach (GJGameObject  obj in groups[0].objects)
		{
			CityObject cur_co = obj as CityObject;
			
			// While an object is already being placed, clicks on the others are dropped.
			if (MainGame.building_object != null)
				cur_co.UnClick();
			

			if (!cur_co.IsObjectAvailable()) continue;

			TryToMove(cur_co);	
		}
    }
	
	public virtual void TryToMove(CityObject cur_co)
	{
		if (cur_co.is_clicked)
		{
			if (cur_co.IsObjectAvailable())
			if (cur_co.data.all_movable)
			{
				if (cur_co.is_charmed)
				{
					new SimpleWindow(GJL.L("HDR_CANT_MOVE_CHARMED"), GJL.L("TXT_CANT_MOVE_CHARMED"), string.Empty, null);
				}
				else
				{
					MainGame.SetBuildingObject(cur_co);

					
					MainGame.old_building_position = new Vector3(cur_co.x, cur_co.y, cur_co.GetZ());
					MainGame.old_building_position_rot = cur_co.rotation;
					
					
					MainGame.me.StartMoving();
				}
			}
			// The click is consumed whatever the outcome, including for objects that cannot move.
			cur_co.UnClick();
		}
	}
}
