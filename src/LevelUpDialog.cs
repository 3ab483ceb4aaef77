/*
 * Shows the level-up window with the new level and that level's income, but adds the income to the
 * player only when the window closes. The constructor reads reward row level - 2, lays out its
 * icons, and starts fireworks, a sound, stats and a silent social post. ShowDone saves the player
 * once the window has appeared.
 */
using UnityEngine;

[System.Serializable]
public class LevelUpDialog : BigDialog
{
	private GameRes res;
	
	public LevelUpDialog()
	{
		DrawScene("level_up");
		scene.GetElementByName("txt_1").SetText(GJL.L("LVL_UP_HDR"));
		scene.GetElementByName("level").SetText(GJL.L("LVL_UP_LEVEL"));
		scene.GetElementByName("numb_level").SetText(string.Empty + MainGame.player.level);
		scene.GetElementByName("txt_2").SetText(GJL.L("LVL_UP_MAIN_TEXT"));
		scene.GetElementByName("txt_share").SetText(GJL.L("SHARE"));
		// Level 2 reads row 0; level 1 or lower is clamped to row 0 as well.
		int level_n = MainGame.player.level - 2;
		if (level_n < 0)
		{
			level_n = 0;
		}
		res = MainGame.game_data.levels[level_n].levelup_income;
		int drawn_n = res.DrawOnDialog(scene, false, true);
		if (GameGUI.retina_phone)
		{
			// On retina phones the icon row is pulled in by 57 units for each drawn icon beyond
			// the first.
			switch (drawn_n)
			{
			case 3:
				scene.GetElementByName("iback_1").spacing_hor = -57 * 2;
				break;
			case 2:
				scene.GetElementByName("iback_1").spacing_hor = -57;
				break;
			case 1:
				scene.GetElementByName("iback_1").spacing_hor = 0;
				break;
			}
		}
		GJGameEngine.is_enabled = true;
		LevelUpFireworks();
		Sound.Play(Sound.SND_LEVEL_UP);
		StatEngine.OnLevelStatus(MainGame.player.level, false);
		InitSharingButtons(false);
		// A float from 1 to 6.99, floored, picks one of the sprites lvl_1 to lvl_6.
		int picture_n = (int)Mathf.Floor(UnityEngine.Random.Range(1, 6.99f));
		scene.GetElementByName("picture").SetSprite("lvl_" + picture_n);
		GJSocial.SilentPostLevelUp(MainGame.player.level);
	}
	
	public static void OpenWindow()
	{
		new LevelUpDialog();
	}
	
	protected override void ShowDone()
	{
		base.ShowDone();
		MainGame.player.SerializeAndSave();
	}
	
	public virtual void LevelUpFireworks()
	{
		Particles.LevelUpFireworks();
		GJGameEngine._me.AddTimer(1f, null, new CallableAction(Particles.LevelUpFireworks));
		GJGameEngine._me.AddTimer(2f, null, new CallableAction(Particles.LevelUpFireworks));
	}
	
	protected override void Close()
	{
		base.Close();
		Particles.KillTempParticles();
		MainGame.player.AddRes(res, false);
	}
}
