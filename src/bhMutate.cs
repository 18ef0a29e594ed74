// Holds a transforming fighter (CharaBehavior.setMutate) still until the transformation is over; the transformation
// itself rebuilds the AI list for the new body.
public class bhMutate : baseBehavior
{
	public bhMutate(CharaBehavior chr) : base(chr) {
		mode = eBehaviorMode.Mutate;
	}

	public override bool CheckEntry() {
		return _chara.isMutating();
	}

	public override bool Execute() {
		return !_chara.isMutating();
	}
}
