/*
 * Drives a shader-based overlay through the static instance that Awake stores in me, so every
 * static method needs Awake to have run first. Init pushes map and screen metrics into the
 * material and starts the overlay hidden, and later calls only update the range and
 * current-position uniforms.
 */
using UnityEngine;
using System;

[System.Serializable]
public class BonusGrid : MonoBehaviour
{
	[NonSerialized]
	public static BonusGrid me;
	
	public BonusGrid() { }
	
	static BonusGrid()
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
	
	
	public static void SetBonusRange( int r )
	{
		me.renderer.material.SetFloat( "_BonusRange", r );
	}
	
	public static void OnObjectXYChange( int x, int y )
	{
		me.renderer.material.SetVector( "_CurrentPos",
			new Vector4( x, y, 0, 0 ));
	}
	
	
	/// <summary>
	/// Show and Hide both keep the renderer flag and the private visible flag in step.
	/// </summary>
	public static void Show() { visible = me.renderer.enabled = true; }
	
	public static void Hide() { me.renderer.enabled = false; visible = false; }
	
	[NonSerialized]
	private static bool visible = false;
	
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
