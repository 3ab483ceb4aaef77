/*
 * Pools instantiated copies of prefabs so they can be hidden and handed out again instead of being
 * created and destroyed. Pools are keyed by prefab name, and each caller-supplied unique id maps
 * to the pool that holds its object while it is live. Instantiate pops a free slot or creates a
 * new object, Destroy hides the object and pushes its slot back, and AddDummyObjects pre-fills a
 * pool with hidden free slots. Passing -1 as the id, or turning off USE_REUSABLE_OBJECTS, falls
 * back to plain Unity creation and destruction.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Boo.Lang.Runtime;

[Serializable()]
public class GJReusableGameObjects 
{
	
	
	/// <summary>
	/// When false, Instantiate and Destroy bypass the pools and AddDummyObjects does nothing.
	/// </summary>
	[NonSerializedAttribute()]
	public static bool USE_REUSABLE_OBJECTS = true;
	
	[NonSerializedAttribute()]
	private static Dictionary<string,GJReusableGameObjectsCollection> lists = new Dictionary<string,GJReusableGameObjectsCollection>();
	
	/// <summary>
	/// Maps each live unique id to its pool, so Destroy can find the slot without being given the
	/// prefab.
	/// </summary>
	[NonSerializedAttribute()]
	private static Dictionary<int,GJReusableGameObjectsCollection> ids = new Dictionary<int,GJReusableGameObjectsCollection>();
	
	[NonSerializedAttribute()]
	public static int global_id_counter = 1;
	
	public static GameObject Instantiate( GameObject prefab, Vector3 pos, Vector3 rotation, int object_unique_id ) 
	{
		int obj_idx = -1;
		GameObject obj = null;
		GJReusableGameObjectsCollection pool = null;
		
		if( USE_REUSABLE_OBJECTS && object_unique_id != -1 ) 
		{
			pool = GetListByPrefab( prefab );
			if(!RuntimeServices.EqualityOperator(pool, null))
			{
				// A free slot is the index of a hidden object whose id entry is -1; the stack
				// hands out the most recently freed one first.
				if( pool.has_free == false ) obj_idx = -1; else obj_idx = pool.free_idxs.Pop();
			}
		}
		if( obj_idx == -1 ) 
		{
			obj = (GameObject) GameObject.Instantiate(prefab, pos, Quaternion.Euler(rotation) );
			if( USE_REUSABLE_OBJECTS && object_unique_id != -1 ) 
			{
				// The new object takes a fresh slot at the end, and ids and objs grow together so
				// one index names both. The id must not already be live, since Dictionary.Add
				// throws on a duplicate key.
				pool.ids.Add( object_unique_id );
				pool.objs.Add( obj );
				ids.Add( object_unique_id, pool );
			}
		} 
		else { 
			// A reused object may have been moved, rescaled or hidden, so visibility, transform,
			// scale and layer are reset to match a fresh instance.
			pool.ids[obj_idx] = object_unique_id;
			obj = pool.objs[obj_idx];
			obj.renderer.enabled = true;
			obj.transform.position = pos;
			obj.transform.rotation = Quaternion.Euler( rotation );
			obj.transform.localScale = new Vector3(1,1,1);
			obj.layer = prefab.layer;
			
			exSprite spr = (exSprite)obj.GetComponent("exSprite");
			if( spr != null ) {
				spr.ResetSprite();
				spr.color = Color.white;
				spr.Awake();
			}
			ids.Add( object_unique_id, pool );
		}
		return obj;
	}
	
	private static GJReusableGameObjectsCollection GetListByPrefab(GameObject prefab) 
	{
		GJReusableGameObjectsCollection result = null;
		try {
			// A missing key throws, and the catch creates and registers an empty pool; prefabs
			// that share a name share one pool.
			result = lists[prefab.name];
		}
		catch(Exception e)
		{
			result = new GJReusableGameObjectsCollection();
			lists.Add( prefab.name, result );
		}
		return result;
	}
	
	public static void AddDummyObjects( GameObject prefab, int count ) {
		if( !USE_REUSABLE_OBJECTS || count == 0) return;
		
		Quaternion rot = Quaternion.Euler(new Vector3(0,0,0));
		Vector3 pos = new Vector3(0,0,0);
		
		GJReusableGameObjectsCollection pool = GetListByPrefab( prefab );
		
		for( int i=0; i<count; i++ ) 
		{
			GameObject obj = (GameObject) GameObject.Instantiate(prefab, pos, rot );
			obj.renderer.enabled = false;
			pool.ids.Add( -1 );
			pool.objs.Add( obj );
			// Each dummy is hidden and its slot is marked free with id -1. For example, count 3 on
			// an empty pool pushes indices 0, 1 and 2, and the next Instantiate pops 2.
			pool.free_idxs.Push( pool.objs.Count - 1 );
		}
		
	}
	
	public static void Destroy( GameObject obj, int object_unique_id ) {
		if( !USE_REUSABLE_OBJECTS || object_unique_id == -1 ) {
			GameObject.Destroy( obj );
			return;
		}
		
		if(!ids.ContainsKey(object_unique_id))
		{
			Debug.LogWarning( "Destroy reusable object, id = " + object_unique_id + " not found." );
			return;
		}
		GJReusableGameObjectsCollection col = ids[ object_unique_id ];
		ids.Remove( object_unique_id );
		
		if( col != null ) {
			
			// IndexOf finds the slot that currently holds this id; the obj argument is not used on
			// this path.
			int obj_idx = col.ids.IndexOf( object_unique_id );
			if( obj_idx != -1) {
				
				// The slot's id is cleared, so a later Destroy of the same id finds the slot it
				// was handed out again.
				col.ids[obj_idx] = -1;
				col.free_idxs.Push( obj_idx );
				
				
				try {
					if( col.objs[obj_idx] != null ) {
						col.objs[obj_idx].renderer.enabled = false;
						exSprite spr = (exSprite)col.objs[obj_idx].GetComponent("exSprite");
						if( spr != null ) spr.Clear();
					}
				}
				catch(Exception e) { }
				return;
				
			} else {
				// An id that is registered but absent from its pool's ids is destroyed outright
				// instead of being pooled.
				try {
					GameObject.Destroy(obj);
				} catch(Exception e) { }
			
				if( ids.ContainsKey( object_unique_id ) ) ids.Remove( object_unique_id );
				
				return;
			}
		}
		
	}
}
