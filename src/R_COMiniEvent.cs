/*
 * Each update, every COPopHouse in the group that is neither ignoring rules nor temporarily
 * disabled runs its own CheckPeriod.
 */
using System;
using UnityEngine;

[Serializable]
public class R_COMiniEvent : GJGameRule
{
	public R_COMiniEvent(int[] ge_types) : base()
	{
		GJGameObjectTypeGroup group = new GJGameObjectTypeGroup(ge_types);
		groups.Add(group);
	}
	
    public override void Update()
    {
		foreach (GJGameObject  obj in groups[0].objects)
		{
			if (obj.ignore_rules)
				continue;
			
			COPopHouse ph = obj as COPopHouse;
			
			if (ph.temporary_disabled) continue;

			ph.CheckPeriod();
		}
    }
}
