/*
 * Runs the rent cycle for houses in its one type group. Each update skips houses that ignore
 * rules, are charmed or are temporarily disabled. For every other house it refreshes rent
 * readiness and then handles a pending click on it.
 */
using System;
using UnityEngine;
using Random=UnityEngine.Random;

[System.Serializable]
public class R_CORent : GJGameRule
{
  // creators
  public R_CORent( int[] ge_types ) {
    GJGameObjectTypeGroup group = new GJGameObjectTypeGroup( ge_types );
    groups.Add( group );
  }
  // missions
  public override void Update () {
    var now = GJCommon.current_timestamp;
    foreach( GJGameObject obj in groups[0].objects ) {
      if( obj.ignore_rules ) {
        continue;
      }
      var cur_house = obj as COHouse;
      if ((cur_house.is_charmed) || (cur_house.temporary_disabled))
      {
        continue;
      }
      // CheckRent runs before TryCollectRent, so a house whose rent becomes ready in this update
      // can be collected by the same click.
      CheckRent( cur_house, now );
      TryCollectRent( cur_house, now );
    }
  }
  // checks for the rent recharge
  void CheckRent( COHouse cur_house, int now ) {
    if( cur_house.is_build_ready ) {
      cur_house.rent_ready = cur_house.rent_ready;
      if( cur_house.rent_start_time == -1 )
        cur_house.rent_start_time = GJCommon.GetNowTimestamp();
      // Rent becomes ready once more than the build phase's house_rent_time has passed since
      // rent_start_time. For example, with a start of 100 and a rent time of 60, it turns ready at
      // 161.
      if( !cur_house.rent_ready && (now - cur_house.rent_start_time) > cur_house.GetCurBuildPhase().house_rent_time ) {
        cur_house.rent_ready = true;
        MainGame.player.SetDirty();
        CityObjectHint.OnRemoved(cur_house);
      } else if( cur_house.rent_ready && cur_house.no_orb )
        cur_house.rent_ready = true;
    }
  }
  // tries to collect rent
  void TryCollectRent( COHouse cur_house, int now ) {
    // Outside the main state, or while a building is being placed, the click is dropped and
    // nothing is collected.
    if( !MainGame.IfGlobalStateIs( MainGame.GSTATE_MAIN ) || MainGame.building_object != null )
      cur_house.UnClick();
    if( cur_house.is_build_ready && cur_house.is_clicked && cur_house.IsObjectAvailable() )
      if( cur_house.rent_ready )
        cur_house.CollectRent();
      else
        new CityObjectHint(cur_house);
    // Built houses have their click cleared after processing, so each click acts only once.
    if( cur_house.is_build_ready ) cur_house.UnClick();
  }
}
