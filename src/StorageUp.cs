using System;
using UnityEngine;

/// <summary>
/// Raises the storage one level for the price that the castle book shows, then confirms it with
/// the new capacities. When resources are short, SpendRes offers to buy them, and the upgrade
/// and this window follow the purchase.
/// </summary>
[Serializable]
public class StorageUp : BigDialog
{
	public StorageUp()
	{
		// The castle book offers the upgrade only while a next level exists and is unlocked.
		MainGame.player.SpendRes(MainGame.player.GetNextStorageLvl().price, new CallableAction(OnUpgradePaid), new Vector2(0f, 0f));
	}

	private void OnUpgradePaid()
	{
		MainGame.player.cur_storage_lvl++;
		MainGame.player.quests.CheckQuestObjective(QuestObjective.ACT_HAVE_STORAGE, MainGame.player.cur_storage_lvl);
		MainGame.player.SetDirty();
		DrawScene("storage_up");
		scene.GetElementByName("header").SetText(GJL.L("STORAGEUP_HDR"));
		// Shown one-based, as the castle level is.
		scene.GetElementByName("txt").SetText(GJL.L("STORAGEUP_TXT", MainGame.player.cur_storage_lvl + 1));
		MainGame.player.GetCurStorageCapacity().DrawNeedLargeIconDialog(scene, "cap_", false);
	}
}
