/*
 * Polls a static WWW download and, once it is done, loads game balance data from the downloaded
 * bundle into MainGame.game_data.
 */
using UnityEngine;
using System;

[Serializable]
public class FKAssetBundles {
    [System.NonSerialized] private static WWW www = null;
    [System.NonSerialized] public static bool need_update;
    [System.NonSerialized] private static int loading;
    [System.NonSerialized] private static int L_BALANCE = 1;
    private static string GetBundlePath() {
        Debug.LogError("Unknown platform!");
        return string.Empty;
    }
    public static void Update() {
        // Needs www set beforehand; returns until the download completes, then dispatches on
        // loading and clears need_update.
        if(!www.isDone) return;
        if(loading==L_BALANCE) OnGameBalanceLoaded();
        else Debug.LogError("Unknown case");
        need_update = false;
    }
    private static void OnGameBalanceLoaded() {
        Debug.Log("Result: "+www.error);
        // A failed download keeps the balance data already loaded.
        if(!string.IsNullOrEmpty(www.error)) return;
        // Overwrites the current data; the as cast gives null if the asset is not GameData.
        MainGame.game_data = www.assetBundle.Load("GameBalanceData") as GameData;
    }
    public static void LoadGameBalance() {}
}
