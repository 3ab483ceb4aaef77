using System;

/// <summary>
/// One product of a special offer: the store product that sells it and what it gives.
/// </summary>
[Serializable]
public class SpecialOfferItem
{
	public string offer_id;
	public GameRes reward = new GameRes();

	/// <summary>
	/// The reward is paid for, so it is given whole, over the storage cap.
	/// </summary>
	public virtual void GiveReward(Player p)
	{
		p.AddResOverCap(reward);
	}
}
