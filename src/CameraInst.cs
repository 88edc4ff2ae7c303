/// <summary>
/// Camera step whose defaults are pan 180, tilt 50, distance 300 and follow on.
/// </summary>
public class CameraInst : BaseStoryInst
{
	public float x;
	public float y;
	public float z;
	public float panAngle = 180f;
	public float tiltAngle = 50f;
	public float distance = 300f;
	public int movieFrameTime;
	public bool follow = true;
}
