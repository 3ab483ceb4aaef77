// Stands in for Prime31's Social Networking plugin for Android (Facebook and Twitter): a service
// with no signed-in user. Sessions are never valid; a login or a publish-permission request fails,
// and the failure event is raised on a later frame, as the plugin's managers deliver the native
// answers, so the caller has finished before its handler runs. Posts and requests go nowhere.
using System;
using System.Collections.Generic;
using UnityEngine;

public enum FacebookSessionDefaultAudience { FRIENDS }

public static class FacebookAndroid
{
	public static void init(bool printKeyHash) { }
	public static bool isSessionValid() => false;
	public static List<object> getSessionPermissions() => new List<object>();
	public static void login() => Prime31Answers.Later(() => FacebookManager.LoginFailed("no Facebook account"));
	public static void reauthorizeWithPublishPermissions(string[] permissions, FacebookSessionDefaultAudience audience) =>
		Prime31Answers.Later(() => FacebookManager.ReauthorizationFailed("no Facebook session"));
	public static void showDialog(string dialogType, Dictionary<string, string> parameters) { }
	public static void graphRequest(string graphPath, string httpMethod, Dictionary<string, string> parameters) { }
}

public class FacebookManager : MonoBehaviour
{
	public static event Action sessionOpenedEvent;
	public static event Action<string> loginFailedEvent;
	public static event Action reauthorizationSucceededEvent;
	public static event Action<string> reauthorizationFailedEvent;
	public static event Action<string> dialogCompletedWithUrlEvent;
	public static event Action<bool> facebookComposerCompletedEvent;

	internal static void LoginFailed(string error) => loginFailedEvent?.Invoke(error);
	internal static void ReauthorizationFailed(string error) => reauthorizationFailedEvent?.Invoke(error);
}

public static class TwitterAndroid
{
	public static void init(string consumerKey, string consumerSecret) { }
	public static bool isLoggedIn() => false;
	public static void showLoginDialog() => Prime31Answers.Later(() => TwitterAndroidManager.LoginDidFail("no Twitter account"));
	public static void performRequest(string methodType, string path, Dictionary<string, string> parameters) { }
}

public class TwitterAndroidManager : MonoBehaviour
{
	public static event Action<string> loginDidSucceedEvent;
	public static event Action<string> loginDidFailEvent;
	public static event Action<object> requestSucceededEvent;

	internal static void LoginDidFail(string error) => loginDidFailEvent?.Invoke(error);
}

// The plugin's event listener components, which the game adds by name; they do nothing here.
public class FacebookEventListener : MonoBehaviour { }
public class TwitterAndroidEventListener : MonoBehaviour { }

// Holds the answers until the next frame and raises them from its Update.
internal class Prime31Answers : MonoBehaviour
{
	private static readonly Queue<Action> pending = new Queue<Action>();
	private static Prime31Answers me;

	public static void Later(Action answer)
	{
		pending.Enqueue(answer);
		if (me == null) me = new GameObject("Prime31Answers").AddComponent<Prime31Answers>();
	}

	private void Update()
	{
		for (int n = pending.Count; n > 0; n--) pending.Dequeue()();
	}
}
