// The namespace dutl of the game's utilities: SeqCasino names it with a using directive but takes nothing from it.
namespace dutl
{
	internal static class DutlNamespace
	{
	}
}
