/*
 * Shows the bank dialog that sells crystal and gold packs through platform purchases, tracked by
 * the static me and visible. ShowBank requests store product data or a server connection and then
 * opens the window. Without price data the window shows a loading text. Otherwise DrawBank fills
 * each price button, the x3 markers of any live preset, and the free-crystals offer that launches
 * the offer wall. SetLoadingState, SetCriVisible, SetGoldVisible and ShowBonus each switch whole
 * groups of named elements, and each clears visible if the scene is already gone.
 */
using System;
using UnityEngine;
[Serializable]
public partial class BankWindow : BigDialog
{
	[NonSerialized]
	public static  BankWindow me = null ;
	[NonSerialized]
	public static bool visible = false;
	[NonSerialized]
	private static bool blink_free_crystals = true;
	[NonSerialized]
	public static bool special_offer_is_on = true;
	[NonSerialized]
	public static bool show_tutorial_arrow_on_special_offer;
	
public BankWindow() {
  Debug.Log("BankWindow");
  visible = true;
  
  SideFairyBubble.CloseAny();
  
  DrawScene("bank");
  me = this;

  scene.GetElementByName("header").SetText( GJL.L("HDR_BANK"));

  
  // The offer text starts empty; DrawBank sets it once prices are in.
  if( scene.IsElementPresent("sp_offer") )
    scene.GetElementByName("txt_sp_offer").SetText(string.Empty);
    
  // The bonus panel shows only when loaded price data carries a bonus.
  ShowBonus( MainGame.prices.has_bonus && MainGame.prices.has_data );

  // Old price data is enough to draw the buttons. With neither, the window waits in the loading
  // state with every x3 marker hidden.
  if( MainGame.prices.has_data || MainGame.prices.has_old_data )
  {
    Debug.Log("BankWindow has_data = true");
    DrawBank();
  }
  else
  {
    Debug.Log("BankWindow has_data = false");
    SetLoadingState(true);
    
    HideDrawX3();
    HideDrawSX3();
  }
  
  
  GameGUI.HideAllTutorialArrows();
  MainGame.sponsor_pay.need_check_coins = true;
  show_tutorial_arrow_on_special_offer = false;
}

 private void UpdateSpecialOfferVisibility()
 {
    // The offer shows only when BUILD_VERSION is not past LAST_BUILD_VERSION and current price
    // data is loaded; old data alone hides it.
    bool show_offer = AssetsVer.BUILD_VERSION <= AssetsVer.LAST_BUILD_VERSION;
    
    if(show_offer)
      show_offer = MainGame.prices.has_data;

    this.scene.GetElementByName("txt_sp_offer").visible = show_offer;
    this.scene.GetElementByName("sp_offer").visible = show_offer;
    
    if(this.scene.IsElementPresent("ic_sp_offer"))
      this.scene.GetElementByName("ic_sp_offer").visible = show_offer;
    
    if(this.scene.IsElementPresent("act_sp"))
      this.scene.GetElementByName("act_sp").visible = show_offer && scene.GetElementByName("act_sp").visible;
    
    special_offer_is_on = show_offer;
  }
  
  private void OnFreeCrystalsClicked()
  {
    if(this.scene == null)
    {
      visible = false;
      return;
    }
    
    // Stops the blink and removes the tutorial arrow before opening the offer wall.
    blink_free_crystals = false;
    
    GameGUI.HideTutorialArrowGUI("bank_special_offer");
    this.scene.GetElementByName("sp_offer").blinking = blink_free_crystals;
    
    MainGame.sponsor_pay.LaunchOfferWall();
  }
  
	public virtual void DrawX3 (GamePresets preset) {
		bool IsPreset = preset != null;
		// Buttons 1 to 4 read price slots 3 down to 0, as DrawPack does, so button 1 marks slot 3.
		// With a preset, both price lists need at least four entries; with none, the && stops
		// before any indexing.
		for (int button = 1; button < 5; button++) {
			scene.GetElementByName("act_cr_" + button).visible = IsPreset && MainGame.prices.cri_price[4 - button].modifing;
			scene.GetElementByName("act_g_" + button).visible = IsPreset && MainGame.prices.coin_price[4 - button].modifing;
		}
		
		// A chained assignment: the banner, its text and its timer all follow IsPreset.
		scene.GetElementByName("act").visible = scene.GetElementByName("act_txt").visible = scene.GetElementByName("act_timer").visible = IsPreset;
		if (IsPreset) {
			// The preset's listener keeps the timer element updated. Without a preset the
			// auto-update is removed, so the timer stops.
			GJGUIEngine.AddAutoupdate(scene.GetElementByName("act_timer"), new CompilerGenerated.ai(preset.AutoUpdateTimeListener));
			scene.GetElementByName("act_txt").SetText(GJL.L("BANK_X3_TEXT"));
			} else {
			GJGUIEngine.RemoveAutoupdate(scene.GetElementByName("act_timer"));
		}
	}
	public virtual void DrawSX3 (GamePresets preset) {
		bool IsPreset = preset != null;
		scene.GetElementByName("act_sp").visible = IsPreset;
	}
	public virtual void HideDrawX3 () {
		DrawX3(null);
	}
	public virtual void HideDrawSX3 () {
		DrawSX3(null);
	}
	public static void ShowBank() {
		// With product ids, product data is requested unless it is already present or being
		// fetched; without them, the game connects to the server. The window opens either way and
		// shows its loading state if no data is present.
		if (MainGame.prices.has_prod_id) {
		  Debug.Log("ShowBank has_prod_id = " + MainGame.prices.has_prod_id);
		  if (!MainGame.prices.has_data && !PlatformSpecific.me.pdata_in_progress )
		    PlatformSpecific.me.GetProductData(MainGame.prices);
		  } else {
		  MainGame.ConectToServer();
		}
		  new BankWindow();
	  }
	
public static void GetProdInfo() {
}

 private void SetLoadingState(bool loading)
 {
    if(this.scene != null )
    {
      Debug.Log("SetLoadingState = " + loading);
    
      this.SetCriVisible(!loading);
      // Gold shows only when not loading and gold is on sale.
      SetGoldVisible(!loading ? MainGame.prices.selling_gold : false);
      
      if(loading)
        scene.GetElementByName("center_text").SetText(GJL.L("BANK_LOADING"));
    }
    else
    {
      visible = false;
    }
  }
  
  private void SetCriVisible(bool vis)
  {
    if(this.scene == null )
    {
      visible = false;
      return;
    }    
    
    // center_text is always the opposite of the crystal column, so it shows exactly while the
    // crystal buttons are hidden.
    this.scene.GetElementByName("center_text").visible = !vis;
    this.scene.GetElementByName("txt_crist").visible = vis;
    this.scene.GetElementByName("crist").visible = vis;
    this.scene.GetElementByName("arrow_l").visible = vis;
    this.scene.GetElementByName("txt_arr_l_1").visible = vis;
    for(int index = 1; index <= 4; ++index)
    {
      this.scene.GetElementByName("ic_but_cr_" + index).visible = vis;
      this.scene.GetElementByName("but_cr_" + index).visible = vis;
      this.scene.GetElementByName("txt_but_cr_" + index).visible = vis;
      this.scene.GetElementByName("txt_but_crn_" + index).visible = vis;
      
      // Only the first three buttons have a bonus row, here and on the gold side.
      if(index < 4)
      {
        this.scene.GetElementByName("bonus_l_" + index).visible = vis;
        this.scene.GetElementByName("txt_bonus_l_" + index).visible = vis;
        this.scene.GetElementByName("cr_bon_l_" + index).visible = vis;
      }
    }
  }
  
  private void SetGoldVisible(bool vis)
  {
    if(this.scene == null )
    {
      visible = false;
      return;
    }
    
    this.scene.GetElementByName("txt_gold").visible = vis;
    this.scene.GetElementByName("gold").visible = vis;
    this.scene.GetElementByName("arrow_r_1").visible = vis;
    this.scene.GetElementByName("arrow_r_2").visible = vis;
    this.scene.GetElementByName("txt_arr_r_1").visible = vis;
    this.scene.GetElementByName("txt_arr_r_2").visible = vis;
    
    for(int index = 1; index <= 4; ++index)
    {
      this.scene.GetElementByName("ic_but_g_" + index).visible = vis;
      this.scene.GetElementByName("but_g_" + index).visible = vis;
      this.scene.GetElementByName("txt_but_g_" + index).visible = vis;
      this.scene.GetElementByName("txt_but_gn_" + index).visible = vis;
      
      if(index < 4)
      {
        this.scene.GetElementByName("bonus_r_" + index).visible = vis;
        this.scene.GetElementByName("txt_bonus_r_" + index).visible = vis;
        this.scene.GetElementByName("coin_bon_r_" + index).visible = vis;
      }
    }
  }
  
private void ShowBonus (bool flag) {
  if (this.scene == null )
    {
    visible = false;
    return;
    }

   // On retina phones the bonus is shown through the special offer elements, and elsewhere through
   // the info panel.
   if (GameGUI.retina_phone)
	{
	 this.scene.GetElementByName("txt_sp_offer").visible = flag;
		this.scene.GetElementByName("sp_offer").visible = flag;
		this.scene.GetElementByName("ic_sp_offer").visible = flag;
	}
	else
	{
		this.scene.GetElementByName("info").visible = flag;
		this.scene.GetElementByName("hook_1").visible = flag;
		this.scene.GetElementByName("hook_2").visible = flag;
		this.scene.GetElementByName("info_buy").visible = flag;
		this.scene.GetElementByName("txt_but_buy").visible = flag;
		this.scene.GetElementByName("info_ic_clock").visible = flag;
		this.scene.GetElementByName("txt_clock").visible = flag;
		this.scene.GetElementByName("txt_info").visible = flag ;
		this.scene.GetElementByName("txt_info_header").visible = flag;
		this.scene.GetElementByName("cat").visible = flag;
	}
}

void ClosePressed (  ) {
    if (this.scene == null )
    {
    visible = false;
    return;
    }
    
    Debug.Log("ClosePressed Bank");
		// Cleared before the hide animation starts; Close runs when the animation ends.
		visible = false;
		scene.PlayAnimationByName( "hide" , new CompilerGenerated.l(Close));
		GameGUI.HideTutorialArrowGUI("bank_special_offer");
}
	protected override void ShowDone ()
	{
		base.ShowDone();
		
    // The arrow appears after the show animation only if the flag is true by then.
    if (show_tutorial_arrow_on_special_offer)
      GameGUI.ShowTutorialArrowGUI("bank_special_offer");
	}
	protected override void Close ()
	{
	  base.Close();
	  GameGUI.HideTutorialArrowGUI("bank_special_offer");
  }
  
	protected override void CloseDone ()
	{
	  // Every way out ends here (the close button before the prices are in, a tap outside), not
	  // only ClosePressed. Only while the scene is there: a later call may follow a new bank.
	  if (scene != null) visible = false;
	  base.CloseDone();
	  GameGUI.HideTutorialArrowGUI("bank_special_offer");
  }

	/// <summary>
	/// Fills the price list: crystal packs on the left, gold packs on the right (only when gold is
	/// sold), the x3 markers of a live preset, and the free-crystals offer. The close button goes
	/// through ClosePressed; CloseDone clears visible for the preset timers on every way out.
	/// </summary>
	public virtual void DrawBank () {
		SetLoadingState(false);
		scene.GetElementByName("txt_crist").SetText(GJL.L("BANK_CRI"));
		scene.GetElementByName("txt_gold").SetText(GJL.L("BANK_GOLD"));
		scene.GetElementByName("txt_arr_l_1").SetText(GJL.L("BANK_BEST_CRI"));
		scene.GetElementByName("txt_arr_r_1").SetText(GJL.L("BANK_BEST_GOLD"));
		scene.GetElementByName("txt_arr_r_2").SetText(GJL.L("BANK_POPULAR"));
		for (int n = 1; n < 5; n++) {
			DrawPack(MainGame.prices.cri_price, n, "cr", "bonus_l_", "cr_bon_l_");
			if (MainGame.prices.selling_gold)
				DrawPack(MainGame.prices.coin_price, n, "g", "bonus_r_", "coin_bon_r_");
		}
		// A null preset hides the matching markers.
		DrawX3(MainGame.game_data.GetLivePresetOfType(GamePresets.PRESET_TYPE_X3));
		DrawSX3(MainGame.game_data.GetLivePresetOfType(GamePresets.PRESET_TYPE_SX3));
		scene.GetElementByName("txt_sp_offer").SetText(GJL.L("BANK_FREE_CRI"));
		// Runs after DrawSX3, so act_sp stays shown only when both the SX3 preset and the offer
		// are on.
		UpdateSpecialOfferVisibility();
		scene.GetElementByName("sp_offer").blinking = blink_free_crystals;
		scene.AddListener("sp_offer", new CallableAction(OnFreeCrystalsClicked));
		scene.AddListener("close", new CallableAction(ClosePressed));
	}
	
	/// <summary>
	/// Button n shows price slot 4 - n, as in DrawX3: its store price, the amount and, on the
	/// three buttons that have one, the bonus. A missing slot hides the button.
	/// </summary>
	private void DrawPack (System.Collections.Generic.List<AtomDonatePrice> list, int n, string col, string bonus, string bonus_icon) {
		// A list of three gives null for n = 1 (slot 3) and slots 2, 1 and 0 for n = 2, 3 and 4. A
		// null slot hides the button and its bonus row.
		AtomDonatePrice p = 4 - n < list.Count ? list[4 - n] : null;
		scene.GetElementByName("ic_but_" + col + "_" + n).visible = scene.GetElementByName("but_" + col + "_" + n).visible = p != null;
		scene.GetElementByName("txt_but_" + col + "_" + n).visible = scene.GetElementByName("txt_but_" + col + "n_" + n).visible = p != null;
		// The bonus row shows only for a present slot with a bonus above 0, and its text reads,
		// for example, +20.
		if (n < 4)
			scene.GetElementByName(bonus + n).visible = scene.GetElementByName("txt_" + bonus + n).visible = scene.GetElementByName(bonus_icon + n).visible = p != null && p.bonus > 0;
		if (p == null) return;
		scene.GetElementByName("txt_but_" + col + "_" + n).SetText(p.price_str);
		scene.GetElementByName("txt_but_" + col + "n_" + n).SetText(p.count.ToString());
		if (n < 4) scene.GetElementByName("txt_" + bonus + n).SetText("+" + p.bonus);
		// p is local to this call, so each button's listener buys its own product id.
		scene.AddListener("but_" + col + "_" + n, new CallableAction(delegate { PlatformSpecific.me.BuyProduct(p.prod_id); }));
	}

}
