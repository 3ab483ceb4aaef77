/*
 * Plays the economy of a new city through the game host. Each test taps buildings on the map,
 * reads the drawn screens, and checks the saved resources and the saved fields of single map
 * records. The HUD row at y 734 holds the counters: coins at x 522, food at 334 and crystals at
 * 694. Hud and Coins read these counters, Res the first seven resource counts of the save, and Obj
 * one map record found by id and cell.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

// The economy played from a new city: rent and its storage cap, castle taxes, orders, craft,
// upgrades, buying what is missing, pop houses and charms. Map points: house (452,354), castle
// (512,434), pop house (552,364), workshop (332,469), craft house (352,364), tavern (652,514).
public class EconomyJobsTests
{
	// Waits for the city and taps an empty spot, which ends the greeting of the tutorial.
	const string Start = "wait 16\nclick 850 250\nwait 1\n";

	// Builds the shop's item at (x,494) of the first page on the free spot right of the castle.
	const string BuildFromShop = "click 890 60\nwait 2\nclick {0} 494\nwait 2\ndrag 512 384 652 394\nwait 1\nclick 580 394\nwait 8\nclick 652 394\nwait 2\n";

	// coins, wood, food, amber, ore, crystals, xp
	static int[] Res(HostRun run) => Save(run)[0].Split('}').Take(7).Select(int.Parse).ToArray();

	// The saved fields of the map object with this id at x,y (before '$': type, built, ... charmed; after: its own).
	static string[] Obj(HostRun run, int id, int x, int y) =>
		Regex.Match(Save(run)[1], $"(?<=^|[#|]){id}:{x}:{y}:[^|#]*").Value.Split(':', '$');

	/// <summary>
	/// True when the text is drawn at this x on the HUD row.
	/// </summary>
	static bool Hud(List<Shown> screen, string text, float x) => Has(screen, text, x, 734);

	/// <summary>
	/// Single throws unless exactly one text sits at (522,734).
	/// </summary>
	static int Coins(List<Shown> screen) => int.Parse(screen.Single(s => s.Kind == "text" && s.X == 522 && s.Y == 734).Name);

	[Fact]
	public void RentIsCollectedAsFlyingDropsUntilTheStorageIsFull()
	{
		// The first tap collects the rent as drops: 310 coins and 75 food after 8 s (+10 coins,
		// +35 food). The second tap finds the storage full, and food stays 75.
		var run = HostRun.Start(Start + "wait 13\nclick 452 354\nwait 8\nscreen\nwait 6\nclick 452 354\nwait 3\nscreen\nquit\n");
		var screens = Shown.Screens(run.Output);
		Assert.True(Hud(screens[0], "310", 522) && Hud(screens[0], "75", 334));
		Assert.Contains("DrawPopUp: + 35 food", run.Output);
		Assert.Contains(screens[1], s => s.Name == "Storage full");
		Assert.True(Hud(screens[1], "75", 334));
		Assert.Equal(new[] { 310, 40, 75 }, Res(run).Take(3));
	}

	[Fact]
	public void TheCastleBookCollectsTheTaxesFromTheHudAndFromTheMap()
	{
		var run = HostRun.Start(Start + "click 974 514\nwait 2\nscreen\nclick 712 264\nwait 2\nscreen\nclick 897 629\nwait 2\nclick 512 434\nwait 2\nscreen\nquit\n");
		var screens = Shown.Screens(run.Output);
		// The tax gathered so far is the number before ' / 30' in the castle book.
		int tax = int.Parse(screens[0].Single(s => s.Name.EndsWith(" / 30")).Name.Split(' ')[0]);
		Assert.True(tax > 0 && Has(screens[0], "Collect", 712, 264));
		// Right after Collect, the count restarts at a few coins at most.
		Assert.Contains(screens[1], s => Regex.IsMatch(s.Name, "^[0-3] / 30$"));
		Assert.Contains(screens[2], s => s.Name == "Taxes");
		// Coins gain the tax read on screen 0, or one more if another came in before the collect.
		Assert.InRange(Res(run)[0] - 300, tax, tax + 1);
	}

	[Fact]
	public void AWorkshopOrderIsMadeInItsTimeOrSpedUpWithACrystal()
	{
		// The first Tools order, started at (354,397), is done within 7 s and collected by a tap.
		// The second is sped up with the crystal button at (332,574).
		var run = HostRun.Start(Start + "click 332 469\nwait 2\nscreen\nclick 354 397\nwait 7\nclick 332 469\nwait 7\nscreen\n"
			+ "click 332 469\nwait 2\nclick 354 397\nwait 1\nclick 332 469\nwait 1\nclick 332 574\nwait 1\nclick 332 469\nwait 7\nscreen\nquit\n");
		var screens = Shown.Screens(run.Output);
		Assert.True(Has(screens[0], "Tools", 354, 572) && Has(screens[0], "Start", 354, 397));
		Assert.True(Hud(screens[1], "320", 522));
		Assert.True(Hud(screens[2], "340", 522) && Hud(screens[2], "9", 694));
		// Worked: coins 300 + 20 + 20 = 340 and crystals 10 − 1 = 9. Wood 30 and xp 4 are what the
		// two orders leave.
		Assert.Equal(new[] { 340, 30, 40, 5, 10, 9, 4 }, Res(run));
		Assert.EndsWith("%0%0%-1%", Obj(run, 300, 0, -9)[17]);
		// The spent crystal is written to the output as a cri_spend record of value 1.
		Assert.Contains("\"attribute\":\"cri_spend\", \"classificator\":\"2\", \"value\":1}", run.Output);
	}

	[Fact]
	public void TheCraftWindowStartsAnOrderThatIsCollectedWhenDone()
	{
		// Start at (758,431) begins the Candles order. After 6 s, Collect at (708,451) takes it
		// and brings Start back.
		var run = HostRun.Start(Start + "click 352 364\nwait 2\nscreen\nclick 758 431\nwait 6\nscreen\nclick 708 451\nwait 1\nscreen\nquit\n");
		var screens = Shown.Screens(run.Output);
		Assert.True(Has(screens[0], "Candles", 368, 523) && Has(screens[0], "3/3", 358, 407));
		Assert.True(Has(screens[1], "Collect", 708, 451));
		Assert.True(Has(screens[2], "Start", 758, 431));
		Assert.DoesNotContain("exclipping is null", run.Output);
		// Worked: against 300 coins and 40 wood, the order brought 15 coins, cost 3 wood and gave
		// 1 xp.
		Assert.Equal(new[] { 315, 37, 40, 5, 10, 10, 1 }, Res(run));
		Assert.EndsWith("1^0^0^-1{2^0^0^-1", string.Join(":", Obj(run, 310, 5, -3)));
	}

	[Fact]
	public void APopHouseAndTheWorkshopAreUpgraded()
	{
		// The pop house is upgraded with (552,464) and the workshop with Improve at (649,397).
		// Coins end at 250, and field 12 of both records reads 3.
		var run = HostRun.Start(Start + "click 552 364\nwait 1\nscreen\nclick 552 464\nwait 4\nclick 552 364\nwait 1\n"
			+ "click 332 469\nwait 2\nscreen\nclick 649 397\nwait 7\nscreen\nquit\n");
		var screens = Shown.Screens(run.Output);
		Assert.True(Has(screens[0], "Upgrade Cottage", 552, 569) && Has(screens[0], "Upgrade", 552, 464));
		Assert.True(Has(screens[1], "Improve", 649, 397));
		Assert.True(Hud(screens[2], "250", 522));
		Assert.Equal("8", Save(run)[11]);
		Assert.Equal("3", Obj(run, 200, 0, 2)[12]);
		Assert.Equal("3", Obj(run, 300, 0, -9)[12]);
	}

	[Fact]
	public void WhatIsMissingIsBoughtWithCrystalsFromTheBubbleAndTheBuildWindow()
	{
		// The craft order at (758,234) is 5 ore short, and (622,34) buys them for one crystal. A
		// shop item is then built whose window asks 0 / 15 and offers the rest for 3 crystals at
		// (574,360).
		var run = HostRun.Start(Start + "click 352 364\nwait 2\nclick 758 234\nwait 1\nscreen\nclick 622 34\nwait 2\nscreen\nclick 832 644\nwait 2\n"
			+ string.Format(BuildFromShop, 742) + "screen\nclick 574 360\nwait 1\nscreen\nclick 512 268\nwait 2\nquit\n");
		var screens = Shown.Screens(run.Output);
		Assert.Contains(screens[0], s => s.Name == "Not enough: 5 ore.");
		Assert.Contains(screens[0], s => s.Name.Replace("\\n", " ") == "Buy for 1");
		Assert.True(Has(screens[1], "In progress", 488, 294));
		Assert.True(Has(screens[2], "0 / 15", 569, 404) && Has(screens[2], "3", 599, 362));
		Assert.True(Has(screens[3], "15 / 15", 569, 404) && Hud(screens[3], "6", 694));
		// Worked: ore 10 + 5 bought − 15 used = 0, and crystals 10 − 1 − 3 = 6.
		Assert.Equal(new[] { 0, 6 }, new[] { Res(run)[4], Res(run)[5] });
		Assert.Equal(new[] { "1", "1" }, new[] { Obj(run, 320, -4, 3)[12], Obj(run, 320, -4, 3)[14] });
		Assert.Equal("2^1", string.Join("^", Obj(run, 310, 5, -3).Last().Split('{')[1].Split('^').Take(2)));
	}

	[Fact]
	public void ABuiltPopHouseBringsPeopleAndAPopHouseEventIsFulfilled()
	{
		// The last phase takes 3-4 s and its population drops are picked up 5 s after they fall.
		var run = HostRun.Start(Start + string.Format(BuildFromShop, 572) + "click 512 268\nwait 11\nscreen\nclick 724 532\nwait 2\n"
			+ "click 552 364\nwait 1\nscreen\nclick 552 464\nwait 10\nscreen\nquit\n");
		var screens = Shown.Screens(run.Output);
		Assert.Equal(5, run.Output.Split("DrawPopUp: population").Length - 1);
		Assert.Contains(screens[0], s => s.Name == "Bigger chest");
		Assert.True(Has(screens[1], "Cottage asks for:", 552, 569) && Has(screens[1], "Give", 532, 464));
		// Give at (532,464) fulfils the event, worth 5 coins on the HUD.
		Assert.Equal(Coins(screens[1]) + 5, Coins(screens[2]));
		Assert.Equal("10", Save(run)[11]);
		// The save holds the coins last shown.
		Assert.Equal(Coins(screens[2]), Res(run)[0]);
		Assert.Equal("1", Obj(run, 200, -4, 3)[9]);
	}

	[Fact]
	public void ACharmedTavernIsFreedForItsPriceAndDropsItsIncome()
	{
		// The tavern is drawn with the charmed shader. Lifting the spell at (512,268) costs 10,
		// yet coins end at 320, so its income was dropped and picked up within 11 s.
		var run = HostRun.Start(Start + "click 652 514\nwait 2\nscreen\nclick 512 268\nwait 11\nscreen\nquit\n");
		var screens = Shown.Screens(run.Output);
		Assert.Contains("Setting custom shader 'GameJam/Charmed House", run.Output);
		Assert.True(Has(screens[0], "Tavern is under a spell. Lift it?", 512, 459) && Has(screens[0], "10", 512, 328));
		Assert.True(Hud(screens[1], "320", 522));
		Assert.Equal(new[] { 320, 40, 40, 5, 10, 10, 2 }, Res(run));
		Assert.Equal("0", Obj(run, 320, -10, -3)[13]);
	}
}
