/*
 * Quest dialog for quests that unlock an expansion: the bottom button appears once the player
 * passes the quest check, and pressing it completes the quest and records the unlock id. It shows
 * no quest wheel and offsets items by 50.
 */
using System;

[Serializable]
public class ExpansionQuestDialog : QuestDialog {

	public ExpansionQuestDialog(Quest q) : base(q) {}

	protected override void Refresh() {
		ShowBottomButton(quest.CheckQuest(MainGame.player));	
	}//Refresh
	
	protected override void OnBottomButtonPressed(){
		TryToCompleteQuest();
		StatEngine.OnGameAttribute("expansion_unlocked", quest.description.unlock_exp_id+"", 1, true);
	}//OnBottomButtonPressed
	
	protected override void FillQuestWithCur(){
		FillDialogWithQuest();
	}//FillQuestWithCur
	
	protected override float GetItemsXOffset(){
		return 50;
	}
	
	protected override void OnConstructed(){
		use_quest_wheel = false;
	}//OnConstructed
	
}//ExpansionQuestDialog
