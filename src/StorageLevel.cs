/// <summary>
/// One row of GameData.storage_levels, indexed by Player.cur_storage_lvl: the caps on wood, food,
/// ore and amber at this level, and the price and conditions of upgrading to it.
/// </summary>
[System.Serializable]
public class StorageLevel
{
	public GameRes capacity;
	public GameRes price = new GameRes();
	public UnlockData @lock = new UnlockData();
}
