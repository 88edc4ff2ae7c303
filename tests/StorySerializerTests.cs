/*
 * xUnit tests of TSGameStorySerializer through two MemoryStream helpers that write a value to
 * bytes and read bytes back as a requested type. Round trips use Fill to move every field off its
 * initial value and AssertSameFields to compare the result field by field, recursing into the step
 * list. Other tests pin the exact bytes of default steps, read hand-written byte sequences, fill
 * an existing scene, expect unknown step classes to be refused on write, and check that unknown
 * fields and empty input are handled.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Xunit;

public class StorySerializerTests
{
	/// <summary>
	/// One entry for each step class, base included, so the first test covers every kind; a new
	/// step class needs an entry here to be covered.
	/// </summary>
	private static readonly Type[] StepTypes = new Type[]
	{
		typeof(BaseStoryInst), typeof(CameraInst), typeof(EffectInst), typeof(ScreenShakeInst),
		typeof(NpcStoryInst), typeof(NpcDialogueInst), typeof(NpcTalkInst), typeof(NpcDisappearInst),
		typeof(NpcLocateInst), typeof(NpcAppearInst), typeof(NpcMoveInst), typeof(NpcActionInst),
		typeof(SoundInst), typeof(TipsInst), typeof(BlackScreenInst)
	};

	/// <summary>
	/// Neither this class nor UnknownStepInst is known to the serializer: one derives from a known
	/// step, the other directly from the base.
	/// </summary>
	private class ExtendedTipsInst : TipsInst
	{
	}

	private class UnknownStepInst : BaseStoryInst
	{
	}

	[Fact]
	public void SceneWithEveryKindOfStepRoundTrips()
	{
		// Fill sets id, sceneId and totalTime and flips both flags but skips insts, a list, which
		// is set on the next line.
		SceneStoryInfo scene = Fill(new SceneStoryInfo());
		scene.insts = new List<BaseStoryInst>();
		foreach (Type type in StepTypes)
		{
			scene.insts.Add(Fill((BaseStoryInst)Activator.CreateInstance(type)));
		}

		object read = Read(Write(scene), typeof(SceneStoryInfo));

		AssertSameFields(scene, read);
	}

	[Fact]
	public void StepWrittenAtTheRootReadsBackAsItsOwnType()
	{
		NpcMoveInst step = Fill(new NpcMoveInst());

		// Only the base type is requested, so the concrete class must come from the data itself.
		object read = Read(Write(step), typeof(BaseStoryInst));

		Assert.IsType<NpcMoveInst>(read);
		AssertSameFields(step, read);
	}

	[Theory]
	[InlineData(typeof(BaseStoryInst), "")]
	[InlineData(typeof(BlackScreenInst), "2200")]
	[InlineData(typeof(CameraInst), "2A00")]
	[InlineData(typeof(EffectInst), "3200")]
	[InlineData(typeof(NpcStoryInst), "3A00")]
	[InlineData(typeof(ScreenShakeInst), "4200")]
	[InlineData(typeof(SoundInst), "4A00")]
	[InlineData(typeof(TipsInst), "5200")]
	[InlineData(typeof(NpcActionInst), "3A021A00")]
	[InlineData(typeof(NpcDialogueInst), "3A022200")]
	[InlineData(typeof(NpcDisappearInst), "3A022A00")]
	[InlineData(typeof(NpcLocateInst), "3A023200")]
	[InlineData(typeof(NpcTalkInst), "3A023A00")]
	[InlineData(typeof(NpcMoveInst), "3A0432022A00")]
	[InlineData(typeof(NpcAppearInst), "3A0432023200")]
	public void NewStepWritesOnlyItsTypeTagsAndReadsBackEqual(Type type, string hex)
	{
		// A freshly built step keeps its initializer values, so, as the test name says, the
		// expected bytes hold only the markers of its place in the class tree: BaseStoryInst
		// writes nothing, and classes further below NpcStoryInst need longer hex.
		object step = Activator.CreateInstance(type);

		byte[] bytes = Write(step);

		Assert.Equal(hex, Convert.ToHexString(bytes));
		// Reading back through the base type must restore the same class with its initializer
		// values, such as CameraInst.panAngle at 180.
		AssertSameFields(step, Read(bytes, typeof(BaseStoryInst)));
	}

	[Fact]
	public void FieldsReadBeforeTheSubtypeFieldAreKept()
	{
		// id 5, camera part with distance 120, then type "t".
		CameraInst camera = Assert.IsType<CameraInst>(Read(Convert.FromHexString("08052A05350000F042120174"), typeof(BaseStoryInst)));
		// The id comes before the camera part and type after it, yet both land on the one
		// CameraInst, so values read before the subtype is known must not be lost.
		Assert.Equal(5, camera.id);
		Assert.Equal(120f, camera.distance);
		Assert.Equal("t", camera.type);

		// id 5, then the NPC part: npcId 42, then the locate part: x 2, then the move part: moveSpeed 3.
		NpcMoveInst move = Assert.IsType<NpcMoveInst>(Read(Convert.FromHexString("08053A0D082A32090D000000402A020803"), typeof(BaseStoryInst)));
		// Here the outer id survives nesting three parts deep, through the NPC and locate parts
		// down to the move part.
		Assert.Equal(5, move.id);
		Assert.Equal(42, move.npcId);
		Assert.Equal(2f, move.x);
		Assert.Equal(3, move.moveSpeed);
	}

	[Fact]
	public void ReadingIntoAnExistingSceneAppendsItsSteps()
	{
		SceneStoryInfo saved = new SceneStoryInfo();
		saved.insts = new List<BaseStoryInst> { new CameraInst() };
		SceneStoryInfo scene = new SceneStoryInfo();
		List<BaseStoryInst> steps = new List<BaseStoryInst> { new TipsInst() };
		scene.insts = steps;

		object read = new TSGameStorySerializer().Deserialize(new MemoryStream(Write(saved)), scene, typeof(SceneStoryInfo));

		// The scene passed in is filled in place: the same object and the same list come back, and
		// the saved camera is appended after the tips step already there.
		Assert.Same(scene, read);
		Assert.Same(steps, scene.insts);
		Assert.Collection(scene.insts, step => Assert.IsType<TipsInst>(step), step => Assert.IsType<CameraInst>(step));
	}

	[Theory]
	[InlineData(typeof(ExtendedTipsInst))]
	[InlineData(typeof(UnknownStepInst))]
	public void StepOfAnUnknownClassIsRefused(Type type)
	{
		SceneStoryInfo scene = new SceneStoryInfo();
		scene.insts = new List<BaseStoryInst> { (BaseStoryInst)Activator.CreateInstance(type) };

		// The ExtendedTipsInst case shows that a subclass of a known step is not written as its
		// parent; both cases fail at write time.
		Assert.Throws<InvalidOperationException>(() => Write(scene));
	}

	[Fact]
	public void UnknownFieldsAreSkipped()
	{
		// Field 9 in the scene, field 20 in the step, field 15 in the camera part, then scene id 7.
		SceneStoryInfo scene = (SceneStoryInfo)Read(Convert.FromHexString("48012207A001012A0278010807"), typeof(SceneStoryInfo));

		// Unknown fields at three nesting depths are passed over without stopping the read, and
		// the scene id that follows them is still read.
		Assert.Equal(7, scene.id);
		Assert.IsType<CameraInst>(Assert.Single(scene.insts));
	}

	[Fact]
	public void EmptyInputReadsAsANewScene()
	{
		// No bytes give a new scene with insts still null; AssertSameFields accepts this because
		// Equals(null, null) holds.
		AssertSameFields(new SceneStoryInfo(), Read(new byte[0], typeof(SceneStoryInfo)));
	}

	private static byte[] Write(object value)
	{
		// ToArray returns everything written, whatever the stream position is afterwards.
		MemoryStream stream = new MemoryStream();
		new TSGameStorySerializer().Serialize(stream, value);
		return stream.ToArray();
	}

	private static object Read(byte[] bytes, Type type)
	{
		return new TSGameStorySerializer().Deserialize(new MemoryStream(bytes), null, type);
	}

	// Sets every public field away from the value it starts with, each field to another value.
	private static T Fill<T>(T value)
	{
		// n counts every field, skipped ones included, so each field gets its own value: the third
		// field gets -1003 if it is an int, or 3.25 if a float. The negative ints never match 0 or
		// the -1 initializer, and bools are flipped rather than set, so they always change.
		// Strings gain a non-ASCII é to test text encoding.
		int n = 0;
		foreach (FieldInfo field in value.GetType().GetFields())
		{
			n++;
			if (field.FieldType == typeof(int))
			{
				field.SetValue(value, -1000 - n);
			}
			else if (field.FieldType == typeof(uint))
			{
				field.SetValue(value, 0xFF000000u + (uint)n);
			}
			else if (field.FieldType == typeof(float))
			{
				field.SetValue(value, n + 0.25f);
			}
			else if (field.FieldType == typeof(bool))
			{
				field.SetValue(value, !(bool)field.GetValue(value));
			}
			else if (field.FieldType == typeof(string))
			{
				field.SetValue(value, field.Name + " é");
			}
		}
		return value;
	}

	// Compares every public field of two objects of the same class, and the steps of a scene one by one.
	private static void AssertSameFields(object expected, object actual)
	{
		// The runtime classes must match first, because the fields are then taken from the
		// expected object's class only.
		Assert.Equal(expected.GetType(), actual.GetType());
		foreach (FieldInfo field in expected.GetType().GetFields())
		{
			object a = field.GetValue(expected);
			object b = field.GetValue(actual);
			List<BaseStoryInst> steps = a as List<BaseStoryInst>;
			if (steps != null)
			{
				// Steps are compared pairwise by recursion, so each step's class and fields are
				// checked; a null list compared with a non-null one falls to Equals and fails.
				List<BaseStoryInst> other = (List<BaseStoryInst>)b;
				Assert.Equal(steps.Count, other.Count);
				for (int i = 0; i < steps.Count; i++)
				{
					AssertSameFields(steps[i], other[i]);
				}
			}
			else
			{
				// Other values are compared with object.Equals, so floats must match exactly.
				Assert.True(Equals(a, b), expected.GetType().Name + "." + field.Name + ": " + a + " became " + b);
			}
		}
	}
}
