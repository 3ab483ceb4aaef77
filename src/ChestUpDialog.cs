/*
 * Shows the chest level-up dialog with the new chest level and the coin income of the previous and
 * current chest, each number with a coin icon.
 */
using UnityEngine;

[System.Serializable]
public class ChestUpDialog : BigDialog
	{
	
	public ChestUpDialog ()
		{
		DrawScene("chest_up");
		
		InitSharingButtons(false);
		
		scene.GetElementByName("header").SetText(GJL.L("CHESTUP_HDR"));
		scene.GetElementByName("txt").SetText(GJL.L("CHESTUP_TXT", MainGame.player.cur_chest_lvl));
		
		scene.GetElementByName("txt2").SetText(GJL.L("CHESTUP_TXT2"));
		
		
		scene.GetElementByName("n_1").SetText(GJCommon.FormatInt(MainGame.player.castle_prev_chest.income.coins));
		scene.GetElementByName("n_2").SetText(GJCommon.FormatInt(MainGame.player.castle_chest.income.coins));
		
		// Moves each coin icon left by half its number's text width plus 12; a number 60 wide
		// shifts it by 42.
		scene.GetElementByName("coin_1").user_dx = -scene.GetElementByName("n_1").txt.text_width/2 - 12;
		scene.GetElementByName("coin_2").user_dx = -scene.GetElementByName("n_2").txt.text_width/2 - 12;
		
		GJGameEngine.is_enabled = true;
		
		}
	
	/// <summary>
	/// Static shortcut that creates the dialog.
	/// </summary>
	static public void ShowDialog()
		{
		 new ChestUpDialog();
		}
	}
