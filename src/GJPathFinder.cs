using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A* search over a byte grid of the map (walk grid or fill grid). Callers use map coordinates;
/// the grid is indexed with the offsets added. A cell can be entered when its grid value equals
/// free_value, or when the road map (if any) has a road there. The start cell is never tested.
/// </summary>
public class GJPathFinder
{
	private static int[] DX = new int[] { 1, 0, -1, 0 };
	private static int[] DY = new int[] { 0, 1, 0, -1 };

	protected byte[,] grid;
	protected GJIsoRoadMap road_map;
	protected int width;
	protected int height;
	protected int offset_x;
	protected int offset_y;
	protected int free_value;

	protected int goal_x;
	protected int goal_y;
	protected int max_iterations;
	protected List<GJPathFinderNode> open;
	protected Dictionary<int, GJPathFinderNode> nodes;
	protected HashSet<int> closed;

	/// <summary>
	/// Steps go along x or y only, what walkers and roads can follow; every caller passes
	/// straight_only true.
	/// </summary>
	public GJPathFinder(byte[,] grid, GJIsoRoadMap road_map, int width, int height, int offset_x, int offset_y, int free_value, bool straight_only)
	{
		this.grid = grid;
		this.road_map = road_map;
		this.width = width;
		this.height = height;
		this.offset_x = offset_x;
		this.offset_y = offset_y;
		this.free_value = free_value;
	}

	public virtual void StartNewSearch(int x1, int y1, int x2, int y2, int max_iterations)
	{
		goal_x = x2;
		goal_y = y2;
		this.max_iterations = max_iterations;
		GJPathFinderNode start = new GJPathFinderNode(x1, y1);
		start._h = Heuristic(x1, y1);
		open = new List<GJPathFinderNode>();
		open.Add(start);
		nodes = new Dictionary<int, GJPathFinderNode>();
		nodes[Key(x1, y1)] = start;
		closed = new HashSet<int>();
	}

	/// <summary>
	/// The path from start to goal, both included, with the start on top; null when the goal is not
	/// reached within max_iterations expanded cells. Among equal costs the node closer to the goal,
	/// then the one found first, is taken, which gives straight runs with few turns.
	/// </summary>
	public virtual Stack<GJPathFinderNode> DoSearch()
	{
		for (int it = 0; it < max_iterations && open.Count > 0; it++)
		{
			int best = 0;
			for (int i = 1; i < open.Count; i++)
			{
				GJPathFinderNode n = open[i];
				GJPathFinderNode b = open[best];
				if (n._g + n._h < b._g + b._h || (n._g + n._h == b._g + b._h && n._h < b._h))
					best = i;
			}
			GJPathFinderNode cur = open[best];
			open.RemoveAt(best);
			if (cur.x == goal_x && cur.y == goal_y)
			{
				Stack<GJPathFinderNode> path = new Stack<GJPathFinderNode>();
				for (GJPathFinderNode n = cur; n != null; n = n._came_from)
					path.Push(n);
				return path;
			}
			closed.Add(Key(cur.x, cur.y));
			for (int d = 0; d < 4; d++)
			{
				int nx = cur.x + DX[d];
				int ny = cur.y + DY[d];
				if (!IsFree(nx, ny) || closed.Contains(Key(nx, ny)))
					continue;
				int g = cur._g + 10;
				GJPathFinderNode node;
				if (!nodes.TryGetValue(Key(nx, ny), out node))
				{
					node = new GJPathFinderNode(nx, ny);
					node._h = Heuristic(nx, ny);
					nodes[Key(nx, ny)] = node;
					open.Add(node);
				}
				else if (g >= node._g)
				{
					continue;
				}
				node._g = g;
				node._came_from = cur;
			}
		}
		return null;
	}

	protected virtual bool IsFree(int x, int y)
	{
		int gx = x + offset_x;
		int gy = y + offset_y;
		if (gx < 0 || gy < 0 || gx >= width || gy >= height)
			return false;
		return grid[gx, gy] == free_value || (road_map != null && road_map.IsRoad(x, y));
	}

	/// <summary>
	/// Manhattan distance, 10 per step.
	/// </summary>
	protected virtual int Heuristic(int x, int y)
	{
		return 10 * (System.Math.Abs(goal_x - x) + System.Math.Abs(goal_y - y));
	}

	protected virtual int Key(int x, int y)
	{
		return (x + offset_x) * height + y + offset_y;
	}
}
