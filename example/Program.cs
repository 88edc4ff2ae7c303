/*
 * Builds one scene holding a camera, an NPC appearance, a line of dialogue and a sound, then
 * round-trips it through TSGameStorySerializer. Main returns 2 on a bad argument count and 0 after
 * printing. Describe picks the text for each step by its runtime class.
 */
using System;
using System.Collections.Generic;
using System.IO;

// Writes a small scene to the file named on the command line, reads it back and prints each step.
public static class Program
{
	public static int Main(string[] args)
	{
		// Exactly one argument, the file path, is accepted; anything else prints usage to standard
		// error and returns exit code 2 before any file is touched.
		if (args.Length != 1)
		{
			Console.Error.WriteLine("usage: dotnet run --project example -- FILE");
			return 2;
		}
		SceneStoryInfo scene = new SceneStoryInfo();
		scene.id = 7;
		scene.sceneId = 1001;
		scene.totalTime = 12000;
		scene.insts = new List<BaseStoryInst>();
		CameraInst camera = new CameraInst();
		camera.id = 1;
		camera.distance = 120f;
		scene.insts.Add(camera);
		NpcAppearInst appear = new NpcAppearInst();
		appear.id = 2;
		appear.startTime = 500;
		appear.npcId = 42;
		appear.x = 3.5f;
		appear.defaultAnimatioin = "idle";
		scene.insts.Add(appear);
		NpcDialogueInst dialogue = new NpcDialogueInst();
		dialogue.id = 3;
		dialogue.startTime = 1500;
		dialogue.npcId = 42;
		dialogue.msg = "Welcome, traveller.";
		scene.insts.Add(dialogue);
		SoundInst sound = new SoundInst();
		sound.id = 4;
		sound.sound = "theme";
		sound.volume = 80f;
		scene.insts.Add(sound);

		TSGameStorySerializer serializer = new TSGameStorySerializer();
		// The using block closes the written file before it is reopened for reading.
		using (FileStream file = File.Create(args[0]))
		{
			serializer.Serialize(file, scene);
		}
		SceneStoryInfo read;
		using (FileStream file = File.OpenRead(args[0]))
		{
			// Passing null as the existing object makes Deserialize return a new SceneStoryInfo,
			// so the result is a separate copy of scene.
			read = (SceneStoryInfo)serializer.Deserialize(file, null, typeof(SceneStoryInfo));
		}
		// The length is read after both streams are closed, so it is the full size of the written
		// data.
		Console.WriteLine("wrote " + new FileInfo(args[0]).Length + " bytes to " + args[0]);
		Console.WriteLine("scene " + read.id + " in scene " + read.sceneId + ", " + read.totalTime + " ms, " + read.insts.Count + " steps");
		foreach (BaseStoryInst step in read.insts)
		{
			Console.WriteLine(step.GetType().Name + " id " + step.id + " at " + step.startTime + " ms: " + Describe(step));
		}
		return 0;
	}

	/// <summary>
	/// Checks the four classes the example builds, which do not derive from one another, so the
	/// order of the tests does not matter; any other class, such as TipsInst, gets an empty string.
	/// </summary>
	private static string Describe(BaseStoryInst step)
	{
		CameraInst camera = step as CameraInst;
		if (camera != null)
		{
			return "distance " + camera.distance;
		}
		NpcAppearInst appear = step as NpcAppearInst;
		if (appear != null)
		{
			return "npc " + appear.npcId + " appears at x " + appear.x + " playing " + appear.defaultAnimatioin;
		}
		NpcDialogueInst dialogue = step as NpcDialogueInst;
		if (dialogue != null)
		{
			return "npc " + dialogue.npcId + " says \"" + dialogue.msg + "\"";
		}
		SoundInst sound = step as SoundInst;
		if (sound != null)
		{
			return "sound " + sound.sound + " at volume " + sound.volume;
		}
		return "";
	}
}
