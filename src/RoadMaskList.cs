/*
 * Maps a five-bit neighbour code to a road shape. FillRoadMask registers each rotation of a road
 * object from its 3x3 grid, and GetRoad builds the same code from the road map around a tile and
 * applies the matching mask.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class RoadMaskList
{
	private Dictionary<int, RoadMask> mask_list;
	
	public RoadMaskList(){ mask_list = new Dictionary<int, RoadMask>(); }
	
	/// <summary>
	/// Each flag is a distinct bit, so any set of sides sums to a unique code from 0 to 31.
	/// </summary>
	[NonSerialized] public static int M_LEFT = 1;
	[NonSerialized] public static int M_RIGHT = 2;
	[NonSerialized] public static int M_UP = 4;
	[NonSerialized] public static int M_DOWN = 8;
	[NonSerialized] public static int M_CENTER = 16;
	
	public virtual void AddMask(int id, int rot_id, bool[,] mask)
	{
		RoadMask calc_mask = new RoadMask(id, rot_id);
		int s_summ = 0;
		// Grid cells [1,0], [1,2], [0,1] and [2,1] match GetRoad's y-1, y+1, x-1 and x+1 checks.
		if (mask[1,0]) s_summ += M_UP;
		if (mask[1,1]) s_summ += M_CENTER;
		if (mask[1,2]) s_summ += M_DOWN;
		if (mask[0,1]) s_summ += M_LEFT;
		if (mask[2,1]) s_summ += M_RIGHT;
		
		try
		{
			// Code 0 is never stored. A duplicate code makes Add throw, which is caught and only
			// logged, and the first mask is kept.
			if (s_summ != 0)
				mask_list.Add(s_summ, calc_mask);
		}
		catch(Exception)
		{
			Debug.Log("Two objects with the same road mask=" + s_summ + ", IDs: " + id + " and " + mask_list[s_summ].obj_id);
		}
	}
	
	public virtual void FillRoadMask(GJIsoObject o)
	{
		int cur_mask_id = 0;
		foreach(GJIsoObjectRotation rot in o.rotations)
		{
			AddMask(o.id, cur_mask_id, rot.data_grid);
			cur_mask_id ++;
		}
	}
	
	public virtual void GetRoad(CORoad co, GJIsoRoadMap map)
	{
		int x, y;
		x = (int)co.x;
		y = (int)co.y;
		
		int s_summ = 0;
		// For example, a road on this tile and on both its left and right gives 16+1+2 = 19.
		if (map.IsRoad(x, y-1))	s_summ += M_UP;
		if (map.IsRoad(x, y))	s_summ += M_CENTER;
		if (map.IsRoad(x, y+1)) s_summ += M_DOWN;
		if (map.IsRoad(x-1, y)) s_summ += M_LEFT;
		if (map.IsRoad(x+1, y)) s_summ += M_RIGHT;
		
		try
		{
			// A code with no entry throws, which is caught and logged, and the road is left
			// unchanged.
			RoadMask calc_mask = mask_list[s_summ];
			calc_mask.ChangeRoad(co);
		}
		catch(Exception ex)
		{
			Debug.LogWarning(ex);
			Debug.Log("GetRoad couldn't find mask " + s_summ + " in mask list!");
		}		
		
	}
}
