using UnityEngine;
using System.Collections.Generic;
using System;

[Serializable]
public class R_CORemoveJunk : GJGameRule{
	public R_CORemoveJunk (int[] ge_types)
	{
		GJGameObjectTypeGroup group = new GJGameObjectTypeGroup (ge_types);
		this.groups.Add (group);
		split_parts = 3;
	}
	
	public override void Update(){
		List<GJGameObject> objects = groups[0].objects;	
		// Each frame takes a third of the group from cur_counter on, rounded up: with 10 objects
		// that is 4, and with 1 or 2 it is 1.
		int len = cur_counter + (objects.Count + split_parts - 1) / split_parts;
		while(cur_counter < len) {
			if(cur_counter>=objects.Count){ 
				// The end of the list wraps back to the start for the next frame.
				cur_counter=0;
				break;
			}
			COJunk cur_co = objects[cur_counter++] as COJunk;
			if(cur_co.ignore_rules || !cur_co.is_clicked) continue;
			
			//check may be this object  need to be unclicked right now			
			if( !cur_co.IsObjectAvailable()) {
				cur_co.UnClick();				
				continue;
			}
				
			int now = GJCommon.current_timestamp;						
			this.StartRemoving(cur_co);
		}
	}		
	private void StartRemoving(COJunk cur_co)
	{
		if (!MainGame.IfGlobalStateIs (MainGame.GSTATE_MAIN) && cur_co.is_clicked)
			cur_co.UnClick ();
		if (cur_co.is_clicked) {
			cur_co.UnClick();
			// An object already being removed is only unclicked, so the removal flag is set once.
			if(cur_co.removing_is_in_progress)
				return;
			else{
				cur_co.removing_is_in_progress=true;					
			}
		}
		
	}



}
