/*
 * Rolls weighted loot from four item categories plus a fixed resource bundle and hands each result
 * to DropObject at a screen offset; it also tracks unlocked objects, upgrades and orders, and
 * spawns wandering characters beside population houses. A category roll walks its list, adding up
 * chances until they cover one random number, and passes over items whose trigger is off.
 * WalkingChars keeps static per-character counts, and Init or Recalc must run before Update, which
 * reads the array Recalc builds.
 */
using UnityEngine;
using Boo.Lang.Runtime;
using UnityScript.Lang;
using System;
using System.Collections.Generic;
using System.Collections;

[System.Serializable]
public class UniversalDrop
{
    /// <summary>
    /// Resource bundle added on every ProcessDrop call after the category rolls, whatever they
    /// produced.
    /// </summary>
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

    /// <summary>
    /// Rolls only the collection category and returns a newly constructed GameRes instead of null
    /// when nothing is chosen.
    /// </summary>
    public virtual GameRes DropCollItem (  )  
    {
        UniversalDropItem item = ProcessDropCategory(coll_items);
        return (!RuntimeServices.EqualityOperator(item, null)) ? item.res : new GameRes();
    }

    /// <summary>
    /// Picks at most one item by cumulative chance, with r in 0..0.999998 because the integer Range
    /// excludes its upper bound. With chances 0.2 and 0.5 and r = 0.3, the sum goes to 0.2 and then
    /// to 0.7, so the second item is chosen. If the chances never reach r, the result is null. An
    /// item at the default chance 1 is taken whenever it is reached, provided the chances before it
    /// are non-negative.
    /// </summary>
    private UniversalDropItem ProcessDropCategory ( List<UniversalDropItem> cat )  
    {
        float r = (UnityEngine.Random.Range(0, 999999) / 1000000f) ;
        float sum = 0 ;
        UnityEngine.Debug.Log((RuntimeServices.op_Addition(RuntimeServices.op_Addition("ProcessDropCategory(", cat.Count), " items in category)")));
        {
            System.Collections.IEnumerator iterator = UnityRuntimeServices.GetEnumerator(cat);
            while (iterator.MoveNext())
            {
                UniversalDropItem item = (UniversalDropItem)iterator.Current;
                // A trigger of type -1 is cleared from the item for good, and the item is then
                // rolled like one without a trigger.
                if (!RuntimeServices.EqualityOperator(item.trigger, null) && item.trigger.type == -1)
                {
                    item.trigger = null;
                    UnityScript.Lang.UnityRuntimeServices.Update(iterator, item);
                }
                else if (!RuntimeServices.EqualityOperator(item.trigger, null) && !item.real_trigger.is_on)
                {
                    // An item whose resolved trigger is off adds nothing to sum, so the items
                    // after it take over the part of the range it would have covered.
                    UnityEngine.Debug.Log((RuntimeServices.op_Addition(RuntimeServices.op_Addition("Trigger ", item.trigger), " is off, continue")));
                    UnityScript.Lang.UnityRuntimeServices.Update(iterator, item);
                    continue;
                }
                sum += item.chance;
                UnityScript.Lang.UnityRuntimeServices.Update(iterator, item);
                UnityEngine.Debug.Log((RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition("r=", r), ", sum="), sum)));
                if (r <= sum)
                {
                    return item;
                }
            }
        
        }
        return null;
    }

    /// <summary>
    /// Gathers triggers in category order ingr, coll_items, q_items, items. An item without a
    /// trigger adds a null, so the result holds one element per item.
    /// </summary>
    public virtual List<GameTrigger> GetAllDropTriggers (  )
    {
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
                res.Add(item.trigger);
                UnityScript.Lang.UnityRuntimeServices.Update(iterator, item);
            }
        }
        return res;
    }

    public virtual void  ProcessDrop ( CityObject drop_place )  
    {
        // Projects the object's absolute coordinate to screen space and divides it by the camera
        // size divider. It then subtracts half the GUI screen size less the camera position over
        // the zoom factor.
        Vector2 off = (Vector2)(Camera.main.WorldToScreenPoint((Vector3)drop_place.abs_coord) / MainGame.prefs.cam_size_divider);
        off -= (new UnityEngine.Vector2((GJGUIEngine.screen_width / 2), (GJGUIEngine.screen_height / 2)) - (Vector2)(UnityEngine.Camera.main.transform.position / GJIsoEngine.GetZoomFactor()));
        ProcessDrop(off.x, off.y);
    }

    /// <summary>
    /// Same offset as the overload above; bonus reaches only the final res drop, not the category
    /// items.
    /// </summary>
    public virtual void  ProcessDrop ( CityObject drop_place, int bonus )  
    {
        Vector2 off = (Vector2)(Camera.main.WorldToScreenPoint((Vector3)drop_place.abs_coord) / MainGame.prefs.cam_size_divider);
        off -= (new UnityEngine.Vector2((GJGUIEngine.screen_width / 2), (GJGUIEngine.screen_height / 2)) - (Vector2)(UnityEngine.Camera.main.transform.position / GJIsoEngine.GetZoomFactor()));
        ProcessDrop(off.x, off.y, bonus);
    }

    /// <summary>
    /// Each category gets its own random number, so one call can drop up to one item from every
    /// category. res is added last in every case.
    /// </summary>
    public virtual void  ProcessDrop ( float x, float y )  
    {
        UnityEngine.Debug.Log((("ProcessDrop()")));
        UniversalDropItem item = null;
        item = ProcessDropCategory(ingr);
        if (!RuntimeServices.EqualityOperator(item, null))
        {
            UnityEngine.Debug.Log((("ingr")));
            DropObject.AddDrop(item.res.items, x, y);
        }
        item = ProcessDropCategory(coll_items);
        if (!RuntimeServices.EqualityOperator(item, null))
        {
            UnityEngine.Debug.Log((("coll_items")));
            DropObject.AddDrop(item.res.items, x, y);
        }
        item = ProcessDropCategory(q_items);
        if (!RuntimeServices.EqualityOperator(item, null))
        {
            UnityEngine.Debug.Log((("q_items")));
            DropObject.AddDrop(item.res.items, x, y);
        }
        item = ProcessDropCategory(items);
        if (!RuntimeServices.EqualityOperator(item, null))
        {
            UnityEngine.Debug.Log((("items")));
            DropObject.AddDrop(item.res.items, x, y);
        }
        UnityEngine.Debug.Log(res.ToString());
        DropObject.AddDrop(res, x, y);
    }

    public virtual void  ProcessDrop ( float x, float y, int bonus )  
    {
        UnityEngine.Debug.Log((("ProcessDrop()")));
        UniversalDropItem item = null;
        item = ProcessDropCategory(ingr);
        if (!RuntimeServices.EqualityOperator(item, null))
        {
            UnityEngine.Debug.Log((("ingr")));
            DropObject.AddDrop(item.res.items, x, y);
        }
        item = ProcessDropCategory(coll_items);
        if (!RuntimeServices.EqualityOperator(item, null))
        {
            UnityEngine.Debug.Log((("coll_items")));
            DropObject.AddDrop(item.res.items, x, y);
        }
        item = ProcessDropCategory(q_items);
        if (!RuntimeServices.EqualityOperator(item, null))
        {
            UnityEngine.Debug.Log((("q_items")));
            DropObject.AddDrop(item.res.items, x, y);
        }
        item = ProcessDropCategory(items);
        if (!RuntimeServices.EqualityOperator(item, null))
        {
            UnityEngine.Debug.Log((("items")));
            DropObject.AddDrop(item.res.items, x, y);
        }
        UnityEngine.Debug.Log(res.ToString());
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
        chance = 1;
    }
    
    /// <summary>
    /// Null when there is no trigger; otherwise the player's matching trigger, whose is_on
    /// ProcessDropCategory reads.
    /// </summary>
    public virtual GameTrigger real_trigger
    {
        get
        {
            if (RuntimeServices.EqualityOperator(trigger, null))
            {
                return null;
            }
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
    /// Each entry holds an object id in x and its highest unlocked upgrade in y, both compared as
    /// floats.
    /// </summary>
    public List<Vector2> unlock_co;
    public List<int> unlock_order;
    public UnlockedObj()
    {
        unlock_co = new System.Collections.Generic.List<Vector2>();
        unlock_order = new System.Collections.Generic.List<int>();
    }
    
    public virtual void  AddUnlockOrder ( int o_id )  
    {
        if(!IsOrderUnlocked(o_id)) unlock_order.Add(o_id);
    }
    
    /// <summary>
    /// Adds the id at upgrade 0 only when it is absent, leaving an existing entry's upgrade
    /// unchanged.
    /// </summary>
    public virtual void  AddUnlockCo ( int co_id )  
    {
        if(!IsCoUnlocked(co_id)) unlock_co.Add(new UnityEngine.Vector2(co_id, 0));
    }
    
    /// <summary>
    /// Raises an existing upgrade but never lowers it: after (5, 2), a call with (5, 1) leaves (5,
    /// 2). The struct is copied out, changed and written back because list indexing returns a copy.
    /// </summary>
    public virtual void  AddUnlockCo ( int co_id, int upgrade )  
    {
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
    
    public virtual bool IsCoUnlocked ( int co_id )  
    {
        foreach (UnityEngine.Vector2 v in unlock_co) {
            if (v.x == co_id) return true;
        }
        return false;
    }
    
    /// <summary>
    /// True when the stored upgrade is at least the requested one: with (5, 2) stored, upgrade 2
    /// passes and 3 fails.
    /// </summary>
    public virtual bool IsCoUpUnlocked ( int co_id, int upgrade )  
    {
        foreach (UnityEngine.Vector2 v in unlock_co) {
            if (v.x == co_id && v.y >= upgrade) return true;
        }
        return false;
    }
    
    public virtual bool IsOrderUnlocked ( int o_id )  
    {
        return unlock_order.Contains(o_id);
    }
    
    public virtual string  ToObjGJCode ( )  
    {
        return string.Empty;
    }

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
    
    /// <summary>
    /// Spawned count per character index, raised by Update; its 16 slots bound the indexes Recalc
    /// may produce.
    /// </summary>
    [System.NonSerialized]
    public static int[] total_chars = new int[16];
    
    [System.NonSerialized]
    private static int[] need_chars;
    
    [System.NonSerialized]
    public static Dictionary<int, UnityScript.Lang.Array> char_id_to_house_cop = new Dictionary<int, UnityScript.Lang.Array>();
    
    public static void  Init ( )  
    {
        Recalc();
    }

    /// <summary>
    /// Counts one needed character for each finished, non-charmed house with a positive
    /// pophouse_char_id. It first subtracts CharWonderer.OBJ_ID, and the difference must fall in
    /// 0..15 to index the arrays.
    /// </summary>
    public static void  Recalc ( )  
    {
        need_chars = new int[16];
        char_id_to_house_cop.Clear();
        PlayerMap map = MainGame.player.GetCurrentMap();
        for (int i = map.map_pophouse.Count - 1; i >= 0; i--) {
            COPopHouse cop = (map.map_pophouse[i] as COPopHouse);
            if (cop.is_charmed || cop.is_build_ready == false) continue;
            int char_id = cop.data.pophouse_char_id;
            if (char_id <= 0) continue;
            char_id -= CharWonderer.OBJ_ID;
            if (!char_id_to_house_cop.ContainsKey(char_id)) char_id_to_house_cop.Add(char_id, new UnityScript.Lang.Array());
            char_id_to_house_cop[char_id].Add(cop);
            need_chars[char_id]+=1;
        }
    }

    /// <summary>
    /// Returns false without placing anything when the point does not fit; the id OBJ_ID + i
    /// reverses the subtraction made in Recalc.
    /// </summary>
    private static bool TrySpawnChar ( int x, int y, int i )  
    {
        if (!MainGame.player.GetCurrentMap().CheckPointFit(x, y)) return false;
        CharWonderer cw = MainGame.player.PlaceMovingObject(CharWonderer.OBJ_ID + i, new UnityEngine.Vector2(x, y)) as CharWonderer;
        cw.FadeIn();
        return true;
    }

    public static void  Update ( )  
    {
        // Each underfilled index spawns with chance 3 in 500 per call, since the integer Range
        // yields 0..499 and only 0, 1 and 2 pass.
        for (int i = need_chars.Length - 1; i >= 0; i--) {
            if (total_chars[i] >= need_chars[i]) continue;
            if (UnityEngine.Random.Range(0, 500) > 2) continue;
            if (!char_id_to_house_cop.ContainsKey(i) || char_id_to_house_cop[i].length == 0) {
                UnityEngine.Debug.LogWarning(RuntimeServices.op_Addition("No house to spawn char #", i));
            }
            else {
                int char_id_to_house_cop_i_count = char_id_to_house_cop[i].length;
                // The float Range up to count - 0.001 keeps the floored index below count: with 3
                // houses it reaches 2.999, which floors to 2.
                CityObject cop = (CityObject)char_id_to_house_cop[i][(int)UnityEngine.Mathf.Floor(UnityEngine.Random.Range(0, char_id_to_house_cop_i_count-0.001f))];
                // Tries six cells around the house and stops at the first that fits. The order is
                // past the right edge at mid height, before the left edge, past the far y edge at
                // mid width, before the near y edge, then two cells by the far corner. A house at
                // (10, 4) of size 2 by 3 tries (12, 5) first.
                if (!TrySpawnChar((int)(cop.x + cop.size_x), (int)UnityEngine.Mathf.Floor(cop.y + cop.size_y / 2),i)
                &&	!TrySpawnChar((int)(cop.x - 1), (int)UnityEngine.Mathf.Floor(cop.y + cop.size_y / 2),i)
                &&	!TrySpawnChar((int)UnityEngine.Mathf.Floor(cop.x + cop.size_x / 2), (int)(cop.y + cop.size_y),i)
                &&	!TrySpawnChar((int)UnityEngine.Mathf.Floor(cop.x + cop.size_x / 2), (int)(cop.y - 1),i)
                &&	!TrySpawnChar((int)(cop.x + cop.size_x), (int)(cop.y + cop.size_y - 1),i)
                &&	!TrySpawnChar((int)(cop.x + cop.size_x - 1), (int)(cop.y + cop.size_y),i))
                    continue;
                
            }
            // Reached after a successful spawn and also after the no-house warning; the increment
            // is skipped only when all six cells fail.
            total_chars[i]++;
            GJIsoEngine.Sort();
        }
    }
}
