// The master "charainfo" reply as read from JSON: characters, reinforce cards, limit-break cards.
public class daCharacter_
{
	public charaParameter[] charainfo;
	public charaReinParam[] charareinforce;
	public charaLimitBreakParam[] charalimitbreak;

	public void ToObject(daCharacter obj)
	{
		obj.list = charainfo;
		obj.reinforce = charareinforce;
		obj.limitbreak = charalimitbreak;
	}
}
