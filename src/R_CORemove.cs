/*
 * In object-deleting state, acts on clicked, available objects. Roads are collected and removed
 * from the current map after the loop. Any other object either shows a refusal window (charmed,
 * not in the shop, a dummy that can't be deleted, or a pop house) or becomes the building object
 * and opens the delete dialog.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class R_CORemove : GJGameRule
{
	public R_CORemove(int[] ge_types) : base()
	{
		GJGameObjectTypeGroup group = new GJGameObjectTypeGroup(ge_types);
		groups.Add(group);
	}
	
	/// <summary>
	/// Static, so it is shared by all instances; it is emptied at the start of each deleting-state
	/// update.
	/// </summary>
	[NonSerialized] static List<CityObject> to_remove = new List<CityObject>();

    public override void Update()
    {
		if (!MainGame.IfGlobalStateIs(MainGame.GSTATE_OBJ_DELETING)) return;
		
		if (to_remove.Count != 0) to_remove.Clear();
		
		foreach (GJGameObject  obj in groups[0].objects)
		{
			CityObject cur_co = obj as CityObject;

			// While an object is already being placed, clicks are dropped.
			if (MainGame.building_object != null)
				cur_co.UnClick();

			if (!cur_co.IsObjectAvailable()) continue;
			
			if (cur_co.is_clicked) 
			{
				TryToRemove(cur_co);	
			}
		}
		
		if (to_remove.Count != 0)
		foreach (CityObject cur_co in to_remove)
		{
			MainGame.player.GetCurrentMap().RemoveObject(cur_co);
		}
    }
	
	

	public virtual void TryToRemove(CityObject cur_co)
	{
Debug.Log("TryToRemove " + cur_co.data.all_id);
		if (cur_co.data.all_type != CityObject.T_ROAD)
		{
			
			if (cur_co.is_charmed)
				new SimpleWindow(GJL.L("HDR_CANT_REMOVE_CHARMED"), 
					GJL.L("TXT_CANT_REMOVE_CHARMED"), string.Empty, null);
			else
			if ((!cur_co.data.all_in_shop) || ((cur_co.co_type == CityObject.T_DUMMY) && (!cur_co.data.dummy_can_delete)))
			{
				new SimpleWindow(GJL.L("HDR_CANT_REMOVE_THIS"), 
					GJL.L("TXT_CANT_REMOVE_THIS"), string.Empty, null);
			}
			else
			if (cur_co.co_type == CityObject.T_POPHOUSE)
			{
				new SimpleWindow(GJL.L("HDR_CANT_REMOVE_THIS"), 
					GJL.L("TXT_CANT_REMOVE_POPHOUSE"), string.Empty, null);
			}				
			else
			{
				MainGame.SetBuildingObject(cur_co);
				GameGUI.ShowDeleteCODialog(cur_co);
			}
			cur_co.UnClick();
		}
		else
		{
			// Roads get no dialog; they are queued and removed after the loop.
			to_remove.Add(cur_co);
		}
	}
}
