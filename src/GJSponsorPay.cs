/*
 * Wraps the SponsorPay plugin so players can earn crystals. Init attaches event handlers and
 * starts the plugin with the app, user and token ids. LaunchOfferWall restarts the plugin and
 * opens the offer wall. RequestNewCoins asks for the earned delta, which arrives in
 * OnSPDeltaOfCoinsReceived and is credited as a crystal drop and a quest objective. The first
 * delta response also requests brand engage offers once.
 */
using UnityEngine;


[System.Serializable]
public class GJSponsorPay
{
	private string appId = "YOUR_APP_ID";
    private string securityToken = "YOUR_SECURITY_TOKEN";
    private string userId = ""; 
    private string customCurrencyName = "Crystals";
    /// <summary>
    /// Set after Init and after each offer wall launch; RequestNewCoins clears it before asking for
    /// a delta.
    /// </summary>
    public bool need_check_coins = true;
	private bool be_enabled;
	
	private SponsorPay.SponsorPayPlugin sponsor_p_plugin;
	private SimpleWindow simple_window;
	
	/// <summary>
	/// Set after the first brand engage request so that later coin deltas do not repeat it.
	/// </summary>
	private bool be_inited;
	
	/// <summary>
	/// The player id becomes the SponsorPay user id before the plugin starts.
	/// </summary>
	public GJSponsorPay(string player_id)
	{
		userId = player_id;
		Init();
	}

    private void Init()
    {
		Debug.Log("GJSponsorPay.Init");
        sponsor_p_plugin = SponsorPayPluginMonoBehaviour.PluginInstance;
        // Without a plugin instance no handlers are attached, and later calls return early or log
        // an error.
        if (sponsor_p_plugin == null)
        {            
            Debug.LogError( "sponsor_p_plugin is null" );            
        } else
        {
             sponsor_p_plugin.OnNativeExceptionReceived += OnNativeExceptionReceivedFromSDK;
            sponsor_p_plugin.OnDeltaOfCoinsReceived += OnSPDeltaOfCoinsReceived;
            sponsor_p_plugin.OnDeltaOfCoinsRequestFailed += OnSPDeltaOfCoinsRequestFailed;
            sponsor_p_plugin.OnNativeExceptionReceived  +=OnSPNativeExceptionReceived;
            sponsor_p_plugin.Start(appId, userId, securityToken);
            
            // Brand engage results only set be_enabled.
            sponsor_p_plugin.OnBrandEngageRequestResponseReceived += OnSPBrandEngageResponseReceived;
            sponsor_p_plugin.OnBrandEngageRequestErrorReceived  += OnSPBrandEngageErrorReceived;

			need_check_coins = true;
        }
    }

	private void OnSPNativeExceptionReceived(string msg)
	{
		Debug.LogError("OnSPNativeExceptionReceived: "+msg);
	}

    public virtual void LaunchOfferWall()
    {
		// Any open simple window is closed before the offer wall opens.
		if(simple_window!=null)
		{
			simple_window.OnClosePressed();
			simple_window= null;
		}
        if (sponsor_p_plugin != null) 
        {
            need_check_coins=true;
            // The plugin is started again with the same ids before every launch.
            sponsor_p_plugin.Start(appId, userId, securityToken);
            sponsor_p_plugin.LaunchOfferWall(customCurrencyName); 
        }
        else
        {
            Debug.LogError( "SponsorPay sponsorPayPlugin isn't ready" );            
        }
    }

    public virtual void RequestNewCoins()
    {
		if(sponsor_p_plugin==null) return;
		
		// The flag is cleared before the request; the answer comes back through
		// OnSPDeltaOfCoinsReceived or OnSPDeltaOfCoinsRequestFailed.
		need_check_coins=false;
		
		Debug.Log( "RequestNewCoins" );
		
        sponsor_p_plugin.RequestNewCoins(customCurrencyName);  
    }

    private void OnNativeExceptionReceivedFromSDK(string message)
    {
        Debug.LogError ("SponsorPay Error with message: " + message);
    }
    
    private void OnSPDeltaOfCoinsReceived(double deltaOfCoins, string lastTransactionId)
    {
		Debug.LogError("Get cri  "+deltaOfCoins);
		
		// Deltas below 1 are ignored and fractions are truncated: 2.7 gives 2 crystals, for both
		// the quest and the reward.
		if(deltaOfCoins>=1)
		{
        int crystals = (int)deltaOfCoins;
        
        MainGame.player.quests.CheckQuestObjective(QuestObjective.ACT_GET_SPONSORPAY_CRY , 0, (int)deltaOfCoins );
        GiveRew(crystals);
        }

        // The first delta response, even one below 1, triggers the single brand engage offers
        // request.
        if (!be_inited) 
        {
            if(sponsor_p_plugin!=null)
            {
                sponsor_p_plugin.RequestBrandEngageOffers(customCurrencyName, false);
                be_inited = true;
            }
		}
    }
    
    private void GiveRew(int cri)
    {
        GameRes drop;
		// The sixth GameRes slot holds crystals, matching DO_CRI in DropObject; the drop is
		// processed at (0,0).
		drop = new GameRes(0,0, 0, 0, 0, cri);
        drop.ProcessDrop(0, 0);
    }
    
    public virtual void OpenBrandEngage()
    {
        LaunchOfferWall();
    }
    
    private void SetNeedCheckOn()
    {
        need_check_coins = true;
    }
    
    /// <summary>
    /// Records whether brand engage offers are available; an error response sets it to false.
    /// </summary>
    public virtual void OnSPBrandEngageResponseReceived(bool offersAvailable)
    {
        Debug.Log("OnSPBrandEngageResponseReceived : " + offersAvailable);
		
        be_enabled = offersAvailable;
    }

    public virtual void OnSPBrandEngageErrorReceived(string message)
    {
        Debug.Log("OnSPBrandEngageErrorReceived Error:" + message);
        be_enabled = false;
    }

    private void OnSPDeltaOfCoinsRequestFailed(SponsorPay.RequestError error)
    {
        string errorMessage = 
            "Delta of coins request failed.\n" + 
            "Error Type: {0}\n" + 
            "Error Code: {1}\n" + 
            "Error Message: {2}";
        errorMessage = string.Format (errorMessage, error.Type, error.Code, error.Message);
        Debug.LogError (errorMessage);
    }
}
