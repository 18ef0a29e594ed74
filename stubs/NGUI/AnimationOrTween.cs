// Stand-in for NGUI's AnimationOrTween enums: the play direction.
namespace AnimationOrTween
{
	public enum Direction { Reverse = -1, Forward = 1 }
}
