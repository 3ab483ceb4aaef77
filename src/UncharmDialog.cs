using System;

/// <summary>
/// Offers to lift the charm from a city object for its phase's uncharm price.
/// </summary>
[Serializable]
public class UncharmDialog : BigDialog
{
	/// <summary>
	/// The open dialog's scene, null while none is open.
	/// </summary>
	[NonSerialized]
	public static GJGUIScene scene_uncharm;

	/// <summary>
	/// The uncharm button, which the tutorial arrow points at.
	/// </summary>
	[NonSerialized]
	public static GJGUIElement uncharm_button_el;

	private CityObject co;

	public UncharmDialog(CityObject co)
	{
		this.co = co;
		DrawScene("uncharm_dlg");
		scene_uncharm = scene;
		uncharm_button_el = scene.GetElementByName("button");
		scene.GetElementByName("header").SetText(GJL.L("UNCHARM_HDR"));
		scene.GetElementByName("txt").SetText(GJL.L("UNCHARM_TXT", GJL.L(co.data.all_name)));
		scene.GetElementByName("txt_button").SetText(GJL.L("UNCHARM_BTN"));
		co.GetCurBuildPhase().all_uncharm_price.DrawOnDialog(scene, false);
		scene.AddListener("button", new CallableAction(OnUncharmPressed));
	}

	/// <summary>
	/// Scripts waiting for this object's uncharm dialog go on once it is fully shown, so a
	/// tutorial arrow lands on the button where it stays.
	/// </summary>
	protected override void ShowDone()
	{
		base.ShowDone();
		GameScriptEngine.OpenedUncharm(co.id);
	}

	/// <summary>
	/// The dialog closes first; DoUncharm pays (or offers to buy what is missing) and starts the
	/// uncharm.
	/// </summary>
	private void OnUncharmPressed()
	{
		if (!dialog_shown)
		{
			return;
		}
		Close();
		co.DoUncharm();
	}

	protected override void CloseDone()
	{
		if (scene != null)
		{
			co.GetCurBuildPhase().all_uncharm_price.RestoreDrawOnDialog(scene);
		}
		base.CloseDone();
		scene_uncharm = null;
		uncharm_button_el = null;
	}
}
