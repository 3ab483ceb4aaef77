using System;

[Serializable]
public class AtomDonatePrice
{
	[NonSerialized]
	public static int GOLD;

	[NonSerialized]
	public static int CRISTAL = 1;

	[NonSerialized]
	public static int SPECIAL_OFFERS = 2;

	public int type;

	public string price_str;

	public int count;

	public int bonus;

	public string prod_id;

	public bool modifing;

	public AtomDonatePrice()
	{
		this.type = -1;
		this.price_str = string.Empty;
		this.prod_id = string.Empty;
	}

	/// <summary>
	/// Types -1, 0 and 1 save as "type:count:bonus:prod_id:modifing". A special offer (2) saves as
	/// prod_id alone, and any other type gives null.
	/// </summary>
	public virtual string ToGJCode()
	{
		int priceType = this.type;
		if (priceType == -1 || priceType == 0 || priceType == 1)
		{
			return this.type + ":" + this.count + ":" + this.bonus + ":" + this.prod_id + ":" + (!this.modifing ? "0" : "1");
		}
		if (priceType != 2)
		{
			return null;
		}
		return this.prod_id;
	}

	public virtual void FromGJCode(string s)
	{
		// A single field is read as a special offer id. Two or three fields leave the object
		// unchanged, and a missing fifth field leaves modifing as it was.
		string[] parts = s.Split(":"[0]);
		if (parts.Length == 1)
		{
			this.type = AtomDonatePrice.SPECIAL_OFFERS;
			this.prod_id = parts[0];
		}
		else if (parts.Length >= 4)
		{
			this.type = int.Parse(parts[0]);
			this.count = int.Parse(parts[1]);
			this.bonus = int.Parse(parts[2]);
			this.prod_id = parts[3];
			if (parts.Length >= 5)
			{
				this.modifing = (parts[4] == "1");
			}
		}
	}

	private static void ShowBuySuccessWindow(string str)
	{
		new SimpleWindow(GJL.L("BUY_SUCCESS"), str, "OK", null, false, true);
	}

	private void ShowBuySuccessWindowAndDropOnClose(string str)
	{
		new SimpleWindow(GJL.L("BUY_SUCCESS"), str, "OK", null, false, true, new Action(this.GiveItToPlayerOnDialogClose));
	}

	/// <summary>
	/// Coins and crystals (count plus bonus, times the live bank preset for modifing packs) are
	/// given at once; a special offer is given when its success dialog closes.
	/// </summary>
	public virtual void GiveItToPlayer()
	{
		if (this.type == AtomDonatePrice.SPECIAL_OFFERS)
		{
			ShowBuySuccessWindowAndDropOnClose(GJL.L("BUY_SUCCESS_OFFER"));
			return;
		}
		GiveItToPlayerOnDialogClose();
		ShowBuySuccessWindow("+" + amount + " " + GJL.L(this.type == AtomDonatePrice.GOLD ? "RES_COINS" : "RES_CRI"));
	}

	private int amount => (this.count + this.bonus) * (this.modifing ? GamePresets.GetBestBankModifier() : 1);

	/// <summary>
	/// Grants the purchase (the offer reward, or the coins or crystals), then consumes it and
	/// records it for stats and quests.
	/// </summary>
	public virtual void GiveItToPlayerOnDialogClose()
	{
		if (this.type == AtomDonatePrice.SPECIAL_OFFERS)
			MainGame.game_data.GetSpecialOfferItemByID(this.prod_id).GiveReward(MainGame.player);
		else
			MainGame.player.AddResOverCap(this.type == AtomDonatePrice.GOLD ? new GameRes(amount, 0, 0, 0, 0, 0) : new GameRes(0, 0, 0, 0, 0, amount));
		PlatformSpecific.me.ConsumeProduct(this);
		StatEngine.OnPaymentDone(this.prod_id);
		MainGame.player.quests.CheckQuestObjective(QuestObjective.ACT_PURCHASE, -1);
	}
}
