/// <summary>
/// Effect step with NPC binding, timing, looping, position, rotation and scale; bindNpcID starts at
/// -1.
/// </summary>
public class EffectInst : BaseStoryInst
{
	public string name;
	public int effType = 1;
	public int target = 1;
	public int bindNpcID = -1;
	public int bindNpcExtendID;
	public string bindNpcBipName;
	public int delayTime;
	public bool loop;
	public int loopCount = 1;
	public float scale = 1f;
	public float x;
	public float y;
	public float z;
	public float rotX;
	public float rotY;
	public float rotZ;
}
