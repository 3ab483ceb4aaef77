/*
 * Talks to a referral-code server over HTTP. It registers or logs in the player, fetches referral
 * types, the player's invite code and incomes, special offers and game presets, and lets the
 * player redeem a code. Every request goes through ConstructRequest, which stores the one shared
 * WWW in www, and the method that starts a request first sets cur_state to the matching WAIT_
 * value. Update must be polled: when www is done it parses the reply for the current state and
 * usually starts the next request, so one OnInit call chains login, reftype list, profile,
 * optional accept, offers and presets until cur_state reaches OK. A separate timer-driven ping
 * uses its own request and leaves cur_state alone.
 */
using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using UnityEngine;

[Serializable]
public class RefFactory
{
  /// <summary>
  /// Empty until the first successful login; while empty, outgoing requests carry no signature
  /// field.
  /// </summary>
  [NonSerialized] private static string token = string.Empty;
  [NonSerialized] private static int token_got_time;
  /// <summary>
  /// Starts below every state constant, so OnInit's `&gt;= WAIT_LOGIN` test lets the first call
  /// through.
  /// </summary>
  [NonSerialized] public static int cur_state = -99;
  [NonSerialized] public static string sending_code = string.Empty;
  /// <summary>
  /// Set by SetRefAccept and cleared only when the accept reply succeeds, so a re-login in between
  /// resends the accept before anything else.
  /// </summary>
  [NonSerialized] public static bool need_accept;

  /// <summary>
  /// The values are ordered: NEED_LOGIN, NEED_REGISTRATION and WAIT_REGISTRATION sit below
  /// WAIT_LOGIN, so OnInit treats them as "not logged in" and restarts. Every WAIT_ state from
  /// WAIT_LOGIN up, and OK, blocks a restart.
  /// </summary>
  [NonSerialized] public static int NEED_LOGIN = 0;
  [NonSerialized] public static int NEED_REGISTRATION = -2;
  [NonSerialized] public static int WAIT_REGISTRATION = -1;
  [NonSerialized] public static int WAIT_LOGIN = 1;
  [NonSerialized] public static int WAIT_REF_CREATE = 2;
  [NonSerialized] public static int WAIT_REF_USE = 3;
  [NonSerialized] public static int WAIT_INV_CODE = 4;
  [NonSerialized] public static int WAIT_ACCEPT = 5;
  [NonSerialized] public static int WAIT_REFTYPES_BAL = 6;
  [NonSerialized] public static int WAIT_SPECIAL_OFFERS = 7;
  [NonSerialized] public static int WAIT_PING = 8;
  [NonSerialized] public static int WAIT_PRESET_LIST = 9;
  [NonSerialized] public static int OK = 100;

  [NonSerialized] private static int AUTO_PING_PERIOD = 180;

  [NonSerialized] public static string SERVER_URL = "https://sys1.game-backend.example:8888";
  /// <summary>
  /// Static initializers run in textual order, so SERVER_URL is already set when this comparison
  /// picks the image host.
  /// </summary>
  [NonSerialized] public static string SERVER_OFFERS_IMG_URL = SERVER_URL == "http://mobile.game-backend.example" ? "http://admin.game-backend.example/images/" : "http://static.test.app.game-static.example/";

  /// <summary>
  /// Holds the only tracked request. Each new ConstructRequest call replaces it, so only one reply
  /// is ever handled at a time.
  /// </summary>
  [NonSerialized] private static WWW www;
  [NonSerialized] private static WWW auto_www;
  [NonSerialized] private static bool auto_ping_on;
  [NonSerialized] private static GameRes reward;

  [NonSerialized] private static string platform = string.Empty;

  /// <summary>
  /// payload is pasted raw between braces, so callers pass comma-separated JSON members without the
  /// braces, and an empty payload gives "payload": {}. The signature is the MD5 of unique_id, the
  /// millisecond time and the token concatenated as text.
  /// </summary>
  static private void ConstructRequest(string url, string payload)
  {
    string signature;
    int curTime = (int) (GJCommon.GetTicksInSeconds() * 1000); // Millisecs
    signature = ((token != string.Empty) ? ", \"signature\": \"" + GJCommon.MD5Sum(MainGame.player.unique_id + curTime + token) + "\"" : "");
    string msg = "{\"appId\": \"YOUR_APP_ID\", \"userId\": \"" + MainGame.player.unique_id + "\"" + signature + ", \"time\": " + curTime + ", \"payload\": {" + payload + "}}";
    WWWForm form = new WWWForm();
    Hashtable headers = form.headers;
    headers["Content-Type"] = "application/json";
    Debug.Log("Sending to refserver: " + url);

    www = new WWW(SERVER_URL + url, GJCommon.StringToByteArray(msg), headers);
  }

  /// <summary>
  /// Pulls four fields out of the reply with regexes rather than a JSON parser, taking the first
  /// match of each. A field missing from the text leaves its key absent. The code pattern accepts
  /// zero digits, so "code": with no digits after it yields an empty string.
  /// </summary>
  public static Dictionary<string, string> ParseResponse(string s) 
  {
    Dictionary<string, string> res = new Dictionary<string, string>();

    Regex regex = null;
    Match match = null;

    regex = new Regex (@"""token"" *: *""(.*?)""");
    match = regex.Match (s);
    if (match.Success)
      res["token"] = match.Groups [1].Captures [0].ToString ();

    regex = new Regex (@"""code"" *: *([0-9]*)");
    match = regex.Match (s);
    if (match.Success)
      res["code"] = match.Groups [1].Captures [0].ToString ();

    regex = new Regex (@"""inviteRefcode"" *: *""(.*?)""");
    match = regex.Match (s);
    if (match.Success)
      res["inviteRefcode"] = match.Groups [1].Captures [0].ToString ();

    regex = new Regex(@"""reftype"" *: *""(.*?)""");
    match = regex.Match(s);
    if (match.Success)
      res["reftype"] = match.Groups[1].Captures[0].ToString();
 
    return res;
  }

  // Parsing something like {"referralIncomes":{"X":[1,2],"Y":[0,4]},"token":"abc123","code":0}
  // and converts to { "X" => 2, "Y" => 4 }
  public static Dictionary<string, int> ParseUsedCodesFromResponse(string s) 
  {
    Dictionary<string, int> res = new Dictionary<string, int>();

    Regex regex = null;
    Match match = null;

    // The lazy match stops at the first closing brace, which ends the referralIncomes object
    // because its values are arrays, not objects.
    regex = new Regex (@"""referralIncomes"" *: *{(.*?)}");
    match = regex.Match (s);
    if (!match.Success) 
      return res;

    s = match.Groups [1].Captures [0].ToString();
    // Each pass peels one "key": [items] pair off the front: group 1 is the key, group 2 the array
    // body, and group 3 the rest after an optional comma. The rest then becomes the next input.
    // The loop ends when nothing more matches.
    regex = new Regex (@"^ *""(.*?)"" *: *\[(.*?)\] *,? *(.*)$");
    while (true) 
    {
      match = regex.Match (s);
      if (!match.Success) 
        break;

      s = match.Groups [3].Captures [0].ToString ();
      // The count is the number of comma-separated items, so [1,2] gives 2. A key that appears
      // twice makes Add throw.
      res.Add (match.Groups [1].Captures [0].ToString (), match.Groups [2].Captures [0].ToString ().Split (new char [] {','}).Length);
    }

    return res;
  }

  public static void OnInit() 
  {
    if (!MainGame.REFCODE_SYSTEM_ENABLED) 
      return;

    // Also returns when cur_state is OK, so only a failed or never-started session is restarted
    // here.
    if (cur_state >= WAIT_LOGIN) // Already in login process.
      return;

    InitPlatformVariable();

    if (!MainGame.player.ref_reg)
    {
      // ref_reg decides the path: a player never registered goes through /register first, and its
      // reply handler then logs in.
      cur_state = NEED_REGISTRATION;
      Register();
    }
    else
    {
      cur_state = NEED_LOGIN;
      Login();
    }
  }

  private static void InitPlatformVariable()
  {
    platform = PlatformSpecific_Common.market != PlatformSpecific_Common.MARKET_AMAZON ? "android" : "amazon";

    platform = "android"; // Set for all platforms.
  }

  public static void Register()
  {
    cur_state = WAIT_REGISTRATION;

    // The password is created once and saved, so later logins send the same value.
    if (MainGame.player.ref_password == string.Empty)
    {
      byte[] random_bytes = new byte[4];
      RandomNumberGenerator.Create().GetBytes(random_bytes);
      // The modulus keeps the result between 100000 and 999999998. For example, a random value of
      // 5 gives 100005.
      MainGame.player.ref_password = (100000 + (int)(BitConverter.ToUInt32(random_bytes, 0) % 999899999u)) + "";
      MainGame.player.SerializeAndSave();
    }

    string json_request = "\"pass\":\"" + MainGame.player.ref_password + "\", \"platform\": \"" + platform + "\"";
    ConstructRequest("/register", json_request);
  }

  private static void Login()
  {
    cur_state = WAIT_LOGIN;

    string json_request = "\"pass\":\"" + MainGame.player.ref_password + "\"";
    ConstructRequest("/login", json_request);
  }

  private static void CreateRef()
  {
    cur_state = WAIT_REF_CREATE;

    string json_request = "\"reftype\": \"string\", \"source\": \"string\", \"target\": \"string\"";
    ConstructRequest("/ref-code/create", json_request);
  }

  private static void GetInvCode()
  {
    cur_state = WAIT_INV_CODE;

    string json_request = string.Empty;
    ConstructRequest("/profile/get", json_request);
  }

  private static void GetReftypesBalance()
  {
    Debug.Log("asking for GetReftypesBalance");
    cur_state = WAIT_REFTYPES_BAL;

    string json_request = "\"locale\":\"" + GJL.GetLocaleCode() + "\"";
    ConstructRequest("/reftype/list", json_request);
  }

  private static void GetSpecialOffersInfo()
  {
    Debug.Log("asking for GetSpecialOffersInfo");
    cur_state = WAIT_SPECIAL_OFFERS;

    string json_request = "\"locale\":\"" + GJL.GetLocaleCode() + "\", \"platform\":\"" + platform + "\"";
    ConstructRequest("/exclusive/list", json_request);
  }

  private static void GetGamePresetInfo()
  {
    Debug.Log("asking for GetGamePresetInfo");
    cur_state = WAIT_PRESET_LIST;

    string json_request = "\"platform\":\"" + platform + "\"";
    ConstructRequest("/preset/list", json_request);
  }

  private static void SetRefAccept()
  {
    cur_state =  WAIT_ACCEPT;
    need_accept = true;

    string json_request = string.Empty;
    ConstructRequest("/ref-code/accept", json_request);
  }

  public static void UseRef(string code) 
  {
    cur_state =  WAIT_REF_USE;
    sending_code = code;

    // Double quotes in the code are escaped so they cannot end the JSON string early. sending_code
    // is kept so a re-login can resend it.
    string json_request = "\"refcode\": \"" + code.Replace("\"", "\\\"") + "\"";
    ConstructRequest("/ref-code/use", json_request);
  }

  private static void OnRefUseError(string error) 
  {
    // Error "4" triggers a fresh login. If the player has no ref_code yet, the login handler sees
    // sending_code still set and calls UseRef again. Otherwise it continues to the reftype list
    // instead.
    if (error == "4") {
      Login ();
      return;
    }

    // WAIT_ACCEPT failures also come here, but the dialog shows only for a failed use. The message
    // key is built from the error, for example "REF_USE_ERROR_TXT_5".
    if (cur_state == WAIT_REF_USE)
      new SimpleWindow(GJL.L("REF_USE_ERROR_HDR"), GJL.L("REF_USE_ERROR_TXT_" + error), string.Empty, null, false, true, null);

    cur_state = OK;
  }

  private static void OnRefUseOK(string code_type) 
  {
    if (RefCodeWindow.visible)
      RefCodeWindow.me.DoClose();

    RefData data_type = MainGame.game_data.GetRefType(code_type);
    // On an unknown reftype it returns before clearing sending_code. Update still moves to OK
    // afterwards.
    if (data_type == null) {
      Debug.LogError("GetRefType('" + code_type + "') is null");
      return;
    }

    // show reward
    ShowRefReward(code_type, data_type.use_rew);
    sending_code = string.Empty;
  }

  /// <summary>
  /// Passed as the dialog callback by OnProfileGet and ShowRefReward. It grants whatever reward
  /// they last stored, then clears it.
  /// </summary>
  private static void GiveReward() 
  {
    if (reward.is_free)
      Debug.LogWarning("RefFactory reward is empty!");
    else
      reward.ProcessDrop();

    reward = null;
  }

  private static void OnProfileGet(Dictionary<string, int> used_codes) 
  {
    if (used_codes.Keys.Count == 0) 
      return;

    // Adds each type's owner_rew once per recorded use. For {"X":2}, X's owner_rew is added twice
    // and the quest objective is reported twice.
    GameRes g = new GameRes();
    foreach (string code_type in used_codes.Keys) 
    {
      RefData data = MainGame.game_data.GetRefType(code_type);
      int count = used_codes[code_type];
      for (int i = 0; i < count; i++) 
      {
        g.Add(data.owner_rew);
        MainGame.player.quests.CheckQuestObjective(QuestObjective.ACT_INVREF_USE, -1);
      }
    }

    reward = g;
    new SimpleWindow(GJL.L("REF_REV_HDR"), GJL.L("REF_REV_TXT"), GJL.L("OK"), null, false, true, GiveReward);
    SetRefAccept();
  }

  public static void ShowRefReward(string ref_type, GameRes ref_rew) 
  {
    reward = ref_rew;
    RefData data_type = MainGame.game_data.GetRefType(ref_type);
    new SimpleWindow(data_type.txt_title, data_type.txt_description, GJL.L("OK"), null, false, true, GiveReward);
  }

  public static void Ping()
  {
    cur_state = WAIT_PING;

    ConstructRequest("/ping", string.Empty);
  }

  /// <summary>
  /// Builds the same signed envelope as ConstructRequest but stores the request in auto_www, which
  /// Update never inspects. This keeps the main state machine and www untouched.
  /// </summary>
  public static void AutoPing()
  {
    string signature;
    int curTime = (int)(GJCommon.GetTicksInSeconds() * 1000); // Millisecs
    signature = ((token != string.Empty) ? ", \"signature\": \"" + GJCommon.MD5Sum(MainGame.player.unique_id + curTime + token) + "\"" : "");
    string msg = "{\"appId\": \"YOUR_APP_ID\", \"userId\": \"" + MainGame.player.unique_id + "\"" + signature + ", \"time\": " + curTime + ", \"payload\": {}}";
    WWWForm form = new WWWForm();
    Hashtable headers = form.headers;
    headers["Content-Type"] = "application/json";
    // Cleared right before AddAutoPing so this run reschedules itself, giving a repeating ping
    // every AUTO_PING_PERIOD.
    auto_ping_on = false;

    auto_www = new WWW(SERVER_URL + "/ping", GJCommon.StringToByteArray(msg), headers);

    AddAutoPing();
  }

  static private void AddAutoPing() 
  {
    // Guards against stacking timers, since every successful login also calls this while a ping
    // timer may already be pending.
    if (auto_ping_on) 
      return;

     auto_ping_on = true;
     MainGame.me.AddTimer(AUTO_PING_PERIOD, null, new CallableAction(AutoPing));
  }

  static public void Update() 
  {
    // Nothing happens while no request is tracked, including the OK branch at the end. This is why
    // a few branches null www only when no follow-up request is started.
    if (www == null)
      return;

    Dictionary<string, string> dict = null;
    Dictionary<string, int> used_codes = null;

    if (cur_state == WAIT_REGISTRATION)
    {
      if (www.isDone) 
      {
        if (www.error == null) 
        {
          dict = ParseResponse (www.text);
          // Code 0 or 31 counts as registered. Any other code or a network error leaves
          // NEED_REGISTRATION, which the next OnInit retries.
          if (dict ["code"] == "0" || dict ["code"] == "31") 
          {
            MainGame.player.ref_reg = true;
            Login ();
          }
          else
            cur_state = NEED_REGISTRATION;
        } 
        else 
          cur_state = NEED_REGISTRATION;
      }
    }
    else if (cur_state == WAIT_PING)
    {
      if (www.isDone) 
      {
        if (www.error == null) 
        {
          Debug.Log("Result ping www: " + www.text + ", URL: " + www.url);
          dict = ParseResponse (www.text);
          // A non-zero code logs in again at once. A transport error below only sets NEED_LOGIN
          // and waits for OnInit.
          if (dict ["code"] == "0") 
            cur_state = OK;
          else 
          {
            cur_state = NEED_LOGIN;
            Login ();
          }
        } 
        else 
        {
          cur_state = NEED_LOGIN;
          Debug.LogError("RefFactory.Update() WAIT_LOGIN error = " + www.error + ", URL: " + www.url);
        }
      }
    }
    else if (cur_state == WAIT_LOGIN)
    {
      if (www.isDone) 
      {
        if (www.error == null) 
        {
          Debug.Log("Result login www, URL: " + www.url);
          dict = ParseResponse (www.text);
          if (dict ["code"] == "0") 
          {
            // The new token signs every later request. An accept still pending takes priority over
            // a pending code use and over the reftype list.
            token = dict ["token"];
            token_got_time = GJCommon.GetNowTimestamp();
            if (MainGame.player.ref_code == string.Empty) 
            {
              // keep going with setting up our OWN refcode
              cur_state = OK;
              if (need_accept) {
                SetRefAccept ();
                AddAutoPing();
                return;
              }
              // With no code waiting to be used, the normal chain continues. This chain is reftype
              // list, then profile, then offers, then presets.
              if (sending_code == string.Empty)
                GetReftypesBalance ();
              else
                UseRef (sending_code);
            }
            else 
            {
              // no need to fucking bother with it
              cur_state = OK;
              www = null;
              GetReftypesBalance ();
            }

            AddAutoPing ();
            Debug.Log ("Result login token received");
          }
          else if (dict ["code"] == "7") 
          {
            // Code 7 restarts registration, which keeps the same stored password.
            cur_state = NEED_REGISTRATION;
            Debug.LogWarning ("User not found. Re-registering...");
            Register ();
          } 
          else 
          {
            cur_state = NEED_LOGIN;
            Debug.LogError ("RefServer Bad Response on msg = LOGIN error = " + dict ["code"] + "\n WWW_text = " + www.text + ", URL: " + www.url);
          }
        } 
        else 
        {
          cur_state = NEED_LOGIN;
          Debug.LogError("RefFactory.Update() WAIT_LOGIN error = " + www.error + ", URL: " + www.url);
        }
      }
    }
    else if (cur_state == WAIT_REFTYPES_BAL)
    {
      if (www.isDone) 
      {
        if (www.error == null) 
        {
          dict = ParseResponse (www.text);
          if (dict ["code"] == "0") 
          {
            // The whole reply text is handed over for reading the reftypes; the regex parse above
            // only checked the code.
            MainGame.game_data.ReadRefTypesFromString(www.text);
            GetInvCode ();
          } 
          else 
          {
            Debug.LogError("RefFactory.Update() WAIT_REFTYPES_BAL error = " + www.text + ", URL: " + www.url);
            cur_state = NEED_LOGIN;
          }
        } 
        else 
        {
          cur_state = NEED_LOGIN;
          Debug.LogError("RefFactory.Update() WAIT_REFTYPES_BAL error = " + www.error + ", URL: " + www.url);
        }
      }
    }
    else if (cur_state == WAIT_SPECIAL_OFFERS)
    {
      if (www.isDone) 
      {
        if (www.error == null) 
        {
          Debug.Log("Result reftypes www: " + www.text + ", URL: " + www.url);
          dict = ParseResponse (www.text);
          if (dict ["code"] == "0") 
          {
            MainGame.game_data.ReadSpecialOffersFromString(www.text);
            cur_state = OK;
            GetGamePresetInfo();
          } 
          else 
          {
            Debug.LogError("RefFactory.Update() WAIT_SPECIAL_OFFERS error = " + www.text + ", URL: " + www.url);
            cur_state = NEED_LOGIN;
          }
        } 
        else 
        {
          cur_state = NEED_LOGIN;
          Debug.LogError("RefFactory.Update() WAIT_SPECIAL_OFFERS error = " + www.error + ", URL: " + www.url);
        }
      }
    }
    else if (cur_state == WAIT_PRESET_LIST)
    {
      if (www.isDone) 
      {
        if (www.error == null) 
        {
          Debug.Log("Result game presets www: " + www.text + ", URL: " + www.url);
          dict = ParseResponse (www.text);
          if (dict ["code"] == "0") 
          {
            MainGame.game_data.ReadGamePresetsFromString(www.text);

            // The bank opens automatically only when a preset offers a modifier above 1, the
            // player is above level 1, and no game script is running.
            if (GamePresets.GetBestBankModifier() > 1 && MainGame.player.level > 1 && GameScriptEngine.running.Count == 0) {
              WindowStacker.OpenWindow(BankWindow.ShowBank);
            }

            cur_state = OK;
          }
          else 
          {
            Debug.LogError("RefFactory.Update() WAIT_PRESET_LIST error = " + www.text + ", URL: " + www.url);
            cur_state = NEED_LOGIN;
          }
        } 
        else 
        {
          cur_state = NEED_LOGIN;
          Debug.LogError("RefFactory.Update() WAIT_PRESET_LIST error = " + www.error + ", URL: " + www.url);
        }
      }
    }
    else if (cur_state == WAIT_REF_CREATE)
    {
      if (www.isDone) 
      {
        if (www.error == null) 
        {
          dict = ParseResponse (www.text);
          Debug.Log("Result reg www: " + www.text + ", URL: " + www.url);
          if (dict ["code"] == "0") 
          {
            Debug.Log ("OK");
            www = null;
          }
          cur_state = OK;
        } 
        else 
        {
          cur_state = NEED_REGISTRATION;
          Debug.LogError("RefFactory.Update() WAIT_REGISTRATION error: '" + www.error + "', len: " + www.error.Length + ", URL: " + www.url);
        }
      }
    }
    else if (cur_state == WAIT_INV_CODE)
    {
      if (www.isDone) 
      {
        if (www.error == null) 
        {
          dict = ParseResponse (www.text);
          // The incomes are parsed before the code is checked, but they are used only on success.
          used_codes = ParseUsedCodesFromResponse (www.text);
          Debug.Log("Result inv www: " + www.text + ", URL: " + www.url);
          if (dict ["code"] == "0") 
          {
            www = null;
            cur_state = OK;
            // The invite code comes straight from the reply. If the reply has no inviteRefcode
            // field, the lookup throws.
            MainGame.player.ref_code = dict ["inviteRefcode"];
            OnProfileGet(used_codes);
            // OnProfileGet may have started an accept request. Starting the offers request here
            // would replace it, so the offers request waits until the accept succeeds.
            if (cur_state != WAIT_ACCEPT)
              GetSpecialOffersInfo ();
          } 
          else
            cur_state = NEED_LOGIN;
        } 
        else 
        {
          cur_state = NEED_REGISTRATION;
          Debug.LogError("RefFactory.Update() WAIT_INV_CODE error: '" + www.error + "', len: " + www.error.Length + ", URL: " + www.url);
        }
      }
    }
    else if (cur_state == WAIT_REF_USE)
    {
      if (www.isDone) 
      {
        if (www.error == null) 
        {
          dict = ParseResponse (www.text);
          Debug.Log("Result inv www: " + www.text + ", URL: " + www.url);
          // On success the reward dialog is shown before cur_state becomes OK. Failures go to
          // OnRefUseError, which sets OK or logs in again.
          if (dict ["code"] == "0") {
            www = null;
            OnRefUseOK (dict["reftype"]);
            cur_state = OK;
          }
          else
            OnRefUseError (dict["code"]);
        } 
        else 
        {
          cur_state = NEED_REGISTRATION;
          Debug.LogError("RefFactory.Update() WAIT_INV_CODE error: '" + www.error + "', len: " + www.error.Length + ", URL: " + www.url);
        }
      }
    }
    else if (cur_state == WAIT_ACCEPT)
    {
      if (www.isDone) 
      {
        if (www.error == null) 
        {
          dict = ParseResponse (www.text);
          Debug.Log("Result ACCEPT www: " + www.text + ", URL: " + www.url);
          // A successful accept clears need_accept and resumes the chain at the offers request.
          if (dict ["code"] == "0") 
          {
            www = null;
            need_accept = false;
            cur_state = OK;
            GetSpecialOffersInfo ();
          }
          else
            OnRefUseError (dict["code"]);
        } 
        else 
        {
          cur_state = NEED_REGISTRATION;
          Debug.LogError("RefFactory.Update() WAIT_ACCEPT error: '" + www.error + "', len: " + www.error.Length + ", URL: " + www.url);
        }
      }
    }
    else if (cur_state == OK)
    {
      // This runs every frame while a finished request is still held. It redraws the code window
      // when the window is waiting for a code.
      if (RefCodeWindow.visible && RefCodeWindow.me.waiting_code)
        RefCodeWindow.me.DrawCodeWindow (true);
    }
  }
}
