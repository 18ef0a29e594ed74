// Steps of PlayerInfo.tutorial, an int: -1 is unknown, steps up to TUTORIAL_FINISHED are the tutorial, a step past it means it is done.
public static class TUTORIAL_FLAG
{
	public const int TUTORIAL_FINISHED = 100;
}
