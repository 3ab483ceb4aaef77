/*
 * Runs the main game screen's GUI through static state only. InitMainScene draws the "game_scene"
 * HUD, wires its listeners, sets up the progress bars, tutorial arrow and letterbox sprites, and
 * fills DropObject.fly_targets from element positions. Most other methods read scene_main,
 * tutorial_arrow_spr or the cinematic sprites without checking them, so InitMainScene must run
 * first, and the scenes it draws by name come from LoadGUIScenes. The move and road panels switch
 * MainGame's global state and return to GSTATE_MAIN when closed. Show and hide animations call
 * back into this class to finish state changes, and Update must run every frame to animate the
 * arrow, the letterbox and the fade.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using UnityScript.Lang;
using Boo.Lang.Runtime;

/// <summary>
/// Holds no instance state: every field and method is static, so one GUI state is shared by all
/// callers.
/// </summary>
[Serializable]
public class GameGUI : System.Object
{
	/// <summary>
	/// Name of the HUD element the tutorial arrow points at, or empty when none. For "prefix_id"
	/// targets only the prefix is stored. HideTutorialArrowGUI hides the arrow only when its
	/// argument matches this value.
	/// </summary>
	[NonSerialized]
	static public string tutorial_arrow_tid  = string.Empty;
	/// <summary>
	/// Picks the axis of the arrow's waving offset in UpdateTutorialArrowWaving: true moves it
	/// along y, false along x.
	/// </summary>
	[NonSerialized]
	static public  bool tutorial_arrow_hud_y  = true;
	/// <summary>
	/// Multiplies the bubble bounce value in UpdateTutorialArrowWaving, so -1 reverses the waving
	/// direction.
	/// </summary>
	[NonSerialized]
	static public  int tutorial_arrow_hud_y_sgn  = 1;
	/// <summary>
	/// The "move_menu" scene while the move or road panel is open, and null otherwise.
	/// ShowObjModifyMenu treats a non-null value as "panel open" and closes it instead of drawing
	/// another.
	/// </summary>
	[NonSerialized]
	static protected  GJGUIScene obj_move_s ;
	/// <summary>
	/// The "move_co" scene with ok, cancel and rotate buttons shown next to an object being placed.
	/// It is null when that interface is removed.
	/// </summary>
	[NonSerialized]
	static protected  GJGUIScene obj_move_buttons ;
	[NonSerialized]
	static public  GJGUIScene scene_main ;
	[NonSerialized]
	static protected  GJGUIScene scene_build ;
	[NonSerialized]
	static protected  GJGUIScene scene_delete_co ;
	[NonSerialized]
	static protected  GJGUIScene scene_expand ;
	[NonSerialized]
	static public GameShop shop ;
	[NonSerialized]
	static public InventoryDialog inv ;
	[NonSerialized]
	static public  int HOMEW_RES_DX  = 60;
	[NonSerialized]
	static protected  GameObject header_numbers_prefab ;
	[NonSerialized]
	static public  float APPEAR_SLIDE_ANIMATION_TIME  = 0.4f;
	[NonSerialized]
	static public  float APPEAR_ZOOM_ANIMATION_TIME  = 0.34f;
	[NonSerialized]
	static public  float APPEAR_ZOOM_OUT_ANIMATION_TIME  = 0.2f;
	/// <summary>
	/// Static initializers run in textual order, so APPEAR_ZOOM_ANIMATION_TIME is already set here:
	/// 0.34 / 1.5 ≈ 0.227 s.
	/// </summary>
	[NonSerialized]
	static public  float APPEAR_HINT_ZOOM_ANIMATION_TIME  = GameGUI.APPEAR_ZOOM_ANIMATION_TIME / 1.5f;
	/// <summary>
	/// 0.2 / 1.5 ≈ 0.133 s, used to zoom out small dialogs such as the delete confirmation.
	/// </summary>
	[NonSerialized]
	static public  float APPEAR_HINT_ZOOM_OUT_ANIMATION_TIME  = GameGUI.APPEAR_ZOOM_OUT_ANIMATION_TIME / 1.5f;
	/// <summary>
	/// The requested HUD state. It changes as soon as ShowHUD or HideHUD is called, before the
	/// animation plays.
	/// </summary>
	[NonSerialized]
	static public  bool hud_visible  = true;
	/// <summary>
	/// True only once the "show" animation has finished. HideHUD clears it at once. Callbacks
	/// queued with AddOnShowHUDListener wait on this flag, not on hud_visible.
	/// </summary>
	[NonSerialized]
	static public  bool hud_really_visible  = true;
	[NonSerialized]
	static private  float HUD_PROGRESSBAR_SCALE  = 0.6333333f;
	/// <summary>
	/// Callbacks queued while the HUD is not fully shown. OnHUDShown runs each of them once and
	/// then empties the list.
	/// </summary>
	[NonSerialized]
	static private  List<GJAnonymousFunction> on_hud_shown  = new List<GJAnonymousFunction>();
	[NonSerialized]
	static public  GJGUIElement quest_bar_placeholder ;
	/// <summary>
	/// Keeps references to the clipping GameObjects made by InitHUDProgressBar. Nothing in this
	/// class removes them.
	/// </summary>
	[NonSerialized]
	static private  List<GameObject> anti_gc_go  = new List<GameObject>();
	[NonSerialized]
	static private  CityObject dialog_target ;
	/// <summary>
	/// Set while the move panel's "remove" animation plays and cleared in OnMovePanelDisappeared.
	/// While it is set, a repeated close press returns early.
	/// </summary>
	[NonSerialized]
	static private  bool closing_move_panel ;
	/// <summary>
	/// True while the HUD tutorial arrow sprite is shown, as opposed to arrows drawn over city
	/// objects. ShowShop reads it to decide which object the shop opens on.
	/// </summary>
	[NonSerialized]
	static protected  bool tutorial_arrow_hud  = false;
	[NonSerialized]
	static public  exSprite tutorial_arrow_spr ;
	/// <summary>
	/// City object id that ShowShop passes to GameShop while the HUD arrow is showing.
	/// ShowTutorialArrowShop sets it.
	/// </summary>
	[NonSerialized]
	static protected  int tutorial_arrow_co_id ;
	[NonSerialized]
	static public  bool close_enabled  = true;
	[NonSerialized]
	static public  bool retina_phone ;
	[NonSerialized]
	static public  int only_build_id  = -1;
	/// <summary>
	/// Whether the offer icon blinks when shown. OnSpecialOfferPressed clears it, so later shows
	/// stay steady.
	/// </summary>
	[NonSerialized]
	static private  bool special_offer_blink  = true;
	/// <summary>
	/// Mirrors the current visibility of the offer elements, so ShowSpecialOffer can skip calls
	/// that change nothing.
	/// </summary>
	[NonSerialized]
	static private  bool special_offer_shown  = false;
	/// <summary>
	/// True while a 10-tick re-check timer is pending, so only one chain of
	/// UpdateSpecialOfferVisibility timers runs.
	/// </summary>
	[NonSerialized]
	static private  bool special_offer_timer_on  = false;
	/// <summary>
	/// World position of the tutorial arrow when it points at the shop button, computed once in
	/// InitMainScene.
	/// </summary>
	[NonSerialized]
	static private  Vector3 pos_shop  = Vector3.zero;
	[NonSerialized]
	static private  GameObject cinematic_top_go ;
	[NonSerialized]
	static private  GameObject cinematic_bot_go ;
	[NonSerialized]
	static private  exSprite cinematic_top_spr ;
	[NonSerialized]
	static private  exSprite cinematic_bot_spr ;
	/// <summary>
	/// Letterbox bars are sliding in or out. Update drives this and clears it at the end.
	/// </summary>
	[NonSerialized]
	static public  bool cinematic_animating ;
	/// <summary>
	/// Full-screen fade is running. Update drives this. StartCinematicFade clears
	/// cinematic_animating, so the two animations do not overlap.
	/// </summary>
	[NonSerialized]
	static public  bool cinematic_fade_animating ;
	/// <summary>
	/// GJCommon.ticks_in_seconds when the current letterbox or fade animation started.
	/// </summary>
	[NonSerialized]
	static private  float cinematic_anim_start_time ;
	/// <summary>
	/// Share of screen height each letterbox bar covers when fully in. For example, a 640-high
	/// screen gives 96 px per bar.
	/// </summary>
	[NonSerialized]
	static private  float CINEMATIC_VIEW_PERCENT  = 0.15f;
	/// <summary>
	/// Duration of both the letterbox slide and the fade. Update divides the elapsed time by it to
	/// get 0..1 progress.
	/// </summary>
	[NonSerialized]
	static private  float CINEMATIC_VIEW_ANIM_DURATION  = 1.4f;
	[NonSerialized]
	static private  int cinematic_easing_type ;
	[NonSerialized]
	static private  bool cinematic_appearing ;
	/// <summary>
	/// 2*24*60*60 = 172800, two days in seconds. CheckShowFreeCrystallsReminderWindow compares it
	/// with the gap between GJCommon.current_timestamp and the last reminder time.
	/// </summary>
	[NonSerialized]
	static private  int FREE_CRY_PERIOD  = 2 * 24 * 60 * 60;
	[NonSerialized]
	static private  bool cinematic_fade_to_black ;
	/// <summary>
	/// When set, OnHUDShown redraws the quest bar and clears the flag, deferring a redraw until the
	/// HUD is fully back.
	/// </summary>
	[NonSerialized]
	static public  bool redraw_quest_on_show_hud ;
	[NonSerialized]
	static private  bool options_visible ;
	[NonSerialized]
	static private  exClipping hud_progressbar_clip_xp ;
	[NonSerialized]
	static private  exClipping hud_progressbar_clip_nrg ;
	/// <summary>
	/// The close button the "close" tutorial arrow points at. The arrow is placed only when this is
	/// non-null.
	/// </summary>
	[NonSerialized]
	static public  GJGUIElement current_window_close ;
	[NonSerialized]
	static public  GJGUIElement castle_button ;
	[NonSerialized]
	static public  GJGUIElement special_offer_counter ;

	
	/// <summary>
	/// Builds the HUD and everything positioned from it. It runs before any other method that
	/// touches scene_main or the arrow and cinematic sprites.
	/// </summary>
	static public void InitMainScene()
	{
		// Everything below looks elements up by name in this scene, so the scene layout must
		// contain each name used here.
		GameGUI.scene_main = GJGUIEngine.DrawScene( "game_scene", 0, 0, 1 );
              
		GameGUI.quest_bar_placeholder = GameGUI.scene_main.GetElementByName( "quest_bar" );
		// InitHUD needs scene_main already set, because the progress bar clips are placed from the
		// "bar_*_l" and "bar_*_c" elements.
		GameGUI.InitHUD();
		
		QuestBar.Redraw();
		GameGUI.scene_main.AddListener( "quest_bar", new CompilerGenerated.Callable( QuestBar.OnClicked ) );
		GameGUI.scene_main.AddListenerMouseDown( "quest_bar", new CompilerGenerated.Callable( QuestBar.OnMouseDown ) );
		// Keeps the quest bar following the main interface while it moves, for example during the
		// show and hide animations.
		GameGUI.scene_main.SetOnPositionChangedListener( new CompilerGenerated.Callable( GameGUI.OnMainInterfaceMoved ) );

		// The tutorial arrow reuses the bubble prefab. Its sprite is swapped for the arrow image,
		// and it stays hidden until ShowTutorialArrow enables it.
		GameObject arrow_go = ( GameObject )UnityEngine.Object.Instantiate( GJIsoEngine.bubble_prefab, new Vector3( 0f,  0f, -20 ), Quaternion.Euler( new Vector3( 0f,  0f, 0f ) ) );
		if( arrow_go == null ) Debug.LogError( "GJIsoEngine.bubble_prefab couldn't be instantiated!" );
		GameGUI.tutorial_arrow_spr = arrow_go.GetComponent<exSprite>();

		exAtlas atlas = GJGUIEngine.atlas_dict.GetAtlasForSprite( GJIsoCityObject.TUTORIAL_ARROW_NAME );
		GameGUI.tutorial_arrow_spr.SetSprite( atlas, atlas.GetIndexByName( GJIsoCityObject.TUTORIAL_ARROW_NAME ), false );
		GameGUI.tutorial_arrow_spr.renderer.enabled = false;
		// Moving the arrow to the GUI prefab's layer makes it render with the GUI rather than the
		// isometric world.
		arrow_go.layer = GJGUIScene.prefab.layer;
		// Offset from the shop sprite is (52+18+16, -37-10) = (86, -47) scaled by retina_factor.
		// With a factor of 2 this is (172, -94), and z is -0.5.
		GameGUI.pos_shop = GameGUI.scene_main.GetElementByName( "shop" ).spr.transform.position + new Vector3( ( 52+18+16 ) * MainGame.prefs.retina_factor, ( - 37 - 10 )* MainGame.prefs.retina_factor, -0.5f );
		GameGUI.InitCinemanicViewSprites();
		GameGUI.castle_button = GameGUI.scene_main.GetElementByName( "castle" );
      
		// Added to each bar position so drops fly toward a point inside the bar rather than to its
		// anchor.
		Vector2 adv = new Vector2( 18, -22 );
        
		// The dictionary is recreated here, and Dictionary.Add throws on a repeated key, so every
		// DO_ constant added below must differ.
		DropObject.fly_targets = new Dictionary<int, Vector2>();
		DropObject.fly_targets.Add( DropObject.DO_XP, GameGUI.scene_main.GetElementByName( "bar_xp" ).spr.transform.position + (Vector3)adv );
		Vector2 pos_coins = new Vector2();

		// There are two HUD layouts. With "bar_money", coins fly to it and crystals to "bar_cri".
		// Without it, coins fly to "bar_cri", and crystals to a point 200 px to its right, because
		// subtracting (-200, 0) adds 200 to x.
		if( GameGUI.scene_main.IsElementPresent( "bar_money" ) )
		{
			pos_coins = GameGUI.scene_main.GetElementByName( "bar_money" ).spr.transform.position + (Vector3)adv;
			DropObject.fly_targets.Add( DropObject.DO_CRI, GameGUI.scene_main.GetElementByName( "bar_cri" ).spr.transform.position + (Vector3)adv );
		}
		else
		{
			pos_coins = GameGUI.scene_main.GetElementByName( "bar_cri" ).spr.transform.position + (Vector3)adv - (Vector3)new Vector2( 0, 0 );
			DropObject.fly_targets.Add( DropObject.DO_CRI, GameGUI.scene_main.GetElementByName( "bar_cri" ).spr.transform.position + (Vector3)adv - (Vector3)new Vector2( -200, 0 ) );
		} 

		// All four coin drop kinds share one target.
		DropObject.fly_targets.Add( DropObject.DO_COINS, pos_coins );
		DropObject.fly_targets.Add( DropObject.DO_COINS1, pos_coins );
		DropObject.fly_targets.Add( DropObject.DO_COINS2, pos_coins );
		DropObject.fly_targets.Add( DropObject.DO_COINS3, pos_coins );
      
		DropObject.fly_targets.Add( DropObject.DO_FOOD, GameGUI.scene_main.GetElementByName( "bar_nrg" ).spr.transform.position + (Vector3)adv );

		DropObject.fly_targets.Add( DropObject.DO_COLLECTION_ITEM, GameGUI.scene_main.GetElementByName( "castle" ).GetCenterPoint() + new Vector2( 0, -100 ) );

		// In the minimalistic HUD, resources and population fly to the castle button and items to
		// "inventory". Otherwise each has its own icon.
		if( MainGame.prefs.minimalistic_hud )
		{
			DropObject.fly_targets.Add( DropObject.DO_AMBER, GameGUI.scene_main.GetElementByName( "castle" ).GetCenterPoint() );
			DropObject.fly_targets.Add( DropObject.DO_ORE, GameGUI.scene_main.GetElementByName( "castle" ).GetCenterPoint() );
			DropObject.fly_targets.Add( DropObject.DO_WOOD, GameGUI.scene_main.GetElementByName( "castle" ).GetCenterPoint() );
			DropObject.fly_targets.Add( DropObject.DO_POPULATION, GameGUI.scene_main.GetElementByName( "castle" ).GetCenterPoint() );
			DropObject.fly_targets.Add( DropObject.DO_ITEM, GameGUI.scene_main.GetElementByName( "inventory" ).GetCenterPoint() );
		}
		else
		{
			DropObject.fly_targets.Add( DropObject.DO_AMBER, GameGUI.scene_main.GetElementByName( "ingr_1" ).GetCenterPoint() );
			DropObject.fly_targets.Add( DropObject.DO_ORE, GameGUI.scene_main.GetElementByName( "ingr_2" ).GetCenterPoint() );
			DropObject.fly_targets.Add( DropObject.DO_WOOD, GameGUI.scene_main.GetElementByName( "ingr_3" ).GetCenterPoint() );
			DropObject.fly_targets.Add( DropObject.DO_POPULATION, GameGUI.scene_main.GetElementByName( "ic_res_storage" ).GetCenterPoint() );
			DropObject.fly_targets.Add( DropObject.DO_ITEM, GameGUI.scene_main.GetElementByName( "ic_right_hc" ).GetCenterPoint() );
		}
        
		// special_offer_shown is set true first because ShowSpecialOffer returns early when the
		// state already matches. This way the false call really hides the four offer elements.
		GameGUI.special_offer_counter =  GameGUI.scene_main.GetElementByName( "so_c_1" );
		GameGUI.special_offer_shown = true;
		GameGUI.ShowSpecialOffer( false , null);
		GameGUI.UpdateSpecialOfferCounters();
	}




	/// <summary>
	/// Creates two black squares used for letterbox bars and the fade. The top one is anchored at
	/// its bottom edge and placed 1 px above the screen; the bottom one is anchored at its top
	/// edge, 1 px below. Their scale makes each wider than the screen by 1.1x of (width+40) and
	/// taller by 1.4x of (height+40). For example, a 960-wide screen with a 32 px sprite gives an x
	/// scale of 1000/32*1.1 ≈ 34.4.
	/// </summary>
	static private void InitCinemanicViewSprites()
	{
		GameGUI.cinematic_top_go = ( GameObject )UnityEngine.Object.Instantiate( GJGUIScene.prefab, new Vector3( 0f,  GJGUIEngine.screen_height/2 + 1,  0f), Quaternion.Euler( new Vector3( 0f,  0f, 0f) ) );
		GameGUI.cinematic_top_spr = GameGUI.cinematic_top_go.GetComponent<exSprite>();
		GJGUIEngine.atlas_dict.SetSprite( GameGUI.cinematic_top_spr, "black_square" );
		GameGUI.cinematic_top_spr.renderer.enabled = false;
		GameGUI.cinematic_top_spr.scale = new Vector2( ( GJGUIEngine.screen_width + 40 ) / (float)GameGUI.cinematic_top_spr.width * 1.1f, ( GJGUIEngine.screen_height + 40 ) / (float)GameGUI.cinematic_top_spr.height * 1.4f );
		GameGUI.cinematic_top_spr.anchor = exPlane.Anchor.BotCenter;
		GameGUI.cinematic_top_spr.useTextureOffset = false;
              
		GameGUI.cinematic_bot_go = ( GameObject )UnityEngine.Object.Instantiate( GJGUIScene.prefab, new Vector3( 0f,  -GJGUIEngine.screen_height/2 - 1,  0f), Quaternion.Euler( new Vector3( 0f,  0f, 0f) ) );
		GameGUI.cinematic_bot_spr = GameGUI.cinematic_bot_go.GetComponent<exSprite>();
		GJGUIEngine.atlas_dict.SetSprite( GameGUI.cinematic_bot_spr, "black_square" );
		GameGUI.cinematic_bot_spr.renderer.enabled = false;
		// The bottom bar copies the top bar's scale, so both cover the same area.
		GameGUI.cinematic_bot_spr.scale = GameGUI.cinematic_top_spr.scale;
		GameGUI.cinematic_bot_spr.anchor = exPlane.Anchor.TopCenter;
		GameGUI.cinematic_bot_spr.useTextureOffset = false;
	}
    
	static private void SetDialogTarget(CityObject target)
	{
		dialog_target = target;
	}
    
	/// <summary>
	/// Reads only the bottom bar, which a fade also enables. It is therefore true while a fade is
	/// on screen, not only while letterbox bars are shown.
	/// </summary>
	static public bool IsCinematicOn()
	{
		return GameGUI.cinematic_bot_spr.renderer.enabled;
	}

	/// <summary>
	/// Registered in InitMainScene as the main scene's position-change listener.
	/// </summary>
	static private void OnMainInterfaceMoved()
	{
		QuestBar.OnEveryFrameUpdatePosition();
	}
    
	/// <summary>
	/// Only the energy and XP bars get clips. SetHUDProgressBar uses the XP clip for "bar_xp" and
	/// the energy clip for any other name.
	/// </summary>
	protected static void InitHUD()
	{
		GameGUI.hud_progressbar_clip_nrg = GameGUI.InitHUDProgressBar( "bar_nrg" );
		GameGUI.hud_progressbar_clip_xp = GameGUI.InitHUDProgressBar( "bar_xp" );
	}

	/// <summary>
	/// Works as a toggle: a call while the panel is open closes it. Otherwise it cancels any object
	/// being placed, draws "move_menu" with all four buttons, hides the HUD and wires the mode
	/// buttons.
	/// </summary>
	static public void ShowObjModifyMenu()
	{
		if( GameGUI.obj_move_s != null ) { GameGUI.OnMovePanelClosePressed(); return; }

		
		if( MainGame.building_object != null ) MainGame.me.CancelBuilding();

		GameGUI.closing_move_panel = false;

		GJGUIEngine.DrawScene( "move_menu", 0, 0, 1 );
		GameGUI.obj_move_s = GJGUIEngine.GetSceneByName( "move_menu" );
		GameGUI.obj_move_s.GetElementByName( "inv" ).visible = true;
		GameGUI.obj_move_s.GetElementByName( "close" ).visible = true;
		GameGUI.obj_move_s.GetElementByName( "move" ).SetSprite( "icon_move" );
		GameGUI.obj_move_s.GetElementByName( "remove" ).SetSprite( "icon_bulldozer" );

		HideHUD();

		GameGUI.obj_move_s.PlayAnimationByName( "appear" );
		GameGUI.obj_move_s.AddListener( "remove", new CompilerGenerated.Callable( GameGUI.OnDelObjectPressed ) );
		GameGUI.obj_move_s.AddListener( "move", new CompilerGenerated.Callable( GameGUI.OnMoveObjectPressed ) );
		GameGUI.obj_move_s.AddListener( "inv", new CompilerGenerated.Callable( GameGUI.OnInvObjectPressed ) );
		GameGUI.obj_move_s.AddListener( "close", new CompilerGenerated.Callable( GameGUI.OnMovePanelClosePressed ), true );
		// The panel opens in move mode: GSTATE_MAP_EDITING with the move icon highlighted.
		GameGUI.OnMoveObjectPressed();
  
	}

	/// <summary>
	/// Runs f at once if the HUD is fully shown. Otherwise f is queued and runs once, when the next
	/// "show" animation completes.
	/// </summary>
	static public void AddOnShowHUDListener(GJAnonymousFunction f)
	{
		if( GameGUI.hud_really_visible ) f.Execute();
		else GameGUI.on_hud_shown.Add( f );
	}

	/// <summary>
	/// Callback of the "show" animation. If HideHUD was called during the animation, hud_visible is
	/// false and the queue is kept for the next show.
	/// </summary>
	static private void OnHUDShown()
	{
		if( !GameGUI.hud_visible ) return;
		// Set before the loop so that a listener calling AddOnShowHUDListener during the loop runs
		// at once, rather than being appended and then removed by the Clear below.
		GameGUI.hud_really_visible = true;
		
		
		Debug.Log( "Showing HUD. Listeners on_hud_shown: " + GameGUI.on_hud_shown .Count);
		for( var i = 0; i < GameGUI.on_hud_shown.Count; ++i )
		{
			GJAnonymousFunction f = GameGUI.on_hud_shown[ i ];
			f.Execute();
		}

		if( GameGUI.redraw_quest_on_show_hud )
		{
			QuestBar.Redraw();
			GameGUI.redraw_quest_on_show_hud = false;
		}

		GameGUI.on_hud_shown.Clear();

		// Tells the script engine the HUD is back, after queued listeners and the quest redraw
		// have run.
		GameScriptEngine.TextIDEvent( "hud" );
		UpdateSpecialOfferVisibility();
	}

	/// <summary>
	/// Plays "show" only when the HUD was hidden. The offer visibility check runs on every call
	/// either way.
	/// </summary>
	static public void  ShowHUD()
	{
		Debug.Log( "Show hud" );
		if( !GameGUI.hud_visible )
		{
			GameGUI.hud_visible = true;
			GameGUI.scene_main.PlayAnimationByName( "show", new CompilerGenerated.Callable( GameGUI.OnHUDShown ) );
		}
		UpdateSpecialOfferVisibility();
	}

	/// <summary>
	/// Both flags drop immediately, so listeners added from here on wait for the next full show.
	/// OnHUDHidden sets the flag again when the animation ends.
	/// </summary>
	static public void  HideHUD()
	{
		if( GameGUI.hud_visible )
		{
			GameGUI.scene_main.PlayAnimationByName( "hide", new CompilerGenerated.Callable( GameGUI.OnHUDHidden ) );
			GameGUI.hud_visible = false;
			GameGUI.hud_really_visible = false;
		}
	}

	static private void  OnHUDHidden()
	{
		GameGUI.hud_really_visible = false;
	}

	/// <summary>
	/// Picks the close handler from the global state: the move panel for editing, building or
	/// deleting, the road panel for road building. Any other state does nothing.
	/// </summary>
	static public void CancelAllManipulation()
	{
		if( MainGame.IfGlobalStateIs( MainGame.GSTATE_MAP_EDITING ) || MainGame.IfGlobalStateIs( MainGame.GSTATE_OBJ_BUILDING ) || MainGame.IfGlobalStateIs( MainGame.GSTATE_OBJ_DELETING ) ) OnMovePanelClosePressed();
		else if( MainGame.IfGlobalStateIs( MainGame.GSTATE_OBJ_BUILDING_ROAD ) ) GameGUI.OnRoadPanelClosePressed();
	}

	/// <summary>
	/// Returns while a close animation is already playing or when no panel is open. The scene
	/// itself is removed later, in OnMovePanelDisappeared.
	/// </summary>
	static protected  void OnMovePanelClosePressed()
	{
		if( closing_move_panel || obj_move_s == null ) return;

		closing_move_panel = true;
              
		if( MainGame.building_object != null ) MainGame.me.CancelBuilding();
              
		MainGame.SetGlobalState( MainGame.GSTATE_MAIN );

		MainGame.old_building_position = new Vector3( -777.77F, 0, 0 );
		GameGUI.obj_move_s.PlayAnimationByName( "remove", new CompilerGenerated.Callable( GameGUI.OnMovePanelDisappeared ) );
		ShowHUD();
	}

	/// <summary>
	/// Unlike OnMovePanelClosePressed, this has no early-return guard and does not cancel a pending
	/// building. It sets closing_move_panel, and OnMovePanelDisappeared clears it.
	/// </summary>
	static protected  void OnRoadPanelClosePressed()
	{
		GameGUI.closing_move_panel = true;
		MainGame.SetGlobalState( MainGame.GSTATE_MAIN );
		GameGUI.obj_move_s.PlayAnimationByName( "remove", new CompilerGenerated.Callable( GameGUI.OnMovePanelDisappeared ) );
		ShowHUD();
	}
    
	/// <summary>
	/// Puts all three mode icons back to their normal sprites. If an object is mid-placement, it
	/// also drops the ok/cancel/rotate interface, the pending object and the grid.
	/// </summary>
	static private  void MoveObjectsMenuResetButtons()
	{
		GameGUI.obj_move_s.GetElementByName( "remove" ).SetSprite( "icon_bulldozer" );
		GameGUI.obj_move_s.GetElementByName( "move" ).SetSprite( "icon_move" );
		GameGUI.obj_move_s.GetElementByName( "inv" ).SetSprite( "icon_inventory" );
              
		if( MainGame.building_object != null )
		{
			GameGUI.RemoveObjectManipulationInterface();
			MainGame.player.CancelObjectForBuild();
			BuildGrid.Hide();
		} 
	}

	/// <summary>
	/// Each mode handler resets the buttons, sets its global state and switches its own icon to the
	/// "_off" sprite to mark the active mode.
	/// </summary>
	static protected  void OnDelObjectPressed()
	{
		GameGUI.MoveObjectsMenuResetButtons();
		MainGame.SetGlobalState( MainGame.GSTATE_OBJ_DELETING );
		GameGUI.obj_move_s.GetElementByName( "remove" ).SetSprite( "icon_bulldozer_off" );
	}

	static protected  void OnInvObjectPressed()
	{
		GameGUI.MoveObjectsMenuResetButtons();
		MainGame.SetGlobalState( MainGame.GSTATE_OBJ_TO_INVENTORY );
		GameGUI.obj_move_s.GetElementByName( "inv" ).SetSprite( "icon_inventory_off" );
	}

	static protected  void OnMoveObjectPressed()
	{
		MainGame.SetGlobalState( MainGame.GSTATE_MAP_EDITING );
		GameGUI.MoveObjectsMenuResetButtons();
		GameGUI.obj_move_s.GetElementByName( "move" ).SetSprite( "icon_move_off" );
	}

	/// <summary>
	/// Opens the dialog for the quest that unlocks this expansion. The loop does not stop, so if
	/// several quests match, the last one wins. Quests without a description are skipped.
	/// </summary>
	static public void ShowExpansionDialog( COExpansion co )
	{
		if( scene_expand != null ) return;
		GJGUIEngine.CheckModal();

		Quest quest = null;
              
		foreach( Quest q in MainGame.player.quests.quests )
		{
			if( q.description == null ) continue;


			if( q.description.unlock_exp_id == co.expansion_id )
			{
				quest = q;
			} 

		} 

		// With no unlocking quest, a generic window is shown. Its text key ends in the expansion
		// id, so id 4 reads "TXT_EXPAND_NOT_AVAIL_4".
		if( quest == null )
		{
			new SimpleWindow( GJL.L( "HDR_EXPAND_NOT_AVAIL" ), GJL.L( "TXT_EXPAND_NOT_AVAIL_" + co.expansion_id ), string.Empty,  null );
			return;
		} 

		new ExpansionQuestDialog( quest );
              
	}

	/// <summary>
	/// Removes the scene and releases the modal lock, returning early if nothing is open.
	/// </summary>
	static private void CloseExpansionDialogDone()
	{
		if( scene_expand == null ) return;
		GJGUIEngine.RemoveScene( GameGUI.scene_expand );
		GameGUI.scene_expand = null;
		GameGUI.dialog_target = null;
		GJGUIEngine.UnsetModal();
	}

	/// <summary>
	/// Zooms the dialog out first; CloseExpansionDialogDone then removes it when the animation
	/// ends.
	/// </summary>
	static private void CloseExpansionDialog()
	{
		if( scene_expand == null ) return;
		GameGUI.scene_expand.AnimateFX( GJGUIScene.FX_ZOOM_OUT, GameGUI.APPEAR_ZOOM_OUT_ANIMATION_TIME, new CompilerGenerated.Callable( GameGUI.CloseExpansionDialogDone ) );
	}
    
	static public void ShowStorage()
	{
		new CastleBook();
	}

	static public void  ShowAch()
	{
		new Achievements();
	}

	static public void  ShowCollections()
	{
		new CollectionsDialog( -1 );
	}

	/// <summary>
	/// Only one shop at a time, tracked by the shop field. While the HUD tutorial arrow is shown,
	/// the shop opens with the arrow's object id instead of -1.
	/// </summary>
	static public void  ShowShop()
	{
		if( GameGUI.shop != null ) return;
		GJGUIEngine.CheckModal();

		if( !GameGUI.tutorial_arrow_hud ) GameGUI.shop = new GameShop( -1 );
		else GameGUI.shop = new GameShop( GameGUI.tutorial_arrow_co_id );
	}

	/// <summary>
	/// Same single-shop guard as ShowShop, but opens the shop with the argument -18.
	/// </summary>
	static public void  OnBuyFoodPressed()
	{
		if( GameGUI.shop != null ) return;
		GJGUIEngine.CheckModal();

		GameGUI.shop = new GameShop( -18 );
	}

	/// <summary>
	/// The confirmed deletion in OnDeleteCO acts on MainGame.building_object, which must already be
	/// set when this dialog opens. The city_obj argument is not read here.
	/// </summary>
	static public void  ShowDeleteCODialog( CityObject city_obj )
	{
		GameGUI.scene_delete_co = GJGUIEngine.DrawScene( "delete_co_dlg", 0, 0, 1 );
		GameGUI.scene_delete_co.AddListener( "button", new CompilerGenerated.Callable( GameGUI.OnDeleteCO ) );
		GameGUI.scene_delete_co.AddListener( "button_no", new CompilerGenerated.Callable( GameGUI.OnDeleteCOClose ) );
		GameGUI.scene_delete_co.AddListener( "close", new CompilerGenerated.Callable( GameGUI.OnDeleteCOClose ) );
		GameGUI.scene_delete_co.GetElementByName( "header" ).SetText( GJL.L( "HDR_DEL_CO" ) );
		GameGUI.scene_delete_co.GetElementByName( "text" ).SetText( GJL.L( "TEXT_DEL_CO" ) );
		GameGUI.scene_delete_co.GetElementByName( "txt_button" ).SetText( GJL.L( "DEL_YES" ) );
		GameGUI.scene_delete_co.GetElementByName( "txt_button_no" ).SetText( GJL.L( "DEL_NO" ) );
		// Closing the modal from outside also runs OnDeleteCOCloseDone, which removes the scene
		// and clears the modal lock.
		GJGUIEngine.SetModal( new CompilerGenerated.Callable( GameGUI.OnDeleteCOCloseDone ) );
		GameGUI.scene_delete_co.AnimateFX( GJGUIScene.FX_ZOOM_IN, GameGUI.APPEAR_HINT_ZOOM_ANIMATION_TIME );
	}

	/// <summary>
	/// Order matters. The refund drop is made from the object first. co_type is saved before
	/// removal for the population check, and decorations are unlinked from the four building maps
	/// with -1. Only then is the object removed from the map.
	/// </summary>
	static private  void  OnDeleteCO()
	{
		GameRes build_refund = MainGame.building_object.GetCurBuildPhase().all_sell_income;
		build_refund.ProcessDrop( MainGame.building_object );
		int type = MainGame.building_object.co_type;

		if( MainGame.building_object.co_type == CityObject.T_DECOR )
		{
			MainGame.player.GetCurrentMap().AddOrRemoveObjLinkedToDecor( (CODecoration)MainGame.building_object, MainGame.player.GetCurrentMap().map_house, -1 );
			MainGame.player.GetCurrentMap().AddOrRemoveObjLinkedToDecor( (CODecoration)MainGame.building_object, MainGame.player.GetCurrentMap().map_farm, -1 );
			MainGame.player.GetCurrentMap().AddOrRemoveObjLinkedToDecor( (CODecoration)MainGame.building_object, MainGame.player.GetCurrentMap().map_product, -1 );
			MainGame.player.GetCurrentMap().AddOrRemoveObjLinkedToDecor( (CODecoration)MainGame.building_object, MainGame.player.GetCurrentMap().map_pophouse, -1 );
		}
              
		MainGame.player.GetCurrentMap().RemoveObject( MainGame.building_object );

		// Removing a pophouse changes population, so the total and the walking characters are
		// recalculated.
		if( type == CityObject.T_POPHOUSE )
		{
			MainGame.player.RecalcPopulation();
			WalkingChars.Recalc();
		}
              
		MainGame.building_object.KillCharacter();
		GameGUI.OnDeleteCOClose();
	}

	/// <summary>
	/// Clears the building object before the zoom-out, so it is unset whichever button closed the
	/// dialog.
	/// </summary>
	static private  void  OnDeleteCOClose()
	{
		MainGame.SetBuildingObject( null );
		GameGUI.scene_delete_co.AnimateFX( GJGUIScene.FX_ZOOM_OUT, GameGUI.APPEAR_HINT_ZOOM_OUT_ANIMATION_TIME, new CompilerGenerated.Callable( GameGUI.OnDeleteCOCloseDone ) );
	}

	/// <summary>
	/// Runs both from the zoom-out callback and from the modal close, so the scene is removed only
	/// if still present. It also re-enables GJGameEngine.
	/// </summary>
	static private  void  OnDeleteCOCloseDone()
	{
		if( GameGUI.scene_delete_co != null ) GJGUIEngine.RemoveScene( GameGUI.scene_delete_co );
		GameGUI.scene_delete_co = null;
		GJGUIEngine.UnsetModal();
		GJGameEngine.is_enabled = true;
	}

	/// <summary>
	/// Loads from GUI_SCENES_PATH when that path is set and the scene resource loads from it.
	/// Otherwise it falls back to GUI_SCENES_PATH_ROOT. For example, "quest" missing under
	/// GUI_SCENES_PATH is taken from the root path.
	/// </summary>
	static private  void  LoadGUIScene( string scene_name )
	{
		if( MainGame.prefs.GUI_SCENES_PATH == string.Empty || GJCommon.LoadResource( MainGame.prefs.GUI_SCENES_PATH + scene_name, typeof( GJGUIScene ) ) as GJGUIScene == null ) GJGUIEngine.LoadScene( MainGame.prefs.GUI_SCENES_PATH_ROOT + scene_name );
		else GJGUIEngine.LoadScene( MainGame.prefs.GUI_SCENES_PATH + scene_name );
	}

	/// <summary>
	/// Loads every GUI scene this class and the dialogs draw by name. It must run before
	/// InitMainScene draws "game_scene".
	/// </summary>
	static public void  LoadGUIScenes()
	{
		GameGUI.LoadGUIScene( "debug_console" );
		GameGUI.LoadGUIScene( "game_scene" );
		GameGUI.LoadGUIScene( "move_menu" );
		GameGUI.LoadGUIScene( "move_co" );
		GameGUI.LoadGUIScene( "scene_shop" );
		GameGUI.LoadGUIScene( "shop_item" );
		GameGUI.LoadGUIScene( "shop_info" );
		GameGUI.LoadGUIScene( "co_hint" );
		GameGUI.LoadGUIScene( "home_window" );
		GameGUI.LoadGUIScene( "build_co" );
		GameGUI.LoadGUIScene( "order_item" );
		GameGUI.LoadGUIScene( "orders_improve" );
		GameGUI.LoadGUIScene( "orders" );
		GameGUI.LoadGUIScene( "quest" );
		GameGUI.LoadGUIScene( "quest_obj" );
		GameGUI.LoadGUIScene( "quest_complete" );
		GameGUI.LoadGUIScene( "level_up" );
		GameGUI.LoadGUIScene( "delete_co_dlg" );
		GameGUI.LoadGUIScene( "uncharm_dlg" );
		GameGUI.LoadGUIScene( "progress_bar" );
		GameGUI.LoadGUIScene( "inventory" );
		GameGUI.LoadGUIScene( "inventory_item" );
		GameGUI.LoadGUIScene( "craft" );
		GameGUI.LoadGUIScene( "craft_obj_1" );
		GameGUI.LoadGUIScene( "craft_obj_2" );
		GameGUI.LoadGUIScene( "castle_book" );
		GameGUI.LoadGUIScene( "sp_bubble_1" );
		// The "_d" bubble variant is loaded only on retina phones.
		if( GameGUI.retina_phone ) GameGUI.LoadGUIScene( "sp_bubble_1_d" );
		GameGUI.LoadGUIScene( "sp_bubble_2" );
		GameGUI.LoadGUIScene( "simple_window" );
		GameGUI.LoadGUIScene( "cry_reminder" );
		GameGUI.LoadGUIScene( "maskot_window" );
		GameGUI.LoadGUIScene( "ref_code" );
		GameGUI.LoadGUIScene( "bank" );
		GameGUI.LoadGUIScene( "back_maskot_text" );
		GameGUI.LoadGUIScene( "storage_up" );
		GameGUI.LoadGUIScene( "castle_up" );
		GameGUI.LoadGUIScene( "chest_up" );
		GameGUI.LoadGUIScene( "achieve_obj" );
		GameGUI.LoadGUIScene( "achievement" );
		GameGUI.LoadGUIScene( "achievement_new" );
		GameGUI.LoadGUIScene( "special_offer" );
		GameGUI.LoadGUIScene( "special_offer_item" );
		GameGUI.LoadGUIScene( "collection" );
		GameGUI.LoadGUIScene( "collection_obj" );
	}

	/// <summary>
	/// Removes the "move_co" scene and clears the field, so MoveObjectManipulationInterface logs a
	/// warning until it is drawn again.
	/// </summary>
	static public void  RemoveObjectManipulationInterface()
	{
		GJGUIEngine.RemoveScene( GameGUI.obj_move_buttons );
		GameGUI.obj_move_buttons = null;
	}

	/// <summary>
	/// The three buttons call straight into MainGame.me's building methods.
	/// </summary>
	static public void  DrawObjectManipulationInterface()
	{
		GameGUI.obj_move_buttons = GJGUIEngine.DrawScene( "move_co", 0, 0, 1 );
		GameGUI.obj_move_buttons.AddListener( "ok", new CompilerGenerated.Callable( MainGame.me.FinishBuilding ) );
		GameGUI.obj_move_buttons.AddListener( "cancel", new CompilerGenerated.Callable( MainGame.me.CancelBuilding ) );
		GameGUI.obj_move_buttons.AddListener( "rotate", new CompilerGenerated.Callable( MainGame.me.RotateBuilding ) );
	}

	/// <summary>
	/// Reuses "move_menu" for roads. "inv" and "close" are hidden, and "move" and "remove" become
	/// accept and delete. Unlike ShowObjModifyMenu, it neither toggles nor cancels a building in
	/// progress.
	/// </summary>
	static public void  DrawRoadManipulationInterface()
	{
		GJGUIEngine.DrawScene( "move_menu", 0, 0, 1 );
		GameGUI.obj_move_s = GJGUIEngine.GetSceneByName( "move_menu" );
		GameGUI.HideHUD();
		GameGUI.obj_move_s.PlayAnimationByName( "appear" );
		GameGUI.obj_move_s.GetElementByName( "inv" ).visible = false;
		GameGUI.obj_move_s.GetElementByName( "close" ).visible = false;
		GameGUI.obj_move_s.GetElementByName( "move" ).SetSprite( "hud_icon_road_accept" );
		GameGUI.obj_move_s.GetElementByName( "remove" ).SetSprite( "hud_icon_road_delete" );

		GameGUI.obj_move_s.AddListener( "move", new CompilerGenerated.Callable( GameGUI.OnApproveRoad ) );
		GameGUI.obj_move_s.AddListener( "remove", new CompilerGenerated.Callable( GameGUI.OnCancelRoad ) );
	}

	/// <summary>
	/// Builds the pending roads, closes the panel and hides the grid.
	/// </summary>
	static public void  OnApproveRoad()
	{
		MainGame.player.GetCurrentMap().road_builder.BuildAllRoads();
		GameGUI.OnRoadPanelClosePressed();
		BuildGrid.Hide();
	}

	/// <summary>
	/// Clears pending roads and drops the road builder before closing the panel.
	/// </summary>
	static public void  OnCancelRoad()
	{
		MainGame.player.GetCurrentMap().road_builder.ClearAllRoads();
		MainGame.player.GetCurrentMap().road_builder = null;

		GameGUI.OnRoadPanelClosePressed();
		BuildGrid.Hide();
	}
    
	/// <summary>
	/// Places the ok/cancel/rotate buttons in screen pixels above the object. With zf 1, coords
	/// (100,50), camera (20.7,10.2), a 960x640 screen and sprite height 80: x = 100-20+480 = 560, y
	/// = 50+10+320+40 = 420. The camera position is floored first.
	/// </summary>
	static public void  MoveObjectManipulationInterface( CityObject to_object )
	{
		if( GameGUI.obj_move_buttons == null) { Debug.LogWarning("obj_move_buttons is null in MoveObjectManipulationInterface!"); return; }
              
		Vector2 coords = to_object.GetGraphicCoords();
		float zf = GJIsoEngine.GetZoomFactor();

		GameGUI.obj_move_buttons.MoveTo( ( int )( coords.x / zf - ( Mathf.Floor( Camera.main.transform.position.x ) / zf ) + GJGUIEngine.screen_width / 2 ), ( int )( coords.y / zf + ( Mathf.Floor( Camera.main.transform.position.y ) / zf ) + GJGUIEngine.screen_height / 2 + to_object.spr[ 0 ].height / 2 / zf ) );
	}

	/// <summary>
	/// The window's own OnClose is registered as the modal close callback.
	/// </summary>
	static public void  ShowBuildCOWindow( CityObject co, GameRes gameres )
	{
		GJGUIEngine.CheckModal();
		BuildCOWindow window = new BuildCOWindow( co, gameres );
		GJGUIEngine.SetModal( new CompilerGenerated.Callable( window.OnClose ) );
	}

	/// <summary>
	/// Formats seconds with localized labels for days, hours, minutes and seconds.
	/// </summary>
	static public string FormatTime( int secs )
	{
		return GJCommon.FormatTime( secs, GJL.L( "d." ), GJL.L( "hr" ), GJL.L( "min" ), GJL.L( "sec" ) );
	}

	static public void  ShowNotEnoughResDialog()
	{
		new BankWindow();
	}

	/// <summary>
	/// Forwards a mouse-down to each dialog that reports itself visible. CityObjectHint always gets
	/// it.
	/// </summary>
	static public void  OnMouseDown()
	{
		if( GameShop.shop_visible ) GameShop.me.OnMouseDown();
		if( QuestDialog.dlg_visible ) QuestDialog.me.OnMouseDown();
		if( InventoryDialog.visible ) InventoryDialog.me.OnMouseDown();
		if( CraftWindow.visible ) CraftWindow.me.OnMouseDown();
		if( Achievements.visible ) Achievements.me.OnMouseDown();
		if( CollectionsDialog.visible ) CollectionsDialog.me.OnMouseDown();
		if( SpecialOfferDialog.visible ) SpecialOfferDialog.me.OnMouseDown();
		CityObjectHint.OnMouseDown();
	}

	/// <summary>
	/// Id 0 means no target and returns null. If the object is not on the current map, the arrow
	/// points at the shop button and the id is kept for ShowShop. Returns the found object or null.
	/// </summary>
	static public CityObject ShowTutorialArrowOnCOID( int id )
	{
		if( id == 0 ) return null;

		CityObject o = null;
		o = ( MainGame.player.GetCurrentMap() as PlayerMap ).FindObjectOfType( CityObject.T_ANY_TYPE, id );

		if( o == null ) GameGUI.ShowTutorialArrowShop( id );
		else o.ShowTutorialArrow();

		return o;
	}

	/// <summary>
	/// Each pair shows exactly one of its on and off elements.
	/// </summary>
	static public void UpdateSoundOnTriggers()
	{
		GameGUI.scene_main.GetElementByName( "music_off" ).visible = !Sound.music_on;
		GameGUI.scene_main.GetElementByName( "sound_off" ).visible = !Sound.sound_on;
		GameGUI.scene_main.GetElementByName( "b_music" ).visible = Sound.music_on;
		GameGUI.scene_main.GetElementByName( "b_snd" ).visible = Sound.sound_on;
	}
    
	/// <summary>
	/// Returns if scene_main is not drawn yet, so it can be called before InitMainScene.
	/// </summary>
	static public void UpdateHeaderStats()
	{
		if( GameGUI.scene_main == null ) return;
              
		GameGUI.scene_main.GetElementByName( "txt_money" ).SetText( GJCommon.FormatInt( MainGame.player.coins ) );
		GameGUI.scene_main.GetElementByName( "txt_nrg" ).SetText( GJCommon.FormatInt( MainGame.player.food ) );

		int next_lvl_xp = MainGame.player.GetNextLevelXP();

		// A next-level XP of 0 shows plain XP with an empty bar.
		if( next_lvl_xp == 0 )
		{
			GameGUI.scene_main.GetElementByName( "txt_xp" ).SetText( GJCommon.FormatInt( MainGame.player.xp ) );
			GameGUI.SetHUDProgressBar( "bar_xp", 0 );
		}
		else
		{
			// Progress within the current level: prev 100, next 300, xp 250 gives 150/200 = 0.75
			// and the text "250/300".
			GameGUI.scene_main.GetElementByName( "txt_xp" ).SetText( GJCommon.FormatInt( MainGame.player.xp ) + "/" + GJCommon.FormatInt( next_lvl_xp ) );
			GameGUI.SetHUDProgressBar( "bar_xp", ( MainGame.player.xp - MainGame.player.GetPrevLevelXP() ) * 1F / ( MainGame.player.GetNextLevelXP() - MainGame.player.GetPrevLevelXP() ) );
		} 

		GameGUI.scene_main.GetElementByName( "txt_cri" ).SetText( GJCommon.FormatInt( MainGame.player.cri ) );
		GameGUI.scene_main.GetElementByName( "txt_btn_xp" ).SetText( GJCommon.FormatInt( MainGame.player.level ) );

		GameRes max_cap = MainGame.player.GetCurStorageCapacity();
		// With a food capacity of 0, the division gives infinity or NaN. SetHUDProgressBar clamps
		// infinity to 1 and NaN to 0.
		GameGUI.SetHUDProgressBar( "bar_nrg", MainGame.player.food * 1F / max_cap.food );

		if( GameGUI.scene_main.IsElementPresent( "txt_tab_ingr_1" ) )
		{
			GameGUI.scene_main.GetElementByName( "txt_tab_ingr_1" ).SetText( GJCommon.FormatInt( MainGame.player.amber ) );
			GameGUI.scene_main.GetElementByName( "txt_tab_ingr_2" ).SetText( GJCommon.FormatInt( MainGame.player.ore ) );
			GameGUI.scene_main.GetElementByName( "txt_tab_ingr_3" ).SetText( GJCommon.FormatInt( MainGame.player.wood ) );
		} 

		MainGame.player.triggers.CheckGameTrigger( GameTrigger.TR_HAVE_FOOD );
		MainGame.player.triggers.CheckGameTrigger( GameTrigger.TR_HAVE_COINS );

		// The position is refreshed only when the HUD is meant to be visible and the scene is not
		// animating.
		if( hud_visible && !GameGUI.scene_main.is_playing ) GameGUI.scene_main.UpdatePosition();
	}
    
	/// <summary>
	/// Makes a clip rectangle that masks the bar's middle "_c" piece. It is anchored top-left at
	/// the top of the screen (y = height/2) and one pixel left of the right edge of "_l", converted
	/// to screen-centred x. Its height is a quarter of the screen. SetHUDProgressBar replaces the
	/// starting width of 50.
	/// </summary>
	static private exClipping InitHUDProgressBar( string name )
	{
		GameObject masked_rect_go = new GameObject( "HUD ProgressBar Clipping" );
		GameGUI.anti_gc_go.Add( masked_rect_go );
		exClipping clip = masked_rect_go.AddComponent<exClipping>();
		clip.anchor = exPlane.Anchor.TopLeft;
		clip.height = GJGUIEngine.screen_height / 4;
		clip.width = 50;
		masked_rect_go.transform.position = new Vector3( masked_rect_go.transform.position.x, GJGUIEngine.screen_height / 2, masked_rect_go.transform.position.z );
		masked_rect_go.transform.position = new Vector3( GameGUI.scene_main.GetElementByName( name + "_l" ).x + GameGUI.scene_main.GetElementByName( name + "_l" ).width - GJGUIEngine.screen_width / 2 - 1, masked_rect_go.transform.position.y, masked_rect_go.transform.position.z );

      
		clip.AddPlane( GameGUI.scene_main.GetElementByName( name + "_c" ).plane );
		return clip;
	}

	static private void  SetHUDProgressBar( string name, float percent )
	{
		// The first test also catches NaN, because any comparison with NaN is false, so NaN
		// becomes 0.
		if( !( percent >= 0 ) ) percent = 0;
		else if( percent > 1 ) percent = 1;
              
		exClipping clip = ( name == "bar_xp" ) ? GameGUI.hud_progressbar_clip_xp : GameGUI.hud_progressbar_clip_nrg;
		float mid_width = GameGUI.scene_main.GetElementByName( name + "_c" ).width;
		// The clip shows only the filled share of the middle piece. The right cap moves left by
		// the hidden share, divided by the GUI multiplier. For example, width 200, percent 0.25
		// and multiplier 2 give a clip of 50 and user_dx = -(200*0.75/2) = -75.
		clip.width = mid_width  * percent;
              
		GJGUIElement right_sprite = GameGUI.scene_main.GetElementByName( name + "_r" );
		right_sprite.user_dx = ( int )( -mid_width * ( 1F - percent ) / GJGUIEngine.multiplier );
        
		// At multiplier 2, every bar except XP has its right cap moved one more unit left.
		if( GJGUIEngine.multiplier == 2 && name != "bar_xp" ) right_sprite.user_dx -= 1;
              
		right_sprite._UpdatePosition();
	}

	static public void ShowCraftWindow( COProduct co )
	{
		new CraftWindow( co );
	}

	/// <summary>
	/// Cloud alpha follows the zoom factor, clamped to 0..1 with NaN mapped to 0. The dzoom
	/// argument is not read.
	/// </summary>
	static public void OnChangedCameraZoom( float dzoom )
	{
		float new_alpha = GJIsoEngine.GetZoomFactor();
      
		if( !( new_alpha >= 0 ) ) new_alpha = 0;

		else if( new_alpha > 1 ) new_alpha = 1;

		Clouds.SetAlpha( new_alpha );
	}

	/// <summary>
	/// At most one inventory dialog, tracked by the inv field. The quest bar is redrawn before it
	/// opens.
	/// </summary>
	static public void ShowInventory()
	{
		if( GameGUI.inv != null ) return;
		QuestBar.Redraw();
		GameGUI.inv = new InventoryDialog();
	}

	/// <summary>
	/// Clears any object arrow, points the HUD arrow at the shop, then stores the id.
	/// ShowTutorialArrowGUI does not touch tutorial_arrow_co_id, so the order is safe.
	/// </summary>
	static public void ShowTutorialArrowShop(  int co_id )
	{
		Debug.Log("ShowTutorialArrowShop co_id = "+(co_id));

		GameGUI.HideAllTutorialArrows();
		GameGUI.ShowTutorialArrowGUI("shop");
		GameGUI.tutorial_arrow_co_id = co_id;
	}

	/// <summary>
	/// Acts only when element matches the stored target. For "order_5" or "quest_7" targets, the
	/// stored value is just "order" or "quest", so that prefix must be passed.
	/// </summary>
	static public void HideTutorialArrowGUI( string element )
	{
		if( GameGUI.tutorial_arrow_tid == element )
		{
			GameGUI.tutorial_arrow_tid = string.Empty;
			GameGUI.HideAllTutorialArrows();
			GameGUI.tutorial_arrow_spr.renderer.enabled = false;
		}
	}

	/// <summary>
	/// Resets the offset and rotation so each placement starts from the element position with no
	/// waving offset and no turn.
	/// </summary>
	static private void ShowTutorialArrow()
	{
		GameGUI.tutorial_arrow_hud = true;
		GameGUI.tutorial_arrow_spr.renderer.enabled = true;
		GameGUI.tutorial_arrow_spr.offset = new Vector2( 0, GameGUI.tutorial_arrow_spr.offset.y );
		GameGUI.tutorial_arrow_spr.offset = new Vector2( GameGUI.tutorial_arrow_spr.offset.x, 0 );
		GameGUI.tutorial_arrow_spr.transform.rotation = Quaternion.Euler( new Vector3( 0f,  0f, 0f ) );
	}

	/// <summary>
	/// Element may be a known button name, "qfind_1" to "qfind_3", "x,y,angle", or "prefix_id".
	/// ShowTutorialArrow runs before the checks below, so an early return leaves the arrow enabled,
	/// with tutorial_arrow_tid set and the previous position kept.
	/// </summary>
	static public void ShowTutorialArrowGUI(  string element )
	{
		GameGUI.ShowTutorialArrow();
		GameGUI.tutorial_arrow_tid = element;
		Debug.Log("ShowTutorialArrowGUI("+(element)+")");
		GameGUI.tutorial_arrow_hud_y_sgn = 1;
		GameGUI.tutorial_arrow_hud_y = true;
		string name = element;
              
		if( name == "shop" ) {
			GameGUI.tutorial_arrow_spr.transform.position = GameGUI.pos_shop;
			GameGUI.tutorial_arrow_hud_y_sgn = 1;
			GameGUI.tutorial_arrow_hud_y = true;
		}
		else if( name == "tax_button" ) {
			if( CastleBook.me == null ) return;

			// Subtracting (-width/2, 0) moves the arrow to the right edge of the button. The next
			// two branches place it the same way.
			GameGUI.tutorial_arrow_spr.transform.position = CastleBook.me.scene.GetElementByName( "take_away" ).spr.transform.position - ( Vector3 )new Vector2( -CastleBook.me.scene.GetElementByName( "take_away" ).spr.width / 2, 0 );
			GameGUI.tutorial_arrow_hud_y_sgn = 1;
			GameGUI.tutorial_arrow_hud_y = true;
		}
		else if( name == "castle_up_button" ) {
			if( CastleBook.me == null ) return;

			GameGUI.tutorial_arrow_spr.transform.position = CastleBook.me.scene.GetElementByName( "improve" ).spr.transform.position - ( Vector3 )new Vector2( -CastleBook.me.scene.GetElementByName( "improve" ).spr.width / 2, 0 );
			GameGUI.tutorial_arrow_hud_y_sgn = 1;
			GameGUI.tutorial_arrow_hud_y = true;
		}
		else if( name == "storage_up_button" ) {
			if( CastleBook.me == null ) return;

			GameGUI.tutorial_arrow_spr.transform.position = CastleBook.me.scene.GetElementByName( "expansion" ).spr.transform.position - ( Vector3 )new Vector2( -CastleBook.me.scene.GetElementByName( "expansion" ).spr.width / 2, 0 );
			GameGUI.tutorial_arrow_hud_y_sgn = 1;
			GameGUI.tutorial_arrow_hud_y = true;
		}
		else if( name == "qfind_1" || name == "qfind_2" || name == "qfind_3" ) {

			if( QuestDialog.me == null ) return;
			int index = 0;

			if( element == "qfind_2" ) index = 1;
			else if( element == "qfind_3" ) index = 2;

			GJGUIScene e = QuestDialog.me.GetItem(index);
			GameGUI.tutorial_arrow_spr.transform.position = e.GetElementByName( "info" ).spr.transform.position - ( Vector3 )new Vector2( 0, Mathf.Round( e.GetElementByName( "info" ).height / 2 ) );
			GameGUI.tutorial_arrow_spr.transform.rotation = Quaternion.Euler( new Vector3( 0f,  0f, 90f ) );
			QuestDialog.me.SetQFindMode(index);
		}
		else if( name == "close" )
		{
			Debug.Log("close = "+ GameGUI.current_window_close);
			if( GameGUI.current_window_close != null )
			{
				GameGUI.tutorial_arrow_spr.transform.position = GameGUI.current_window_close.spr.transform.position - ( Vector3 )new Vector2( 0, GameGUI.current_window_close.spr.height / 2 );
				GameGUI.tutorial_arrow_hud_y_sgn = 1;
				GameGUI.tutorial_arrow_hud_y = true;
                      
				GameGUI.tutorial_arrow_spr.transform.rotation = Quaternion.Euler( new Vector3( 0f,  0f, 90f ) );
                      
				// This z is overwritten by the common -16 set after the branches.
				int z = -15;
				GameGUI.tutorial_arrow_spr.transform.position = new Vector3( GameGUI.tutorial_arrow_spr.transform.position.x, GameGUI.tutorial_arrow_spr.transform.position.y, z );
			}
		}
		else if( name == "uncharm" )
		{
			if( UncharmDialog.scene_uncharm == null ) return;

			// Right edge and one full height below the uncharm button, pointing the other way with
			// a -180 degree rotation.
			GameGUI.tutorial_arrow_spr.transform.position = UncharmDialog.uncharm_button_el.spr.transform.position + new Vector3( UncharmDialog.uncharm_button_el.spr.width / 2,  -UncharmDialog.uncharm_button_el.spr.height,  - 14 );
			GameGUI.tutorial_arrow_spr.transform.rotation = Quaternion.Euler( new Vector3( 0f,  0f, -180f ) );
		} 
		else if( name == "bank_special_offer" )
		{
			if( BankWindow.me == null || !BankWindow.special_offer_is_on ) return;

			// Only while the bank's special offer is on. The arrow goes to the right edge of
			// "sp_offer", 0.7 of its height down.
			GameGUI.tutorial_arrow_spr.transform.position = BankWindow.me.scene.GetElementByName( "sp_offer" ).spr.transform.position - ( Vector3 )new Vector2( -BankWindow.me.scene.GetElementByName( "sp_offer" ).spr.width / 2, BankWindow.me.scene.GetElementByName( "sp_offer" ).spr.height * 0.7f );
			GameGUI.tutorial_arrow_hud_y = true;
			GameGUI.tutorial_arrow_spr.transform.rotation = Quaternion.Euler( new Vector3( 0f,  0f, -180f ) );
		}
		else if( element.IndexOf( "," ) != -1 )
		{
			// Integer screen position and angle. "100,-50,90" puts the arrow at (100,-50) rotated
			// 90 degrees. int.Parse throws on non-numbers, and fewer than three parts fail on
			// indexing.
			string[] bits = element.Split(","[0]);
			GameGUI.tutorial_arrow_tid = element;
			GameGUI.tutorial_arrow_spr.transform.position = new Vector3(int.Parse(bits[0]), int.Parse(bits[1]),-14);
			GameGUI.tutorial_arrow_spr.transform.rotation = Quaternion.Euler( new Vector3( 0f,  0f, int.Parse(bits[2]) ) );                      
		}
		else
		{
			// Only names with exactly one underscore are handled. "order_12" hands the arrow to
			// the orders window, and "quest_7" to the quest bar.
			string[] bits = element.Split( "_"[0] );

			if( bits.Length == 2 )
			{
				string id = bits[ 0 ];

				if( id == "order" )
				{
					int order_id = 0;

					try {
						order_id = int.Parse( bits[ 1 ] );
					} catch ( Exception ) {
						Debug.LogError( "Wrong order id: " + element );
						return;
					}

					OrdersWindow.ShowTutorialArrowAtOrderID( order_id );
				} 
				else if( id == "quest" )
				{
					int quest_id = 0;

					try {
						quest_id = int.Parse( bits[ 1 ] );
					} catch ( Exception ) {
						Debug.LogError( "Wrong quest id: " + element );
						return;
					}
                              
					// For quests, the quest bar draws its own arrow, so the HUD sprite is hidden
					// and the main scene is limited to interaction with "quest_bar".
					GameGUI.tutorial_arrow_spr.renderer.enabled = false;
					GameGUI.scene_main.SetSingleInteractionMode( "quest_bar" );
					QuestBar.ShowTutorialArrowAtQuestID( quest_id );
				} 

				// The stored target becomes the prefix alone, for example "quest", also for
				// prefixes other than order and quest.
				tutorial_arrow_tid = bits[ 0 ];
			} 
		}


		// Every branch that gets here ends at z -16, overriding the -14 and -15 set above.
		GameGUI.tutorial_arrow_spr.transform.position = new Vector3( GameGUI.tutorial_arrow_spr.transform.position.x, GameGUI.tutorial_arrow_spr.transform.position.y, -16 );
		// Applies the waving offset now instead of waiting for the next Update.
		GameGUI.UpdateTutorialArrowWaving();
	}

	/// <summary>
	/// Hides arrows on city objects as well as the HUD arrow. tutorial_arrow_tid is left unchanged.
	/// </summary>
	static public void HideAllTutorialArrows()
	{
		Debug.Log("HideAllTutorialArrows()");

		GJIsoCityObject.HideCurrentTutorialArrow();

		if( GameGUI.tutorial_arrow_hud )
		{
			GameGUI.tutorial_arrow_hud = false;
			GameGUI.tutorial_arrow_spr.renderer.enabled = false;
		} 
	}

	/// <summary>
	/// Has an effect only while the HUD arrow is shown. It offsets the sprite by the shared bubble
	/// bounce value, times the sign, on the chosen axis.
	/// </summary>
	static private void  UpdateTutorialArrowWaving()
	{
		if( GameGUI.tutorial_arrow_hud )
		{
			if( GameGUI.tutorial_arrow_hud_y ) GameGUI.tutorial_arrow_spr.offset = new Vector2( GameGUI.tutorial_arrow_spr.offset.x, GJIsoCityObject.GetBubbleY() * GameGUI.tutorial_arrow_hud_y_sgn );
			else GameGUI.tutorial_arrow_spr.offset = new Vector2( GJIsoCityObject.GetBubbleY() * GameGUI.tutorial_arrow_hud_y_sgn, GameGUI.tutorial_arrow_spr.offset.y );
		}
	}

	/// <summary>
	/// Must be called every frame. The letterbox slide takes priority over the fade when both flags
	/// are set.
	/// </summary>
	static public void Update()
	{
		GameGUI.UpdateTutorialArrowWaving();

		if( GameGUI.cinematic_animating )
		{
			
			// Progress is elapsed time over 1.4 s: 0.7 s gives t = 0.5. The eased value runs 0→1
			// when appearing and 1→0 when disappearing.
			float t = ( GJCommon.ticks_in_seconds - GameGUI.cinematic_anim_start_time ) / GameGUI.CINEMATIC_VIEW_ANIM_DURATION;

			if( t >= 1 )
			{
				// At the end, the bars snap to exactly 0 or 1, because the last eased frame may
				// stop short.
				GameGUI.cinematic_animating = false;
				GameGUI.SetCinematicView( !GameGUI.cinematic_appearing ? 0 : 1 );
			}
			else
			{
				GameGUI.SetCinematicView( GJTween.GetEasedParameter( GameGUI.cinematic_easing_type, 2, ( GameGUI.cinematic_appearing ? 0 : 1 ), ( !GameGUI.cinematic_appearing ? 0 : 1 ), t ) );
			} 

		}
		else if( GameGUI.cinematic_fade_animating )
		{
			float t = ( GJCommon.ticks_in_seconds - GameGUI.cinematic_anim_start_time ) / GameGUI.CINEMATIC_VIEW_ANIM_DURATION;

			if( t >= 1 )
			{
				GameGUI.cinematic_fade_animating = false;

				// Fading to black leaves the bottom sprite fully opaque. Fading back hides it and
				// shows the HUD that StartCinematicFade hid.
				if( GameGUI.cinematic_fade_to_black ) GameGUI.cinematic_bot_spr.color = new Color( GameGUI.cinematic_bot_spr.color.r, GameGUI.cinematic_bot_spr.color.g, GameGUI.cinematic_bot_spr.color.b, 1 );
				else
				{
					GameGUI.ShowHUD();
					GameGUI.cinematic_bot_spr.renderer.enabled = false;
				} 

				// The script engine is notified in both directions, once the fade is complete.
				GameScriptEngine.FadeDone();
			}
			else
			{
				float fade = GJTween.GetEasedParameter( GameGUI.cinematic_easing_type, 2, ( GameGUI.cinematic_fade_to_black ? 0 : 1 ), ( !GameGUI.cinematic_fade_to_black ? 0 : 1 ), t );
				GameGUI.cinematic_bot_spr.color = new Color( GameGUI.cinematic_bot_spr.color.r, GameGUI.cinematic_bot_spr.color.g, GameGUI.cinematic_bot_spr.color.b, fade );
			} 
		} 
	}
    
	/// <summary>
	/// The fade uses only the bottom bar. Its top edge is moved 10 px above the screen, and with
	/// 1.4x its scaled height reaches below the bottom edge, covering the whole view. It starts
	/// transparent when fading to black and opaque when fading back.
	/// </summary>
	static public void StartCinematicFade( bool fade_to_black )
	{
		Debug.Log("StartCinematicFade("+(fade_to_black)+")");
		GameGUI.cinematic_bot_spr.renderer.enabled = true;
		GameGUI.cinematic_top_spr.renderer.enabled = false;

		GameGUI.cinematic_bot_spr.transform.position = new Vector3( GameGUI.cinematic_bot_spr.transform.position.x, GJGUIEngine.screen_height / 2 + 10, GameGUI.cinematic_bot_spr.transform.position.z );

		GameGUI.cinematic_bot_spr.color = new Color( GameGUI.cinematic_bot_spr.color.r, GameGUI.cinematic_bot_spr.color.g, GameGUI.cinematic_bot_spr.color.b, ( fade_to_black ? 0 : 1 ) );

		// The HUD is hidden only when fading to black. Update shows it again at the end of a fade
		// back.
		if( fade_to_black ) GameGUI.HideHUD();

		GameGUI.cinematic_anim_start_time = GJCommon.ticks_in_seconds;
		GameGUI.cinematic_fade_animating = true;
		GameGUI.cinematic_animating = false;
		GameGUI.cinematic_fade_to_black = fade_to_black;
	}
    
	/// <summary>
	/// A percent of 0 hides both bars. Otherwise each bar slides in by s = height*percent*0.15. On
	/// a 640 px screen at 1, s = 96, so the top bar's bottom edge sits at y 224 and the bottom
	/// bar's top edge at -224.
	/// </summary>
	static public void SetCinematicView( float percent )
	{
		if( percent == 0 ) GameGUI.cinematic_bot_spr.renderer.enabled = GameGUI.cinematic_top_spr.renderer.enabled = false;
		else
		{
			GameGUI.cinematic_bot_spr.renderer.enabled = GameGUI.cinematic_top_spr.renderer.enabled = true;
			// Alpha is reset to 1 because a finished fade may have left the bottom bar
			// transparent.
			GameGUI.cinematic_bot_spr.color = new Color( GameGUI.cinematic_bot_spr.color.r, GameGUI.cinematic_bot_spr.color.g, GameGUI.cinematic_bot_spr.color.b, 1 );
			float s = GJGUIEngine.screen_height * 1F * percent * GameGUI.CINEMATIC_VIEW_PERCENT;
			float pos = GJGUIEngine.screen_height / 2 - s;
			GameGUI.cinematic_top_spr.transform.position = new Vector3( GameGUI.cinematic_top_spr.transform.position.x, pos, GameGUI.cinematic_top_spr.transform.position.z );
			pos = -GJGUIEngine.screen_height / 2 + s;
			GameGUI.cinematic_bot_spr.transform.position = new Vector3( GameGUI.cinematic_bot_spr.transform.position.x, pos, GameGUI.cinematic_bot_spr.transform.position.z );
		} 
	}

	/// <summary>
	/// Does nothing if the bars are already in the requested state. IsCinematicOn reads the bottom
	/// bar, so a visible fade also counts as on.
	/// </summary>
	static public void StartCinematicAnimation( bool appear )
	{
		if( GameGUI.IsCinematicOn() == appear )
		{
			Debug.Log("Ignoring cinematic change");
			return;
		} 

		Debug.Log("StartCinematicAnimation(" + ( appear )+")");
		GameGUI.cinematic_animating = true;
		// Starts from the opposite end: hidden when appearing, full when disappearing.
		GameGUI.SetCinematicView( appear ? 0 : 1 );
		GameGUI.cinematic_anim_start_time = GJCommon.ticks_in_seconds;
		// Appearing eases out and disappearing eases in. Update passes this type to GJTween.
		GameGUI.cinematic_easing_type = !appear ? GJTween.TWEEN_EASE_IN : GJTween.TWEEN_EASE_OUT;
		GameGUI.cinematic_appearing = appear;
		// The HUD is hidden when bars appear. This method does not show it again when they leave.
		if( appear) GameGUI.HideHUD();
	}
    
	/// <summary>
	/// Only while the HUD is visible. It plays "show_srv" or "hide_srv" and flips the flag as the
	/// animation starts.
	/// </summary>
	static public void OptionsShowHide()
	{
		if( GameGUI.hud_visible )
		{
			GameGUI.scene_main.PlayAnimationByName( !GameGUI.options_visible ? "show_srv" : "hide_srv", new CompilerGenerated.Callable( GameGUI.UpdateOptionsHitzones ) );
			GameGUI.options_visible = !GameGUI.options_visible;
		} 
	}
    
	static private void UpdateOptionsHitzones()
	{
	}
    
	/// <summary>
	/// Writes the current offer's remaining time into "so_c_1". With no current offer, the old text
	/// stays.
	/// </summary>
	static public void UpdateSpecialOfferCounters()
	{
		SpecialOffer offer = MainGame.game_data.GetCurrentSpecialOffer();
      
		if( offer != null ) GameGUI.special_offer_counter.SetText( GameGUI.FormatTime( offer.GetSecondsLeft() ) );
	}

	/// <summary>
	/// Returns when the state already matches. A show call while an offer is already shown
	/// therefore does not change the icon to a new offer.
	/// </summary>
	static public void ShowSpecialOffer( bool show , SpecialOffer offer)
	{
		if( GameGUI.special_offer_shown == show ) return;

		GameGUI.special_offer_shown = show;

		GJGUIElement bg_1 = GameGUI.scene_main.GetElementByName( "so_back_1" );
		GJGUIElement icon_1 = GameGUI.scene_main.GetElementByName( "so_icon_1" );
		GJGUIElement counter_1 = GameGUI.scene_main.GetElementByName( "so_c_1" );
		GJGUIElement sp_1 = GameGUI.scene_main.GetElementByName( "so_b_1" );

              
		sp_1.visible = show;
		counter_1.visible = show;
		icon_1.visible = show;
		bg_1.visible = show;

		// The icon is set only when an offer is given. Blinking follows special_offer_blink.
		if( show && offer != null)
		{
			icon_1 = GameGUI.scene_main.GetElementByName("so_icon_1");
			icon_1.SetSpriteFromAtlas(offer.icon_img);
			icon_1.blinking = special_offer_blink;
		}
	}
    
	/// <summary>
	/// Shows the offer button only when offers exist, the player is level 3 or higher, and the
	/// current offer exists and reports loaded. The timer is armed before the early return, so
	/// checks continue even while there are no offers.
	/// </summary>
	static public void UpdateSpecialOfferVisibility()
	{
		
		bool show = true;

		// One timer at a time: ShowHUD calls this too, and each call would start another chain.
		if( !GameGUI.special_offer_timer_on )
		{
			GameGUI.special_offer_timer_on = true;
			MainGame.me.AddTimer( 10, null, new CompilerGenerated.Callable( delegate { GameGUI.special_offer_timer_on = false; GameGUI.UpdateSpecialOfferVisibility(); } ) );
		}

		if( MainGame.game_data.offers == null || MainGame.game_data.offers.Count == 0) { GameGUI.ShowSpecialOffer( false , null ); return; }

		// CheckLoaded is called on every offer, not only on the current one.
		foreach( SpecialOffer o in MainGame.game_data.offers )
		{
			o.CheckLoaded();
		}
     
		if(MainGame.player.level < 3) show = false;
          
		SpecialOffer offer = MainGame.game_data.GetCurrentSpecialOffer();

		if( offer == null) show = false;

		else if( !offer.CheckLoaded() ) show = false;

		if( !show ) { GameGUI.ShowSpecialOffer( false , null); return; }
		GameGUI.ShowSpecialOffer( show , offer);
	}
    
	/// <summary>
	/// Stops the icon blinking now and clears the flag, so later ShowSpecialOffer calls do not
	/// start it again.
	/// </summary>
	static public void OnSpecialOfferPressed()
	{
		GameGUI.scene_main.GetElementByName( "so_icon_1" ).SetBlinkingOff(); 
		GameGUI.special_offer_blink = false;
	}
    
    
	/// <summary>
	/// Opens the reminder through WindowStacker only at level 3 or higher, and only once at least
	/// FREE_CRY_PERIOD has passed since the last one.
	/// </summary>
	static public void CheckShowFreeCrystallsReminderWindow()
	{
		Debug.Log( "CheckShowFreeCrystallsReminderWindow" );
		if( MainGame.player.level < 3 ) return;
		if( GJCommon.current_timestamp - MainGame.me.game_options.last_free_cry_reminder_time < GameGUI.FREE_CRY_PERIOD ) return;
		WindowStacker.OpenWindow( new CompilerGenerated.Callable( GameGUI.ShowFreeCrystallsReminderWindow ) );
	}
    
	static private void ShowFreeCrystallsReminderWindow()
	{
		Debug.Log( "last_free_cry_reminder_time = " + MainGame.me.game_options.last_free_cry_reminder_time + ", now = " + GJCommon.current_timestamp );
		// The window's button opens the bank through ShowNotEnoughResDialog.
		new SimpleWindow( "cry_reminder", GJL.L( "FREE_CRY_REMINDER_HDR" ), GJL.L( "FREE_CRY_REMINDER_TXT" ), GJL.L( "FREE_CRY_REMINDER_BTN" ), new CompilerGenerated.Callable( GameGUI.ShowNotEnoughResDialog ), false, true );
		// The time is saved when the window is created, so the next reminder waits another full
		// period whatever the player does.
		MainGame.me.game_options.last_free_cry_reminder_time = GJCommon.current_timestamp;
		MainGame.me.game_options.Save();
	}
	/// <summary>
	/// Callback of the panel's "remove" animation. Clearing obj_move_s lets ShowObjModifyMenu draw
	/// a new panel, and clearing closing_move_panel re-enables the close handler.
	/// </summary>
	static protected  void OnMovePanelDisappeared()
	{
		Debug.Log("OnMovePanelDisappeared");

		GJGUIEngine.RemoveScene( GameGUI.obj_move_s );
		GameGUI.obj_move_s = null;
		GameGUI.closing_move_panel = false;
	}}
