/*
 * Tracks the logical screen size and keeps cameras aligned to whole pixels. Init must run first:
 * it sets width and height from the zoom divider in MainGame.prefs (1 when prefs are absent) and
 * picks the half-pixel offset used by every later positioning call. SetMainCameraXY snaps the main
 * camera, then moves each camera registered through AddMovingCamera to follow it, scaled by the
 * isometric zoom factor. The other methods report the screen diagonal, the offset, or the floored
 * main camera position.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Boo.Lang.Runtime;
using UnityEngine;
using UnityScript.Lang;

[Serializable()]
public class GJScreenCore 
{
	
	[NonSerializedAttribute()]
	private static float subpixel_offset;
	
	[NonSerializedAttribute()]
	public static int width;
	
	[NonSerializedAttribute()]
	public static int height;
	
	[NonSerializedAttribute()]
	private static List<Camera> additional_moving_cameras = new List<Camera>();
	
	public static void  Init() 
	{
		if( RuntimeServices.EqualityOperator(MainGame.prefs, null) ) 
			InitZoomScreenMode( 1 );
		else
			InitZoomScreenMode( MainGame.prefs.cam_size_divider );
			
		// On Direct3D devices 0.5 is added after flooring, so positions sit on half units; other
		// graphics APIs use 0.
		subpixel_offset = (SystemInfo.graphicsDeviceVersion.Contains( "Direct3D") ? 0.5f : 0.0f);
		Debug.Log( "device name : " + SystemInfo.graphicsDeviceName + "type: " + SystemInfo.deviceType + ", model: " + SystemInfo.deviceModel + ", ver: " + SystemInfo.graphicsDeviceVersion + ", offset = " + subpixel_offset + ", screen: " + Screen.width + "x" + Screen.height );
		
        int i = 0;
		Camera[] allCameras = Camera.allCameras;
        for( ; i < allCameras.Length; i++ ) {
			// Only the cameras enabled at this moment get orthographic transparency sorting.
			allCameras[i].transparencySortMode = TransparencySortMode.Orthographic;
		}
		
	}
	public static void InitZoomScreenMode( float div ) 
	{
		// For example, a 1920x1080 screen with divider 2 gives 960x540; fractions are truncated.
		width = (int)( (float)Screen.width / div );
		height = (int)( (float)Screen.height / div );
		FixAndroidBug();
		
	}
	private static void FixAndroidBug() 
	{
		// Swaps the values so width is never smaller than height; for example, 540x960 becomes
		// 960x540.
		if(height > width)
		{
			int tmp = height;
			height = width;
			width = tmp;
		}
	}
	public static float GetDialonalSize() 
	{
		float result = 0;
		// A reported dpi of 0 means unknown, so a 10 inch diagonal is assumed. Otherwise,
		// 1920x1080 at 441 dpi gives about 2203 / 441 ≈ 5.0.
		if(Screen.dpi==0) result = 10;
		else
		{
			float sq = Mathf.Sqrt((float)(Screen.width*Screen.width+Screen.height*Screen.height))/Screen.dpi;
			Debug.Log("Screen.dpi = " + Screen.dpi + ", diagonal = " + sq);
			result = sq;
		}
		return result;
	}
	public static float GetSubpixelOffset() 
	{
		return subpixel_offset;
	}
	public static void AddMovingCamera( Camera cam ) 
	{
		additional_moving_cameras.Add( cam );
	}
	
	
	public static Vector2 GetMainCameraXY() {
		// Flooring drops the offset, so a camera placed at (10.5, 3.5) reads back as (10, 3).
		return new Vector2(Mathf.Floor(Camera.main.transform.position.x), Mathf.Floor(Camera.main.transform.position.y)  );
	}
	
	public static void  SetMainCameraXY( Vector2 pos ) 
	{
		Camera cam = null;
		IEnumerator  enumerator_other_cams;
		
		// Keeps the main camera's z. For example, pos (10.7, 3.2) with offset 0.5 places it at
		// (10.5, 3.5).
		Camera.main.transform.position = ( new Vector3( Mathf.Floor(pos.x)+subpixel_offset, Mathf.Floor(pos.y)+subpixel_offset,Camera.main.transform.position.z ) );
		
		enumerator_other_cams = UnityRuntimeServices.GetEnumerator(additional_moving_cameras);
		while (enumerator_other_cams.MoveNext()) {
			
			object o = enumerator_other_cams.Current;
			if( !(o is Camera) ) o = RuntimeServices.Coerce(o, typeof(Camera));
			cam = (Camera)o;
			
			// Each extra camera takes the main camera's position divided by the zoom factor, z
			// included; x and y are then snapped separately below.
			cam.transform.position = Camera.main.transform.position / GJIsoEngine.GetZoomFactor();
			UnityRuntimeServices.Update(enumerator_other_cams, cam);
			
			cam.transform.position = ( new Vector3( Mathf.Floor(cam.transform.position.x)+subpixel_offset, cam.transform.position.y, cam.transform.position.z ) );
			UnityRuntimeServices.Update(enumerator_other_cams, cam);
			
			cam.transform.position = ( new Vector3( cam.transform.position.x, Mathf.Floor(cam.transform.position.y) + subpixel_offset, cam.transform.position.z ) );
			UnityRuntimeServices.Update(enumerator_other_cams, cam);
		}
	}
	
	
	public static void  SubpixelShiftAllCameras() 
	{
        int i = 0;
		Camera[] allCameras = Camera.allCameras;
        for( ; i < allCameras.Length; i++ ) 
		{
			// Flooring and then adding the offset leaves an already shifted position unchanged, so
			// repeated calls don't drift.
			allCameras[i].transform.position = ( new Vector3( Mathf.Floor(allCameras[i].transform.position.x)+subpixel_offset,  allCameras[i].transform.position.y, allCameras[i].transform.position.z  ) );
			allCameras[i].transform.position = ( new Vector3( allCameras[i].transform.position.x, Mathf.Floor(allCameras[i].transform.position.y)+subpixel_offset, allCameras[i].transform.position.z  ) );
		
			}
			
	}
}
