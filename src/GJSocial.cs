/*
 * Shares referral codes and quest posts to Facebook and Twitter through Android plugin bridges,
 * and sends silent Open Graph actions for quests, achievements and level-ups. Init must run first:
 * it creates the listener GameObjects, initialises both SDKs and subscribes the static handlers
 * that finish each flow. Pending work is kept in static callables that a handler runs once and
 * then clears, so each slot holds one pending action at a time. Refcode sharing is rate-limited by
 * comparing the saved last_post_time with post_period, and successful posts update and save that
 * time.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Boo.Lang;
using System;

[System.Serializable]
public class GJSocial
{
	[NonSerialized]
	private static ICallable do_after_fb_reauth;
	[NonSerialized]
	private static string[] permissions = new string[]{"publish_actions","publish_stream"}; 
	[NonSerialized]
	private static string posting_code;
	[NonSerialized]
	private static string posting_type;
	
	[NonSerialized]
	private static ICallable do_after_tw_reauth;
	[NonSerialized]
	private static ICallable do_after_tw_post;
	[NonSerialized]
	private static string TWITTER_CONSUMER_KEY = "YOUR_TWITTER_CONSUMER_KEY";
	[NonSerialized]
	private static string TWITTER_SECRET_KEY = "YOUR_TWITTER_SECRET_KEY";
	[NonSerialized]
	private static bool can_use_tweet_sheet;
	[NonSerialized]
	public static int post_period = 43200;
	[NonSerialized]
	private static GameObject fb_go;
	[NonSerialized]
	private static GameObject tw_go;
	[NonSerialized]
	private static GameObject twm_go;
	[NonSerialized]
	private static int posting_quest_fb = -1;
	
	/// <summary>
	/// Wraps a parameterless delegate so it can be stored in the ICallable slots; arguments passed
	/// to Call are ignored and it returns null.
	/// </summary>
	private class CallableAction : ICallable
	{
		private readonly Action action;
		
		public CallableAction(Action action)
		{
			this.action = action;
		}
		
		public object Call(object[] args)
		{
			action();
			return null;
		}
	}
	
	/// <summary>
	/// The listener components are added before each SDK is initialised and before the handlers are
	/// subscribed, so the plugins have a receiver for their callbacks.
	/// </summary>
	public static void Init()
	{
		Debug.Log("FB INIT");
		fb_go = new GameObject("GO_FacebookEventListener");
		fb_go.AddComponent("FacebookEventListener");
		FacebookAndroid.init(true);
		Debug.Log("FB init done");
		FacebookManager.loginFailedEvent += OnFacebookLoginFailed;
		FacebookManager.reauthorizationFailedEvent += OnFBReauthorizeFailed;
		FacebookManager.reauthorizationSucceededEvent += OnFBReauthorizeSuccess;
		FacebookManager.dialogCompletedWithUrlEvent += OnFBPostSuccessedURL;
		FacebookManager.facebookComposerCompletedEvent += OnFacebookComposerCompletedEvent;
		
		Debug.Log("TWITTER INIT");
		tw_go = new GameObject("GO_TwitterEventListener");
		twm_go = new GameObject("GO_TwitterManager");
		tw_go.AddComponent("TwitterAndroidEventListener");
		twm_go.AddComponent("TwitterAndroidManager");
		TwitterAndroid.init(TWITTER_CONSUMER_KEY,TWITTER_SECRET_KEY);
		TwitterAndroidManager.loginDidSucceedEvent += OnTwitterLoginSuccess;
		TwitterAndroidManager.loginDidFailEvent += OnTwitterPostFailed;
		TwitterAndroidManager.requestSucceededEvent += OnTwitterPostSuccessObj;
	}
	
	/// <summary>
	/// Copies the Hashtable into the string dictionary the plugin expects; each key and value is
	/// cast to string, so a non-string entry throws InvalidCastException.
	/// </summary>
	private static void SendOpenGraph(string path, string method, Hashtable @params)
	{	
		Dictionary<string, string> d = new Dictionary<string, string>();
		foreach(DictionaryEntry de in @params)
		{
			d.Add((string)de.Key,(string)de.Value);
		}
		FacebookAndroid.graphRequest(path,method,d);
	}

	private static void OnTwitterRequestSuccess(object a)
	{
		Debug.Log("OnTwitterRequestSuccess");
		OnTwitterPostSuccess();
	}

	private static void OnTwitterSheetSuccess(bool success)
	{
		Debug.Log("OnTwitterSheetSuccess "+success);
		if (success)
			OnTwitterPostSuccess();
	}

	private static void OnFBReauthorizeFailed(string err)
	{
		Debug.LogWarning("FB Reauthorize failed: "+err);
		new SimpleWindow("Facebook Reauthorize Failed",err,"OK",null);
	}

	private static void OnFacebookLoginFailed(string err)
	{
		Debug.LogWarning("FB login failed: "+err);
		new SimpleWindow("Facebook Login Failed",err,"OK",null);
	}

	
	/// <summary>
	/// The chained action still runs after a failure, so a Facebook share queued behind a failed
	/// tweet is still attempted.
	/// </summary>
	private static void OnTwitterPostFailed(string err)
	{
		Debug.LogWarning("Twitter post failed: "+err);
		if (do_after_tw_post != null)
		{
			do_after_tw_post.Call(new object[0]);
			do_after_tw_post = null;
		}
	}

	private static void OnTwitterPostSuccessObj(object obj) => OnTwitterPostSuccess();
	
	/// <summary>
	/// Records the share time before running the chained action, so the rate limit applies even if
	/// the Facebook step fails.
	/// </summary>
	private static void OnTwitterPostSuccess()
	{
		Debug.Log("OnTwitterPostSuccess, do_after_tw_post = "+do_after_tw_post);
		
		MainGame.me.game_options.last_post_time = GJCommon.current_timestamp;
        MainGame.me.game_options.Save();
        new SimpleWindow(GJL.L("TW_SUCCESS_HDR"),GJL.L("TW_SUCCESS_TXT"),"OK",null,false,true);
		if (do_after_tw_post != null)
		{
			do_after_tw_post.Call(new object[0]);
			do_after_tw_post = null;
		}
	}

		
	private static void OnTwitterLoginSuccessNoParams() => OnTwitterLoginSuccess("");

	/// <summary>
	/// Runs the post that was deferred while the user logged in, then clears it so a later login
	/// does not post again.
	/// </summary>
	private static void OnTwitterLoginSuccess(string msg)
	{
		Debug.Log("OnTwitterLoginSuccess "+msg);
		if (do_after_tw_reauth != null)
		{
			do_after_tw_reauth.Call(new object[0]);
			do_after_tw_reauth = null;
		}
	}

	private static bool CheckFBSession() => FacebookAndroid.isSessionValid();

	/// <summary>
	/// With a valid session the callback runs immediately; otherwise it runs when
	/// sessionOpenedEvent fires after login.
	/// </summary>
	private static void CheckFBLogin(ICallable on_login_done)
	{
		Debug.Log("FB Session valid: "+CheckFBSession());
		if (CheckFBSession())
		{
			on_login_done.Call(new object[0]);
			return;
		}
		Debug.Log("FB LOGIN");
		FacebookManager.sessionOpenedEvent	+= () => on_login_done.Call(new object[0]);
		FacebookAndroid.login();
	}
			
	/// <summary>
	/// The post is parked in do_after_fb_reauth and runs only after login and publish permissions
	/// are confirmed.
	/// </summary>
	private static void PostFB(ICallable post_method)
	{
		do_after_fb_reauth = post_method;
		CheckFBLogin(new CallableAction(FBLoginDone));
	}


	/// <summary>
	/// When already logged in, the pending login callback is cleared so a stale post cannot fire on
	/// a later login.
	/// </summary>
	private static void PostTwitter(ICallable post_method)
	{
		if (TwitterAndroid.isLoggedIn())
		{
			do_after_tw_reauth = null;
			post_method.Call(new object[0]);
			return;
		}
		Debug.Log("Not logged in twitter... logging in");
		do_after_tw_reauth = post_method;
		TwitterAndroid.showLoginDialog();
	}

	/// <summary>
	/// Storing the quest id makes the success handler credit the ACT_POST_FB objective.
	/// </summary>
	public static void PostFBQuest(int quest_id)
	{
		posting_quest_fb = quest_id;
		PostFB(new CallableAction(DoPostFBQuest));
	}

	private static void PostFB_DoPostFBRefcode() => PostFB(new CallableAction(DoPostFBRefcode));

	/// <summary>
	/// Example: with post_period 43200 and last_post_time 100000, any current timestamp below
	/// 143200 is blocked.
	/// </summary>
	private static bool CantPostAgain() => GJCommon.current_timestamp - MainGame.me.game_options.last_post_time < post_period;

	/// <summary>
	/// With both networks selected, Twitter posts first and Facebook is chained through
	/// do_after_tw_post, which the Twitter success and failure handlers run. With only fb, the
	/// Facebook post starts at once.
	/// </summary>
	public static void PostRefcode(bool fb, bool twitter, string code)
	{
		Debug.Log("PostRefcode(fb: "+fb+", tw: "+twitter+", code: "+code);
		if (CantPostAgain())
		{
				new SimpleWindow(GJL.L("SHARE_TIMER_HDR"),GJL.L("SHARE_TIMER_TXT"),GJL.L("OK"),null,false,true,null);
		}
		else
		{
			posting_code = code;
			posting_type = "refcode";
			if (twitter)
			{
				PostTwitter(new CallableAction(DoPostTwitterRefcode));
				if (fb)
				{
					do_after_tw_post = new CallableAction(PostFB_DoPostFBRefcode);
					return;
				}
				// Clears any chain left from an earlier call so a Twitter-only share does not
				// trigger Facebook.
				do_after_tw_post = null;
			}
			if (fb)
				PostFB_DoPostFBRefcode();
		}
	}

	private static void DoPostTwitterRefcode()
	{
			// Builds the localised status text from the code and share link and sends it to the
			// statuses/update REST endpoint.
			string str = GJL.L("TW_POST_REFCODE",posting_code,GetRefShareURL());
			Dictionary<string,string> args = new Dictionary<string,string>();
			args.Add("status",str);
			TwitterAndroid.performRequest("POST","/1.1/statuses/update.json",args);
	}

	/// <summary>
	/// Spaces in the code become '+' so the code fits in the query string.
	/// </summary>
	private static string GetRefShareURL() =>
			"http://share.example/fk/ref_share.php?code="+posting_code.Replace(" ","+")+"&lng="+GJL.GetLocaleCode();
	
	private static string GetFBRefShareURL() =>
			"http://apps.facebook.com/fablekingdom/ref_share.php?code="+posting_code.Replace(" ","+")+"&lng="+GJL.GetLocaleCode();

	private static void DoPostFBRefcode()
	{
		Debug.Log("DoPostFBRefcode");
		// Resetting the quest id stops a referral post from being credited as a quest post.
		posting_quest_fb = -1;
		Dictionary<string,string> @params = new Dictionary<string,string>();
		@params.Add("link",GetFBRefShareURL());
		@params.Add("name",GJL.L("FB_POST_REFCODE",posting_code));
		@params.Add("picture","http://share.example/fk/images/icon_fb_share.png");
		@params.Add("caption",GJL.L("FB_POST_CAPTION",posting_code));
			
		FacebookAndroid.showDialog("stream.publish",@params);
	}
		
	private static void DoPostFBQuest()
	{
		Debug.Log("DoPostFBQuest");
		Dictionary<string,string> @params = new Dictionary<string,string>();
		@params.Add("link",("https://apps.facebook.com/fablekingdom/"));
		// The localisation keys and the image name are both built from posting_quest_fb.
		@params.Add("name",GJL.L("FB_POST_QUEST_"+posting_quest_fb));
		@params.Add("picture","http://share.example/fk/images/icon_fb_q_"+posting_quest_fb+".png");
		@params.Add("caption",GJL.L("FB_POST_QUEST_CAPTION_"+posting_quest_fb));
			
		FacebookAndroid.showDialog("stream.publish",@params);
	}

	/// <summary>
	/// The outcome arrives through the reauthorization events: success runs the parked post, and
	/// failure shows an error window.
	/// </summary>
	public static void ReAuthFBWithPostPermisions()
	{
		Debug.Log("reauthorizeWithPublishPermissions");
		FacebookAndroid.reauthorizeWithPublishPermissions(permissions, FacebookSessionDefaultAudience.FRIENDS);
	}


		
	/// <summary>
	/// Expects o to be a Hashtable, logs it and then records the post like any other success.
	/// </summary>
	private static void OnFBPostSuccessed(string str, object o)
	{
		Hashtable h = o as Hashtable;
	
		string str2 = "";
		foreach (string s in h.Keys)
			str2 += s+" : "+h[s]+"\n";
		
		Debug.Log("WE POSTED SMT TO FB !!! "+str+"    "+h);
		
		OnFBPostSuccessedNoParams();
	}

	/// <summary>
	/// Only a completed composer counts as a post; a cancelled one leaves the timestamp alone.
	/// </summary>
	private static void OnFacebookComposerCompletedEvent(bool suc)
	{
		Debug.Log("OnFacebookComposerCompletedEvent "+suc);
		if (suc)
			OnFBPostSuccessedNoParams();
	}
	
	/// <summary>
	/// Shared end of every Facebook success path; the quest objective is credited only when a quest
	/// post was pending.
	/// </summary>
	private static void OnFBPostSuccessedNoParams()
	{
		Debug.Log("OnFBPostSuccessedNoParams");
		MainGame.me.game_options.last_post_time = GJCommon.current_timestamp;
        MainGame.me.game_options.Save();
		if (posting_quest_fb != -1)
		{
			MainGame.player.quests.CheckQuestObjective(QuestObjective.ACT_POST_FB,-1);
			posting_quest_fb = -1;
		}
	}
	
	private static void OnFBPostSuccessedURL(string url)
	{
		Debug.Log("OnFBPostSuccessedURL "+url);
		OnFBPostSuccessedNoParams();
	}
		
	/// <summary>
	/// Runs only when a post is parked, so a reauthorization with nothing pending neither posts nor
	/// credits the login objective.
	/// </summary>
	private static void OnFBReauthorizeSuccess()
	{
		if (do_after_fb_reauth != null)
		{
			do_after_fb_reauth.Call(new object[0]);
			MainGame.player.quests.CheckQuestObjective(QuestObjective.ACT_FACEBOOK_LOGIN,-1);
			do_after_fb_reauth = null;
		}
	}
	
	/// <summary>
	/// If every required permission is already granted, reauthorization is skipped and the parked
	/// post runs at once; when the permission list is null, neither branch runs.
	/// </summary>
	private static void FBLoginDone()
	{
		Debug.Log("FBLoginDone");
		System.Collections.Generic.List<object> perms = null;
		perms = FacebookAndroid.getSessionPermissions();
		if (perms != null)
			if (ArePermissionsPresent(perms,permissions))
				OnFBReauthorizeSuccess();
			else
				ReAuthFBWithPostPermisions();
	}
	
	/// <summary>
	/// Returns true only if each needed permission appears exactly, case-sensitive, in the present
	/// list; an empty need list returns true. Each present entry is cast to string.
	/// </summary>
	private static bool ArePermissionsPresent(System.Collections.ArrayList present_perm, string[] need_perm)
	{
		for (int i = 0; i<need_perm.Length; i++)
		{
			string perm = need_perm[i];
			bool found = false;
			foreach (string k in present_perm)
			{
				if (k==perm)
				{
					found=true;
					break;
				}
			}
			if (!found)
				return false;
		}
		return true;
	}

	/// <summary>
	/// '&amp;' is escaped first so the '&amp;' inside '&amp;quot;' is not escaped again: A &amp;
	/// "B" becomes A &amp;amp; &amp;quot;B&amp;quot;.
	/// </summary>
	private static string PreparePostString(string s)
	{
		s = s.Replace("&","&amp;");
		s = s.Replace("\"","&quot;");
		return s;
	}
		
	/// <summary>
	/// Sends a 'complete' action whose object is a URL carrying the localised name and text, the
	/// quest id, icon id and locale.
	/// </summary>
	public static void SilentPostQuestComplete(QuestDescription q)
	{
		Hashtable @params = new Hashtable();
		@params["quest"] = "https://apps.facebook.com/fablekingdom/og_quest.php?title="+
										PreparePostString(GJL.L("Q_"+q.id+"_NAME"))+
										"&description="+
										PreparePostString(GJL.L("Q_"+q.id+"_TXT"))+
										"&qid="+q.id+
										"&image="+q.icon_tid+
										"&lng="+GJL.GetLocaleCode();
		SendOpenGraph("me/fablekingdom:complete","POST",@params);
	}


	
	/// <summary>
	/// Same form as the quest post, with the values read from the quest's description.
	/// </summary>
	public static void SilentPostAchievementComplete(Quest ach)
	{
		Hashtable @params = new Hashtable();
		@params["achievement"] = "https://apps.facebook.com/fablekingdom/og_achievement.php?title="+
										PreparePostString(GJL.L("Q_"+ach.description.id+"_NAME"))+
										"&description="+
										PreparePostString(GJL.L("Q_"+ach.description.id+"_TXT"))+
										"&qid="+ach.description.id+
										"&image="+ach.description.icon_tid+
										"&lng="+GJL.GetLocaleCode();
		SendOpenGraph("me/fablekingdom:complete","POST",@params);
	}
	
	/// <summary>
	/// Sends a 'gain' action whose title is the localised level label followed by the level number.
	/// </summary>
	public static void SilentPostLevelUp(int lvl)
	{
		Hashtable @params = new Hashtable();
		@params["level"] = "https://apps.facebook.com/fablekingdom/og_level.php?title="+
										GJL.L("LVL_UP_LEVEL")+" "+lvl+
										"&description="+lvl+
										"&lng="+GJL.GetLocaleCode();
		SendOpenGraph("me/fablekingdom:gain","POST",@params);
	}
	
	/// <summary>
	/// Copies the generic list into an ArrayList so the permission check is shared by both
	/// overloads.
	/// </summary>
	private static bool ArePermissionsPresent(System.Collections.Generic.List<object> present_perm, string[] need_perm)
	{
		System.Collections.ArrayList l = new System.Collections.ArrayList();
		foreach (object s in present_perm)
			l.Add(s);
		return ArePermissionsPresent(l,need_perm);
	}
}
