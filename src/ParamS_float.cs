namespace MemShuffle
{
	// A float kept for the battle and the server records; held plainly.
	public class ParamS_float
	{
		public float Value;
		public ParamS_float(float value) { Value = value; }
	}
}
