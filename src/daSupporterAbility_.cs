// The master "supporterskill" as read from JSON.
public class daSupporterAbility_
{
	public supAbilityParameter[] supporterskill;

	public void ToObject(daSupporterAbility obj) { obj.list = supporterskill; }
}
