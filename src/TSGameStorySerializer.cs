/*
 * Converts scene story data to and from the protobuf wire format using protobuf-net's ProtoWriter
 * and ProtoReader directly, with one hand-written Write and Read pair per story type. The
 * TypeModel overrides at the end map a Type to an integer key through the knownTypes array and
 * dispatch on that key to the matching pair. Inheritance is encoded as nested sub-messages: a base
 * type's Write first emits its subtype as a length-prefixed sub-item under a reserved field
 * number, then writes its own fields. The matching Read sees that field and switches the instance
 * over to the subtype. A field equal to its default is never written, so on read it keeps whatever
 * value the newly created object already holds.
 */
using System;
using System.Collections.Generic;
using ProtoBuf;
using ProtoBuf.Meta;

/// <summary>
/// Overrides the three TypeModel hooks (GetKeyImpl, Serialize, Deserialize) so protobuf-net calls
/// into the static routines below instead of building serializers itself.
/// </summary>
public sealed class TSGameStorySerializer : TypeModel
{
	/// <summary>
	/// The position of each type in this array is its key. Indices 0 to 13 are the BaseStoryInst
	/// subtypes, 14 is BaseStoryInst and 15 is SceneStoryInfo. GetKeyImpl's bounds and both switch
	/// statements hard-code these positions, so inserting or reordering an entry means changing all
	/// three.
	/// </summary>
	private static readonly Type[] knownTypes = new Type[]
	{
	typeof(CameraInst),
	typeof(EffectInst),
	typeof(ScreenShakeInst),
	typeof(NpcStoryInst),
	typeof(NpcDialogueInst),
	typeof(NpcTalkInst),
	typeof(NpcDisappearInst),
	typeof(NpcLocateInst),
	typeof(NpcAppearInst),
	typeof(NpcMoveInst),
	typeof(NpcActionInst),
	typeof(SoundInst),
	typeof(TipsInst),
	typeof(BlackScreenInst),
	typeof(BaseStoryInst),
	typeof(SceneStoryInfo)
	};
	/// <summary>
	/// Writes a story step by first emitting the most specific known subtype as a nested sub-item,
	/// then the three base fields. The subtype routine recurses further for NpcStoryInst, so one
	/// call can produce up to three levels of nesting. For example, an NpcMoveInst is written as
	/// field 7 containing field 6 containing field 5, which holds the move fields. Each enclosing
	/// level then appends its own fields: locate fields, then npcId/npcExtendID, then
	/// id/type/startTime here.
	/// </summary>
	private static void Write(BaseStoryInst value, ProtoWriter writer)
	{
		// Only one branch of this chain runs, and its field number (4 to 10) tells Read which
		// subtype to rebuild. These numbers must stay clear of the base fields 1 to 3 and must
		// match the numbers in Read.
		BlackScreenInst blackScreenInst = value as BlackScreenInst;
		SubItemToken token;
		if (blackScreenInst != null)
		{
			// Uses a length-delimited header plus a sub-item token so the reader can find where
			// the subtype's fields end. Passing null to StartSubItem means no instance is attached
			// to the sub-item.
			ProtoWriter.WriteFieldHeader(4, WireType.String, writer);
			token = ProtoWriter.StartSubItem(null, writer);
			TSGameStorySerializer.Write(blackScreenInst, writer);
			ProtoWriter.EndSubItem(token, writer);
		}
		else
		{
			CameraInst cameraInst = value as CameraInst;
			if (cameraInst != null)
			{
				ProtoWriter.WriteFieldHeader(5, WireType.String, writer);
				token = ProtoWriter.StartSubItem(null, writer);
				TSGameStorySerializer.Write(cameraInst, writer);
				ProtoWriter.EndSubItem(token, writer);
			}
			else
			{
				EffectInst effectInst = value as EffectInst;
				if (effectInst != null)
				{
					ProtoWriter.WriteFieldHeader(6, WireType.String, writer);
					token = ProtoWriter.StartSubItem(null, writer);
					TSGameStorySerializer.Write(effectInst, writer);
					ProtoWriter.EndSubItem(token, writer);
				}
				else
				{
					NpcStoryInst npcStoryInst = value as NpcStoryInst;
					if (npcStoryInst != null)
					{
						ProtoWriter.WriteFieldHeader(7, WireType.String, writer);
						token = ProtoWriter.StartSubItem(null, writer);
						TSGameStorySerializer.Write(npcStoryInst, writer);
						ProtoWriter.EndSubItem(token, writer);
					}
					else
					{
						ScreenShakeInst screenShakeInst = value as ScreenShakeInst;
						if (screenShakeInst != null)
						{
							ProtoWriter.WriteFieldHeader(8, WireType.String, writer);
							token = ProtoWriter.StartSubItem(null, writer);
							TSGameStorySerializer.Write(screenShakeInst, writer);
							ProtoWriter.EndSubItem(token, writer);
						}
						else
						{
							SoundInst soundInst = value as SoundInst;
							if (soundInst != null)
							{
								ProtoWriter.WriteFieldHeader(9, WireType.String, writer);
								token = ProtoWriter.StartSubItem(null, writer);
								TSGameStorySerializer.Write(soundInst, writer);
								ProtoWriter.EndSubItem(token, writer);
							}
							else
							{
								TipsInst tipsInst = value as TipsInst;
								if (tipsInst != null)
								{
									ProtoWriter.WriteFieldHeader(10, WireType.String, writer);
									token = ProtoWriter.StartSubItem(null, writer);
									TSGameStorySerializer.Write(tipsInst, writer);
									ProtoWriter.EndSubItem(token, writer);
								}
								else
								{
									// Reached when no subtype matched. An object that is exactly a
									// BaseStoryInst falls through to write only the base fields.
									// Any other class derived from BaseStoryInst, or from one of
									// its subtypes, is not listed here and throws rather than
									// being written as its nearest known base.
									if (value.GetType() != typeof(BaseStoryInst))
									{
										TypeModel.ThrowUnexpectedSubtype(typeof(BaseStoryInst), value.GetType());
									}
								}
							}
						}
					}
				}
			}
		}
		// Base fields follow the subtype sub-item. Each is skipped at its default (0, null, 0), so
		// a step with id 0, no type and startTime 0 produces only the subtype field.
		int id = value.id;
		if (id != 0)
		{
			ProtoWriter.WriteFieldHeader(1, WireType.Variant, writer);
			ProtoWriter.WriteInt32(id, writer);
		}
		// Only a null string is omitted here; an empty string is still written with a zero length.
		string type = value.type;
		if (type != null)
		{
			ProtoWriter.WriteFieldHeader(2, WireType.String, writer);
			ProtoWriter.WriteString(type, writer);
		}
		int startTime = value.startTime;
		if (startTime != 0)
		{
			ProtoWriter.WriteFieldHeader(3, WireType.Variant, writer);
			ProtoWriter.WriteInt32(startTime, writer);
		}
	}
	/// <summary>
	/// Rebuilds a story step, starting from the instance passed in or from null. When a subtype
	/// field arrives, the object is replaced by an instance of that subtype, so the returned
	/// reference can differ from the argument and callers must use the return value. The loop
	/// accepts fields in any order, even though Write always puts the subtype field first.
	/// </summary>
	private static BaseStoryInst Read(BaseStoryInst value, ProtoReader reader)
	{
		while (true)
		{
			// ReadFieldHeader returns zero or less at the end of the current sub-item or stream,
			// which ends the loop.
			int fieldNumber = reader.ReadFieldHeader();
			if (fieldNumber <= 0)
			{
				break;
			}
			if (fieldNumber == 1)
			{
				// The object is created only when a field arrives, and is registered with the
				// reader through NoteObject right after construction. This lazy pattern repeats in
				// every Read below.
				if (value == null)
				{
					value = new BaseStoryInst();
					ProtoReader.NoteObject(value, reader);
				}
				value.id = reader.ReadInt32();
				continue;
			}
			if (fieldNumber == 2)
			{
				if (value == null)
				{
					value = new BaseStoryInst();
					ProtoReader.NoteObject(value, reader);
				}
				string text = reader.ReadString();
				// A null result leaves the previous value in place instead of overwriting it; the
				// same guard appears on every string field below.
				if (text != null)
				{
					value.type = text;
				}
				continue;
			}
			if (fieldNumber == 3)
			{
				if (value == null)
				{
					value = new BaseStoryInst();
					ProtoReader.NoteObject(value, reader);
				}
				value.startTime = reader.ReadInt32();
				continue;
			}
			if (fieldNumber == 4)
			{
				// If base fields were read before the subtype field, value is a plain
				// BaseStoryInst (or another subtype). Merge carries that state into a fresh
				// BlackScreenInst so the cast on the next line succeeds and no base field is lost.
				// In the usual Write order, value is still null here and no merge happens.
				if (value != null && !(value is BlackScreenInst))
				{
					BlackScreenInst created = new BlackScreenInst();
					ProtoReader.NoteObject(created, reader);
					value = (BaseStoryInst)ProtoReader.Merge(reader, value, created);
				}
				SubItemToken token = ProtoReader.StartSubItem(reader);
				// A null value is passed through unchanged; the subtype's Read then creates the
				// BlackScreenInst itself. StartSubItem and EndSubItem confine that Read to the
				// sub-item's bytes, so its loop stops at the sub-item's end rather than at the
				// outer message's end.
				value = TSGameStorySerializer.Read((BlackScreenInst)value, reader);
				ProtoReader.EndSubItem(token, reader);
				continue;
			}
			if (fieldNumber == 5)
			{
				if (value != null && !(value is CameraInst))
				{
					CameraInst created = new CameraInst();
					ProtoReader.NoteObject(created, reader);
					value = (BaseStoryInst)ProtoReader.Merge(reader, value, created);
				}
				SubItemToken token = ProtoReader.StartSubItem(reader);
				value = TSGameStorySerializer.Read((CameraInst)value, reader);
				ProtoReader.EndSubItem(token, reader);
				continue;
			}
			if (fieldNumber == 6)
			{
				if (value != null && !(value is EffectInst))
				{
					EffectInst created = new EffectInst();
					ProtoReader.NoteObject(created, reader);
					value = (BaseStoryInst)ProtoReader.Merge(reader, value, created);
				}
				SubItemToken token = ProtoReader.StartSubItem(reader);
				value = TSGameStorySerializer.Read((EffectInst)value, reader);
				ProtoReader.EndSubItem(token, reader);
				continue;
			}
			if (fieldNumber == 7)
			{
				if (value != null && !(value is NpcStoryInst))
				{
					NpcStoryInst created = new NpcStoryInst();
					ProtoReader.NoteObject(created, reader);
					value = (BaseStoryInst)ProtoReader.Merge(reader, value, created);
				}
				SubItemToken token = ProtoReader.StartSubItem(reader);
				value = TSGameStorySerializer.Read((NpcStoryInst)value, reader);
				ProtoReader.EndSubItem(token, reader);
				continue;
			}
			if (fieldNumber == 8)
			{
				if (value != null && !(value is ScreenShakeInst))
				{
					ScreenShakeInst created = new ScreenShakeInst();
					ProtoReader.NoteObject(created, reader);
					value = (BaseStoryInst)ProtoReader.Merge(reader, value, created);
				}
				SubItemToken token = ProtoReader.StartSubItem(reader);
				value = TSGameStorySerializer.Read((ScreenShakeInst)value, reader);
				ProtoReader.EndSubItem(token, reader);
				continue;
			}
			if (fieldNumber == 9)
			{
				if (value != null && !(value is SoundInst))
				{
					SoundInst created = new SoundInst();
					ProtoReader.NoteObject(created, reader);
					value = (BaseStoryInst)ProtoReader.Merge(reader, value, created);
				}
				SubItemToken token = ProtoReader.StartSubItem(reader);
				value = TSGameStorySerializer.Read((SoundInst)value, reader);
				ProtoReader.EndSubItem(token, reader);
				continue;
			}
			if (fieldNumber == 10)
			{
				if (value != null && !(value is TipsInst))
				{
					TipsInst created = new TipsInst();
					ProtoReader.NoteObject(created, reader);
					value = (BaseStoryInst)ProtoReader.Merge(reader, value, created);
				}
				SubItemToken token = ProtoReader.StartSubItem(reader);
				value = TSGameStorySerializer.Read((TipsInst)value, reader);
				ProtoReader.EndSubItem(token, reader);
				continue;
			}
			// An unrecognised field still forces an instance into existence, then its bytes are
			// skipped and dropped, so unknown data does not survive a read-write round trip.
			if (value == null)
			{
				value = new BaseStoryInst();
				ProtoReader.NoteObject(value, reader);
			}
			reader.SkipField();
		}
		// An empty message (no fields at all) still yields a new BaseStoryInst, so this method
		// never returns null.
		if (value == null)
		{
			value = new BaseStoryInst();
			ProtoReader.NoteObject(value, reader);
		}
		return value;
	}
	/// <summary>
	/// A leaf writer: it accepts only objects whose runtime type is exactly CameraInst and throws
	/// for any derived class, because it has no subtype fields to describe one.
	/// </summary>
	private static void Write(CameraInst value, ProtoWriter writer)
	{
		if (value.GetType() != typeof(CameraInst))
		{
			TypeModel.ThrowUnexpectedSubtype(typeof(CameraInst), value.GetType());
		}
		// Floats are written as Fixed32 (four raw bytes) and only when they differ from the
		// default. An x of exactly 0f is omitted, while -0f compares equal to 0f and is omitted
		// too.
		float x = value.x;
		if (x != 0f)
		{
			ProtoWriter.WriteFieldHeader(1, WireType.Fixed32, writer);
			ProtoWriter.WriteSingle(x, writer);
		}
		float y = value.y;
		if (y != 0f)
		{
			ProtoWriter.WriteFieldHeader(2, WireType.Fixed32, writer);
			ProtoWriter.WriteSingle(y, writer);
		}
		float z = value.z;
		if (z != 0f)
		{
			ProtoWriter.WriteFieldHeader(3, WireType.Fixed32, writer);
			ProtoWriter.WriteSingle(z, writer);
		}
		// These three defaults are non-zero: a panAngle of 180, a tiltAngle of 50 or a distance of
		// 300 writes nothing. A distance of 250 writes field 6 followed by four bytes.
		float panAngle = value.panAngle;
		if (panAngle != 180f)
		{
			ProtoWriter.WriteFieldHeader(4, WireType.Fixed32, writer);
			ProtoWriter.WriteSingle(panAngle, writer);
		}
		float tiltAngle = value.tiltAngle;
		if (tiltAngle != 50f)
		{
			ProtoWriter.WriteFieldHeader(5, WireType.Fixed32, writer);
			ProtoWriter.WriteSingle(tiltAngle, writer);
		}
		float distance = value.distance;
		if (distance != 300f)
		{
			ProtoWriter.WriteFieldHeader(6, WireType.Fixed32, writer);
			ProtoWriter.WriteSingle(distance, writer);
		}
		int movieFrameTime = value.movieFrameTime;
		if (movieFrameTime != 0)
		{
			ProtoWriter.WriteFieldHeader(7, WireType.Variant, writer);
			ProtoWriter.WriteInt32(movieFrameTime, writer);
		}
		// The condition is inverted relative to most booleans here: follow is written only when
		// false. A true value is therefore never on the wire and depends on the new instance
		// already being true when read back.
		bool follow = value.follow;
		if (!follow)
		{
			ProtoWriter.WriteFieldHeader(8, WireType.Variant, writer);
			ProtoWriter.WriteBoolean(follow, writer);
		}
	}
	/// <summary>
	/// Mirrors the camera writer field for field. Values are stored exactly as read, with no range
	/// check on angles or distance.
	/// </summary>
	private static CameraInst Read(CameraInst value, ProtoReader reader)
	{
		while (true)
		{
			int fieldNumber = reader.ReadFieldHeader();
			if (fieldNumber <= 0)
			{
				break;
			}
			if (fieldNumber == 1)
			{
				if (value == null)
				{
					value = new CameraInst();
					ProtoReader.NoteObject(value, reader);
				}
				value.x = reader.ReadSingle();
				continue;
			}
			if (fieldNumber == 2)
			{
				if (value == null)
				{
					value = new CameraInst();
					ProtoReader.NoteObject(value, reader);
				}
				value.y = reader.ReadSingle();
				continue;
			}
			if (fieldNumber == 3)
			{
				if (value == null)
				{
					value = new CameraInst();
					ProtoReader.NoteObject(value, reader);
				}
				value.z = reader.ReadSingle();
				continue;
			}
			if (fieldNumber == 4)
			{
				if (value == null)
				{
					value = new CameraInst();
					ProtoReader.NoteObject(value, reader);
				}
				value.panAngle = reader.ReadSingle();
				continue;
			}
			if (fieldNumber == 5)
			{
				if (value == null)
				{
					value = new CameraInst();
					ProtoReader.NoteObject(value, reader);
				}
				value.tiltAngle = reader.ReadSingle();
				continue;
			}
			if (fieldNumber == 6)
			{
				if (value == null)
				{
					value = new CameraInst();
					ProtoReader.NoteObject(value, reader);
				}
				value.distance = reader.ReadSingle();
				continue;
			}
			if (fieldNumber == 7)
			{
				if (value == null)
				{
					value = new CameraInst();
					ProtoReader.NoteObject(value, reader);
				}
				value.movieFrameTime = reader.ReadInt32();
				continue;
			}
			if (fieldNumber == 8)
			{
				if (value == null)
				{
					value = new CameraInst();
					ProtoReader.NoteObject(value, reader);
				}
				value.follow = reader.ReadBoolean();
				continue;
			}
			// Fields numbered above 8 are skipped, so data carrying extra camera fields still
			// loads.
			if (value == null)
			{
				value = new CameraInst();
				ProtoReader.NoteObject(value, reader);
			}
			reader.SkipField();
		}
		if (value == null)
		{
			value = new CameraInst();
			ProtoReader.NoteObject(value, reader);
		}
		return value;
	}
	/// <summary>
	/// Writes an effect step as a leaf type. Fields 1 to 16 are each omitted at their own default,
	/// listed below where the default is not 0 or null.
	/// </summary>
	private static void Write(EffectInst value, ProtoWriter writer)
	{
		if (value.GetType() != typeof(EffectInst))
		{
			TypeModel.ThrowUnexpectedSubtype(typeof(EffectInst), value.GetType());
		}
		string name = value.name;
		if (name != null)
		{
			ProtoWriter.WriteFieldHeader(1, WireType.String, writer);
			ProtoWriter.WriteString(name, writer);
		}
		// effType and target default to 1, so a value of 1 is not written and a value of 0 is.
		int effType = value.effType;
		if (effType != 1)
		{
			ProtoWriter.WriteFieldHeader(2, WireType.Variant, writer);
			ProtoWriter.WriteInt32(effType, writer);
		}
		int target = value.target;
		if (target != 1)
		{
			ProtoWriter.WriteFieldHeader(3, WireType.Variant, writer);
			ProtoWriter.WriteInt32(target, writer);
		}
		int bindNpcID = value.bindNpcID;
		// The binding id defaults to -1, so -1 is omitted and any other value, including 0, is
		// written as a varint. A negative int written through WriteInt32 takes ten bytes as a
		// varint.
		if (bindNpcID != -1)
		{
			ProtoWriter.WriteFieldHeader(4, WireType.Variant, writer);
			ProtoWriter.WriteInt32(bindNpcID, writer);
		}
		int bindNpcExtendID = value.bindNpcExtendID;
		if (bindNpcExtendID != 0)
		{
			ProtoWriter.WriteFieldHeader(5, WireType.Variant, writer);
			ProtoWriter.WriteInt32(bindNpcExtendID, writer);
		}
		string bindNpcBipName = value.bindNpcBipName;
		// Unlike name, this string is skipped both when null and when empty, so an empty bind name
		// reads back as whatever the new EffectInst already holds.
		if (bindNpcBipName != null && bindNpcBipName != "")
		{
			ProtoWriter.WriteFieldHeader(6, WireType.String, writer);
			ProtoWriter.WriteString(bindNpcBipName, writer);
		}
		int delayTime = value.delayTime;
		if (delayTime != 0)
		{
			ProtoWriter.WriteFieldHeader(7, WireType.Variant, writer);
			ProtoWriter.WriteInt32(delayTime, writer);
		}
		// loop is written only when true; the reader's fresh instance supplies the false case.
		bool loop = value.loop;
		if (loop)
		{
			ProtoWriter.WriteFieldHeader(8, WireType.Variant, writer);
			ProtoWriter.WriteBoolean(loop, writer);
		}
		int loopCount = value.loopCount;
		// loopCount and scale both default to 1; a loopCount of 3 writes field 9, while a
		// loopCount of 1 writes nothing.
		if (loopCount != 1)
		{
			ProtoWriter.WriteFieldHeader(9, WireType.Variant, writer);
			ProtoWriter.WriteInt32(loopCount, writer);
		}
		float scale = value.scale;
		if (scale != 1f)
		{
			ProtoWriter.WriteFieldHeader(10, WireType.Fixed32, writer);
			ProtoWriter.WriteSingle(scale, writer);
		}
		// Position and rotation floats each default to 0f and occupy fields 11 to 16 in x, y, z,
		// rotX, rotY, rotZ order.
		float x = value.x;
		if (x != 0f)
		{
			ProtoWriter.WriteFieldHeader(11, WireType.Fixed32, writer);
			ProtoWriter.WriteSingle(x, writer);
		}
		float y = value.y;
		if (y != 0f)
		{
			ProtoWriter.WriteFieldHeader(12, WireType.Fixed32, writer);
			ProtoWriter.WriteSingle(y, writer);
		}
		float z = value.z;
		if (z != 0f)
		{
			ProtoWriter.WriteFieldHeader(13, WireType.Fixed32, writer);
			ProtoWriter.WriteSingle(z, writer);
		}
		float rotX = value.rotX;
		if (rotX != 0f)
		{
			ProtoWriter.WriteFieldHeader(14, WireType.Fixed32, writer);
			ProtoWriter.WriteSingle(rotX, writer);
		}
		float rotY = value.rotY;
		if (rotY != 0f)
		{
			ProtoWriter.WriteFieldHeader(15, WireType.Fixed32, writer);
			ProtoWriter.WriteSingle(rotY, writer);
		}
		float rotZ = value.rotZ;
		if (rotZ != 0f)
		{
			ProtoWriter.WriteFieldHeader(16, WireType.Fixed32, writer);
			ProtoWriter.WriteSingle(rotZ, writer);
		}
	}
	/// <summary>
	/// Reads the sixteen effect fields back in any order. A field that appears twice keeps the last
	/// value read.
	/// </summary>
	private static EffectInst Read(EffectInst value, ProtoReader reader)
	{
		while (true)
		{
			int fieldNumber = reader.ReadFieldHeader();
			if (fieldNumber <= 0)
			{
				break;
			}
			if (fieldNumber == 1)
			{
				if (value == null)
				{
					value = new EffectInst();
					ProtoReader.NoteObject(value, reader);
				}
				string text = reader.ReadString();
				if (text != null)
				{
					value.name = text;
				}
				continue;
			}
			if (fieldNumber == 2)
			{
				if (value == null)
				{
					value = new EffectInst();
					ProtoReader.NoteObject(value, reader);
				}
				value.effType = reader.ReadInt32();
				continue;
			}
			if (fieldNumber == 3)
			{
				if (value == null)
				{
					value = new EffectInst();
					ProtoReader.NoteObject(value, reader);
				}
				value.target = reader.ReadInt32();
				continue;
			}
			if (fieldNumber == 4)
			{
				if (value == null)
				{
					value = new EffectInst();
					ProtoReader.NoteObject(value, reader);
				}
				value.bindNpcID = reader.ReadInt32();
				continue;
			}
			if (fieldNumber == 5)
			{
				if (value == null)
				{
					value = new EffectInst();
					ProtoReader.NoteObject(value, reader);
				}
				value.bindNpcExtendID = reader.ReadInt32();
				continue;
			}
			if (fieldNumber == 6)
			{
				if (value == null)
				{
					value = new EffectInst();
					ProtoReader.NoteObject(value, reader);
				}
				// Only the exact bytes on the wire are assigned; a field missing from the stream
				// leaves bindNpcBipName untouched.
				string text = reader.ReadString();
				if (text != null)
				{
					value.bindNpcBipName = text;
				}
				continue;
			}
			if (fieldNumber == 7)
			{
				if (value == null)
				{
					value = new EffectInst();
					ProtoReader.NoteObject(value, reader);
				}
				value.delayTime = reader.ReadInt32();
				continue;
			}
			if (fieldNumber == 8)
			{
				if (value == null)
				{
					value = new EffectInst();
					ProtoReader.NoteObject(value, reader);
				}
				value.loop = reader.ReadBoolean();
				continue;
			}
			if (fieldNumber == 9)
			{
				if (value == null)
				{
					value = new EffectInst();
					ProtoReader.NoteObject(value, reader);
				}
				value.loopCount = reader.ReadInt32();
				continue;
			}
			if (fieldNumber == 10)
			{
				if (value == null)
				{
					value = new EffectInst();
					ProtoReader.NoteObject(value, reader);
				}
				value.scale = reader.ReadSingle();
				continue;
			}
			if (fieldNumber == 11)
			{
				if (value == null)
				{
					value = new EffectInst();
					ProtoReader.NoteObject(value, reader);
				}
				value.x = reader.ReadSingle();
				continue;
			}
			if (fieldNumber == 12)
			{
				if (value == null)
				{
					value = new EffectInst();
					ProtoReader.NoteObject(value, reader);
				}
				value.y = reader.ReadSingle();
				continue;
			}
			if (fieldNumber == 13)
			{
				if (value == null)
				{
					value = new EffectInst();
					ProtoReader.NoteObject(value, reader);
				}
				value.z = reader.ReadSingle();
				continue;
			}
			if (fieldNumber == 14)
			{
				if (value == null)
				{
					value = new EffectInst();
					ProtoReader.NoteObject(value, reader);
				}
				value.rotX = reader.ReadSingle();
				continue;
			}
			if (fieldNumber == 15)
			{
				if (value == null)
				{
					value = new EffectInst();
					ProtoReader.NoteObject(value, reader);
				}
				value.rotY = reader.ReadSingle();
				continue;
			}
			if (fieldNumber == 16)
			{
				if (value == null)
				{
					value = new EffectInst();
					ProtoReader.NoteObject(value, reader);
				}
				value.rotZ = reader.ReadSingle();
				continue;
			}
			if (value == null)
			{
				value = new EffectInst();
				ProtoReader.NoteObject(value, reader);
			}
			reader.SkipField();
		}
		if (value == null)
		{
			value = new EffectInst();
			ProtoReader.NoteObject(value, reader);
		}
		return value;
	}
	/// <summary>
	/// Writes a screen-shake leaf: delay defaults to 0 and intensity to 1, so the shake for an
	/// intensity of 1 with no delay is encoded as an empty sub-item.
	/// </summary>
	private static void Write(ScreenShakeInst value, ProtoWriter writer)
	{
		if (value.GetType() != typeof(ScreenShakeInst))
		{
			TypeModel.ThrowUnexpectedSubtype(typeof(ScreenShakeInst), value.GetType());
		}
		int delay = value.delay;
		if (delay != 0)
		{
			ProtoWriter.WriteFieldHeader(1, WireType.Variant, writer);
			ProtoWriter.WriteInt32(delay, writer);
		}
		int intensity = value.intensity;
		if (intensity != 1)
		{
			ProtoWriter.WriteFieldHeader(2, WireType.Variant, writer);
			ProtoWriter.WriteInt32(intensity, writer);
		}
	}
	/// <summary>
	/// Reads delay and intensity; an empty sub-item yields a new ScreenShakeInst with only its
	/// constructed values.
	/// </summary>
	private static ScreenShakeInst Read(ScreenShakeInst value, ProtoReader reader)
	{
		while (true)
		{
			int fieldNumber = reader.ReadFieldHeader();
			if (fieldNumber <= 0)
			{
				break;
			}
			if (fieldNumber == 1)
			{
				if (value == null)
				{
					value = new ScreenShakeInst();
					ProtoReader.NoteObject(value, reader);
				}
				value.delay = reader.ReadInt32();
				continue;
			}
			if (fieldNumber == 2)
			{
				if (value == null)
				{
					value = new ScreenShakeInst();
					ProtoReader.NoteObject(value, reader);
				}
				value.intensity = reader.ReadInt32();
				continue;
			}
			if (value == null)
			{
				value = new ScreenShakeInst();
				ProtoReader.NoteObject(value, reader);
			}
			reader.SkipField();
		}
		if (value == null)
		{
			value = new ScreenShakeInst();
			ProtoReader.NoteObject(value, reader);
		}
		return value;
	}
	/// <summary>
	/// Middle layer of the hierarchy: it is itself a subtype of BaseStoryInst (field 7 there) and
	/// has its own subtypes. Like the base writer, it emits the subtype sub-item first and then its
	/// own fields.
	/// </summary>
	private static void Write(NpcStoryInst value, ProtoWriter writer)
	{
		// Subtype field numbers start at 3 here because fields 1 and 2 hold npcId and npcExtendID.
		// NpcMoveInst and NpcAppearInst are not checked at this level; they are reached through
		// the NpcLocateInst branch.
		NpcActionInst npcActionInst = value as NpcActionInst;
		SubItemToken token;
		if (npcActionInst != null)
		{
			ProtoWriter.WriteFieldHeader(3, WireType.String, writer);
			token = ProtoWriter.StartSubItem(null, writer);
			TSGameStorySerializer.Write(npcActionInst, writer);
			ProtoWriter.EndSubItem(token, writer);
		}
		else
		{
			NpcDialogueInst npcDialogueInst = value as NpcDialogueInst;
			if (npcDialogueInst != null)
			{
				ProtoWriter.WriteFieldHeader(4, WireType.String, writer);
				token = ProtoWriter.StartSubItem(null, writer);
				TSGameStorySerializer.Write(npcDialogueInst, writer);
				ProtoWriter.EndSubItem(token, writer);
			}
			else
			{
				NpcDisappearInst npcDisappearInst = value as NpcDisappearInst;
				if (npcDisappearInst != null)
				{
					ProtoWriter.WriteFieldHeader(5, WireType.String, writer);
					token = ProtoWriter.StartSubItem(null, writer);
					TSGameStorySerializer.Write(npcDisappearInst, writer);
					ProtoWriter.EndSubItem(token, writer);
				}
				else
				{
					NpcLocateInst npcLocateInst = value as NpcLocateInst;
					if (npcLocateInst != null)
					{
						ProtoWriter.WriteFieldHeader(6, WireType.String, writer);
						token = ProtoWriter.StartSubItem(null, writer);
						TSGameStorySerializer.Write(npcLocateInst, writer);
						ProtoWriter.EndSubItem(token, writer);
					}
					else
					{
						NpcTalkInst npcTalkInst = value as NpcTalkInst;
						if (npcTalkInst != null)
						{
							ProtoWriter.WriteFieldHeader(7, WireType.String, writer);
							token = ProtoWriter.StartSubItem(null, writer);
							TSGameStorySerializer.Write(npcTalkInst, writer);
							ProtoWriter.EndSubItem(token, writer);
						}
						else
						{
							// Objects that are exactly NpcStoryInst pass with only their own
							// fields; any other derived class not listed above throws.
							if (value.GetType() != typeof(NpcStoryInst))
							{
								TypeModel.ThrowUnexpectedSubtype(typeof(NpcStoryInst), value.GetType());
							}
						}
					}
				}
			}
		}
		// npcId and npcExtendID are each omitted at 0.
		int npcId = value.npcId;
		if (npcId != 0)
		{
			ProtoWriter.WriteFieldHeader(1, WireType.Variant, writer);
			ProtoWriter.WriteInt32(npcId, writer);
		}
		int npcExtendID = value.npcExtendID;
		if (npcExtendID != 0)
		{
			ProtoWriter.WriteFieldHeader(2, WireType.Variant, writer);
			ProtoWriter.WriteInt32(npcExtendID, writer);
		}
	}
	/// <summary>
	/// Same upgrade pattern as the base Read, one level down. Fields 3 to 7 replace the instance
	/// with the named subtype, keeping npcId and npcExtendID already read through Merge.
	/// </summary>
	private static NpcStoryInst Read(NpcStoryInst value, ProtoReader reader)
	{
		while (true)
		{
			int fieldNumber = reader.ReadFieldHeader();
			if (fieldNumber <= 0)
			{
				break;
			}
			if (fieldNumber == 1)
			{
				if (value == null)
				{
					value = new NpcStoryInst();
					ProtoReader.NoteObject(value, reader);
				}
				value.npcId = reader.ReadInt32();
				continue;
			}
			if (fieldNumber == 2)
			{
				if (value == null)
				{
					value = new NpcStoryInst();
					ProtoReader.NoteObject(value, reader);
				}
				value.npcExtendID = reader.ReadInt32();
				continue;
			}
			if (fieldNumber == 3)
			{
				// Merge is only needed when fields 1 or 2 came before the subtype field, or when a
				// different subtype was already built. Otherwise value is null and the subtype
				// Read creates the object.
				if (value != null && !(value is NpcActionInst))
				{
					NpcActionInst created = new NpcActionInst();
					ProtoReader.NoteObject(created, reader);
					value = (NpcStoryInst)ProtoReader.Merge(reader, value, created);
				}
				SubItemToken token = ProtoReader.StartSubItem(reader);
				value = TSGameStorySerializer.Read((NpcActionInst)value, reader);
				ProtoReader.EndSubItem(token, reader);
				continue;
			}
			if (fieldNumber == 4)
			{
				if (value != null && !(value is NpcDialogueInst))
				{
					NpcDialogueInst created = new NpcDialogueInst();
					ProtoReader.NoteObject(created, reader);
					value = (NpcStoryInst)ProtoReader.Merge(reader, value, created);
				}
				SubItemToken token = ProtoReader.StartSubItem(reader);
				value = TSGameStorySerializer.Read((NpcDialogueInst)value, reader);
				ProtoReader.EndSubItem(token, reader);
				continue;
			}
			if (fieldNumber == 5)
			{
				if (value != null && !(value is NpcDisappearInst))
				{
					NpcDisappearInst created = new NpcDisappearInst();
					ProtoReader.NoteObject(created, reader);
					value = (NpcStoryInst)ProtoReader.Merge(reader, value, created);
				}
				SubItemToken token = ProtoReader.StartSubItem(reader);
				value = TSGameStorySerializer.Read((NpcDisappearInst)value, reader);
				ProtoReader.EndSubItem(token, reader);
				continue;
			}
			if (fieldNumber == 6)
			{
				if (value != null && !(value is NpcLocateInst))
				{
					NpcLocateInst created = new NpcLocateInst();
					ProtoReader.NoteObject(created, reader);
					value = (NpcStoryInst)ProtoReader.Merge(reader, value, created);
				}
				SubItemToken token = ProtoReader.StartSubItem(reader);
				value = TSGameStorySerializer.Read((NpcLocateInst)value, reader);
				ProtoReader.EndSubItem(token, reader);
				continue;
			}
			if (fieldNumber == 7)
			{
				if (value != null && !(value is NpcTalkInst))
				{
					NpcTalkInst created = new NpcTalkInst();
					ProtoReader.NoteObject(created, reader);
					value = (NpcStoryInst)ProtoReader.Merge(reader, value, created);
				}
				SubItemToken token = ProtoReader.StartSubItem(reader);
				value = TSGameStorySerializer.Read((NpcTalkInst)value, reader);
				ProtoReader.EndSubItem(token, reader);
				continue;
			}
			// Unknown field numbers here include 8 and above, as well as numbers such as 0 that
			// ReadFieldHeader would already have treated as the end.
			if (value == null)
			{
				value = new NpcStoryInst();
				ProtoReader.NoteObject(value, reader);
			}
			reader.SkipField();
		}
		if (value == null)
		{
			value = new NpcStoryInst();
			ProtoReader.NoteObject(value, reader);
		}
		return value;
	}
	/// <summary>
	/// Writes a dialogue leaf: msg is omitted only when null, time and avatarPos at 0, and
	/// expression at its default of 1.
	/// </summary>
	private static void Write(NpcDialogueInst value, ProtoWriter writer)
	{
		if (value.GetType() != typeof(NpcDialogueInst))
		{
			TypeModel.ThrowUnexpectedSubtype(typeof(NpcDialogueInst), value.GetType());
		}
		string msg = value.msg;
		if (msg != null)
		{
			ProtoWriter.WriteFieldHeader(1, WireType.String, writer);
			ProtoWriter.WriteString(msg, writer);
		}
		float time = value.time;
		if (time != 0f)
		{
			ProtoWriter.WriteFieldHeader(2, WireType.Fixed32, writer);
			ProtoWriter.WriteSingle(time, writer);
		}
		int avatarPos = value.avatarPos;
		if (avatarPos != 0)
		{
			ProtoWriter.WriteFieldHeader(3, WireType.Variant, writer);
			ProtoWriter.WriteInt32(avatarPos, writer);
		}
		int expression = value.expression;
		if (expression != 1)
		{
			ProtoWriter.WriteFieldHeader(4, WireType.Variant, writer);
			ProtoWriter.WriteInt32(expression, writer);
		}
	}
	/// <summary>
	/// Reads the four dialogue fields; any others are skipped.
	/// </summary>
	private static NpcDialogueInst Read(NpcDialogueInst value, ProtoReader reader)
	{
		while (true)
		{
			int fieldNumber = reader.ReadFieldHeader();
			if (fieldNumber <= 0)
			{
				break;
			}
			if (fieldNumber == 1)
			{
				if (value == null)
				{
					value = new NpcDialogueInst();
					ProtoReader.NoteObject(value, reader);
				}
				string text = reader.ReadString();
				if (text != null)
				{
					value.msg = text;
				}
				continue;
			}
			if (fieldNumber == 2)
			{
				if (value == null)
				{
					value = new NpcDialogueInst();
					ProtoReader.NoteObject(value, reader);
				}
				value.time = reader.ReadSingle();
				continue;
			}
			if (fieldNumber == 3)
			{
				if (value == null)
				{
					value = new NpcDialogueInst();
					ProtoReader.NoteObject(value, reader);
				}
				value.avatarPos = reader.ReadInt32();
				continue;
			}
			if (fieldNumber == 4)
			{
				if (value == null)
				{
					value = new NpcDialogueInst();
					ProtoReader.NoteObject(value, reader);
				}
				value.expression = reader.ReadInt32();
				continue;
			}
			if (value == null)
			{
				value = new NpcDialogueInst();
				ProtoReader.NoteObject(value, reader);
			}
			reader.SkipField();
		}
		if (value == null)
		{
			value = new NpcDialogueInst();
			ProtoReader.NoteObject(value, reader);
		}
		return value;
	}
	/// <summary>
	/// Writes a talk leaf whose only field is msg, omitted when null.
	/// </summary>
	private static void Write(NpcTalkInst value, ProtoWriter writer)
	{
		if (value.GetType() != typeof(NpcTalkInst))
		{
			TypeModel.ThrowUnexpectedSubtype(typeof(NpcTalkInst), value.GetType());
		}
		string msg = value.msg;
		if (msg != null)
		{
			ProtoWriter.WriteFieldHeader(1, WireType.String, writer);
			ProtoWriter.WriteString(msg, writer);
		}
	}
	/// <summary>
	/// Reads field 1 into msg and skips anything else.
	/// </summary>
	private static NpcTalkInst Read(NpcTalkInst value, ProtoReader reader)
	{
		while (true)
		{
			int fieldNumber = reader.ReadFieldHeader();
			if (fieldNumber <= 0)
			{
				break;
			}
			if (fieldNumber == 1)
			{
				if (value == null)
				{
					value = new NpcTalkInst();
					ProtoReader.NoteObject(value, reader);
				}
				string text = reader.ReadString();
				if (text != null)
				{
					value.msg = text;
				}
				continue;
			}
			if (value == null)
			{
				value = new NpcTalkInst();
				ProtoReader.NoteObject(value, reader);
			}
			reader.SkipField();
		}
		if (value == null)
		{
			value = new NpcTalkInst();
			ProtoReader.NoteObject(value, reader);
		}
		return value;
	}
	/// <summary>
	/// Has no fields of its own, so the only work is the exact-type check. The step's data lives
	/// entirely in the enclosing NpcStoryInst and BaseStoryInst levels.
	/// </summary>
	private static void Write(NpcDisappearInst value, ProtoWriter writer)
	{
		if (value.GetType() != typeof(NpcDisappearInst))
		{
			TypeModel.ThrowUnexpectedSubtype(typeof(NpcDisappearInst), value.GetType());
		}
	}
	/// <summary>
	/// Every field is skipped, but the first one still triggers creation. An empty sub-item
	/// produces a new NpcDisappearInst through the check after the loop.
	/// </summary>
	private static NpcDisappearInst Read(NpcDisappearInst value, ProtoReader reader)
	{
		while (true)
		{
			int fieldNumber = reader.ReadFieldHeader();
			if (fieldNumber <= 0)
			{
				break;
			}
			if (value == null)
			{
				value = new NpcDisappearInst();
				ProtoReader.NoteObject(value, reader);
			}
			reader.SkipField();
		}
		if (value == null)
		{
			value = new NpcDisappearInst();
			ProtoReader.NoteObject(value, reader);
		}
		return value;
	}
	/// <summary>
	/// Third level of the hierarchy, nested as field 6 inside NpcStoryInst. Its subtypes use fields
	/// 5 and 6 because 1 to 4 are this type's own coordinates.
	/// </summary>
	private static void Write(NpcLocateInst value, ProtoWriter writer)
	{
		NpcMoveInst npcMoveInst = value as NpcMoveInst;
		SubItemToken token;
		if (npcMoveInst != null)
		{
			ProtoWriter.WriteFieldHeader(5, WireType.String, writer);
			token = ProtoWriter.StartSubItem(null, writer);
			TSGameStorySerializer.Write(npcMoveInst, writer);
			ProtoWriter.EndSubItem(token, writer);
		}
		else
		{
			NpcAppearInst npcAppearInst = value as NpcAppearInst;
			if (npcAppearInst != null)
			{
				ProtoWriter.WriteFieldHeader(6, WireType.String, writer);
				token = ProtoWriter.StartSubItem(null, writer);
				TSGameStorySerializer.Write(npcAppearInst, writer);
				ProtoWriter.EndSubItem(token, writer);
			}
			else
			{
				// Exactly NpcLocateInst writes only position and rotation; other derived classes
				// throw.
				if (value.GetType() != typeof(NpcLocateInst))
				{
					TypeModel.ThrowUnexpectedSubtype(typeof(NpcLocateInst), value.GetType());
				}
			}
		}
		// x, y, z and rotateY are Fixed32 floats omitted at 0f.
		float x = value.x;
		if (x != 0f)
		{
			ProtoWriter.WriteFieldHeader(1, WireType.Fixed32, writer);
			ProtoWriter.WriteSingle(x, writer);
		}
		float y = value.y;
		if (y != 0f)
		{
			ProtoWriter.WriteFieldHeader(2, WireType.Fixed32, writer);
			ProtoWriter.WriteSingle(y, writer);
		}
		float z = value.z;
		if (z != 0f)
		{
			ProtoWriter.WriteFieldHeader(3, WireType.Fixed32, writer);
			ProtoWriter.WriteSingle(z, writer);
		}
		float rotateY = value.rotateY;
		if (rotateY != 0f)
		{
			ProtoWriter.WriteFieldHeader(4, WireType.Fixed32, writer);
			ProtoWriter.WriteSingle(rotateY, writer);
		}
	}
	/// <summary>
	/// Reads coordinates and handles the two subtype fields. A coordinate field read before a
	/// subtype field ends up on the merged subtype instance.
	/// </summary>
	private static NpcLocateInst Read(NpcLocateInst value, ProtoReader reader)
	{
		while (true)
		{
			int fieldNumber = reader.ReadFieldHeader();
			if (fieldNumber <= 0)
			{
				break;
			}
			if (fieldNumber == 1)
			{
				if (value == null)
				{
					value = new NpcLocateInst();
					ProtoReader.NoteObject(value, reader);
				}
				value.x = reader.ReadSingle();
				continue;
			}
			if (fieldNumber == 2)
			{
				if (value == null)
				{
					value = new NpcLocateInst();
					ProtoReader.NoteObject(value, reader);
				}
				value.y = reader.ReadSingle();
				continue;
			}
			if (fieldNumber == 3)
			{
				if (value == null)
				{
					value = new NpcLocateInst();
					ProtoReader.NoteObject(value, reader);
				}
				value.z = reader.ReadSingle();
				continue;
			}
			if (fieldNumber == 4)
			{
				if (value == null)
				{
					value = new NpcLocateInst();
					ProtoReader.NoteObject(value, reader);
				}
				value.rotateY = reader.ReadSingle();
				continue;
			}
			if (fieldNumber == 5)
			{
				// Same Merge upgrade as the outer layers. After this, the returned object may be
				// an NpcMoveInst even though the caller passed an NpcLocateInst or null.
				if (value != null && !(value is NpcMoveInst))
				{
					NpcMoveInst created = new NpcMoveInst();
					ProtoReader.NoteObject(created, reader);
					value = (NpcLocateInst)ProtoReader.Merge(reader, value, created);
				}
				SubItemToken token = ProtoReader.StartSubItem(reader);
				value = TSGameStorySerializer.Read((NpcMoveInst)value, reader);
				ProtoReader.EndSubItem(token, reader);
				continue;
			}
			if (fieldNumber == 6)
			{
				if (value != null && !(value is NpcAppearInst))
				{
					NpcAppearInst created = new NpcAppearInst();
					ProtoReader.NoteObject(created, reader);
					value = (NpcLocateInst)ProtoReader.Merge(reader, value, created);
				}
				SubItemToken token = ProtoReader.StartSubItem(reader);
				value = TSGameStorySerializer.Read((NpcAppearInst)value, reader);
				ProtoReader.EndSubItem(token, reader);
				continue;
			}
			if (value == null)
			{
				value = new NpcLocateInst();
				ProtoReader.NoteObject(value, reader);
			}
			reader.SkipField();
		}
		if (value == null)
		{
			value = new NpcLocateInst();
			ProtoReader.NoteObject(value, reader);
		}
		return value;
	}
	/// <summary>
	/// Writes an appear leaf. defaultAnimatioin is skipped when null or empty, and scale is skipped
	/// at 1.
	/// </summary>
	private static void Write(NpcAppearInst value, ProtoWriter writer)
	{
		if (value.GetType() != typeof(NpcAppearInst))
		{
			TypeModel.ThrowUnexpectedSubtype(typeof(NpcAppearInst), value.GetType());
		}
		string defaultAnimatioin = value.defaultAnimatioin;
		if (defaultAnimatioin != null && defaultAnimatioin != "")
		{
			ProtoWriter.WriteFieldHeader(1, WireType.String, writer);
			ProtoWriter.WriteString(defaultAnimatioin, writer);
		}
		float scale = value.scale;
		if (scale != 1f)
		{
			ProtoWriter.WriteFieldHeader(2, WireType.Fixed32, writer);
			ProtoWriter.WriteSingle(scale, writer);
		}
		// Written only when false, so true is the value left to the new instance on read.
		bool isCloseTerrain = value.isCloseTerrain;
		if (!isCloseTerrain)
		{
			ProtoWriter.WriteFieldHeader(3, WireType.Variant, writer);
			ProtoWriter.WriteBoolean(isCloseTerrain, writer);
		}
	}
	/// <summary>
	/// Reads the three appear fields. ReadBoolean on field 3 restores the false case that Write
	/// emits.
	/// </summary>
	private static NpcAppearInst Read(NpcAppearInst value, ProtoReader reader)
	{
		while (true)
		{
			int fieldNumber = reader.ReadFieldHeader();
			if (fieldNumber <= 0)
			{
				break;
			}
			if (fieldNumber == 1)
			{
				if (value == null)
				{
					value = new NpcAppearInst();
					ProtoReader.NoteObject(value, reader);
				}
				string text = reader.ReadString();
				if (text != null)
				{
					value.defaultAnimatioin = text;
				}
				continue;
			}
			if (fieldNumber == 2)
			{
				if (value == null)
				{
					value = new NpcAppearInst();
					ProtoReader.NoteObject(value, reader);
				}
				value.scale = reader.ReadSingle();
				continue;
			}
			if (fieldNumber == 3)
			{
				if (value == null)
				{
					value = new NpcAppearInst();
					ProtoReader.NoteObject(value, reader);
				}
				value.isCloseTerrain = reader.ReadBoolean();
				continue;
			}
			if (value == null)
			{
				value = new NpcAppearInst();
				ProtoReader.NoteObject(value, reader);
			}
			reader.SkipField();
		}
		if (value == null)
		{
			value = new NpcAppearInst();
			ProtoReader.NoteObject(value, reader);
		}
		return value;
	}
	/// <summary>
	/// Writes a move leaf: moveSpeed and moveActionType are omitted at 0.
	/// </summary>
	private static void Write(NpcMoveInst value, ProtoWriter writer)
	{
		if (value.GetType() != typeof(NpcMoveInst))
		{
			TypeModel.ThrowUnexpectedSubtype(typeof(NpcMoveInst), value.GetType());
		}
		int moveSpeed = value.moveSpeed;
		if (moveSpeed != 0)
		{
			ProtoWriter.WriteFieldHeader(1, WireType.Variant, writer);
			ProtoWriter.WriteInt32(moveSpeed, writer);
		}
		// Like isCloseTerrain, this flag reaches the wire only when false.
		bool isCloseToTerrain = value.isCloseToTerrain;
		if (!isCloseToTerrain)
		{
			ProtoWriter.WriteFieldHeader(2, WireType.Variant, writer);
			ProtoWriter.WriteBoolean(isCloseToTerrain, writer);
		}
		int moveActionType = value.moveActionType;
		if (moveActionType != 0)
		{
			ProtoWriter.WriteFieldHeader(3, WireType.Variant, writer);
			ProtoWriter.WriteInt32(moveActionType, writer);
		}
	}
	/// <summary>
	/// Reads the three move fields and skips any others.
	/// </summary>
	private static NpcMoveInst Read(NpcMoveInst value, ProtoReader reader)
	{
		while (true)
		{
			int fieldNumber = reader.ReadFieldHeader();
			if (fieldNumber <= 0)
			{
				break;
			}
			if (fieldNumber == 1)
			{
				if (value == null)
				{
					value = new NpcMoveInst();
					ProtoReader.NoteObject(value, reader);
				}
				value.moveSpeed = reader.ReadInt32();
				continue;
			}
			if (fieldNumber == 2)
			{
				if (value == null)
				{
					value = new NpcMoveInst();
					ProtoReader.NoteObject(value, reader);
				}
				value.isCloseToTerrain = reader.ReadBoolean();
				continue;
			}
			if (fieldNumber == 3)
			{
				if (value == null)
				{
					value = new NpcMoveInst();
					ProtoReader.NoteObject(value, reader);
				}
				value.moveActionType = reader.ReadInt32();
				continue;
			}
			if (value == null)
			{
				value = new NpcMoveInst();
				ProtoReader.NoteObject(value, reader);
			}
			reader.SkipField();
		}
		if (value == null)
		{
			value = new NpcMoveInst();
			ProtoReader.NoteObject(value, reader);
		}
		return value;
	}
	/// <summary>
	/// Writes an action leaf: action is omitted when null, and delay is omitted at 0.
	/// </summary>
	private static void Write(NpcActionInst value, ProtoWriter writer)
	{
		if (value.GetType() != typeof(NpcActionInst))
		{
			TypeModel.ThrowUnexpectedSubtype(typeof(NpcActionInst), value.GetType());
		}
		string action = value.action;
		if (action != null)
		{
			ProtoWriter.WriteFieldHeader(1, WireType.String, writer);
			ProtoWriter.WriteString(action, writer);
		}
		int delay = value.delay;
		if (delay != 0)
		{
			ProtoWriter.WriteFieldHeader(2, WireType.Variant, writer);
			ProtoWriter.WriteInt32(delay, writer);
		}
	}
	/// <summary>
	/// Reads action and delay back; a null string read leaves action unchanged.
	/// </summary>
	private static NpcActionInst Read(NpcActionInst value, ProtoReader reader)
	{
		while (true)
		{
			int fieldNumber = reader.ReadFieldHeader();
			if (fieldNumber <= 0)
			{
				break;
			}
			if (fieldNumber == 1)
			{
				if (value == null)
				{
					value = new NpcActionInst();
					ProtoReader.NoteObject(value, reader);
				}
				string text = reader.ReadString();
				if (text != null)
				{
					value.action = text;
				}
				continue;
			}
			if (fieldNumber == 2)
			{
				if (value == null)
				{
					value = new NpcActionInst();
					ProtoReader.NoteObject(value, reader);
				}
				value.delay = reader.ReadInt32();
				continue;
			}
			if (value == null)
			{
				value = new NpcActionInst();
				ProtoReader.NoteObject(value, reader);
			}
			reader.SkipField();
		}
		if (value == null)
		{
			value = new NpcActionInst();
			ProtoReader.NoteObject(value, reader);
		}
		return value;
	}
	/// <summary>
	/// Writes a sound leaf with seven fields, each compared against its own default before writing.
	/// </summary>
	private static void Write(SoundInst value, ProtoWriter writer)
	{
		if (value.GetType() != typeof(SoundInst))
		{
			TypeModel.ThrowUnexpectedSubtype(typeof(SoundInst), value.GetType());
		}
		int soundType = value.soundType;
		if (soundType != 0)
		{
			ProtoWriter.WriteFieldHeader(1, WireType.Variant, writer);
			ProtoWriter.WriteInt32(soundType, writer);
		}
		string sound = value.sound;
		if (sound != null)
		{
			ProtoWriter.WriteFieldHeader(2, WireType.String, writer);
			ProtoWriter.WriteString(sound, writer);
		}
		// volume defaults to 100 and the two fade times default to 1, so a sound at volume 100
		// with one-unit fades writes none of those three fields.
		float volume = value.volume;
		if (volume != 100f)
		{
			ProtoWriter.WriteFieldHeader(3, WireType.Fixed32, writer);
			ProtoWriter.WriteSingle(volume, writer);
		}
		float stayTime = value.stayTime;
		if (stayTime != 0f)
		{
			ProtoWriter.WriteFieldHeader(4, WireType.Fixed32, writer);
			ProtoWriter.WriteSingle(stayTime, writer);
		}
		float fadeInTime = value.fadeInTime;
		if (fadeInTime != 1f)
		{
			ProtoWriter.WriteFieldHeader(5, WireType.Fixed32, writer);
			ProtoWriter.WriteSingle(fadeInTime, writer);
		}
		float fadeOutTime = value.fadeOutTime;
		if (fadeOutTime != 1f)
		{
			ProtoWriter.WriteFieldHeader(6, WireType.Fixed32, writer);
			ProtoWriter.WriteSingle(fadeOutTime, writer);
		}
		// isLoop is written only when true.
		bool isLoop = value.isLoop;
		if (isLoop)
		{
			ProtoWriter.WriteFieldHeader(7, WireType.Variant, writer);
			ProtoWriter.WriteBoolean(isLoop, writer);
		}
	}
	/// <summary>
	/// Reads the seven sound fields; field 3 is read as a float to match the Fixed32 write.
	/// </summary>
	private static SoundInst Read(SoundInst value, ProtoReader reader)
	{
		while (true)
		{
			int fieldNumber = reader.ReadFieldHeader();
			if (fieldNumber <= 0)
			{
				break;
			}
			if (fieldNumber == 1)
			{
				if (value == null)
				{
					value = new SoundInst();
					ProtoReader.NoteObject(value, reader);
				}
				value.soundType = reader.ReadInt32();
				continue;
			}
			if (fieldNumber == 2)
			{
				if (value == null)
				{
					value = new SoundInst();
					ProtoReader.NoteObject(value, reader);
				}
				string text = reader.ReadString();
				if (text != null)
				{
					value.sound = text;
				}
				continue;
			}
			if (fieldNumber == 3)
			{
				if (value == null)
				{
					value = new SoundInst();
					ProtoReader.NoteObject(value, reader);
				}
				value.volume = reader.ReadSingle();
				continue;
			}
			if (fieldNumber == 4)
			{
				if (value == null)
				{
					value = new SoundInst();
					ProtoReader.NoteObject(value, reader);
				}
				value.stayTime = reader.ReadSingle();
				continue;
			}
			if (fieldNumber == 5)
			{
				if (value == null)
				{
					value = new SoundInst();
					ProtoReader.NoteObject(value, reader);
				}
				value.fadeInTime = reader.ReadSingle();
				continue;
			}
			if (fieldNumber == 6)
			{
				if (value == null)
				{
					value = new SoundInst();
					ProtoReader.NoteObject(value, reader);
				}
				value.fadeOutTime = reader.ReadSingle();
				continue;
			}
			if (fieldNumber == 7)
			{
				if (value == null)
				{
					value = new SoundInst();
					ProtoReader.NoteObject(value, reader);
				}
				value.isLoop = reader.ReadBoolean();
				continue;
			}
			if (value == null)
			{
				value = new SoundInst();
				ProtoReader.NoteObject(value, reader);
			}
			reader.SkipField();
		}
		if (value == null)
		{
			value = new SoundInst();
			ProtoReader.NoteObject(value, reader);
		}
		return value;
	}
	/// <summary>
	/// Writes a tips leaf with title and msg, each omitted only when null.
	/// </summary>
	private static void Write(TipsInst value, ProtoWriter writer)
	{
		if (value.GetType() != typeof(TipsInst))
		{
			TypeModel.ThrowUnexpectedSubtype(typeof(TipsInst), value.GetType());
		}
		string title = value.title;
		if (title != null)
		{
			ProtoWriter.WriteFieldHeader(1, WireType.String, writer);
			ProtoWriter.WriteString(title, writer);
		}
		string msg = value.msg;
		if (msg != null)
		{
			ProtoWriter.WriteFieldHeader(2, WireType.String, writer);
			ProtoWriter.WriteString(msg, writer);
		}
	}
	/// <summary>
	/// Reads title and msg, skipping anything else.
	/// </summary>
	private static TipsInst Read(TipsInst value, ProtoReader reader)
	{
		while (true)
		{
			int fieldNumber = reader.ReadFieldHeader();
			if (fieldNumber <= 0)
			{
				break;
			}
			if (fieldNumber == 1)
			{
				if (value == null)
				{
					value = new TipsInst();
					ProtoReader.NoteObject(value, reader);
				}
				string text = reader.ReadString();
				if (text != null)
				{
					value.title = text;
				}
				continue;
			}
			if (fieldNumber == 2)
			{
				if (value == null)
				{
					value = new TipsInst();
					ProtoReader.NoteObject(value, reader);
				}
				string text = reader.ReadString();
				if (text != null)
				{
					value.msg = text;
				}
				continue;
			}
			if (value == null)
			{
				value = new TipsInst();
				ProtoReader.NoteObject(value, reader);
			}
			reader.SkipField();
		}
		if (value == null)
		{
			value = new TipsInst();
			ProtoReader.NoteObject(value, reader);
		}
		return value;
	}
	/// <summary>
	/// Writes a black-screen leaf: inTime and the out time default to 2, stayTime to 0, color to 0
	/// and alpha to 1.
	/// </summary>
	private static void Write(BlackScreenInst value, ProtoWriter writer)
	{
		if (value.GetType() != typeof(BlackScreenInst))
		{
			TypeModel.ThrowUnexpectedSubtype(typeof(BlackScreenInst), value.GetType());
		}
		int inTime = value.inTime;
		if (inTime != 2)
		{
			ProtoWriter.WriteFieldHeader(1, WireType.Variant, writer);
			ProtoWriter.WriteInt32(inTime, writer);
		}
		int stayTime = value.stayTime;
		if (stayTime != 0)
		{
			ProtoWriter.WriteFieldHeader(2, WireType.Variant, writer);
			ProtoWriter.WriteInt32(stayTime, writer);
		}
		// The field is named outTIme on the class, and this local copies it under the spelling
		// outTime.
		int outTime = value.outTIme;
		if (outTime != 2)
		{
			ProtoWriter.WriteFieldHeader(3, WireType.Variant, writer);
			ProtoWriter.WriteInt32(outTime, writer);
		}
		// color is an unsigned 32-bit value written as a varint. A colour with its top byte set
		// takes five varint bytes rather than the four a Fixed32 would use.
		uint color = value.color;
		if (color != 0u)
		{
			ProtoWriter.WriteFieldHeader(4, WireType.Variant, writer);
			ProtoWriter.WriteUInt32(color, writer);
		}
		float alpha = value.alpha;
		if (alpha != 1f)
		{
			ProtoWriter.WriteFieldHeader(5, WireType.Fixed32, writer);
			ProtoWriter.WriteSingle(alpha, writer);
		}
		string msg = value.msg;
		if (msg != null)
		{
			ProtoWriter.WriteFieldHeader(6, WireType.String, writer);
			ProtoWriter.WriteString(msg, writer);
		}
	}
	/// <summary>
	/// Reads the six black-screen fields. Field 4 goes through ReadUInt32 so large colour values
	/// keep their sign-free meaning.
	/// </summary>
	private static BlackScreenInst Read(BlackScreenInst value, ProtoReader reader)
	{
		while (true)
		{
			int fieldNumber = reader.ReadFieldHeader();
			if (fieldNumber <= 0)
			{
				break;
			}
			if (fieldNumber == 1)
			{
				if (value == null)
				{
					value = new BlackScreenInst();
					ProtoReader.NoteObject(value, reader);
				}
				value.inTime = reader.ReadInt32();
				continue;
			}
			if (fieldNumber == 2)
			{
				if (value == null)
				{
					value = new BlackScreenInst();
					ProtoReader.NoteObject(value, reader);
				}
				value.stayTime = reader.ReadInt32();
				continue;
			}
			if (fieldNumber == 3)
			{
				if (value == null)
				{
					value = new BlackScreenInst();
					ProtoReader.NoteObject(value, reader);
				}
				value.outTIme = reader.ReadInt32();
				continue;
			}
			if (fieldNumber == 4)
			{
				if (value == null)
				{
					value = new BlackScreenInst();
					ProtoReader.NoteObject(value, reader);
				}
				value.color = reader.ReadUInt32();
				continue;
			}
			if (fieldNumber == 5)
			{
				if (value == null)
				{
					value = new BlackScreenInst();
					ProtoReader.NoteObject(value, reader);
				}
				value.alpha = reader.ReadSingle();
				continue;
			}
			if (fieldNumber == 6)
			{
				if (value == null)
				{
					value = new BlackScreenInst();
					ProtoReader.NoteObject(value, reader);
				}
				string text = reader.ReadString();
				if (text != null)
				{
					value.msg = text;
				}
				continue;
			}
			if (value == null)
			{
				value = new BlackScreenInst();
				ProtoReader.NoteObject(value, reader);
			}
			reader.SkipField();
		}
		if (value == null)
		{
			value = new BlackScreenInst();
			ProtoReader.NoteObject(value, reader);
		}
		return value;
	}
	/// <summary>
	/// Writes the top-level scene record: three integer fields, the repeated story steps and two
	/// flags. It is the only writer that loops over a collection.
	/// </summary>
	private static void Write(SceneStoryInfo value, ProtoWriter writer)
	{
		if (value.GetType() != typeof(SceneStoryInfo))
		{
			TypeModel.ThrowUnexpectedSubtype(typeof(SceneStoryInfo), value.GetType());
		}
		int id = value.id;
		if (id != 0)
		{
			ProtoWriter.WriteFieldHeader(1, WireType.Variant, writer);
			ProtoWriter.WriteInt32(id, writer);
		}
		int sceneId = value.sceneId;
		if (sceneId != 0)
		{
			ProtoWriter.WriteFieldHeader(2, WireType.Variant, writer);
			ProtoWriter.WriteInt32(sceneId, writer);
		}
		int totalTime = value.totalTime;
		if (totalTime != 0)
		{
			ProtoWriter.WriteFieldHeader(3, WireType.Variant, writer);
			ProtoWriter.WriteInt32(totalTime, writer);
		}
		// A null list writes nothing, and an empty list also writes nothing. On read, the two
		// cases are indistinguishable: the list stays as the new SceneStoryInfo holds it.
		List<BaseStoryInst> insts = value.insts;
		if (insts != null)
		{
			foreach (BaseStoryInst current in insts)
			{
				ProtoWriter.WriteFieldHeader(4, WireType.String, writer);
				// Each element becomes its own field-4 sub-item, so a list of three steps writes
				// three field-4 headers in list order. The element itself is handed to
				// StartSubItem, unlike the inheritance sub-items.
				SubItemToken token = ProtoWriter.StartSubItem(current, writer);
				// Goes through the BaseStoryInst writer so that each step's subtype chain is
				// written before its base fields.
				TSGameStorySerializer.Write(current, writer);
				ProtoWriter.EndSubItem(token, writer);
			}
		}
		// Both flags are written only when true.
		bool isOverPassWeather = value.isOverPassWeather;
		if (isOverPassWeather)
		{
			ProtoWriter.WriteFieldHeader(5, WireType.Variant, writer);
			ProtoWriter.WriteBoolean(isOverPassWeather, writer);
		}
		bool movieMode = value.movieMode;
		if (movieMode)
		{
			ProtoWriter.WriteFieldHeader(6, WireType.Variant, writer);
			ProtoWriter.WriteBoolean(movieMode, writer);
		}
	}
	/// <summary>
	/// Rebuilds the scene record. Repeated field 4 is appended to the existing list rather than
	/// replacing it, so reading into an instance that already has steps keeps those steps in front
	/// of the new ones.
	/// </summary>
	private static SceneStoryInfo Read(SceneStoryInfo value, ProtoReader reader)
	{
		while (true)
		{
			int fieldNumber = reader.ReadFieldHeader();
			if (fieldNumber <= 0)
			{
				break;
			}
			if (fieldNumber == 1)
			{
				if (value == null)
				{
					value = new SceneStoryInfo();
					ProtoReader.NoteObject(value, reader);
				}
				value.id = reader.ReadInt32();
				continue;
			}
			if (fieldNumber == 2)
			{
				if (value == null)
				{
					value = new SceneStoryInfo();
					ProtoReader.NoteObject(value, reader);
				}
				value.sceneId = reader.ReadInt32();
				continue;
			}
			if (fieldNumber == 3)
			{
				if (value == null)
				{
					value = new SceneStoryInfo();
					ProtoReader.NoteObject(value, reader);
				}
				value.totalTime = reader.ReadInt32();
				continue;
			}
			if (fieldNumber == 4)
			{
				if (value == null)
				{
					value = new SceneStoryInfo();
					ProtoReader.NoteObject(value, reader);
				}
				// original remembers the list reference so the property is set only when a new
				// list had to be created.
				List<BaseStoryInst> list = value.insts;
				List<BaseStoryInst> original = list;
				if (list == null)
				{
					list = new List<BaseStoryInst>();
				}
				// Reads one step per iteration and continues while the next header is again field
				// 4. TryReadFieldHeader consumes the header only on a match. For example, three
				// consecutive field-4 items are read in one pass. If field 5 sits between them,
				// the branch is entered twice and the second pass appends to the same list.
				do
				{
					SubItemToken token = ProtoReader.StartSubItem(reader);
					// Each step starts from null, so every element is a new object whose concrete
					// type is decided by the subtype field inside it.
					BaseStoryInst item = TSGameStorySerializer.Read((BaseStoryInst)null, reader);
					ProtoReader.EndSubItem(token, reader);
					list.Add(item);
				}
				while (reader.TryReadFieldHeader(fieldNumber));
				// Assigning only when a new list was made keeps an existing list instance in place
				// and avoids a needless property write.
				if (original != list)
				{
					value.insts = list;
				}
				continue;
			}
			if (fieldNumber == 5)
			{
				if (value == null)
				{
					value = new SceneStoryInfo();
					ProtoReader.NoteObject(value, reader);
				}
				value.isOverPassWeather = reader.ReadBoolean();
				continue;
			}
			if (fieldNumber == 6)
			{
				if (value == null)
				{
					value = new SceneStoryInfo();
					ProtoReader.NoteObject(value, reader);
				}
				value.movieMode = reader.ReadBoolean();
				continue;
			}
			if (value == null)
			{
				value = new SceneStoryInfo();
				ProtoReader.NoteObject(value, reader);
			}
			reader.SkipField();
		}
		if (value == null)
		{
			value = new SceneStoryInfo();
			ProtoReader.NoteObject(value, reader);
		}
		return value;
	}
	/// <summary>
	/// Maps a type to its key. Every BaseStoryInst subtype (indices 0 to 13) is folded onto 14, the
	/// BaseStoryInst key, so a step is always serialized from the base downward and its subtype
	/// header is written. For example, typeof(NpcMoveInst) is at index 9 and returns 14,
	/// typeof(SceneStoryInfo) returns 15, and a type not in the array returns -1.
	/// </summary>
	protected override int GetKeyImpl(Type type)
	{
		int index = Array.IndexOf<Type>(TSGameStorySerializer.knownTypes, type);
		// The upper bound 13 is the index just before BaseStoryInst; it must move if types are
		// added to or removed from the array.
		if (index >= 0 && index <= 13)
		{
			return 14;
		}
		return index;
	}
	/// <summary>
	/// Dispatches a key to the matching writer by casting value to that key's type. A key outside 0
	/// to 15 writes nothing and raises no error.
	/// </summary>
	protected override void Serialize(int key, object value, ProtoWriter writer)
	{
		if (key < 14)
		{
			switch (key)
			{
			case 0:
				TSGameStorySerializer.Write((CameraInst)value, writer);
				return;
			case 1:
				TSGameStorySerializer.Write((EffectInst)value, writer);
				return;
			case 2:
				TSGameStorySerializer.Write((ScreenShakeInst)value, writer);
				return;
			case 3:
				TSGameStorySerializer.Write((NpcStoryInst)value, writer);
				return;
			case 4:
				TSGameStorySerializer.Write((NpcDialogueInst)value, writer);
				return;
			case 5:
				TSGameStorySerializer.Write((NpcTalkInst)value, writer);
				return;
			case 6:
				TSGameStorySerializer.Write((NpcDisappearInst)value, writer);
				return;
			case 7:
				TSGameStorySerializer.Write((NpcLocateInst)value, writer);
				return;
			case 8:
				TSGameStorySerializer.Write((NpcAppearInst)value, writer);
				return;
			case 9:
				TSGameStorySerializer.Write((NpcMoveInst)value, writer);
				return;
			case 10:
				TSGameStorySerializer.Write((NpcActionInst)value, writer);
				return;
			case 11:
				TSGameStorySerializer.Write((SoundInst)value, writer);
				return;
			case 12:
				TSGameStorySerializer.Write((TipsInst)value, writer);
				return;
			case 13:
				TSGameStorySerializer.Write((BlackScreenInst)value, writer);
				return;
			}
		}
		else
		{
			// Key 14 is where GetKeyImpl sends every story step, so in practice steps enter
			// through the base writer.
			if (key == 14)
			{
				TSGameStorySerializer.Write((BaseStoryInst)value, writer);
				return;
			}
			if (key == 15)
			{
				TSGameStorySerializer.Write((SceneStoryInfo)value, writer);
			}
		}
	}
	/// <summary>
	/// Dispatches a key to the matching reader, passing the existing object (possibly null) to be
	/// filled or replaced. The returned object may be a different instance, or a subtype, of the
	/// one passed in.
	/// </summary>
	protected override object Deserialize(int key, object value, ProtoReader reader)
	{
		object result;
		if (key < 14)
		{
			switch (key)
			{
			case 0:
				result = TSGameStorySerializer.Read((CameraInst)value, reader);
				break;
			case 1:
				result = TSGameStorySerializer.Read((EffectInst)value, reader);
				break;
			case 2:
				result = TSGameStorySerializer.Read((ScreenShakeInst)value, reader);
				break;
			case 3:
				result = TSGameStorySerializer.Read((NpcStoryInst)value, reader);
				break;
			case 4:
				result = TSGameStorySerializer.Read((NpcDialogueInst)value, reader);
				break;
			case 5:
				result = TSGameStorySerializer.Read((NpcTalkInst)value, reader);
				break;
			case 6:
				result = TSGameStorySerializer.Read((NpcDisappearInst)value, reader);
				break;
			case 7:
				result = TSGameStorySerializer.Read((NpcLocateInst)value, reader);
				break;
			case 8:
				result = TSGameStorySerializer.Read((NpcAppearInst)value, reader);
				break;
			case 9:
				result = TSGameStorySerializer.Read((NpcMoveInst)value, reader);
				break;
			case 10:
				result = TSGameStorySerializer.Read((NpcActionInst)value, reader);
				break;
			case 11:
				result = TSGameStorySerializer.Read((SoundInst)value, reader);
				break;
			case 12:
				result = TSGameStorySerializer.Read((TipsInst)value, reader);
				break;
			case 13:
				result = TSGameStorySerializer.Read((BlackScreenInst)value, reader);
				break;
			// Unknown keys below 14, including negative ones, return null instead of throwing.
			default:
				return null;
			}
		}
		else if (key != 14)
		{
			// Any key above 15 also returns null.
			if (key != 15)
			{
				return null;
			}
			result = TSGameStorySerializer.Read((SceneStoryInfo)value, reader);
		}
		else
		{
			result = TSGameStorySerializer.Read((BaseStoryInst)value, reader);
		}
		return result;
	}
}
