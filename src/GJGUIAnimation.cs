using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A named animation of a GJGUIScene: one track (GJGUIAnimationElement) per moving element.
/// Played with GJGUIScene.PlayAnimationByName/ByID.
/// </summary>
[Serializable]
public class GJGUIAnimation
{
	public int id;
	public string name = "";
	public List<GJGUIAnimationElement> objects = new List<GJGUIAnimationElement>();

	/// <summary>
	/// Copies the tracks; the copies find their elements when the new scene calls SetParentScene.
	/// </summary>
	public virtual GJGUIAnimation Clone()
	{
		GJGUIAnimation a = new GJGUIAnimation();
		a.id = id;
		a.name = name;
		foreach (GJGUIAnimationElement o in objects)
			a.objects.Add(o.Clone());
		return a;
	}

	public virtual void SetParentScene(GJGUIScene scene)
	{
		foreach (GJGUIAnimationElement o in objects)
			o.SetParentScene(scene);
	}
}
