using System;
using System.Collections.Generic;

/// <summary>
/// The GEOT type codes a rule watches and the live game objects that carry one of them, in the
/// order they were added to the engine.
/// </summary>
public class GJGameObjectTypeGroup
{
	public int[] types;

	public List<GJGameObject> objects = new List<GJGameObject>();

	public GJGameObjectTypeGroup(int[] ge_types)
	{
		types = ge_types ?? new int[0];
	}

	public virtual bool Matches(GJGameObject obj)
	{
		if (obj.types == null) return false;
		foreach (int t in types) if (obj.types.Contains(t)) return true;
		return false;
	}

	public virtual void OnGameObjectAdded(GJGameObject obj)
	{
		if (Matches(obj)) objects.Add(obj);
	}

	public virtual void OnGameObjectRemoved(GJGameObject obj)
	{
		objects.Remove(obj);
	}
}
