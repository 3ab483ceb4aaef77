using System;

/// <summary>
/// The store the game is built for. DonatePrices reads the price section of this market, and
/// the ref server is told the platform from it.
/// </summary>
[Serializable]
public class PlatformSpecific_Common
{
	public const int MARKET_ANDROID = 0;
	public const int MARKET_AMAZON = 1;

	[NonSerialized]
	public static int market = MARKET_ANDROID;
}
