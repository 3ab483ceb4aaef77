using System.Linq;
using Xunit;

// Quests, achievements, level up, collections, the castle book and the tutorial, played from a new
// city. The tutorial gives quest 1 at the first tap; clearing the trees and upgrading the storage
// complete it, and its xp reaches level 2.
public class ProgressJobsTests
{
	const string Tap = "wait 14\nclick 34 734\nwait 1\n";
	// Quest 1 done: trees cleared, castle book, storage upgrade, its window closed (level up next).
	const string Quest1 = Tap + "click 532 254\nwait 4\nclick 974 514\nwait 2\nclick 312 260\nwait 2\nclick 724 532\nwait 2\n";
	// Then the level up, the quest complete and the new achievement windows are closed.
	const string Level2 = Quest1 + "click 724 552\nwait 2\nclick 724 532\nwait 2\nclick 724 552\nwait 2\n";

	[Fact]
	public void AQuestIsGivenProgressesAndCompletesWithItsRewardWhoseXpOpensTheLevelUpWindowThatGivesItsReward()
	{
		var run = HostRun.Start(Tap + "click 50 628\nwait 2\nscreen\nclick 812 604\nwait 1\nclick 532 254\nwait 4\nclick 50 628\nwait 2\nscreen\n"
			+ "click 812 604\nwait 1.5\nclick 974 514\nwait 2\nclick 312 260\nwait 2\nclick 724 532\nwait 2\nscreen\nclick 724 552\nwait 2\nscreen\n"
			+ "click 724 532\nwait 2\nclick 724 552\nwait 4\nquit\n");
		var screens = Shown.Screens(run.Output);
		Assert.Contains(screens[0], s => s.Name == "A bigger storage");
		Assert.Equal(2, screens[0].Count(s => s.Name == "0/1"));
		Assert.True(Has(screens[1], "1/1") && Has(screens[1], "0/1"));
		Assert.True(Has(screens[2], "Level up!") && Has(screens[2], "2") && Has(screens[2], "20"));
		Assert.True(Has(screens[3], "Quest complete!") && Has(screens[3], "50") && Has(screens[3], "25"));
		// Quest 1 done, quest 2 (given by the level 2 trigger, 8 s to live) expired.
		string[] quests = Save(run)[2].Split('#');
		Assert.Equal("1", quests[0]);
		Assert.DoesNotContain("|2^", quests[1]);
		Assert.Equal("|2", quests[2]);
		// 28 xp (3 trees, 25 quest) reached level 2, whose 20 coins are in the 170:
		// 300 - 10 trees - 200 storage + 50 quest + 20 level up + 10 achievement.
		Assert.StartsWith("170}48}40}5}10}10}28}", Save(run)[0]);
	}

	[Fact]
	public void ANewAchievementOpensAndTheAchievementsListShowsItsProgress()
	{
		var run = HostRun.Start(Quest1 + "click 724 552\nwait 2\nclick 724 532\nwait 2\nscreen\nclick 724 552\nwait 2\n"
			+ "click 982 42\nwait 1\nclick 982 112\nwait 2\nscreen\nquit\n");
		var screens = Shown.Screens(run.Output);
		Assert.True(Has(screens[0], "New achievement!") && Has(screens[0], "Quest master") && Has(screens[0], "10"));
		Assert.True(Has(screens[1], "Achievements") && Has(screens[1], "Quest master") && Has(screens[1], "1 / 2"));
		Assert.Equal("100:0:1:0", Save(run)[4]);
	}

	[Fact]
	public void ACollectionItemDropsAndTheFullCollectionIsExchanged()
	{
		var run = HostRun.Start(Level2 + "click 752 359\nwait 10\nscreen\nclick 622 34\nwait 2\nscreen\nclick 398 451\nwait 1\nclick 752 477\nwait 1\nscreen\nquit\n");
		var screens = Shown.Screens(run.Output);
		Assert.True(Has(screens[0], "coll_ring") && Has(screens[0], "Open"));
		Assert.Contains(screens[1], s => s.Name == "1" && s.X == 334);
		Assert.Contains(screens[1], s => s.Name == "0" && s.X == 418);
		Assert.Contains(screens[2], s => s.Name == "0" && s.X == 334);
		// 170 after level 2, - 5 rock + 100 for the collection; the crown cost 1 crystal.
		Assert.StartsWith("265}48}40}5}13}9}30}", Save(run)[0]);
	}

	[Fact]
	public void ExchangingWithoutTheRingTellsWhereItComesFrom()
	{
		var run = HostRun.Start(Tap + "click 982 42\nwait 1\nclick 982 174\nwait 2\nclick 752 477\nwait 2\nscreen\nclick 512 268\nwait 2\nscreen\nquit\n");
		var screens = Shown.Screens(run.Output);
		Assert.True(Has(screens[0], "Ring", 512, 512) && Has(screens[0], "Comes from: Rock.") && !Has(screens[0], "Exchange"));
		// OK brings the whole HUD back, the open options where they were.
		Assert.True(Has(screens[1], "btn_shop") && Has(screens[1], "btn_edit") && Has(screens[1], "btn_inventory") && Has(screens[1], "300", 522, 734) && Has(screens[1], "btn_music", 982, 360));
		Assert.StartsWith("300}", Save(run)[0]);
	}

	[Fact]
	public void TheCastleBookUpgradesTheChestTheStorageAndTheCastle()
	{
		// A second cottage (the map has one) brings the population to the next chest level.
		var run = HostRun.Start(Tap + "click 890 60\nwait 2\nclick 572 494\nwait 2\ndrag 512 384 712 284\nwait 1\nclick 640 284\nwait 7\n"
			+ "click 712 284\nwait 2\nclick 512 268\nwait 16\nscreen\nclick 724 532\nwait 2\n"
			+ "click 974 514\nwait 2\nclick 312 260\nwait 2\nclick 724 532\nwait 2\nclick 974 514\nwait 2\nscreen\n"
			+ "click 712 170\nwait 2\nscreen\nclick 742 194\nwait 3\nclick 724 532\nwait 2\nscreen\nclick 724 532\nwait 1\nquit\n");
		var screens = Shown.Screens(run.Output);
		Assert.True(Has(screens[0], "Bigger chest") && Has(screens[0], "30") && Has(screens[0], "60"));
		// The next storage level waits for castle level 2.
		Assert.True(Has(screens[1], "40 / 200") && Has(screens[1], "Needs castle level") && Has(screens[1], "400"));
		Assert.True(Has(screens[2], "1/1") && Has(screens[2], "50/50") && Has(screens[2], "Upgrade"));
		Assert.True(Has(screens[3], "Your castle is now level 2.") && Has(screens[3], "Castle_02"));
		string[] save = Save(run);
		// 300 - 40 cottage (its two phases, 25 and 15) - 200 storage - 50 castle
		Assert.StartsWith("10}35}", save[0]);
		Assert.Equal(new[] { "1", "1", "1" }, save[8..11]);
	}

	[Fact]
	public void TheTutorialShowsTheFairyWaitsForATapAndGivesTheFirstQuest()
	{
		var run = HostRun.Start("wait 14\nscreen\nclick 34 734\nwait 1\nscreen\nquit\n");
		var screens = Shown.Screens(run.Output);
		Assert.True(Has(screens[0], "fairy") && Has(screens[0], "tutorial_arrow_down"));
		// The speech sits in its bubble at the bottom of the screen.
		Assert.Contains(screens[0], s => s.Name.StartsWith("Welcome") && s.Y < 120);
		Assert.DoesNotContain(screens[0], s => s.Name == "qi_storage");
		Assert.False(Has(screens[1], "fairy") || Has(screens[1], "tutorial_arrow_down"));
		Assert.Contains(screens[1], s => s.Name == "qi_storage" && s.X == 50 && s.Y == 628);
		string[] save = Save(run);
		// Tutorial over, no script left running; the castle quest came with its level trigger.
		Assert.Equal("0", save[^1]);
		Assert.Equal("", save[7]);
		Assert.Contains("|3^", save[2]);
		Assert.Contains("1{0{1{-1{0{1", save[5]);
	}
}
