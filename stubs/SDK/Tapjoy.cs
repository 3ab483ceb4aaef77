// Stands in for the Tapjoy Unity plugin: a service with no offers; calls are accepted and nothing
// answers (no TapjoyConnectSuccess/Fail message is sent).
public static class TapjoyPlugin
{
	public static void EnableLogging(bool enable) { }
	public static void SetCallbackHandler(string handlerName) { }
	public static void RequestTapjoyConnect(string appId, string secretKey) { }
	public static void ActionComplete(string actionId) { }
}
