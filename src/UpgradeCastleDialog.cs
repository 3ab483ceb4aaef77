using System;

/// <summary>
/// The castle-upgrade quest in the quest dialog, opened from the castle book: its objectives
/// and, once they are met, the button that completes the quest, whose reward upgrades the castle.
/// </summary>
[Serializable]
public class UpgradeCastleDialog : QuestDialog
{
	public UpgradeCastleDialog(Quest upgrade_quest) : base(upgrade_quest)
	{
	}

	protected override void OnConstructed()
	{
		use_quest_wheel = false;
	}

	protected override void FillQuestWithCur()
	{
		base.FillQuestWithCur();
		scene.GetElementByName("txt_button").SetText(GJL.L("CASTLE_UPGRADE_BTN"));
	}
}
