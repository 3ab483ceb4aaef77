/*
 * Repositions sprites after a move: city objects use iso coordinates computed from their negated,
 * swapped position (-y, -x), drop objects use their raw x and y, and other objects are left alone.
 */
using UnityEngine;
using System;

[System.Serializable]
public class GJIsoScreenEngine : GJScreenEngine
{
	public GJIsoScreenEngine() { }

	public override void OnGameObjectMoved( GJGameObject obj, float old_x, float old_y )
	{
		GJIsoCityObject build_obj = obj as GJIsoCityObject;

		if( build_obj != null )
		{
			build_obj.MoveSprite( GJIsoEngine.GetMe().GetIsoCoords( -build_obj.y, -build_obj.x ) );
		}
		else
		{
			GJIsoDropObject drop_obj = obj as GJIsoDropObject;
			if( drop_obj != null )
				drop_obj.MoveSprite( drop_obj.x, drop_obj.y );
		}
	}
}
