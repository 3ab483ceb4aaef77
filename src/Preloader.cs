using UnityEngine;
using Boo.Lang;
using Boo.Lang.Runtime;

[System.Serializable]
public class Preloader
{
	[System.NonSerialized]
	public static bool visible;

	[System.NonSerialized]
	public static Preloader me;

	[System.NonSerialized]
	public static string PRL_PREFIX = "";

	[System.NonSerialized]
	public static int LOCALE_NAME_X = 13;

	[System.NonSerialized]
	public static int LOCALE_NAME_Y = -184;

	[System.NonSerialized]
	public static int BAR_X = 28;

	[System.NonSerialized]
	public static int BAR_Y = -348;

	[System.NonSerialized]
	public static float SCALE = 1;

	[System.NonSerialized]
	protected static DynamicPicture pic;

	[System.NonSerialized]
	protected static DynamicPicture bar;

	[System.NonSerialized]
	protected static DynamicPicture copyright;

	[System.NonSerialized]
	protected static DynamicPicture name;

	[System.NonSerialized]
	private static ICallable func;

	[System.NonSerialized]
	private static int parts;

	[System.NonSerialized]
	private static int cur_part;

	[System.NonSerialized]
	private static int sub_part;

	[System.NonSerialized]
	private static ICallable waiting_function;

	[System.NonSerialized]
	private static GameObject text_field_go;

	[System.NonSerialized]
	private static exSpriteFont text_field_txt;

	[System.NonSerialized]
	private static GameObject text_field_go2;

	[System.NonSerialized]
	private static exSpriteFont text_field_txt2;

	[System.NonSerialized]
	private static GameObject text_field_go_id;

	[System.NonSerialized]
	private static exSpriteFont text_field_txt_id;

	[System.NonSerialized]
	private static ICallable end_func;

	[System.NonSerialized]
	private static bool shown_message_window;

	/// <summary>
	/// load_function is called with the current part index and must return true when that part is
	/// finished; returning false repeats the same index on the next Update.
	/// </summary>
	public Preloader (ICallable load_function, int parts, ICallable end_func)
	{
		me = this;
		Preloader.parts = parts;
		cur_part = 0;
		func = load_function;
		Preloader.end_func = end_func;
		string localeCode = GJL.GetLocaleCode();
		// A locale caption exists only for non-English locales, so `name` may stay null and later
		// code null-checks it.
		if (localeCode != "en") {
			name = new DynamicPicture("Preloader/" + PRL_PREFIX + "prl_locale_" + localeCode);
			name.SetXY(LOCALE_NAME_X * SCALE, LOCALE_NAME_Y * SCALE);
			name.SetZ(-10.5f);
			name.scale = SCALE;
		}
		pic = new DynamicPicture("Preloader/" + PRL_PREFIX + "prl_background", string.Empty, true, new Vector2(1024, 1024));
		pic.scale = SCALE;
		bar = new DynamicPicture("Preloader/" + PRL_PREFIX + "prl_progresbar_full", "CyreVex/Progressbar");
		bar.scale = SCALE;
		bar.SetZ(-11);
		bar.SetXY(BAR_X * SCALE, BAR_Y * SCALE);
		// On a test server every created picture gets the same semi-transparent reddish tint so
		// the build is easy to tell apart.
		if (MainGame.cfg.test_server) {
			if (!RuntimeServices.EqualityOperator(pic, null)) {
				pic.SetTint(new Color(0.7f, 0.2f, 0.2f, 0.5f));
			}
			if (!RuntimeServices.EqualityOperator(name, null)) {
				name.SetTint(new Color(0.7f, 0.2f, 0.2f, 0.5f));
			}
			if (!RuntimeServices.EqualityOperator(bar, null)) {
				bar.SetTint(new Color(0.7f, 0.2f, 0.2f, 0.5f));
			}
		}
		copyright = new DynamicPicture("Preloader/copyright_text", string.Empty);
		copyright.scale = SCALE;
		copyright.SetZ(-11);
		int copyright_x = (int)(-GJScreenCore.width / 2 + (copyright.width / 2 - 30) * SCALE);
		int extra_width = (int)(GJScreenCore.width - pic.width * SCALE);
		if (extra_width > 0) {
			copyright_x += (int)Mathf.Floor(extra_width / 2);
		}
		int copyright_y = (int)(-GJScreenCore.height / 2 + copyright.height / 2 * SCALE);
		int art_height = ((!GameGUI.retina_phone) ? 768 : 640);
		int extra_height = (int)(GJScreenCore.height - art_height * SCALE);
		if (extra_height > 0) {
			copyright_y += (int)Mathf.Floor(extra_height / 2);
		}
		copyright.SetXY(copyright_x, copyright_y);
		SetPercent(0);
		visible = true;
	}

	/// <summary>
	/// Builds the message overlay only once; the flag keeps repeated calls from spawning more text
	/// objects until HideMessage clears it.
	/// </summary>
	private static void ShowMessage()
	{
		if (!shown_message_window)
		{
			shown_message_window = true;
			MainGame.me.black_square2.renderer.enabled = true;
			MainGame.me.black_square2.transform.localScale = new Vector3(71 * SCALE, 10f, 17 * SCALE);
			float message_y = Mathf.Round(GJScreenCore.height / 4);
			Vector3 position = MainGame.me.black_square2.transform.position;
			position.y = message_y;
			MainGame.me.black_square2.transform.position = position;
			text_field_go2 = (GameObject)GameObject.Instantiate(PopupText.prefab, MainGame.me.black_square2.transform.position, Quaternion.Euler(new Vector3(0f, 0f, 0f)));
			text_field_txt2 = text_field_go2.GetComponent("exSpriteFont") as exSpriteFont;
			text_field_txt2.anchor = exPlane.Anchor.MidCenter;
		}
	}

	public static void ShowMessageIfNeeded()
	{
		// The low-screen warning appears only when screen height is at most 690; the text is set
		// after ShowMessage because that call creates the text field.
		if (GJScreenCore.height <= 690)
		{
			ShowMessage();
			text_field_txt2.text = GJL.GetAndroidLowMessage();
		}
	}

	public static void ShowInternetMessage()
	{
		ShowMessage();
		text_field_txt2.text = GJL.GetNeedToDownloadMessage();
	}

	private static void GoToFairyFarm()
	{
		Application.OpenURL("https://itunes.apple.com/app/volsebnaa-ferma/idYOUR_APP_ID");
	}

	public static void HideMessage()
	{
		if (shown_message_window)
		{
			shown_message_window = false;
			MainGame.me.black_square2.renderer.enabled = false;
			GameObject.Destroy(text_field_go2);
			text_field_go2 = null;
			text_field_txt2 = null;
		}
	}

	/// <summary>
	/// Order matters: hiding the message and clearing `visible` first stops Update from calling the
	/// loader again, and `me` is cleared before end_func runs, so the callback sees no active
	/// preloader.
	/// </summary>
	protected virtual void Destroy()
	{
		Debug.Log("Preloader.Destroy");
		HideMessage();
		visible = false;
		pic.Destroy();
		bar.Destroy();
		copyright.Destroy();
		if (!RuntimeServices.EqualityOperator(name, null))
		{
			name.Destroy();
		}
		GameObject.Destroy(text_field_go);
		text_field_go = null;
		text_field_txt = null;
		if (text_field_go_id != null)
		{
			GameObject.Destroy(text_field_go_id);
			text_field_go_id = null;
			text_field_txt_id = null;
		}
		me = null;
		end_func.Call(new object[0]);
		// Pushes the main black square back to z -90 and makes it fully transparent once loading
		// ends.
		Vector3 position = MainGame.me.black_square.transform.position;
		position.z = -90;
		MainGame.me.black_square.transform.position = position;
		MainGame.me.SetBlackSquareAlpha(0);
		bar = null;
		pic = null;
		name = null;
		System.GC.Collect();
	}

	/// <summary>
	/// When set, Update calls this function first each frame and skips loading work until it
	/// returns true.
	/// </summary>
	public static void SetWaitingFunction(ICallable f)
	{
		waiting_function = f;
	}

	/// <summary>
	/// The bar's shader reads `_Percent` to decide how much of the bar to fill; missing bar or
	/// material is only logged.
	/// </summary>
	private static void SetPercent(float p)
	{
		if (RuntimeServices.EqualityOperator(bar, null))
		{
			Debug.LogError("Preloader.SetPercent(" + p + ") error: bar is null");
		}
		else if (bar.material == null)
		{
			Debug.LogError("Preloader.SetPercent(" + p + ") error: bar.material is null");
		}
		else
		{
			bar.material.SetFloat("_Percent", p);
		}
	}

	/// <summary>
	/// Must run after the constructor, since it positions the text 15 scaled units above `bar` and
	/// one unit in front; SetText depends on this field existing.
	/// </summary>
	public static void InitTextField()
	{
		PopupText.InitPrefab();
		text_field_go = (GameObject)GameObject.Instantiate(PopupText.prefab, bar.position + new Vector3(0f, 15 * SCALE, -1), Quaternion.Euler(new Vector3(0f, 0f, 0f)));
		text_field_txt = text_field_go.GetComponent("exSpriteFont") as exSpriteFont;
		text_field_txt.text = string.Empty;
	}

	public static void InitTextFieldID(string player_id)
	{
		PopupText.InitPrefab();
		GameObject id_prefab = GJCommon.LoadResource("Player ID text prefab") as GameObject;
		// A missing prefab resource leaves no ID label, and Destroy then skips it.
		if (!(id_prefab == null))
		{
			// Anchors the label 5 pixels in from the top-left screen corner.
			text_field_go_id = (GameObject)GameObject.Instantiate(id_prefab, new Vector3(-Screen.width / 2 + 5, Screen.height / 2 - 5, -20f), Quaternion.Euler(new Vector3(0f, 0f, 0f)));
			text_field_txt_id = text_field_go_id.GetComponent("exSpriteFont") as exSpriteFont;
			text_field_txt_id.text = "Player ID: " + player_id + ", ver: " + AssetsVer.BUILD_VERSION + " / " + AssetsVer.GAME_DATA_BUILD_VERSION;
		}
	}

	public static void SetText(string t)
	{
		text_field_txt.text = t;
	}

	/// <summary>
	/// Does nothing until the constructor sets `visible`, and stops once Destroy clears it.
	/// </summary>
	public static void Update()
	{
		if (visible)
		{
			if (!RuntimeServices.EqualityOperator(waiting_function, null))
			{
				bool done_waiting = RuntimeServices.UnboxBoolean(waiting_function.Call(new object[0]));
				Debug.Log("wres = " + done_waiting);
				if (!done_waiting)
				{
					return;
				}
			}
			if (RuntimeServices.UnboxBoolean(func.Call(new object[] { cur_part })))
			{
				cur_part++;
				sub_part = 0;
			}
			if (cur_part >= parts)
			{
				Debug.Log("Destroying preloader");
				me.Destroy();
			}
			else
			{
				// Fill fraction is completed parts over total; with 4 parts and cur_part 1 this
				// gives 0.25.
				SetPercent((float)cur_part / (float)parts + (float)sub_part * 0.2f);
			}
		}
	}
}
