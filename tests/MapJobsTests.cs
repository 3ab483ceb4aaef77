using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using Xunit;

// Playing on the map: removing junk (and junk coming back while the player is away), opening the
// expansion through its quest, the walkers of the pop house, the weather. Each run first taps
// the bare ground at (850,250), which ends the greeting of a new city.
public class MapJobsTests
{
	const string Begin = "wait 14\nclick 850 250\nwait 1\n";

	static string[] Map(HostRun run) => Save(run)[1].Split('#');

	static string[] Items(string section) => section.Split('|', StringSplitOptions.RemoveEmptyEntries);

	[Fact]
	public void RemovingJunkPaysCollectsItsDropAndJunkGrowsBackInItsExpansion()
	{
		// Three rocks at once, then a tree once only two pieces are left.
		var first = HostRun.Start(Begin + "click 252 389\nwait 0.5\nclick 752 359\nwait 0.5\nclick 512 539\nwait 5\n"
			+ "click 532 254\nwait 6\nscreen\nquit\n");
		var screen = Shown.Screens(first.Output).Single();
		Assert.DoesNotContain(screen, s => s.Name == "rock" || s.Name == "trees" && s.X == 532);
		Assert.Contains(screen, s => s.Kind == "text" && s.Name == "275" && s.Y > 700);
		// Paid 3 x 5 + 10 coins, got 3 x (3 ore, 2 xp) and 8 wood, 3 xp.
		Assert.StartsWith("275}48}40}5}19}10}9}", first.Prefs["player_save"]);
		Assert.Single(Items(Map(first)[3]));

		// Back 1000 s later: two spawn periods (the most junk_generation_max_phases allows) of one
		// piece each, inside expansion 1 (-10..10).
		var prefs = JsonSerializer.Deserialize<System.Collections.Generic.Dictionary<string, string>>(File.ReadAllText(first.PrefsFile));
		var save = prefs["player_save"].Split('\n');
		save[13] = (int.Parse(save[13]) - 1000).ToString();
		prefs["player_save"] = string.Join("\n", save);
		File.WriteAllText(first.PrefsFile, JsonSerializer.Serialize(prefs));
		var second = HostRun.Start("wait 14\nquit\n", first.PrefsFile);
		var junk = Items(Map(second)[3]).Select(j => j.Split(':').Take(7).Select(int.Parse).ToArray()).ToList();
		Assert.Equal(3, junk.Count);
		Assert.All(junk.Skip(1), j => Assert.True(j[1] >= -10 && j[1] + j[5] <= 10 && j[2] >= -10 && j[2] + j[6] <= 10));
	}

	[Fact]
	public void TheFogShowsTheExpansionQuestThatOpensItOnceMet()
	{
		var run = HostRun.Start(Begin + "click 192 234\nwait 1.5\nscreen\nclick 812 604\nwait 1.5\nclick 252 389\nwait 5\n"
			+ "click 192 234\nwait 1.5\nscreen\nclick 742 194\nwait 2\nscreen\nquit\n");
		var screens = Shown.Screens(run.Output);
		Assert.Contains(screens[0], s => s.Name == "New lands");
		Assert.Contains(screens[0], s => s.Name == "0/1");
		Assert.DoesNotContain(screens[0], s => s.Name == "Complete");
		Assert.Contains(screens[1], s => s.Name == "1/1");
		Assert.Contains(screens[1], s => s.Name == "Complete" && s.X == 742 && s.Y == 194);
		Assert.DoesNotContain(screens[2], s => s.Name == "fog" || s.Name == "fence");
		// No fog blocks, no closed expansion: its land can be built on; the quest is done and paid.
		var map = Map(run);
		Assert.Equal("", map[5]);
		Assert.Equal("", map[7]);
		Assert.DoesNotContain(Items(map[4]), o => o.StartsWith("1046:"));
		Assert.StartsWith("300#", Save(run)[2]);
		Assert.Contains("\"quest\":\"300\", \"finished\":true", run.Output);
		Assert.StartsWith("315}", run.Prefs["player_save"]);
	}

	[Fact]
	public void ThePopHouseSendsOneWalkerThatWalksGoesHomeAndVanishes()
	{
		var run = HostRun.Start(Begin + string.Concat(Enumerable.Repeat("wait 0.25\nscreen\n", 100)) + "quit\n");
		var walkers = Shown.Screens(run.Output).Select(s => s.Where(w => w.Name.StartsWith("walker_")).ToList()).ToList();
		Assert.All(walkers, w => Assert.True(w.Count <= 1));
		Assert.True(walkers.Where(w => w.Count == 1).Select(w => (w[0].X, w[0].Y)).Distinct().Count() > 10);
		int home = run.Output.IndexOf("Reached destination", run.Output.IndexOf("> screen"));
		Assert.True(home > 0);
		Assert.Contains(Shown.Screens(run.Output.Substring(home)), s => !s.Any(w => w.Name.StartsWith("walker_")));
	}

	[Fact]
	public void BirdsAndSeagullsFlyAndFadeUnderADialog()
	{
		var run = HostRun.Start(Begin + "screen\nwait 1\nscreen\nclick 192 234\nwait 1.5\nscreen\nclick 812 604\nwait 1.5\nscreen\nquit\n");
		var flying = Shown.Screens(run.Output).Select(s => s.Where(b => b.Name.StartsWith("bird_") || b.Name.StartsWith("seagull_")).ToList()).ToList();
		Assert.NotEmpty(flying[0]);
		Assert.NotEmpty(flying[1]);
		Assert.Empty(flying[0].Intersect(flying[1]));
		Assert.Empty(flying[2]);
		Assert.NotEmpty(flying[3]);
		// This screen's profile (a tablet) has rain and clouds off.
		Assert.DoesNotContain(Shown.Screens(run.Output).SelectMany(s => s), s => s.Name.StartsWith("rain") || s.Name.StartsWith("cloud"));
	}
}
