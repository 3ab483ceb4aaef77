using System;
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class GJIsoCityObjectList {
	
	public List<GJIsoCityObject> objs;
	
	bool empty;
	
	int _count;
	public GJIsoCityObject first;
	public GJIsoCityObject last;

	public GJIsoCityObjectList ()
	{
		objs = new List<GJIsoCityObject>();
		empty = true;
	}

	public virtual void Add( GJIsoCityObject obj )
	{
		if ( !empty )
		{
			// The tail of the chain, which walkers relink without touching objs.
			obj.prev = last;
			last.next = obj;
		}
		else
		{
			obj.prev = null;
		}
		objs.Add(obj);
		obj.next = null;
		_count++;
		if ( empty ) first = obj;
		empty = false;
		last = obj;
	}


	/// <summary>
	/// Relinks an object into the chain without touching objs or _count; a null after_obj puts it
	/// at the head.
	/// </summary>
	public virtual void InsertBackAfter ( GJIsoCityObject after_obj, GJIsoCityObject returning_obj ) 
	{
		if ( after_obj == null )
		{
			returning_obj.next = first;
			if ( first != null ) first.prev = returning_obj;
			first = returning_obj;
			returning_obj.prev = null;
		}
		else
		{
			returning_obj.prev = after_obj;
			returning_obj.next = after_obj._next;
			after_obj.next = returning_obj;
			if ( !returning_obj.next_is_null ) returning_obj._next.prev = returning_obj;
		}
		// Any object inserted with no successor becomes the new tail, including when the chain was
		// empty.
		if ( returning_obj.next_is_null ) last = returning_obj;
	}

	public virtual void InsertAfter( GJIsoCityObject after_obj, GJIsoCityObject obj )
	{
		InsertBackAfter ( after_obj, obj );
		_count++;
		empty = false;
		objs.Add(obj);
	}
	
		
	
	/// <summary>
	/// Unlinks from the chain only, so the object stays in objs and Count, and can be put back with
	/// InsertBackAfter.
	/// </summary>
	public virtual void RemoveTemporary(GJIsoCityObject obj)
	{
		if ( obj.prev_is_null ) first = obj._next;
		else obj._prev.next = obj._next;
		if ( obj.next_is_null ) last = obj._prev;
		else obj._next.prev = obj._prev;
		
		// Clearing both links keeps a detached object from pointing back into the chain.
		obj.next = obj.prev = null;
	}


	public virtual void Remove(GJIsoCityObject obj)
	{
		// Count drops even when obj was not in objs, so only pass objects that were added.
		objs.Remove(obj);
		_count--;
		empty = _count == 0;
		
		RemoveTemporary ( obj );
	}

	public virtual void SortSimple()
	{
		objs.Sort( CompareObjectsSimple );
		SyncronizeLinks ();
	}

	/// <summary>
	/// Sorts objs only, so the linked chain keeps its old order afterwards.
	/// </summary>
	public virtual void Sort ()
	{
		objs.Sort( CompareObjectsByPos );
	}

	void SyncronizeLinks ()
	{
		// Checking _count before refreshing it from objs means a list that _count calls empty is
		// never relinked.
		if ( _count == 0 ) return;

		_count = objs.Count;
		GJIsoCityObject prev_obj = null;
		GJIsoCityObject obj = objs[0];
		bool go = true;
		int i = 0;
		while ( true )
		{
			GJIsoCityObject cur = obj;
			cur.prev = prev_obj;
			i++;
			if ( i >= _count ) { obj = null; go = false; }
			else obj = objs[i];
			cur.next = obj;
			prev_obj = cur;
			if ( !go ) break;
		}
		first = objs[0];
		last = objs[objs.Count - 1];
	}


	
	static int CompareObjectsSimple ( GJIsoCityObject a, GJIsoCityObject b )
	{
		// Primary key is the diagonal depth x + y + size_x truncated to int, so objects on the
		// same diagonal tie and fall back to y - x; equal keys compare equal, as List.Sort needs.
		int x = (int)(a._y + a._x + a.size_x);
		int y = (int)(b._y + b._x + b.size_x);
		if ( x != y ) return ( x <= y ) ? -1 : 1;
		return Math.Sign( (a._y - a._x) - (b._y - b._x) );
	}
	
	static int CompareObjectsByPos ( GJIsoCityObject a, GJIsoCityObject b )
	{
		// Descending; equal keys compare equal, as List.Sort needs. y dominates x because x is
		// assumed far below 500000.
		return Math.Sign( (b._y * 500000 + b._x) - (a._y * 500000 + a._x) );
	}


	public virtual int Count
	{
		get { return _count; }
	}
	
};
