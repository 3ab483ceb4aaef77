/// <summary>
/// One row of GameData.levels: xp is the threshold that ends level i+1 (row i), and
/// levelup_income the reward shown and given on reaching level i+2.
/// </summary>
[System.Serializable]
public class PlayerLevel
{
	public int xp;
	public GameRes levelup_income = new GameRes();
}
