using UnityEngine;

/// <summary>
/// One row of GameData.chest_levels, indexed by Player.cur_chest_lvl: the population that reaches
/// it, the chest size (income.coins) and the seconds the chest takes to fill (tax_time).
/// </summary>
[System.Serializable]
public class TaxInfo
{
	public int need_pop;
	public int tax_time;
	public GameRes income = new GameRes();

	/// <summary>Population against the population of the next chest level, e.g. "40 / 100".</summary>
	public static string GetPopText(Player p, GameData d)
	{
		return p.population + " / " + d.chest_levels[Mathf.Min(p.cur_chest_lvl + 1, d.chest_levels.Count - 1)].need_pop;
	}
}
