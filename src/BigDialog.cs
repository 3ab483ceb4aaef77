/*
 * Base class for full-screen modal dialogs. DrawScene builds the named scene, wires its "close"
 * element to Close and registers CloseDone as the modal callback, then slides the scene in.
 * ShowDone marks the dialog as shown, and only then does Close slide it out. CloseDone removes the
 * scene, calls each closed listener and resets the shared close state on GameGUI, BigDialog and
 * WindowStacker.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using ICallable = Boo.Lang.ICallable;

[Serializable]
public class BigDialog
{
	public GJGUIScene scene;

	/// <summary>
	/// When true, the appear animation hides the HUD and Close shows it again.
	/// </summary>
	protected bool hide_hud;

	/// <summary>
	/// Called in the order they were added, once per CloseDone that still finds a scene.
	/// </summary>
	protected List<ICallable> on_closed;

	protected GJGUIElement share_fb_btn;

	protected GJGUIElement share_tw_btn;

	protected GJGUIElement share_fb_ok;

	protected GJGUIElement share_tw_ok;

	/// <summary>
	/// Set only after the appear animation ends, so a close request while the dialog is sliding in
	/// is ignored.
	/// </summary>
	protected bool dialog_shown;

	[NonSerialized]
	public static bool waiting_for_close;

	/// <summary>
	/// Set when the slide-out starts and never cleared here, so any later Close call on this dialog
	/// does nothing.
	/// </summary>
	protected bool closing_window;

	public BigDialog()
	{
		hide_hud = true;
		on_closed = new List<ICallable>();
		GameGUI.CancelAllManipulation();
		GJGUIEngine.CheckModal();
		waiting_for_close = false;
	}

	static BigDialog()
	{
	}

	protected virtual void DrawScene(string scene_name, bool auto_start_appear_animation)
	{
		GameGUI.close_enabled = true;
		scene = GJGUIEngine.DrawScene(scene_name, 0f, 0f, 0.9f);
		scene.AddListener("close", new CallableAction(Close));
		dialog_shown = false;
		GameGUI.current_window_close = scene.GetElementByName("close");
		// CloseDone is given to the engine as the modal callback as well as ending the close
		// animation; its null check on scene makes any second call a no-op.
		GJGUIEngine.SetModal(new CallableAction(CloseDone));
		// Passing false lets a subclass fill the scene first and call StartAppearAnimation itself.
		if (auto_start_appear_animation)
		{
			StartAppearAnimation();
		}
	}

	protected virtual void DrawScene(string scene_name)
	{
		DrawScene(scene_name, true);
	}

	protected virtual void StartAppearAnimation()
	{
		if (!(scene == null))
		{
			scene.AnimateFX(GJGUIScene.FX_APPEAR_FROM_TOP, GameGUI.APPEAR_SLIDE_ANIMATION_TIME, new CallableAction(ShowDone), true, new CallableAction(OnEveryFrameDuringAnimation));
			if (hide_hud)
			{
				GameGUI.HideHUD();
			}
		}
	}

	protected virtual void OnEveryFrameDuringAnimation()
	{
	}

	protected virtual void ShowDone()
	{
		dialog_shown = true;
		// Runs the per-frame hook once more after the animation has finished.
		OnEveryFrameDuringAnimation();
	}

	protected virtual void Close()
	{
		// All four must hold: a scene exists, no close is already running, the appear animation is
		// done and closing is enabled.
		if (!(scene == null) && !closing_window && dialog_shown && GameGUI.close_enabled)
		{
			scene.AnimateFX(GJGUIScene.FX_DISSAPPEAR_TO_BOT, GameGUI.APPEAR_SLIDE_ANIMATION_TIME, new CallableAction(CloseDone), true, new CallableAction(OnEveryFrameDuringAnimation));
			if (hide_hud)
			{
				GameGUI.ShowHUD();
			}
			Sound.Play(Sound.SND_CLOSE_DIALOG_DOWN);
			GameGUI.close_enabled = true;
			closing_window = true;
			dialog_shown = false;
			Sound.StopWheelSound();
		}
	}

	/// <summary>
	/// Needs a drawn scene, because every element lookup below goes through it; when enabled is
	/// false the elements are hidden and the toggles get no listeners, but btn_share still gets
	/// one.
	/// </summary>
	protected virtual void InitSharingButtons(bool enabled)
	{
		share_fb_btn = scene.GetElementByName("btn_fb");
		share_tw_btn = scene.GetElementByName("btn_tw");
		share_fb_ok = scene.GetElementByName("ok_fb");
		share_tw_ok = scene.GetElementByName("ok_tw");
		GJGUIElement share_text = scene.GetElementByName("txt_share");
		share_text.SetText(GJL.L("SHARE"));
		GJGUIElement share_btn = scene.GetElementByName("btn_share");
		share_tw_ok.visible = enabled;
		share_tw_btn.visible = enabled;
		share_fb_ok.visible = enabled;
		share_fb_btn.visible = enabled;
		share_btn.visible = enabled;
		share_text.visible = enabled;
		if (enabled)
		{
			scene.AddListener("btn_fb", new CallableAction(OnFacebookChecked));
			scene.AddListener("btn_tw", new CallableAction(OnTwitterChecked));
			RedrawCheckSigns();
		}
		scene.AddListener("btn_share", new CallableAction(OnShare));
	}

	private void OnFacebookChecked()
	{
		// Flips the option, updates the check mark and saves the options at once.
		MainGame.me.game_options.share_fb = !MainGame.me.game_options.share_fb;
		RedrawCheckSigns();
		MainGame.me.game_options.Save();
	}

	private void OnTwitterChecked()
	{
		MainGame.me.game_options.share_twitter = !MainGame.me.game_options.share_twitter;
		RedrawCheckSigns();
		MainGame.me.game_options.Save();
	}

	/// <summary>
	/// Subclasses that show sharing buttons override this to do the sharing.
	/// </summary>
	protected virtual void OnShare()
	{
		Debug.LogWarning("OnShare not overriden!");
	}

	private void RedrawCheckSigns()
	{
		share_fb_ok.visible = MainGame.me.game_options.share_fb;
		share_tw_ok.visible = MainGame.me.game_options.share_twitter;
	}

	public virtual void AddOnClosedListener(ICallable listener)
	{
		on_closed.Add(listener);
	}

	protected virtual void CloseDone()
	{
		if (!(scene == null))
		{
			scene.RemoveLinkedScenesFromScreen();
			GJGUIEngine.RemoveScene(scene);
			GJGUIEngine.UnsetModal();
			// Clearing scene before the listeners run means a listener that calls Close or
			// CloseDone again does nothing.
			scene = null;
			using (List<ICallable>.Enumerator enumerator = on_closed.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					enumerator.Current.Call(new object[0]);
				}
			}
			GameGUI.current_window_close = null;
			BigDialog.waiting_for_close = false;
			GJParticleSystem.FadeInAllParticleSystems();
			WindowStacker.OnClosed();
		}
	}
}
