/// <summary>
/// Screen step with color, alpha, message and fade times starting at 2.
/// </summary>
public class BlackScreenInst : BaseStoryInst
{
	public int inTime = 2;
	public int stayTime;
	public int outTIme = 2;
	public uint color;
	public float alpha = 1f;
	public string msg;
}
