// Stands in for the SponsorPay Unity plugin (offer wall and virtual currency): a service with
// nothing to give. The offer wall shows nothing, every coin request answers a delta of 0 and no
// brand-engage offers are available; the answers come at once (GJSponsorPay takes them so).
using System;
using UnityEngine;

namespace SponsorPay
{
	public delegate void DeltaOfCoinsResponseReceivedDelegate(double deltaOfCoins, string transactionId);

	public class RequestError
	{
		public string Type, Code, Message;
	}

	public class SponsorPayPlugin
	{
		public event Action<string> OnNativeExceptionReceived;
		public event DeltaOfCoinsResponseReceivedDelegate OnDeltaOfCoinsReceived;
		public event Action<RequestError> OnDeltaOfCoinsRequestFailed;
		public event Action<bool> OnBrandEngageRequestResponseReceived;
		public event Action<string> OnBrandEngageRequestErrorReceived;

		// Returns the credentials token of the started session.
		public string Start(string appId, string userId, string securityToken) => appId + "/" + userId;
		public void LaunchOfferWall(string currencyName) { }
		public void RequestNewCoins(string currencyName) => OnDeltaOfCoinsReceived?.Invoke(0, "NO_TRANSACTION");
		public void RequestBrandEngageOffers(string currencyName, bool queryVCS) => OnBrandEngageRequestResponseReceived?.Invoke(false);
	}
}

public class SponsorPayPluginMonoBehaviour : MonoBehaviour
{
	public static SponsorPay.SponsorPayPlugin PluginInstance { get; } = new SponsorPay.SponsorPayPlugin();
}
