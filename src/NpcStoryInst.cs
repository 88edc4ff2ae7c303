/// <summary>
/// Base for NPC steps, adding npcId and npcExtendID to the common fields.
/// </summary>
public class NpcStoryInst : BaseStoryInst
{
	public int npcId;
	public int npcExtendID;
}
