// Constants from the master "const" (filled by name through Json.ToObject).
public class daConfig
{
	public int friend_last;			// a friend idle longer than this (s) is not offered as helper
	public int friend_recycle;		// seconds before a used friend helper can be used again
	public int helper_recycle;		// seconds before a used non-friend helper can be used again
	public int exp_up;				// exp-up item rate
	public int normalgacha_rate = 1;	// gacha points for one normal draw
	public float raid_cont_add_time;	// seconds added by a raid continue
}
