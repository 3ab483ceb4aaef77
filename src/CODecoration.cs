/*
 * A city object that reads its radius and bonus from its data and keeps a list of linked city
 * objects. It can label each linked object with that object's income bonus, and its saved code is
 * always "1".
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class CODecoration : CityObject
{
	public List<CityObject> linked_object;
	
	public virtual int radius
	{
		get
		{
			return data.decor_rad;
		}
	}
	
	public virtual int bonus
	{
		get
		{
			return data.decor_profit;
		}
	}
	
	public CODecoration()
	{
		linked_object = new List<CityObject>();
		
		List<int> t = new List<int>();
		// Passes the type codes this object allows to InitGETypes.
		t.Add( GEOT.T_CO_REMOVE );
		t.Add( GEOT.T_CO_TO_INVENTORY );
		t.Add( GEOT.T_CO_MOVE );
		InitGETypes( t );
	}
	
	
	public virtual void ShowLinkedObjBonus()
	{
		foreach( CityObject cur_obj in linked_object )
		{
			// For example, an income_bonus of 15 shows as "+15%".
			cur_obj.SetText( "+" + cur_obj.income_bonus + "%" );
		}
	}
	
	public override string ToObjGJCode()
	{
		return "1";
	}
	
	public override void FromObjGJCode( string s )
	{
		
	}
}
