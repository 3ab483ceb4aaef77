/*
 * Keeps downloadable asset bundles in step with a server version list and loads game data, locales
 * and atlases from them. Start resets the state, and Update, called repeatedly, drives the flow.
 * It reads the saved versions from PlayerPrefs, loads built-in data and requests versions.txt. It
 * then requests each listed bundle through the Unity cache, or the saved list's bundles if that
 * request fails. CheckLoaded waits for every bundle request, records the versions that arrived in
 * cur_assets and, when the build checks pass, replaces built-in data with bundle contents. Update
 * then sets all_done and saves cur_assets.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

using UnityEngine;

[Serializable]
public class AssetsVer {
	[NonSerialized]
	public static float BUILD_VERSION = 1.043f;

	[NonSerialized]
	private static WWW www_new_ver;

	/// <summary>
	/// Parallel to www_names: index i of one list belongs to index i of the other, and CheckLoaded
	/// relies on that pairing.
	/// </summary>
	[NonSerialized]
	private static List<WWW> wwws = new List<WWW>();

	[NonSerialized]
	private static List<string> www_names = new List<string>();

	[NonSerialized]
	private static bool loaded_vers;

	[NonSerialized]
	private static bool loading_vers;

	[NonSerialized]
	private static string ASSETS_URL = "https://static.game-assets.example/bundles/android/";

	[NonSerialized]
	public static bool need_update;

	[NonSerialized]
	public static AssetsVer new_assets;
	/// <summary>
	/// The only instance field; maps a bundle name to its version.
	/// </summary>
	public Dictionary<string, float> assets;

	[NonSerialized]
	public static AssetsVer cur_assets;

	[NonSerialized]
	public static bool all_done;

	[NonSerialized]
	private static bool IGNORE_BUNDLES_IN_EDITOR;

	/// <summary>
	/// Set only by FromGJCode from text with at least four '|' parts, which Save never writes, so
	/// in the shown code it comes from versions.txt; zero blocks external data in CheckLoaded.
	/// </summary>
	[NonSerialized]
	public static float LAST_BUILD_VERSION;

	[NonSerialized]
	public static string IOS_DOWNLOAD_LINK = string.Empty;

	[NonSerialized]
	public static string ANDROID_DOWNLOAD_LINK = string.Empty;

	/// <summary>
	/// Counted down by one per Update call, and reset to ERROR_TIMEOUT_FRAMES whenever a bundle
	/// request reports an error.
	/// </summary>
	[NonSerialized]
	public static int error_timeout;

	[NonSerialized]
	private static int ERROR_TIMEOUT_FRAMES = 30;

	[NonSerialized]
	public static bool loaded_versions_txt;

	[NonSerialized]
	private static AssetBundle balance_bundle;

	[NonSerialized]
	private static AssetBundle gfx_bundle;

	[NonSerialized]
	public static float GAME_DATA_BUILD_VERSION = 1.23f;

	public AssetsVer() {
		assets = new Dictionary<string, float>();
	}

	/// <summary>
	/// Must run before Update so the load sequence starts over from reading the saved versions.
	/// </summary>
	public static void Start() {
		all_done = false;
		need_update = true;
		loading_vers = loaded_vers = false;
		wwws = new List<WWW>();
		www_names = new List<string>();
	}

	public static void Update() {
		if (error_timeout > 0) {
			error_timeout--;
		}
		if (!loaded_vers) {
			if (!loading_vers) {
				LoadCurVersions();
				LoadLocalAssets();
				loading_vers = true;
				// The random query value makes each request URL differ, so a cached copy of the
				// version list is not reused.
				www_new_ver = new WWW(PlatformSpecific.me.SERVER_URL + "versions.txt?r=" + UnityEngine.Random.Range(1, 99999999));
			} else if (www_new_ver == null) {
				Debug.LogError("www_new_ver is null!");
				loading_vers = false;
			} else {
				if (!www_new_ver.isDone) {
					return;
				}
				// On failure the saved versions are requested instead, so bundles already in the
				// cache can still be used.
				if (www_new_ver.error == null || www_new_ver.error == string.Empty) {
					new_assets = new AssetsVer();
					new_assets.FromGJCode(www_new_ver.text);
					loaded_versions_txt = true;
					LoadAllAssets(new_assets);
				} else {
					loaded_versions_txt = false;
					Debug.Log("Loading current assets");
					LoadAllAssets(cur_assets);
				}
				loaded_vers = true;
			}
		} else if (loaded_vers && CheckLoaded()) {
			need_update = false;
			all_done = true;
			cur_assets.Save();
		}
	}

	private static void LoadLocalAssets() {
		MainGame.game_data = GJCommon.LoadResource(GameData.RESOURCE_NAME) as GameData;
		int i = 0;
		string[] locales = GJL.AVAILABLE_LOCALES;
		for (int j = locales.Length; i < j; i++) {
			if (!GJL.langs.ContainsKey(locales[i])) {
				GJL.langs.Add(locales[i], GJCommon.LoadResource("Locales/lng_" + locales[i]) as GJL);
			}
		}
	}

	private static void LoadCurVersions() {
		cur_assets = new AssetsVer();
		if (!PlayerPrefs.HasKey("assets_ver")) {
			return;
		}
		string s = PlayerPrefs.GetString("assets_ver");
		cur_assets.FromGJCode(s);
	}

	/// <summary>
	/// Starts a cached download per bundle. The cache version is the float times 1000, so version
	/// 1.5 becomes 1500 and any version change triggers a new download.
	/// </summary>
	private static void LoadAllAssets(AssetsVer a) {
		wwws.Clear();
		www_names.Clear();
		foreach (string item in (IEnumerable)a.assets.Keys) {
			if (item == "retina_gfx" && MainGame.prefs.retina_factor < 2) {
				continue;
			}
			if (item == "ipad1_gfx" && !MainGame.prefs.is_ipad_1) {
				continue;
			}
			// A balance bundle older than the built-in data is skipped. For example, with
			// GAME_DATA_BUILD_VERSION 1.23 a bundle at 1.2 is not requested and the built-in data
			// stays in use.
			if ((item == "balance" || item == "balance_data") && GAME_DATA_BUILD_VERSION > a.assets[item]) {
				continue;
			}
			wwws.Add(WWW.LoadFromCacheOrDownload(ASSETS_URL + item + ".bdl", (int)(a.assets[item] * 1000f)));
			Debug.Log("LoadFromCacheOrDownload(\"" + ASSETS_URL + item + ".bdl\", ver " + a.assets[item] + ")");
			www_names.Add(item);
		}
	}

	private static bool CheckLoaded() {
		WWW request = null;
		foreach (WWW item in (IEnumerable)wwws) {
			request = item;
			if (request == null || !request.isDone) {
				return false;
			}
		}
		balance_bundle = null;
		gfx_bundle = null;
		for (int i = 0; i < wwws.Count; i++) {
			request = wwws[i];
			if (request == null) {
				continue;
			}
			// A failed bundle is skipped and its version is not written to cur_assets, so the next
			// saved list keeps the older version for it.
			if (request.error != null && request.error != string.Empty) {
				Debug.LogWarning("Error loading asset bundle: " + request.error + ", URL: " + request.url);
				error_timeout = ERROR_TIMEOUT_FRAMES;
				continue;
			}
			if (request.assetBundle == null) {
				continue;
			}
			if (new_assets != null) {
				cur_assets.SetAssetVer(www_names[i], new_assets.assets[www_names[i]]);
			}
			Debug.Log("Processing bundle: " + www_names[i]);
			string bundleName = www_names[i];
			if (bundleName == "balance" || bundleName == "balance_data") {
				balance_bundle = request.assetBundle;
			} else if (bundleName == "gfx" || bundleName == "graphics") {
				gfx_bundle = request.assetBundle;
			} else if (bundleName == "retina_gfx" || bundleName == "ipad1_gfx") {
				MainGame.custom_gfx_assetbundle = request.assetBundle;
			}
		}
		Debug.Log("---------------- Bundle loading complete ----------------");
		exAtlas atlas = null;
		// Bundle data replaces built-in data only when both the gfx and the balance bundles loaded
		// and this build is not older than the server's last build.
		if (gfx_bundle != null && balance_bundle != null && LAST_BUILD_VERSION != 0f && BUILD_VERSION >= LAST_BUILD_VERSION) {
			MainGame.game_data = (GameData)balance_bundle.Load("GameBalanceData");
			int j = 0;
			string[] locales = GJL.AVAILABLE_LOCALES;
			for (int k = locales.Length; j < k; j++) {
				GJL.langs[locales[j]] = (GJL)balance_bundle.Load("lng_" + locales[j]);
			}
			string assetName = null;
			int l = 0;
			// Atlases are numbered from 1 and read until the first missing number. When ETC
			// textures are enabled, the "_ETC" variant is used if the bundle has it.
			do {
				l++;
				assetName = "cobjs_u_" + l;
				if (GJCommon.USE_ETC_TEXTURES && gfx_bundle.Contains(assetName + "_ETC")) {
					assetName += "_ETC";
				}
				if (!gfx_bundle.Contains(assetName)) {
					break;
				}
				atlas = (gfx_bundle.Load(assetName, typeof(exAtlas)) as exAtlas);
				Debug.Log("Using external bundle " + assetName);
				ExternalGFX.cobjs.Add(atlas);
			}
			while (true);
			l = 0;
			do {
				l++;
				// The retina suffix is added before the ETC check, giving names such as
				// "gui_u_2_retina_ETC".
				assetName = "gui_u_" + l;
				if (MainGame.prefs.retina_factor >= 2) {
					assetName += "_retina";
				}
				if (GJCommon.USE_ETC_TEXTURES && gfx_bundle.Contains(assetName + "_ETC")) {
					assetName += "_ETC";
				}
				if (!gfx_bundle.Contains(assetName)) {
					break;
				}
				atlas = (gfx_bundle.Load(assetName, typeof(exAtlas)) as exAtlas);
				ExternalGFX.gui.Add(atlas);
				Debug.Log("Using external bundle " + assetName);
				GJGUIEngine.LoadAtlas(atlas);
			}
			while (true);
			l = 0;
			do {
				l++;
				assetName = "isoobjs_" + l;
				if (!gfx_bundle.Contains(assetName)) {
					break;
				}
				GJIsoPack isoPack = gfx_bundle.Load(assetName, typeof(GJIsoPack)) as GJIsoPack;
				if (isoPack == null) {
					Debug.LogError("Error loading " + assetName + " from bundle!");
					// A pack that fails to load is logged and the loop goes on to the next number
					// instead of stopping.
					continue;
				}
				ExternalGFX.iso_objs.Add(isoPack);
				ExternalGFX.iso_objs_names.Add(assetName);
				Debug.Log("Using external isoobjs: \"" + assetName + "\"");
			}
			while (true);
		}
		balance_bundle = null;
		gfx_bundle = null;
		atlas = null;
		// Returns true even when bundles failed or external data was not used; the failures only
		// show in the log and in error_timeout.
		return true;
	}

	public virtual void Save() {
		PlayerPrefs.SetString("assets_ver", ToGJCode());
	}

	/// <summary>
	/// Inserts the name or overwrites its version, so repeated calls never throw on a duplicate.
	/// </summary>
	public virtual void SetAssetVer(string name, float ver) {
		if (!assets.ContainsKey(name)) {
			assets.Add(name, ver);
		} else {
			assets[name] = ver;
		}
	}

	/// <summary>
	/// Writes "name:ver" pairs joined by ';' with invariant formatting, for example
	/// "gfx:1.5;balance:1.23", in the first-part format that FromGJCode reads.
	/// </summary>
	public virtual string ToGJCode() {
		string text = string.Empty;
		foreach (string item in (IEnumerable)assets.Keys) {
			if (text.Length > 0) {
				text += ";";
			}
			text = text + item + ":" + assets[item].ToString(CultureInfo.InvariantCulture);
		}
		return text;
	}

	/// <summary>
	/// Expected format is "name:ver;...|x|x|lastBuild|androidLink". Only parts 0, 3 and 4 are read.
	/// An empty string leaves assets empty; fewer than four parts leave LAST_BUILD_VERSION as it was.
	/// </summary>
	public virtual void FromGJCode(string s) {
		assets.Clear();
		if (s.Length == 0) {
			return;
		}
		string[] parts = s.Split("|"[0]);
		string[] entries = parts[0].Split(";"[0]);
		int i = 0;
		for (int j = entries.Length; i < j; i++) {
			if (entries[i].Length != 0) {
				string[] pair = entries[i].Split(":"[0]);
				// A duplicate name throws, and so does an entry with no ':'. Versions are read with a
				// dot in every locale.
				assets.Add(pair[0], float.Parse(pair[1], CultureInfo.InvariantCulture));
			}
		}
		if (parts.Length >= 4) {
			LAST_BUILD_VERSION = float.Parse(parts[3], CultureInfo.InvariantCulture);
			if (parts.Length >= 5) {
				ANDROID_DOWNLOAD_LINK = parts[4];
			}
		}
	}

	public static void CheckForUpdate() {
		// The prompt is held back during the tutorial, while the reminder check below runs either
		// way.
		if (BUILD_VERSION < LAST_BUILD_VERSION && !MainGame.player.tutorial_active) {
			WindowStacker.OpenWindow(ShowUpdateAvailableWindow);
		}
		GameGUI.CheckShowFreeCrystallsReminderWindow();
	}

	private static void ShowUpdateAvailableWindow() {
		new SimpleWindow(GJL.L("NEW_VERSION"), GJL.L("NEW_VERSION_AVAILABLE"), GJL.L("NEW_VERSION_DOWNLOAD"), DownloadNewVersion);
	}

	/// <summary>
	/// Only the Android link is used, and nothing opens while it is empty.
	/// </summary>
	public static void DownloadNewVersion() {
		string link = string.Empty;
		link = ANDROID_DOWNLOAD_LINK;
		if (link != string.Empty) {
			Application.OpenURL(link);
		}
	}
}
