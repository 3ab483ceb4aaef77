using System;
using UnityEngine;

/// <summary>
/// Referral codes: shows the player's own code, to share, and takes a friend's code from the
/// on-screen keyboard, which RefFactory.UseRef sends. RefFactory closes the window when the code
/// is accepted; an error message window replaces it.
/// </summary>
[Serializable]
public class RefCodeWindow : BigDialog
{
	[NonSerialized]
	public static RefCodeWindow me;

	[NonSerialized]
	public static bool visible;

	/// <summary>
	/// True until the referral server has answered; RefFactory then calls DrawCodeWindow(true).
	/// </summary>
	public bool waiting_code;

	[NonSerialized]
	private TouchScreenKeyboard keyboard;

	public RefCodeWindow()
	{
		me = this;
		visible = true;
		DrawScene("ref_code");
		scene.GetElementByName("header").SetText(GJL.L("REF_HDR"));
		scene.GetElementByName("txt_own").SetText(GJL.L("REF_OWN_CODE_TXT"));
		scene.GetElementByName("txt_friend").SetText(GJL.L("REF_FRIEND_CODE_TXT"));
		scene.GetElementByName("txt_input").SetText(GJL.L("REF_ENTER_CODE"));
		scene.AddListener("input", new CallableAction(OnInputPressed));
		DrawCodeWindow(MainGame.player.ref_code != string.Empty);
		// Starts the login again if the first one failed; it does nothing while one is running.
		if (waiting_code)
		{
			RefFactory.OnInit();
		}
	}

	/// <summary>
	/// ready: the server has answered, so the code shown is final, or missing when it gave none.
	/// Sharing is offered only with a code.
	/// </summary>
	public virtual void DrawCodeWindow(bool ready)
	{
		waiting_code = !ready;
		bool has_code = ready && MainGame.player.ref_code != string.Empty;
		scene.GetElementByName("txt_code").SetText(has_code ? MainGame.player.ref_code : GJL.L(ready ? "REF_NO_CODE" : "REF_WAIT_CODE"));
		InitSharingButtons(has_code);
	}

	protected override void OnShare()
	{
		GJSocial.PostRefcode(MainGame.me.game_options.share_fb, MainGame.me.game_options.share_twitter, MainGame.player.ref_code);
	}

	/// <summary>
	/// No second code is typed while one is on its way to the server.
	/// </summary>
	private void OnInputPressed()
	{
		if (keyboard == null && RefFactory.cur_state != RefFactory.WAIT_REF_USE)
		{
			keyboard = TouchScreenKeyboard.Open(string.Empty);
		}
	}

	/// <summary>
	/// The typed text shows as it is typed; the code is sent when the keyboard is done with it.
	/// </summary>
	public static void Update()
	{
		if (me == null || me.keyboard == null || me.scene == null)
		{
			return;
		}
		string code = me.keyboard.text.Trim();
		me.scene.GetElementByName("txt_input").SetText(code);
		if (me.keyboard.done)
		{
			me.keyboard = null;
			if (code != string.Empty)
			{
				RefFactory.UseRef(code);
			}
		}
	}

	public virtual void DoClose()
	{
		Close();
	}

	protected override void CloseDone()
	{
		base.CloseDone();
		keyboard = null;
		if (me == this)
		{
			me = null;
			visible = false;
		}
	}
}
