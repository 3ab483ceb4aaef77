// Stands in for Prime31's Flurry analytics plugin for Android: sessions are accepted and dropped.
public static class FlurryAndroid
{
	public static void onStartSession(string apiKey, bool initializeInAppPurchases, bool enableTestAds) { }
	public static void onEndSession() { }
	public static void setContinueSessionMillis(long milliseconds) { }
	public static void setUserID(string userId) { }
}
