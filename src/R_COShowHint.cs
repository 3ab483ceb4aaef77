/*
 * Each update, finds clicked city objects in the rule's type group, clears the click and, only in
 * the main global state, opens a window with the object's localized name and custom hint.
 */
using UnityEngine;

[System.Serializable]
public class R_COShowHint : GJGameRule
{
    public R_COShowHint(int[] ge_types) : base()
    {
        var group = new GJGameObjectTypeGroup(ge_types);
        groups.Add(group);
    }
	
	public override void Update()
    {
        foreach (GJGameObject obj in groups[0].objects)
        {
            if (obj.ignore_rules) continue;
            CityObject cur_co = obj as CityObject;
            if (!cur_co.is_object_available) continue;
            if (!obj.is_clicked) continue;
            // A click made outside the main state is consumed here and shows nothing, so it cannot
            // fire later once the state returns to main.
            if (!MainGame.IfGlobalStateIs(MainGame.GSTATE_MAIN))
            {
                obj.UnClick();
                continue;
            }
            obj.UnClick();
            if (cur_co.data.all_custom_hint == string.Empty) continue;
            new SimpleWindow(GJL.L(cur_co.data.all_name), GJL.L(cur_co.data.all_custom_hint), string.Empty, null);
        }
    }
}
