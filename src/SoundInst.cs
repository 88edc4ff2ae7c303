/// <summary>
/// Sound step defaulting to volume 100, fades of 1 and looping off.
/// </summary>
public class SoundInst : BaseStoryInst
{
	public int soundType;
	public string sound;
	public float volume = 100f;
	public float stayTime;
	public float fadeInTime = 1f;
	public float fadeOutTime = 1f;
	public bool isLoop;
}
