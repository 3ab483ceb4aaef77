using UnityEngine;
using Boo.Lang.Runtime;
using UnityScript.Lang;
using System;
using System.Collections.Generic;
using System.Collections;

[System.Serializable]
public class UniversalDrop
{
    public GameRes res;
    public List<UniversalDropItem> ingr;
    public List<UniversalDropItem> coll_items;
    public List<UniversalDropItem> q_items;
    public List<UniversalDropItem> items;
    public UniversalDrop()
    {
        ingr = new System.Collections.Generic.List<UniversalDropItem>();
        coll_items = new System.Collections.Generic.List<UniversalDropItem>();
        q_items = new System.Collections.Generic.List<UniversalDropItem>();
        items = new System.Collections.Generic.List<UniversalDropItem>();
    }

    #line 19
    public virtual GameRes DropCollItem (  )  
    {
        #line 20
        UniversalDropItem item = ProcessDropCategory(coll_items);
        #line 21
        // An empty GameRes stands for "no collection item", so callers never get null.
        return (!RuntimeServices.EqualityOperator(item, null)) ? item.res : new GameRes();
    }

    #line 23
    private UniversalDropItem ProcessDropCategory ( List<UniversalDropItem> cat )  
    {
        #line 24
        // r falls in [0, 0.999999), so one category's chances are cumulative thresholds. Example:
        // chances 0.2 and 0.3 give the first item for r up to 0.2, the second up to 0.5, and
        // nothing above that.
        float r = (UnityEngine.Random.Range(0, 999999) / 1000000f) ;
        #line 25
        float sum = 0 ;
        #line 26
        UnityEngine.Debug.Log((RuntimeServices.op_Addition(RuntimeServices.op_Addition("ProcessDropCategory(", cat.Count), " items in category)")));
        #line 28
        {
            System.Collections.IEnumerator iterator = UnityRuntimeServices.GetEnumerator(cat);
            while (iterator.MoveNext())
            {
                UniversalDropItem item = (UniversalDropItem)iterator.Current;
                // A trigger with type -1 is cleared for good, which makes that item unconditional
                // from this roll on.
                if (!RuntimeServices.EqualityOperator(item.trigger, null) && item.trigger.type == -1)
                {
                    item.trigger = null;
                    UnityScript.Lang.UnityRuntimeServices.Update(iterator, item);
                }
                else if (!RuntimeServices.EqualityOperator(item.trigger, null) && !item.real_trigger.is_on)
                {
                    UnityEngine.Debug.Log((RuntimeServices.op_Addition(RuntimeServices.op_Addition("Trigger ", item.trigger), " is off, continue")));
                    UnityScript.Lang.UnityRuntimeServices.Update(iterator, item);
                    continue;
                }
                // Only the first item whose running sum reaches r is returned. List order matters,
                // and a total under 1 leaves room for no drop.
                sum += item.chance;
                UnityScript.Lang.UnityRuntimeServices.Update(iterator, item);
                #line 34
                UnityEngine.Debug.Log((RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition("r=", r), ", sum="), sum)));
                if (r <= sum)
                {
                    #line 35
                    return item;
                }
            }
        
        }
        // Returned when the list is empty, every item is gated off, or r is above the total
        // chance.
        return null;
    }

    public virtual List<GameTrigger> GetAllDropTriggers (  )
    {
        // The order is ingr, coll_items, q_items, items, which matches the roll order in
        // ProcessDrop.
        List<GameTrigger> res = new System.Collections.Generic.List<GameTrigger>();
        res.AddRange(GetTriggersList(ingr));
        res.AddRange(GetTriggersList(coll_items));
        res.AddRange(GetTriggersList(q_items));
        res.AddRange(GetTriggersList(items));
        return res;
    }

    private List<GameTrigger> GetTriggersList ( List<UniversalDropItem> list )  
    {
        List<GameTrigger> res = new System.Collections.Generic.List<GameTrigger>();
        {
            System.Collections.IEnumerator iterator = UnityRuntimeServices.GetEnumerator(list);
            while (iterator.MoveNext())
            {
                UniversalDropItem item = (UniversalDropItem)iterator.Current;
                // Null triggers are added as well, so the result holds one entry per item in each
                // list.
                res.Add(item.trigger);
                UnityScript.Lang.UnityRuntimeServices.Update(iterator, item);
            }
        }
        return res;
    }

    #line 51
    public virtual void  ProcessDrop ( CityObject drop_place )  
    {
        #line 52
        // Screen position is divided by cam_size_divider so it lands in the GUI coordinate space
        // before being offset from the screen centre.
        Vector2 off = (Vector2)(Camera.main.WorldToScreenPoint((Vector3)drop_place.abs_coord) / MainGame.prefs.cam_size_divider);
        #line 54
        // Shifts the point by the screen centre minus the zoom-scaled camera position.
        off -= (new UnityEngine.Vector2((GJGUIEngine.screen_width / 2), (GJGUIEngine.screen_height / 2)) - (Vector2)(UnityEngine.Camera.main.transform.position / GJIsoEngine.GetZoomFactor()));
        #line 55
        ProcessDrop(off.x, off.y);
    }

    #line 58
    public virtual void  ProcessDrop ( CityObject drop_place, int bonus )  
    {
        #line 59
        Vector2 off = (Vector2)(Camera.main.WorldToScreenPoint((Vector3)drop_place.abs_coord) / MainGame.prefs.cam_size_divider);
        #line 61
        off -= (new UnityEngine.Vector2((GJGUIEngine.screen_width / 2), (GJGUIEngine.screen_height / 2)) - (Vector2)(UnityEngine.Camera.main.transform.position / GJIsoEngine.GetZoomFactor()));
        #line 62
        ProcessDrop(off.x, off.y, bonus);
    }

    #line 64
    /// <summary>
    /// Each of the four categories is rolled on its own, so one call can drop up to four items plus
    /// the fixed res.
    /// </summary>
    public virtual void  ProcessDrop ( float x, float y )  
    {
        #line 66
        UnityEngine.Debug.Log((("ProcessDrop()")));
        #line 67
        UniversalDropItem item = null;
        #line 69
        item = ProcessDropCategory(ingr);
        #line 69
        if (!RuntimeServices.EqualityOperator(item, null))
        {
            #line 70
            UnityEngine.Debug.Log((("ingr")));
            #line 71
            DropObject.AddDrop(item.res.items, x, y);
        }
        #line 73
        item = ProcessDropCategory(coll_items);
        #line 73
        if (!RuntimeServices.EqualityOperator(item, null))
        {
            #line 74
            UnityEngine.Debug.Log((("coll_items")));
            #line 75
            DropObject.AddDrop(item.res.items, x, y);
        }
        #line 77
        item = ProcessDropCategory(q_items);
        #line 77
        if (!RuntimeServices.EqualityOperator(item, null))
        {
            #line 78
            UnityEngine.Debug.Log((("q_items")));
            #line 79
            DropObject.AddDrop(item.res.items, x, y);
        }
        #line 81
        item = ProcessDropCategory(items);
        #line 81
        if (!RuntimeServices.EqualityOperator(item, null))
        {
            #line 82
            UnityEngine.Debug.Log((("items")));
            #line 83
            DropObject.AddDrop(item.res.items, x, y);
        }
        #line 86
        UnityEngine.Debug.Log(res.ToString());
        #line 87
        // The fixed res is always dropped, whatever the rolls gave.
        DropObject.AddDrop(res, x, y);
    }

    #line 89
    public virtual void  ProcessDrop ( float x, float y, int bonus )  
    {
        #line 91
        UnityEngine.Debug.Log((("ProcessDrop()")));
        #line 92
        UniversalDropItem item = null;
        #line 94
        item = ProcessDropCategory(ingr);
        #line 94
        if (!RuntimeServices.EqualityOperator(item, null))
        {
            #line 95
            UnityEngine.Debug.Log((("ingr")));
            #line 96
            DropObject.AddDrop(item.res.items, x, y);
        }
        #line 98
        item = ProcessDropCategory(coll_items);
        #line 98
        if (!RuntimeServices.EqualityOperator(item, null))
        {
            #line 99
            UnityEngine.Debug.Log((("coll_items")));
            #line 100
            DropObject.AddDrop(item.res.items, x, y);
        }
        #line 102
        item = ProcessDropCategory(q_items);
        #line 102
        if (!RuntimeServices.EqualityOperator(item, null))
        {
            #line 103
            UnityEngine.Debug.Log((("q_items")));
            #line 104
            DropObject.AddDrop(item.res.items, x, y);
        }
        #line 106
        item = ProcessDropCategory(items);
        #line 106
        if (!RuntimeServices.EqualityOperator(item, null))
        {
            #line 107
            UnityEngine.Debug.Log((("items")));
            #line 108
            DropObject.AddDrop(item.res.items, x, y);
        }
        #line 111
        UnityEngine.Debug.Log(res.ToString());
        #line 112
        // Same as the two-argument overload, except the fixed res goes out with the bonus.
        DropObject.AddDrop(res, bonus, x, y);
    }
}

[System.Serializable]
public class UniversalDropItem
{
    public float chance;
    public GameRes res;
    public GameTrigger trigger;
    public UniversalDropItem()
    {
        // A default chance of 1 makes the item win whenever it is reached in the list.
        chance = 1;
    }
    
    #line 123
    public virtual GameTrigger real_trigger
    {
        get
        {
            if (RuntimeServices.EqualityOperator(trigger, null))
            {
                return null;
            }
            // Resolves the item's trigger against the player's trigger set, so is_on reflects the
            // player's state and not the template.
            GameTrigger get_real_trigger = MainGame.player.triggers.GetTrigger(trigger);
            if (RuntimeServices.EqualityOperator(get_real_trigger, null))
            {
                // A trigger the player's set does not hold yet is added to it.
                get_real_trigger = MainGame.player.triggers.TryToAddTrigerIfItAlreadyExistThenJustLink(trigger);
            }
            return get_real_trigger;
        }
    }
    
}

[System.Serializable]
public class UnlockedObj
{
    /// <summary>
    /// x holds the object id and y the highest unlocked upgrade. Each id appears at most once.
    /// </summary>
    public List<Vector2> unlock_co;
    public List<int> unlock_order;
    public UnlockedObj()
    {
        unlock_co = new System.Collections.Generic.List<Vector2>();
        unlock_order = new System.Collections.Generic.List<int>();
    }
    
    #line 135
    public virtual void  AddUnlockOrder ( int o_id )  
    {
        if(!IsOrderUnlocked(o_id)) unlock_order.Add(o_id);
    }
    
    #line 138
    public virtual void  AddUnlockCo ( int co_id )  
    {
        // Adds the object at upgrade 0 only when the id is not already present.
        if(!IsCoUnlocked(co_id)) unlock_co.Add(new UnityEngine.Vector2(co_id, 0));
    }
    
    #line 140
    public virtual void  AddUnlockCo ( int co_id, int upgrade )  
    {
        // The upgrade level only ever rises. A lower value for an id already present is ignored.
        for (int i = 0; i < unlock_co.Count; i++) {
            UnityEngine.Vector2 v = unlock_co[i];
            if (v.x == co_id) {
                if (v.y < upgrade) {
                    v.y = upgrade;
                    unlock_co[i] = v;
                }
                return;
            }
        }
        unlock_co.Add(new UnityEngine.Vector2(co_id, upgrade));
    }
    
    #line 147
    public virtual bool IsCoUnlocked ( int co_id )  
    {
        foreach (UnityEngine.Vector2 v in unlock_co) {
            if (v.x == co_id) return true;
        }
        return false;
    }
    
    public virtual bool IsCoUpUnlocked ( int co_id, int upgrade )  
    {
        foreach (UnityEngine.Vector2 v in unlock_co) {
            // Any stored upgrade at or above the one asked for counts as unlocked.
            if (v.x == co_id && v.y >= upgrade) return true;
        }
        return false;
    }
    
    public virtual bool IsOrderUnlocked ( int o_id )  
    {
        return unlock_order.Contains(o_id);
    }
    
    #line 155
    public virtual string  ToObjGJCode ( )  
    {
        #line 156
        return string.Empty;
    }

    #line 158
    public virtual void  FromObjGJCode ( string s )  
    {
    }
}

[System.Serializable]
public class WalkingChars
{
    public WalkingChars()
    {
    }
    
    [System.NonSerialized]
    public static int[] total_chars = new int[16];
    
    [System.NonSerialized]
    private static int[] need_chars;
    
    [System.NonSerialized]
    public static Dictionary<int, UnityScript.Lang.Array> char_id_to_house_cop = new Dictionary<int, UnityScript.Lang.Array>();
    
    #line 165
    public static void  Init ( )  
    {
        #line 167
        Recalc();
    }

    #line 169
    public static void  Recalc ( )  
    {
        #line 170
        // Targets are rebuilt from scratch. total_chars is not reset here, so characters already
        // spawned still count.
        need_chars = new int[16];
        #line 171
        char_id_to_house_cop.Clear();
        #line 172
        PlayerMap map = MainGame.player.GetCurrentMap();
        #line 173
        for (int i = map.map_pophouse.Count - 1; i >= 0; i--) {
            #line 175
            COPopHouse cop = (map.map_pophouse[i] as COPopHouse);
            #line 176
            // Charmed houses and houses still under construction contribute no characters.
            if (cop.is_charmed || cop.is_build_ready == false) continue;
            #line 178
            int char_id = cop.data.pophouse_char_id;
            #line 179
            // A char id of zero or less means the house has no wandering character.
            if (char_id <= 0) continue;
            #line 181
            char_id -= CharWonderer.OBJ_ID;
            #line 183
            if (!char_id_to_house_cop.ContainsKey(char_id)) char_id_to_house_cop.Add(char_id, new UnityScript.Lang.Array());
            #line 184
            char_id_to_house_cop[char_id].Add(cop);
            #line 186
            need_chars[char_id]+=1;
        }
    }

    #line 189
    private static bool TrySpawnChar ( int x, int y, int i )  
    {
        #line 190
        if (!MainGame.player.GetCurrentMap().CheckPointFit(x, y)) return false;
        #line 191
        CharWonderer cw = MainGame.player.PlaceMovingObject(CharWonderer.OBJ_ID + i, new UnityEngine.Vector2(x, y)) as CharWonderer;
        cw.FadeIn();
        return true;
    }

    #line 196
    public static void  Update ( )  
    {
        #line 197
        // Call Recalc or Init first, because need_chars is null until then.
        for (int i = need_chars.Length - 1; i >= 0; i--) {
            #line 198
            if (total_chars[i] >= need_chars[i]) continue;
            #line 199
            // Roughly 3 in 500 frames try a spawn for each missing type, which spreads spawns out
            // over time.
            if (UnityEngine.Random.Range(0, 500) > 2) continue;
            #line 200
            // Nothing is added to the count here, so the warning repeats on later frames until a
            // house appears.
            if (!char_id_to_house_cop.ContainsKey(i) || char_id_to_house_cop[i].length == 0) {
                #line 201
                UnityEngine.Debug.LogWarning(RuntimeServices.op_Addition("No house to spawn char #", i));
            }
            else {
                #line 202
                int char_id_to_house_cop_i_count = char_id_to_house_cop[i].length;
                #line 203
                // Random.Range(0, count-0.001f) floored gives an index from 0 to count-1. For
                // count 3 it yields 0, 1 or 2.
                CityObject cop = (CityObject)char_id_to_house_cop[i][(int)UnityEngine.Mathf.Floor(UnityEngine.Random.Range(0, char_id_to_house_cop_i_count-0.001f))];
                #line 204
                // Tries the right side, left side, far side and near side midpoints, then two
                // corner cells, and stops at the first fitting tile. If all six fail, the type is
                // retried on a later frame.
                if (!TrySpawnChar((int)(cop.x + cop.size_x), (int)UnityEngine.Mathf.Floor(cop.y + cop.size_y / 2),i)
                &&	!TrySpawnChar((int)(cop.x - 1), (int)UnityEngine.Mathf.Floor(cop.y + cop.size_y / 2),i)
                &&	!TrySpawnChar((int)UnityEngine.Mathf.Floor(cop.x + cop.size_x / 2), (int)(cop.y + cop.size_y),i)
                &&	!TrySpawnChar((int)UnityEngine.Mathf.Floor(cop.x + cop.size_x / 2), (int)(cop.y - 1),i)
                &&	!TrySpawnChar((int)(cop.x + cop.size_x), (int)(cop.y + cop.size_y - 1),i)
                &&	!TrySpawnChar((int)(cop.x + cop.size_x - 1), (int)(cop.y + cop.size_y),i))
                    continue;
                
            }
            #line 211
            // Only a successful spawn is counted, so the loop stops spawning once the count
            // reaches the target.
            total_chars[i]++;
            #line 212
            // Re-sorts so the new character is drawn in the correct depth order.
            GJIsoEngine.Sort();
        }
    }
}
