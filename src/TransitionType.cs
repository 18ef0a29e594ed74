// How a scene change or screen switch is covered: None at once, Fade out and back in, FadeWait stays covered until FinishTransition.
public enum TransitionType
{
	None,
	Fade,
	FadeWait,
}
