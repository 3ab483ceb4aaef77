/*
 * Checks the grid path search on small drawn maps, where '#' marks a blocked cell. The assembly
 * attribute runs all tests one at a time, as they share static state such as MainGame.player.
 */
using System.Linq;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The walkers' and the road builder's path search over the map grid.
public class PathFinderTests
{
	/// <summary>
	/// The first row gives the width, and the array is indexed [x, y].
	/// </summary>
	static byte[,] Grid(params string[] rows)
	{
		var g = new byte[rows[0].Length, rows.Length];
		for (int y = 0; y < rows.Length; y++)
			for (int x = 0; x < rows[y].Length; x++)
				g[x, y] = (byte)(rows[y][x] == '#' ? 1 : 0);
		return g;
	}

	[Fact]
	public void GoesRoundAWallInStraightSteps()
	{
		var grid = Grid("..#..", "..#..", "..#..", ".....");
		var finder = new GJPathFinder(grid, null, 5, 4, 0, 0, 0, true);
		finder.StartNewSearch(0, 0, 4, 0, 1000);
		var path = finder.DoSearch().ToList();
		Assert.Equal((0, 0), (path[0].x, path[0].y));
		Assert.Equal((4, 0), (path[^1].x, path[^1].y));
		for (int i = 1; i < path.Count; i++)
		{
			Assert.Equal(1, System.Math.Abs(path[i].x - path[i - 1].x) + System.Math.Abs(path[i].y - path[i - 1].y));
			Assert.Equal(0, grid[path[i].x, path[i].y]);
		}
		// Worked: round the wall the path goes down 3, right 4 and up 3, which is 10 steps and 11
		// cells.
		Assert.Equal(11, path.Count);
	}

	[Fact]
	public void NoPathWhenTheGoalIsWalledOff()
	{
		var grid = Grid("..#..", "..#..", "..#..", "..#..");
		var finder = new GJPathFinder(grid, null, 5, 4, 0, 0, 0, true);
		finder.StartNewSearch(0, 0, 4, 0, 1000);
		// No path gives null, not an empty list.
		Assert.Null(finder.DoSearch());
	}
}
