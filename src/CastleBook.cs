/*
 * Builds the castle book dialog. It shows a storage panel with the next storage level's price or
 * lock, kingdom statistics, four resource bars measured against storage capacity, and population
 * and tax bars. Each of the six bar sprites sits inside an exClipping whose width is the bar's
 * full width times a fill fraction, so only that part of the bar shows. Tax values refresh through
 * an autoupdate on txt_time_2. Collecting tax can spawn a coin effect sized by how full the tax
 * was. The static Update keeps the castle bubble and the castle button blinking in step while the
 * book is closed, and CloseDone destroys the clip objects and clears me.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class CastleBook : BigDialog
	{
	/// <summary>
	/// Coin effect prefabs picked by tax fill in OnTaxCollect. tax_fx holds the one spawned
	/// instance, which KillCoins destroys.
	/// </summary>
	public GameObject tax_fx_prefab_s;
	public GameObject tax_fx_prefab_m;
	public GameObject tax_fx_prefab_l;
	public GameObject tax_fx;
	
	/// <summary>
	/// The open instance: set in the constructor and cleared in CloseDone.
	/// </summary>
	static public CastleBook me;
	/// <summary>
	/// Parallel to prbar_cliprect: index i holds the GameObject and clip for bar i+1, and CloseDone
	/// walks both lists together.
	/// </summary>
	List<GameObject> prbar_cliprect_go = new List<GameObject>();
	List<exClipping> prbar_cliprect = new List<exClipping>();
	/// <summary>
	/// Full bar width, taken from each sprite in turn in the constructor loop, so it ends as the
	/// last bar's width and all six bars are scaled from it.
	/// </summary>
	int orig_prbar_width;
	
	/// <summary>
	/// Set through SetCastleUpgradeQuestDone. It makes the improve button and the castle button
	/// blink.
	/// </summary>
	static bool castle_upgrade_available = false;
	
	/// <summary>
	/// Name of a GUI tutorial arrow that ShowDone shows once and then clears; an empty string means
	/// no arrow.
	/// </summary>
	static public string show_tutorial_arrow_after_open = "";
	
	public CastleBook ()
		{
		me = this;
		if (tax_fx_prefab_s == null) 
			tax_fx_prefab_s = GJCommon.LoadResource("CoinsSmall") as GameObject;
		if (tax_fx_prefab_m == null) 
			tax_fx_prefab_m = GJCommon.LoadResource("CoinsMidle") as GameObject;
		if (tax_fx_prefab_l == null)
			tax_fx_prefab_l = GJCommon.LoadResource("CoinsLarge") as GameObject;
		
		DrawScene("castle_book");

		scene.AddListener("expansion", new CallableAction(UpgradeStorage));
		scene.AddListener("improve", new CallableAction(UpgradeCastle));
		
		
		scene.GetElementByName("txt_header_L").SetText(GJL.L("CBOOK_STORAGE"));
		scene.GetElementByName("txt_header_R").SetText(GJL.L("CBOOK_KINGDOM"));
		
		scene.GetElementByName("txt_ic_1").SetText(GJL.L("RES_WOOD"));
		scene.GetElementByName("txt_ic_2").SetText(GJL.L("RES_AMBER"));
		scene.GetElementByName("txt_ic_3").SetText(GJL.L("RES_ORE"));
		scene.GetElementByName("txt_ic_4").SetText(GJL.L("RES_FOOD"));
		
		scene.GetElementByName("txt_expansion").SetText(GJL.L("CBOOK_STORAGE_UP"));
		scene.GetElementByName("txt_improve").SetText(GJL.L("CBOOK_CASTLE_UP"));
		
		scene.GetElementByName("txt_L_1").SetText(GJL.L("CBOOK_CASTLE_LVL"));
		scene.GetElementByName("txt_L_2").SetText(GJL.L("CBOOK_BUILDINGS_N"));
		scene.GetElementByName("txt_L_3").SetText(GJL.L("CBOOK_TERR_OPENED"));
		scene.GetElementByName("txt_L_4").SetText(GJL.L("CBOOK_FOOD_SPENT"));
		scene.GetElementByName("txt_L_5").SetText(GJL.L("CBOOK_DECORATIONS"));
		
		scene.GetElementByName("txt_pr_bar_L_1").SetText(GJL.L("CBOOK_POPULATION"));
		scene.GetElementByName("txt_pr_bar_L_2").SetText(GJL.L("CBOOK_CASH"));

		scene.GetElementByName("txt_take_away").SetText(GJL.L("CBOOK_TAKE_GOLD"));
		scene.GetElementByName("txt_shild").SetText(GJL.L("CBOOK_SHILD_TXT"));
		
		// The improve button and its text show only when some quest upgrades the castle.
		var upgrade_quest = GetCastleUpgradeQuest();
		scene.GetElementByName("improve").visible = scene.GetElementByName("txt_improve").visible = (upgrade_quest != null);
		
		
		
		DrawStorageUpdate();
		
		// One clip per bar probar_1_L to probar_6_L: bars 1 to 4 are resources, 5 is population
		// and 6 is tax, matching the SetProgressBar calls.
		for(var n=1; n<=6; n++)
			{
			var go = new GameObject("Clipping object");
			var cl = go.AddComponent("exClipping") as exClipping;
			cl.anchor = exPlane.Anchor.TopLeft;
			
			var spr = scene.GetElementByName("probar_" + n + "_L").spr;
			orig_prbar_width = (int)(cl.width = spr.width);
			// The clip is as tall as the screen and its y is set to half the screen height, while
			// x follows the sprite.
			cl.height = GJGUIEngine.screen_height;
			
			// set position
			go.transform.position = spr.transform.position;
			int ch = GJGUIEngine.screen_height / 2;
			Vector3 p = go.transform.position;
			p.y = ch;
			go.transform.position = p;
			
			cl.AddPlane(spr);
			prbar_cliprect.Add(cl);
			prbar_cliprect_go.Add(go);
			}
		
		
		// TryNewChestLvl runs before UpdateStats so the level text reflects any chest level just
		// reached.
		MainGame.player.TryNewChestLvl();
		UpdateStats();
		
		Sound.Play(Sound.SND_OPEN_CASTLE_BOOK);
		
		// Opening the book hides the tutorial arrow over the castle object, if the map has one.
		var castle_co = (MainGame.player.GetCurrentMap() as PlayerMap ).FindObjectOfType(CityObject.T_ANY_TYPE, CityObject.CASTLE_CO_ID);
		if(castle_co != null)
			{
			castle_co.HideTutorialArrow();
			}
		
		show_tutorial_arrow_after_open = "";
		}
	
	public static void SetCastleUpgradeQuestDone(bool v)
		{
		castle_upgrade_available = v;
		}
	
	/// <summary>
	/// Castle level is shown 1-based. Each resource bar is held over capacity: 150 wood against a
	/// capacity of 300 gives 0.5, a half-width bar.
	/// </summary>
	void UpdateStats()
		{
		var res = MainGame.player.GetCurStorageCapacity();
		
		scene.GetElementByName("txt_level").SetText(GJL.L("CBOOK_POPULATION_LVL", MainGame.player.cur_chest_lvl));
		
		scene.GetElementByName("txt_L_1_2").SetText((MainGame.player.cur_castle_lvl+1) + "");
		scene.GetElementByName("txt_L_2_2").SetText(MainGame.player.GetNumberOfBuildings() + "");
		scene.GetElementByName("txt_L_3_2").SetText(MainGame.player.total_exp_bought + "");
		scene.GetElementByName("txt_L_4_2").SetText(MainGame.player.total_food_spent + "");
		scene.GetElementByName("txt_L_5_2").SetText((MainGame.player.GetCurrentMap() as PlayerMap).map_decor.Count + "");
		
		scene.GetElementByName("txt_pr_bar_1").SetText(MainGame.player.wood + " / " + res.wood);
		scene.GetElementByName("txt_pr_bar_2").SetText(MainGame.player.amber + " / " + res.amber);
		scene.GetElementByName("txt_pr_bar_3").SetText(MainGame.player.ore + " / " + res.ore);
		scene.GetElementByName("txt_pr_bar_4").SetText(MainGame.player.food + " / " + res.food);
		
		SetProgressBar(1, ((float)MainGame.player.wood) /  res.wood);
		SetProgressBar(2, ((float)MainGame.player.amber) /  res.amber);
		SetProgressBar(3, ((float)MainGame.player.ore) /  res.ore);
		SetProgressBar(4, ((float)MainGame.player.food) /  res.food);
		
		scene.GetElementByName("txt_pr_bar_L").SetText( TaxInfo.GetPopText(MainGame.player, MainGame.game_data));
		scene.GetElementByName("txt_pr_bar_L2").SetText("?");
		
		scene.AddListener("take_away", new CallableAction(OnTaxCollect));
		
		// Removing first keeps one autoupdate on the element when UpdateStats runs again, as
		// OnUpgradeStorage does. The autoupdate calls UpdateTaxInfo.
		GJGUIEngine.RemoveAutoupdate(scene.GetElementByName("txt_time_2"));
		GJGUIEngine.AddAutoupdate(scene.GetElementByName("txt_time_2"), new CompilerGenerated.ai(UpdateTaxInfo));
		
		// Blinks once the tax fill reaches 1 or more.
		scene.GetElementByName("take_away").blinking = !(GetTaxFillPart() < 1);
		scene.GetElementByName("improve").blinking = castle_upgrade_available;
		}
	
	/// <summary>
	/// Bar 5 is population over the next chest's need_pop, and bar 6 is the tax fill. Returns the
	/// player's tax collect time string.
	/// </summary>
	public virtual string UpdateTaxInfo()
		{
		SetProgressBar(5, ((float)MainGame.player.population) /  MainGame.player.castle_next_chest.need_pop);
		SetProgressBar(6, GetTaxFillPart());
		scene.GetElementByName("txt_pr_bar_L2").SetText(MainGame.player.tax_value + " / " + MainGame.player.castle_chest.income.coins);
		return MainGame.player.AutoUpdateTaxCollectTime();
		}
	
	/// <summary>
	/// Collected tax over the current chest's coin income: 30 out of 120 gives 0.25.
	/// </summary>
	public static float GetTaxFillPart()
		{
		return ((float)MainGame.player.tax_value) /  MainGame.player.castle_chest.income.coins;
		}

	
	public virtual void UpdateTaxIncome()
		{
		}
	
	/// <summary>
	/// Does nothing while the dialog waits to close. Otherwise it hides both upgrade arrows,
	/// finishes closing at once through CloseDone and opens StorageUp.
	/// </summary>
	void UpgradeStorage()
		{
		if(waiting_for_close) return;
		
		GameGUI.HideTutorialArrowGUI("castle_up_button");
		GameGUI.HideTutorialArrowGUI("storage_up_button");
		
		CloseDone();
		new StorageUp();
		}
	
	/// <summary>
	/// Raises the storage level by one, redraws the storage panel and stats, then reports the new
	/// level to the storage quest objective.
	/// </summary>
	void OnUpgradeStorage()
		{
		if(waiting_for_close) return;
		
		StorageLevel nextstorlvl = MainGame.player.GetNextStorageLvl();
		MainGame.player.cur_storage_lvl ++;
		DrawStorageUpdate();
		UpdateStats();
		MainGame.player.quests.CheckQuestObjective( QuestObjective.ACT_HAVE_STORAGE, MainGame.player.cur_storage_lvl );
		
		}
	
	/// <summary>
	/// Has three outcomes: the next level is unlocked and the expansion button shows; it is locked
	/// and the lock texts show; or there is no next level, so the header says max and the lock
	/// elements are hidden.
	/// </summary>
	void DrawStorageUpdateInfo()
		{
		StorageLevel nextstorlvl = MainGame.player.GetNextStorageLvl();
		
		scene.GetElementByName("stor_txt_time").visible = false;
		scene.GetElementByName("stor_i_time").visible = false;
		
		
		if (nextstorlvl != null )
			{
			int n = nextstorlvl.price.DrawNeedOnSmallIconDialog(scene, "stor_", false);
			
			// IsLocked runs before last_lock_case is read, so the lock texts come from the case
			// found by this check.
			if (!nextstorlvl.@lock.IsLocked( MainGame.player ) )
				{
				scene.GetElementByName("stor_header").SetText(GJL.L("CBOOK_STORAGE_HEADER"));
				ShowStorUpButton(true);
				}
			else
				{
				
				scene.GetElementByName("stor_header").SetText(GJL.L("CBOOK_STORAGE_HEADER"));
				ShowStorUpButton(false);
				
				scene.GetElementByName("lock_txt").SetText(nextstorlvl.@lock.last_lock_case.lock_text);
				scene.GetElementByName("lock_obj").SetText(nextstorlvl.@lock.last_lock_case.lock_obj_text);
				
				scene.AddListener("take_away", null);
				}
			}
		else
			{
			ShowStorUpButton(false);
			
			scene.GetElementByName("stor_header").SetText(GJL.L("CBOOK_STORAGE_LVL_MAX"));
			scene.GetElementByName("lock_txt").visible = false;
			scene.GetElementByName("lock_obj").visible = false;
			scene.GetElementByName("stamp").visible = false;
			scene.GetElementByName("lock_storage").visible = false;
			}
		}
	
	/// <summary>
	/// Hides all four price icon and text pairs first, so any slot the next level's price does not
	/// redraw stays hidden.
	/// </summary>
	public virtual void DrawStorageUpdate()
		{
		for(int n=1; n<=4; n++)
			{
			var ico = scene.GetElementByName("stor_i_" + n);
			var txt = scene.GetElementByName("stor_txt_" + n);
			ico.visible = txt.visible = false;
			}
		
		DrawStorageUpdateInfo();
		}
	
	/// <summary>
	/// The expansion button and the lock elements are shown opposite to each other. While locked,
	/// the expansion element is shifted by 170 and clicking the lock points the tutorial arrow at
	/// castle upgrade.
	/// </summary>
	void ShowStorUpButton(bool visible)
		{
		scene.GetElementByName("txt_expansion").visible = visible;
		scene.GetElementByName("expansion").visible = visible;
		
		scene.GetElementByName("lock_txt").visible = !visible;
		scene.GetElementByName("lock_obj").visible = !visible;
		scene.GetElementByName("stamp").visible = !visible;
		scene.GetElementByName("lock_storage").visible = !visible;
		
		if(!visible)
			scene.AddListener("lock_storage", new CallableAction(ArrowToCastleUp));
		
		if(!visible)
			scene.GetElementByName("expansion").user_dx = 170;
		else 
			scene.GetElementByName("expansion").user_dx = 0;
		
		}
	
	
	/// <summary>
	/// Moves the tutorial arrow from the storage button to the castle upgrade button.
	/// </summary>
	void ArrowToCastleUp()
		{
		GameGUI.HideTutorialArrowGUI("storage_up_button");
		GameGUI.ShowTutorialArrowGUI("castle_up_button");
		}
	
	
	/// <summary>
	/// After the base close, destroys the coin effect and hides the three arrows this dialog may
	/// have shown.
	/// </summary>
	protected override void Close()
		{
		base.Close();
		KillCoins();
		
		GameGUI.HideTutorialArrowGUI("close");
		GameGUI.HideTutorialArrowGUI("castle_up_button");
		GameGUI.HideTutorialArrowGUI("storage_up_button");
		}
	
	protected virtual void KillCoins()
		{
		if(tax_fx != null)
			Object.Destroy(tax_fx);
		}
	
	/// <summary>
	/// Returns the first quest with a description whose upgrade_castle_lvl is not -1, or null when
	/// there is none.
	/// </summary>
	public static Quest GetCastleUpgradeQuest()
		{
		foreach(Quest quest in MainGame.player.quests.quests)
			{
			if(quest.description == null) continue;
			if(quest.description.upgrade_castle_lvl == -1) continue;
			return quest;
			}
		return null;
		}
	
	void UpgradeCastle()
		{
		if(waiting_for_close) return;
		
		OpenCastleUpgradeQuest();
		}
	
	/// <summary>
	/// Static, so it can run without the book open. The arrows are hidden either way, but the
	/// dialog opens only when a quest exists.
	/// </summary>
	static public void OpenCastleUpgradeQuest()
		{
		var upgrade_quest = GetCastleUpgradeQuest();
		
		
		GameGUI.HideTutorialArrowGUI("castle_up_button");
		GameGUI.HideTutorialArrowGUI("storage_up_button");
		
		if(upgrade_quest != null)
			new UpgradeCastleDialog(upgrade_quest);
		}
	
	/// <summary>
	/// The fill is read before CollectTax. Above 0.7 gives the large effect, above 0.4 the medium
	/// one and above 0.05 the small one, so 0.5 picks medium. At 0.05 or less no effect spawns and
	/// the old one is kept. The effect is centred on take_away, divided by retina_factor, at z -13.
	/// </summary>
	public virtual void OnTaxCollect()
		{
		Sound.Play(Sound.SND_COLLECT_TAXES);
		
		var part = GetTaxFillPart();
		scene.GetElementByName("take_away").SetBlinkingOff();

		GameObject fx_prefab = null;

		if(!(part <= 0.05f))
			{
			KillCoins();
			if (!(part <= 0.7f))
				fx_prefab = tax_fx_prefab_l;
			else if (!(part <= 0.4f))
				fx_prefab = tax_fx_prefab_m;
			else 
				fx_prefab = tax_fx_prefab_s;


			var e = scene.GetElementByName("take_away");
			if(fx_prefab == null)
				Debug.LogError("tax_fx_prefab is null for tax_part = " + part);
			else
				tax_fx = (GameObject)Object.Instantiate(fx_prefab, new Vector3( (e.spr.transform.position.x+e.width/2)/MainGame.prefs.retina_factor, (e.spr.transform.position.y-e.height/2)/MainGame.prefs.retina_factor, -13), Quaternion.Euler(new Vector3(0,0,0)));
			}
		
		MainGame.player.CollectTax();
		var castle = (MainGame.player.GetCurrentMap() as PlayerMap).castle;
		if(castle != null) castle.SetBubble("");
		
		GameScriptEngine.TaxCollected();
		GameGUI.HideTutorialArrowGUI("tax_button");
		}
	
	/// <summary>
	/// Does nothing unless the current map is a PlayerMap. Shows the castle_orb bubble when the tax
	/// is full, and makes the castle button blink when the tax is full or an upgrade is available.
	/// </summary>
	static public void Update()
		{
		PlayerMap pm = MainGame.player.GetCurrentMap() as PlayerMap;
		if(pm == null) return;
		
		var castle = pm.castle;
		
		bool tax_full = !(GetTaxFillPart() < 1);
		if(castle != null) castle.SetBubble((tax_full) ? "castle_orb" : "");
		
		GameGUI.castle_button.blinking = tax_full || castle_upgrade_available;
		}
	
	/// <summary>
	/// Drops the prefabs, tells the script engine, clears me, clears and destroys every clip
	/// object, nulls both lists and resets waiting_for_close.
	/// </summary>
	protected override void CloseDone ()
		{
		base.CloseDone ();
		
		tax_fx_prefab_s=null;
		tax_fx_prefab_m=null;
		tax_fx_prefab_l=null;
		GameScriptEngine.CastleClosed();
		me = null;
		for(int i=0; i<prbar_cliprect.Count; i++)
			{
			prbar_cliprect[i].Clear();
			Object.Destroy(prbar_cliprect_go[i]);
			}
		prbar_cliprect = null;
		prbar_cliprect_go = null;
		
		BigDialog.waiting_for_close = false;
		}
	
	/// <summary>
	/// Reports the opening, then shows the queued arrow once and clears it.
	/// </summary>
	protected override void ShowDone()
		{
		base.ShowDone();
		GameScriptEngine.CastleOpened();
		Debug.Log("CastleOpened");
		
		if(show_tutorial_arrow_after_open != "")
			{
			GameGUI.ShowTutorialArrowGUI(show_tutorial_arrow_after_open);
			show_tutorial_arrow_after_open = "";
			}
		}
	
	/// <summary>
	/// n is 1-based. With a full width of 200 and a fill of 0.25, the clip is 50 wide; a fill above
	/// 1 makes the clip wider than the bar.
	/// </summary>
	void SetProgressBar(int n, float percent)
		{
		prbar_cliprect[n-1].width = orig_prbar_width * percent;
		}
	}
