/*
 * Runs the game's whole lifecycle in one Unity component. Start loads the config, and the first
 * Update runs MainStartInit, which sets up screens, GUI and cameras and starts the product price
 * request. Later frames step through two logo phases with black-square fades, then hand off to the
 * Preloader, which calls DoMainLoad stage by stage, and after that run the per-frame update of
 * every subsystem. The static global_state and building_object are shared by the build, move,
 * rotate, finish and cancel methods, which branch on the current mode. Pausing or quitting
 * collects drops, saves the player and schedules local notifications.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public partial class MainGame : GJGameEngine
{
	/// <summary>
	/// Set in the constructor from the base engine's _me with an "as" cast, so it is null if _me is
	/// not a MainGame.
	/// </summary>
	public static MainGame me;
	/// <summary>
	/// Stays true until DoMainLoad stage 9 clears it.
	/// </summary>
	public static bool game_starting = true;
	public static Player player;
	public static GameData game_data;
	public static RoadMaskList road_mask = new RoadMaskList();
	public static DonatePrices prices = new DonatePrices();
	/// <summary>
	/// Set by StartCastleUpgrade; while true, Update calls DoCastleUpgradeAnimation each frame, and
	/// its last stage clears it.
	/// </summary>
	private static bool castle_upgrade_animating;
	/// <summary>
	/// The object being placed or moved. SetBuildingObject also toggles ignore_iso_sort on the old
	/// and new objects, which a direct write to this field skips.
	/// </summary>
	public static CityObject building_object;
	public static bool building_object_has_been_moved;
	public static Vector3 old_building_position;
	public static float old_building_position_rot;
	public static bool building_object_can_be_built;
	/// <summary>
	/// Values of global_state. Only one is current at a time, and IfGlobalStateIs tests against
	/// them.
	/// </summary>
	public static int GSTATE_MAIN = 0;
	public static int GSTATE_MAP_EDITING = 1;
	public static int GSTATE_OBJ_BUILDING = 2;
	public static int GSTATE_OBJ_DELETING = 3;
	public static int GSTATE_OBJ_BUILDING_ROAD = 4;
	public static int GSTATE_OBJ_TO_INVENTORY = 5;
	public static int GSTATE_INV_BUILDING = 6;
	/// <summary>
	/// Starts in the main state; SetGlobalState writes it and logs the new value.
	/// </summary>
	private static int global_state = GSTATE_MAIN;
	public static bool build_from_inventory = false;
	/// <summary>
	/// 0 is the delay before the swap, 1 the crossfade, and any higher value the delay after, which
	/// ends the animation.
	/// </summary>
	private static int castle_fx_stage;
	private static float castle_fade_start_time;
	/// <summary>
	/// Seconds. A whole upgrade animation lasts 2.5 + 0.5 + 2 = 5 s.
	/// </summary>
	private static float CASTLE_FADE_TIME = 0.5f;
	private static float CASTLE_FADE_DELAY_BEFORE = 2.5f;
	private static float CASTLE_FADE_DELAY_AFTER = 2f;
	private static bool castle_2_was_created;
	private static exSprite castle_sprite;
	private static int castle_upgrade_from_level;
	private static int castle_upgrade_to_level;
	private static float LOGO_SHOW_TIME = 2f;
	private static float BLACK_SQUARE_FADE_TIME = 0.5f;
	private static GameObject castle_fx;
	/// <summary>
	/// The pending products request. It is null when none has started or after a failed one.
	/// </summary>
	public static WWW prod_www;
	/// <summary>
	/// True while a products request is outstanding; Update calls ConectToServer every frame while
	/// it holds.
	/// </summary>
	public static bool need_prod_update;
	public static Camera movable_items_camera;
	public static GamePreferences prefs;
	private static bool USE_FIKSU = true;
	/// <summary>
	/// In seconds: 43200 is 12 h, the shortest craft time left that gets a notification, and 28800
	/// below is 8 h for taxes.
	/// </summary>
	private static int CRAFT_TIME_MIN_FOR_NOTIFY = 43200;
	private static int TAX_TIME_MIN_FOR_NOTIFY = 28800;
	public GameObject black_square;
	public GameObject black_square2;
	public static GameObject build_dim_square;
	private bool fading_black_square;
	private float black_square_fade_time_start;
	private bool black_square_fading_in;
	/// <summary>
	/// Set by the constructor and Start; the first Update sees it, runs MainStartInit and clears
	/// it.
	/// </summary>
	private bool waiting_for_first_start_init;
	private bool showing_logo;
	private float show_logo_start_time;
	private DynamicPicture logo;
	/// <summary>
	/// Advances by one each time Update runs OnLogoPhase; above 6, Update runs the normal game
	/// loop.
	/// </summary>
	private int logo_phase;
	public static bool game_init_done;
	/// <summary>
	/// Set in DoMainLoad stage 2 when no saved player loads, and read by stages 5 and 9.
	/// </summary>
	private bool player_is_just_created;
	public GameOptions game_options;
	public static bool override_build_price;
	public static exAtlas atlas_fonts;
	public static AssetBundle custom_gfx_assetbundle;
	public static bool need_to_load_assets_anyway;
	/// <summary>
	/// Counts frames so the special-offer counters refresh on every fifth frame.
	/// </summary>
	private static int update_counter;
	public static bool need_process_purchases_queue_after_init;
	public static GJSponsorPay sponsor_pay;
	/// <summary>
	/// Filled together with need_restore_gamescripts; Update feeds it once to
	/// GameScriptEngine.FromGJCode and empties it.
	/// </summary>
	public static string restore_gamescripts = string.Empty;
	public static bool need_restore_gamescripts;
	public static bool cant_load_game;
	public static bool REFCODE_SYSTEM_ENABLED = true;
	/// <summary>
	/// Written by FinishBuilding and reported to StatEngine, then reset, by OnFinishBuildSucceed
	/// when nonzero.
	/// </summary>
	private static int on_finish_build_cri_price;
	public static GlobalConfig cfg;
	public static SavedPurchase cache_purchases = new SavedPurchase();

	public MainGame()
	{
		waiting_for_first_start_init = true;
		game_options = new GameOptions();
		me = _me as MainGame;
		// Ticks are refreshed here so time reads made before the first Update have a current
		// value.
		GJCommon.UpdateTicks();
		need_process_purchases_queue_after_init = false;
	}

	/// <summary>
	/// For each road id in game_data it looks up the iso object and adds it to road_mask. An id
	/// with no object is logged and skipped. DoMainLoad calls this in stage 4.
	/// </summary>
	private void InitRoadMask()
	{
		Debug.Log("InitRoadMask");
		foreach (int r_id in game_data.road_id)
		{
			GJIsoObject road = GJIsoEngine.GetGJIsoObject(r_id);
			if (road == null)
			{
				Debug.LogWarning("InitRoadMask, c is null, r_id = " + r_id);
			}
			else
			{
				road_mask.FillRoadMask(road);
			}
		}
	}

	/// <summary>
	/// Registers one rule per GEOT object type through the base engine's AddRule. DoMainLoad calls
	/// this in stage 4, before the map is built in stage 5.
	/// </summary>
	private void InitMainGameRules()
	{
		AddRule(new R_COMove(new int[1] { GEOT.T_CO_MOVE }));
		AddRule(new R_CORemove(new int[1] { GEOT.T_CO_REMOVE }));
		AddRule(new R_COToInventory(new int[1] { GEOT.T_CO_TO_INVENTORY }));
		AddRule(new R_COCharm(new int[1] { GEOT.T_CO_CHARM }));
		AddRule(new R_CORent(new int[1] { GEOT.T_CO_HOUSE }));
		AddRule(new R_DOCollect(new int[1] { GEOT.T_DO_COLLECTABLE }));
		AddRule(new R_COBuild(new int[1] { GEOT.T_CO_BUILD }));
		AddRule(new R_COProduct(new int[1] { GEOT.T_CO_PRODUCT }));
		AddRule(new R_CORemoveJunk(new int[1] { GEOT.T_CO_JUNK }));
		AddRule(new R_COShowHint(new int[1] { GEOT.T_CO_SHOW_HINT }));
		AddRule(new R_COExpansion(new int[1] { GEOT.T_CO_EXPANSION }));
		AddRule(new R_CharBuilder(new int[1] { GEOT.T_CHAR_BUILDER }));
		AddRule(new R_CharWonderer(new int[1] { GEOT.T_CHAR_WONDERER }));
		AddRule(new R_COMiniEvent(new int[1] { GEOT.T_CO_POP_HOUSE }));
	}

	/// <summary>
	/// If the "config" resource is missing, a blank GlobalConfig is used, and AssetsVer versions
	/// and server URLs keep whatever values they already had.
	/// </summary>
	public override void Start()
	{
		Debug.Log("Start!");
		Application.targetFrameRate = 0;
		// -1 is SleepTimeout.NeverSleep, so the screen stays on while the game runs.
		Screen.sleepTimeout = -1;
		if (Debug.isDebugBuild)
		{
			USE_FIKSU = false;
		}
		Debug.Log("Loading config...");
		cfg = (GlobalConfig)Resources.Load("config");
		if (cfg == null)
		{
			Debug.LogError("Config load failed!");
			cfg = ScriptableObject.CreateInstance(typeof(GlobalConfig)) as GlobalConfig;
		}
		else
		{
			AssetsVer.BUILD_VERSION = cfg.build_ver;
			AssetsVer.GAME_DATA_BUILD_VERSION = cfg.balance_ver;
			if (cfg.test_server)
			{
				RefFactory.SERVER_URL = "https://test.gameserver.example:6669";
				RefFactory.SERVER_OFFERS_IMG_URL = "http://static.test.gameserver.example/";
			}
			else
			{
				RefFactory.SERVER_URL = "https://mobile.gameserver.example";
				RefFactory.SERVER_OFFERS_IMG_URL = "http://admin.gameserver.example/images/";
			}
		}
		ClearNotifications();
		game_init_done = false;
		waiting_for_first_start_init = true;
		// Input stays off until Update first reaches the main loop, which turns it on every frame.
		MouseInput.is_enabled = false;
		// The scene must contain these named planes. Find returns null otherwise, and the next
		// line then throws.
		black_square = GameObject.Find("Black Plane");
		black_square.renderer.enabled = true;
		black_square2 = GameObject.Find("Black Plane 2");
		black_square2.renderer.enabled = false;
		build_dim_square = GameObject.Find("Black Plane Build Dimmer");
		build_dim_square.renderer.enabled = false;
	}

	/// <summary>
	/// Runs once, from the first Update. The screen core is set up before the GUI engine, which
	/// takes its width and height. Prefs are created before the atlas path that is built from them.
	/// Cameras are sized before the subpixel shift. The last call starts the products request.
	/// </summary>
	private void MainStartInit()
	{
		Debug.Log("***************** Initing game. Build v." + AssetsVer.BUILD_VERSION + " *****************");
		waiting_for_first_start_init = false;
		ExternalGFX.Reset();
		GJScreenCore.Init();
		// From here on the iso engine loads its sprite packs through InitSpritePack.
		GJIsoEngine.sprite_pack_initer = new CallableFunc<string, GJIsoPack>(InitSpritePack);
		PlatformSpecific.CreateInstanse();
		StatEngine.me = new StatEngine();
		prefs = new GamePreferences();
		GameObject gui_prefab = GJex2D.CreateEx2DSprite("GUI Prefab");
		gui_prefab.layer = 10;
		exSprite gui_sprite = gui_prefab.GetComponent("exSprite") as exSprite;
		gui_sprite.anchor = exPlane.Anchor.TopLeft;
		exAtlas gui_atlas = GJCommon.LoadAtlasResource("SpriteAtlases/" + prefs.GUI_ATLASES_PATH + prefs.MAIN_GUI_ATLAS_NAME);
		// A missing atlas is only logged; SetSprite and atlas_fonts then get null.
		if (gui_atlas == null)
		{
			Debug.LogError("Error loading gui_atlas");
		}
		// FixTextPrefab later takes its texture from this main GUI atlas.
		atlas_fonts = gui_atlas;
		gui_sprite.SetSprite(gui_atlas, 0, false);
		GJGUIEngine.Init(null, gui_prefab, GJScreenCore.width, GJScreenCore.height);
		GJGUIEngine.multiplier = prefs.retina_factor;
		InitCamerasSizes();
		movable_items_camera = GameObject.Find("Movable Items Camera").camera;
		GJIsoDropObject.SetCameras(movable_items_camera, GameObject.Find("GUI Camera").camera);
		GJScreenCore.AddMovingCamera(movable_items_camera);
		GJScreenCore.SubpixelShiftAllCameras();
		GJIsoEngine.Init(this);
		AssetsVer.Start();
		ConectToServer();
	}

	/// <summary>
	/// Polls the product list request without blocking. A finished request is parsed, and no new
	/// one is started by that call. A new request starts only when no update is pending, and the
	/// random query value stops a cached copy from being returned.
	/// </summary>
	public static void ConectToServer()
	{
		if (prod_www != null)
		{
			if (!prod_www.isDone)
			{
				return;
			}
			GetProdIdFromServer();
			return;
		}
		// On the first call prod_www is null and no update is pending, so a request starts and the
		// flag is set. Update keeps calling until GetProdIdFromServer clears the flag. A failed
		// request leaves prod_www null and the flag false, so Update stops polling. After a
		// success prod_www stays set, and any later call parses its text again.
		if (!need_prod_update)
		{
			// Random.Range with ints excludes the upper bound, giving 1 to 99999998.
			prod_www = new WWW(PlatformSpecific.me.SERVER_URL + "products.txt?r=" + UnityEngine.Random.Range(1, 99999999));
			need_prod_update = true;
		}
	}

	/// <summary>
	/// Parses the finished response into prices, marks the product ids as known and passes prices
	/// to the platform store to fetch product data. A failed request is dropped without touching
	/// prices.
	/// </summary>
	public static void GetProdIdFromServer()
	{
		if (!(prod_www == null) && prod_www.isDone)
		{
			need_prod_update = false;
			if (prod_www.error != null)
			{
				prod_www = null;
				return;
			}
			prices.FromGJCode(prod_www.text);
			prices.has_prod_id = true;
			PlatformSpecific.me.GetProductData(prices);
		}
	}

	/// <summary>
	/// Gives the prefab a new ex2D alpha-blended material that uses the font atlas texture,
	/// creating one material per call. It needs atlas_fonts from MainStartInit. A null texture is
	/// only logged.
	/// </summary>
	public static void FixTextPrefab(GameObject prefab)
	{
		if (atlas_fonts.material.mainTexture == null)
		{
			Debug.LogError("FixTextPrefab couldn't be done because texture is null");
		}
		Material material = new Material(Shader.Find("ex2D/Alpha Blended"));
		material.SetTexture("_MainTex", atlas_fonts.texture);
		material.mainTexture = atlas_fonts.texture;
		prefab.renderer.material = material;
	}

	/// <summary>
	/// Uses the asset from the external bundle when one is given. Otherwise it loads the atlas from
	/// Resources under SpriteAtlases.
	/// </summary>
	private void LoadAtlas(string name, exAtlas asset_in_bundle)
	{
		if (asset_in_bundle == null)
		{
			GJGUIEngine.LoadAtlas("SpriteAtlases/" + name);
		}
		else
		{
			GJGUIEngine.LoadAtlas(asset_in_bundle);
		}
	}

	/// <summary>
	/// Fills GJGUIEngine with the GUI atlases that prefs call for. It runs the custom loader first,
	/// then loads the no-alpha and optional gui_atlas_4 atlases, the main atlas, the
	/// non-retina-phone extras, icons, drop items, shop icons and the retina extras.
	/// </summary>
	private void LoadGUIAssetBundle()
	{
		if (!(prefs.custom_atlases_loader == null))
		{
			prefs.custom_atlases_loader.Call(new object[0]);
		}
		GJGUIEngine.LoadAtlas("SpriteAtlases/gui_atlas_no_alpha");
		if (prefs.load_gui_4)
		{
			// On is_ipad_1, the gui_atlas_4 load uses the bundle asset ExternalGFX.gui_atlas_3
			// when present.
			if (prefs.is_ipad_1)
			{
				LoadAtlas(prefs.GUI_ATLASES_PATH + "gui_atlas_4", ExternalGFX.gui_atlas_3);
			}
			else
			{
				GJGUIEngine.LoadAtlas("SpriteAtlases/" + prefs.GUI_ATLASES_PATH + "gui_atlas_4");
			}
		}
		GJGUIEngine.LoadAtlas("SpriteAtlases/" + prefs.GUI_ATLASES_PATH + prefs.MAIN_GUI_ATLAS_NAME);
		if (!GameGUI.retina_phone)
		{
			if (prefs.retina_factor >= 2)
			{
				LoadAtlas(prefs.GUI_ATLASES_PATH + "gui_atlas_hq", ExternalGFX.gui_atlas_hq);
			}
			LoadAtlas(prefs.GUI_ATLASES_PATH + "gui_atlas_2", ExternalGFX.gui_atlas_2);
		}
		// Both branches load icons_gui. Below retina factor 2, icons_gui_2 is also loaded, always
		// from Resources.
		if (prefs.retina_factor >= 2)
		{
			LoadAtlas(prefs.GUI_ATLASES_PATH + "icons_gui", ExternalGFX.icons_gui);
		}
		else
		{
			LoadAtlas(prefs.GUI_ATLASES_PATH + "icons_gui", ExternalGFX.icons_gui);
			LoadAtlas(prefs.GUI_ATLASES_PATH + "icons_gui_2", null);
		}
		// With retina_drop the name gets the GUI_ATLASES_PATH prefix; otherwise it is the bare
		// "dropitem_atlas".
		LoadAtlas(((!prefs.retina_drop) ? string.Empty : prefs.GUI_ATLASES_PATH) + "dropitem_atlas", ExternalGFX.dropitem_atlas);
		LoadAtlas(prefs.GUI_ATLASES_PATH + "shopicons", ExternalGFX.shopicons);
		if (prefs.retina_factor >= 2)
		{
			LoadAtlas(prefs.GUI_ATLASES_PATH + prefs.MAIN_GUI_ATLAS_NAME + "_2", ExternalGFX.gui_atlas_retina_2);
			LoadAtlas(prefs.GUI_ATLASES_PATH + "gui_atlas_3", ExternalGFX.gui_atlas_3);
		}
	}

	private void OnRefButtonClicked()
	{
		if (REFCODE_SYSTEM_ENABLED)
		{
			// A level 2 player sees the low-level notice; at level 3 or higher the referral window
			// opens.
			if (player.level < 3)
			{
				new SimpleWindow(GJL.L("REF_LOW_LVL_HDR"), GJL.L("REF_LOW_LVL_TXT"), string.Empty, null);
			}
			else
			{
				new RefCodeWindow();
			}
		}
		else
		{
			GameScriptEngine.ExecuteScriptByID(1004);
		}
	}

	/// <summary>
	/// Gives every camera an orthographic size of half the screen height, so one world unit spans
	/// one pixel. For a 768-pixel screen that is 384. The two named cameras are then divided by
	/// retina_factor, giving 192 at factor 2.
	/// </summary>
	private void InitCamerasSizes()
	{
		foreach (Camera cam in Camera.allCameras)
		{
			cam.orthographicSize = (float)GJScreenCore.height / 2f;
		}
		Camera camera = GameObject.Find("GUI Particles Camera (no retina scale)").camera;
		camera.orthographicSize /= prefs.retina_factor;
		camera = GameObject.Find("Weather Camera").camera;
		camera.orthographicSize /= prefs.retina_factor;
	}

	/// <summary>
	/// Ignores both arguments and returns the castle atlas name of the current map.
	/// </summary>
	private string OnSetDynamicAtlasListener(string atlas_name, GJIsoPack pack)
	{
		return player.GetCurrentMap().GetCastleAtlasName();
	}

	private void InitDummyResources()
	{
		GJReusableGameObjects.AddDummyObjects(GJGUIScene.prefab, 80);
	}

	private void InitDropItemTargetCoords()
	{
	}

	/// <summary>
	/// Replaces the player with a freshly created one, saves it at once and refreshes the header
	/// stats.
	/// </summary>
	public override void RestartGame()
	{
		player = new Player();
		player.CreatePlayer();
		player.is_new = false;
		player.SerializeAndSave();
		GameGUI.UpdateHeaderStats();
	}

	private void InitGJIsoEngineLists()
	{
	}

	private void DrawMapGrid()
	{
		player.GetCurrentMap().DrawMapGrid();
	}

	public override void OnFinishBuildTestHouse()
	{
		FinishBuilding();
	}

	/// <summary>
	/// Any placement already in progress is cancelled before the new one starts. CancelBuilding
	/// does nothing while GameGUI.only_build_id is set.
	/// </summary>
	public override void BuildCO(int co_id)
	{
		override_build_price = false;
		if (building_object != null)
		{
			CancelBuilding();
		}
		StartBuilding(co_id);
	}

	public override void BuildRoad(int co_id)
	{
		SetGlobalState(GSTATE_OBJ_BUILDING_ROAD);
		player.GetCurrentMap().StartBuildRoad(co_id);
		GameGUI.DrawRoadManipulationInterface();
		BuildGrid.Show();
		player.GetCurrentMap().FillGridMap();
	}

	/// <summary>
	/// Places the object at the iso point at the screen center. It then feeds the screen center to
	/// the same MouseInput handler a drag uses, and positions the manipulation interface on the
	/// object.
	/// </summary>
	private void StartBuilding(int co_id)
	{
		Debug.Log("StartBuilding(" + co_id + ")");
		player.PlaceObjectForBuild(co_id, GJIsoMouseInput.GetIsoCoordCenter());
		GameGUI.DrawObjectManipulationInterface();
		((MouseInput)GJIsoMouseInput.me).OnBuildingMoved(GJGUIEngine.screen_width / 2, GJGUIEngine.screen_height / 2);
		GameGUI.MoveObjectManipulationInterface(building_object);
	}

	/// <summary>
	/// Needs building_object already set. It starts the move as buildable and not yet moved. For a
	/// decoration, it clears the decoration's links and calls AddOrRemoveObjLinkedToDecor with 0 on
	/// the house, farm, product and pop-house lists, before the grid map is refilled.
	/// </summary>
	public override void StartMoving()
	{
		Debug.Log("StartMoving");
		GameGUI.DrawObjectManipulationInterface();
		GameGUI.MoveObjectManipulationInterface(building_object);
		building_object_can_be_built = true;
		BuildGrid.Show();
		building_object_has_been_moved = false;
		building_object.SetZ(0f);
		if (building_object.co_type == CityObject.T_DECOR)
		{
			((CODecoration)building_object).linked_object.Clear();
			player.GetCurrentMap().AddOrRemoveObjLinkedToDecor(building_object as CODecoration, player.GetCurrentMap().map_house, 0);
			player.GetCurrentMap().AddOrRemoveObjLinkedToDecor(building_object as CODecoration, player.GetCurrentMap().map_farm, 0);
			player.GetCurrentMap().AddOrRemoveObjLinkedToDecor(building_object as CODecoration, player.GetCurrentMap().map_product, 0);
			player.GetCurrentMap().AddOrRemoveObjLinkedToDecor(building_object as CODecoration, player.GetCurrentMap().map_pophouse, 0);
		}
		player.GetCurrentMap().FillGridMap();
	}

	public override void RotateBuilding()
	{
		Debug.Log("Object rotated");
		if (building_object != null)
		{
			MouseInput.click_on_moving_interface = true;
			building_object.rotation = building_object.rotation + 1;
			Sound.Play(Sound.SND_ROTATE_BUILDING);
		}
	}

	/// <summary>
	/// A placement that is blocked only marks the click and keeps the interface open. Farms,
	/// decorations and dummies must pay first: the shop price in build mode, or one inventory item
	/// of the object (its id offset by ID_CITY_OBJECT) in inventory mode. In map editing there is
	/// no cost, and in any other mode nothing is placed. Other types finish directly.
	/// </summary>
	public override void FinishBuilding()
	{
		on_finish_build_cri_price = 0;
		if (!building_object_can_be_built)
		{
			Debug.Log("нельзя заплейсить объект =(");
			MouseInput.click_on_moving_interface = true;
		}
		else
		{
			int co_type = building_object.co_type;
			if (co_type == CityObject.T_FARM || co_type == CityObject.T_DECOR || co_type == CityObject.T_DUMMY)
			{
				GameRes cost = null;
				if (IfGlobalStateIs(GSTATE_OBJ_BUILDING))
				{
					cost = building_object.data.shop_data.price;
					// The placement completes from SpendRes's success callback, so it does not
					// complete if that callback never runs.
					player.SpendRes(cost, (OnSpendSuccess)delegate
					{
						OnFinishBuildSucceed();
					});
				}
				else if (IfGlobalStateIs(GSTATE_INV_BUILDING))
				{
					cost = new GameRes(building_object.data.all_id + GameItem.ID_CITY_OBJECT, 1);
					player.SpendRes(cost, (OnSpendSuccess)delegate
					{
						OnFinishBuildSucceed();
					});
				}
				else if (IfGlobalStateIs(GSTATE_MAP_EDITING))
				{
					OnFinishBuildSucceed();
				}
				// Stores the cost's cri part for OnFinishBuildSucceed to report.
				on_finish_build_cri_price = ((cost != null) ? cost.cri : 0);
			}
			else
			{
				OnFinishBuildSucceed();
			}
		}
	}

	/// <summary>
	/// Reads the object's type before committing the placement. It tells the script engine where
	/// the object went, hides the grid and interface, and commits through the player. Outside map
	/// editing it shows the HUD and plays the place sound; inside map editing it re-sorts the iso
	/// scene.
	/// </summary>
	private void OnFinishBuildSucceed()
	{
		// Clears the forced build id that makes CancelBuilding return early.
		GameGUI.only_build_id = -1;
		int co_type = building_object.co_type;
		GameScriptEngine.BuildPlace(building_object.id);
		BuildGrid.Hide();
		GameGUI.RemoveObjectManipulationInterface();
		player.FinishObjectForBuild();
		if (co_type == CityObject.T_DECOR)
		{
			player.quests.CheckQuestObjective(QuestObjective.ACT_PLACE_DECOR, -1);
		}
		if (!IfGlobalStateIs(GSTATE_MAP_EDITING))
		{
			GameGUI.ShowHUD();
			Sound.Play(Sound.SND_PLACE_BUILDING);
		}
		else
		{
			GJIsoEngine.Sort();
		}
		if (on_finish_build_cri_price != 0)
		{
			StatEngine.OnCriSpend(StatEngine.T_BUY_SHOP, on_finish_build_cri_price);
			on_finish_build_cri_price = 0;
		}
	}

	/// <summary>
	/// Does nothing while GameGUI.only_build_id is not -1.
	/// </summary>
	public override void CancelBuilding()
	{
		if (GameGUI.only_build_id != -1)
		{
			return;
		}
		Debug.Log("CancelBuilding");
		GameGUI.RemoveObjectManipulationInterface();
		player.CancelObjectForBuild();
		if (!IfGlobalStateIs(GSTATE_MAP_EDITING))
		{
			GameGUI.ShowHUD();
		}
		Sound.Play(Sound.SND_CANCEL_BUILDING);
	}

	/// <summary>
	/// These overloads return true when global_state equals any of the arguments. With global_state
	/// at GSTATE_MAP_EDITING (1), IfGlobalStateIs(0, 1) is true and IfGlobalStateIs(0, 2) is false.
	/// </summary>
	public static bool IfGlobalStateIs(int state)
	{
		if (state != global_state)
		{
			return false;
		}
		return true;
	}

	public static bool IfGlobalStateIs(int state, int or_state)
	{
		if (state != global_state && or_state != global_state)
		{
			return false;
		}
		return true;
	}

	public static bool IfGlobalStateIs(int state, int or_state, int or_state2)
	{
		if (state != global_state && or_state != global_state && or_state2 != global_state)
		{
			return false;
		}
		return true;
	}

	public static bool IfGlobalStateIs(int state, int or_state, int or_state2, int or_state3)
	{
		if (state != global_state && or_state != global_state && or_state2 != global_state && or_state3 != global_state)
		{
			return false;
		}
		return true;
	}

	public static void SetGlobalState(int state)
	{
		Debug.Log("State set as = " + state);
		global_state = state;
	}

	private void InitGameData()
	{
	}

	/// <summary>
	/// Enters map editing, refills the grid map and shows the modify menu.
	/// </summary>
	private void OnObjModifyClicked()
	{
		SetGlobalState(GSTATE_MAP_EDITING);
		player.GetCurrentMap().FillGridMap();
		GameGUI.ShowObjModifyMenu();
	}

	public override void OnAddRoad()
	{
		BuildRoad(CORoad.ROAD_ID);
	}

	/// <summary>
	/// Opens storage only in the main state and only for the castle object.
	/// </summary>
	private static void OnGlobalCOClicked(GJIsoCityObject obj)
	{
		if (IfGlobalStateIs(GSTATE_MAIN) && obj.co.id == CityObject.CASTLE_CO_ID)
		{
			GameGUI.ShowStorage();
		}
	}

	/// <summary>
	/// Called each frame while castle_upgrade_animating. stage_fraction is the time elapsed in the
	/// current stage over that stage's length, and each stage change restarts the clock.
	/// </summary>
	private void DoCastleUpgradeAnimation()
	{
		float stage_time = 0f;
		if (castle_fx_stage == 0)
		{
			stage_time = CASTLE_FADE_DELAY_BEFORE;
		}
		else if (castle_fx_stage == 1)
		{
			stage_time = CASTLE_FADE_TIME;
		}
		else
		{
			stage_time = CASTLE_FADE_DELAY_AFTER;
		}
		float stage_fraction = (GJCommon.ticks_in_seconds - castle_fade_start_time) / stage_time;
		switch (castle_fx_stage)
		{
		case 0:
			if (stage_fraction >= 1f)
			{
				castle_fx_stage++;
				castle_fade_start_time = GJCommon.ticks_in_seconds;
			}
			break;
		// During the 0.5 s crossfade the first half takes alpha from 1 to 0 (a fraction of 0.25
		// gives 0.5). At the midpoint the atlas is swapped once, and the second half takes alpha
		// from 0 back to 1 (0.75 gives 0.5). At the end alpha is forced to 1.
		case 1:
		{
			if (stage_fraction >= 1f)
			{
				Color color = castle_sprite.color;
				color.a = 1f;
				castle_sprite.color = color;
				castle_fx_stage++;
				castle_fade_start_time = GJCommon.ticks_in_seconds;
				break;
			}
			if (!(stage_fraction >= 0.5f))
			{
				Color color = castle_sprite.color;
				color.a = 1f - stage_fraction * 2f;
				castle_sprite.color = color;
				break;
			}
			if (!castle_2_was_created)
			{
				castle_2_was_created = true;
				castle_sprite.SetSprite(null, 0, false);
				// The old level's atlas in the isoobjs_1 pack is unloaded before the new level's
				// atlas is initialised.
				GJIsoEngine.GetSpritePackByName("isoobjs_1").UnloadSpriteAtlas("castle_" + castle_upgrade_from_level);
				exAtlas castle_atlas = GJIsoPack.InitSpriteAtlas("castle_" + castle_upgrade_to_level, GJIsoEngine.GetSpritePackByName("isoobjs_1"));
				castle_sprite.SetSprite(castle_atlas, 0, false);
			}
			Color fadeColor = castle_sprite.color;
			fadeColor.a = (stage_fraction - 0.5f) * 2f;
			castle_sprite.color = fadeColor;
			break;
		}
		default:
			if (stage_fraction < 1f)
			{
				break;
			}
			// After the final 2 s wait the HUD comes back, the particle effect is destroyed, the
			// flag clears, the engine is enabled and the level is reported.
			GameGUI.ShowHUD();
			if (castle_fx != null)
			{
				UnityEngine.Object.Destroy(castle_fx);
			}
			castle_fx = null;
			castle_upgrade_animating = false;
			GJGameEngine.is_enabled = true;
			StatEngine.OnGameAttribute("castle_up", "castle_up", castle_upgrade_to_level, true);
			// The new castle is on the map: its window tells the new level.
			WindowStacker.OpenWindow(delegate { new CastleUpDialog(); });
			break;
		}
	}

	/// <summary>
	/// Records the levels, resets the stage clock and uses the first sprite of the current map's
	/// castle, which the particle effect is attached to.
	/// </summary>
	public override void StartCastleUpgrade(int from_level, int to_level)
	{
		castle_upgrade_animating = true;
		castle_upgrade_from_level = from_level;
		castle_upgrade_to_level = to_level;
		castle_fade_start_time = GJCommon.ticks_in_seconds;
		castle_2_was_created = false;
		castle_fx_stage = 0;
		castle_sprite = player.GetCurrentMap().castle.spr[0];
		castle_fx = Particles.StartCastleUpgrade(castle_sprite);
	}

	/// <summary>
	/// A null argument only clears the old object's flag.
	/// </summary>
	public static void SetBuildingObject(CityObject obj)
	{
		if (building_object != null)
		{
			building_object.ignore_iso_sort = false;
		}
		building_object = obj;
		if (building_object != null)
		{
			building_object.ignore_iso_sort = true;
		}
	}

	/// <summary>
	/// Drops are collected before the save. A placement in map editing is cancelled before saving.
	/// The player is saved only when one exists and loading finished. Stats are then flushed and
	/// notifications rescheduled.
	/// </summary>
	private void MyOnAppClosed()
	{
		Debug.Log("MyOnAppClosed");
		CollectAllDrop();
		if (player != null && game_init_done)
		{
			if (building_object != null && IfGlobalStateIs(GSTATE_MAP_EDITING))
			{
				CancelBuilding();
			}
			player.SerializeAndSave();
		}
		StatEngine.OnSessionClosed();
		StatEngine.FlushStats();
		CreateLocalNotifications();
	}

	/// <summary>
	/// Skipped on the Amazon market and before loading finishes. It cancels old notifications and
	/// schedules a 48 h reminder (172800 s) and a tax reminder when taxes are at least 8 h away.
	/// </summary>
	private void CreateLocalNotifications()
	{
		if (PlatformSpecific_Common.market != PlatformSpecific_Common.MARKET_AMAZON && game_init_done)
		{
			ClearNotifications();
			CreateLocalNotification(GJL.L("NOTIF_48H_TXT"), GJL.L("NOTIF_48H_BTN"), 172800);
			if (player.GetSecondsToNextTax() >= TAX_TIME_MIN_FOR_NOTIFY)
			{
				CreateLocalNotification(GJL.L("NOTIF_TAX_READY_TXT"), GJL.L("NOTIF_TAX_READY_BTN"), player.GetSecondsToNextTax());
			}
			// 999999999 stands for "none found yet".
			int min_product_left = 999999999;
			int min_craft_left = 999999999;
			COProduct soonest_product = null;
			ProductionOrder soonest_order = null;
			foreach (COProduct product in player.GetCurrentMap().map_product)
			{
				if (product.is_craft)
				{
					// Takes the soonest order among ready craft buildings with an order in
					// progress, ignoring orders under 12 h. With orders at 3000, 50000 and 60000 s
					// left, the 50000 s order wins.
					if (product.is_build_ready && product.SomeOrderInProgress() && product.GetMinCraftLeftTimeProd() != null && product.GetMinCraftLeftTimeProd().GetProdLeftTime() < min_craft_left && product.GetMinCraftLeftTimeProd().GetProdLeftTime() >= CRAFT_TIME_MIN_FOR_NOTIFY)
					{
						soonest_order = product.GetMinCraftLeftTimeProd();
						min_craft_left = soonest_order.GetProdLeftTime();
					}
				}
				else if (product.is_build_ready && product.product_in_progress && product.GetProductionLeftTime() < min_product_left)
				{
					soonest_product = product;
					min_product_left = product.GetProductionLeftTime();
				}
			}
			foreach (COFarm farm in player.GetCurrentMap().map_farm)
			{
				if (farm.is_build_ready && farm.product_in_progress && farm.GetProductionLeftTime() < min_product_left)
				{
					soonest_product = farm;
					min_product_left = farm.GetProductionLeftTime();
				}
			}
			if (soonest_order != null)
			{
				CreateLocalNotification(GJL.L("NOTIF_CRAFT_READY_TXT", GJL.L(soonest_order.order.name)), GJL.L("NOTIF_CRAFT_READY_BTN"), min_craft_left);
			}
		}
	}

	private static void ClearNotifications()
	{
		LocalNotifications.CancelAll();
	}

	private void CreateLocalNotification(string body, string button, int seconds_shift)
	{
		LocalNotifications.Schedule(body, button, seconds_shift);
	}

	/// <summary>
	/// Null entries in the drop list are skipped.
	/// </summary>
	public static void CollectAllDrop()
	{
		foreach (DropObject item in GJIsoEngine.drop_on_scene)
		{
			if (item != null)
			{
				item.Collect();
			}
		}
	}

	public override IEnumerator OnApplicationQuit()
	{
		MyOnAppClosed();
		yield return null;
	}

	public override void OnApplicationPause(bool pause)
	{
		Debug.Log("OnApplicationPause " + pause);
		// Pausing is handled like closing. Resuming records the session stat and cancels pending
		// notifications.
		if (pause)
		{
			MyOnAppClosed();
		}
		else
		{
			StatEngine.OnSessionPaused();
			ClearNotifications();
		}
	}

	/// <summary>
	/// Cancels notifications, asks SponsorPay to check coins on the next Update and completes quest
	/// objectives that were delayed.
	/// </summary>
	public override void OnApplicationFocus()
	{
		StatEngine.OnSessionUnpaused();
		ClearNotifications();
		if (sponsor_pay != null)
		{
			sponsor_pay.need_check_coins = true;
		}
		if (player != null && player.quests != null)
		{
			player.quests.CompleteDelayedQuestObjectives();
		}
	}

	/// <summary>
	/// "In" takes the black square from alpha 1 to 0, revealing the scene; StartFadeOut goes from 0
	/// to 1.
	/// </summary>
	public override void StartFadeIn()
	{
		fading_black_square = true;
		black_square_fade_time_start = GJCommon.GetTicksInSeconds();
		black_square_fading_in = true;
		SetBlackSquareAlpha(1f);
	}

	public override void StartFadeOut()
	{
		fading_black_square = true;
		black_square_fade_time_start = GJCommon.GetTicksInSeconds();
		black_square_fading_in = false;
		SetBlackSquareAlpha(0f);
	}

	/// <summary>
	/// Values up to 0.01 hide the renderer. Otherwise the tint alpha is half the value, so 1 gives
	/// 0.5.
	/// </summary>
	public override void SetBlackSquareAlpha(float a)
	{
		if (a <= 0.01f)
		{
			black_square.renderer.enabled = false;
			return;
		}
		black_square.renderer.enabled = true;
		black_square.renderer.material.SetColor("_TintColor", new Color(1f, 1f, 1f, a / 2f));
	}

	private void BlackSquareFadeUpdate()
	{
		// fade_fraction grows past 1 once BLACK_SQUARE_FADE_TIME (0.5 s) has passed. The fade ends on
		// the first frame where it does.
		float fade_fraction = (GJCommon.GetTicksInSeconds() - black_square_fade_time_start) / BLACK_SQUARE_FADE_TIME;
		float a = (black_square_fading_in ? 1 : 0);
		int b = (black_square_fading_in ? 0 : 1);
		SetBlackSquareAlpha(GJTween.GetLinearTween(a, b, fade_fraction));
		if (fade_fraction >= 1f)
		{
			fading_black_square = false;
		}
	}

	/// <summary>
	/// Holding Fire1 or passing 2 s ends the logo and starts the fade out.
	/// </summary>
	private void ShowLogoStartUpdate()
	{
		if (Input.GetButton("Fire1") || GJCommon.GetTicksInSeconds() - show_logo_start_time > LOGO_SHOW_TIME)
		{
			showing_logo = false;
			StartFadeOut();
		}
	}

	/// <summary>
	/// Phase 0 shows the first logo with a fade in, and phase 1 holds it until ShowLogoStartUpdate
	/// fades it out. Phase 2 has no case, phase 3 swaps to the second logo, phase 4 holds it and
	/// phase 5 has no case. Phase 6 starts the 10-stage Preloader with DoMainLoad and
	/// AssetsVer.CheckForUpdate. Update runs one phase each time no logo or fade is active.
	/// </summary>
	private void OnLogoPhase()
	{
		switch (logo_phase)
		{
		case 0:
			logo = new DynamicPicture("Preloader/logo_gg", string.Empty, true, new Vector2(1024f, 1024f));
			logo.scale = prefs.picture_1024_scale;
			StartFadeIn();
			break;
		case 1:
		case 4:
			showing_logo = true;
			show_logo_start_time = GJCommon.GetTicksInSeconds();
			break;
		case 3:
			logo.Destroy();
			logo = new DynamicPicture("Preloader/logo_gamejam", string.Empty, true, new Vector2(1024f, 1024f));
			logo.scale = prefs.picture_1024_scale;
			StartFadeIn();
			break;
		case 6:
			logo.Destroy();
			new Preloader(new CallableFunc<int, bool>(DoMainLoad), 10, new CallableAction(AssetsVer.CheckForUpdate));
			StartFadeIn();
			break;
		}
	}

	/// <summary>
	/// Escape opens the exit dialog only when no window is open.
	/// </summary>
	private void CheckForBackKey()
	{
		if (Input.GetKeyDown(KeyCode.Escape) && !WindowStacker.opened)
		{
			ExitApplicationDialog.Show();
		}
	}

	public override void Update()
	{
		if (waiting_for_first_start_init)
		{
			MainStartInit();
			return;
		}
		// Asset version updates keep running during the logo and preloader frames.
		if (AssetsVer.need_update)
		{
			AssetsVer.Update();
		}
		if (showing_logo)
		{
			ShowLogoStartUpdate();
			GJIsoCityObject.GenerateDummyObjectsPack(1);
			return;
		}
		// One dummy object is generated per frame while logo phases remain.
		if (logo_phase <= 6)
		{
			GJIsoCityObject.GenerateDummyObjectsPack(1);
		}
		if (fading_black_square)
		{
			BlackSquareFadeUpdate();
			return;
		}
		if (logo_phase <= 6)
		{
			OnLogoPhase();
			logo_phase++;
			return;
		}
		if (fading_black_square)
		{
			BlackSquareFadeUpdate();
			return;
		}
		if (FKAssetBundles.need_update)
		{
			FKAssetBundles.Update();
		}
		// While the preloader is visible, only it is updated each frame.
		if (Preloader.visible)
		{
			Preloader.Update();
			return;
		}
		if (!WindowStacker.opened)
		{
			GameScriptEngine.Update();
		}
		GJCommon.UpdateTicks();
		GJGUIEngine.Update();
		base.Update();
		if (GameShop.shop_visible)
		{
			GameShop.Update();
		}
		if (InventoryDialog.visible)
		{
			InventoryDialog.Update();
		}
		if (QuestDialog.dlg_visible)
		{
			QuestDialog.Update();
		}
		if (CraftWindow.visible)
		{
			CraftWindow.Update();
		}
		if (Achievements.visible)
		{
			Achievements.Update();
		}
		if (CollectionsDialog.visible)
		{
			CollectionsDialog.Update();
		}
		if (SpecialOfferDialog.visible)
		{
			SpecialOfferDialog.Update();
		}
		if (Fairy.visible)
		{
			Fairy.me.Update();
		}
		if (RefCodeWindow.visible)
		{
			RefCodeWindow.Update();
		}
		QuestBar.Update();
		ProgressBar.Update();
		PopupText.Update();
		QuestIconTag.Update();
		GJParticleSystem.UpdateParticleSystems();
		GameGUI.Update();
		CastleBook.Update();
		WalkingChars.Update();
		Rain.Update();
		Sound.Update();
		PushFactory.Update();
		if (need_prod_update)
		{
			ConectToServer();
		}
		// Queued purchases are processed once, after the platform has initialised and has no
		// pending result check.
		if (PlatformSpecific.me.need_update)
		{
			PlatformSpecific.me.CheckResult();
		}
		else if (need_process_purchases_queue_after_init && PlatformSpecific.me.inited)
		{
			need_process_purchases_queue_after_init = false;
			cache_purchases.ProcessQueue();
		}
		player.Update();
		if (castle_upgrade_animating)
		{
			DoCastleUpgradeAnimation();
		}
		// Turned on every frame, so input starts working only after the first main-loop frame.
		MouseInput.is_enabled = true;
		update_counter++;
		if (update_counter >= 5)
		{
			update_counter = 0;
			GameGUI.UpdateSpecialOfferCounters();
		}
		CheckForBackKey();
		if (need_restore_gamescripts)
		{
			need_restore_gamescripts = false;
			GameScriptEngine.FromGJCode(restore_gamescripts);
			restore_gamescripts = string.Empty;
		}
		RefFactory.Update();
		if (sponsor_pay != null && sponsor_pay.need_check_coins)
		{
			sponsor_pay.RequestNewCoins();
		}
		Sound.OnLateUpdate();
		OnLateUpdate();
	}

	/// <summary>
	/// The game's loader, run by the Preloader once a frame for its 10 stages; a stage returns true
	/// when it is done. The order is the one the parts depend on: data, GUI, the player, sprite
	/// packs, grids and rules (before any object is added), the map, the quest systems, the HUD,
	/// sound and weather, and last the services.
	/// </summary>
	private bool DoMainLoad(int stage)
	{
		switch (stage)
		{
		case 0:
			// game_data and the locales come from AssetsVer, which may still be fetching bundles.
			if (!AssetsVer.all_done) return false;
			Preloader.InitTextField();
			break;
		case 1:
			LoadGUIAssetBundle();
			GameGUI.LoadGUIScenes();
			InitDummyResources();
			GJTextField.general_prefab = PopupText.prefab;
			QuestBar.back_atlas = GJGUIEngine.atlas_dict.GetAtlasForSprite("qi_back");
			QuestBar.back_spr_n = QuestBar.back_atlas.GetIndexByName("qi_back");
			QuestBar.timer_atlas = GJGUIEngine.atlas_dict.GetAtlasForSprite("qi_timer");
			QuestBar.timer_spr_n = QuestBar.timer_atlas.GetIndexByName("qi_timer");
			break;
		case 2:
			player = new Player();
			// When no saved player loads, a new one is created and marked as just created.
			player_is_just_created = !player.Load();
			if (player_is_just_created) player.CreatePlayer();
			Preloader.InitTextFieldID(player.unique_id);
			break;
		case 3:
			GJIsoPack.SetDynamicAtlasListener(new CallableFunc<string, GJIsoPack, string>(OnSetDynamicAtlasListener));
			GJIsoEngine.InitSpritePacks(new string[] { "isoobjs_1" });
			break;
		case 4:
			InitRoadMask();
			BuildGrid.Init();
			BonusGrid.Init();
			InitMainGameRules();
			break;
		case 5:
			PlayerMap map = player.GetCurrentMap();
			// A new player gets the map1 iso map from Resources; a loaded one gets its saved
			// objects back. Junk is then generated from the last save time.
			if (player_is_just_created) map.CreateFromIsoMap(GJCommon.LoadResource("GJ_Iso_Maps/map1") as GJIsoMap);
			else map.PlaceSavedObjects();
			map.InitMap();
			map.GenerateJunk(player.last_save_time);
			PlayerMap.CreateGrassPlane();
			player.RecalcPopulation();
			break;
		case 6:
			game_data.InitAllTriggersFromData();
			game_data.InitAllCollections();
			player.quests.InitQuestSystem();
			player.achievments.InitAchSystem();
			break;
		case 7:
			GameGUI.InitMainScene();
			RegisterHUDListeners();
			GameGUI.UpdateHeaderStats();
			QuestBar.Redraw();
			WalkingChars.Init();
			break;
		case 8:
			Sound.Init();
			game_options.LoadOptions();
			GameGUI.UpdateSoundOnTriggers();
			Sound.PlayAmbient();
			Sound.PlayMusic();
			Clouds.Create();
			Rain.Create();
			Birds.Create();
			Seagulls.Create();
			GJIsoMouseInput.Init();
			GJIsoEngine.SetOnObjectClickedListener(new CallableFunc<GJIsoCityObject, object>(delegate(GJIsoCityObject co) { OnGlobalCOClicked(co); return null; }));
			break;
		case 9:
			game_starting = false;
			game_init_done = true;
			player.quests.DoFinalQuestsInit();
			sponsor_pay = new GJSponsorPay(player.unique_id);
			if (player_is_just_created) StatEngine.OnPlayerCreated();
			StatEngine.OnSessionStarted();
			RefFactory.OnInit();
			GJSocial.Init();
			// Only a new player with the tutorial active starts the first script, and only if
			// game_data has at least one script id.
			if (player_is_just_created && player.tutorial_active && game_data.script_ids.Count > 0)
				GameScriptEngine.ExecuteScriptByID(game_data.script_ids[0]);
			player.is_new = false;
			// The save at the end stores a newly created player right away.
			player.SerializeAndSave();
			break;
		}
		return true;
	}

	/// <summary>
	/// The HUD buttons of "game_scene" and the handlers they open.
	/// </summary>
	private void RegisterHUDListeners()
	{
		GJGUIScene hud = GameGUI.scene_main;
		hud.AddListener("shop", new CallableAction(GameGUI.ShowShop));
		hud.AddListener("castle", new CallableAction(GameGUI.ShowStorage));
		// Falls back to "ic_right_hc" when the scene has no "inventory" element.
		hud.AddListener(hud.IsElementPresent("inventory") ? "inventory" : "ic_right_hc", new CallableAction(GameGUI.ShowInventory));
		hud.AddListener("bar_cri", new CallableAction(BankWindow.ShowBank));
		// The on and off elements both toggle the setting.
		hud.AddListener("b_snd", new CallableAction(Sound.SwitchSound));
		hud.AddListener("sound_off", new CallableAction(Sound.SwitchSound));
		hud.AddListener("b_music", new CallableAction(Sound.SwitchMusic));
		hud.AddListener("music_off", new CallableAction(Sound.SwitchMusic));
		hud.AddListener("b_ach", new CallableAction(GameGUI.ShowAch));
		hud.AddListener("b_coll", new CallableAction(GameGUI.ShowCollections));
		hud.AddListener("b_options", new CallableAction(GameGUI.OptionsShowHide));
		hud.AddListener("b_edit", new CallableAction(OnObjModifyClicked));
		hud.AddListener("b_ref", new CallableAction(OnRefButtonClicked));
		hud.AddListener("so_b_1", new CallableAction(delegate { GameGUI.OnSpecialOfferPressed(); new SpecialOfferDialog(); }));
	}

	// Hands a one-argument method to code that calls it through ICallable with the argument as args[0].
	private class CallableFunc<A, R> : Boo.Lang.ICallable
	{
		private readonly Func<A, R> f;
		public CallableFunc(Func<A, R> f) { this.f = f; }
		/// <summary>
		/// args[0] is cast to A, so an argument of another type throws InvalidCastException.
		/// </summary>
		public object Call(object[] args) { return f((A)args[0]); }
	}

	// The same for a two-argument method.
	private class CallableFunc<A, B, R> : Boo.Lang.ICallable
	{
		private readonly Func<A, B, R> f;
		public CallableFunc(Func<A, B, R> f) { this.f = f; }
		public object Call(object[] args) { return f((A)args[0], (B)args[1]); }
	}

	/// <summary>
	/// Takes the pack from the external bundle when its name is listed there. Otherwise it loads
	/// the pack from Resources under RESOURCES_PATH. The pack is added to the engine list before
	/// Init is called.
	/// </summary>
	private static GJIsoPack InitSpritePack(string resource_name)
	{
		GJIsoPack pack = ((ExternalGFX.iso_objs_names == null || !ExternalGFX.iso_objs_names.Contains(resource_name)) ? (GJCommon.LoadResource(GJIsoPack.RESOURCES_PATH + "/" + resource_name) as GJIsoPack) : ExternalGFX.iso_objs[ExternalGFX.iso_objs_names.IndexOf(resource_name)]);
		GJIsoEngine.sprite_packs.Add(pack);
		pack.Init();
		return pack;
	}

	public static void OnTutorialEndTrigger()
	{
		TapjoyMainSceneScript.OnTutorialEnded();
	}

	public static void ShowAllBubbles()
	{
		Debug.Log("ShowAllBubbles");
		// Sets the shared flag that all city objects read for their bubbles.
		GJIsoCityObject.bubbles_enabled = true;
	}

	public static void HideAllBubbles()
	{
		Debug.Log("HideAllBubbles");
		GJIsoCityObject.bubbles_enabled = false;
	}
}
