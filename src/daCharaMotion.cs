using System.Collections.Generic;
using MiniJSON;

// Motion sets from the master "motionlist", looked up by motion id. Loading adds to what is there.
public class daCharaMotion
{
	List<CharaMotionList> _list = new List<CharaMotionList>();

	public void ToObject(object node) { _list.AddRange(Json.ToObjectArray<CharaMotionList[]>(node)); }
	public CharaMotionList Get(int motionid) { return _list.Find(m => m.motionid == motionid); }
}
