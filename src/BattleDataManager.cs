// The enemy waves of the battle that was entered (set by the quest/raid entry, read by EnemyManager).
public static class BattleDataManager
{
	static EnesetList[] _enemyList = new EnesetList[0];

	// questID is the quest the waves belong to; only the waves are kept.
	public static void SetEnemyList(int questID, EnesetList[] enemyList)
	{
		_enemyList = enemyList ?? new EnesetList[0];
	}

	public static EnesetList[] GetEnemyList()
	{
		return _enemyList;
	}
}
