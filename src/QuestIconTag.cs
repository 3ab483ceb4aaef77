using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The 'new quest' tag of a quest bar icon: it pops up at the icon's top right corner, bobs for
/// SHOW_TIME seconds and goes away. Live tags are kept in a static list that MainGame updates
/// every frame.
/// </summary>
[Serializable]
public class QuestIconTag
{
	private QuestIcon icon;

	private GameObject go;

	private exSprite spr;

	private float start_time;

	[NonSerialized]
	private static List<QuestIconTag> tags = new List<QuestIconTag>();

	[NonSerialized]
	public static float SHOW_TIME = 5f;

	[NonSerialized]
	public static float POP_TIME = 0.3f;

	[NonSerialized]
	public static string TAG_SPRITE = "qi_new";

	public QuestIconTag(QuestIcon icon)
	{
		this.icon = icon;
	}

	public virtual void ShowNewQuest()
	{
		if (go != null || icon.spr == null)
		{
			return;
		}
		go = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Other_Prefabs/Quest Icon Prefab"), icon.spr.transform.position, Quaternion.Euler(Vector3.zero));
		spr = go.GetComponent("exSprite") as exSprite;
		GJGUIEngine.atlas_dict.SetSprite(spr, TAG_SPRITE);
		start_time = GJCommon.ticks_in_seconds;
		tags.Add(this);
		Sound.Play(Sound.SND_NEW_QUEST);
		UpdateTag();
	}

	public virtual void Destroy()
	{
		tags.Remove(this);
		if (go != null)
		{
			UnityEngine.Object.Destroy(go);
		}
		go = null;
	}

	public static void Update()
	{
		for (int i = tags.Count - 1; i >= 0; i--)
		{
			tags[i].UpdateTag();
		}
	}

	/// <summary>
	/// Follows the icon as the bar scrolls; the tag goes with the icon when the bar is rebuilt.
	/// </summary>
	private void UpdateTag()
	{
		float t = GJCommon.ticks_in_seconds - start_time;
		if (icon.go == null || t >= SHOW_TIME)
		{
			Destroy();
			return;
		}
		float s = Mathf.Clamp01(t / POP_TIME);
		spr.scale = new Vector2(s, s);
		go.active = icon.is_on_screen;
		go.transform.position = icon.spr.transform.position + new Vector3(Mathf.Round(icon.spr.width * 0.6f), GJIsoCityObject.GetBubbleY(), -0.005f);
	}
}
