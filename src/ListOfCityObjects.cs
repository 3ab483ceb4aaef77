/*
 * Holds the city's objects and serializes them as their ToGJCode strings joined by "|" and ending
 * in "#". The string is cached and rebuilt only when dirty, so SetDirty must be called after any
 * change to objs or to an object's data.
 */
using System;
using System.Text;
using System.Collections.Generic;

[System.Serializable]
public class ListOfCityObjects
{
	public List<CityObject> objs;
	bool dirty;
	StringBuilder sb;
	public ListOfCityObjects()
	{
		objs = new List<CityObject>();
		dirty = true;
		sb = new StringBuilder();
	}	
	
	/// <summary>
	/// Two objects a and b give "a|b#", and an empty list gives "#". A clean cache returns the last
	/// built string.
	/// </summary>
	public virtual string ToGJCode()
	{
		if(!dirty)
		{
			return sb.ToString();
		}
		
		// rebuild string
			
		sb = new StringBuilder();			
		bool first_object=true;
		
		foreach(CityObject obj in objs) 
		{
			// The separator goes before every object except the first, so the string has no
			// leading or trailing "|".
			if(!first_object)
			{
				sb.Append( "|" );
			}
			sb.Append( obj.ToGJCode() );
			first_object=false;
		}
		
		sb.Append("#");		
		dirty=false;
		
		return sb.ToString();
	}
	
	// update all availability fields
	public virtual void RefreshAvailabilityCache()
		{
			// Stores each object's current IsObjectAvailable result in is_object_available; the
			// dirty flag is not affected.
			foreach(CityObject obj in objs) 
				{
					// current object	
					obj.is_object_available = obj.IsObjectAvailable();					
				}
		}
	
	public virtual void SetDirty()
	{
		dirty=true;
	}	
}
