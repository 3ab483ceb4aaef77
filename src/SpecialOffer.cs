using System;
using System.Collections.Generic;

/// <summary>
/// A special offer that runs from start_date until end_date (unix seconds), with its products and
/// an icon downloaded from the offers picture server.
/// </summary>
[Serializable]
public class SpecialOffer
{
	public string id;
	public int start_date;
	public int end_date;
	/// <summary>File name of the icon on RefFactory.SERVER_OFFERS_IMG_URL.</summary>
	public string icon;
	public List<SpecialOfferItem> products = new List<SpecialOfferItem>();

	[NonSerialized]
	public GJAtlasFromWWW icon_img;

	public virtual bool IsAvailable()
	{
		return GJCommon.current_timestamp >= start_date && GetSecondsLeft() > 0 && products.Count > 0;
	}

	public virtual int GetSecondsLeft()
	{
		return Math.Max(0, end_date - GJCommon.current_timestamp);
	}

	/// <summary>
	/// Starts the icon download on the first call; true once the icon is ready to show.
	/// </summary>
	public virtual bool CheckLoaded()
	{
		if (icon_img == null)
		{
			if (string.IsNullOrEmpty(icon))
			{
				return false;
			}
			icon_img = new GJAtlasFromWWW(RefFactory.SERVER_OFFERS_IMG_URL + icon);
		}
		return icon_img.CheckLoaded();
	}
}
