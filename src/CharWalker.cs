/*
 * A base walker that moves its first sprite a few pixels at a time along one of four isometric
 * directions. Its logical tile advances whenever the accumulated horizontal shift reaches a cell
 * width. OnUpdate adds time, calls DoWalk and runs the fade-in or fade-out alpha tween. Each tile
 * change calls OnMovedToOtherTile and then OnTotalWalkedTilesChanged, which subclasses override to
 * steer. StartWalkToAndDie finds a path over the map's walk grid and follows it node by node
 * through MoveByPath, then fades out when the path is used up.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[System.Serializable]
public class CharWalker : CityObject
{
	public float CHAR_MOVE_TIME = 0.05f;
	public float CHAR_MOVE_PIX = 0.5f;
	
	[System.NonSerialized]
	protected static int STATE_NORMAL = 0;
	[System.NonSerialized]
	protected static int STATE_FADE_IN = 1;
	[System.NonSerialized]
	protected static int STATE_FADE_OUT = 2;
	[System.NonSerialized]
	protected static int STATE_WALKING_TO_DEST = 3;
	
	[System.NonSerialized]
	private static int A_STAR_MAX_ITERATIONS = 200;
	[System.NonSerialized]
	protected static float FADE_IN_TIME = 1;
	
	protected virtual bool CheckIdleState()
	{
		return false;
	}
	
	public virtual int direction
	{
		get
		{
			return _direction;
		}
		set
		{
			_direction = value;
			// Wraps a single turn into 0..3, so 4 becomes 0 and -1 becomes 3.
			if(_direction > 3)
				_direction -= 4;
			else if(_direction < 0)
				_direction += 4;
				
			string anim_name = null;
			
			// Down-right and up-right reuse the left-facing animations, mirrored with flipped.
			if(_direction == GJIsoMovingChar.DIR_DL)
			{
				anim_name = "dl";
				flipped = false;
			}
			else if(_direction == GJIsoMovingChar.DIR_DR)
			{
				anim_name = "dl";
				flipped = true;
			}
			else if(_direction == GJIsoMovingChar.DIR_UL)
			{
				anim_name = "ul";
				flipped = false;
			}
			else if(_direction == GJIsoMovingChar.DIR_UR)
			{
				anim_name = "ul";
				flipped = true;
			}
			
			PlayAnimation( "walk_" + anim_name );
			flipped = flipped; // After animation
		}
	}
	protected int _direction = GJIsoMovingChar.DIR_DL;
	protected float total_dx;
	protected float total_dy;
	
	protected float elapsed;
	protected int total_path;
	protected int tile_dx;
	protected int tile_dy;
	protected int state;
	protected float fade_start_time;
	/// <summary>
	/// Holds the remaining path nodes, with one popped per tile by MoveByPath. It is null when
	/// there is no path.
	/// </summary>
	protected Stack<GJPathFinderNode> r_path;
	protected float time_to_idle = -1;
	protected float current_noidle_time;
	protected bool is_idling = false;
	
	protected virtual void DoAfterConstruct()
	{
	}
	
	public CharWalker() : base()
	{
		// Because this is a virtual call, subclass overrides run here before the subclass
		// constructor body.
		DoAfterConstruct();
	}
	
	public virtual void StartWalkToAndDie( int x, int y )
	{
		var pathfinder = new GJPathFinder( MainGame.player.GetCurrentMap().map_walk, null, 
								    PlayerMap.MAP_SIZE, PlayerMap.MAP_SIZE, 
								    PlayerMap.MAP_OFFSET_X, PlayerMap.MAP_OFFSET_Y, 0, true
								  );
		
		// The search starts from the current tile, truncated to int, and is capped at 200
		// iterations.
		pathfinder.StartNewSearch( (int)this.x, (int)this.y, x, y, A_STAR_MAX_ITERATIONS );

		r_path = pathfinder.DoSearch();
		// When no path is found, state is left as it was and r_path stays null, which callers
		// check.
		if( r_path == null ) 
		{
			Debug.LogWarning( "Char #" + id + " couldn't find a path home :(" );
		} 
		else
		{
			state = STATE_WALKING_TO_DEST;
			MoveByPath();
		}
	}
	
	protected virtual bool DoWalk()
	{
		// With no sprite nothing moves, but elapsed keeps growing in OnUpdate.
		if( spr == null || spr.Count == 0 ) return false;
		
		bool move_done = false;
		
		// Turns accumulated time into whole steps: with CHAR_MOVE_TIME 0.05 and elapsed 0.12, dpix
		// is 2 and 0.02 s carries over.
		int dpix = (int)(Mathf.Floor( elapsed / CHAR_MOVE_TIME ));
		if( dpix > 0 )
		{
			Vector2 v = GJIsoMovingChar.GetScreenDirVector( _direction ) * dpix;
			Vector2 d = GJIsoMovingChar.GetIsometricDirVector( _direction );
			
			spr[0].transform.position = new Vector3( spr[0].transform.position.x + v.x * CHAR_MOVE_PIX, spr[0].transform.position.y,  spr[0].transform.position.z );
			spr[0].transform.position = new Vector3( spr[0].transform.position.x, spr[0].transform.position.y + v.y * CHAR_MOVE_PIX,  spr[0].transform.position.z );
			
			total_dx += v.x * CHAR_MOVE_PIX;
			total_dy += v.y * CHAR_MOVE_PIX;
			
			// Only the horizontal offset decides a tile change. Once it reaches cell_size.x, the
			// logical position moves one tile along the isometric vector and both offsets reset.
			if( Mathf.Floor( Mathf.Abs( total_dx ) ) >= GJIsoEngine.GetMe().cell_size.x ) 
			{
				MoveBy( d.x, d.y );
				
				tile_dx += (int)d.x;
				tile_dy += (int)d.y ; 
				
				total_dx = total_dy = 0;
				
				move_done = true;
				
				// OnMovedToOtherTile runs before total_path is incremented, so the hook still sees
				// the old count.
				OnMovedToOtherTile();
				
				total_path ++;
				
				OnTotalWalkedTilesChanged();
			}
			
			elapsed -= CHAR_MOVE_TIME * dpix;
		}
		
		return move_done;
	}
	
	protected virtual void OnTotalWalkedTilesChanged()
	{
		
	}
	
	public virtual void RotateCW()
	{
		// Steps _direction and then reassigns it through the setter, so the walk animation and
		// flip are refreshed.
		_direction ++;
		if(_direction > 3) _direction = 0;
		
		direction = _direction;
	}
	
	public virtual void RotateCCW()
	{
		_direction --;
		if(_direction < 0) _direction = 3;
		
		direction = _direction;
	}
	
	protected virtual void OnMovedToOtherTile()
	{
		RotateCW();
	}
	
	protected virtual void OnFadeInDone()
	{
	}
	
	protected virtual void OnFadeOutDone()
	{
	}
	
	public virtual void FadeIn()
	{
		state = STATE_FADE_IN;
		fade_start_time = GJCommon.ticks_in_seconds;
		alpha = 0;
	}
	
	public virtual void FadeOut()
	{
		state = STATE_FADE_OUT;
		fade_start_time = GJCommon.ticks_in_seconds;
	}
	
	protected virtual void MoveByPath()
	{
		if( r_path.Count == 0 ) 
		{
			Debug.Log("Reached destination");
			FadeOut();
		}
		else
		{
			// The direction toward the next node comes from its offset. A node equal to the
			// current tile is skipped by recursion while more remain, and any other offset only
			// logs a warning.
			GJPathFinderNode node = r_path.Pop();
			if( x == node.x &&   y + 1 == node.y ) direction = GJIsoMovingChar.DIR_DR;
			else if( x == node.x &&   y - 1 == node.y ) direction = GJIsoMovingChar.DIR_UL;
			else if( x + 1 == node.x &&   y == node.y ) direction = GJIsoMovingChar.DIR_DL;
			else if( x - 1 == node.x &&   y == node.y ) direction = GJIsoMovingChar.DIR_UR;
			else if( x == node.x &&   y == node.y && r_path.Count > 0 ) 
			{
				MoveByPath();
			} 
			else 
			{
				Debug.LogWarning( "Something wrong in char path #" + id );
			}
		}
	}
	
	public virtual void OnUpdate( float time_elapsed )
	{
		elapsed += time_elapsed;
		
		// While idling, elapsed still grows and is consumed by the next DoWalk.
		if(is_idling)
			return;
		
		DoWalk();
		
		if(state == STATE_FADE_IN || state == STATE_FADE_OUT)
		{
			float delta = GJCommon.ticks_in_seconds - fade_start_time;
			// Eases alpha from 0 to 1 on fade in, or from 1 to 0 on fade out, with
			// delta/FADE_IN_TIME as progress.
			alpha = GJTween.GetEasedParameter( GJTween.TWEEN_EASE_OUT, 2, 
			                                   state==STATE_FADE_IN?0:1 ,
			                                   state==STATE_FADE_IN?1:0, delta/FADE_IN_TIME );
			
			if( delta >= FADE_IN_TIME ) 
			{
				// State is reset before the callback, so the callback can start a new fade or
				// walk.
				int prevstate = state;
				state = STATE_NORMAL;
				
				if(prevstate == STATE_FADE_IN)
					OnFadeInDone();
				else
					OnFadeOutDone();
			}
		}
	}
}
