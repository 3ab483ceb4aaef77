/*
 * Holds one road being laid out before it is committed: a start tile and a list of preview CORoad
 * objects. StartRoad places a preview tile at the start. MakeRoadTo clears the previous preview,
 * finds a path from start to the target, marks each tile in the road map, collects the existing
 * roads next to the path and has the builder re-pick road shapes. BuildWay commits the tiles the
 * road map still needs and discards the rest, while ClearWay undoes the preview. MakeRoadTo routes
 * from start, so StartRoad must run first.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class BuildingRoad
{
	public int road_id;

	public RoadBuilder builder;
	
	public List<CORoad> road_way;
	public Vector2 start;
	public GJIsoRoadMap map;
	
	public List<CORoad> old_roads;
	
	public BuildingRoad(GJIsoRoadMap m)
	{
		road_way = new List<CORoad>();
		old_roads = new List<CORoad>();
		
		map = m;
	}
	
	/// <summary>
	/// Iteration limit passed to each path search in PlaceRoadOnPath.
	/// </summary>
	[NonSerialized]private static int A_STAR_MAX_ITERATIONS = 200;
	public virtual	void StartRoad(int x, int y, int r_id)
	{
		
		start = new Vector2(x, y);
		
		road_id = r_id;
		GJIsoObjectPlaced road_obj = new GJIsoObjectPlaced(road_id, CityObject.T_ROAD, x, y);
		
		CityObject cur_significant_road = AddBuildingRoad(road_obj);
		road_way.Add(cur_significant_road as CORoad);
		
	}
	
	private CityObject AddBuildingRoad(GJIsoObjectPlaced o)
	{
		CORoad res = CityObject.CreateCObyType(o) as CORoad;
		
		res.ReInitSavedObject(MainGame.player.GetCurrentMap());
		
		return res;
	}
	

	private void AddRoadToRoadMap()
	{
		foreach(CORoad co in road_way)
		{
			// Tiles are marked with 2, and ClearWay later calls FixRoadAtCoord on the same
			// coordinates.
			map.SetRoadAtCoord((int)co.x, (int)co.y, 2);
		}
	}
	
	private void FillOldRoadList()
	{
		old_roads.Clear();
		PlayerMap cur_map = MainGame.player.GetCurrentMap();
		// A position that neighbours several path tiles is added only once. A position whose road
		// is null is marked as handled but not added.
		List<Vector2> handled_list = new List<Vector2>();
		foreach(CORoad co in road_way)
		{
			Dictionary<Vector2, CORoad> nearby_dict = cur_map.GetRoadNearXY((int)co.x, (int)co.y);
			foreach(Vector2 pos in nearby_dict.Keys)
			{
				if (handled_list.Contains(pos)) continue;
				handled_list.Add(pos);
				
				if (nearby_dict[pos] != null)
				{
					old_roads.Add(nearby_dict[pos]);
				}
			}
		}
	}
	
	public virtual void MakeRoadTo(int x, int y)
	{
		// Clearing first removes and unmarks the previous preview, so repeated calls replace the
		// path instead of stacking tiles.
		ClearWay();
		PlaceRoadOnPath((int)start.x, (int)start.y, x, y);
		AddRoadToRoadMap();
		FillOldRoadList();
		
		builder.SortAllRoad(MainGame.road_mask, true);
	}
	
	public virtual void ClearWay()
	{
		foreach(CityObject cur_co in road_way)
		{
			map.FixRoadAtCoord((int)cur_co.x, (int)cur_co.y);
			cur_co.KillMe();
		}
		road_way.Clear();
		// This runs while old_roads is still filled and after the new tiles are unmarked, so the
		// neighbouring roads are re-shaped against the map without them; old_roads is cleared only
		// afterwards.
		SortRoad(MainGame.road_mask, false);
		old_roads.Clear();
	}
	
	public virtual void SortRoad(RoadMaskList mask, bool sort_new_roads)
	{
		foreach (CORoad co in old_roads)
		{
			mask.GetRoad(co, map);
		}
		
		if (!sort_new_roads) return;
		
		foreach (CORoad co in road_way)
		{
			mask.GetRoad(co, map);
		}
	}
	
	public virtual void BuildWay()
	{
		foreach(CORoad cur_co in road_way)
		{
			if (map.IsItNeedToPlaceNewRoadAtCoord((int)cur_co.x, (int)cur_co.y))
			{
				cur_co.ignore_rules = false;
				MainGame.player.GetCurrentMap().PlaceRoad(cur_co);
			}
			else
			{
				cur_co.KillMe();
			}
		}
		road_way.Clear();
		old_roads.Clear();
	}
	
	private void PlaceRoadOnPath(int x1, int y1, int x2, int y2)
	{
		GJPathFinder pathfinder = new GJPathFinder(MainGame.player.GetCurrentMap().map_fill_grid, map, PlayerMap.MAP_SIZE, PlayerMap.MAP_SIZE, PlayerMap.MAP_OFFSET_X, PlayerMap.MAP_OFFSET_Y, 0, true);
		pathfinder.StartNewSearch(x1, y1, x2, y2, A_STAR_MAX_ITERATIONS);
		// DoSearch returns null when no path is found; otherwise tiles are added in the order they
		// are popped.
		Stack<GJPathFinderNode> res = pathfinder.DoSearch();
		if (res != null)
		{
			GJPathFinderNode calc_node = null;
			while (res.Count > 0)
			{
				calc_node = res.Pop();
				GJIsoObjectPlaced road_obj = new GJIsoObjectPlaced(road_id, CityObject.T_ROAD, calc_node.x, calc_node.y);
				road_way.Add(AddBuildingRoad(road_obj) as CORoad);
			}
		}
		else
		{
			Debug.LogWarning("No Path Found From x = " + x1 + " y = " + y1);
		}
	}
}
