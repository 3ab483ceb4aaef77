using System;
using System.IO;
using UnityEngine;
using Xunit;

// The player's resource rules and save, on the shipped game data, called directly.
public class PlayerRulesTests
{
	static Player NewPlayer()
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
		Assert.Equal(100, p.wood);
		p.AddRes(new GameRes(50, 0, 0, 0, 0, 0));
		Assert.Equal(350, p.coins);
		p.AddResOverCap(new GameRes(0, 30, 0, 0, 0, 0));
		Assert.Equal(130, p.wood);
	}

	[Fact]
	public void SpendingWithTooLittleSpendsNothing()
	{
		var p = NewPlayer();
		bool paid = false;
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
		Assert.Equal(saved, back.ToGJCode());
		Assert.Equal(47, back.wood);
		Assert.Equal(1, back.cur_storage_lvl);
	}
}

// The tutorial interpreter, one command after another until the script has to wait.
public class ScriptStepTests
{
	class Script : GameScript
	{
		public Script(params GameScriptItem[] its) { items.AddRange(its); }
		public bool Active => active;
	}

	[Fact]
	public void AScriptRunsUntilItWaitsAndGoesOnWhenTheEventComes()
	{
		MainGame.game_data ??= Resources.Load("GameBalanceData") as GameData;
		MainGame.player = new Player();
		MainGame.player.tutorial_active = true;
		var script = new Script(
			new GameScriptItem { command = GameScriptItem.CMD_END_TUTORIAL },
			new GameScriptItem { command = GameScriptItem.CMD_WAIT, param_s = "tap" },
			new GameScriptItem { command = GameScriptItem.CMD_END_TUTORIAL });
		GameScriptEngine.ExecuteScript(script);
		script.Update();
		Assert.False(MainGame.player.tutorial_active);
		Assert.Equal(2, script.pos);
		Assert.True(script.Active);
		script.Update();
		Assert.Equal(2, script.pos);
		MainGame.player.tutorial_active = true;
		script.OnTap();
		Assert.False(MainGame.player.tutorial_active);
		Assert.False(script.Active);
	}
}
