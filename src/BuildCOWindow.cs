using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public partial class BuildCOWindow
	{
	/// <summary>
	/// Points at the most recently constructed window; OnClose clears it before the close animation
	/// starts, so it is null while the window is zooming out.
	/// </summary>
	static public BuildCOWindow me;

	GJGUIScene scene;
	CityObject co;

	GameRes res;
	List<GameResDescription> reslist;
	List<int> donate_prices;
	
	
	public BuildCOWindow (CityObject co, GameRes gameres)
		{
		this.co = co;
		me = this;
		res = gameres;
		
		
		// The scene must exist before any element lookup or listener below, and Redraw runs before
		// the donate listeners are attached.
		scene = GJGUIEngine.DrawScene("build_co", 0,0,1);
		scene.AddListener("close", new CallableAction(OnClose), true);
		scene.AddListener("build", new CallableAction(delegate { OnBuildClick(); }));
		scene.GetElementByName("txt_header").SetText(GJL.L(co.data.all_name));

		scene.GetElementByName("btn_txt").SetText(GJL.L("FINISH_BUILD"));
		
		if( !GameGUI.retina_phone )
			{
			scene.GetElementByName("buy_1").SetText(GJL.L("BUY"));
			scene.GetElementByName("buy_2").SetText(GJL.L("BUY"));
			scene.GetElementByName("buy_3").SetText(GJL.L("BUY"));
			}
		
		Redraw();


		scene.AddListener("dbtn_1", new CallableAction(OnDonateButtonClicked_1));
		scene.AddListener("dbtn_2", new CallableAction(OnDonateButtonClicked_2));
		scene.AddListener("dbtn_3", new CallableAction(OnDonateButtonClicked_3));

		scene.AnimateFX(GJGUIScene.FX_ZOOM_IN, GameGUI.APPEAR_HINT_ZOOM_ANIMATION_TIME);
		Sound.Play(Sound.SND_OPEN_DIALOG);
		}
	
	public virtual void DoClose()
		{
		OnClose();
		}
	
	/// <summary>
	/// n is 1-based like the donate buttons, so n = 1 reads reslist[0].
	/// </summary>
	void ShowInfo(int n)
		{
		if(MainGame.game_data.GetItem(reslist[n-1].item_id).ShowHintCO())
			OnClose();
		}
	
	void OnDonateButtonClicked_1()
		{
		OnDonateButtonClicked(1);
		}
	
	void OnDonateButtonClicked_2()
		{
		OnDonateButtonClicked(2);
		}
	
	void OnDonateButtonClicked_3()
		{
		OnDonateButtonClicked(3);
		}
	
	
	
	
	void OnDonate(object obj)
		{
		GameRes res = obj as GameRes;
		
		MainGame.player.AddRes(res);
		
		Redraw();
		}
	
	
	
	/// <summary>
	/// The progress bar and bubble reset run right away, while OnBuild runs only from the SpendRes
	/// callback.
	/// </summary>
	void OnBuildClick()
		{
		MainGame.player.SpendRes(co.GetCurBuildPhase().price, delegate { OnBuild(); });
		
		ProgressBar bar = ProgressBar.Create(co, 1.2f, null);
		bar.SetBuildingIcon();
		
		co.SetBubble("");
		}
	
	void OnBuild()
		{
		co.StartBuildPhase();
		
		OnClose();
		}
		
	
	public virtual void CloseImmidiate()
		{
		// Guards against a second call, since OnClose schedules this as the animation callback and
		// DoClose can also reach it.
		if(scene == null) return;
		
		scene.GetElementByName("iback_1").spacing_hor = -113;
		scene.Update();
		
		GJGUIEngine.RemoveScene(scene);
		scene = null;
		
		GJGUIEngine.UnsetModal();
		}
	
	
	/// <summary>
	/// Returns early once the scene is gone, so repeated closes do not start a second animation.
	/// </summary>
	public virtual void OnClose()
		{
		if(scene == null) return;
		
		me = null;
		
		scene.AnimateFX(GJGUIScene.FX_ZOOM_OUT, GameGUI.APPEAR_HINT_ZOOM_OUT_ANIMATION_TIME, new CallableAction(CloseImmidiate));
		Sound.Play(Sound.SND_CLOSE_DIALOG_DOWN);
		}


	/// <summary>
	/// Draws the price of the phase as "held / needed" for each part, the phase time, and a donate
	/// button on each of the first three parts that is still short, with its crystal price. A part
	/// with no crystal price (an item that cannot be bought) offers its hint instead.
	/// </summary>
	void Redraw()
		{
		if(scene == null) return;
		
		reslist = res.GetResourcesDescription();
		donate_prices = new List<int>();
		res.DrawOnDialog(scene, true);
		
		for(int i = 1; i <= 3; i++)
			{
			bool short_of = i <= reslist.Count && reslist[i-1].need_more > 0;
			int price = short_of ? (int)reslist[i-1].buy_need_price : 0;
			if(i <= reslist.Count) donate_prices.Add(price);
			
			scene.GetElementByName("dbtn_" + i).visible = short_of;
			scene.GetElementByName("dtxt_" + i).visible = short_of;
			scene.GetElementByName("dtxt_" + i).SetText(price > 0 ? price.ToString() : GJL.L("INFO"));
			if( !GameGUI.retina_phone ) scene.GetElementByName("buy_" + i).visible = short_of;
			}
		
		// The phase whose price is shown: ShowBuildUpMenu may pass the next phase's price.
		CityObjectPhase phase = co.GetCurBuildPhase();
		foreach(CityObjectPhase p in co.data.build_phase)
			if(p.price == res) phase = p;
		scene.GetElementByName("txt_time").SetText(GameGUI.FormatTime(phase.phase_time));
		}
	
	/// <summary>
	/// n is 1-based like the donate buttons. Pays the crystal price of what is still short of
	/// part n, then OnDonate adds that part and redraws.
	/// </summary>
	void OnDonateButtonClicked(int n)
		{
		Redraw();
		if(reslist == null || n > reslist.Count || reslist[n-1].need_more <= 0) return;
		
		if(donate_prices[n-1] == 0)
			{
			ShowInfo(n);
			return;
			}
		
		GameRes part = reslist[n-1].ToGameRes(reslist[n-1].need_more);
		MainGame.player.BuyWithCrystals(donate_prices[n-1], delegate { OnDonate(part); }, co.GetPopTextCoords());
		}
	}
