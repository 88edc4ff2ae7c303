/// <summary>
/// NPC step with message, time, avatar position and expression starting at 1.
/// </summary>
public class NpcDialogueInst : NpcStoryInst
{
	public string msg;
	public float time;
	public int avatarPos;
	public int expression = 1;
}
