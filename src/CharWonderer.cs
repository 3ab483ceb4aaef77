/*
 * A wandering walker that prefers roads and mostly keeps its heading, turning only when blocked or
 * by chance. After a random number of tiles it picks one of its linked houses, looks for a free
 * tile beside it and walks there with StartWalkToAndDie. It fades out when no house, tile or path
 * is found. When the fade-out ends, it lowers its character count and removes itself from the map.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class CharWonderer : CharWalker
{
	[System.NonSerialized]
	public static int OBJ_ID = 60000;
	
	protected int char_total_dist;
	
	[System.NonSerialized]
	private static int CHAR_LIFE_DIST = 25;
	[System.NonSerialized]
	private static int CHANCE_GO_FORWARD = 90;
	[System.NonSerialized]
	private static int CHANCE_GO_ON_ROAD = 95;
	
	protected override void DoAfterConstruct()
	{
		// Called from the base constructor, so time_to_idle is set before this constructor body
		// runs.
		time_to_idle = 5;
	}
	
	public CharWonderer( int variant ) : base()
	{
		id = variant;
		List<int> t = new List<int>();
		t.Add( GEOT.T_CHAR_WONDERER );
		InitGETypes( t );

		size_x = size_y = 1;
		// The random float lies in 17.5..32.5, and the cast truncates it to 17..32 tiles.
		char_total_dist = (int)Random.Range( CHAR_LIFE_DIST * 0.7f, CHAR_LIFE_DIST * 1.3f );
		
		// Speed is looked up in the walking-char data by OBJ_ID plus the variant.
		WalkingCharData chardata = MainGame.game_data.GetWalkingChar( OBJ_ID + id );
		CHAR_MOVE_PIX = chardata.speed;
	}
	
	protected override void OnMovedToOtherTile()
	{
		// While heading home, each tile only advances the path.
		if(state == STATE_WALKING_TO_DEST)
		{
			MoveByPath();
		}
		else
		{
			GJIsoEngine.ResortSingleObject( this );
			
			if(CheckIdleState())
			{
				return;
			}
			
			// A roll of 71 to 99 (29%) rotates the walker, clockwise on 51 to 99 and otherwise
			// counter-clockwise.
			if( Random.Range( 0, 100 ) > 70 )
			{
				if( Random.Range( 0, 100 ) > 50 )
				{
					RotateCW();
				}
				else
				{
					RotateCCW();
				}
			}
			
			PlayerMap map = MainGame.player.GetCurrentMap();

			bool cur_is_road = map.IsRoadAt( (int)x, (int)y );
			
			// Checks the tiles ahead, right (+1), left (-1) and behind (+2) relative to the
			// heading after any random rotation.
			Vector2 offs = GJIsoMovingChar.GetIsometricDirVector( _direction );
			bool main_free = map.IsFreeToWalk( (int)(x + offs.x), (int)(y + offs.y) );
			bool main_is_road = map.IsRoadAt( (int)(x + offs.x), (int)(y + offs.y) );
			
			offs = GJIsoMovingChar.GetIsometricDirVector( _direction + 1 );
			bool right_free = map.IsFreeToWalk( (int)(x + offs.x), (int)(y + offs.y) );
			bool right_is_road = map.IsRoadAt( (int)(x + offs.x), (int)(y + offs.y) );
			
			offs = GJIsoMovingChar.GetIsometricDirVector( _direction - 1 );
			bool left_free = map.IsFreeToWalk( (int)(x + offs.x), (int)(y + offs.y) );
			bool left_is_road = map.IsRoadAt( (int)(x + offs.x), (int)(y + offs.y) );
			
			offs = GJIsoMovingChar.GetIsometricDirVector( _direction + 2 );
			bool back_free = map.IsFreeToWalk( (int)(x + offs.x), (int)(y + offs.y) );
			bool back_is_road = map.IsRoadAt( (int)(x + offs.x), (int)(y + offs.y) );
			
			// The loop body runs once. Break ends it after setting a new direction, and return
			// keeps the current one.
			while(true)
			{
				if( main_free && !left_free && !right_free ) // free only forward
				{
					return;
				}
				
				if(!main_free)
				{
					if(left_free && !right_free) // Forced turn
					{
						direction -= 1;
						break;
					}
				}

				if(!main_free && !left_free)
				{
					if( right_free ) // Forced turn
					{
						direction += 1;
						break;
					}
				}
				
				// A dead end on three sides turns the walker back if the tile behind is free.
				if(!main_free && !left_free && !right_free)
				{
					if( back_free ) // Forced turn
					{
						direction -= 2;
						break;
					}
				}
				
				// Normal walking behaviour
				List<int> dirs = new List<int>();
				
				// On a road, with 95% odds, only road neighbours are candidates, and a road ahead
				// is kept outright on a roll of 91 to 99.
				if( cur_is_road && Random.Range( 0, 100 ) < CHANCE_GO_ON_ROAD )
				{
					if( main_is_road && Random.Range( 0, 100 ) > CHANCE_GO_FORWARD )
					{
						return;
					}
					
					if( main_is_road ) dirs.Add( direction );
					if( left_is_road ) dirs.Add( direction - 1 );
					if( right_is_road ) dirs.Add( direction + 1 );
				}
				
				// If there are no road candidates, any free neighbour is used.
				if( dirs.Count == 0 ) 
				{
					if( main_free ) dirs.Add( direction );
					if( left_free ) dirs.Add( direction - 1 );
					if( right_free ) dirs.Add( direction + 1 );
				}
				
				// Even when candidates exist, a free tile ahead is kept 90% of the time.
				if( main_free && Random.Range( 0, 100 ) < CHANCE_GO_FORWARD ) // Mainly go forward
				{
					return;
				}
				
				if( dirs.Count == 0 )
				{
					return;
				}

				// Picks uniformly; the 0.001 keeps the float below Count. The setter wraps values
				// such as -1 to 3.
				direction = dirs[ (int)Mathf.Floor(Random.Range( 0, dirs.Count - 0.001f)) ];
						
				break;
			}
		}
	}
	
	protected override void OnFadeOutDone()
	{
		Destroy();
	}
	
	protected virtual void StartWalkingHome()
	{
		UnityScript.Lang.Array houses = null;
		
		try
		{
			houses = WalkingChars.char_id_to_house_cop[ id - OBJ_ID ];
		}
		catch(System.Exception e)
		{
			Debug.LogError("Error for id: " + id + "\n" + e);
		}
		// A missing list, an empty list or a lookup exception all lead to fading out.
		if( houses == null || houses.length == 0 )
		{
			Debug.LogWarning("No destination house for char #" + id);
			FadeOut();
			return;
		}
		
		COPopHouse co_home = (COPopHouse)houses[ (int)Mathf.Floor( Random.Range( 0, houses.length - 0.001f ) ) ];
		PlayerMap map = MainGame.player.GetCurrentMap();
		
		int dest_x = 0, dest_y = 0;
		bool found = false;
		
		// Tries the sides in order x+size_x, y+size_y, x-1 and y-1, and the first free tile wins.
		// For a 2x3 house at (10,20), it first tries (12,20) and (12,21).
		while(true)
		{
			// X + len - go to the NW from the front door
			
			for( int i = 0; i < co_home.size_x; i ++ )
			{
				dest_x = (int)(co_home.x + co_home.size_x);
				dest_y = (int)(co_home.y + i);
				
				if( map.IsFreeToWalk( dest_x , dest_y ) )
				{
					found = true;
					break;
				}
			}
			
			if( found ) break;

			// Y + len = go to the NE from the front door
			
			for( int i = 0; i < co_home.size_y; i ++ )
			{
				dest_x = (int)(co_home.x + i);
				dest_y = (int)(co_home.y + co_home.size_y);
				
				if( map.IsFreeToWalk( dest_x , dest_y ) )
				{
					found = true;
					break;
				}
			}
			
			if( found ) break;

			// X - 1 - go to the SW from the front door
			
			for( int i = 0; i < co_home.size_x; i ++ )
			{
				dest_x = (int)(co_home.x - 1);
				dest_y = (int)(co_home.y + i);
				
				if( map.IsFreeToWalk( dest_x , dest_y ) )
				{
					found = true;
					break;
				}
			}
			
			if( found ) break;

			// Y - 1 - go to the SE from the front door

			for( int i = 0; i < co_home.size_y; i ++ )
			{
				dest_x = (int)(co_home.x + i);
				dest_y = (int)(co_home.y - 1);
				
				if( map.IsFreeToWalk( dest_x , dest_y ) )
				{
					found = true;
					break;
				}
			}
			
			if( found ) break;
			
			Debug.LogWarning("Area around home CO (#" + co_home.id + ") is busy");
			break;
		}

		// Cleared so the check below catches both a missing free tile and a failed path search.
		r_path = null;
		
		if( found ) StartWalkToAndDie( dest_x , dest_y );
		
		if(r_path == null)
		{
			FadeOut();
		}
	}
	
	protected override void OnTotalWalkedTilesChanged()
	{
		// Only runs in the normal state, so walking home or fading does not restart the trip.
		if( total_path >= char_total_dist && state == STATE_NORMAL ) 
		{
			StartWalkingHome();
		}
	}
	
	protected virtual void Destroy()
	{
		// Lowers the live count for this character kind before removing the walker from the map.
		WalkingChars.total_chars[ id - OBJ_ID ] --;
		
		MainGame.player.GetCurrentMap().RemoveObject( this );
	}

	protected override void OnAwake()
	{
		// Sets the starting heading before base.OnAwake runs.
		direction = GJIsoMovingChar.DIR_DL;
		base.OnAwake();
	}
}
