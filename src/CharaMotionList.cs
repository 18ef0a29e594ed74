// One motion set of the master "motionlist": the bone type its motions are made for.
public class CharaMotionList
{
	public int motionid;
	public string _boneType;
}
