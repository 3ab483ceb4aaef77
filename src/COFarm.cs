/*
 * A product building that, while an order is in production, plays one of three order animation
 * phases. The animation name is chosen by the current upgrade level when a matching name exists.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class COFarm : COProduct
{
	public COFarm()
	{
		List<int> t = new List<int>();
		t.Add( GEOT.T_CO_REMOVE );
		t.Add( GEOT.T_CO_TO_INVENTORY );
		t.Add( GEOT.T_CO_MOVE );
		t.Add( GEOT.T_CO_BUILD );
		t.Add( GEOT.T_CO_PRODUCT );
		InitGETypes( t );
	}
	
	public override bool DrawSpecialBuildingAnimation()
	{
		// With no order, nothing is played and false is returned.
		if(order_in_production == null)
			return false;
		
		// Phase 2 means the product is ready, phase 1 means less than a third of the order time
		// remains, and phase 0 covers the rest.
		if(product_is_ready)
		{
			PlayOrderPhaseAnimation(2);
			
		} else if (GetProductionLeftTime() < order_in_production.order_time / 3)
		{
			PlayOrderPhaseAnimation(1);
		} else {
			PlayOrderPhaseAnimation(0);
		}
		return true;
	}
	
	public virtual void PlayOrderPhaseAnimation(int phase)
	{
		string str_level = string.Empty;
		if(cur_upgrade>0)
			str_level = cur_upgrade+"_";
		
		string str_animname = "build_"+ order_in_production.id+"_"+phase;
		
		// For example, upgrade 2, order 7 and phase 1 give "2_build_7_1". If current_rt has no
		// animation by that name, it falls back to "build_7_1".
		string anim_name = str_level + str_animname;

		if(current_rt.GetAnimationByName(anim_name) == null)
			anim_name = str_animname;
		
		PlayAnimation( anim_name );
	}
	
	public override void SetWorkAnimation( bool work )
	{
		
	}
}
