/*
 * Manages the roads under construction for one road id on parent_map. StartNewRoad creates a
 * BuildingRoad and makes it current, and MakeRoadTo and MakeRoadToNearest route that current road,
 * so StartNewRoad must run first. BuildAllRoads commits every road, empties the list, marks the
 * map's roads dirty and re-sorts the iso engine; ClearAllRoads discards them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class RoadBuilder
{
	public int road_id;
	public GJIsoRoadMap parent_map;
	
	public BuildingRoad cur_road;
	
	public List<BuildingRoad> building_roads;
	
	public RoadBuilder(int r_id)
	{
		building_roads = new List<BuildingRoad>();
		road_id = r_id;
	}
	
	public virtual void StartNewRoad(int x, int y)
	{
		Debug.Log("StartNewRoad");
		// parent_map must be set before this, because the new road keeps it as its map.
		cur_road = new BuildingRoad(parent_map);
		cur_road.builder = this;
		building_roads.Add(cur_road);
		
		cur_road.StartRoad(x, y, road_id);
	}
	
	public virtual void ClearAllRoads()
	{
		foreach (BuildingRoad cur_road in building_roads)
		{
			cur_road.ClearWay();
		}
		building_roads.Clear();
	}
	
	public virtual void SortAllRoad(RoadMaskList mask, bool sort_new_roads)
	{
		foreach (BuildingRoad cur_road in building_roads)
		{
			cur_road.SortRoad(mask, sort_new_roads);
		}
	}
	
	public virtual void BuildAllRoads()
	{
		foreach (BuildingRoad cur_road in building_roads)
		{
			cur_road.BuildWay();
		}
		building_roads.Clear();
		
		MainGame.player.GetCurrentMap().MakeRoadsDirty();
		
		GJIsoEngine.Sort();
	}
	
	public virtual void MakeRoadTo(int x, int y)
	{
		cur_road.MakeRoadTo(x, y);
	}
	
	public virtual void MakeRoadToNearest()
	{
		// Looks for the nearest existing road from the current road's start, passing 15 to the
		// map's search.
		Vector2 nearest = parent_map.GetNearestRoadFrom((int)cur_road.start.x, (int)cur_road.start.y,15);
		cur_road.MakeRoadTo((int)nearest.x, (int)nearest.y );
	}
}
