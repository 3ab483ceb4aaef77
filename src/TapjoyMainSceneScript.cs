/*
 * Starts a Tapjoy connection when the scene loads, then logs the success or failure message the
 * plugin reports through the two callback methods.
 */
using System;
using UnityEngine;

[Serializable]
public class TapjoyMainSceneScript : MonoBehaviour
{
    [NonSerialized]
    public static string APP_ID = "YOUR_APP_ID";
    [NonSerialized]
	// Your app's secret key, found under App Info in Dashboard.  
    public static string SECRET = "YOUR_SECRET_KEY";
    
    public void Start()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            // On Android, attaches the current thread to the Java VM before the plugin makes its
            // native calls.
            AndroidJNI.AttachCurrentThread();
        }
        
        // Enable log
        TapjoyPlugin.EnableLogging(true);
        
        // Set callback handler name
        TapjoyPlugin.SetCallbackHandler("TapjoyMainSceneScript");
        
        // Request Connect
        TapjoyPlugin.RequestTapjoyConnect(APP_ID, SECRET);
    }
    
    /// <summary>
    /// Reports a completed action to Tapjoy; static, so callers need no instance.
    /// </summary>
    public static void OnTutorialEnded()
    {
        TapjoyPlugin.ActionComplete("YOUR_ACTION_ID");
    }
    
    public void TapjoyConnectSuccess(string message)
    {
        Debug.Log("TapjoyConnectSuccess: " + message);
    }
    
    public void TapjoyConnectFail(string message)
    {
        Debug.LogWarning("TapjoyConnectFail: " + message);
    }
}
