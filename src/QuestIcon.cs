using System;
using UnityEngine;

/// <summary>
/// One icon in the quest bar. QuestBar creates and places the four scene objects (icon, backing,
/// timer sprite, timer text) and destroys them again on every rebuild.
/// </summary>
[Serializable]
public class QuestIcon
{
	public Quest quest;

	public GameObject go;

	public GameObject back_go;

	public GameObject timer_go;

	public exSprite spr;

	public exSprite back_spr;

	public exSprite timer_spr;

	public GJTextField timer_txt;

	public QuestIconTag tag;

	public bool is_on_screen;

	/// <summary>
	/// The timer sprite and text show only for quests with a lifetime, as hours:minutes:seconds
	/// left, e.g. 3725 seconds gives "1:02:05".
	/// </summary>
	public virtual void UpdateTimerGfx()
	{
		bool has_timer = quest.description.timer_type != QuestDescription.TIMER_NONE;
		timer_go.active = has_timer;
		timer_txt.go.active = has_timer;
		if (!has_timer)
		{
			return;
		}
		int t = quest.time_left;
		timer_txt.text = t / 3600 + ":" + (t / 60 % 60).ToString("00") + ":" + (t % 60).ToString("00");
	}

	public virtual void DestroyTag()
	{
		if (tag != null)
		{
			tag.Destroy();
		}
	}
}
