/*
 * A road tile that saves and restores nothing and registers only the removal GEOT type. ChangeId
 * reassigns its id and reloads its iso object and data for the new id.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
[System.Serializable]
public class CORoad : CityObject {
    public List<CityObject> linked_object;
    [NonSerialized()]
    public static int ROAD_ID = 1016;
    public CORoad() {
        linked_object = new List<CityObject>();
        List<int> gets = new List<int>();
        gets.Add(GEOT.T_CO_REMOVE );
        InitGETypes(gets);
    }
    
    public override string ToObjGJCode() {
        return string.Empty;
    }
    
    public virtual void ChangeId(int new_id) {
        id = new_id;
        co = GJIsoEngine.GetGJIsoObject( id );
        data = MainGame.game_data.GetCOD( id );
    }
    
    public override void FromObjGJCode(string s) {
    }
    
}
