/// <summary>
/// Announces one completed achievement grade and, on construction, grants its reward and marks that
/// grade's progress as full. Only one can exist at a time: while me is set, a new instance returns
/// before drawing anything. Close clears visible, but me stays set until CloseDone, so a second
/// achievement is refused during the closing animation. Any open CraftWindow is closed at once
/// before drawing.
/// </summary>
[System.Serializable]
public class NewAchievement : BigDialog
{
	[System.NonSerialized]
	public static NewAchievement me;
	
	[System.NonSerialized]
	public static bool visible;
	
	private bool closing;
	
	[System.NonSerialized]
	private static bool share_fb = true;
	
	[System.NonSerialized]
	private static bool share_twitter = true;
	
	public NewAchievement(Quest ach, int state)
	{
		if (me != null)
		{
			return;
		}
		if (CraftWindow.visible && CraftWindow.me != null)
		{
			CraftWindow.me.DoCloseImmidiate();
		}
		// state is the grade index into the achievement's objectives; OpenWindow passes its grade
		// here.
		QuestObjective objective = ach.description.objectives[state];
		me = this;
		DrawScene("achievement_new");
		visible = true;
		scene.GetElementByName("header").SetText(GJL.L("NEW_ACHIEVEMENTS_HDR"));
		scene.GetElementByName("txt").SetText(GJL.L("NEW_ACHIEVEMENTS_GAINED"));
		scene.GetElementByName("txt_reward").SetText(GJL.L("NEW_ACHIEVEMENTS_REWARD"));
		scene.GetElementByName("txt2").SetText(GJL.L(ach.description.name));
		scene.GetElementByName("ac_icon").SetSprite(ach.description.icon_tid);
		int drawn_n = objective.obj_reward.DrawOnDialog(scene, false, true);
		// Reward icons are spaced by count, with separate offsets for retina phones and other
		// screens.
		if (GameGUI.retina_phone)
		{
			switch (drawn_n)
			{
			case 3:
				scene.GetElementByName("iback_1").spacing_hor = -126;
				break;
			case 2:
				scene.GetElementByName("iback_1").spacing_hor = -68;
				break;
			case 1:
				scene.GetElementByName("iback_1").spacing_hor = 0;
				break;
			}
		}
		else
		{
			switch (drawn_n)
			{
			case 3:
				scene.GetElementByName("iback_1").spacing_hor = -93;
				break;
			case 2:
				scene.GetElementByName("iback_1").spacing_hor = -43;
				break;
			case 1:
				scene.GetElementByName("iback_1").spacing_hor = 0;
				break;
			}
		}
		scene.UpdatePosition();
		InitSharingButtons(false);
		// The reward is credited as soon as the window is built, not when it is closed.
		MainGame.player.AddRes(objective.obj_reward, false);
		MainGame.player.achievment_progress.SetAchievementProgress(ach.id, state, 1f);
		GJSocial.SilentPostAchievementComplete(ach);
		StatEngine.OnGameAttribute("achievement", ach.id + string.Empty, 1, true);
	}
	
	public static void OpenWindow(int grade, Quest ach)
	{
		new NewAchievement(ach, grade);
	}
	
	protected override void Close()
	{
		closing = true;
		base.Close();
		visible = false;
	}
	
	protected override void CloseDone()
	{
		base.CloseDone();
		me = null;
		visible = false;
	}
}
