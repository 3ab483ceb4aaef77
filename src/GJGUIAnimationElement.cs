using System;
using UnityEngine;

/// <summary>
/// One track of a GJGUIAnimation: the element with id element_id is offset from (dx0, dy0) to
/// (dx, dy) (design units, scaled by GJGUIEngine.multiplier) over time seconds after delay
/// seconds, eased by GJTween tween/tween_param; alpha_fade 1 fades it in, 2 fades it out.
/// </summary>
[Serializable]
public class GJGUIAnimationElement
{
	public int element_id = -1;
	public float time = 1f;
	public float delay = 0f;
	public float dx0, dy0;
	public float dx, dy;
	public int tween = 0;
	public float tween_param = 2f;
	public int alpha_fade = 0;

	[NonSerialized] public GJGUIElement element;

	public virtual GJGUIAnimationElement Clone()
	{
		GJGUIAnimationElement o = (GJGUIAnimationElement)MemberwiseClone();
		o.element = null;
		return o;
	}

	/// <summary>
	/// Finds the element by id in the scene's list (without building the scene's name cache).
	/// </summary>
	public virtual void SetParentScene(GJGUIScene scene)
	{
		element = null;
		foreach (GJGUIElement e in scene.elements)
		{
			if (e.id == element_id)
			{
				element = e;
				return;
			}
		}
		Debug.LogError("GJGUIAnimationElement: no element with id " + element_id + " in scene '" + scene.scene_name + "'");
	}
}
