/*
 * Pairs an object id with a rotation index; ChangeRoad gives a road that id and rotation.
 */
using System;
using UnityEngine;

[Serializable]
public class RoadMask
{
	public int obj_id;
	public int rot_id;

	public RoadMask(int id, int rot_id)
	{
		this.obj_id = id;
		this.rot_id = rot_id;
	}
	
	public virtual void ChangeRoad(CORoad co)
	{
		co.ChangeId(obj_id);
		co.rotation = rot_id;
	}
}
