/*
 * Shows one quest-complete dialog at a time, tracked through the static me, with the quest's
 * rewards and sharing buttons. Opening hides the HUD and collects all drop, and the player is
 * saved once shown; closing restores the reward display, then rebuilds the quest bar and shows the
 * HUD.
 */
using System;
using System.Runtime.CompilerServices;

[Serializable]
public class QuestCompleteDialog : BigDialog
{
	private QuestDescription			quest;

	[NonSerialized]
	public static QuestCompleteDialog 	me					=	null;

	public QuestCompleteDialog( QuestDescription q ) {
		// A second dialog created while one is open is never drawn.
		if ( me != null ) return;

		GameGUI.HideHUD();
		
		quest			=	q;
		me				=	this;
		hide_hud		=	false;
		DrawScene( "quest_complete" );
		scene.GetElementByName( "header"		    ).SetText( GJL.L( "QUEST_COMPLETE_HDR"		 ) );
        scene.GetElementByName( "txt"			    ).SetText( GJL.L( "QUEST_DLG_REWARDS", GJL.L( "Q_"+q.id+"_NAME" ) ) );

        scene.GetElementByName("txt_share").SetText(GJL.L("SHARE"));

        quest.reward.DrawOnDialog(scene, false);

		Sound.Play( Sound.SND_OPEN_QUEST_COMPLETE );

	    InitSharingButtons(false);

		MainGame.CollectAllDrop();

		GJGameEngine.is_enabled = true;
    }

	public static void OpenWindow( QuestDescription q ) {
		new	QuestCompleteDialog( q );
    }

    protected override void ShowDone() {
        base.ShowDone();
		MainGame.player.SerializeAndSave();
	}

	protected override void CloseDone() {
        quest.reward.RestoreDrawOnDialog( scene );
        GJSocial.SilentPostQuestComplete(quest);

        // Cleared before QuestBar.Redraw, which would otherwise queue itself on this closing
        // dialog again.
        me = null;
        base.CloseDone();
        QuestBar.Redraw();
		GameGUI.ShowHUD();
		quest.OnQuestCompleteDialogClosed();
    }
	
}
