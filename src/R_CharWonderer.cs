/*
 * Advances wanderer characters in its one type group by the seconds since the previous update,
 * skipping those that ignore rules. The first update gets a zero delta.
 */
using System;
using System.Linq;
using UnityEngine;
using Random=UnityEngine.Random;

[System.Serializable]
public class R_CharWonderer : GJGameRule
{
  // object between updates
  float last_time;
  // creators
  public R_CharWonderer( int[] ge_types ) {
    GJGameObjectTypeGroup group = new GJGameObjectTypeGroup( ge_types );
    groups.Add( group );
    last_time = 0;
  }
  // missions
  public override void Update () {
    // calc time delta
    var ticks = GJCommon.ticks_in_seconds;
    if( last_time == 0 )
      last_time = ticks;
    var time_delta = ticks - last_time;
    // process
    for( int i=groups[0].objects.Count-1; i>=0; --i ) {
      if( i >= groups[0].objects.Count ) {
        break;
      }
      GJGameObject obj = groups[0].objects[i];
      if( obj.ignore_rules ) {
        continue;
      }
      var walker = obj as CharWonderer;
      walker.OnUpdate( time_delta );
    }
    // done
    last_time = ticks;
  }
}
