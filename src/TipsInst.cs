/// <summary>
/// Step with title and message; the tests subclass it to prove subclasses are refused.
/// </summary>
public class TipsInst : BaseStoryInst
{
	public string title;
	public string msg;
}
