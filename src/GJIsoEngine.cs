/*
 * Holds the isometric map's setup and its live scene state. A ScriptableObject loaded from
 * resources by GetMe supplies the cell size and the layer, bubble and drop-item descriptions.
 * Static fields hold the loaded sprite packs, an id-to-object cache, the linked list of city
 * objects on screen, drop items and particles. Init must run before clicks or drops are handled,
 * and InitSpritePacks before any id lookup. Clicks test drops first, then clickable city objects;
 * ResortSingleObject relinks one object and the next Update recomputes Z for the layer or layers
 * it touched.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Boo.Lang;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityScript.Lang;

[Serializable]
public class GJIsoEngine : ScriptableObject
{
	/// <summary>
	/// Changed only through SetInvisibleHousesMode, which compares against it so that it acts on
	/// changes only.
	/// </summary>
	[NonSerialized]
	public static bool _invisible_houses_mode;

	public Vector2 cell_size = new Vector2((float)20, (float)10);

	public List<GJIsoLayerDescription> layers = new List<GJIsoLayerDescription>();

	[SerializeField]
	public List<GJIsoCOBubbleDescription> co_bubble_types = new List<GJIsoCOBubbleDescription>();

	[SerializeField]
	public List<GJIsoDropObjectTypeDescription> drop_item_types = new List<GJIsoDropObjectTypeDescription>();

	[NonSerialized]
	public static int stats_objects;

	/// <summary>
	/// The single click listener; SetOnObjectClickedListener replaces it, and clicks are reported
	/// only while it is set.
	/// </summary>
	[NonSerialized]
	private static ICallable on_co_clicked_listener;

	[NonSerialized]
	protected static GJIsoEngine _me;

	[NonSerialized]
	public static GameObject sprite_prefab;

	[NonSerialized]
	public static GameObject bubble_prefab;

	[NonSerialized]
	public static GameObject dropitem_prefab;

	[NonSerialized]
	protected static GJIsoScreenEngine scr_engine;

	[NonSerialized]
	protected static GJGameEngine game_engine;

	/// <summary>
	/// Recreated empty by every InitSpritePacks call.
	/// </summary>
	[NonSerialized]
	public static Dictionary<string,exAtlas> atlas_dict;

	/// <summary>
	/// Particle visibility rectangle in world units, stored by CalculateParticlesActiveArea as (min
	/// x, min y, max x, max y).
	/// </summary>
	[NonSerialized]
	public static Vector4 particles_active_area;

	/// <summary>
	/// Set by ResortSingleObject and cleared by Update once Z values are recomputed.
	/// </summary>
	[NonSerialized]
	private static bool was_resorted;

	/// <summary>
	/// When set, InitSpritePack hands loading to it instead of reading the pack from resources.
	/// </summary>
	[NonSerialized]
	public static ICallable sprite_pack_initer;

	[NonSerialized]
	public static bool map_drag_available = true;

	[NonSerialized]
	public static float MAX_ZOOM = 1.5f;

	[NonSerialized]
	public static float MIN_ZOOM = 0.75f;

	[NonSerialized]
	public static int LAYER_MOVING_ITEMS = 11;

	[NonSerialized]
	public static int LAYER_STATIC_ITEMS = 9;

	[NonSerialized]
	public static string MAIN_SETUP_RESOURCE_NAME = "GJIsoEngine_Setup";

	[NonSerialized]
	public static List<GJIsoPack> sprite_packs = new List<GJIsoPack>();

	/// <summary>
	/// Lazy id-to-object cache over all sprite packs; InitSpritePacks clears it, and GetGJIsoObject
	/// and CacheAllSprites fill it.
	/// </summary>
	[NonSerialized]
	protected static Dictionary<int,GJIsoObject> gj_iso_objs = new Dictionary<int,GJIsoObject>();

	/// <summary>
	/// Linked list walked through first, _next and next_is_null; its order drives the Z values set
	/// in _SetZCoordsAfterSort.
	/// </summary>
	[NonSerialized]
	public static GJIsoCityObjectList objs_on_scene = new GJIsoCityObjectList();

	[NonSerialized]
	public static List<GJIsoDropObject> drop_on_scene = new List<GJIsoDropObject>();

	[NonSerialized]
	public static List<exAtlas> loaded_spr_atlases = new List<exAtlas>();

	[NonSerialized]
	public static List<string> loaded_spr_atlases_names = new List<string>();

	[NonSerialized]
	private static float zoom_factor = (float)1;

	[NonSerialized]
	public static List<GameObject> particles = new List<GameObject>();

	/// <summary>
	/// -9 means no resort is pending, a layer number means only that layer changed, and -1 means
	/// several layers changed, so all layers are recomputed.
	/// </summary>
	[NonSerialized]
	private static int need_resort_layer = -9;

	/// <summary>
	/// Bubble state saved on entering invisible-houses mode and restored on leaving it.
	/// </summary>
	[NonSerialized]
	private static bool prev_bubbles_visible = true;

	/// <summary>
	/// Converts grid cell (x, y) to world pixels on a diamond grid, where x moves down-left and y
	/// moves down-right. With cell size (20, 10), cell (1, 2) gives (-20 + 40, 20 + 10) = (20, 30).
	/// </summary>
	public virtual Vector2 GetIsoCoords(float x, float y)
	{
		float s = 1f;
		float cell_size_x = cell_size.x;
		float cell_size_y = cell_size.y;
		return new Vector2(Mathf.Round(((0f - x) * cell_size_x + y * cell_size_x) * s), Mathf.Round((y * cell_size_y + x * cell_size_y) * s));
	}

	/// <summary>
	/// Inverse of GetIsoCoords, flooring to the containing cell. With cell size (20, 10), f = 400,
	/// and point (20, 30) gives ((600 - 200) / 400, (600 + 200) / 400) = (1, 2).
	/// </summary>
	public virtual Vector2 ConvertToIsoCoords(float x, float y)
	{
		float s = 1f;
		float cell_size_x = cell_size.x;
		float cell_size_y = cell_size.y;
		float f = 2f * s * cell_size_x * cell_size_y;
		return new Vector2(Mathf.Floor((cell_size_x * y - cell_size_y * x) / f), Mathf.Floor((cell_size_x * y + cell_size_y * x) / f));
	}

	/// <summary>
	/// Wires a new screen engine into the game engine and builds the three sprite prefabs: city
	/// objects and drops are anchored top-left, bubbles at bottom center.
	/// </summary>
	public static void Init(GJGameEngine _game_engine)
	{
		scr_engine = new GJIsoScreenEngine();
		game_engine = _game_engine;
		game_engine.SetScreenEngine(scr_engine);
		exSprite sprite = null;
		sprite_prefab = GJex2D.CreateEx2DSprite("IsoCityObject");
		sprite = (sprite_prefab.GetComponent(typeof(exSprite)) as exSprite);
		sprite.anchor = exPlane.Anchor.TopLeft;
		bubble_prefab = GJex2D.CreateEx2DSprite("Bubble");
		sprite = (bubble_prefab.GetComponent(typeof(exSprite)) as exSprite);
		sprite.anchor = exPlane.Anchor.BotCenter;
		sprite.useTextureOffset = false;
		dropitem_prefab = GJex2D.CreateEx2DSprite("Drop Item");
		dropitem_prefab.layer = LAYER_MOVING_ITEMS;
		sprite = (dropitem_prefab.GetComponent(typeof(exSprite)) as exSprite);
		sprite.anchor = exPlane.Anchor.TopLeft;
	}

	public static void RemoveObjOnScene(GJIsoCityObject obj)
	{
		objs_on_scene.Remove(obj);
	}

	/// <summary>
	/// Without a custom initer, the pack is loaded from GJIsoPack.RESOURCES_PATH, appended to
	/// sprite_packs and initialised. With an initer, its result is returned and is not added to
	/// sprite_packs here.
	/// </summary>
	private static GJIsoPack InitSpritePack(string resource_name)
	{
		if (RuntimeServices.EqualityOperator(sprite_pack_initer, null))
		{
			GJIsoPack pack = GJCommon.LoadResource(GJIsoPack.RESOURCES_PATH + "/" + resource_name) as GJIsoPack;
			sprite_packs.Add(pack);
			pack.Init();
			return pack;
		}
		object obj = sprite_pack_initer.Call(new object[] { resource_name });
		if (!(obj is GJIsoPack))
		{
			obj = RuntimeServices.Coerce(obj, typeof(GJIsoPack));
		}
		return (GJIsoPack)obj;
	}

	/// <summary>
	/// Copies the array into a list for the list overload.
	/// </summary>
	public static void InitSpritePacks(string[] pack_names)
	{
		List<string> list = new List<string>();
		int i = 0;
		int count = pack_names.Length;
		for (; i < count; i++)
		{
			list.Add(pack_names[i]);
		}
		InitSpritePacks(list);
	}

	/// <summary>
	/// Unloads unused assets, then appends each named pack to sprite_packs. The id cache is reset
	/// afterward so that later lookups rescan the pack list.
	/// </summary>
	public static void InitSpritePacks(List<string> pack_names)
	{
		atlas_dict = new Dictionary<string,exAtlas>();
		Resources.UnloadUnusedAssets();
		IEnumerator enumerator = UnityRuntimeServices.GetEnumerator(pack_names);
		while (enumerator.MoveNext())
		{
			object current = enumerator.Current;
			if (!(current is string))
			{
				current = RuntimeServices.Coerce(current, typeof(string));
			}
			string resource_name = (string)current;
			InitSpritePack(resource_name);
			UnityRuntimeServices.Update(enumerator, resource_name);
		}
		gj_iso_objs = new Dictionary<int,GJIsoObject>();
	}

	/// <summary>
	/// A cache hit returns at once. Otherwise packs are scanned in load order and the first object
	/// with the id is cached. A miss is logged, returns null and is not cached, so each later miss
	/// rescans every pack.
	/// </summary>
	public static GJIsoObject GetGJIsoObject(int id)
	{
		if (gj_iso_objs.ContainsKey(id))
		{
			return gj_iso_objs[id];
		}
		IEnumerator enumerator = UnityRuntimeServices.GetEnumerator(sprite_packs);
		while (enumerator.MoveNext())
		{
			object current = enumerator.Current;
			if (!(current is GJIsoPack))
			{
				current = RuntimeServices.Coerce(current, typeof(GJIsoPack));
			}
			GJIsoPack pack = (GJIsoPack)current;
			IEnumerator enumerator2 = UnityRuntimeServices.GetEnumerator(pack.objects);
			UnityRuntimeServices.Update(enumerator, pack);
			while (enumerator2.MoveNext())
			{
				object current2 = enumerator2.Current;
				if (!(current2 is GJIsoObject))
				{
					current2 = RuntimeServices.Coerce(current2, typeof(GJIsoObject));
				}
				GJIsoObject iso_obj = (GJIsoObject)current2;
				if (iso_obj.id == id)
				{
					gj_iso_objs.Add(id, iso_obj);
					UnityRuntimeServices.Update(enumerator2, iso_obj);
					return iso_obj;
				}
			}
		}
		Debug.Log(RuntimeServices.op_Addition(RuntimeServices.op_Addition("GetGJIsoObject id = ", id), " not found"));
		return null;
	}

	/// <summary>
	/// Fills the cache with every object of every pack. With duplicate ids the first in pack order
	/// wins, which is the same object GetGJIsoObject would find.
	/// </summary>
	public static void CacheAllSprites()
	{
		IEnumerator enumerator = UnityRuntimeServices.GetEnumerator(sprite_packs);
		while (enumerator.MoveNext())
		{
			object current = enumerator.Current;
			if (!(current is GJIsoPack))
			{
				current = RuntimeServices.Coerce(current, typeof(GJIsoPack));
			}
			GJIsoPack pack = (GJIsoPack)current;
			IEnumerator enumerator2 = UnityRuntimeServices.GetEnumerator(pack.objects);
			UnityRuntimeServices.Update(enumerator, pack);
			while (enumerator2.MoveNext())
			{
				object current2 = enumerator2.Current;
				if (!(current2 is GJIsoObject))
				{
					current2 = RuntimeServices.Coerce(current2, typeof(GJIsoObject));
				}
				GJIsoObject iso_obj = (GJIsoObject)current2;
				if (gj_iso_objs.ContainsKey(iso_obj.id))
				{
					continue;
				}
				gj_iso_objs.Add(iso_obj.id, iso_obj);
				UnityRuntimeServices.Update(enumerator2, iso_obj);
			}
		}
	}

	/// <summary>
	/// Returns the first pack with that name, or logs an error and returns null.
	/// </summary>
	public static GJIsoPack GetSpritePackByName(string name)
	{
		IEnumerator enumerator = UnityRuntimeServices.GetEnumerator(sprite_packs);
		while (enumerator.MoveNext())
		{
			object current = enumerator.Current;
			if (!(current is GJIsoPack))
			{
				current = RuntimeServices.Coerce(current, typeof(GJIsoPack));
			}
			GJIsoPack pack = (GJIsoPack)current;
			if (pack.pack_name == name)
			{
				return pack;
			}
		}
		Debug.LogError(RuntimeServices.op_Addition(RuntimeServices.op_Addition("GetSpritePackByName(", name), ") not found"));
		return null;
	}

	/// <summary>
	/// Loads the setup asset on first use. If loading fails it logs, returns null and tries again
	/// on the next call.
	/// </summary>
	public static GJIsoEngine GetMe()
	{
		if (_me == null)
		{
			_me = (GJCommon.LoadResource(MAIN_SETUP_RESOURCE_NAME) as GJIsoEngine);
			if (_me == null)
			{
				Debug.LogError(RuntimeServices.op_Addition(RuntimeServices.op_Addition("GJIsoEngine.GetMe(): Load resource '", MAIN_SETUP_RESOURCE_NAME), "' failed!"));
			}
		}
		return _me;
	}

	/// <summary>
	/// Ignored while a modal GUI is open. The screen point is unprojected at z = 1 into world
	/// space.
	/// </summary>
	public static void OnMouseClick(float x, float y)
	{
		if (!GJGUIEngine.IsModal())
		{
			Vector3 screen_pos = new Vector3(x, y, (float)1);
			screen_pos = Camera.main.ScreenToWorldPoint(screen_pos);
			Vector2 world_pos = new Vector2(screen_pos.x, screen_pos.y);
			List<GJIsoDropObject> drops = GetDropsUnderXY(world_pos);
			// Drops take priority: every drop under the point is clicked, and city objects are not
			// tested.
			if (drops.Count > 0)
			{
				for (int i = 0; i < drops.Count; i++)
				{
					drops[i].OnClick();
				}
			}
			else
			{
				List<GJIsoCityObject> objects = GetObjectsUnderXY(world_pos, true);
				if (objects.Count > 0)
				{
					// Exchange sort into ascending Z, so objects[0] ends up as the object with the
					// smallest Z.
					if (objects.Count > 1)
					{
						for (int j = 0; j < objects.Count; j++)
						{
							for (int k = j + 1; k < objects.Count; k++)
							{
								GJIsoCityObject co = objects[j];
								if (!(co.GetZ() <= objects[k].GetZ()))
								{
									objects[j] = objects[k];
									objects[k] = co;
								}
							}
						}
					}
					// When map_clicks_only_by_id is not -1, a click whose front object has another
					// id is dropped entirely.
					if (GJIsoMouseInput.map_clicks_only_by_id != -1 && objects[0].id != GJIsoMouseInput.map_clicks_only_by_id)
					{
						return;
					}
					Debug.Log(RuntimeServices.op_Addition("Click on object: ", objects[0].co.name));
					// The listener runs before the object's own OnPreClick.
					OnObjectClicked(objects[0]);
					objects[0].OnPreClick();
				}
				else
				{
					Debug.Log("Click on no object");
				}
			}
		}
	}

	private static void OnObjectClicked(GJIsoCityObject co)
	{
		if (!RuntimeServices.EqualityOperator(on_co_clicked_listener, null))
		{
			on_co_clicked_listener.Call(new object[] { co });
		}
	}

	public static void SetOnObjectClickedListener(ICallable listener)
	{
		on_co_clicked_listener = listener;
	}

	public static void OnObjectAddedOnScreen(GJIsoCityObject obj)
	{
		objs_on_scene.Add(obj);
	}

	public static void OnDropItemAddedOnScreen(GJIsoDropObject obj)
	{
		drop_on_scene.Add(obj);
	}

	/// <summary>
	/// Scans every object on scene. Temporarily disabled objects are always skipped; objects on
	/// non-clickable layers are skipped only when only_clickable is true. A hit on the sprite
	/// counts only on a clickable pixel, and an object hit on both its sprite and its bubble is
	/// added twice.
	/// </summary>
	public static List<GJIsoCityObject> GetObjectsUnderXY(Vector2 world_pos, bool only_clickable)
	{
		List<GJIsoCityObject> list = new List<GJIsoCityObject>();
		GJIsoCityObject co = objs_on_scene.first;
		List<GJIsoCityObject> result;
		if (RuntimeServices.EqualityOperator(co, null))
		{
			result = list;
		}
		else
		{
			while (true)
			{
				if ((only_clickable && !co.layer.clickable) || co.temporary_disabled)
				{
					if (co.next_is_null)
					{
						return list;
					}
					co = co._next;
					continue;
				}
				Rect boundingRect = co.GetBoundingRect();
				if (boundingRect.Contains(world_pos))
				{
					// Converts the world point to sprite pixel coordinates: x from the rect's left
					// edge, y flipped to count down from the top, both shifted by the trim offset.
					// Rect (100, 50, w, 40) with trim (2, 3) and point (110, 60) gives (12, 33).
					Vector2 sprite_point = new Vector2(world_pos.x - boundingRect.x + co.atlas_el0.trimRect.x, boundingRect.height - (world_pos.y - boundingRect.y) + co.atlas_el0.trimRect.y);
					if (!co.IsClickablePoint((int)sprite_point.x, (int)sprite_point.y))
					{
						if (co.next_is_null)
						{
							return list;
						}
						co = co._next;
						continue;
					}
					list.Add(co);
				}
				Rect bubbleBoundingRect = co.GetBubbleBoundingRect();
				if (bubbleBoundingRect.Contains(world_pos))
				{
					list.Add(co);
				}
				if (co.next_is_null)
				{
					break;
				}
				co = co._next;
			}
			result = list;
		}
		return result;
	}

	public static List<GJIsoCityObject> GetObjectsUnderXY(Vector2 world_pos)
	{
		return GetObjectsUnderXY(world_pos, false);
	}

	/// <summary>
	/// Matches an object when any of the four corner cells of its footprint lies in iso_rect.
	/// Rect.Contains includes the min edge and excludes the max edge, so a rect lying inside a
	/// footprint without covering a corner does not match. Disabled objects are not skipped here.
	/// </summary>
	public static List<GJIsoCityObject> GetObjectsUnderIsoRect(Rect iso_rect, bool only_clickable)
	{
		List<GJIsoCityObject> list = new List<GJIsoCityObject>();
		GJIsoCityObject co = objs_on_scene.first;
		List<GJIsoCityObject> result;
		if (RuntimeServices.EqualityOperator(co, null))
		{
			result = list;
		}
		else
		{
			while (true)
			{
				if (only_clickable && !co.layer.clickable)
				{
					if (co.next_is_null)
					{
						return list;
					}
					co = co._next;
					continue;
				}
				if (iso_rect.Contains(new Vector2(co._x, co._y)) || iso_rect.Contains(new Vector2(co._x + co.size_x - 1, co._y + co.size_y - 1)) || iso_rect.Contains(new Vector2(co._x + co.size_x - 1, co.y)) || iso_rect.Contains(new Vector2(co._x, co._y + co.size_y - 1)))
				{
					list.Add(co);
				}
				if (co.next_is_null)
				{
					break;
				}
				co = co._next;
			}
			result = list;
		}
		return result;
	}

	public static List<GJIsoCityObject> GetObjectsUnderIsoRect(Rect iso_rect)
	{
		return GetObjectsUnderIsoRect(iso_rect, false);
	}

	/// <summary>
	/// Returns every drop whose bounding rect holds the point, in drop_on_scene order.
	/// </summary>
	public static List<GJIsoDropObject> GetDropsUnderXY(Vector2 world_pos)
	{
		List<GJIsoDropObject> list = new List<GJIsoDropObject>();
		IEnumerator enumerator = UnityRuntimeServices.GetEnumerator(drop_on_scene);
		while (enumerator.MoveNext())
		{
			object current = enumerator.Current;
			if (!(current is GJIsoDropObject))
			{
				current = RuntimeServices.Coerce(current, typeof(GJIsoDropObject));
			}
			GJIsoDropObject drop = (GJIsoDropObject)current;
			if (drop.GetBoundingRect().Contains(world_pos))
			{
				list.Add(drop);
				UnityRuntimeServices.Update(enumerator, drop);
			}
		}
		return list;
	}

	public static void FastFixZCoordinate(GJIsoCityObject co)
	{
		co.SetZ((float)0);
	}

	private static void SortFast()
	{
		objs_on_scene.Sort();
	}

	/// <summary>
	/// Sorts the whole list, then recomputes Z for every layer.
	/// </summary>
	public static void Sort()
	{
		Debug.Log("Sort map");
		objs_on_scene.SortSimple();
		_SetZCoordsAfterSort();
	}

	public static void _SetZCoordsAfterSort()
	{
		_SetZCoordsAfterSort(-1);
	}

	/// <summary>
	/// Layer -1 recomputes all layers; any other value touches only objects in that layer. Objects
	/// with ignore_iso_sort keep their Z.
	/// </summary>
	public static void _SetZCoordsAfterSort(int layer)
	{
		float z = 200f;
		bool all_layers = layer == -1;
		int layer_offset = layer * 10;
		GJIsoCityObject co = objs_on_scene.first;
		int cell_height = (int)GetMe().cell_size.y;
		if (RuntimeServices.EqualityOperator(co, null))
		{
			return;
		}
		while (true)
		{
			int co_layer = co.co.layer;
			if (all_layers)
			{
				layer_offset = co_layer * 10;
			}
			if ((all_layers || co_layer == layer) && !co.ignore_iso_sort)
			{
				Vector3 position = co.spr[0].transform.position;
				// Lower sprites and larger footprints get a smaller Z, x breaks near ties, and
				// each layer step lowers Z by 10. Position (300, 120) with size_y 2, cell height
				// 10 and layer 1 gives (120 + 4000 - 20) / 100 + 0.03 + 200 - 10 = 231.03.
				z = (position.y + 4000f - (co.size_y * (float)cell_height)) / 100f + position.x / 10000f + 200f - (float)layer_offset;
				co.SetZDuringSortSmart(z);
			}
			if (co.next_is_null)
			{
				break;
			}
			co = co._next;
		}
	}

	/// <summary>
	/// Inserts after the predecessor found across all layers.
	/// </summary>
	private static void _InsertItem(GJIsoCityObject new_item, GJIsoCityObjectList map, int map_len)
	{
		map.InsertAfter(FindPrevForObject(new_item, map, map_len, -1), new_item);
	}

	/// <summary>
	/// Null map means objs_on_scene, and map_len -1 means its Count. The walk covers up to map_len
	/// nodes and stops at the first object in the layer (any layer for -1) whose footprint end cell
	/// is at or beyond the item's cell on both axes without equalling it. It then returns the node
	/// before that object. Item (3, 4) stops at an object ending at (5, 6) but not at one ending at
	/// (3, 4). Null comes back for an empty list or a stop at the first node; with no stop, the
	/// last visited node is returned.
	/// </summary>
	private static GJIsoCityObject FindPrevForObject(GJIsoCityObject new_item, GJIsoCityObjectList map, int map_len, int layer)
	{
		if (RuntimeServices.EqualityOperator(map, null))
		{
			map = objs_on_scene;
		}
		if (map_len == -1)
		{
			map_len = map.Count;
		}
		if (map_len == 0)
		{
			return null;
		}
		int item_x = (int)new_item.x;
		int item_y = (int)new_item.y;
		GJIsoCityObject co = map.first;
		int index = 0;
		GJIsoCityObject result = null;
		bool all_layers = layer == -1;
		while (true)
		{
			if (all_layers || co.co.layer == layer)
			{
				int end_x = (int)(co._x + co.size_x - 1);
				int end_y = (int)(co._y + co.size_y - 1);
				if ((item_x != end_x || item_y != end_y) && item_x <= end_x && item_y <= end_y)
				{
					return result;
				}
			}
			result = co;
			if (++index >= map_len || co.next_is_null)
			{
				break;
			}
			co = co._next;
		}
		return result;
	}

	/// <summary>
	/// Relinks one object within its own layer, then records which layer needs its Z recomputed. A
	/// second, different layer before the next Update widens this to all layers (-1). Z is applied
	/// by the next Update.
	/// </summary>
	public static void ResortSingleObject(GJIsoCityObject co)
	{
		int layer = co.co.layer;
		objs_on_scene.RemoveTemporary(co);
		objs_on_scene.InsertBackAfter(FindPrevForObject(co, null, -1, co.co.layer), co);
		was_resorted = true;
		if (need_resort_layer == -9)
		{
			need_resort_layer = layer;
		}
		else if (need_resort_layer != layer)
		{
			need_resort_layer = -1;
		}
	}

	/// <summary>
	/// Linear scan of the setup's drop types; returns null when the id is absent.
	/// </summary>
	public static GJIsoDropObjectTypeDescription GetDropObjectTypeDescriptionByID(int id)
	{
		IEnumerator enumerator = UnityRuntimeServices.GetEnumerator(GetMe().drop_item_types);
		while (enumerator.MoveNext())
		{
			object current = enumerator.Current;
			if (!(current is GJIsoDropObjectTypeDescription))
			{
				current = RuntimeServices.Coerce(current, typeof(GJIsoDropObjectTypeDescription));
			}
			GJIsoDropObjectTypeDescription description = (GJIsoDropObjectTypeDescription)current;
			if (description.id == id)
			{
				return description;
			}
		}
		return null;
	}

	/// <summary>
	/// Same scan over bubble types; returns null when the id is absent.
	/// </summary>
	public static GJIsoCOBubbleDescription GetBubbleDescriptionByID(int id)
	{
		IEnumerator enumerator = UnityRuntimeServices.GetEnumerator(GetMe().co_bubble_types);
		while (enumerator.MoveNext())
		{
			object current = enumerator.Current;
			if (!(current is GJIsoCOBubbleDescription))
			{
				current = RuntimeServices.Coerce(current, typeof(GJIsoCOBubbleDescription));
			}
			GJIsoCOBubbleDescription description = (GJIsoCOBubbleDescription)current;
			if (description.id == id)
			{
				return description;
			}
		}
		return null;
	}

	/// <summary>
	/// Same scan over layers, but a miss is logged as an error.
	/// </summary>
	public static GJIsoLayerDescription GetLayerDescriptionByID(int id)
	{
		IEnumerator enumerator = UnityRuntimeServices.GetEnumerator(GetMe().layers);
		while (enumerator.MoveNext())
		{
			object current = enumerator.Current;
			if (!(current is GJIsoLayerDescription))
			{
				current = RuntimeServices.Coerce(current, typeof(GJIsoLayerDescription));
			}
			GJIsoLayerDescription description = (GJIsoLayerDescription)current;
			if (description.id == id)
			{
				return description;
			}
		}
		Debug.LogError(RuntimeServices.op_Addition(RuntimeServices.op_Addition("GetLayerDescriptionByID(", id), ") - layer not found!"));
		return null;
	}

	/// <summary>
	/// Hints and progress bars get dy negated, while particles get it unchanged; the particle area
	/// is then recomputed from the camera.
	/// </summary>
	public static void OnChangedCameraOffset(float dx, float dy)
	{
		CityObjectHint.Move(dx, 0f - dy);
		ProgressBar.OnChangedCameraOffset(dx, 0f - dy);
		GJParticleSystem.OnCameraOffset(dx, dy);
		CalculateParticlesActiveArea();
	}

	/// <summary>
	/// Divides each drop's world position by dzoom and rounds it, so a drop at (200, -50) with
	/// dzoom 2 moves to (100, -25). Progress bars and bubbled objects are updated afterward.
	/// </summary>
	public static void OnChangedCameraZoom(float dzoom)
	{
		IEnumerator enumerator = UnityRuntimeServices.GetEnumerator(drop_on_scene);
		while (enumerator.MoveNext())
		{
			object current = enumerator.Current;
			if (!(current is GJIsoDropObject))
			{
				current = RuntimeServices.Coerce(current, typeof(GJIsoDropObject));
			}
			GJIsoDropObject drop = (GJIsoDropObject)current;
			float new_x = Mathf.Round(drop.spr.transform.position.x / dzoom);
			Vector3 position = drop.spr.transform.position;
			position.x = new_x;
			drop.spr.transform.position = position;
			UnityRuntimeServices.Update(enumerator, drop);
			float new_y = Mathf.Round(drop.spr.transform.position.y / dzoom);
			Vector3 position2 = drop.spr.transform.position;
			position2.y = new_y;
			drop.spr.transform.position = position2;
			UnityRuntimeServices.Update(enumerator, drop);
		}
		ProgressBar.OnChangedCameraZoom(dzoom);
		GJIsoCityObject.UpdateAllBubbledObjects();
	}

	/// <summary>
	/// Turns a GUI position into screen-centred coordinates with y pointing up. On an 800 x 600
	/// screen, element (500, 100) gives target (100, 200).
	/// </summary>
	public static void SetDropItemTargetToSceneElement(int drop_item_description_id, GJGUIElement scene_element)
	{
		GJIsoDropObjectTypeDescription description = GetDropObjectTypeDescriptionByID(drop_item_description_id);
		description.target.x = scene_element.x - GJGUIEngine.screen_width / 2;
		description.target.y = -(scene_element.y - GJGUIEngine.screen_height / 2);
	}

	/// <summary>
	/// Destroys the drop's GameObject and removes the drop from drop_on_scene.
	/// </summary>
	public static void RemoveDropObject(GJIsoDropObject d)
	{
		UnityEngine.Object.Destroy(d.go);
		drop_on_scene.Remove(d);
	}

	/// <summary>
	/// Returns the live cache itself, so changes made by callers affect later lookups.
	/// </summary>
	public static Dictionary<int,GJIsoObject> GetIsoObjectsCollection()
	{
		return gj_iso_objs;
	}

	public static float GetZoomFactor()
	{
		return zoom_factor;
	}

	/// <summary>
	/// Sets the zoom without clamping. Orthographic size is half the view height, so zoom 1 shows
	/// one world unit per screen pixel and a larger zoom shows more of the map.
	/// </summary>
	public static void SetZoomFactorNoCheck(float z)
	{
		zoom_factor = z;
		Camera.main.orthographicSize = GJGUIEngine.screen_height / 2 * zoom_factor;
	}

	/// <summary>
	/// Clamps to [MIN_ZOOM, MAX_ZOOM], then snaps values within 0.05 of 1 to exactly 1: 2 becomes
	/// 1.5, and 0.96 becomes 1.
	/// </summary>
	public static void SetZoomFactor(float z)
	{
		if (z > MAX_ZOOM)
		{
			z = MAX_ZOOM;
		}
		if (z < MIN_ZOOM)
		{
			z = MIN_ZOOM;
		}
		if (Mathf.Abs(1f - z) < 0.05f)
		{
			z = (float)1;
		}
		zoom_factor = z;
		Camera.main.orthographicSize = GJGUIEngine.screen_height / 2 * zoom_factor;
		Debug.Log(RuntimeServices.op_Addition(RuntimeServices.op_Addition("SetZoomFactor(", zoom_factor), ")"));
	}

	/// <summary>
	/// Visible world rectangle at the current camera position and zoom, widened by 100 units on
	/// each side.
	/// </summary>
	private static void CalculateParticlesActiveArea()
	{
		particles_active_area = new Vector4(Camera.main.transform.position.x - GJGUIEngine.screen_width / 2 * zoom_factor - 100f, Camera.main.transform.position.y - GJGUIEngine.screen_height / 2 * zoom_factor - 100f, Camera.main.transform.position.x + GJGUIEngine.screen_width / 2 * zoom_factor + 100f, Camera.main.transform.position.y + GJGUIEngine.screen_height / 2 * zoom_factor + 100f);
	}

	/// <summary>
	/// State changes only when a particle crosses the area edge. Particles leaving the area are
	/// hidden, and their emitters are cleared and stopped. Particles re-entering get their emitter
	/// re-enabled with one Emit burst and are shown again.
	/// </summary>
	public static void HideInactiveParticles()
	{
		for (int i = particles.Count - 1; i >= 0; i--)
		{
			GameObject particle = particles[i];
			Vector3 position = particle.transform.position;
			if (position.x < particles_active_area.x || position.y < particles_active_area.y || position.x > particles_active_area.z || position.y > particles_active_area.w)
			{
				if (particle.renderer.enabled)
				{
					particle.renderer.enabled = false;
					if (particle.particleEmitter != null)
					{
						particle.particleEmitter.ClearParticles();
						particle.particleEmitter.emit = false;
						particle.particleEmitter.enabled = false;
					}
				}
			}
			else if (!particle.renderer.enabled)
			{
				if (particle.particleEmitter != null)
				{
					particle.particleEmitter.enabled = true;
					particle.particleEmitter.Emit();
				}
				particle.renderer.enabled = true;
			}
		}
	}

	/// <summary>
	/// Returns the ratio actually applied after clamping: zoom 1.4 times 1.2 clamps to 1.5, which
	/// returns about 1.071.
	/// </summary>
	public static float MultiplyZoomFactorBy(float multiplier)
	{
		float prev_zoom = zoom_factor;
		SetZoomFactor(zoom_factor * multiplier);
		return zoom_factor / prev_zoom;
	}

	/// <summary>
	/// Orders descending by layer, then y, then x, through one combined key. It never returns 0;
	/// equal keys give -1.
	/// </summary>
	protected static int CompareObjectsByPosWithLayer(GJIsoCityObject a, GJIsoCityObject b)
	{
		return (a.y * 50000f + a.x + 10000000f * (float)a.co.layer >= b.y * 50000f + b.x + 10000000f * (float)b.co.layer) ? -1 : 1;
	}

	/// <summary>
	/// Orders descending by iso screen y, then iso x; it never returns 0.
	/// </summary>
	protected static int CompareObjectsByIsoPos(GJIsoCityObject a, GJIsoCityObject b)
	{
		Vector2 isoCoords = GetMe().GetIsoCoords(a.x, a.y);
		Vector2 isoCoords2 = GetMe().GetIsoCoords(b.x, b.y);
		return (isoCoords.y * 100000f + isoCoords.x >= isoCoords2.y * 100000f + isoCoords2.x) ? -1 : 1;
	}

	/// <summary>
	/// Applies any pending Z recalculation once, then resets the pending flags.
	/// </summary>
	public static void Update()
	{
		if (was_resorted)
		{
			_SetZCoordsAfterSort(need_resort_layer);
			was_resorted = false;
			need_resort_layer = -9;
		}
	}

	/// <summary>
	/// Acts only on a change. Entering the mode remembers the bubble state, hides bubbles, fills
	/// the grid map and shows the build grid. Leaving it restores bubbles only if they were on
	/// before and hides the grid.
	/// </summary>
	public static void SetInvisibleHousesMode(bool invis)
	{
		if (invis != _invisible_houses_mode)
		{
			_invisible_houses_mode = invis;
			if (invis)
			{
				prev_bubbles_visible = GJIsoCityObject.bubbles_enabled;
				MainGame.HideAllBubbles();
				MainGame.player.GetCurrentMap().FillGridMap();
				BuildGrid.Show();
			}
			else
			{
				if (prev_bubbles_visible)
				{
					MainGame.ShowAllBubbles();
				}
				BuildGrid.Hide();
			}
		}
	}
}
