// The battle music of one "bgm" id: intro and loop clips for normal waves, the boss, raids and time attacks.
// A null intro plays the loop alone.
public struct sBattleBGM
{
	public int _bgmID;
	public string _mainIntro, _mainLoop;
	public string _bossIntro, _bossLoop;
	public string _raidIntro, _raidLoop;
	public string _TAIntro, _TALoop;

	public sBattleBGM(int bgmID, string mainIntro, string mainLoop, string bossIntro, string bossLoop,
		string raidIntro, string raidLoop, string taIntro, string taLoop)
	{
		_bgmID = bgmID;
		_mainIntro = mainIntro; _mainLoop = mainLoop;
		_bossIntro = bossIntro; _bossLoop = bossLoop;
		_raidIntro = raidIntro; _raidLoop = raidLoop;
		_TAIntro = taIntro; _TALoop = taLoop;
	}
}
