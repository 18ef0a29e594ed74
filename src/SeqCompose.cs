using UnityEngine;

// The compose sequence ("Compose"): for now the base card and the material limit that the card list reads.
public class SeqCompose : MonoBehaviour
{
	public static long _baseCharaIdx = -1;			// card index of the compose base; -1: none chosen
	public static int _maxComposeResourceNum = 10;	// materials one compose takes at most
}
