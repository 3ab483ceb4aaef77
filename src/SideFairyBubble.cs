using System;

/// <summary>
/// The fairy's speech bubble at the side of the screen: a text, optional item icons and one
/// button. It is not a dialog: windows under it stay open, and only one bubble shows at a time.
/// </summary>
[Serializable]
public class SideFairyBubble
{
	[NonSerialized]
	protected static SideFairyBubble me;

	protected GJGUIScene scene;

	private Action on_button;

	private bool modal;

	private bool closing;

	/// <summary>
	/// For subclasses whose creator fills their fields after construction: Draw runs at the end
	/// of the frame.
	/// </summary>
	public SideFairyBubble()
	{
		GJGameEngine.AddLateUpdateCall(new CallableAction(Draw));
	}

	/// <summary>
	/// items holds item ids separated by commas; the bubble with icons is used when it is not
	/// empty. A modal bubble is closed, like a dialog, by the next window that opens.
	/// </summary>
	public SideFairyBubble(string text, string items, string button, Action on_button, bool modal)
	{
		Show(text, items, button, on_button, modal);
	}

	/// <summary>
	/// Subclasses made with the parameterless constructor show themselves here, through Show.
	/// </summary>
	protected virtual void Draw()
	{
	}

	protected virtual void Show(string text, string items, string button, Action on_button, bool modal)
	{
		CloseAny();
		me = this;
		this.on_button = on_button;
		this.modal = modal;
		scene = GJGUIEngine.DrawScene((items == string.Empty) ? "sp_bubble_1" : "sp_bubble_2", 0f, 0f, 0f);
		scene.GetElementByName("txt").SetText(text);
		scene.GetElementByName("txt_button").SetText(button);
		scene.AddListener("button", new CallableAction(OnButtonPressed));
		scene.AddListener("close", new CallableAction(OnClosePressed));
		if (items != string.Empty)
		{
			string[] ids = items.Split(',');
			for (int n = 1; scene.IsElementPresent("item_" + n); n++)
			{
				GJGUIElement icon = scene.GetElementByName("item_" + n);
				icon.visible = n <= ids.Length;
				if (icon.visible)
				{
					icon.SetSprite(MainGame.game_data.GetItem(int.Parse(ids[n - 1])).icon, GJGUIEngine.atlas_dict);
				}
			}
		}
		if (modal)
		{
			GJGUIEngine.SetModal(new CallableAction(CloseDone));
		}
		// Shown without the zoom-in: an FX pauses the game and dims the map under it, which a bubble
		// that is no dialog must not do (CloseAny would also leave the game paused). The texts,
		// drawn at the screen centre, are moved into the bubble here instead of by the FX.
		scene.UpdatePosition();
	}

	/// <summary>
	/// Removes the open bubble at once, without the zoom-out, before a window opens over it.
	/// </summary>
	public static void CloseAny()
	{
		if (me != null)
		{
			me.CloseDone();
		}
	}

	public virtual void OnClosePressed()
	{
		if (scene == null || closing)
		{
			return;
		}
		closing = true;
		scene.AnimateFX(GJGUIScene.FX_ZOOM_OUT, GameGUI.APPEAR_HINT_ZOOM_OUT_ANIMATION_TIME, new CallableAction(CloseDone));
	}

	/// <summary>
	/// The bubble starts closing before on_button runs, so a bubble that on_button shows replaces
	/// it.
	/// </summary>
	private void OnButtonPressed()
	{
		Action f = on_button;
		OnClosePressed();
		if (f != null)
		{
			f();
		}
	}

	/// <summary>
	/// Repeat calls do nothing; the zoom-out's end call finds the scene already gone after
	/// CloseAny.
	/// </summary>
	protected virtual void CloseDone()
	{
		if (scene == null)
		{
			return;
		}
		GJGUIEngine.RemoveScene(scene);
		scene = null;
		if (modal)
		{
			GJGUIEngine.UnsetModal();
		}
		if (me == this)
		{
			me = null;
		}
	}
}
