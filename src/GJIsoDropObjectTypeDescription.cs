/*
 * Describes one drop item type: its sprite name, id, and GUI fly target.
 */
using UnityEngine;

[System.Serializable]
public class GJIsoDropObjectTypeDescription
{
	public string spr_name;
	public int id;
	public Vector2 target;
	
	public GJIsoDropObjectTypeDescription ()
	{
		target = new Vector2 ( 0, 0 );
	}
}
