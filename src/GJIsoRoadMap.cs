using UnityEngine;
using System;

[System.Serializable]
public class GJIsoRoadMap
{
	public byte[,] map_road;
	private int map_size;
	
	/// <summary>
	/// Coordinates passed to every method are shifted by the map offsets before indexing, so
	/// callers use map-relative positions.
	/// </summary>
	public GJIsoRoadMap( int size)
	{
		map_road = ( byte[,] ) Array.CreateInstance( typeof( byte ), size, size );
		map_size = size;
	}

	public virtual bool IsRoad( int x, int y )
	{
		return map_road[x + PlayerMap.MAP_OFFSET_X, y + PlayerMap.MAP_OFFSET_Y] != 0;
	}

	/// <summary>
	/// True for values 1 and 3 but false for 2.
	/// </summary>
	public virtual bool IsOldRoad( int x, int y )
	{
		bool b = map_road[x + PlayerMap.MAP_OFFSET_X, y + PlayerMap.MAP_OFFSET_Y] > 0;
		if( b )
			b &= map_road[x + PlayerMap.MAP_OFFSET_X, y + PlayerMap.MAP_OFFSET_Y] != 2;
		return b;
	}

	public virtual byte GetRoadVal( int x, int y )
	{
		return map_road[x + PlayerMap.MAP_OFFSET_X, y + PlayerMap.MAP_OFFSET_Y];
	}
	
	public virtual void ClearMap()
	{
		map_road = ( byte[,] ) Array.CreateInstance( typeof( byte ), map_size, map_size );
	}
	
	/// <summary>
	/// Adds rather than assigns, so values stack: an old road (2) written on a new road (1) becomes
	/// 3.
	/// </summary>
	public virtual void SetRoadAtCoord( int x, int y, byte value )
	{
		map_road[x + PlayerMap.MAP_OFFSET_X, y + PlayerMap.MAP_OFFSET_Y] += value;
	}
	
	public virtual void RemRoadAtCoord( int x, int y )
	{
		x += PlayerMap.MAP_OFFSET_X;
		y += PlayerMap.MAP_OFFSET_Y;
	
		map_road[x, y] = 0;
	}
	
	public virtual void FixRoadAtCoord( int x, int y )// Тут дорога не двигается а лишь подтвержается
	{
		// 1 = дорога, 2 = старая дорога, 3 = старая дорога на новой дороге
		x += PlayerMap.MAP_OFFSET_X;
		y += PlayerMap.MAP_OFFSET_Y;
		
		// 2 becomes 0 and 3 becomes 1, confirming the cell as a plain road.
		if( map_road[x, y] > 1 ) // 1 это дорога, 2 и 3 старые дороги
			map_road[x, y] -= 2; // Это на случай если на сетке уже есть старая дорога - ее нужно отметить как новую
	}

	public virtual bool IsItNeedToPlaceNewRoadAtCoord( int x, int y ) // Подтверждаем что новая дорога существует
	{
		// 1 = дорога, 2 = старая дорога, 3 = старая дорога на новой дороге

		x += PlayerMap.MAP_OFFSET_X;
		y += PlayerMap.MAP_OFFSET_Y;

		bool b;

		// Odd values (1 or 3) already have a road spawned; in both branches the cell ends as 1.
		if( (map_road[x, y] % 2) == 1 ) // если нечетное то уже есть дорога и спавнить не нужно
		{
			map_road[x, y] = 1;
			b = false;
		}
		else // Если четное то спавним дорогу
		{
			map_road[x, y] = 1;
			b = true;
		}

		return b;
	}

	/// <summary>
	/// Spirals outward from (x, y): each ring moves one cell diagonally, then walks four sides of
	/// step cells, covering (2*rad+1)^2 checks. If nothing is found it returns the start point.
	/// </summary>
	public virtual Vector2 GetNearestRoadFrom( int x, int y, int rad )
	{
		int side = rad * 2 + 1;
		int len = side * side;

		int mX = x;
		int mY = y;
		int step = 0;
		int segStep = 0;

		for( int i = 0; i < len; ++i )
		{
			if( IsRoad( mX, mY ) )
				return new Vector2( (float)mX, (float)mY );

			// On the first pass step is 0, so this opens ring one before the division below.
			if( segStep >= step * 4 )
			{
				mX++;
				mY++;
				step += 2;
				segStep = 0;
			}

			float segment = Mathf.Floor( (float)segStep / step );
					
			if( segment == 0 )
				mY--;
			else if( segment == 1 )
				mX--;
			else if( segment == 2 )
				mY++;
			else if( segment == 3 )
				mX++;

			segStep++;
		}
		Debug.LogError( "GetNearestRoadFrom no return" );

		return new Vector2( (float)x, (float)y );
	}
}
