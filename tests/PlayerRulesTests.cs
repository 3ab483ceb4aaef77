/*
 * Calls the player, quest, map and tutorial-script rules directly, without the host, on game data
 * loaded once from GameBalanceData. A new player holds 300 coins and 40 wood, with a wood cap of
 * 100, and the worked numbers below rely on this. Tests that add to the shared game data take the
 * additions out again before asserting, so a failed assert leaves the data as it found it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The player's resource rules and save, on the shipped game data, called directly.
public class PlayerRulesTests
{
	/// <summary>
	/// Each call gets a new prefs file name, so players share no file. The loaded game data is kept
	/// across tests.
	/// </summary>
	internal static Player NewPlayer()
	{
		Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", Path.Combine(Path.GetTempPath(), "prefs_" + Guid.NewGuid().ToString("N") + ".json"));
		MainGame.game_data ??= Resources.Load("GameBalanceData") as GameData;
		MainGame.player = new Player();
		MainGame.player.CreatePlayer();
		return MainGame.player;
	}

	[Fact]
	public void StorageCapsWhatIsAddedUnlessOverTheCapIsAsked()
	{
		var p = NewPlayer();
		p.AddRes(new GameRes(0, 500, 0, 0, 0, 0));
		// Worked: 40 wood + 500 stops at the cap of 100.
		Assert.Equal(100, p.wood);
		p.AddRes(new GameRes(50, 0, 0, 0, 0, 0));
		// Coins are not capped here: 300 + 50 = 350.
		Assert.Equal(350, p.coins);
		p.AddResOverCap(new GameRes(0, 30, 0, 0, 0, 0));
		// AddResOverCap goes past the cap: 100 + 30 = 130.
		Assert.Equal(130, p.wood);
	}

	[Fact]
	public void SpendingWithTooLittleSpendsNothing()
	{
		var p = NewPlayer();
		bool paid = false;
		// 50 wood are asked with 40 held, so the action is not run and nothing is taken.
		p.SpendRes(new GameRes(0, 50, 0, 0, 0, 0), new CallableAction(() => paid = true), Vector2.zero);
		Assert.False(paid);
		Assert.Equal(40, p.wood);
		Assert.Equal(300, p.coins);
	}

	[Fact]
	public void TheSaveReadsBackToWhatWasSaved()
	{
		var p = NewPlayer();
		p.AddRes(new GameRes(0, 7, 0, 0, 0, 0, 3));
		p.cur_storage_lvl = 1;
		p.ref_code = "ABC";
		string saved = p.ToGJCode();
		var back = new Player();
		back.FromGJCode(saved);
		// Reading the code back and writing it again must give the same code, so no field is lost
		// on the way. Wood reads 40 + 7 = 47.
		Assert.Equal(saved, back.ToGJCode());
		Assert.Equal(47, back.wood);
		Assert.Equal(1, back.cur_storage_lvl);
	}

	[Fact]
	public void ABundlePaysAListWholeOrNotAtAllAndKeepsWhatIsAddedBesideItsBonus()
	{
		var p = NewPlayer();
		var two_costs = new List<GameResDescription> {
			new GameResDescription(GameResDescription.T_COINS) { need_amount = 200 },
			new GameResDescription(GameResDescription.T_COINS) { need_amount = 200 } };
		// 400 coins are asked with 300 held. The list is refused whole, and coins stay 300, so
		// neither cost was taken.
		Assert.False(p.resources.Substract(two_costs));
		Assert.Equal(300, p.coins);
		// One item 1, and a bonus of one item 2 rolled on each read.
		var drop = new GameRes();
		drop.ParseItemsDropFromString("1,1#2-1:100");
		drop.AddItem(new ItemsCount(50, 2));
		drop.AddItem(new ItemsCount(1, -1));
		// Only the added 50^2 follows the seven resource fields. The parsed items and the (1,-1)
		// entry are not written.
		Assert.Equal("0}0}0}0}0}0}0}50^2", drop.ToGJCode());
	}

	[Fact]
	public void AnItemMissingFromTheDataHasNoPriceAndAPopulationAmountReadsAsText()
	{
		NewPlayer();
		// An item missing from the data prices at 0 rather than failing.
		Assert.Equal(0, new GameResDescription(99, 3).buy_need_price);
		Assert.Equal("RES_POPULATION = 5", new GameResDescription(GameResDescription.T_POPULATION) { need_amount = 5 }.ToString());
	}

	[Fact]
	public void OnlyAnX3PresetTriplesTheBankPacks()
	{
		NewPlayer();
		// The preset runs from a minute ago to a minute ahead, so it is active now, yet its sx3
		// modifier leaves the best bank modifier at 1.
		var sx3 = new GamePresets { start_date = GJCommon.current_timestamp - 60, end_date = GJCommon.current_timestamp + 60, modifier = "sx3" };
		MainGame.game_data.presets.Add(sx3);
		int modifier = GamePresets.GetBestBankModifier();
		// Removed before the assert, so the shared data is restored even when the assert fails.
		MainGame.game_data.presets.Remove(sx3);
		Assert.Equal(1, modifier);
	}
}

// Quests, the triggers of drops and the changes of the map, on the shipped game data.
public class QuestAndMapRulesTests
{
	static Player NewPlayer() => PlayerRulesTests.NewPlayer();

	[Fact]
	public void AQuestIsCompleteOnceDoneAndCommunityCollectionsCount()
	{
		var p = NewPlayer();
		p.quests.quests.Add(new Quest(1));
		p.quests.quest_done.Add(2);
		// Quest 1, only in progress, is not complete. Quest 2, only listed as done, is complete.
		Assert.False(p.quests.IsQuestComplete(1));
		Assert.True(p.quests.IsQuestComplete(2));
		Assert.True(new QuestObjective(QuestObjective.ACT_COLLECT_COMMUNITY, new List<int>(), 2).CheckObjective(2));
	}

	[Fact]
	public void ADropItemsTriggerJoinsThePlayersTriggers()
	{
		var p = NewPlayer();
		var item = new UniversalDropItem { trigger = new GameTrigger("lvl,3") };
		// Reading real_trigger registers the trigger with the player. Single shows it was added
		// once, and Same shows it is this very object.
		GameTrigger real = item.real_trigger;
		Assert.Same(p.triggers.ingame_trigger.Single(), real);
	}

	[Fact]
	public void ObjectsChangedToAnIdWithNoDataStayAndJunkWithNoPieceToRollIsNone()
	{
		NewPlayer();
		var map = new PlayerMap();
		var statue = new CODecoration { id = 600 };
		map.map_decor.Add(statue);
		// 99999 has no data, so the change leaves the statue object in place.
		map.ChangeCO(600, 99999, -1);
		Assert.Same(statue, map.map_decor.Single());
		var exp = new CityExpansionData { spawn_period = 100, spawn_count = 2 };
		// With no piece to roll, the list is empty even after ten spawn periods of 100.
		Assert.Empty(exp.GenerateJunkList(GJCommon.GetNowTimestamp() - 1000, 50));
	}
}

// The tutorial interpreter, one command after another until the script has to wait.
public class ScriptStepTests
{
	/// <summary>
	/// Fills items from its arguments and exposes active for the asserts.
	/// </summary>
	class Script : GameScript
	{
		public Script(params GameScriptItem[] its) { items.AddRange(its); }
		public bool Active => active;
	}

	// A player in the tutorial, on the shipped game data.
	static void TutorialPlayer()
	{
		MainGame.game_data ??= Resources.Load("GameBalanceData") as GameData;
		MainGame.player = new Player();
		MainGame.player.tutorial_active = true;
	}

	[Fact]
	public void AScriptRunsUntilItWaitsAndGoesOnWhenTheEventComes()
	{
		TutorialPlayer();
		var script = new Script(
			new GameScriptItem { command = GameScriptItem.CMD_END_TUTORIAL },
			new GameScriptItem { command = GameScriptItem.CMD_WAIT, param_s = "tap" },
			new GameScriptItem { command = GameScriptItem.CMD_END_TUTORIAL });
		GameScriptEngine.ExecuteScript(script);
		// One Update runs END_TUTORIAL and the tap wait, then stops with pos 2, just past the
		// wait, and the script still active.
		script.Update();
		Assert.False(MainGame.player.tutorial_active);
		Assert.Equal(2, script.pos);
		Assert.True(script.Active);
		// Another Update before the tap does not move it.
		script.Update();
		Assert.Equal(2, script.pos);
		MainGame.player.tutorial_active = true;
		// The tap resumes the script. The last END_TUTORIAL clears the flag set again just before,
		// and the script ends.
		script.OnTap();
		Assert.False(MainGame.player.tutorial_active);
		Assert.False(script.Active);
	}

	[Fact]
	public void AScriptWaitingForABuildStepWaitsForItsObject()
	{
		TutorialPlayer();
		var script = new Script(
			new GameScriptItem { command = GameScriptItem.CMD_WAIT, param_s = "build_2", param_i = 300 },
			new GameScriptItem { command = GameScriptItem.CMD_END_TUTORIAL });
		GameScriptEngine.ExecuteScript(script);
		// Two updates without the build event leave the tutorial running.
		script.Update();
		script.Update();
		Assert.True(MainGame.player.tutorial_active);
		// Build2 with the waited id 300 resumes the script.
		GameScriptEngine.Build2(300);
		Assert.False(MainGame.player.tutorial_active);
		Assert.False(script.Active);
	}

	[Fact]
	public void RestoredScriptsResumeAtTheirCheckpointsOneAfterAnother()
	{
		TutorialPlayer();
		var first = new Script(new GameScriptItem { command = GameScriptItem.CMD_WAIT, param_s = "tap" }) { id = 901 };
		var second = new Script(
			new GameScriptItem { command = GameScriptItem.CMD_END_TUTORIAL },
			new GameScriptItem { command = GameScriptItem.CMD_SAVE },
			new GameScriptItem { command = GameScriptItem.CMD_WAIT, param_s = "tap" }) { id = 902 };
		MainGame.game_data.script_ids.AddRange(new[] { 901, 902 });
		MainGame.game_data.scripts.AddRange(new GameScript[] { first, second });
		// 903 is no longer in the data; the second script was saved past its checkpoint at 1.
		GameScriptEngine.FromGJCode("903[0?901[0?902[3");
		// Script 901 resumes at 0 and waits for a tap, and the Tap ends it. Then 902 resumes at
		// its checkpoint 1, so its END_TUTORIAL at 0 is not run again and the tutorial stays
		// active.
		first.Update();
		GameScriptEngine.Tap();
		second.Update();
		Assert.True(MainGame.player.tutorial_active);
		// The second Tap ends 902. Both scripts are taken out of the shared data before the
		// running list is checked to be empty.
		GameScriptEngine.Tap();
		MainGame.game_data.script_ids.RemoveRange(MainGame.game_data.script_ids.Count - 2, 2);
		MainGame.game_data.scripts.RemoveRange(MainGame.game_data.scripts.Count - 2, 2);
		Assert.Empty(GameScriptEngine.running);
	}
}
