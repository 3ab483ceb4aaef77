/*
 * Chooses per-device graphics and layout settings when constructed. It starts from field defaults,
 * applies device profiles picked from the GPU name, screen height and screen diagonal, and sets
 * the texture compression flags in GJCommon. It then scales many static layout constants of other
 * UI classes by retina_factor. The profiles build on each other by calling one another, and later
 * calls overwrite earlier ones. The scaling works on the current static values, so it is applied
 * again on each construction.
 */
using System;
using System.Text;
using Boo.Lang;
using UnityEngine;

[Serializable]
public class GamePreferences
{
	/// <summary>
	/// Wraps a parameterless delegate as a Boo ICallable so custom_atlases_loader can be invoked
	/// through Call; the arguments are ignored and null is returned.
	/// </summary>
	private sealed class AtlasLoader : ICallable
	{
		private readonly Action load;

		public AtlasLoader(Action load)
		{
			this.load = load;
		}

		public object Call(object[] args)
		{
			load();
			return null;
		}
	}

	public bool particle_fog_of_war;

	public bool particle_clouds;

	public float retina_factor;

	public int retina_int_factor;

	public string GUI_ATLASES_PATH;

	public string MAIN_GUI_ATLAS_NAME;

	public string star_blast_suffix;

	public string popup_prefab_name;

	public string bonus_prefab_name;

	public string GUI_SCENES_PATH;

	public string GUI_SCENES_PATH_ROOT;

	public bool retina_drop;

	public bool retina_shop_icons;

	public bool clouds;

	public bool rain;

	/// <summary>
	/// Holds whichever loader the last profile to run assigned; profiles replace it rather than
	/// combine loaders.
	/// </summary>
	public ICallable custom_atlases_loader;

	public bool minimalistic_hud;

	public bool load_gui_4;

	public float picture_1024_scale;

	public float maskot_dialog_scale;

	public bool is_480;

	public bool is_ipad_1;

	public bool full_hd_phone;

	public float cam_size_divider;

	public int device_id;

	[NonSerialized]
	private static int MIN_ZOOM_IPHONE4;

	[NonSerialized]
	public static string GAME_STORE_URL;

	[NonSerialized]
	public static string FACEBOOK_GROUP_URL;

	public GamePreferences()
	{
		particle_fog_of_war = true;
		particle_clouds = true;
		retina_factor = 1f;
		retina_int_factor = 1;
		GUI_ATLASES_PATH = string.Empty;
		MAIN_GUI_ATLAS_NAME = "gui_atlas";
		star_blast_suffix = string.Empty;
		popup_prefab_name = "Popup text prefab txt";
		bonus_prefab_name = "Bonus text prefab txt";
		GUI_SCENES_PATH = string.Empty;
		GUI_SCENES_PATH_ROOT = string.Empty;
		clouds = true;
		rain = true;
		load_gui_4 = true;
		picture_1024_scale = 1f;
		maskot_dialog_scale = 1f;
		cam_size_divider = 1f;
		Debug.Log(new StringBuilder().Append("GC.GetTotalMemory: ").Append(GC.GetTotalMemory(false)).ToString());
		// This runs for every device, so fog, clouds and rain start off and the iPad atlas loader
		// is set unless a later profile changes them; the PowerVR SGX check repeats the same call.
		Init_GalaxyTab2();
		if (SystemInfo.graphicsDeviceName.IndexOf("PowerVR") != -1 && (SystemInfo.graphicsDeviceName.IndexOf("SGX 540") != -1 || SystemInfo.graphicsDeviceName.IndexOf("SGX 53") != -1 || SystemInfo.graphicsDeviceName.IndexOf("SGX 52") != -1))
		{
			Init_GalaxyTab2();
		}
		// Height 600 or less gets the iPhone4 profile. Above that, a diagonal not over 6 picks
		// iPhone4 below height 1000 and FullHD from 1000 up, so a 1080-high 5-inch screen gets
		// Init_FullHDPhone. Larger diagonals keep the earlier settings.
		if (GJScreenCore.height <= 600)
		{
			Init_iPhone4();
		}
		else if (!(GJScreenCore.GetDialonalSize() > 6))
		{
			if (GJScreenCore.height < 1000)
			{
				Init_iPhone4();
			}
			if (GJScreenCore.height >= 1000)
			{
				Init_FullHDPhone();
			}
		}
		// ETC is the default, and a PowerVR match in the GPU name or device model switches to PVR.
		// The USE_ETC_TEXTURES branch below runs only without a match and sets the ETC shader.
		GJCommon.PVR_SUPPORTED = false;
		GJCommon.USE_ETC_TEXTURES = true;
		if (SystemInfo.graphicsDeviceName.ToLower().IndexOf("powervr") != -1 || SystemInfo.deviceModel.ToLower().IndexOf("powervr") != -1 || SystemInfo.graphicsDeviceName.ToLower().IndexOf("powervr") != -1 || SystemInfo.deviceModel.ToLower().IndexOf("powervr") != -1)
		{
			Debug.Log("PVR detected. Switching on PVR compression.");
			GJCommon.PVR_SUPPORTED = true;
			GJCommon.USE_ETC_TEXTURES = false;
		}
		if (GJCommon.USE_ETC_TEXTURES)
		{
			GJCommon.PVR_SUPPORTED = false;
			GJCommon.DEFAULT_SHADER_NAME = "ex2D/Alpha Blended ETC";
		}
		// Heights of 540 or less already went through Init_iPhone4 above; Init_Android480 runs it
		// again and then overrides the scene paths, ring positions and preloader layout.
		if (GJScreenCore.height <= 540)
		{
			Init_Android480();
		}
		DoAfterInit();
	}

	static GamePreferences()
	{
		// The int cast truncates 0.45 to 0.
		MIN_ZOOM_IPHONE4 = (int)0.45f;
		GAME_STORE_URL = "https://play.google.com/store/apps/details?id=com.example.game";
		FACEBOOK_GROUP_URL = "https://facebook.com/ExampleGamePage";
	}

	/// <summary>
	/// Pixel constants are multiplied by retina_factor and truncated to int, while zoom limits and
	/// bird parallax are divided by it. At factor 2, an ITEM_WIDTH of 350 becomes 700 and a
	/// MAX_ZOOM of 1.3 becomes 0.65; at factor 1 nothing changes.
	/// </summary>
	private void DoAfterInit()
	{
		GameShop.ITEMS_X = (int)(GameShop.ITEMS_X * retina_factor);
		GameShop.ITEMS_Y = (int)(GameShop.ITEMS_Y * retina_factor);
		GameShop.ITEM_WIDTH = (int)(GameShop.ITEM_WIDTH * retina_factor);
		GameShop.ITEM_HEIGHT = (int)(GameShop.ITEM_HEIGHT * retina_factor);
		GameShop.ITEMS_CLIP_PADDING_X = (int)(GameShop.ITEMS_CLIP_PADDING_X * retina_factor);
		GameShop.ITEMS_CLIP_DX = (int)(GameShop.ITEMS_CLIP_DX * retina_factor);
		GameShop.RING_POS_Y = (int)(GameShop.RING_POS_Y * retina_factor);
		// The extra 35 is added only when the factor is exactly 2.
		if (retina_factor == 2f)
		{
			GameShop.RING_POS_Y += 35;
		}
		GameShop.SHOP_INFO_Y = (int)(GameShop.SHOP_INFO_Y * retina_factor);
		InventoryDialog.ITEMS_X = (int)(InventoryDialog.ITEMS_X * retina_factor);
		InventoryDialog.ITEMS_Y = (int)(InventoryDialog.ITEMS_Y * retina_factor);
		InventoryDialog.ITEM_WIDTH = (int)(InventoryDialog.ITEM_WIDTH * retina_factor);
		InventoryDialog.ITEM_HEIGHT = (int)(InventoryDialog.ITEM_HEIGHT * retina_factor);
		InventoryDialog.CUT_RECT_PADDING = (int)(InventoryDialog.CUT_RECT_PADDING * retina_factor);
		QuestDialog.ITEMS_X = (int)(QuestDialog.ITEMS_X * retina_factor);
		QuestDialog.ITEMS_Y = (int)(QuestDialog.ITEMS_Y * retina_factor);
		QuestDialog.ITEM_HEIGHT = (int)(QuestDialog.ITEM_HEIGHT * retina_factor);
		QuestBar.PADDING_Y = (int)(QuestBar.PADDING_Y * retina_factor);
		GJIsoEngine.MAX_ZOOM /= retina_factor;
		GJIsoEngine.MIN_ZOOM /= retina_factor;
		OrdersWindow.ITEM_HEIGHT = (int)(OrdersWindow.ITEM_HEIGHT * retina_factor);
		OrdersWindow.ITEM_WIDTH = (int)(OrdersWindow.ITEM_WIDTH * retina_factor);
		OrdersWindow.ITEMS_X = (int)(OrdersWindow.ITEMS_X * retina_factor);
		OrdersWindow.ITEMS_Y = (int)(OrdersWindow.ITEMS_Y * retina_factor);
		CraftWindow.ITEMS_X = (int)(CraftWindow.ITEMS_X * retina_factor);
		CraftWindow.ITEMS_Y = (int)(CraftWindow.ITEMS_Y * retina_factor);
		CraftWindow.ITEMS_INTERVAL = (int)(CraftWindow.ITEMS_INTERVAL * retina_factor);
		Birds.PARALLAX_K /= retina_factor;
		GJMouseInput.MOVE_TRESHOLD = (int)(GJMouseInput.MOVE_TRESHOLD * retina_factor);
		Achievements.ITEMS_INTERVAL = (int)(Achievements.ITEMS_INTERVAL * retina_factor);
		Achievements.ITEMS_X = (int)(Achievements.ITEMS_X * retina_factor);
		Achievements.ITEMS_Y = (int)(Achievements.ITEMS_Y * retina_factor);
		SpecialOfferDialog.ITEMS_INTERVAL = (int)(SpecialOfferDialog.ITEMS_INTERVAL * retina_factor);
		SpecialOfferDialog.ITEMS_X = (int)(SpecialOfferDialog.ITEMS_X * retina_factor);
		SpecialOfferDialog.ITEMS_Y = (int)(SpecialOfferDialog.ITEMS_Y * retina_factor);
		// SCALE is assigned rather than multiplied, so the full-HD boost below yields 1.125 at
		// factor 1.
		Preloader.SCALE = retina_factor;
		CollectionsDialog.ITEMS_INTERVAL = (int)(CollectionsDialog.ITEMS_INTERVAL * retina_factor);
		CollectionsDialog.ITEMS_X = (int)(CollectionsDialog.ITEMS_X * retina_factor);
		CollectionsDialog.ITEMS_Y = (int)(CollectionsDialog.ITEMS_Y * retina_factor);
		if (full_hd_phone)
		{
			Preloader.SCALE *= 1.125f;
		}
	}

	/// <summary>
	/// Returns 9104 when particle fog is on and 9114 when it is off.
	/// </summary>
	public virtual int fog_of_war_co_id
	{
		get
		{
			return (!particle_fog_of_war) ? 9114 : 9104;
		}
	}

	private void Init_GalaxyTab2()
	{
		clouds = false;
		particle_fog_of_war = false;
		rain = false;
		custom_atlases_loader = new AtlasLoader(iPadLoader);
		Debug.Log("Init Galaxy Tab 2");
	}

	/// <summary>
	/// Builds on Init_iPhone5, and through it Init_iPhone4s and Init_iPhone4, then adjusts the
	/// result. The picture scale becomes 1.109375 × 0.85 = 0.94296875, and the mascot moves 300
	/// left from the position Init_iPhone4 computed. The 1.5 divider is handed to
	/// InitZoomScreenMode.
	/// </summary>
	private void Init_FullHDPhone()
	{
		Init_iPhone5();
		full_hd_phone = true;
		cam_size_divider = 1.5f;
		maskot_dialog_scale = 0.8f;
		BackgroundPicture.MASKOT_X_POS -= 300;
		picture_1024_scale *= 0.85f;
		GJScreenCore.InitZoomScreenMode(cam_size_divider);
	}

	/// <summary>
	/// Uses the iPad atlas loader and turns clouds, fog and rain back on.
	/// </summary>
	private void Init_iPad2()
	{
		custom_atlases_loader = new AtlasLoader(iPadLoader);
		clouds = true;
		particle_fog_of_war = true;
		rain = true;
	}

	/// <summary>
	/// Flags is_ipad_1 first, then applies the same settings as Init_iPad2.
	/// </summary>
	private void Init_iPad1()
	{
		is_ipad_1 = true;
		Init_iPad2();
	}

	/// <summary>
	/// Sets retina_factor to 2 and its int copy to 2, so DoAfterInit later doubles the layout
	/// constants. The prefab names are appended to, so a second call would give " x2 x2".
	/// </summary>
	private void Init_iPad3()
	{
		retina_int_factor = (int)(retina_factor = 2f);
		MAIN_GUI_ATLAS_NAME = "gui_atlas_retina";
		GUI_ATLASES_PATH = "retina/";
		star_blast_suffix = " x2";
		popup_prefab_name = popup_prefab_name + " x2";
		bonus_prefab_name = bonus_prefab_name + " x2";
		retina_drop = true;
		retina_shop_icons = true;
		load_gui_4 = false;
		custom_atlases_loader = new AtlasLoader(iPadRetinaLoader);
		maskot_dialog_scale = picture_1024_scale = 2f;
		clouds = true;
		particle_fog_of_war = true;
		rain = true;
	}

	private void iPadLoader()
	{
		GJGUIEngine.LoadAtlas("SpriteAtlases/common_ipad_iphone");
	}

	private void iPadRetinaLoader()
	{
		GJGUIEngine.LoadAtlas("SpriteAtlases/retina/pb_retina");
	}

	/// <summary>
	/// Static, and loads six atlases in order, including the retina and common atlases that the
	/// iPad loaders use on their own.
	/// </summary>
	private static void iPhoneAtlasesLoader()
	{
		GJGUIEngine.LoadAtlas("SpriteAtlases/iPhone/iPhone_gui_1");
		GJGUIEngine.LoadAtlas("SpriteAtlases/iPhone/iPhone_gui_2");
		GJGUIEngine.LoadAtlas("SpriteAtlases/iPhone/iPhone_gui_3");
		GJGUIEngine.LoadAtlas("SpriteAtlases/iPhone/iPhone_gui_hq");
		GJGUIEngine.LoadAtlas("SpriteAtlases/retina/pb_retina");
		GJGUIEngine.LoadAtlas("SpriteAtlases/common_ipad_iphone");
	}

	private void Init_Android480()
	{
		Init_iPhone4();
		GUI_SCENES_PATH_ROOT = "iPhone/";
		GUI_SCENES_PATH = "480/";
		is_480 = true;
		GameShop.RING_POS_X = -100;
		GameShop.RING_POS_Y = 55;
		InventoryDialog.RING_POS_X = -30;
		Preloader.PRL_PREFIX = "480_";
		Preloader.BAR_X = 15;
		Preloader.BAR_Y = -218;
		Preloader.LOCALE_NAME_X = 8;
		Preloader.LOCALE_NAME_Y = -119;
	}

	/// <summary>
	/// Writes absolute values into static fields of other classes, which DoAfterInit later scales.
	/// The mascot position uses integer division before Mathf.Round: width 1280 gives 128 + 104 =
	/// 232, and width 800 gives -112 + 104 = -8.
	/// </summary>
	private void Init_iPhone4()
	{
		GUI_SCENES_PATH = "iPhone/";
		particle_fog_of_war = false;
		clouds = false;
		rain = false;
		GJIsoEngine.MIN_ZOOM = 0.5f;
		GJIsoEngine.MAX_ZOOM = 1.3f;
		GJMouseInput.MOVE_TRESHOLD = 32;
		custom_atlases_loader = new AtlasLoader(iPhoneAtlasesLoader);
		minimalistic_hud = true;
		GameShop.WHEEL_IS_HORIZONTAL = false;
		GameShop.ITEM_COLS = 2;
		GameShop.ITEM_WIDTH = 350;
		GameShop.ITEM_HEIGHT = 245;
		GameShop.RING_POS_Y = 0;
		GameShop.RING_POS_X = -40;
		GameShop.ITEMS_X = 26;
		GameShop.ITEMS_Y = 72;
		GameShop.ITEMS_CLIP_PADDING_X = 20;
		QuestDialog.ITEMS_Y = 241;
		GameGUI.retina_phone = true;
		GameGUI.HOMEW_RES_DX = 50;
		CraftWindow.ITEMS_Y = 170;
		CraftWindow.ITEMS_X = 45;
		InventoryDialog.WHEEL_IS_HORIZONTAL = false;
		InventoryDialog.RING_POS_X = -50;
		InventoryDialog.RING_POS_Y = 68;
		InventoryDialog.ITEM_HEIGHT = 228;
		InventoryDialog.ITEM_WIDTH = 235;
		InventoryDialog.ITEMS_Y = 48;
		InventoryDialog.ITEMS_X = 2;
		InventoryDialog.WHEEL_CAT_ADJUST = 2;
		InventoryDialog.ITEMS_X_RECT_PADDING = 10;
		InventoryDialog.ITEM_COLS = 3;
		maskot_dialog_scale = 0.8f;
		BackgroundPicture.MASKOT_X_POS = (int)(Mathf.Round((float)((GJScreenCore.width - 1024) / 2)) + 104);
		Achievements.ITEMS_INTERVAL = 128;
		Achievements.ITEMS_Y = 104;
		Preloader.PRL_PREFIX = "i_";
		Preloader.BAR_X = 21;
		Preloader.BAR_Y = -290;
		Preloader.LOCALE_NAME_X = 11;
		Preloader.LOCALE_NAME_Y = -160;
		CollectionsDialog.ITEMS_INTERVAL = 218;
		CollectionsDialog.ITEMS_X = 10;
		CollectionsDialog.ITEMS_Y = 10;
		SpecialOfferDialog.ITEMS_INTERVAL = 600;
	}

	/// <summary>
	/// Keeps the Init_iPhone4 layout but turns clouds, fog and rain back on.
	/// </summary>
	private void Init_iPhone4s()
	{
		Init_iPhone4();
		clouds = true;
		particle_fog_of_war = true;
		rain = true;
	}

	/// <summary>
	/// Adds only a picture scale on top of Init_iPhone4s.
	/// </summary>
	private void Init_iPhone5()
	{
		Init_iPhone4s();
		picture_1024_scale = 1.109375f;
	}
}
