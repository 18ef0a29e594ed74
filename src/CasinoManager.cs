using UnityEngine;

// The base of a casino game's manager, on the object "CasinoManager" of the casino scene that SeqCasino adds: SeqCasino
// hands it the quest and the server's result, waits until it has loaded, then until it has finished.
public abstract class CasinoManager : MonoBehaviour
{
	// quest: the time attack won; type: the roulette (1 gold, 2 silver, 3 copper); hit: the slot the server chose;
	// payOut: the slots' pay-outs so far; valUp: the multiplier of the hit.
	public abstract void Init(QuestDigest quest, int type, int hit, int[] payOut, int valUp);
	public abstract bool isLoadDone();
	public abstract bool isCasinoFinish();
}
