/// <summary>
/// Step with a delay and an intensity that starts at 1.
/// </summary>
public class ScreenShakeInst : BaseStoryInst
{
	public int delay;
	public int intensity = 1;
}
