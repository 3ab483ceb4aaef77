/*
 * A city object with its text label turned off that allows five type codes and saves as an empty
 * code string.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class CODummy : CityObject
{
	public CODummy()
	{
		List<int> t = new List<int>();
		t.Add( GEOT.T_CO_REMOVE );
		t.Add( GEOT.T_CO_TO_INVENTORY );
		t.Add( GEOT.T_CO_CHARM );
		t.Add( GEOT.T_CO_MOVE );
		t.Add( GEOT.T_CO_SHOW_HINT );
		InitGETypes( t );
	}
	
	protected override void OnPreInit() 
	{
		base.OnPreInit();
		// Set after base.OnPreInit, so this value replaces whatever the base assigned.
		need_text = false;
	}
	
	public override string ToObjGJCode()
	{
		return string.Empty;
	}
	
	public override void FromObjGJCode( string s )
	{
		
	}
}
