// The helper choice before a quest (its screen is not in the first commit): whether a helper has been chosen for
// the quest picked on the map; leaving the party screen for compose drops it.
public class PanelHelperSelect
{
	public static bool _isHelperSelected;
}
