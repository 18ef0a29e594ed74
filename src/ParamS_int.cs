namespace MemShuffle
{
	// An int kept for the battle and the server records; held plainly.
	public class ParamS_int
	{
		public int Value;
		public ParamS_int(int value) { Value = value; }
	}
}
