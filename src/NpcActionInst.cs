/// <summary>
/// NPC step that carries an action name and a delay.
/// </summary>
public class NpcActionInst : NpcStoryInst
{
	public string action;
	public int delay;
}
