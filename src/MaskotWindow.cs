/*
 * Shows a dialog with a header and body text, optionally with a large character picture beside it.
 * A maskot_id of -1 leaves the picture out. Otherwise a DynamicPicture is loaded by id and
 * repositioned on each animation frame, so it follows the window as it moves, then destroyed in
 * CloseDone. OnConstructed runs before DrawScene, so a subclass can change default_scene_name
 * there.
 */
using UnityEngine;

[System.Serializable]
public class MaskotWindow : BigDialog
{
	private DynamicPicture pic;
	
	private GJGUIElement back;
	
	protected string default_scene_name;
	
	protected bool using_maskot;
	
	public MaskotWindow(int maskot_id, string header, string text)
	{
		default_scene_name = "maskot_window";
		using_maskot = true;
		// This overrides the line above: only -1 disables the picture.
		using_maskot = maskot_id != -1;
		OnConstructed();
		DrawScene(default_scene_name);
		back = scene.GetElementByName("back");
		scene.GetElementByName("txt_header").SetText(GJL.L(header));
		scene.GetElementByName("txt_main").SetText(GJL.L(text));
		if (using_maskot)
		{
			pic = new DynamicPicture("MaskotWindow/maskot_window_hero" + maskot_id, string.Empty, true, new Vector2(512f, 512f) * MainGame.prefs.retina_int_factor);
			pic.scale = MainGame.prefs.retina_factor;
			UpdateMaskotPosition();
		}
	}
	
	protected virtual void OnConstructed()
	{
	}
	
	public static void OpenWindow(int maskot_id, string header, string text)
	{
		new MaskotWindow(maskot_id, header, text);
	}
	
	protected virtual void UpdateMaskotPosition()
	{
		if (back == null || pic == null || !using_maskot)
		{
			return;
		}
		var back_pos = back.spr.transform.position;
		// The picture sits 30 units left of back and 50 units above back's lower edge (its y minus
		// half its height), scaled by retina_factor.
		pic.SetXY(back_pos.x - ((float)30 * MainGame.prefs.retina_factor), back_pos.y - back.height / 2f + ((float)50 * MainGame.prefs.retina_factor));
	}
	
	protected override void OnEveryFrameDuringAnimation()
	{
		base.OnEveryFrameDuringAnimation();
		if (using_maskot)
		{
			UpdateMaskotPosition();
		}
	}
	
	protected override void CloseDone()
	{
		base.CloseDone();
		if (using_maskot)
		{
			pic.Destroy();
		}
	}
}
