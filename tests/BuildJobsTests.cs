/*
 * Plays scripted sessions through the game host and checks both what is drawn and what is saved.
 * Each test gives HostRun.Start a script of waits, clicks, drags and screen commands.
 * Shown.Screens turns the run's output into one list of drawn items per screen command, in order,
 * so screens[i] is the state at the i-th screen. Res and Map take the first two fields of
 * Save(run), the resource line and the map. The map assertions match records that open the map or
 * follow a '|' or '#', and begin with id:x:y. The coin count is the drawn number with y above 700.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

// Building the city: the shop, construction, roads, moving, removing and the inventory, played
// through the host from a new city. The new object appears at the screen centre (in the castle)
// and is dragged to the free cell at (632,404); the ok button then sits at (560,424).
public class BuildJobsTests
{
	/// <summary>
	/// Waits 14 s for the new city, then opens the shop with the button at (890,60). The same click
	/// reopens the shop later in a script.
	/// </summary>
	const string Shop = "wait 14\nclick 890 60\nwait 2\n";
	/// <summary>
	/// Enters edit mode from the HUD button at (798,42). Its tools sit on the top row, and the
	/// tests leave edit mode with (647,50).
	/// </summary>
	const string EditMenu = "click 798 42\nwait 2\n";

	static string Res(HostRun run) => Save(run)[0];
	static string Map(HostRun run) => Save(run)[1];
	/// <summary>
	/// Single throws unless exactly one drawn item has the name, so a duplicate or missing object
	/// fails the test here.
	/// </summary>
	static Shown At(List<Shown> screen, string name) => screen.Single(s => s.Name == name);

	[Fact]
	public void ShopBuildsWhatThePlayerCanPayAndRefusesWhatHeCannot()
	{
		// The statue costs 500, more than the 300 of a new city. After the press at (560,414) it
		// still shows with its ok button, and (704,414) then drops it. The flowers are placed with
		// ok at (560,424) and leave 285 coins, so they cost 15.
		var run = HostRun.Start(Shop + "click 651 166\nwait 3\nscreen\nclick 402 464\nwait 2\ndrag 512 384 632 404\nwait 1\nclick 560 414\nwait 1\nscreen\nclick 704 414\nwait 2\n"
			+ "click 890 60\nwait 2\nclick 232 464\nwait 2\ndrag 512 384 632 404\nwait 1\nclick 560 424\nwait 2\nscreen\nquit\n");
		var screens = Shown.Screens(run.Output);
		Assert.True(Has(screens[0], "Decorations") && Has(screens[0], "Flowers") && Has(screens[0], "Statue") && Has(screens[0], "500"));
		Assert.True(Has(screens[1], "statue") && Has(screens[1], "btn_ok"));
		Assert.Contains(screens[2], s => s.Name == "285" && s.Y > 700);
		Assert.Contains(screens[2], s => s.Name == "flowers" && s.X == 632 && s.Y == 404);
		Assert.StartsWith("285}", Res(run));
		// The flowers are saved as id 600 at cell -4,2, the cell drawn at (632,404). No record has
		// id 601.
		Assert.Matches(@"(^|[|#])600:-4:2:", Map(run));
		Assert.DoesNotMatch(@"(^|[|#])601:", Map(run));
	}

	[Fact]
	public void AHouseIsBuiltPhaseByPhaseAndItsLastPhaseSpedUpWithACrystal()
	{
		// The small house is dragged from (504,395), where it appears, and confirmed at (560,414).
		// After 7 s its first phase is done, and the tap at (632,400) opens its window, where
		// Build at (512,268) starts phase two. A further tap shows the speed-up, which (632,504)
		// buys.
		var run = HostRun.Start(Shop + "click 232 464\nwait 2\ndrag 504 395 632 404\nwait 1\nclick 560 414\nwait 2\nscreen\nwait 7\n"
			+ "click 632 400\nwait 1\nscreen\nclick 512 268\nwait 2\nclick 632 400\nwait 1\nscreen\nclick 632 504\nwait 3\nscreen\nquit\n");
		var screens = Shown.Screens(run.Output);
		Assert.True(screens[0].Any(s => s.Name.StartsWith("foundation_2_")) && screens[0].Any(s => s.Name.StartsWith("builder_")));
		// The first phase (20 coins) is paid at placement, the second (10 coins, 5 wood) in the window.
		Assert.Contains(screens[0], s => s.Name == "280" && s.Y > 700);
		Assert.True(Has(screens[1], "Small house") && Has(screens[1], "10 / 10") && Has(screens[1], "Build"));
		Assert.True(Has(screens[2], "Speed\\nup") && Has(screens[2], "s_res_cri"));
		Assert.Contains(screens[3], s => s.Name == "house_small" && s.X == 632 && s.Y == 404);
		Assert.Contains(screens[3], s => s.Name == "9" && s.Y > 700);
		// Worked: coins 300 − 20 − 10 = 270 and wood 40 − 5 = 35. Food 40, amber 5 and ore 10 are
		// untouched, and crystals fall to 10 − 1 = 9.
		Assert.StartsWith("270}35}40}5}10}9}", Res(run));
		// The new house is id 100 at -4,2 after a '|', so it is not the first record. The city's
		// own house opens the map.
		Assert.Matches(@"\|100:-4:2:1:0:2:2:1:1:1:-?\d+:\d+:2:", Map(run));
	}

	[Fact]
	public void ACityThatCannotPayTheFirstPhaseIsToldOnceAndTheHouseWaitsWithTheFirstPhaseInItsWindow()
	{
		// The first run only lets a new city be made and saved. Its save's first three characters,
		// the 300 coins a new city starts with, become 10 ('300}...' turns into '10}...'), and the
		// result is written back for the second run.
		var first = HostRun.Start("wait 14\nquit\n");
		first.Prefs["player_save"] = "10" + first.Prefs["player_save"].Substring(3);
		System.IO.File.WriteAllText(first.PrefsFile, System.Text.Json.JsonSerializer.Serialize(first.Prefs));
		// After the refusal, the rent of the old house (452,354) brings 10 coins; the waiting house
		// is tapped below its builder, and Build is pressed with 20 coins.
		var run = HostRun.Start(Shop + "click 232 464\nwait 2\ndrag 504 395 632 404\nwait 1\nclick 560 414\nwait 2\nscreen\nclick 690 112\nwait 2\n"
			+ "click 632 372\nwait 1\nscreen\nclick 740 532\nwait 2\nclick 452 354\nwait 8\nclick 632 372\nwait 1\nclick 512 268\nwait 2\nquit\n", first.PrefsFile);
		var screens = Shown.Screens(run.Output);
		// The message gives the shortfall: the first phase costs 20 and the city holds 10.
		Assert.Contains(screens[0], s => s.Name == "Not enough: 10 coins.");
		Assert.DoesNotContain(screens[1], s => s.Name.StartsWith("Not enough"));
		Assert.True(Has(screens[1], "10 / 20") && Has(screens[1], "3 s"));
		// Worked: 10 coins + 10 of rent − 20 for the phase = 0.
		Assert.StartsWith("0}", Res(run));
		// Step 0 started by Build: a start time, build step 0, in progress.
		Assert.Matches(@"\|100:-4:2:(-?\d+:){7}[1-9]\d*:-?\d+:0:\d+:1:", Map(run));
	}

	[Fact]
	public void ARoadIsDrawnOnTheMapAndKeptOnlyWhenApproved()
	{
		// The road item of the shop tab at (608,261) is drawn by dragging, and (389,50) approves
		// it. The second road is drawn the same way, but (479,50) is pressed instead.
		var run = HostRun.Start(Shop + "click 608 261\nwait 3\nclick 232 464\nwait 2\nscreen\ndrag 652 394 712 364\nwait 1\nclick 389 50\nwait 2\nscreen\n"
			+ "click 890 60\nwait 2\nclick 232 464\nwait 2\ndrag 612 294 672 264\nwait 1\nscreen\nclick 479 50\nwait 2\nscreen\nquit\n");
		var screens = Shown.Screens(run.Output);
		Assert.True(Has(screens[0], "hud_icon_road_accept") && Has(screens[0], "hud_icon_road_delete"));
		Assert.Contains(screens[1], s => s.Name == "road_4" && s.X == 712 && s.Y == 354);
		int Roads(int i) => screens[i].Count(s => s.Name.StartsWith("road_"));
		// Screen 2 shows the unapproved road beside the kept one. After (479,50), the count falls
		// back to that of screen 1.
		Assert.True(Roads(2) > Roads(3) && Roads(3) == Roads(1));
		// Road records have id 1016. Their x,y pairs must number as many as the road pieces drawn
		// on screen 1, with cells -4,3 and -4,6 among them.
		var roads = Regex.Matches(Map(run), @"1016:(-?\d+):(-?\d+):").Select(m => m.Groups[1].Value + "," + m.Groups[2].Value).ToList();
		Assert.Contains("-4,3", roads);
		Assert.Contains("-4,6", roads);
		Assert.Equal(Roads(1), roads.Count);
		// Roads take no coins: the line still starts with the 300 of a new city.
		Assert.StartsWith("300}", Res(run));
	}

	[Fact]
	public void InEditModeAHouseIsMovedAndTurnedButNotPutOnClosedLand()
	{
		// The city's house at (452,354) is dragged onto (172,254) and shows its ok button there.
		// After the press at (244,254) it is back at (452,354) with no button, so nothing was put
		// on that land. It is then moved to (632,404) and kept with ok at (560,404).
		var run = HostRun.Start("wait 14\n" + EditMenu + "click 452 354\nwait 1\ndrag 452 354 172 254\nwait 1\nclick 100 254\nwait 1\nscreen\nclick 244 254\nwait 1\nscreen\n"
			+ "click 452 354\nwait 1\ndrag 452 354 632 404\nwait 1\nclick 632 452\nwait 1\nclick 560 404\nwait 1\nclick 647 50\nwait 2\nscreen\nquit\n");
		var screens = Shown.Screens(run.Output);
		Assert.True(At(screens[0], "house_small").X == 172 && Has(screens[0], "btn_ok"));
		Assert.True(At(screens[1], "house_small").X == 452 && !Has(screens[1], "btn_ok"));
		Assert.Contains(screens[2], s => s.Name == "house_small" && s.Y == 404);
		// The moved house still opens the map as id 100, now at -4,2.
		Assert.Matches(@"^100:-4:2:1:1:", Map(run));
	}

	[Fact]
	public void TheBulldozerRemovesAHouseForItsSellPrice()
	{
		// The refund drops as coins on the map; the game picks up what lies there when it is left.
		var run = HostRun.Start("wait 14\n" + EditMenu + "click 479 50\nwait 1\nclick 452 354\nwait 1\nscreen\nclick 412 268\nwait 2\nclick 647 50\nwait 2\nscreen\nquit\n");
		var screens = Shown.Screens(run.Output);
		Assert.True(Has(screens[0], "Do you really want to demolish this\\nbuilding?"));
		// Right after edit mode is left, the coin drops still lie on the map and the HUD reads
		// 300. The save, written once they are picked up, holds 310, so the sell price is 10.
		Assert.True(!Has(screens[1], "house_small") && screens[1].Any(s => s.Name.StartsWith("drop_coins_")));
		Assert.Contains(screens[1], s => s.Name == "300" && s.Y > 700);
		Assert.StartsWith("310}", Res(run));
		// No record of id 100 at cell 3,0 remains.
		Assert.DoesNotMatch(@"(^|[|#])100:3:0:", Map(run));
	}

	[Fact]
	public void ABuildingGoesToTheInventoryAndIsBuiltFromItAndItemsAreUsedAndSold()
	{
		// The flowers are bought and placed. In edit mode, the tool at (569,50) and a tap on them
		// send them to the inventory, which the button at (974,434) and the tab at (608,249) then
		// list beside a Berry pie.
		var run = HostRun.Start(Shop + "click 651 166\nwait 3\nclick 232 464\nwait 2\ndrag 512 384 632 404\nwait 1\nclick 560 424\nwait 2\n"
			+ EditMenu + "click 569 50\nwait 1\nclick 632 404\nwait 1\nclick 647 50\nwait 2\nclick 974 434\nwait 2\nclick 608 249\nwait 3\nscreen\n"
			+ "click 309 505\nwait 1\nclick 237 505\nwait 1\nscreen\nclick 237 505\nwait 2\nscreen\ndrag 472 364 632 404\nwait 1\nclick 560 424\nwait 2\nscreen\nquit\n");
		var screens = Shown.Screens(run.Output);
		Assert.True(Has(screens[0], "Berry pie") && Has(screens[0], "Flowers") && !Has(screens[0], "flowers"));
		// Using the pie takes it off the list and drops food on the map.
		Assert.True(!Has(screens[1], "Berry pie") && Has(screens[1], "drop_food"));
		// Placed from the inventory as from the shop: the HUD is hidden until the object is placed.
		Assert.True(Has(screens[2], "btn_ok") && !Has(screens[2], "btn_shop") && !Has(screens[2], "btn_inventory"));
		Assert.Contains(screens[3], s => s.Name == "flowers" && s.X == 632 && s.Y == 404);
		// Worked: food 50 = 40 + the pie's drop, and coins 290 are 5 above the 285 left after the
		// flowers. The line holds no '^', the mark of item entries in a resource code (as in
		// 50^2), so no item is left.
		Assert.StartsWith("290}40}50}5}10}10}0}", Res(run));
		Assert.DoesNotContain("^", Res(run));
		// The flowers end again as id 600 at -4,2.
		Assert.Matches(@"(^|[|#])600:-4:2:", Map(run));
	}
}
