using System;
using Boo.Lang;

/// <summary>
/// Message box: header, text and one button. An empty button text shows no button; the window
/// then closes only by its close element. The button closes the window and runs on_button.
/// </summary>
[Serializable]
public class SimpleWindow : BigDialog
{
	private ICallable on_button;

	/// <summary>
	/// locked shows the lock picture (a requirement is missing); hide_hud hides the HUD while the
	/// window is open. on_close runs however the window is closed.
	/// </summary>
	public SimpleWindow(string header, string text, string button, ICallable on_button, bool locked = false, bool hide_hud = false, Action on_close = null) : this("simple_window", header, text, button, on_button, locked, hide_hud)
	{
		if (on_close != null)
		{
			AddOnClosedListener(new CallableAction(on_close));
		}
	}

	/// <summary>
	/// Takes a method group as on_button. An Action overload would make the callers' bare null
	/// ambiguous with the ICallable one, while null prefers ICallable to object.
	/// </summary>
	public SimpleWindow(string header, string text, string button, object on_button) : this(header, text, button, new CallableAction((Action)on_button))
	{
	}

	public SimpleWindow(string scene_name, string header, string text, string button, ICallable on_button, bool locked, bool hide_hud)
	{
		this.on_button = on_button;
		this.hide_hud = hide_hud;
		DrawScene(scene_name);
		scene.GetElementByName("header").SetText(header);
		scene.GetElementByName("txt").SetText(text);
		scene.GetElementByName("txt_button").SetText(button);
		scene.GetElementByName("button").visible = scene.GetElementByName("txt_button").visible = button != string.Empty;
		scene.AddListener("button", new CallableAction(OnButtonPressed));
		scene.GetElementByName("lock").visible = locked;
		scene.GetElementByName("item_icon").visible = scene.GetElementByName("item_txt").visible = false;
	}

	/// <summary>
	/// Shows the item that is needed, under the text.
	/// </summary>
	public virtual void SetItem(string text, GameItem item)
	{
		GJGUIElement icon = scene.GetElementByName("item_icon");
		GJGUIElement txt = scene.GetElementByName("item_txt");
		icon.visible = txt.visible = true;
		icon.SetSprite(item.icon, GJGUIEngine.atlas_dict);
		txt.SetText(text + " " + GJL.L(item.name));
	}

	public virtual void OnClosePressed()
	{
		Close();
	}

	/// <summary>
	/// Ignored during the slide-in, as the close element is. The window starts closing before
	/// on_button runs, so a window that on_button opens replaces it.
	/// </summary>
	private void OnButtonPressed()
	{
		if (!dialog_shown)
		{
			return;
		}
		Close();
		if (on_button != null)
		{
			on_button.Call(new object[0]);
		}
	}
}
