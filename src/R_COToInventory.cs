/*
 * While the global state is the move-to-inventory mode, this rule turns one clicked, available
 * city object of its group into one inventory item and removes it from the current map. Update
 * scans the group, TryToRemove either records the object or shows a refusal window, and DoRemove
 * runs once after the scan has finished.
 */
using UnityEngine;

[System.Serializable]
public class R_COToInventory : GJGameRule
{
	[System.NonSerialized]
    private static CityObject to_remove;

    public R_COToInventory(int[] ge_types) : base()
    {
        var group = new GJGameObjectTypeGroup(ge_types);
        groups.Add(group);
    }
	
	public override void Update()
    {
        if (!MainGame.IfGlobalStateIs(MainGame.GSTATE_OBJ_TO_INVENTORY)) return;
        // Reset on each scan. If several objects are accepted in one update, each overwrites the
        // last, so only the final one is removed.
        to_remove = null;
        foreach (GJGameObject obj in groups[0].objects)
        {
            CityObject cur_co = obj as CityObject;
            // While a building is being placed, the click is cleared before the check below, so
            // nothing moves to inventory.
            if (MainGame.building_object != null) cur_co.UnClick();
            if (cur_co.IsObjectAvailable() && cur_co.is_clicked) TryToRemove(cur_co);
        }
        if (to_remove != null) DoRemove(to_remove);
    }

    private void DoRemove(CityObject cur_co)
    {
        // The item id is the object's id offset by GameItem.ID_CITY_OBJECT, with a count of 1.
        MainGame.player.AddRes(new GameRes(GameItem.ID_CITY_OBJECT + cur_co.id, 1));
        switch (cur_co.co_type)
        {
            case CityObject.T_DECOR:
                // Decorations first pass -1 to undo their link to the house, farm, product and
                // pophouse maps, and only then is the object removed.
                MainGame.player.GetCurrentMap().AddOrRemoveObjLinkedToDecor(cur_co as CODecoration, MainGame.player.GetCurrentMap().map_house, -1);
                MainGame.player.GetCurrentMap().AddOrRemoveObjLinkedToDecor(cur_co as CODecoration, MainGame.player.GetCurrentMap().map_farm, -1);
                MainGame.player.GetCurrentMap().AddOrRemoveObjLinkedToDecor(cur_co as CODecoration, MainGame.player.GetCurrentMap().map_product, -1);
                MainGame.player.GetCurrentMap().AddOrRemoveObjLinkedToDecor(cur_co as CODecoration, MainGame.player.GetCurrentMap().map_pophouse, -1);
                break;
        }
        MainGame.player.GetCurrentMap().RemoveObject(cur_co);
    }

    virtual public void TryToRemove(CityObject cur_co)
    {
        if (cur_co.data.all_can_put_in_inv) to_remove = cur_co;
        else new SimpleWindow(GJL.L("HDR_CANT_MOVE_TO_INV"), GJL.L("TXT_CANT_MOVE_TO_INV"), string.Empty, null);
        cur_co.UnClick();
    }
}
