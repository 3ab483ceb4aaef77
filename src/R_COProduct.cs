using UnityEngine;
using System;

[Serializable]
public partial class R_COProduct : GJGameRule{
	public R_COProduct (int[] ge_types)
	{
		GJGameObjectTypeGroup group = new GJGameObjectTypeGroup (ge_types);
		this.groups.Add (group);
	}
	public override void Update(){
		int now = GJCommon.current_timestamp;		
		foreach (GJGameObject obj in groups[0].objects) {
			if (obj.ignore_rules)continue;
			COProduct cur_prod = obj as COProduct;			
			// Charmed or temporarily disabled buildings are skipped, so their timers are neither
			// started nor finished here.
			if(!cur_prod.is_object_available || cur_prod.is_charmed || cur_prod.temporary_disabled) continue;	
			this.CheckProduct(cur_prod,now);
			cur_prod.DrawBuildPhaseAnimation();
			this.TryCollectProduct(cur_prod,now);	
		}
	}
	//Now check if someone product is ready ;	
	private void CheckProduct(COProduct cur_prod,int now)
	{		
		if (cur_prod .is_craft) {
			if (cur_prod.SomeOrderInProgress ()) {			
					cur_prod.CheckReadyOrder ();	
			}
		} else { //here simple product
			//is not craft			
			if (cur_prod.product_in_progress) {	
				// -1 means not started yet; the first frame in progress stamps it with the current
				// time.
				if(cur_prod.product_start_time==-1)
					cur_prod.product_start_time=now;
				// Strict comparison: with start 1000 and order_time 60, completion first shows at
				// now 1061.
				if (now - cur_prod.product_start_time > cur_prod.order_in_production.order_time) {
					cur_prod.product_in_progress=false;
					cur_prod.DrawOrderCompleteBubble();
				}
			} else { //product not in the progress of producing
				//check if we are in upgrade now
				if (cur_prod.upgrading) {
					if (cur_prod.is_upgrade_ready)
						cur_prod.FinishUpgrade ();
				} else {//here we already not in the upgrade
					// The bubble is drawn every frame while the product is ready and no_orb holds.
					if(cur_prod.product_is_ready && cur_prod.no_orb)
						cur_prod.DrawOrderCompleteBubble();
				}
			}		
		}
	}
	// A tap on a built product: craft buildings open the craft window, a ready product is
	// collected if the storage takes it, a running order or upgrade shows the hint, an idle
	// building opens the orders. Unfinished buildings keep their tap for R_COBuild.
	private void TryCollectProduct(COProduct cur_prod, int now)
	{
		if (!MainGame.IfGlobalStateIs(MainGame.GSTATE_MAIN)) {
			cur_prod.UnClick();
			return;
		}
		if (!cur_prod.is_build_ready || !cur_prod.is_clicked) return;
		cur_prod.UnClick();
		if (!cur_prod.IsObjectAvailable()) return;
		if (cur_prod.is_craft)
			cur_prod.ShowCraftMenu();
		else if (cur_prod.product_is_ready)
			MainGame.player.TryStorage(cur_prod.order_in_production.universal_drop.res, new CallableAction(delegate { CollectProduct(cur_prod, now); }), null, true);
		else if (cur_prod.product_in_progress || cur_prod.upgrading)
			new CityObjectHint(cur_prod);
		else
			cur_prod.ShowOrderMenu();
	}
	// The ready flag goes first: CollectProductIncome clears the order it drops from.
	private void CollectProduct(COProduct cur_prod, int now)
	{
		cur_prod.product_is_ready = false;
		cur_prod.CollectProductIncome(now);
		cur_prod.SetBubble(string.Empty);
	}
}
