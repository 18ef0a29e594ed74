namespace MemShuffle
{
	// A long kept for the battle and the server records; held plainly.
	public class ParamS_long
	{
		public long Value;
		public ParamS_long() {}
		public ParamS_long(long value) { Value = value; }
	}
}
