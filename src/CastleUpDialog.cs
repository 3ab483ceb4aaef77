/*
 * Shows the castle level-up dialog with sharing buttons and the new castle level, shown 1-based.
 */
using UnityEngine;

[System.Serializable]
public class CastleUpDialog : BigDialog
	{
	public CastleUpDialog ()
		{
		DrawScene("castle_up");
		InitSharingButtons(false);
		
		scene.GetElementByName("header").SetText(GJL.L("CASTLEUP_HDR"));
		scene.GetElementByName("txt_main").SetText(GJL.L("CASTLEUP_TXT", MainGame.player.cur_castle_lvl+1));
		}
	}
