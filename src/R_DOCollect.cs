/*
 * Collects each clicked drop object of the group, but only in the main global state. In any other
 * state the click is cleared first, so the is_clicked check cannot pass.
 */
using UnityEngine;

[System.Serializable]
public class R_DOCollect : GJGameRule
{
    public R_DOCollect(int[] ge_types) : base()
    {
        var group = new GJGameObjectTypeGroup(ge_types);
        groups.Add(group);
    }
	
	public override void Update()
    {
        foreach (DropObject drop in groups[0].objects)
        {
            if (!MainGame.IfGlobalStateIs(MainGame.GSTATE_MAIN))
            {
                drop.UnClick();
            }

            if (drop.is_clicked)
            {
                drop.Collect();
                drop.UnClick();
            }
        }
    }
}
