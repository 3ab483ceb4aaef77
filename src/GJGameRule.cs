using System;
using System.Collections.Generic;

/// <summary>
/// Base of the game rules that GJGameEngine runs every frame while active. Each rule keeps groups
/// of the game objects whose GEOT types it watches; the engine reports every object added or
/// removed. cur_counter and split_parts let a rule walk its group a part per frame.
/// </summary>
[Serializable]
public class GJGameRule
{
	public bool active;

	public List<GJGameObjectTypeGroup> groups;

	protected int cur_counter;

	protected int split_parts;

	public GJGameRule()
	{
		active = true;
		groups = new List<GJGameObjectTypeGroup>();
		cur_counter = 0;
		split_parts = 1;
	}

	public virtual void Update()
	{
	}

	public virtual void OnGameObjectAdded(GJGameObject obj)
	{
		foreach (GJGameObjectTypeGroup g in groups) g.OnGameObjectAdded(obj);
	}

	public virtual void OnGameObjectRemoved(GJGameObject obj)
	{
		foreach (GJGameObjectTypeGroup g in groups) g.OnGameObjectRemoved(obj);
	}
}
