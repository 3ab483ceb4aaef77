/*
 * Shows a single yes/no exit confirmation built from a GUI scene, then either saves and quits or
 * closes again. All state is static, and the shown flag turns repeated Show calls into no-ops
 * until OnCloseDone clears it. No, close and the modal denial handler all run the zoom-out
 * animation, whose callback OnCloseDone removes the scene, lifts the modal state and restores the
 * HUD.
 */
using System;
using UnityEngine;

using Boo.Lang.Runtime;
using Boo.Lang;

[Serializable]
public class ExitApplicationDialog {
	
	[NonSerialized]
	static GJGUIScene scene;
	[NonSerialized]
	static bool shown;
	[NonSerialized]
	static bool hud_was_visible;
	
	/// <summary>
	/// Wraps a plain delegate as the Boo ICallable that listeners and animation callbacks take;
	/// arguments are ignored and null is returned.
	/// </summary>
	private class ActionCallable : ICallable {
		
		private Action action;
		
		public ActionCallable(Action action) {
			this.action = action;
		}
		
		public object Call(object[] args) {
			action();
			return null;
		}
	}//ActionCallable
	
	public ExitApplicationDialog() {
	}
	
	static ExitApplicationDialog() {
	}
	
	public static void Show()
	{
		if(shown)
			return;
		
		shown = true;
		// OnCloseDone shows the HUD again only if it was visible, or if a window hid it: SetModal
		// below closes that window without bringing the HUD back.
		hud_was_visible = GameGUI.hud_visible || GJGUIEngine.IsModal();
		GameGUI.HideHUD();
				
		scene = GJGUIEngine.DrawScene("delete_co_dlg",0f, 0f, 1f);
		
		// Yes saves and quits at once, without the closing animation.
		scene.AddListener("button", new ActionCallable(delegate() {
				
			ExitGame();
			
			}));
				
		scene.AddListener("button_no", new ActionCallable(delegate() {
				
			OnExitGameDialogClose();
			
		}));
		scene.AddListener("close", new ActionCallable(delegate() {
			
			OnExitGameDialogClose();
		}));
		
		scene.GetElementByName("header").SetText(GJL.L("HDR_EXIT_GAME"));
		scene.GetElementByName("text").SetText(GJL.L("TEXT_EXIT_GAME"));
		scene.GetElementByName("txt_button").SetText(GJL.L("YES"));
		scene.GetElementByName("txt_button_no").SetText(GJL.L("NO"));
		
		//modal denial
		GJGUIEngine.SetModal(new ActionCallable(delegate() {
			OnExitGameDialogClose();
		}));
		//^^ modal denial
		
		scene.AnimateFX(GJGUIScene.FX_ZOOM_IN, GameGUI.APPEAR_HINT_ZOOM_ANIMATION_TIME);
		
	}//Show
	
	private static void OnExitGameDialogClose(){
		
		scene.AnimateFX(GJGUIScene.FX_ZOOM_OUT, GameGUI.APPEAR_HINT_ZOOM_OUT_ANIMATION_TIME, new ActionCallable(delegate() {
				
			OnCloseDone();
			}));
		
	}//OnExitGameDialogClose
	
	private static void OnCloseDone() {

		shown = false;
		if(scene != null)
			GJGUIEngine.RemoveScene( scene );
		scene = null;
		//disable scene denial
		GJGUIEngine.UnsetModal();
		
		GJGameEngine.is_enabled = true;
		
		if(hud_was_visible)
			GameGUI.ShowHUD();
		
	}//OnCloseDone
	
	private static void ExitGame(){
		
		Debug.LogWarning("Exiting the game...");
		
		// The save must come before Quit, which ends the application.
		MainGame.player.SerializeAndSave();
		Application.Quit();
		
		
	}
	
}
