/*
 * A walker that paces near its linked city object, sometimes stops to hammer, and drives that
 * object's build-phase animation. OnUpdate suspends walking while the hammer timer runs. Each tile
 * step steers the builder back inside its radius or may start hammering. Otherwise it plays a
 * transition on the object whenever its phase name changes and kills the character once the build
 * is ready.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class CharBuilder : CharWalker
{
	[System.NonSerialized]
	public static int OBJ_ID = 60001;
	public int radius = 3;
	[System.NonSerialized]
	protected static float HAMMER_TIME = 2.5f;
	protected float hammering_time = 0;
	private bool prev_dir_right = true;
	private string build_anim_phase = "build_0";
	
	public override void SetZDuringSort( float z )
	{
		// Z is left unchanged during sorting.
		return;
	}
	
	public CharBuilder() : base()
	{
		List<int> t = new List<int>();
		t.Add( GEOT.T_CHAR_BUILDER );
		InitGETypes( t );
		CHAR_MOVE_PIX = 0.8f;
	}
	
	public override void OnUpdate( float time_elapsed )
	{
		if( hammering_time > 0 )
		{
			hammering_time -= time_elapsed;
			if( hammering_time <= 0 )
			{
				// Adding zero reassigns the same direction through the setter, which restarts the
				// walk animation after hammering.
				direction += 0;
			}
		} 
		else
		{
			base.OnUpdate( time_elapsed );
		}
	}
	
	protected override void OnAwake()
	{
		direction = GJIsoMovingChar.DIR_UR;
		base.OnAwake();
	}


	protected override void OnMovedToOtherTile()
	{
		// With radius 3, the builder turns back once tile_dx or tile_dy reaches -2.
		if( tile_dx <= -(radius-1) ) 
		{
			direction = GJIsoMovingChar.DIR_DL;
		} 
		else if( tile_dy <= -(radius-1) )
		{
			direction = GJIsoMovingChar.DIR_DR;
		}
		else
		{	
			// At a negative offset, a roll of 71 to 99 (29%) starts hammering and returns, which
			// skips the phase check for this tile.
			if(tile_dx < 0 || tile_dy < 0) if(Random.Range(0, 100) > 70)
			{
				hammering_time = HAMMER_TIME;
				PlayAnimation( "build_ul" );
			
				flipped = direction == GJIsoMovingChar.DIR_UL || direction == GJIsoMovingChar.DIR_DR;
				return;
			}
			// At non-negative offsets it heads up-left or up-right, switching away from its
			// previous side on a roll of 0 to 80 (81%).
			if(tile_dx >=0 && tile_dy >= 0)
			{
				if (prev_dir_right)
					direction = Random.Range (0, 100) <= 80 ? GJIsoMovingChar.DIR_UL : GJIsoMovingChar.DIR_UR;
				else
					direction = Random.Range (0, 100) <= 80 ? GJIsoMovingChar.DIR_UR : GJIsoMovingChar.DIR_UL;
					
				prev_dir_right = direction == GJIsoMovingChar.DIR_UR;
			}
		}
		
		if( char_linked_co == null ) 
		{
			Debug.LogError( "CharBuilder.OnMovedToOtherTile: char_linked_co in null!" );
		} 
		else
		{
			string new_anim = char_linked_co.GetDwarfBuildPhaseName();
			if( build_anim_phase != new_anim ) 
			{
				// Plays a transition named old-new, for example "build_0-build_1", then stores the
				// new phase.
				char_linked_co.PlayAnimation( build_anim_phase + "-" + new_anim );
				build_anim_phase = new_anim;
			}
			
			if( char_linked_co.is_build_ready )
			{
				char_linked_co.KillCharacter();
			}
		}
	}
}
