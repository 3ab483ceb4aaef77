/*
 * Shows one full-screen backdrop picture at a time, along with a text scene and an optional mascot
 * that slides in from either side. The current one is kept in static fields, so the static methods
 * act on it. The constructor replaces any earlier backdrop, turns map clicks off while it is
 * shown, and fades the picture in over 0.3 seconds before raising the script event back. DoSetText
 * acts only while a backdrop is up. DoHide slides the mascot out and fades the picture out, and
 * Destroy then frees everything and restores map clicks.
 */
using System;
using UnityEngine;
[Serializable]
public class BackgroundPicture
{
	exSprite spr;
	GameObject go;
	exAtlas atlas;
	[NonSerialized]
	static BackgroundPicture me;
	[NonSerialized]
	private static int TEXTURE_W = 1024 ;
	[NonSerialized]
	private static int TEXTURE_H = 1024;
	DynamicPicture pic  ;
	[NonSerialized]
	static DynamicPicture maskot ;
	
	[NonSerialized]
	public static bool visible = false;
	[NonSerialized]
	static GJGUIScene scene = null;
	[NonSerialized]
	static GJGUIElement text ;
	[NonSerialized]
	static string cur_text = string.Empty ;
	[NonSerialized]
	public static bool map_enabled_before ;
	[NonSerialized]
	static bool maskot_flipped = false;
	[NonSerialized]
	static Vector2 txtr_size ;
	[NonSerialized]
	public static int MASKOT_X_POS;
public BackgroundPicture (string picture_name) {
  // Destroying the old backdrop first restores map clicks, so the state saved below is the one
  // from before any backdrop.
  if (me != null)
    me.Destroy();

  visible = true;
  
  GJMouseInput.ResetPresses();
  
  map_enabled_before = GJIsoMouseInput.map_clicks_enabled;
  GJIsoMouseInput.map_clicks_enabled = false;
  
  txtr_size = new Vector2(TEXTURE_W, TEXTURE_H);
  
  pic = new DynamicPicture("Backgrounds/" + picture_name, string.Empty, true, txtr_size);
  pic.scale = MainGame.prefs.picture_1024_scale * MainGame.prefs.cam_size_divider;
  
  // These checks run in order, so a device that matches several receives each matching SetY call,
  // and the last one comes last.
  if (GameGUI.retina_phone)
    pic.SetY(-100);
  
  if(MainGame.prefs.cam_size_divider == 1.5f)
    pic.SetY(-200);
  
  if (MainGame.prefs.is_480)
    pic.SetY(-150);

  scene = GJGUIEngine.DrawScene("back_maskot_text",0,0, -12);

  
  text = scene.GetElementByName("text");
  text.SetText(string.Empty);
  
  scene.UpdatePosition();

  me = this;
  
  // fps problems
  GJCommon.UpdateTicks();
  
  MainGame.me.AddTimer(.3f, new CompilerGenerated.af(pic.OnFadeIn), new CompilerGenerated.l(BackgroundPicture.OnFadeInDone));
  // Alpha is set to 0 after the timer is queued, so the picture stays hidden until the fade
  // callback raises it.
  pic.SetAlpha(0);
}
   
    private static void OnFadeInDone()
    {
        GameScriptEngine.TextIDEvent("back");
    }
    
	protected static void OnMaskotAppearFromLeft (float percent) {
		if (maskot == null)
			return;

    
		// Eases from off screen at -screen_width / 1.7 to -MASKOT_X_POS as percent runs; with
		// screen_width 1020 it starts at -600.
		float pos = GJTween.GetEasedParameter(GJTween.TWEEN_EASE_OUT, 2f, (-GJGUIEngine.screen_width /1.7f), -MASKOT_X_POS, percent);
		maskot.SetX(pos);
	}
	/// <summary>
	/// Mirror of the left entry, using positive positions.
	/// </summary>
	protected static void OnMaskotAppearFromRight (float percent) {
		if (maskot == null)
			return;
		float pos = GJTween.GetEasedParameter(GJTween.TWEEN_EASE_OUT, 2f, (GJGUIEngine.screen_width /1.7f), MASKOT_X_POS, percent);
		maskot.SetX(pos);
	}
	/// <summary>
	/// The disappear tweens run the appear paths in reverse.
	/// </summary>
	protected static void OnMaskotDisappearToLeft (float percent) {
		if (maskot == null)
			return;
		float pos = GJTween.GetEasedParameter(GJTween.TWEEN_EASE_OUT, 2f, -MASKOT_X_POS, (-GJGUIEngine.screen_width /1.7f), percent);
		maskot.SetX(pos);
	}
	protected static void OnMaskotDisappearToRight (float percent) {
		if (maskot == null)
			return;
		float pos = GJTween.GetEasedParameter(GJTween.TWEEN_EASE_OUT, 2f, MASKOT_X_POS, (GJGUIEngine.screen_width /1.7f), percent);
		maskot.SetX(pos);
	}

	public static void DoSetText (string t) {
		// Ignored when no backdrop is shown. Otherwise the text is kept in cur_text and the show
		// animation replays on each call.
		if (me == null || !visible)
			return;

		cur_text = t;
		text.SetText(t);
		scene.PlayAnimationByName("show");
	}
	
	private static void DissappearMaskot (Boo.Lang.ICallable on_done) {
		if (maskot_flipped) {
			MainGame.me.AddTimer(.3f, new CompilerGenerated.af(OnMaskotDisappearToRight), on_done);
		} else {
			MainGame.me.AddTimer(.3f, new CompilerGenerated.af(OnMaskotDisappearToLeft), on_done);
		}
	}
	

	
	public static void DoShowMaskot (string pic_name) {
		// An empty name leaves any current mascot in place.
		if (pic_name == string.Empty)
			return;
		
		HideMaskot();
		
		maskot = new DynamicPicture("Backgrounds/maskot/mascot_" + pic_name, string.Empty, true, txtr_size);
		
		maskot.scale = MainGame.prefs.maskot_dialog_scale;
		
		if (maskot_flipped)
			maskot.Mirror();
		
		// Parked far off screen until the first tween step places it.
		maskot.SetX(99999);
		
		maskot.SetZ(-11);
		
		GJCommon.UpdateTicks();
		
		if (maskot_flipped) {
			MainGame.me.AddTimer(.4f, new CompilerGenerated.af(OnMaskotAppearFromRight), null);
		} else {
			MainGame.me.AddTimer(.4f, new CompilerGenerated.af(OnMaskotAppearFromLeft), null);
		}
			
		
		if(GameGUI.retina_phone)
		{
			
			// With GJScreenCore.height 640 this gives (768 - 640) / 2 - 80 = -16, and -151 when
			// is_480 is set.
			int bg_y = UnityEngine.Mathf.RoundToInt((768-GJScreenCore.height)/2) - 80;
			
			if (MainGame.prefs.is_480)
				bg_y -= 135;
			
			maskot.SetY(bg_y);
		}
		
	}
	
	public static void HideMaskot () {
		if (maskot != null)
			maskot.Destroy();
	}
	
	public static void Hide () {
		if (me != null)
			me.DoHide();
	}
	
	public virtual void DoHide () {
		DissappearMaskot(null);
		
		// The picture fades out over 0.3 seconds while the mascot leaves, and then Destroy runs.
		MainGame.me.AddTimer(.3f, new CompilerGenerated.af(pic.OnFadeOut), new CompilerGenerated.l(Destroy));
	}
	
	public virtual void Destroy () {
		// A backdrop already replaced or destroyed (its fade-out timer ending late) leaves the
		// current one alone.
		if (me != this)
			return;
		HideMaskot();
		
		pic.Destroy();
		
		BackgroundPicture.me = null;
		BackgroundPicture.visible = false;
		
		if (scene != null)
			GJGUIEngine.RemoveScene(scene);

		// Restores map clicks to how they were before any backdrop.
		GJIsoMouseInput.map_clicks_enabled = map_enabled_before;
	}
}
