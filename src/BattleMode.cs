// The kind of the running battle.
public enum BattleMode
{
	Quest = 0,
	RaidBoss = 1,
}
