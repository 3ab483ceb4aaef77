/*
 * Holds the player's city as typed lists of placed objects plus occupancy grids, and converts it
 * to and from a save string split by '#' and '|'. FromGJCode or CreateFromIsoMap fill the lists.
 * InitMap then reads border markers, stamps map_grid and map_walk, rebuilds road_byte_map and
 * works out decoration bonuses. Fit checks such as CheckObjectFit read those grids at world
 * coordinates shifted by MAP_OFFSET_X and MAP_OFFSET_Y, so the grids must be filled before any fit
 * check. PlaceObject and RemoveObject keep the lists, their dirty flags and the various_building
 * set in step, and GenerateJunk and PlaceBuilding add objects at run time on top of them.
 */
using UnityEngine;
using System;
using System.Text;
using System.Collections.Generic;
using Boo.Lang;
using Boo.Lang.Runtime;

/// <summary>
/// Fields marked NonSerialized (the grids, isomap and the statics) are not kept by serialization.
/// map_grid and map_walk are rebuilt by FillGridMap, and isomap is set by FromGJCode or
/// CreateFromIsoMap.
/// </summary>
[System.Serializable]
public class PlayerMap
{
    /// <summary>
    /// When true, PlaceObject refuses objects with id 1000 or 1001, OptimizeMap strips them from
    /// cos_untyped, and CreateGrassPlane spawns its prefab; when false, all three leave those ids
    /// alone.
    /// </summary>
    [NonSerialized]
    public static bool DO_GRASS_OPTIMIZATION = true;
    
    /// <summary>
    /// One list per object category. PlaceObject picks the list from the object data's all_type,
    /// and RemoveObject picks it from the object's co_type.
    /// </summary>
    public ListOfCityObjects cos_house = new ListOfCityObjects();
    public ListOfCityObjects cos_pophouse = new ListOfCityObjects();
    public ListOfCityObjects cos_product = new ListOfCityObjects();
    public ListOfCityObjects cos_farm = new ListOfCityObjects();
    public ListOfCityObjects cos_decor = new ListOfCityObjects();
    public ListOfCityObjects cos_junk = new ListOfCityObjects();
    public ListOfCityObjects cos_untyped = new ListOfCityObjects();
    public ListOfCityObjects cos_block = new ListOfCityObjects();
    /// <summary>
    /// cos_moving is filled only by PlaceMovingObject and has no field in the ToGJCode string, so
    /// its contents are not saved.
    /// </summary>
    public ListOfCityObjects cos_moving = new ListOfCityObjects();
    public ListOfCityObjects cos_road = new ListOfCityObjects();
    public ListOfCityObjects cos_dummy = new ListOfCityObjects();
    
    /// <summary>
    /// Border limits in iso (screen) coordinates, not grid cells. ParseMaxBorder overwrites them
    /// from border marker objects, and InitMap hands them to GJIsoMouseInput.InitMaxCoord.
    /// </summary>
    public int max_x = 1000, min_x = -1000;
    public int max_y = 1000, min_y = -1000;
    protected string isomap_name;

    /// <summary>
    /// Side length of map_grid, map_walk and road_byte_map.
    /// </summary>
    [NonSerialized]
    public static int MAP_SIZE      = 256;
    /// <summary>
    /// Added to a world x before indexing the grids. With MAP_SIZE 256, world x from -70 to 185
    /// maps to indices 0 to 255; anything outside that range throws IndexOutOfRangeException in the
    /// unchecked lookups.
    /// </summary>
    [NonSerialized]
    public static int MAP_OFFSET_X  = 70;
    [NonSerialized]
    public static int MAP_OFFSET_Y  = 70;

    /// <summary>
    /// Per-cell map_type stamped by FillGridMapFromList and FillGridMapFromObj, where 0 means
    /// nothing is there. CheckObjectFit compares cells against the object's all_need_map_type, and
    /// CheckPointFit needs 0.
    /// </summary>
    [NonSerialized]
    private byte[,] map_grid;
    [NonSerialized]
    public static GameObject grass_plane;
    
    /// <summary>
    /// 1 where an object with map_walk_busy covers the cell, else 0; IsFreeToWalk reads it.
    /// </summary>
    [NonSerialized]
    public byte[,] map_walk;
    /// <summary>
    /// Road occupancy kept apart from map_grid. It is built with the static MAP_SIZE when this
    /// field initializes, so later changes to MAP_SIZE do not resize it.
    /// </summary>
    private GJIsoRoadMap road_byte_map = new GJIsoRoadMap(MAP_SIZE); 
    
    /// <summary>
    /// Set by StartBuildRoad. PlaceBuilding with finish_build runs BuildAllRoads on it and then
    /// clears it back to null.
    /// </summary>
    public RoadBuilder road_builder;
    
    [NonSerialized]
    public GJIsoMap isomap;
    /// <summary>
    /// Expansion areas still listed on the map. CheckObjectFit, CheckPointFit and CheckPointBought
    /// treat any cell inside one as unusable, and RemoveExpansion drops an area from the list.
    /// </summary>
    public List<GJIsoMapExpansion> expansions = new List<GJIsoMapExpansion>();
    /// <summary>
    /// Returned directly by FindObjectOfType for T_ANY_TYPE when the id list holds
    /// CityObject.CASTLE_CO_ID.
    /// </summary>
    public CityObject castle;

    /// <summary>
    /// Distinct ids of building kinds present on the map. TryAddBuildingVariant keeps it free of
    /// duplicates, and TryRemBuildingVariant removes an id only when no object with that id is
    /// left.
    /// </summary>
    public List<int> various_building = new List<int>();
    
    /// <summary>
    /// Writes fields in exactly the order FromGJCode reads them after splitting on '#': house,
    /// product, farm, junk, untyped and block lists, isomap name, expansions, then decor, road,
    /// pophouse, dummy and the variant ids. Reordering any Append here shifts every later field
    /// index on load.
    /// </summary>
    public virtual string ToGJCode()
    {
        bool first;
        System.Text.StringBuilder extra = null;
        
        StringBuilder s = new StringBuilder();
        
        s.Append(cos_house.ToGJCode());
        s.Append(cos_product.ToGJCode());
        s.Append(cos_farm.ToGJCode());
        s.Append(cos_junk.ToGJCode());
        s.Append(cos_untyped.ToGJCode());
        s.Append(cos_block.ToGJCode()); 
        // The isomap name is written raw and followed by '#', so FromGJCode finds it as field 6.
        s.Append(isomap_name);
        s.Append("#");

        extra = new System.Text.StringBuilder();

        first = true;
        // Expansions are joined by '|' with no separator before the first, so two expansions A and
        // B give "A|B" and none gives an empty field 7.
        foreach (GJIsoMapExpansion exp in expansions)
        {
            if(!first)
                extra.Append("|");
            extra.Append(exp.ToGJCode());
            first = false;
        }

        s.Append(extra);
        s.Append("#");
        
        s.Append(cos_decor.ToGJCode());
        s.Append(cos_road.ToGJCode());
        s.Append(cos_pophouse.ToGJCode());
        s.Append(cos_dummy.ToGJCode());

        // The variant ids go last with no trailing '#', making them field 12.
        s.Append(VariousToGJCode());

        return s.ToString();
    }
    
    /// <summary>
    /// Each property hands out the live list inside its ListOfCityObjects. Adding or removing
    /// through it does not call SetDirty, which PlaceObject and RemoveObject do themselves.
    /// </summary>
    public virtual List<CityObject> map_house       { get { return cos_house.objs; } }
    public virtual List<CityObject> map_pophouse    { get { return cos_pophouse.objs; } }
    public virtual List<CityObject> map_product     { get { return cos_product.objs; } }
    public virtual List<CityObject> map_farm        { get { return cos_farm.objs; } }
    public virtual List<CityObject> map_decor       { get { return cos_decor.objs; } }
    public virtual List<CityObject> map_junk        { get { return cos_junk.objs; } }
    public virtual List<CityObject> map_untyped     { get { return cos_untyped.objs; } }
    public virtual List<CityObject> map_block       { get { return cos_block.objs; } }
    public virtual List<CityObject> map_moving_objs { get { return cos_moving.objs; } }
    public virtual List<CityObject> map_road        { get { return cos_road.objs; } }
    public virtual List<CityObject> map_dummy       { get { return cos_dummy.objs; } }
    
    /// <summary>
    /// Rebuilds a map from a ToGJCode string by splitting on '#' and reading each category from a
    /// fixed field index (0-5 object lists, 6 isomap name, 7 expansions, 8-11 more lists, 12
    /// variant ids). Inside a field, entries are split on '|' and empty ones are skipped, so an
    /// empty field or a trailing '|' adds nothing.
    /// </summary>
    public static PlayerMap FromGJCode(string input)
    {
        PlayerMap pm = new PlayerMap();
        
        pm.expansions = new List<GJIsoMapExpansion>();
        pm.cos_house = new ListOfCityObjects();
        pm.cos_pophouse = new ListOfCityObjects();
        pm.cos_product = new ListOfCityObjects();
        pm.cos_farm = new ListOfCityObjects();
        pm.cos_junk = new ListOfCityObjects();
        pm.cos_untyped = new ListOfCityObjects();
        pm.cos_block = new ListOfCityObjects();
        pm.cos_decor = new ListOfCityObjects();
        pm.cos_road = new ListOfCityObjects();
        pm.cos_dummy = new ListOfCityObjects();
        
        // The field indices below assume at least 13 '#'-separated parts; fewer throws
        // IndexOutOfRangeException.
        string[] parameters = input.Split(new char[] { '#' });
        
        Debug.Log("Player Map split params max param #: " + (parameters.Length - 1));
        
        pm.isomap_name = parameters[6];
        // TEMP FIX for old isomaps
        pm.isomap_name = pm.isomap_name.Replace("Assets/Resources/", String.Empty);
        // Stripping both pieces turns a path such as "Assets/Resources/Maps/m1.asset" into
        // "Maps/m1", the form passed to GJCommon.LoadResource.
        pm.isomap_name = pm.isomap_name.Replace(".asset", String.Empty);
        pm.isomap = (GJIsoMap)GJCommon.LoadResource(pm.isomap_name);
        
        // Each entry becomes a fresh COHouse that parses itself. The same pattern repeats for
        // every later field with that field's concrete type.
        string[] strings = parameters[0].Split(new char[] { '|' });
        foreach (string s in strings)
        {
            if(s.Length == 0)
                continue;
            COHouse co_house = new COHouse();
            co_house.FromGJCode(s);
            pm.map_house.Add(co_house);
        }
        
        strings = parameters[1].Split(new char[] { '|' });
        foreach (string s in strings)
        {
            if(s.Length == 0)
                continue;
            COProduct co_product = new COProduct();
            co_product.FromGJCode(s);
            pm.map_product.Add(co_product);
        }
        
        strings = parameters[2].Split(new char[] { '|' });
        foreach (string s in strings)
        {
            if(s.Length == 0)
                continue;
            COFarm new_co = new COFarm();
            new_co.FromGJCode(s);
            pm.map_farm.Add(new_co);
        }
        
        strings = parameters[3].Split(new char[] { '|' });
        foreach (string s in strings)
        {
            if(s.Length == 0)
                continue;
            COJunk new_co = new COJunk();
            new_co.FromGJCode(s);
            pm.map_junk.Add(new_co);
        }

        strings = parameters[4].Split(new char[] { '|' });
        foreach (string s in strings)
        {
            if(s.Length == 0)
                continue;
            CityObject new_co = new CityObject();
            new_co.FromGJCode(s);
            pm.map_untyped.Add(new_co);
        }
        
        strings = parameters[5].Split(new char[] { '|' });
        foreach (string s in strings)
        {
            if(s.Length == 0)
                continue;
            COExpansion new_exp = new COExpansion();
            new_exp.FromGJCode(s);
            pm.map_block.Add(new_exp);
        }

        strings = parameters[7].Split(new char[] { '|' });
        foreach (string s in strings)
        {
            if(s.Length == 0)
                continue;
            // Expansions are built by the static GJIsoMapExpansion.FromGJCode, not by an instance
            // parser like the object lists.
            pm.expansions.Add(GJIsoMapExpansion.FromGJCode(s));
        }

        strings = parameters[8].Split(new char[] { '|' });
        foreach (string s in strings)
        {
            if(s.Length == 0)
                continue;
            CODecoration co_decor = new CODecoration();
            co_decor.FromGJCode(s);
            pm.map_decor.Add(co_decor);
        }
        
        strings = parameters[9].Split(new char[] { '|' });
        foreach (string s in strings)
        {
            if(s.Length == 0)
                continue;
            CORoad new_co = new CORoad();
            new_co.FromGJCode(s);
            pm.map_road.Add(new_co);
        }
        
        strings = parameters[10].Split(new char[] { '|' });
        foreach (string s in strings)
        {
            if(s.Length == 0)
                continue;
            COPopHouse new_po = new COPopHouse();
            new_po.FromGJCode(s);
            pm.map_pophouse.Add(new_po);
        }
        
        strings = parameters[11].Split(new char[] { '|' });
        foreach (string s in strings)
        {
            if(s.Length == 0)
                continue;
            CODummy new_co = new CODummy();
            new_co.FromGJCode(s);
            pm.map_dummy.Add(new_co);
        }

        // Variant ids go through TryAddBuildingVariant, so duplicates in the string are dropped;
        // int.Parse throws on an entry that is not an integer.
        strings = parameters[12].Split(new char[] { '|' });
        foreach (string s in strings)
        {
            if(s.Length == 0)
                continue;
            pm.TryAddBuildingVariant(int.Parse(s));
        }
        
        return pm;
    }
    
    /// <summary>
    /// Sums house_population of the current build phase for pop houses that are build-ready and not
    /// charmed. Example: ready houses of 5 and 8 plus a charmed one of 4 give 13.
    /// </summary>
    public virtual int GetPopulation()
    {
        int pop_count = 0;
        foreach (COPopHouse pop_house in map_pophouse)
        {
            if(pop_house.is_build_ready && !pop_house.is_charmed)
                pop_count += pop_house.GetCurBuildPhase().house_population;
        }
        return pop_count;
    }
    
    
    /// <summary>
    /// A cell can take road if map_grid is 0 there or it already holds road in road_byte_map. x and
    /// y are world cells and must fall inside the offset range of map_grid.
    /// </summary>
    public virtual bool CanMakeRoadTo(int x, int y)
    {
        bool is_free = map_grid[x + MAP_OFFSET_X, y + MAP_OFFSET_Y] == 0;
        if(!is_free)
        {
            is_free = road_byte_map.IsRoad(x,y);
        }
        
        return is_free;
    }
    
    /// <summary>
    /// Road placement is staged in a RoadBuilder bound to road_byte_map and only committed when
    /// PlaceBuilding finishes a build.
    /// </summary>
    public virtual void StartBuildRoad(int r_id)
    {
        road_builder = new RoadBuilder(r_id);
        road_builder.parent_map = road_byte_map;
    }
    
    /// <summary>
    /// Every untyped object with id 99999 passes its position and rotation to ParseMaxBorder. With
    /// several markers of the same rotation, the last one in list order sets that border.
    /// </summary>
    public virtual void GetMaxBorder()
    {
        foreach (CityObject obj in map_untyped)
        {
            if(obj.id == 99999) // border marker id
            {
                ParseMaxBorder((int)obj.x, (int)obj.y, obj.rotation);
            }
        }
    }
    
    /// <summary>
    /// Seeds a new map from an authored GJIsoMap. It copies expansions with id 3 or more, places
    /// every authored object, covers each kept expansion with squares and a ring of fences, then
    /// reprices expansions and sorts the engine.
    /// </summary>
    public virtual void CreateFromIsoMap(GJIsoMap s_map)
    {
        isomap_name = s_map.filename;
        isomap = s_map;
        
        // These locals shadow the border fields and only feed the closing log line; the border
        // fields themselves are changed only by ParseMaxBorder.
        int min_x = 9999;
        int min_y = 9999;
        int max_x = -9999;
        int max_y = -9999;

        expansions = new List<GJIsoMapExpansion>();
        foreach (GJIsoMapExpansion exp in s_map.expansions)
        {
            // Expansions with id below 3 are left out both here and when the cover objects are
            // made further down.
            if (exp.id < 3)
                continue;
            expansions.Add(exp);
        }
        
        foreach (GJIsoObjectPlaced obj in s_map.objects)
        {
            // Border markers are still passed to PlaceObject afterwards, so they also end up in
            // the object lists.
            if(obj.obj_id == 99999) // border marker id
            {
                ParseMaxBorder(obj.x, obj.y, obj.rotation);
            }
            
            PlaceObject(obj);
            
            if(obj.x > max_x)
                max_x = obj.x;
            if(obj.y > max_y)
                max_y = obj.y;
            if(obj.x < min_x)
                min_x = obj.x;
            if(obj.y < min_y)
                min_y = obj.y;
        }
        
        // point_arr lists the allowed square sizes, and ids_arr holds the object id for each size
        // at the same index. With the single size 4, every square gets fog_of_war_co_id.
        List<int> point_arr = new List<int>();
        point_arr.Add(4);
        
        List<int> ids_arr = new List<int>();
        ids_arr.Add(MainGame.prefs.fog_of_war_co_id);

        foreach (GJIsoMapExpansion exp in s_map.expansions)
        {
            if (exp.id < 3)
                continue;

            List<Rect> rectan = GJCommon.FillRectWithSquares(point_arr, new Vector2(exp.width, exp.height));
            
            foreach (Rect r in rectan)
            {
                // The square's width is looked up in point_arr to pick its id, and its offset
                // inside the expansion is added to the expansion's origin. Tagging exp_id links
                // the square to its expansion for GetListOfCOExpansionsByID.
                GJIsoObjectPlaced new_obj = new GJIsoObjectPlaced(ids_arr[point_arr.IndexOf((int)r.width)], CityObject.T_TERR_EXPANSION, (int)(r.x + exp.x), (int)(r.y + exp.y));
                new_obj.exp_id = exp.id;
                PlaceObject(new_obj);
            }
            
            // Fences are placed every 2 cells along the top edge (rotation 0, at exp.y) and the
            // bottom edge (rotation 2, at exp.y + height - 2). A width of 6 gives fences at
            // offsets 0, 2 and 4 on each edge.
            for(int x = 0; x < exp.width; x+=2)
            {
                GJIsoObjectPlaced fence_obj = new GJIsoObjectPlaced(COExpansion.FENCE_ID, CityObject.T_UNTYPED, exp.x + x, exp.y);
                fence_obj.exp_id = exp.id;
                fence_obj.rotation = 0;
                PlaceObject(fence_obj);
                
                fence_obj = new GJIsoObjectPlaced(COExpansion.FENCE_ID, CityObject.T_UNTYPED, exp.x + x, exp.y + exp.height - 2);
                fence_obj.exp_id = exp.id;
                fence_obj.rotation = 2;
                PlaceObject(fence_obj);
            }
            
            // Same spacing for the left edge (rotation 3) and the right edge (rotation 1, at exp.x
            // + width - 2). Corner cells receive fences from both loops.
            for(int y = 0; y < exp.height; y+=2)
            {
                GJIsoObjectPlaced fence_obj = new GJIsoObjectPlaced(COExpansion.FENCE_ID, CityObject.T_UNTYPED, exp.x, exp.y + y);
                fence_obj.exp_id = exp.id;
                fence_obj.rotation = 3;
                PlaceObject(fence_obj);
                
                fence_obj = new GJIsoObjectPlaced(COExpansion.FENCE_ID, CityObject.T_UNTYPED, exp.x + exp.width - 2, exp.y + y);
                fence_obj.exp_id = exp.id;
                fence_obj.rotation = 1;
                PlaceObject(fence_obj);
            }
        }
 
        // Prices are refreshed only after all expansion squares are in map_block, and the sort
        // runs last so the new sprites draw in depth order.
        ReInitExpansions();
        GJIsoEngine.Sort();

        Debug.Log("Objects on map min-max: x(" + min_x + ".." + max_x + "), y(" + min_y + ".." + max_y + ")");
    }
  
    /// <summary>
    /// Among the block objects tagged exp_id, returns the one whose footprint center lies nearest
    /// the center of the expansion area under the first of them. Centers use integer halves: x 10
    /// with width 7 gives center 13. Returns null with an error log when no block object carries
    /// that id.
    /// </summary>
    public virtual COExpansion GetCenterExpansionCO(int exp_id)
    {
        List<COExpansion> list_of_ex_co = GetListOfCOExpansionsByID(exp_id);
        
        if (list_of_ex_co.Count == 0)
        {
            Debug.LogError("GetCenterExpansionCO ex is empty!");
            return null;
        }
       
        
        GJIsoMapExpansion map_ex = GJIsoMapExpansion.FindExpansionUnderXY(expansions, (int)list_of_ex_co[0].x, (int)list_of_ex_co[0].y);       
        COExpansion temp_co = list_of_ex_co[0];       
        float min_dist = 99999999;
        int center_map_ex_x = map_ex.x + map_ex.width / 2;
        int center_map_ex_y = map_ex.y + map_ex.height / 2;
        
        foreach (COExpansion co in list_of_ex_co)
        {
            int cur_x = (int)(co.x + co.size_x / 2);
            int cur_y = (int)(co.y + co.size_y / 2);
            float dist = new Vector2(cur_x - center_map_ex_x, cur_y - center_map_ex_y).magnitude;          
            if (dist < min_dist)
            {
                min_dist = dist;
                temp_co = co;
            }
        }
              
        return temp_co;
    }
    
    /// <summary>
    /// Linear scan of map_block comparing expansion_id; the result is a new list, so callers can
    /// remove objects while walking it.
    /// </summary>
    private List<COExpansion> GetListOfCOExpansionsByID(int exp_id)
    {
        List<COExpansion> l_exp = new List<COExpansion>();
        foreach (COExpansion co in map_block)
        {
            if (co.expansion_id == exp_id)
                l_exp.Add(co);
        }
        
        return l_exp;
    }
    
    /// <summary>
    /// Opens an expansion area. It drops the area from expansions, removes its block objects and
    /// clears their fog and bubble, deletes fences inside the area's rectangle, refreshes
    /// availability caches and counts one more bought expansion.
    /// </summary>
    public virtual void RemoveExpansion(int exp_id)
    {
        List<COExpansion> list_of_ex_co = GetListOfCOExpansionsByID(exp_id);
        GJIsoMapExpansion co_exp = null;
        
        if (list_of_ex_co.Count > 0)
        {
            // The area is found from the first block object's position, so it is the area that
            // contains that object.
            co_exp = GJIsoMapExpansion.FindExpansionUnderXY(expansions, (int)list_of_ex_co[0].x, (int)list_of_ex_co[0].y);
            expansions.Remove(co_exp);
        }
        
        foreach (COExpansion co in list_of_ex_co)
        {
            RemoveObject(co);
            co.KillFogOfWar();
            co.SetBubble(String.Empty);
        }
        
        
        // Remove all fences
        List<CityObject> list_of_fences = new List<CityObject>();
        
        foreach (CityObject obj in map_untyped)
        {
            if (obj.id == COExpansion.FENCE_ID)
            {
                // The rectangle is half-open: a fence at x == co_exp.x + width is outside and
                // stays.
                if ((obj.x < co_exp.x) || (obj.y < co_exp.y) || (obj.x >= co_exp.x + co_exp.width) || (obj.y >= co_exp.y + co_exp.height))
                    continue;
                else
                    list_of_fences.Add(obj);
            }            
        }
        
        foreach (CityObject obj in list_of_fences)
        {
            RemoveObject(obj);
        }
        
        /// Reinit all  
        RefreshAvailabilityCache();
        MainGame.player.total_exp_bought += 1;
    }

    /// <summary>
    /// Converts the marker cell to iso coordinates and stores one component as a border, chosen by
    /// rotation: 0 sets max_y, 1 min_x, 2 min_y, 3 max_x. Any other rotation changes nothing.
    /// </summary>
    public virtual void ParseMaxBorder(int obj_x, int obj_y, int rot)
    {
        Vector2 pt = GJIsoEngine.GetMe().GetIsoCoords(obj_x, obj_y);
        if (rot == 0)
            max_y = (int)pt.y;
        else if (rot == 1)
            min_x = (int)pt.x;
        else if (rot == 2)
            min_y = (int)pt.y;
        else if (rot == 3)
            max_x = (int)pt.x;
    }
    
    /// <summary>
    /// Allocates zeroed grids and stamps the listed categories in order, so on overlapping cells a
    /// later list's nonzero map_type overwrites an earlier one. Blocks, roads and moving objects
    /// are not stamped here; road cells live in road_byte_map.
    /// </summary>
    public virtual void FillGridMap()
    {
        map_grid = new byte[MAP_SIZE, MAP_SIZE];
        map_walk = new byte[MAP_SIZE, MAP_SIZE];
        
        FillGridMapFromList(map_house);
        FillGridMapFromList(map_product);
        FillGridMapFromList(map_farm);
        FillGridMapFromList(map_decor);
        FillGridMapFromList(map_junk);
        FillGridMapFromList(map_untyped);
        FillGridMapFromList(map_pophouse);
        FillGridMapFromList(map_dummy);

        // BuildGrid receives the new array after every rebuild, since the old array is replaced
        // rather than cleared.
        BuildGrid.OnMapGridChanged(map_grid);
    }
    
    public virtual void FillRoadMap()
    {
        road_byte_map.ClearMap();
        FillRoadMapFromList(map_road);
    }
    
    /// <summary>
    /// The order matters. Borders are read before the mouse limits are set, grids and roads are
    /// filled before anything queries fit, and bonuses are linked after all objects exist.
    /// </summary>
    public virtual void InitMap()
    {
        GetMaxBorder();
        GJIsoMouseInput.InitMaxCoord(min_x, max_x, min_y, max_y);
        FillGridMap();
        FillRoadMap();
        ReInitExpansions();
        MainGame.game_data.InitExpansions();
        
        RefreshAvailabilityCache();
        InitDecorationBonusForAllObj();
        
        GJIsoEngine.Sort();
    }
    
    /// <summary>
    /// The cast assumes every object in map_block is a COExpansion, which holds for objects added
    /// by PlaceObject and FromGJCode.
    /// </summary>
    private void ReInitExpansions()
    {
        foreach (CityObject obj in map_block)
        {
            COExpansion exp = (COExpansion)obj;
            exp.ReinitExpPrice();
        }
    }
    
    /// <summary>
    /// Stamps each object's size_x by size_y footprint into map_grid and map_walk. The object being
    /// dragged (MainGame.building_object) is skipped so it does not block its own move.
    /// </summary>
    private void FillGridMapFromList(List<CityObject> objs) 
    {
        // count is read once, so the pass covers the objects present when it starts.
        int count = objs.Count;
        bool shouldRestart = false;
        do
        {
            shouldRestart = false;
            for(int i = 0; i < count; i++)
            {
                CityObject obj = objs[i];
                if (obj == MainGame.building_object)
                    continue;
                
                int ptx = (int)(obj.x + MAP_OFFSET_X);
                for(int x = 0; x < obj.size_x; x++)
                {
                    int pty = (int)(obj.y + MAP_OFFSET_Y);
                    for(int y = 0; y < obj.size_y; y++)
                    {
                        byte map_type = obj.co.map_type;

                        // A footprint cell outside the grid moves the whole object to (-10, 2) and
                        // repeats the full pass. Example: x 190 gives ptx 260, which is at least
                        // 256; after the move the same object starts at ptx 60.
                        if(ptx < 0 || pty < 0 || ptx >= MAP_SIZE || pty >= MAP_SIZE) {
                            obj.x = -10;
                            obj.y = 2;
                            shouldRestart = true;
                        } else {
                            // A map_type of 0 leaves the cell as it was, but map_walk_busy still
                            // marks it unwalkable.
                            if(map_type != 0)
                                map_grid[ptx,pty] = map_type;
                        
                            if(obj.co.map_walk_busy)
                                map_walk[ptx,pty] = 1; 
                        }
                        pty++;
                    }
                    ptx++;
                }
            }
        } while(shouldRestart);
    }
    
    private void FillRoadMapFromList(List<CityObject> objs) 
    {
        foreach (CityObject obj in objs)
        {
            // Only each road object's origin cell is marked; every road is treated as one cell.
            road_byte_map.SetRoadAtCoord((int)obj.x, (int)obj.y, 1);
        }
    }

    /// <summary>
    /// Stamps a single object's map_type without touching map_walk or checking bounds. GenerateJunk
    /// uses it so junk placed in the same pass is seen by the next fit check.
    /// </summary>
    private void FillGridMapFromObj(CityObject co)
    {
        for(int i = 0;  i < co.size_x; i++)
            for(int j = 0;  j < co.size_y; j++)
            {
                byte map_type = co.co.map_type;
                if(map_type != 0)
                    map_grid[(int)(co.x + i + MAP_OFFSET_X), (int)(co.y + j + MAP_OFFSET_Y)] = map_type; 
            }
    }
    
    /// <summary>
    /// True when the point lies in no listed expansion area.
    /// </summary>
    public virtual bool CheckPointBought(int x, int y)
    {
        return !GJIsoMapExpansion.IsPointOnExpansion(expansions, x, y);
    }
    
    /// <summary>
    /// Checks every footprint cell after shifting the object by dx and dy. A cell inside a listed
    /// expansion always fails, even when it is also inside ignoring_obj. Cells inside ignoring_obj
    /// are otherwise skipped, and every other cell must equal the object's all_need_map_type.
    /// </summary>
    public virtual bool CheckObjectFit(CityObject obj, Rect ignoring_obj, int dx, int dy)
    {
        if (obj == null)
            return false;
            
        // A zero-width ignoring_obj turns the skip off; the shorter overloads pass Rect(0,0,0,0)
        // for that.
        bool ignore_index = ignoring_obj.width != 0;
        int obj_x = (int)(obj.x + dx);
        int obj_y = (int)(obj.y + dy);
        for(int j = 0;  j < obj.size_y; j++)
        {
            for(int i = 0;  i < obj.size_x; i++)
            {
                if (GJIsoMapExpansion.IsPointOnExpansion(expansions, i + obj_x, j + obj_y))
                {
                    return false;
                }
                
                // Half-open test: a rect at (5,5) of size 2x2 skips cells with x and y from 5 to
                // 6.
                if (ignore_index && i + obj_x >= ignoring_obj.x && j + obj_y >= ignoring_obj.y && i + obj_x < ignoring_obj.x + ignoring_obj.width && j + obj_y < ignoring_obj.y + ignoring_obj.height)
                {
                    continue;
                }
                
                if(map_grid[i + obj_x + MAP_OFFSET_X , j + obj_y + MAP_OFFSET_Y] != obj.data.all_need_map_type)
                {
                    return false;
                }
            }
        }
        
        return true;
    }
    
    /// <summary>
    /// Same rules as CheckObjectFit, with one more: any footprint cell that is a road in
    /// road_byte_map also fails. FindFreePlaceForJunk uses this form.
    /// </summary>
    public virtual bool CheckObjectFitWithRoad(CityObject obj, Rect ignoring_obj, int dx, int dy)
    {
        if (obj == null)
            return false;
            
        bool ignore_index = ignoring_obj.width != 0;
        int obj_x = (int)(obj.x + dx);
        int obj_y = (int)(obj.y + dy);
        for(int j = 0;  j < obj.size_y; j++)
        {
            for(int i = 0;  i < obj.size_x; i++)
            {
                if (GJIsoMapExpansion.IsPointOnExpansion(expansions, i + obj_x, j + obj_y))
                {
                    return false;
                }
                
                if (ignore_index && i + obj_x >= ignoring_obj.x && j + obj_y >= ignoring_obj.y && i + obj_x < ignoring_obj.x + ignoring_obj.width && j + obj_y < ignoring_obj.y + ignoring_obj.height)
                {
                    continue;
                }
                
                if (map_grid[i + obj_x + MAP_OFFSET_X , j + obj_y + MAP_OFFSET_Y] != obj.data.all_need_map_type || road_byte_map.IsRoad(i+obj_x, j+obj_y))
                {
                    return false;
                }
            }
        }
        
        return true;
    }
    
    public virtual bool CheckObjectFit(CityObject obj, Rect ignoring_obj)
    {
        return CheckObjectFit(obj, ignoring_obj, 0, 0);
    }
    
    public virtual bool CheckObjectFit(CityObject obj)
    {
        return CheckObjectFit(obj, new Rect(0,0,0,0), 0, 0);
    }
        
    public virtual bool CheckObjectFitWithRoad(CityObject obj)
    {
        return CheckObjectFitWithRoad(obj, new Rect(0,0,0,0), 0, 0);
    }
    
    /// <summary>
    /// Stricter than CheckObjectFit for one cell: any nonzero map_type fails, whatever map type an
    /// object would need.
    /// </summary>
    public virtual bool CheckPointFit(int x, int y)
    {
        if (GJIsoMapExpansion.IsPointOnExpansion(expansions, x, y))
            return false;
            
        if (map_grid[x + MAP_OFFSET_X , y + MAP_OFFSET_Y] != 0)
            return false;

        return true;
    }
    
    /// <summary>
    /// Collects decorations with the same bonus_type whose radius reaches obj, tested as
    /// obj.IsObjectInArea(decor, decor.radius).
    /// </summary>
    public virtual List<CODecoration> GetDecorLinkedToObj(CityObject obj)
    {
        List<CODecoration> list_of_el = new List<CODecoration>();
        
        foreach (CODecoration decor_obj in map_decor)
        {
            if (obj.bonus_type == decor_obj.bonus_type)
            {
                if (obj.IsObjectInArea(decor_obj, decor_obj.radius))
                {
                    list_of_el.Add(decor_obj);
                }
            }
        }
        
        return list_of_el;
    }
    
    
    /// <summary>
    /// val above 0 adds the decoration's bonus to each matching object in range and links it. val 0
    /// only links. val below 0 subtracts the bonus from every object with the same bonus_type,
    /// whatever its distance, and leaves the links as they are. Example: bonus 10 with val 1 raises
    /// income_bonus by 10.
    /// </summary>
    public virtual void AddOrRemoveObjLinkedToDecor(CODecoration obj, List<CityObject> list_obj, int val) // val == -1 || val == 0 || val == 1
    {
        foreach (CityObject i_obj in list_obj)
        {
            if (obj.bonus_type == i_obj.bonus_type)
                 if (val < 0 || i_obj.IsObjectInArea(obj, obj.radius))
                 {                        
                    // The logged amount is val times bonus, so a removal logs a negative change
                    // such as -10.
                    Debug.Log("Bonus change to obj = " + i_obj.GetCurBuildPhase().all_name + " value = " + (val*obj.bonus));
                    if (val > 0)
                    {
                        i_obj.income_bonus += obj.bonus;
                        obj.linked_object.Add(i_obj);
                    } else if (val < 0)
                    {
                        i_obj.income_bonus -= obj.bonus;
                    } else if (val == 0)
                    {
                        obj.linked_object.Add(i_obj);
                    }
                    
                 }
        }
    }
    
    //// DEBUG BONUSES
    
    public virtual void ShowAllBonus()
    {
        ShowListBonus(map_farm);
        ShowListBonus(map_house);
        ShowListBonus(map_product);
        ShowListBonus(map_pophouse);
    }
    
    public virtual void HideAllBonus()
    {
        HideListBonus(map_farm);
        HideListBonus(map_house);
        HideListBonus(map_product);
        HideListBonus(map_pophouse);
    }
    
    public virtual void HideListBonus(List<CityObject> list_obj)
    {
        foreach (CityObject obj in list_obj)
        {
            obj.SetText(String.Empty);
        }
    }
    
    public virtual void ShowListBonus(List<CityObject> list_obj)
    {
        foreach (CityObject obj in list_obj)
        {
            if (obj.income_bonus != 0)
                obj.SetText("+" + obj.income_bonus + "%");
        }
    }
    
    public virtual void InitDecorationBonusForAllObj()
    {
        InitDecorationBonusForObjInList(map_house);
        InitDecorationBonusForObjInList(map_product);
        InitDecorationBonusForObjInList(map_farm);
        InitDecorationBonusForObjInList(map_pophouse);
    }
    
    /// <summary>
    /// Each object's bonus is rebuilt from the decorations currently in range of it.
    /// </summary>
    public virtual void InitDecorationBonusForObjInList(List<CityObject> obj_list)
    {
        foreach (CityObject obj in obj_list)
        {
            obj.UpdateBonus(GetDecorLinkedToObj(obj));
        }
    }
    
    /// <summary>
    /// Returns the object of the given category nearest the main camera, measured from its first
    /// sprite's position in x and y. It must match list_of_ids when that list is non-empty and
    /// special_condition when that is given. Objects with no sprite are never chosen, and null
    /// comes back when nothing qualifies.
    /// </summary>
    public virtual CityObject FindObjectOfType(int type, List<int> list_of_ids, ICallable special_condition)
    {
        float min_distance = 9999999;
        CityObject min_co = null;
        int min_i = -1;
        
        ListOfCityObjects list_to_find = null;
        bool need_special_check = special_condition != null;
        
        if (type == CityObject.T_HOUSE)
            list_to_find = cos_house;
        else if (type == CityObject.T_PRODUCT)
            list_to_find = cos_product;
        else if (type == CityObject.T_FARM)
            list_to_find = cos_farm;
        else if (type == CityObject.T_DECOR)
            list_to_find = cos_decor;
        else if (type == CityObject.T_JUNK)
            list_to_find = cos_junk;
        else if (type == CityObject.T_TERR_EXPANSION)
            list_to_find = cos_block;
        else if (type == CityObject.T_ROAD)
            list_to_find = cos_road;
        else if (type == CityObject.T_POPHOUSE)
            list_to_find = cos_pophouse;
        else if (type == CityObject.T_UNTYPED)
            list_to_find = cos_untyped;
        else if (type == CityObject.T_DUMMY)
            list_to_find = cos_dummy;
        else if (type == CityObject.T_ANY_TYPE)
        {
            // T_ANY_TYPE searches a merged copy of the house, product, farm, decor, junk, pophouse
            // and dummy lists; untyped, block, road and moving objects are not part of it.
            list_to_find = new ListOfCityObjects();
            list_to_find.objs.InsertRange(list_to_find.objs.Count, map_house);
            list_to_find.objs.InsertRange(list_to_find.objs.Count, map_product);
            list_to_find.objs.InsertRange(list_to_find.objs.Count, map_farm);
            list_to_find.objs.InsertRange(list_to_find.objs.Count, map_decor);
            list_to_find.objs.InsertRange(list_to_find.objs.Count, map_junk);
            list_to_find.objs.InsertRange(list_to_find.objs.Count, map_pophouse);
            list_to_find.objs.InsertRange(list_to_find.objs.Count, map_dummy);

            // Asking for the castle id under T_ANY_TYPE returns the castle field at once, with no
            // distance search.
            if(list_of_ids != null && list_of_ids.Contains(CityObject.CASTLE_CO_ID))
                return castle;
        }

        int count = list_to_find.objs.Count;
        Vector2 main_cam_xy = GJScreenCore.GetMainCameraXY();
        bool check_id = list_of_ids != null && list_of_ids.Count != 0;
        for(int i = 0; i < count; i++)
        {
            CityObject cur = list_to_find.objs[i];
            
            if(check_id)
            {
                if(!list_of_ids.Contains(cur.id))
                    continue;
            }
            
            if(need_special_check)
            {
                // The callable gets the candidate as its only argument, and RuntimeServices.ToBool
                // turns its result into a bool.
                if(!RuntimeServices.ToBool(special_condition.Call(new object[] { cur })))
                    continue;
            }
            
            if(cur.spr.Count != 0)
            {
                exSprite spr = cur.spr[0];
                Vector2 v2 = new Vector2(spr.transform.position.x - main_cam_xy.x, spr.transform.position.y - main_cam_xy.y);
                float dist = v2.magnitude;
                if(dist < min_distance)
                {
                    min_distance = dist;
                    min_i = i;
                    min_co = cur;
                }
            }
        }
    
        Debug.Log("FindObjectOfType(" + type + "): " + min_co);
        return min_co;
    }
    
    public virtual CityObject FindObjectOfType(int type, List<int> list_of_ids)
    {
        return FindObjectOfType(type, list_of_ids, (ICallable)null);
    } 
    
    public virtual CityObject FindObjectOfType(int type)
    {
        return FindObjectOfType(type, (List<int>)null);
    }  
    
    
    /// <summary>
    /// Wraps a single id in a list so the id filter applies.
    /// </summary>
    public virtual CityObject FindObjectOfType(int type, int id, ICallable special_condition)
    {
        List<int> list_of_ids = new List<int>();
        list_of_ids.Add(id);
        
        return FindObjectOfType(type, list_of_ids, special_condition);
    }
    
    public virtual CityObject FindObjectOfType(int type, int id)
    {
        return FindObjectOfType(type, id, (ICallable)null);
    } 
    
    /// <summary>
    /// Creates the city object for a placed record and files it by the object data's all_type.
    /// build_phase -1 means use the record's def_phase. Ids with no object data go to map_untyped,
    /// and each new object gets ReInitSavedObject with this map.
    /// </summary>
    public virtual CityObject PlaceObject(GJIsoObjectPlaced o, int build_phase)
    {

        // With DO_GRASS_OPTIMIZATION on, ids 1000 and 1001 are not created and the caller receives
        // null.
        if(DO_GRASS_OPTIMIZATION && (o.obj_id == 1000 || o.obj_id == 1001))
        {
            return null;
        }

        CityObjectData all_cod = MainGame.game_data.GetCOD(o.obj_id);
        CityObject new_obj = null;

        if (all_cod == null)
        {
            CityObject co = CityObject.CreateCObyType(o);
            map_untyped.Add(co);
            co.ReInitSavedObject(this);
            new_obj = co;
        } else 
        {
            int all_type = all_cod.all_type;
            if (all_type == CityObject.T_HOUSE)
            {
                COHouse co_house = CityObject.CreateCObyType(o) as COHouse;
                co_house.build_step = build_phase == -1 ? o.def_phase : build_phase;
                map_house.Add(co_house);
                co_house.ReInitSavedObject(this);
                cos_house.SetDirty();

                new_obj = co_house;
                // Houses, pop houses and products that are not build-ready have their particle
                // effects removed.
                if(!new_obj.is_build_ready)
                    new_obj.KillParticleEffects();
            }
            else if (all_type == CityObject.T_POPHOUSE)
            {
                COPopHouse co_pop = CityObject.CreateCObyType(o) as COPopHouse;
                co_pop.build_step = build_phase == -1 ? o.def_phase : build_phase;
                map_pophouse.Add(co_pop);
                co_pop.ReInitSavedObject(this);
                cos_pophouse.SetDirty();

                new_obj = co_pop;
                if(!new_obj.is_build_ready)
                    new_obj.KillParticleEffects();
            }
            else if (all_type == CityObject.T_PRODUCT)
            {
                COProduct co_product = CityObject.CreateCObyType(o) as COProduct;
                co_product.build_step = build_phase == -1 ? o.def_phase : build_phase;
                map_product.Add(co_product);
                co_product.ReInitSavedObject(this);
                cos_product.SetDirty();

                new_obj = co_product;
                if(!new_obj.is_build_ready)
                    new_obj.KillParticleEffects();
            }
            else if (all_type == CityObject.T_FARM)
            {
                COFarm co_farm = CityObject.CreateCObyType(o) as COFarm;
                co_farm.build_step = build_phase == -1 ? o.def_phase : build_phase;
                map_farm.Add(co_farm);
                co_farm.ReInitSavedObject(this);
                cos_farm.SetDirty();

                new_obj = co_farm;
            }
            else if (all_type == CityObject.T_DECOR)
            {
                CODecoration co_decor = CityObject.CreateCObyType(o) as CODecoration;
                co_decor.build_step = build_phase == -1 ? o.def_phase : build_phase;
                map_decor.Add(co_decor);
                co_decor.ReInitSavedObject(this);
                cos_decor.SetDirty();

                new_obj = co_decor;
            }
            else if (all_type == CityObject.T_DUMMY)
            {
                CODummy co_dummy = CityObject.CreateCObyType(o) as CODummy;
                co_dummy.build_step = build_phase == -1 ? o.def_phase : build_phase;
                map_dummy.Add(co_dummy);
                co_dummy.ReInitSavedObject(this);
                cos_dummy.SetDirty();
                
                new_obj = co_dummy;
            }
            else if (all_type == CityObject.T_JUNK)
            {
                COJunk co_junk = CityObject.CreateCObyType(o) as COJunk;
                co_junk.build_step = build_phase == -1 ? o.def_phase : build_phase;
                map_junk.Add(co_junk);
                co_junk.ReInitSavedObject(this);
                cos_junk.SetDirty();

                new_obj = co_junk;
            }
            else if (all_type == CityObject.T_ROAD)
            {
                CORoad co_road = CityObject.CreateCObyType(o) as CORoad;
                co_road.build_step = build_phase == -1 ? o.def_phase : build_phase;
                map_road.Add(co_road);
                co_road.ReInitSavedObject(this);
                cos_road.SetDirty();

                new_obj = co_road;
            }
            else if (all_type == CityObject.T_TERR_EXPANSION)
            {
                // When particle fog is off, data id 9104 is rewritten to fog_of_war_co_id before
                // the object is created. Expansions get no build_step and their list is not marked
                // dirty here.
                if(!MainGame.prefs.particle_fog_of_war && all_cod.all_id == 9104)
                    all_cod.all_id = MainGame.prefs.fog_of_war_co_id;

                COExpansion co_exp = CityObject.CreateCObyType(o) as COExpansion;
                map_block.Add(co_exp);
                co_exp.ReInitSavedObject(this);

                new_obj = co_exp;
            }
            
            // The quest check runs for every id that has object data, whatever its type.
            MainGame.player.quests.CheckQuestObjective(QuestObjective.ACT_PLACE_BUILDING, o.obj_id);
        }
        
        MainGame.player.SetDirty();
        
        // Charming runs after the object is filed, so a record with def_charmed comes out charmed.
        if(o.def_charmed)
            new_obj.Charm();
            
        return new_obj;
    }
    
    public virtual CityObject PlaceObject(GJIsoObjectPlaced o)
    {
        return PlaceObject(o, -1);
    }
    
    /// <summary>
    /// Adds to map_road only: road_byte_map is not marked and the list is not marked dirty.
    /// </summary>
    public virtual void PlaceRoad(CORoad obj_road)
    {
        map_road.Add(obj_road);
    }    
    
    /// <summary>
    /// Returns the roads at the cell and its four neighbours that IsOldRoad reports, keyed by cell.
    /// A value can be null when the byte map has road but no CORoad sits at that cell.
    /// </summary>
    public virtual Dictionary<Vector2, CORoad> GetRoadNearXY(int x, int y)
    {
        Dictionary<Vector2, CORoad> roads = new Dictionary<Vector2, CORoad>();
        
        // Center
        if (road_byte_map.IsOldRoad(x, y))
            roads.Add(new Vector2(x,y), GetRoadUnderXY(x, y));
            
        // Left
        if (road_byte_map.IsOldRoad(x - 1, y))
            roads.Add(new Vector2(x - 1 ,y), GetRoadUnderXY(x - 1, y));
            
        // Down
        if (road_byte_map.IsOldRoad(x, y - 1))
            roads.Add(new Vector2(x,y- 1), GetRoadUnderXY(x , y- 1));
            
        // Right
        if (road_byte_map.IsOldRoad(x + 1, y))
            roads.Add(new Vector2(x+ 1,y), GetRoadUnderXY(x + 1 , y));
            
        // Up
        if (road_byte_map.IsOldRoad(x, y + 1))
            roads.Add(new Vector2(x,y + 1), GetRoadUnderXY(x , y + 1));
            
        return roads;
    }
    
    /// <summary>
    /// Linear search of map_road by the road's _x and _y; the first match wins.
    /// </summary>
    public virtual CORoad GetRoadUnderXY(int x, int y)
    {
        foreach (CityObject obj in map_road)
        {
            CORoad road = (CORoad)obj;
            if (road._x == x && road._y == y)
                return road;
        }
        
        return null;
    }
    
    public virtual void MakeRoadsDirty() { cos_road.SetDirty(); }
    
    /// <summary>
    /// Takes the object out of its category list, marks that list dirty, and calls KillMe on it.
    /// For building categories, TryRemBuildingVariant runs after the removal, so the id leaves
    /// various_building only when this was the last object with that id.
    /// </summary>
    public virtual void RemoveObject(CityObject co_obj)
    {
        int co_type = co_obj.co_type;
        if (co_type == CityObject.T_HOUSE)
        {
            map_house.Remove(co_obj as COHouse);
            TryRemBuildingVariant(co_obj.data.all_id);
            cos_house.SetDirty();
        }
        else if (co_type == CityObject.T_POPHOUSE)
        {
            map_pophouse.Remove(co_obj as COPopHouse);
            // The population change is raised after the removal, so GetPopulation already excludes
            // this house.
            MainGame.player.OnPopulationChange();
            TryRemBuildingVariant(co_obj.data.all_id);
            cos_pophouse.SetDirty();
        }
        else if (co_type == CityObject.T_PRODUCT)
        {
            map_product.Remove(co_obj as COProduct);
            TryRemBuildingVariant(co_obj.data.all_id);
            cos_product.SetDirty();
        }
        else if (co_type == CityObject.T_FARM)
        {
            map_farm.Remove(co_obj as COFarm);
            TryRemBuildingVariant(co_obj.data.all_id);
            cos_farm.SetDirty();
        }
        else if (co_type == CityObject.T_JUNK)
        {
            map_junk.Remove(co_obj as COJunk);
            cos_junk.SetDirty();
        }
        else if (co_type == CityObject.T_UNTYPED)
        {
            map_untyped.Remove(co_obj);
            cos_untyped.SetDirty();
        }
        else if (co_type == CityObject.T_TERR_EXPANSION)
        {
            map_block.Remove(co_obj);
            cos_block.SetDirty();
        }
        else if (co_type == CityObject.T_DECOR)
        {
            map_decor.Remove(co_obj);
            TryRemBuildingVariant(co_obj.data.all_id);
            cos_decor.SetDirty();
        }
        else if (co_type == CityObject.T_DUMMY)
        {
            map_dummy.Remove(co_obj);
            TryRemBuildingVariant(co_obj.data.all_id);
            cos_dummy.SetDirty();
        }
        else if (co_type == CityObject.T_ROAD)
        {
            // The byte map cell is cleared before neighbours are collected, so the masks rebuilt
            // by road_mask.GetRoad see the gap this road leaves.
            road_byte_map.RemRoadAtCoord((int)co_obj.x, (int)co_obj.y);
            
            var road_list = GetRoadNearXY((int)co_obj.x, (int)co_obj.y);
            
            foreach (CORoad road in road_list.Values)
            {
                MainGame.road_mask.GetRoad(road, road_byte_map);
            }
            
            map_road.Remove(co_obj);
            cos_road.SetDirty();
        } 

        co_obj.KillMe();
    }

    public virtual int GetObjectCountOnMap(int id)
    {
        return GetObjectsOnMap(id, 0).Count;
    }
    
    /// <summary>
    /// With upgrade 0, every object of the id counts; otherwise only those with cur_upgrade at
    /// least upgrade. Decor, dummy and junk ignore upgrade.
    /// </summary>
    public virtual int GetObjectCountOnMap(int id, int upgrade)
    {
        return GetObjectsOnMap(id, upgrade).Count;
    }
    
    public virtual List<CityObject> GetObjectsOnMap(int id)
    {
        return GetObjectsOnMap(id, 0);
    }
    
    /// <summary>
    /// The category comes from the object data for id, so ids with untyped, expansion or road data
    /// return an empty list. An id with no data logs an error and also returns empty.
    /// </summary>
    public virtual List<CityObject> GetObjectsOnMap(int id, int upgrade)
    {
        List<CityObject> list = new List<CityObject>();
        CityObjectData all_cod = MainGame.game_data.GetCOD(id);
        
        if (all_cod == null)
        {
            Debug.LogError("GetObjectsOnMap id = " + id + " - not found in game data!");
            return list;
        }
        
        int all_type = all_cod.all_type;
        if (all_type == CityObject.T_HOUSE)
        {
            foreach (COHouse co_house in map_house)
            {
                if (co_house.id == id)
                    if(upgrade == 0)
                        list.Add(co_house);
                    else
                        if (co_house.cur_upgrade >= upgrade)
                            list.Add(co_house);
            }
        }
        else if (all_type == CityObject.T_POPHOUSE)
        {
            foreach (COPopHouse co_pop in map_pophouse)
            {
                if (co_pop.id == id)
                    if(upgrade == 0)
                        list.Add(co_pop);
                    else
                        if (co_pop.cur_upgrade >= upgrade)
                            list.Add(co_pop);
            }
        }
        else if (all_type == CityObject.T_PRODUCT)
        {
            foreach (COProduct co_product in map_product)
            {
                if (co_product.id == id)
                    if(upgrade == 0)
                        list.Add(co_product);
                    else
                        if (co_product.cur_upgrade >= upgrade)
                            list.Add(co_product);
            }
        }
        else if (all_type == CityObject.T_FARM)
        {
            foreach (COFarm co_farm in map_farm)
            {
                if (co_farm.id == id)
                    if(upgrade == 0)
                        list.Add(co_farm);
                    else
                        if (co_farm.cur_upgrade >= upgrade)
                            list.Add(co_farm);
            }
        }
        else if (all_type == CityObject.T_DECOR)
        {
            foreach (CODecoration co_decor in map_decor)
            {
                if (co_decor.id == id)
                    list.Add(co_decor);
            }
        }
        else if (all_type == CityObject.T_DUMMY)
        {
            foreach (CODummy co_dummy in map_dummy)
            {
                if(co_dummy.id == id)
                    list.Add(co_dummy);
            }
        }
        else if (all_type == CityObject.T_JUNK)
        {
            foreach (COJunk co_junk in map_junk)
            {
                if (co_junk.id == id)
                    list.Add(co_junk);
            }
        }
        
        return list;
    }

    /// <summary>
    /// Runs ReInitSavedObject on every category except moving objects, giving each loaded object
    /// this map.
    /// </summary>
    public virtual void PlaceSavedObjects() // important to set all saved object after all Start functions is processed
    {
        foreach (COHouse co_house in map_house)
        {
            co_house.ReInitSavedObject(this);
        }

        foreach (COPopHouse co_pop in map_pophouse)
        {
            co_pop.ReInitSavedObject(this);
        }
        
        foreach (COProduct co_product in map_product)
        {
            co_product.ReInitSavedObject(this);
        }
        
        foreach (COFarm co_farm in map_farm)
        {
            co_farm.ReInitSavedObject(this);
        }
        
        foreach (CityObject c in map_untyped)
        {
            c.ReInitSavedObject(this);
        }
        
        foreach (COJunk c in map_junk)
        {
            c.ReInitSavedObject(this);
        }
        
        foreach (COExpansion c in map_block)
        {
            c.ReInitSavedObject(this);
        }
        
        foreach (CODecoration c in map_decor)
        {
            c.ReInitSavedObject(this);
        }

        foreach (CORoad c in map_road)
        {
            c.ReInitSavedObject(this);
        }

        foreach (CODummy c in map_dummy)
        {
            c.ReInitSavedObject(this);
        }
    }

    /// <summary>
    /// The preview is registered with MainGame.me but added to no category list, so FillGridMap
    /// does not stamp it and it does not block the fit checks. ignore_rules is set on it. For
    /// decorations, the bonus grid shows the decor radius.
    /// </summary>
    public virtual CityObject PlaceBuildingObject(GJIsoObjectPlaced o) // place copy of obj on map, show all appropriate grids (used for moving objects)
    {
        BuildGrid.Show();
        // The grid is refilled before the preview exists, so BuildGrid shows the occupancy without
        // it.
        FillGridMap();
        
        CityObjectData all_cod = MainGame.game_data.GetCOD(o.obj_id);
        
        if (all_cod == null)
        {
            Debug.LogError("PlaceBuildingObject id = " + o.obj_id + " not found in game data");
            return null;
        }
        
        CityObject obj = CityObject.CreateCObyType(o);
        obj.ignore_rules = true;
        MainGame.me.AddObject(obj);
        obj.co = GJIsoEngine.GetGJIsoObject(o.obj_id);
        obj.data = all_cod;
        obj.Create();
        
        obj.SwitchToBuildingAnimation();

        if (all_cod.all_type == CityObject.T_DECOR)
        {
            BonusGrid.Show();
            BonusGrid.SetBonusRange(all_cod.decor_rad);
        }
        
        return obj;
    }
    
    /// <summary>
    /// Moving objects go into cos_moving, which is stamped into no grid and written to no save
    /// string.
    /// </summary>
    public virtual CityObject PlaceMovingObject(int obj_id, Vector2 pos, int obj_type)
    {
        GJIsoObjectPlaced new_obj = new GJIsoObjectPlaced(obj_id, obj_type, (int)pos.x, (int)pos.y);
        CityObject co = CityObject.CreateCObyType(new_obj);
        map_moving_objs.Add(co);
        co.ReInitSavedObject(this); 
        
        return co;
    }
    
    /// <summary>
    /// pos.z carries the rotation. finish_build places the real object, commits any pending road
    /// builder and recalculates walkers. Otherwise a preview is made and set as MainGame's building
    /// object, and the state switches to object building unless inventory building is already
    /// active.
    /// </summary>
    public virtual CityObject PlaceBuilding(CityObjectData obj_to_place, Vector3 pos, bool finish_build, int build_step)
    {
        GJIsoObjectPlaced o = new GJIsoObjectPlaced(obj_to_place.all_id, obj_to_place.all_type, (int)pos.x, (int)pos.y);
        CityObject new_obj = null;
        o.rotation = (int)pos.z;
        
        if (finish_build)
        {
            new_obj = PlaceObject(o, build_step);
            if(road_builder != null)
            {
                road_builder.BuildAllRoads();
                road_builder = null;
            }
            
            WalkingChars.Recalc();
        } else
        {
            if(!MainGame.IfGlobalStateIs(MainGame.GSTATE_INV_BUILDING))
                MainGame.SetGlobalState(MainGame.GSTATE_OBJ_BUILDING);
            new_obj = PlaceBuildingObject(o);
            MainGame.SetBuildingObject(new_obj);
        }
        
        return new_obj;
    }

    public virtual CityObject PlaceBuilding(CityObjectData obj_to_place, Vector3 pos, bool finish_build)
    {
       return PlaceBuilding(obj_to_place, pos, finish_build, -1);
    }
    
    public virtual CityObject PlaceBuilding(CityObjectData obj_to_place, Vector3 pos)
    {
       return PlaceBuilding(obj_to_place, pos, true, -1);
    }
    
    /// <summary>
    /// True when the id is still in expansions.
    /// </summary>
    public virtual bool ExpansionOnMap(int id)
    {
        foreach (GJIsoMapExpansion exp in expansions)
        {
            if (exp.id == id) return true;
        }
        
        return false;
    }

    /// <summary>
    /// Exposes the live array, which FillGridMap replaces with a new one on each call.
    /// </summary>
    public virtual byte[,] map_fill_grid { get { return map_grid; } }
    
    public virtual bool IsFreeToWalk(int x, int y) { return (map_walk[x + MAP_OFFSET_X, y + MAP_OFFSET_Y] == 0); }  
    public virtual bool IsRoadAt(int x, int y)     { return road_byte_map.IsRoad(x, y); }  
    public virtual byte GetMapGridXY(int x, int y) { return map_grid[x + MAP_OFFSET_X, y + MAP_OFFSET_Y]; }
    
    /// <summary>
    /// Counts cells with map_grid 0 inside the inclusive rectangle from min_coord to max_coord,
    /// walking row by row. Example: min (0,0) and max (2,1) cover 6 cells.
    /// </summary>
    public virtual int GetFreePlaceUnderExpansion(CityExpansionData exp)
    {
        int free_lots = 0;
        
        int x = (int)exp.min_coord.x;
        int y = (int)exp.min_coord.y;
        
        while (y <= exp.max_coord.y)
        {
            if (map_grid[x  + MAP_OFFSET_X, y + MAP_OFFSET_Y] == 0) 
                free_lots++;
            
            x++;
            if (x > exp.max_coord.x)
            {
                x = (int)exp.min_coord.x;
                y++;
            }
            
        }
        
        return free_lots;
    }
    
    /// <summary>
    /// Spawns a 50x50 block of translucent green cell sprites at world cells 0 to -49 on each axis;
    /// the instances are not kept in any field.
    /// </summary>
    public virtual void DrawMapGrid()
    {
        GJIsoEngine iso = GJIsoEngine.GetMe();
        exAtlas atlas_1 = GJIsoEngine.atlas_dict["world_cell_build_1x1"];
        int atlas_idx = atlas_1.GetIndexByName("world_cell_build_1x1");
        
        for (int j = 0; j < 50; j++)
            for (int i = 0; i < 50; i++)
            {
                Vector2 pt = iso.GetIsoCoords(-i, -j);
                GameObject spr = (GameObject)UnityEngine.Object.Instantiate(GJIsoEngine.sprite_prefab, new Vector3(pt.x, pt.y, 0), Quaternion.Euler(new Vector3(0,0,0)));
                exSprite ex = spr.GetComponent("exSprite") as exSprite;
                ex.SetSprite(atlas_1, atlas_idx, false);
                ex.color = new Color(0.3f, 1, 0.3f, 0.5f);
            }
    }
    
    /// <summary>
    /// Moves co_junk cell by cell through the expansion rectangle until CheckObjectFitWithRoad
    /// passes, and returns that position. When x passes max x minus size_x, x resets to min x and y
    /// advances, and y wraps the same way. The search ends on returning to start_pos or after 1000
    /// steps, and then returns (-100500, 0), which callers test through pos.x.
    /// </summary>
    public virtual Vector2 FindFreePlaceForJunk(CityExpansionData exp, COJunk co_junk)
    {
        Vector2 start_pos = new Vector2(co_junk.x, co_junk.y);
      
        // start_pos is the point at which the scan counts as having wrapped all the way round. It
        // is moved to the rectangle's minimum when the junk starts left of or above it.
        if (start_pos.x < exp.min_coord.x || start_pos.y < exp.min_coord.y)
        {
            start_pos.x = exp.min_coord.x;
            start_pos.y = exp.min_coord.y;
        }
        
        bool reached = false;
        
        int step = 0;
        while(true)
        {
            step++;
            if (CheckObjectFitWithRoad(co_junk))
            {
                return new Vector2(co_junk.x, co_junk.y);
            }
                
            
            co_junk.IncrementX();
            
            // Example: max x 10 and size_x 2 keep x at 8 or below; reaching 9 sends x back to min
            // x on the next row.
            if (co_junk.x > exp.max_coord.x - co_junk.size_x)
            {
                co_junk.easy_x = exp.min_coord.x;
                co_junk.IncrementY();
                
                if (co_junk.y > exp.max_coord.y - co_junk.size_y)
                    co_junk.easy_y = exp.min_coord.y;
            }
            
            reached = ((co_junk.x == start_pos.x) && (co_junk.y == start_pos.y));
            if(step > 1000)
            {
                Debug.LogError("Too many junk steps! step = " + step + ", co_junk: " + co_junk.x + ", "+co_junk.y+", junk_size: "+co_junk.size_x+", "+co_junk.size_y+", exp: ("+exp.max_coord.x+", "+exp.max_coord.y+")..("+exp.min_coord.x+", "+exp.min_coord.y+"), start_pos: "+start_pos);
                break;
            }
            if (reached)
                break;
        }
        
        Debug.Log("no place");
        return new Vector2(-100500, 0);
    }
    
    
    public virtual string GetCastleAtlasName()
    {
        // The level is zero-based, so level 0 gives "castle_1".
        return "castle_" + (MainGame.player.cur_castle_lvl+1);
    }
    
    /// <summary>
    /// Refreshes the cache of every list except cos_untyped and cos_moving.
    /// </summary>
    public virtual void RefreshAvailabilityCache()
    {
        cos_block.RefreshAvailabilityCache();
        cos_decor.RefreshAvailabilityCache();
        cos_farm.RefreshAvailabilityCache();
        cos_house.RefreshAvailabilityCache();
        cos_junk.RefreshAvailabilityCache();
        cos_product.RefreshAvailabilityCache();
        cos_road.RefreshAvailabilityCache();
        cos_pophouse.RefreshAvailabilityCache();
        cos_dummy.RefreshAvailabilityCache();
    }

    /// <summary>
    /// Replaces every object of from_id with a new_id object at the same cell and rotation,
    /// finished at new_build_phase. The targets are collected into a separate list first, so
    /// removing them does not disturb the loop. Upgrade levels are not carried over.
    /// </summary>
    public virtual void ChangeCO(int from_id, int new_id, int new_build_phase)
    {
        List<CityObject> c_list = GetObjectsOnMap(from_id);

        Debug.Log("ChangeCO " + from_id  + " -> " + new_id + " (build_step = " + new_build_phase + "). Total " + c_list.Count + " objects.");
        foreach (CityObject c_obj in c_list)
        {
            CityObjectData cod = MainGame.game_data.GetCOD(new_id);

            // If new_id has no data, each object is skipped with an error and stays on the map.
            if (cod == null)
            {
                Debug.LogError("ChangeCO error! No object with new_id = " + new_id + " found in game balance!");
                continue;
            }
            
            RemoveObject(c_obj);
            
            PlaceBuilding(cod, new Vector3(c_obj.x, c_obj.y, c_obj.rotation), true, new_build_phase);
        }
    }
    
    /// <summary>
    /// Takes three space-separated integers "from_id new_id build_phase", for example "101 102 0".
    /// Any other count of parts, or an entry int.Parse rejects, logs an error and changes nothing.
    /// </summary>
    public virtual void ChangeCO(string param)
    {
        /// param just for check and scipt "exec" command
        string[] strings = param.Split(new char[] { ' ' });
        
        if(strings.Length != 3)
        {
            Debug.LogError("Error parsing ChangeCO command: " + param);
            return;
        }
        try
        {
            int from_id = int.Parse(strings[0]);
            int new_id = int.Parse(strings[1]);
            int new_build_phase = int.Parse(strings[2]);
            ChangeCO(from_id, new_id, new_build_phase);
        } catch(Exception err)
        {
            Debug.LogError("Error parsing ChangeCO command: " + param + "\n" + err);
            return;
        }
    }
    
    /// <summary>
    /// For each expansion data entry with a real id that is no longer listed in expansions, asks it
    /// for junk based on elapsed time and free cells, then places each junk item. A temporary
    /// COJunk searches for room, and the real object comes from PlaceObject.
    /// </summary>
    public virtual void GenerateJunk(int last_time) // last time in seconds
    {
        foreach (CityExpansionData exp in MainGame.game_data.expansion_data)
        {
            if (exp.expansion_id == -1 || ExpansionOnMap(exp.expansion_id)) continue;
            
            List<GJIsoObjectPlaced> gj_arr = exp.GenerateJunkList(last_time, GetFreePlaceUnderExpansion(exp));
            if (gj_arr.Count == 0) continue;
            foreach (GJIsoObjectPlaced gj_obj in gj_arr)
            {
                if (gj_obj == null)
                    continue;
                    
                // This COJunk only searches for room; it is killed once the item is placed or
                // given up.
                COJunk junk_obj = (COJunk)CityObject.CreateCObyType(gj_obj);
                junk_obj.MakeLinks();
                junk_obj.Init();
                
                Vector2 pos = FindFreePlaceForJunk(exp, junk_obj); 
                if (pos.x != -100500)
                {
                    gj_obj.x = (int)pos.x;
                    gj_obj.y = (int)pos.y;
                    CityObject c_obj = PlaceObject(gj_obj); 
                    // Stamping right away makes the next junk in this loop see the new footprint.
                    FillGridMapFromObj(c_obj);
                } else
                {
                    // stop_pos keeps where the failed search stopped, and a size-one junk resumes
                    // from there. If that also finds nothing, break ends this expansion's list.
                    Vector2 stop_pos = new Vector2(junk_obj.x, junk_obj.y);
                    junk_obj.KillMe();
                    
                    junk_obj = exp.GetJunkSizeOne();
                    if (junk_obj != null)
                    {
                        junk_obj.Init();
                        junk_obj.x = stop_pos.x;
                        junk_obj.y = stop_pos.y;
                        pos = FindFreePlaceForJunk(exp, junk_obj);
                        
                        if (pos.x != -100500)
                        {
                            gj_obj.x = (int)pos.x;
                            gj_obj.y = (int)pos.y;
                            // The record takes the id of the size-one junk, so PlaceObject creates
                            // that kind rather than the original.
                            gj_obj.obj_id = junk_obj.id;
                            
                            CityObject c_obj = PlaceObject(gj_obj); 
                            FillGridMapFromObj(c_obj);
                        } else
                        {
                            break;
                        }
                    }
                }
                if (junk_obj != null)
                    junk_obj.KillMe();
            }
        }
        
        // A full rebuild after all stamping also fills map_walk, which FillGridMapFromObj leaves
        // alone.
        FillGridMap(); // to get update
        GJIsoEngine.Sort();
    }

    public virtual int GetBuildingVariantCount() { return various_building.Count; }

    public virtual bool TryAddBuildingVariant(int id)
    {
        if(!various_building.Contains(id)) {
            various_building.Add(id);
            return true;
        }
        return false;
    }

    public virtual bool TryRemBuildingVariant(int id)
    {
        if(various_building.Contains(id) && GetObjectCountOnMap(id) == 0) {
            various_building.Remove(id);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Joins the ids with '|' and nothing before the first, so [5, 7] gives "5|7" and an empty set
    /// gives an empty string.
    /// </summary>
    private string VariousToGJCode()
    {
        string s = String.Empty;

        foreach (int i in various_building) {
            if(s.Length > 0)
                s += "|";
            s += i;
        }
        
        return s;
    }

    /// <summary>
    /// Collects ids 1000 and 1001 from cos_untyped first and removes them afterwards, because
    /// removing inside the foreach would throw. The objects are only dropped from the list; KillMe
    /// is not called.
    /// </summary>
    public virtual void OptimizeMap() {
        if(PlayerMap.DO_GRASS_OPTIMIZATION) {
            
            var objs_to_del = new List<CityObject>();
            foreach (var obj in cos_untyped.objs) {
                if(obj.id == 1000 || obj.id == 1001) {
                    objs_to_del.Add(obj);
                }
            }
            
            foreach (var obj in objs_to_del) {
                cos_untyped.objs.Remove(obj);
            }
        }
    }

    /// <summary>
    /// Does nothing unless DO_GRASS_OPTIMIZATION is set; otherwise it loads the prefab from
    /// Resources, instantiates it at a fixed position and keeps it in the static grass_plane.
    /// </summary>
    public static void CreateGrassPlane() {

        if(!DO_GRASS_OPTIMIZATION)
            return;

        grass_plane = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("Other_Prefabs/Grass Plane 2"), new Vector3(-430,-764,700), Quaternion.Euler(new Vector3(0,0,0)));
    }
}
