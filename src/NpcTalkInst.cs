/// <summary>
/// NPC step that adds only a message string to the NPC ids.
/// </summary>
public class NpcTalkInst : NpcStoryInst
{
	public string msg;
}
