/*
 * Describes one city expansion: a rectangle of the map, its price, and a weighted table of junk
 * object ids that it spawns over time, plus the data classes for a city object's mini events,
 * orders and phases. FindCopyMapExpansion fills the rectangle from a map resource. GenerateJunk
 * then picks one weighted id at a random spot inside it, and GenerateJunkList repeats that for
 * each elapsed spawn period within a tile budget. InitSizeOneList must run before
 * GenerateJunkList, so that a piece too large for the remaining budget can be swapped for a 1x1
 * piece.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Boo.Lang.Runtime;
using UnityScript.Lang;
using UnityEngine;
using ex2D;

[Serializable]
public class CityExpansionData
{
	public int expansion_id;
	public GameRes price;
	public int x;
	public int y;
	public int width = 20;
	public int height = 20;
	public int spawn_period;
	public int spawn_count;
	[NonSerialized]
	public static int MAP_SIZE = 100;
	[NonSerialized]
	public static string[] MAP_LIST = new string[] { "map1" };
	/// <summary>
	/// Each entry holds an object id in x and its spawn weight in y; GenerateJunk adds these
	/// weights in list order.
	/// </summary>
	public List<Vector2> junk_to_spawn = new List<Vector2>();
	/// <summary>
	/// Ids of the 1x1 entries in junk_to_spawn, filled by InitSizeOneList; an id listed twice in
	/// junk_to_spawn appears twice here.
	/// </summary>
	public List<int> junk_size_one = new List<int>();
	public virtual Vector2 min_coord
	{
		get
		{
			return new Vector2(((float)x),((float)y));
		}
	}
	
	/// <summary>
	/// The corner just past the rectangle, so x=10 with width=20 gives 30.
	/// </summary>
	public virtual Vector2 max_coord
	{
		get
		{
			return new Vector2(((float)(x + width)),((float)(y + height)));
		}
	}
	
	/// <summary>
	/// Each map resource covers MAP_SIZE expansion ids, so id 142 selects MAP_LIST[1]. It returns
	/// false only when the map loads but has no expansion with this id; the other two failures log
	/// a warning and return true.
	/// </summary>
	public virtual bool FindCopyMapExpansion()
	{
		int index = ((int)Mathf.Floor((float)(expansion_id / MAP_SIZE)));
		if (MAP_LIST.Length < (index + 1))
		{
			Debug.LogWarning(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition("Map Id = ", expansion_id), "too big Max_id = "), (MAP_SIZE * MAP_LIST.Length)));
			return true;
		}
		else
		{
			GJIsoMap map = GJCommon.LoadResource(RuntimeServices.op_Addition("GJ_Iso_Maps/", MAP_LIST[index])) as GJIsoMap;
			if (map == null)
			{
				Debug.LogWarning(RuntimeServices.op_Addition(RuntimeServices.op_Addition("Map Name = ", MAP_LIST[index]), "Name ERROR!!!"));
				return true;
			}
			else
			{
				GJIsoMapExpansion exp = map.GetExpansionById(expansion_id);
				if (RuntimeServices.EqualityOperator(exp, null))
				{
					Debug.LogWarning(RuntimeServices.op_Addition("No expansion in map with  Id = ", expansion_id));
					return false;
				}
				else
				{
					CopyMapExpansion(exp);
					return true;
				}
			}
		}
	}
	
	public virtual void InitSizeOneList()
	{
		junk_size_one.Clear();
		Vector2 i_junk;
		GJIsoObject gj_junk;
		IEnumerator data = UnityRuntimeServices.GetEnumerator(junk_to_spawn);
		while (data.MoveNext())
		{
			i_junk = ((Vector2)data.Current);
			gj_junk = GJIsoEngine.GetGJIsoObject(((int)i_junk.x));
			UnityRuntimeServices.Update(data, i_junk);
			if (gj_junk.size_x == 1 && gj_junk.size_y == 1)
			{
				junk_size_one.Add(((int)i_junk.x));
				UnityRuntimeServices.Update(data, i_junk);
			}
		}
	}
	
	/// <summary>
	/// Random.Range over ints excludes its maximum, so with Count 3 the roll is 0..299, and
	/// dividing by 100 gives an index of 0, 1 or 2. Each index is equally likely. The object is
	/// created and linked only so that its id can be read.
	/// </summary>
	public virtual COJunk GetJunkSizeOne()
	{
		if (junk_size_one.Count == 0)
		{
			return null;
		}
		int nJunkInd = Mathf.RoundToInt(((float)(UnityEngine.Random.Range(0, junk_size_one.Count * 100) / 100)));
		COJunk junk = ((COJunk)CityObject.CreateCObyType(new GJIsoObjectPlaced(junk_size_one[nJunkInd], CityObject.T_JUNK, 0, 0)));
		junk.MakeLinks();
		return junk;
	}
	
	public virtual void CopyMapExpansion(GJIsoMapExpansion exp)
	{
		x = exp.x;
		y = exp.y;
		width = exp.width;
		height = exp.height;
	}
	
	/// <summary>
	/// The integer roll 0..99 is matched against the running sum of the weights. With weights 30
	/// and 50, rolls 0..30 pick the first entry and 31..80 the second. Rolls 81..99 match nothing
	/// and return null.
	/// </summary>
	public virtual GJIsoObjectPlaced GenerateJunk()
	{
		float rand = ((float)UnityEngine.Random.Range(0, 100));
		float cur = 0;
		int size = width * height;
		Vector2 j_data;
		GJIsoObject junk;
		int junk_x;
		int junk_y;
		GJIsoObjectPlaced result;
		IEnumerator data = UnityRuntimeServices.GetEnumerator(junk_to_spawn);
		while (data.MoveNext())
		{
			j_data = ((Vector2)data.Current);
			cur += j_data.y;
			UnityRuntimeServices.Update(data, j_data);
			if (rand <= cur)
			{
				junk = GJIsoEngine.GetGJIsoObject(((int)j_data.x));
				UnityRuntimeServices.Update(data, j_data);
				if (RuntimeServices.EqualityOperator(junk, null))
				{
					Debug.LogWarning(RuntimeServices.op_Addition("no GJIsoObject with id = ", j_data.x));
					UnityRuntimeServices.Update(data, j_data);
					return null;
				}
				else
				{
					// The exclusive maximum keeps the footprint inside the rectangle: width 20 and
					// size_x 2 give offsets 0..17.
					junk_x = (x + ((int)Mathf.Floor(((float)UnityEngine.Random.Range(0, width - junk.size_x)))));
					junk_y = (y + ((int)Mathf.Floor(((float)UnityEngine.Random.Range(0, height - junk.size_y)))));
					result = new GJIsoObjectPlaced(((int)j_data.x), CityObject.T_JUNK, junk_x, junk_y);
					UnityRuntimeServices.Update(data, j_data);
					return result;
				}
			}
		}
		return null;
	}
	
	/// <summary>
	/// j_time is the timestamp of the last spawn, and size is a budget counted in tiles. Each
	/// elapsed spawn_period is one phase, and each phase tries to place spawn_count pieces.
	/// </summary>
	public virtual List<GJIsoObjectPlaced> GenerateJunkList(int j_time, int size)
	{
		List<GJIsoObjectPlaced> list = new List<GJIsoObjectPlaced>();
		int count_size = 0;
		int nTimeStamp = GJCommon.GetNowTimestamp();
		Debug.Log(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition(RuntimeServices.op_Addition("GenerateJunkList exp_id = ", expansion_id), ", spawn_period = "), spawn_period), ", time_past"), (nTimeStamp - j_time)));
		// spawn_period must be non-zero, because the integer division throws otherwise. If j_time
		// lies in the future, phases is negative and the list comes back empty.
		int phases = ((int)Mathf.Floor(((float)((nTimeStamp - j_time) / spawn_period))));
		if (phases > MainGame.game_data.junk_generation_max_phases)
		{
			phases = MainGame.game_data.junk_generation_max_phases;
		}

        while (phases > 0)
        {
            int pieces_left = spawn_count;
            while (pieces_left > 0)
            {
                GJIsoObjectPlaced gen = GenerateJunk();
                // A roll past the weights, or an unknown id, places no piece this time.
                if (gen == null)
                {
                    pieces_left--;
                    continue;
                }
                GJIsoObject temp_j = GJIsoEngine.GetGJIsoObject(gen.obj_id);
                int temp_s = temp_j.size_x * temp_j.size_y;
                // A piece larger than the remaining budget is replaced, at the same position, by a
                // random 1x1 piece. Example: with size 10 and count_size 9, a 2x2 piece becomes a
                // 1x1 piece and count_size reaches 10. The next piece then ends generation.
                if (size >= count_size + temp_s)
                {
                    list.Add(gen);
                    pieces_left--;
                    count_size += temp_s;
                }
                else
                {
                    if (size >= count_size + 1)
                    {
                        COJunk junk_to_gen = GetJunkSizeOne();
                        if (!RuntimeServices.EqualityOperator(junk_to_gen, null))
                        {
                            Vector2 temp_pos = new Vector2(gen.x, gen.y);
                            gen = new GJIsoObjectPlaced(junk_to_gen.id, CityObject.T_JUNK, ((int)temp_pos.x), ((int)temp_pos.y));
                            list.Add(gen);
                            pieces_left--;
                            count_size += 1;
                        }
                        else
                        {
                            // Generation stops early when no 1x1 id is known, meaning
                            // InitSizeOneList has not run or found none.
                            return list;
                        }
                    }
                    else
                    {
                        return list;
                    }
                }
            }
            phases--;
        }
		return list;
	}
}

[Serializable]
public class CityObjectMiniEvent
{
	public int id;
	public string txt;
	public GameRes need;
	public UniversalDrop drop_uni;
	public string icon;
	public string orb_tid = string.Empty;
}

[Serializable]
public class CityObjectOrder
{
	public CityObjectOrder()
	{
	}
	
	public int id;
	public int upgrade;
	public UnlockData unlock_craft;
	public string name;
	public GameRes order_cost;
	public int order_time;
	public string order_desc;
	public UniversalDrop universal_drop;
	public GameRes fasten_price;
	public string orb_tid;
	public string icon_tid;
	public string icon_chance;
	/// <summary>
	/// The getter reads universal_drop as it is, while the setter creates the drop first if there
	/// is none.
	/// </summary>
	public virtual GameRes order_income
	{
		get
		{
			return universal_drop.res;
		}
		set
		{
			if (RuntimeServices.EqualityOperator(universal_drop, null))
			{
				universal_drop = new UniversalDrop();
			}
			universal_drop.res = value;
		}
	}
}

[Serializable]
public class CityObjectPhase
{
	public GameRes price;
	public UniversalDrop universal_drop;
	public GameRes fasten_price;
	public int phase_time;
	public string animation_name;
	public int custom_param;
	[NonSerialized]
	public static int PHASE_BUILDING;
	public int phase_type;
	[NonSerialized]
	public static int PHASE_UPGRADE = 1;
	[NonSerialized]
	public static int PARAM_NEED_BUILDER_DWARF = 1;
	public bool is_usable;
	public string all_name;
	public int all_charm_start_time;
	public GameRes all_uncharm_price;
	public GameRes all_uncharm_income;
	public UnlockData all_unlock_data;
	public UniversalDrop all_universal_drop;
	public GameRes all_sell_income;
	public int house_rent_time;
	public int house_population;
	public GameRes house_rent_fasten;
	public CityObjectPhase(string name)
	{
		phase_type = PHASE_BUILDING;
		animation_name = name;
	}
	
	/// <summary>
	/// Write-only: a value that is not already a GameRes is converted by the Boo runtime's coercion
	/// before it is stored in universal_drop.res. The drop is created first if missing.
	/// </summary>
	public virtual object reward
	{
		set
		{
			if (RuntimeServices.EqualityOperator(universal_drop, null))
			{
				universal_drop = new UniversalDrop();
			}
			object res = value;
			if (!(value is GameRes))
			{
				res = RuntimeServices.Coerce(res, typeof(GameRes));
			}
			universal_drop.res = (GameRes)res;
		}
	}
}
