// How a battle ended, sent as "res" of the battle result.
public enum BattleResult
{
	WIN = 0,
	LOSE = 1,
	TIMEUP = 2,
}
