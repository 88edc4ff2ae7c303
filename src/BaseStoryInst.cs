/// <summary>
/// Fields common to every step; the example prints startTime as milliseconds.
/// </summary>
public class BaseStoryInst
{
	public int id;
	public string type;
	public int startTime;
}
