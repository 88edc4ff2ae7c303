/// <summary>
/// Locate step adding speed, action type and terrain flag, on by default.
/// </summary>
public class NpcMoveInst : NpcLocateInst
{
	public int moveSpeed;
	public bool isCloseToTerrain = true;
	public int moveActionType;
}
