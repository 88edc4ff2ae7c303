/// <summary>
/// NPC step adding no fields; the inherited NPC ids alone describe it.
/// </summary>
public class NpcDisappearInst : NpcStoryInst
{
}
