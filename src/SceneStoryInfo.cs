/*
 * Scene header and its ordered steps; insts has no initializer, so it starts null.
 */
using System.Collections.Generic;

public class SceneStoryInfo
{
	public int id;
	public int sceneId;
	public int totalTime;
	public List<BaseStoryInst> insts;
	public bool isOverPassWeather;
	public bool movieMode;
}
