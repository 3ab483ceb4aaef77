using System;

/// <summary>
/// A referral code type: its texts, the reward of the code's owner for every use, and the reward
/// of the player who uses the code.
/// </summary>
[Serializable]
public class RefData
{
	public string id;
	public string txt_title;
	public string txt_description;
	public GameRes owner_rew;
	public GameRes use_rew;

	/// <summary>
	/// A type with no id, no texts and rewards that give nothing; the server data fills it in.
	/// </summary>
	public static RefData GetEmptyRefTypes()
	{
		RefData r = new RefData();
		r.id = r.txt_title = r.txt_description = string.Empty;
		r.owner_rew = new GameRes();
		r.use_rew = new GameRes();
		return r;
	}
}
