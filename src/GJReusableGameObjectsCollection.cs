/*
 * Holds one prefab's pool as parallel lists: objs[i] is the object in slot i, ids[i] is its live
 * id or -1, and free_idxs lists the free slots.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


[Serializable()]
class GJReusableGameObjectsCollection 
{
	public List<GameObject> objs;
	public List<int> ids;
	public Stack<int> free_idxs;
	
	public GJReusableGameObjectsCollection() 
	{
		objs = new List<UnityEngine.GameObject>();
		ids = new List<int>();
		free_idxs = new Stack<int>();
	}
	
	public virtual bool has_free { get { return this.free_idxs.Count != 0  ; } }
}
