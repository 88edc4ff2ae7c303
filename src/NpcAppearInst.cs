/// <summary>
/// Locate step adding an animation name, scale 1 and terrain flag on.
/// </summary>
public class NpcAppearInst : NpcLocateInst
{
	public string defaultAnimatioin;
	public float scale = 1f;
	public bool isCloseTerrain = true;
}
