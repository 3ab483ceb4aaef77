using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class R_COExpansion : GJGameRule
{
	public R_COExpansion(int[] ge_types) : base()
	{
		GJGameObjectTypeGroup group = new GJGameObjectTypeGroup(ge_types);
		groups.Add(group);
		split_parts = 6;
	}
	
    /// <summary>
    /// Work is spread over frames. Each call checks a sixth of the objects, rounded up, resuming
    /// at cur_counter. For example, 20 objects give 4 per call and 1 to 6 give 1, and reaching the
    /// end resets the counter to 0.
    /// </summary>
    public override void Update()
    {
		List<GJGameObject> objects = groups[0].objects;
		
		int process_count = cur_counter + (objects.Count + split_parts - 1) / split_parts;
		
		while (cur_counter < process_count)
		{
			if (cur_counter >= objects.Count)
			{
				cur_counter = 0;
				break;
			}
			
			GJGameObject obj = objects[cur_counter];
			cur_counter ++;
			
			
			COExpansion exp = obj as COExpansion;
			
			if (exp.ignore_rules) continue;
			
			if (!exp.is_clicked) continue;
			
			// Clearing the click here makes the dialog check below fail.
			if (!MainGame.IfGlobalStateIs(MainGame.GSTATE_MAIN))
			{
				exp.UnClick();
			}
			
			if (exp.is_clicked)
			{
				Debug.Log("ShowExpansionDialog");
				exp.UnClick();
				GameGUI.ShowExpansionDialog(exp);
			}
			
		}
    }
}
