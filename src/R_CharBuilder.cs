/*
 * Advances builder characters in its one type group, except those that ignore rules. Each update
 * passes them the seconds elapsed since the previous update.
 */
using System;
using UnityEngine;
using Random=UnityEngine.Random;

[System.Serializable]
public class R_CharBuilder : GJGameRule
{
  // object between updates
  float last_time;
  // creators
  public R_CharBuilder( int[] ge_types ) {
    GJGameObjectTypeGroup group = new GJGameObjectTypeGroup( ge_types );
    groups.Add( group );
    last_time = 0;
  }
  // missions
  public override void Update () {
    // calc time delta
    var ticks = GJCommon.ticks_in_seconds;
    // On the first update last_time is zero, so it is seeded with now and the delta is zero.
    if( last_time == 0 )
      last_time = ticks;
    var time_delta = ticks - last_time;
    // process
    foreach( GJGameObject obj in groups[0].objects ) {
      if( obj.ignore_rules ) {
        continue;
      }
      var walker = obj as CharBuilder;
      walker.OnUpdate( time_delta );
    }
    // done
    last_time = ticks;
  }
}
