/*
 * Drives the build overlay through the same static-instance pattern, with extra effects: showing
 * it also enables the dim square and hides all bubbles, while hiding reverses both and hides the
 * bonus grid too. The map grid becomes a texture only while the overlay is visible, so a change
 * made while hidden is not drawn until the next change after Show.
 */
using UnityEngine;
using System;

[System.Serializable]
public class BuildGrid : MonoBehaviour
{
	[NonSerialized]
	public static BuildGrid me;
	
	public BuildGrid() { }
	
	static BuildGrid()
	{
	}
	
	public static void Init()
	{
		me.renderer.material.SetVector( "_MapOffset",
			new Vector4( PlayerMap.MAP_OFFSET_X, PlayerMap.MAP_OFFSET_Y,
				PlayerMap.MAP_SIZE, PlayerMap.MAP_SIZE ) );
		
		me.renderer.material.SetVector( "_IsoTileSize",
			new Vector4( GJIsoEngine.GetMe().cell_size.x, GJIsoEngine.GetMe().cell_size.y,
				GJIsoEngine.GetMe().cell_size.x * GJIsoEngine.GetMe().cell_size.y * 2,
				0 ) );
		
		me.renderer.material.SetVector( "_HalfScreenSize",
			new Vector4( GJGUIEngine.screen_width / 2, GJGUIEngine.screen_height / 2, 0, 0 ) );
		
		Hide();
	}
	
	
	public static void Show()
	{
		MainGame.build_dim_square.renderer.enabled = visible = me.renderer.enabled = true;
		MainGame.HideAllBubbles();
	}
	
	public static void Hide()
	{
		me.renderer.enabled = false;
		visible = false;
		
		// Closing the build grid always closes the bonus grid as well.
		BonusGrid.Hide();
		
		MainGame.build_dim_square.renderer.enabled = false;
		MainGame.ShowAllBubbles();
	}
	
	
	[NonSerialized]
	private static bool visible = false;
	
	[NonSerialized]
	private static Texture2D map_texture;
	
	
	public static void OnMapGridChanged( byte[,] map_grid )
	{
		if( !visible )
			return;
		
		// One Alpha8 texel per map cell with point filtering, so cells keep hard edges. The texture
		// of the previous change is destroyed, or every change would leave one behind.
		if( map_texture != null ) Destroy( map_texture );
		Texture2D texture = map_texture = new Texture2D( PlayerMap.MAP_SIZE, PlayerMap.MAP_SIZE, TextureFormat.Alpha8, false );
		texture.filterMode = FilterMode.Point;
		Color c = new Color( 0, 0, 0, 0 );
		Color[] clrs = new Color[ PlayerMap.MAP_SIZE * PlayerMap.MAP_SIZE ];
		
		for( int y = 0; y < PlayerMap.MAP_SIZE; ++y )
		{
			// The layout is row-major: cell (x, y) lands at index y * MAP_SIZE + x, so with
			// MAP_SIZE 4, cell (3, 2) goes to index 11.
			int yi = y * PlayerMap.MAP_SIZE;
			for( int x = 0; x < PlayerMap.MAP_SIZE; ++x )
			{
				// The byte becomes the colour's float alpha, the only channel that Alpha8 keeps.
				c.a = map_grid[x,y];
				clrs[yi + x] = c;
			}
		}
		
		texture.SetPixels( clrs );
		
		texture.Apply();
		
		me.renderer.material.SetTexture( "_MapTex", texture );
	}
	
	public static void OnCameraPosChanged()
	{
	}
	
	public static void OnCameraZoomChanged()
	{
	}
	
	public virtual void Awake()
	{
		me = this;
	}
	
}
