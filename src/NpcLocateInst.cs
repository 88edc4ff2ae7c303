/// <summary>
/// NPC step adding a position and Y rotation, extended by move and appear.
/// </summary>
public class NpcLocateInst : NpcStoryInst
{
	public float x;
	public float y;
	public float z;
	public float rotateY;
}
