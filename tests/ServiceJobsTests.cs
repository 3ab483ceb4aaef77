/*
 * Drives the game either through a host process fed a script of wait, click, type, screen and quit
 * commands, or by calling its classes directly, and then checks the printed screens, the log and
 * the saved prefs. City copies the save from one shared first start and edits it, so each host run
 * starts from its own file. The second class joins a collection with parallel runs turned off,
 * because its tests set process environment variables and the game's statics and would otherwise
 * see each other's values.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading;
using UnityEngine;
using Xunit;

// What goes through the game's services: the bank and the billing, referral codes,
// social sharing, stats, reminders, the asset version check, sound and music.
public class ServiceJobsTests
{
	/// <summary>
	/// Lazy makes the first-start host run at most once per test process, and every City copy is
	/// built from the prefs file it leaves.
	/// </summary>
	static readonly Lazy<string> first_city = new Lazy<string>(() => HostRun.Start("wait 14\nquit\n").PrefsFile);

	// A copy of a city saved by a first start, made to be past its tutorial (no running tutorial
	// script) with the given xp: 0 is level 1, 60 level 3.
	internal static string City(int xp)
	{
		// A new name on each call keeps tests that change their city from writing to the same
		// file.
		string file = Path.Combine(Path.GetTempPath(), "prefs_" + Guid.NewGuid().ToString("N") + ".json");
		var prefs = JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(first_city.Value));
		// The save is split into lines, and its first line into fields on '}'. Field 6 takes the
		// xp.
		string[] save = prefs["player_save"].Split('\n');
		string[] res = save[0].Split('}');
		res[6] = xp.ToString();
		save[0] = string.Join("}", res);
		save[7] = "";
		save[18] = "0";
		prefs["player_save"] = string.Join("\n", save);
		File.WriteAllText(file, JsonSerializer.Serialize(prefs));
		return file;
	}

	[Fact]
	public void TheBankListsTheServersPricesAndAnUnpaidPurchaseGivesNothing()
	{
		// City(0) is used. The script opens the bank at 674 734 and takes screen 0, then taps 450
		// 308, the 0.99 price of the 100 row, then 882 654, and takes screen 1.
		var run = HostRun.Start("wait 14\nclick 674 734\nwait 2\nscreen\nclick 450 308\nwait 1\nclick 882 654\nwait 2\nscreen\nquit\n", City(0));
		var screens = Shown.Screens(run.Output);
		// Four rows run from y 494 up to 308, each with its count at x 257 and 0.99 at x 450.
		foreach (var (count, y) in new[] { ("1500", 494), ("600", 432), ("250", 370), ("100", 308) })
			Assert.True(Has(screens[0], count, 257, y) && Has(screens[0], "0.99", 450, y));
		Assert.True(Has(screens[0], "15000", 657, 494) && Has(screens[0], "+3000", 732, 494));
		// The purchase is asked for but not completed, so the count shown at 694 734 and field 5
		// of the save both stay at 10.
		Assert.True(run.Output.Contains("BuyProduct cri_100") && run.Output.Contains("Purchase not completed: cri_100"));
		Assert.True(Has(screens[1], "10", 694, 734));
		Assert.Equal("10", Save(run)[0].Split('}')[5]);
	}

	[Fact]
	public void FriendCodesOpenAtLevelThreeWhereAFriendsCodeBringsItsReward()
	{
		// At xp 0 the same taps that open friend codes at level 3 show the level notice instead.
		string refuse = "wait 14\nclick 982 42\nwait 1\nclick 982 236\nwait 2\nscreen\nquit\n";
		Assert.Contains(Shown.Screens(HostRun.Start(refuse, City(0)).Output)[0], s => s.Name == "Friend codes open at level 3.");
		// Screen 0 shows the code window. The field at 512 374 then gets "nosuch" for screen 1
		// and, after reopening, "friend" for screen 2. A tap at 512 268 and a wait of 7 give
		// screen 3.
		var run = HostRun.Start("wait 14\nclick 740 532\nwait 1.5\nclick 982 42\nwait 1\nclick 982 236\nwait 2\nscreen\n"
			+ "click 512 374\ntype nosuch\nwait 2\nscreen\nclick 740 532\nwait 1.5\nclick 982 236\nwait 2\n"
			+ "click 512 374\ntype friend\nwait 2\nscreen\nclick 512 268\nwait 7\nscreen\nquit\n", City(60));
		var screens = Shown.Screens(run.Output);
		string code = Save(run)[15];
		Assert.Matches("^[0-9A-F]{6}$", code);
		Assert.True(Has(screens[0], code, 512, 504) && Has(screens[0], "Tap to type a code", 512, 374));
		Assert.Contains(screens[1], s => s.Name == "There is no such code.");
		Assert.Contains(screens[2], s => s.Name == "A friend's gift");
		// The reward moves the value at 694 734 from 10 to 15, and the first save line starts with
		// the same fields.
		Assert.True(Has(screens[3], "15", 694, 734) && Has(screens[3], "400", 522, 734));
		Assert.StartsWith("400}40}40}5}10}15}", Save(run)[0]);
	}

	[Fact]
	public void SharingTheCodeWithNoSignedInUserEndsInTheLoginFailure()
	{
		// 592 174 and then 512 244 share the code while no account is signed in.
		var run = HostRun.Start("wait 14\nclick 740 532\nwait 1.5\nclick 982 42\nwait 1\nclick 982 236\nwait 2\n"
			+ "click 592 174\nclick 512 244\nwait 2\nscreen\nquit\n", City(60));
		Assert.Contains("Twitter post failed: no Twitter account", run.Output);
		Assert.Contains(Shown.Screens(run.Output)[0], s => s.Name == "Facebook Login Failed");
		// The fifth flag of game_options is stored as 0 after the failure.
		Assert.StartsWith("1,1,1,1,0,", run.Prefs["game_options"]);
	}

	[Fact]
	public void TheStatsCollectorReceivesTheNewPlayerAndTheSessionIsSentAtTheEnd()
	{
		// No city is passed, so the run starts as a new player and registers.
		var run = HostRun.Start("wait 14\nquit\n");
		string login = "\"login\": \"" + Save(run)[14] + "\"";
		Assert.Contains(run.Output.Split('\n'), l => l.StartsWith("stats: [{\"type\":\"PLAYER_REGISTERED\"") && l.Contains(login));
		// The host leaves at once: the last batch is seen as sent, not always as received.
		string last = run.Output.Split("MyOnAppClosed")[1].Split('\n').First(l => l.StartsWith("Sending stats:"));
		// The last batch sent after closing holds SESSION_STARTED before SESSION_CLOSED.
		Assert.Matches("^Sending stats:.*\"type\":\"SESSION_STARTED\".*\"type\":\"SESSION_CLOSED\"", last);
		Assert.Contains(login, last);
	}

	[Fact]
	public void LeavingTheGameHandsTheRemindersToThePhone()
	{
		var run = HostRun.Start("wait 14\nquit\n", City(0));
		var lines = run.Output.Split('\n').Select(l => l.TrimEnd('\r')).ToList();
		// cleared is the first "notifications cleared" found at or after the close line.
		int closed = lines.IndexOf("MyOnAppClosed"), cleared = lines.FindIndex(closed, l => l == "notifications cleared");
		// Reminders are also cleared once while the game runs, before it closes.
		Assert.InRange(lines.IndexOf("notifications cleared"), 0, closed);
		// The reminder is scheduled only after the clear that follows closing. 172800 s is 48
		// hours.
		Assert.True(cleared > closed && lines.FindIndex(cleared, l => l == "notification in 172800 s: Your kingdom misses you! [Play]") > cleared);
	}

	[Fact]
	public void SoundAndMusicSwitchedOffStayOffAtTheNextStart()
	{
		// Both runs use the same city file, so the second start reads the options the first one
		// saved.
		string city = City(0);
		var run = HostRun.Start("wait 14\nclick 982 42\nwait 1\nclick 982 298\nclick 982 360\nwait 1\nscreen\nquit\n", city);
		Assert.True(Has(Shown.Screens(run.Output)[0], "btn_sound_off", 982, 298) && Has(Shown.Screens(run.Output)[0], "btn_music_off", 982, 360));
		// The first two flags of game_options, matching the sound and music buttons, are saved as
		// 0.
		Assert.StartsWith("0,0,", run.Prefs["game_options"]);
		var screen = Shown.Screens(HostRun.Start("wait 14\nclick 982 42\nwait 1\nscreen\nquit\n", city).Output)[0];
		Assert.True(Has(screen, "btn_sound_off", 982, 298) && Has(screen, "btn_music_off", 982, 360));
		Assert.DoesNotContain(screen, s => s.Name == "btn_sound" || s.Name == "btn_music");
	}

	[Fact]
	public void AVersionsListOfTwoOrThreePartsKeepsTheLastBuild()
	{
		// LAST_BUILD_VERSION is static, so it is read before parsing to prove that the extra "|x"
		// part leaves it unchanged.
		float last = AssetsVer.LAST_BUILD_VERSION;
		var vers = new AssetsVer();
		vers.FromGJCode("gfx:1.5|x");
		Assert.Equal(1.5f, vers.assets["gfx"]);
		Assert.Equal(last, AssetsVer.LAST_BUILD_VERSION);
	}

	[Fact]
	public void VersionsAndAchievementProgressReadBackUnderACommaDecimalLocale()
	{
		var culture = CultureInfo.CurrentCulture;
		// de-DE writes decimals with a comma, so any parse or format that follows the current
		// culture would break "1.5". The finally block restores the thread's culture.
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		try
		{
			var vers = new AssetsVer();
			vers.FromGJCode("gfx:1.5");
			Assert.Equal(1.5f, vers.assets["gfx"]);
			Assert.Equal("gfx:1.5", vers.ToGJCode());
			var progress = new AchievementsProgress();
			// Two achievements at 0.5 and 1 are written with ToGJCode and read back into a new
			// object.
			progress.SetAchievementProgress(1, 0, 0.5f);
			progress.SetAchievementProgress(2, 0, 1f);
			var back = new AchievementsProgress();
			back.FromGJCode(progress.ToGJCode());
			Assert.Equal(new[] { 0.5f, 1f }, back.items.Select(i => i.percent));
		}
		finally { CultureInfo.CurrentCulture = culture; }
	}

	/// <summary>
	/// The subclass only exposes the count of timers_finished.
	/// </summary>
	class OfferTimers : MainGame { public int Count => timers_finished.Count; }

	[Fact]
	public void ShowingTheHudAgainKeepsASingleOfferCheckTimer()
	{
		// ??= loads the balance data only if no earlier test set it.
		MainGame.game_data ??= Resources.Load("GameBalanceData") as GameData;
		var game = new GameObject("game").AddComponent<OfferTimers>();
		MainGame.me = game;
		GameGUI.hud_visible = true;
		// ShowHUD is called twice, yet only one timer may be registered.
		GameGUI.ShowHUD();
		GameGUI.ShowHUD();
		Assert.Equal(1, game.Count);
	}
}

// Tests whose stand-in answers depend on a setting of the server (an environment variable that
// the host inherits), the paid purchase, which only this process may set, and the server requests
// made here from the game's classes, which share their statics: they run alone.
[CollectionDefinition("server settings", DisableParallelization = true)]
public class ServerSettingsCollection { }

[Collection("server settings")]
public class ServiceSettingsJobsTests
{
	[Fact]
	public void APaidPurchaseIsGivenOnceAndWaitsWhileThePricesAreNotIn()
	{
		// Each run sets PLAYERPREFS_FILE to a new temp path.
		Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", Path.Combine(Path.GetTempPath(), "prefs_" + Guid.NewGuid().ToString("N") + ".json"));
		// The order matters here: prefs must exist before popup_prefab_name is read, and the GUI
		// engine is set up before any window can open.
		MainGame.game_data = Resources.Load("GameBalanceData") as GameData;
		MainGame.player = new Player();
		MainGame.player.CreatePlayer();
		MainGame.prefs = new GamePreferences();
		MainGame.prices = new DonatePrices();
		MainGame.cache_purchases = new SavedPurchase();
		PlatformSpecific.CreateInstanse();
		GJGUIEngine.Init(null, GJex2D.CreateEx2DSprite("GUI Prefab"), 1024, 768);
		GJGUIEngine.LoadAtlas("SpriteAtlases/gui_atlas");
		GJGUIEngine.LoadScene("simple_window");
		GJTextField.general_prefab = Resources.Load(MainGame.prefs.popup_prefab_name) as GameObject;
		GameGUI.hud_visible = false;

		// cri_250 is marked as paid, so CheckResult completes the purchase.
		Billing.SetPaidForTest("cri_250");
		PlatformSpecific.me.BuyProduct("cri_250");
		PlatformSpecific.me.CheckResult();
		MainGame.cache_purchases.ProcessQueue();
		// With no price list yet, the queue gives nothing: the player keeps 10 and the product id
		// stays saved under SAVE_KEY.
		Assert.Equal(10, MainGame.player.cri);
		Assert.Equal("cri_250", PlayerPrefs.GetString(SavedPurchase.SAVE_KEY));

		// The cri_250 entry carries 250 and 25, so the total is 10 + 250 + 25 = 285.
		MainGame.prices.FromGJCode("#1:100:0:cri_100:1|1:250:25:cri_250:1");
		MainGame.prices.has_prod_id = true;
		// Running the queue twice shows the purchase is given only once, and the saved key is then
		// emptied.
		MainGame.cache_purchases.ProcessQueue();
		MainGame.cache_purchases.ProcessQueue();
		Assert.Equal(285, MainGame.player.cri);
		Assert.Equal("", PlayerPrefs.GetString(SavedPurchase.SAVE_KEY));
	}

	[Fact]
	public void AFinishedPriceListIsReadOnceAndNotAskedForAgain()
	{
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", GameServer.Start());
		MainGame.prices = new DonatePrices();
		PlatformSpecific.CreateInstanse();
		MainGame.ConectToServer();
		// This polls for up to 500 × 20 ms, which is 10 s, until the price request is done.
		for (int i = 0; i < 500 && !MainGame.prod_www.isDone; i++) Thread.Sleep(20);
		// The second call comes after the list is read and must not set need_prod_update again.
		MainGame.ConectToServer();
		Assert.True(MainGame.prices.has_prod_id);
		Assert.False(MainGame.need_prod_update);
	}

	// The friend's use of the owner's code is seen at the owner's next login: the owner's reward
	// window opens and the server is told it was taken, before the offers are asked for.
	[Fact]
	public void AFriendsUseOfTheCodeIsAcceptedAtTheOwnersNextLogin()
	{
		Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", Path.Combine(Path.GetTempPath(), "prefs_" + Guid.NewGuid().ToString("N") + ".json"));
		Environment.SetEnvironmentVariable("GAME_SERVER_URL", GameServer.Start());
		MainGame.game_data = Resources.Load("GameBalanceData") as GameData;
		MainGame.prefs = new GamePreferences();
		GJGUIEngine.Init(null, GJex2D.CreateEx2DSprite("GUI Prefab"), 1024, 768);
		GJGUIEngine.LoadAtlas("SpriteAtlases/gui_atlas");
		GJGUIEngine.LoadScene("simple_window");
		GJTextField.general_prefab = Resources.Load(MainGame.prefs.popup_prefab_name) as GameObject;
		GameGUI.hud_visible = false;
		new GameObject("Main Game").AddComponent<MainGame>();
		var owner = new Player();
		owner.CreatePlayer();
		var friend = new Player();
		friend.CreatePlayer();
		// Answered pumps RefFactory.Update for up to 10 s until the state is OK.
		void Answered() { for (int i = 0; i < 500 && RefFactory.cur_state != RefFactory.OK; i++) { Thread.Sleep(20); RefFactory.Update(); } }
		// LogIn swaps the current player and restarts the state machine from NEED_LOGIN.
		void LogIn(Player p) { MainGame.player = p; RefFactory.cur_state = RefFactory.NEED_LOGIN; RefFactory.OnInit(); Answered(); }
		LogIn(owner);
		LogIn(friend);
		// The friend, who logged in last, uses the owner's code.
		RefFactory.UseRef(owner.ref_code);
		Answered();
		Assert.Equal("", RefFactory.sending_code);
		// A reward window is left open: the friend's is on another phone, the owner's ends with the test.
		GJGUIEngine.UnsetModal();
		// At the owner's next login the use is accepted, so need_accept ends false.
		LogIn(owner);
		GJGUIEngine.UnsetModal();
		Assert.Equal(RefFactory.OK, RefFactory.cur_state);
		Assert.False(RefFactory.need_accept);
	}

	[Fact]
	public void AnOfferAndAnX3PresetFromTheServerShowInTheBankTheBadgeAndTheOfferWindow()
	{
		string city = ServiceJobsTests.City(60);
		// The host inherits this variable. The finally block clears it so later runs get no
		// offers.
		Environment.SetEnvironmentVariable("GAME_SERVER_OFFERS", "1");
		HostRun run;
		try
		{
			run = HostRun.Start("wait 14\nclick 740 532\nwait 2\nscreen\nclick 882 654\nwait 12\nscreen\nclick 70 34\nwait 2\nscreen\n"
				+ "click 232 329\nwait 1\nquit\n", city);
		}
		finally { Environment.SetEnvironmentVariable("GAME_SERVER_OFFERS", null); }
		var screens = Shown.Screens(run.Output);
		// Screen 0 is the bank, screen 1 comes after the wait with the offer badge, and screen 2
		// is the offer window opened at 70 34.
		Assert.True(Has(screens[0], "Triple packs!", 512, 189) && Has(screens[0], "bank_x3", 507, 308));
		Assert.True(Has(screens[1], "offer_1.png", 70, 116) && Has(screens[1], "so_button", 70, 34));
		Assert.Contains(screens[1], s => s.Name.StartsWith("23 h 59 min") && s.X == 70 && s.Y == 72);
		Assert.True(Has(screens[2], "500", 175, 449) && Has(screens[2], "50", 289, 449) && Has(screens[2], "0.99", 232, 379));
		// Tapping 232 329 buys the offer pack, which is asked for but not completed.
		Assert.True(run.Output.Contains("BuyProduct offer_pack_1") && run.Output.Contains("Purchase not completed: offer_pack_1"));
	}

	[Fact]
	public void ANewerBuildOnTheServerOpensTheNewVersionWindow()
	{
		string city = ServiceJobsTests.City(0);
		// The server reports build 2 as the latest one.
		Environment.SetEnvironmentVariable("GAME_SERVER_LAST_BUILD", "2");
		HostRun run;
		try { run = HostRun.Start("wait 14\nscreen\nclick 512 268\nwait 1\nquit\n", city); }
		finally { Environment.SetEnvironmentVariable("GAME_SERVER_LAST_BUILD", null); }
		var screen = Shown.Screens(run.Output)[0];
		Assert.Contains(screen, s => s.Name == "A new version of the game is available.");
		Assert.True(Has(screen, "Download", 512, 268));
		// Download opens the build's path on the local server.
		Assert.Matches("OpenURL: http://127.0.0.1:[0-9]+/builds/2", run.Output);
		// The asset versions are still saved under assets_ver.
		Assert.True(run.Prefs.ContainsKey("assets_ver"));
	}
}
