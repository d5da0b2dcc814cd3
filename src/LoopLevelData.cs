/*
 * Stores one loop as a protobuf contract: scalar settings, tray start thresholds, membranes,
 * sparse grid layers and audio effect settings. Each grid layer is read and written only through a
 * typed getter and setter pair sharing Cell, Get and Set. An absent layer reads as 0 everywhere,
 * and its first write allocates the whole grid. HasGoalData and HasNonPreplacedGoalData scan the
 * goal layer, the second also checking the preplaced layer at the same index. CopyEffectsFrom
 * brings over another loop's effect list, effect settings and volume.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Xml.Serialization;
using ProtoBuf;

/// <summary>
/// One loop of a channel, and its puzzle. The 16x8 grid values are kept in flat arrays indexed
/// x + y * 16 (x the step 0-15, y the row 0-7 from the bottom); an array stays null until a value is
/// set. Goal values are note lengths: 1 eighth, 2 quarter, 4 half, 8 whole, 16 sixteenth.
/// Preplaced chips are saved as ChipTypes values (0 None), signal shapes as SignalShapes values.
/// </summary>
[ProtoContract]
public class LevelData {

	/// <summary>
	/// Required, so the name is written even when it is empty.
	/// </summary>
	[ProtoMember(1, IsRequired = true)]
	public string name = string.Empty;
	/// <summary>
	/// protobuf-net omits a value equal to its DefaultValue when writing, and the field initializer
	/// restores it on reading, so each DefaultValue here and below must match its initializer or
	/// loaded values change.
	/// </summary>
	[ProtoMember(2), DefaultValue(300)]
	public int budget = 300;
	[ProtoMember(3), DefaultValue(false)]
	public bool isPuzzle;
	[ProtoMember(4), DefaultValue(0)]
	public int channel;
	[ProtoMember(5), DefaultValue(0)]
	public int octave;
	/// <summary>
	/// Copied by CopyEffectsFrom along with the effect settings.
	/// </summary>
	[ProtoMember(6), DefaultValue(1f)]
	public float volume = 1f;

	/// <summary>
	/// Not saved: a loaded or new loop still has to be rendered once.
	/// </summary>
	[ProtoIgnore, XmlIgnore]
	public bool levelDataChanged = true;

	// Thresholds the tray chips start with.
	[ProtoMember(10), DefaultValue(1)] public int doubleSixteenthNoteStartThreshold = 1;
	[ProtoMember(11), DefaultValue(1)] public int eightNoteStartThreshold = 1;
	[ProtoMember(12), DefaultValue(1)] public int quartherNoteStartThreshold = 1;
	[ProtoMember(13), DefaultValue(1)] public int halfNoteStartThreshold = 1;
	[ProtoMember(14), DefaultValue(1)] public int wholeNoteStartThreshold = 1;
	[ProtoMember(15), DefaultValue(1)] public int relayStartThreshold = 1;
	[ProtoMember(16), DefaultValue(1)] public int inhibitoryStartThreshold = 1;
	[ProtoMember(17), DefaultValue(1)] public int excitatoryStartThreshold = 1;

	/// <summary>
	/// SetMembrane skips a membrane already present using List.Contains, so Membrane's equality
	/// decides what counts as the same one.
	/// </summary>
	[ProtoMember(20)]
	public List<Membrane> membranes = new List<Membrane>();
	/// <summary>
	/// A null layer is not written, so it loads as null again and its getter keeps returning 0.
	/// </summary>
	[ProtoMember(21, IsPacked = true)]
	public int[] goalData;
	[ProtoMember(22, IsPacked = true)]
	public int[] prePlacedChips;
	/// <summary>
	/// 0 reads as the default threshold 1.
	/// </summary>
	[ProtoMember(23, IsPacked = true)]
	public int[] prePlacedChipThresholds;
	[ProtoMember(24, IsPacked = true)]
	public int[] octaveModifiers;
	[ProtoMember(25, IsPacked = true)]
	public int[] stepModifiers;
	/// <summary>
	/// SetSignalType writes this and outputSignalTypes together, so the two layers are allocated at
	/// the same time.
	/// </summary>
	[ProtoMember(26, IsPacked = true)]
	public int[] inputSignalTypes;
	[ProtoMember(27, IsPacked = true)]
	public int[] outputSignalTypes;

	/// <summary>
	/// CopyEffectsFrom replaces this list with a new one rather than sharing the other loop's.
	/// </summary>
	[ProtoMember(30)]
	public List<EffectsManager.EffectType> effects = new List<EffectsManager.EffectType>();

	// Effect settings, starting at the filters' documented defaults.
	[ProtoMember(31), DefaultValue(0.5f)] public float chorusDryMix = 0.5f;
	[ProtoMember(32), DefaultValue(0.5f)] public float chorusWetMix1 = 0.5f;
	[ProtoMember(33), DefaultValue(0.5f)] public float chorusWetMix2 = 0.5f;
	[ProtoMember(34), DefaultValue(0.5f)] public float chorusWetMix3 = 0.5f;
	[ProtoMember(35), DefaultValue(40f)] public float chorusDelay = 40f;
	[ProtoMember(36), DefaultValue(0.8f)] public float chorusRate = 0.8f;
	[ProtoMember(37), DefaultValue(0.03f)] public float chorusDepth = 0.03f;
	[ProtoMember(38), DefaultValue(0.5f)] public float distortionLevel = 0.5f;
	[ProtoMember(39), DefaultValue(500f)] public float echoDelay = 500f;
	[ProtoMember(40), DefaultValue(0.5f)] public float echoDecayRatio = 0.5f;
	[ProtoMember(41), DefaultValue(1f)] public float echoDryMix = 1f;
	[ProtoMember(42), DefaultValue(1f)] public float echoWetMix = 1f;
	[ProtoMember(43), DefaultValue(5000f)] public float highPassCutoffFrequency = 5000f;
	[ProtoMember(44), DefaultValue(1f)] public float highPassResonanceQ = 1f;
	[ProtoMember(45), DefaultValue(5000f)] public float lowPassCutoffFrequency = 5000f;
	[ProtoMember(46), DefaultValue(1f)] public float lowPassResonanceQ = 1f;
	[ProtoMember(47), DefaultValue(0f)] public float reverbDryLevel;
	[ProtoMember(48), DefaultValue(0f)] public float reverbRoom;
	[ProtoMember(49), DefaultValue(0f)] public float reverbRoomHF;
	[ProtoMember(50), DefaultValue(0f)] public float reverbRoomRolloff;
	[ProtoMember(51), DefaultValue(1f)] public float reverbDecayTime = 1f;
	[ProtoMember(52), DefaultValue(0.5f)] public float reverbDecayHFRatio = 0.5f;
	[ProtoMember(53), DefaultValue(-10000f)] public float reverbReflectionsLevel = -10000f;
	[ProtoMember(54), DefaultValue(0f)] public float reverbReflectionsDelay;
	[ProtoMember(55), DefaultValue(0f)] public float reverbLevel;
	[ProtoMember(56), DefaultValue(0.04f)] public float reverbDelay = 0.04f;
	[ProtoMember(57), DefaultValue(100f)] public float reverbDiffusion = 100f;
	[ProtoMember(58), DefaultValue(100f)] public float reverbDensity = 100f;
	[ProtoMember(59), DefaultValue(5000f)] public float reverbHfReference = 5000f;
	[ProtoMember(60), DefaultValue(0f)] public float reverbRoomLF;
	/// <summary>
	/// CopyEffectsFrom names each setting by hand, so a setting added here has to be added there
	/// too.
	/// </summary>
	[ProtoMember(61), DefaultValue(250f)] public float reverblFReference = 250f;

	/// <summary>
	/// XmlSerializer needs a parameterless constructor, and protobuf-net uses this one by default,
	/// so the initializers above run before saved values are applied.
	/// </summary>
	public LevelData() {}

	public LevelData(string name) { this.name = name; }

	public bool HasMembrane { get { return membranes != null && membranes.Count > 0; } }
	/// <summary>
	/// These only test that a layer exists: a layer whose cells were all set back to 0 still
	/// counts, unlike HasGoalData, which looks at values.
	/// </summary>
	public bool HasOctaveModifiers { get { return octaveModifiers != null; } }
	public bool HasStepModifiers { get { return stepModifiers != null; } }
	public bool HasPreplacedChips { get { return prePlacedChips != null; } }

	/// <summary>
	/// Adds the membrane unless this loop already holds it; the loop editor sets it again while it
	/// is dragged.
	/// </summary>
	public void SetMembrane(Membrane m) {
		if (membranes == null) membranes = new List<Membrane>();
		if (!membranes.Contains(m)) membranes.Add(m);
	}

	/// <summary>
	/// If GRID_WIDTH is 16, x 3 and y 2 give 3 + 32 = 35. There is no bounds check: x 16, y 0 gives
	/// 16, the cell (0, 1), and an index past the array throws IndexOutOfRangeException.
	/// </summary>
	static int Cell(int x, int y) { return x + y * GameManager.GRID_WIDTH; }

	static int Get(int[] cells, int x, int y) { return cells == null ? 0 : cells[Cell(x, y)]; }

	/// <summary>
	/// The ref parameter lets the first write store the new zeroed array in the field itself, so
	/// every other cell keeps reading 0.
	/// </summary>
	static void Set(ref int[] cells, int x, int y, int value) {
		if (cells == null) cells = new int[GameManager.GRID_WIDTH * GameManager.GRID_HEIGHT];
		cells[Cell(x, y)] = value;
	}

	public int GetGoalData(int x, int y) { return Get(goalData, x, y); }
	public void SetGoalData(int x, int y, int value) { Set(ref goalData, x, y, value); }

	public int GetOctaveModifier(int x, int y) { return Get(octaveModifiers, x, y); }
	public void SetOctaveModifier(int x, int y, int value) { Set(ref octaveModifiers, x, y, value); }

	public int GetStepModifier(int x, int y) { return Get(stepModifiers, x, y); }
	public void SetStepModifier(int x, int y, int value) { Set(ref stepModifiers, x, y, value); }

	/// <summary>
	/// An enum cast does not validate, so a stored number outside ChipTypes comes back unchanged.
	/// </summary>
	public ChipTypes GetPrePlacedChip(int x, int y) { return (ChipTypes)Get(prePlacedChips, x, y); }
	public void SetPrePlacedChip(int x, int y, ChipTypes type) { Set(ref prePlacedChips, x, y, (int)type); }

	public int GetPrePlacedChipThreshold(int x, int y) {
		int threshold = Get(prePlacedChipThresholds, x, y);
		// Example: after SetPrePlacedChipThreshold(2, 1, 3) the cell reads 3; a cell never set
		// reads 1, as does one set to 0.
		return threshold == 0 ? 1 : threshold;
	}
	public void SetPrePlacedChipThreshold(int x, int y, int value) { Set(ref prePlacedChipThresholds, x, y, value); }

	public SignalShapes GetInputSignalType(int x, int y) { return (SignalShapes)Get(inputSignalTypes, x, y); }
	public SignalShapes GetOutputSignalType(int x, int y) { return (SignalShapes)Get(outputSignalTypes, x, y); }

	/// <summary>
	/// Both layers are written even when one value is 0, so either call allocates both arrays.
	/// </summary>
	public void SetSignalType(int x, int y, SignalShapes input, SignalShapes output) {
		Set(ref inputSignalTypes, x, y, (int)input);
		Set(ref outputSignalTypes, x, y, (int)output);
	}

	public bool HasGoalData() {
		// An allocated layer of all zeros counts as no goal data; Array.Exists stops at the first
		// non-zero cell.
		return goalData != null && Array.Exists(goalData, v => v != 0);
	}

	/// <summary>
	/// True when some goal note has no preplaced chip on its cell, i.e. the player's chips make it.
	/// </summary>
	public bool HasNonPreplacedGoalData() {
		if (goalData == null) return false;
		for (int i = 0; i < goalData.Length; i++) {
			// Goal and preplaced layers share the flat index, relying on both having the grid
			// length Set gives them. A goal at index 5 returns true when prePlacedChips is null,
			// and is skipped when prePlacedChips[5] is 1 (ChipTypes.D).
			if (goalData[i] != 0 && (prePlacedChips == null || prePlacedChips[i] == 0)) return true;
		}
		return false;
	}

	/// <summary>
	/// Takes the other loop's effect list (as a copy) and all its effect settings.
	/// </summary>
	public void CopyEffectsFrom(LevelData other) {
		// A new list, so later changes to one loop's effects leave the other's alone; a null
		// other.effects makes the constructor throw ArgumentNullException.
		effects = new List<EffectsManager.EffectType>(other.effects);
		chorusDryMix = other.chorusDryMix; chorusWetMix1 = other.chorusWetMix1; chorusWetMix2 = other.chorusWetMix2;
		chorusWetMix3 = other.chorusWetMix3; chorusDelay = other.chorusDelay; chorusRate = other.chorusRate;
		chorusDepth = other.chorusDepth; distortionLevel = other.distortionLevel;
		echoDelay = other.echoDelay; echoDecayRatio = other.echoDecayRatio; echoDryMix = other.echoDryMix; echoWetMix = other.echoWetMix;
		highPassCutoffFrequency = other.highPassCutoffFrequency; highPassResonanceQ = other.highPassResonanceQ;
		lowPassCutoffFrequency = other.lowPassCutoffFrequency; lowPassResonanceQ = other.lowPassResonanceQ;
		reverbDryLevel = other.reverbDryLevel; reverbRoom = other.reverbRoom; reverbRoomHF = other.reverbRoomHF;
		reverbRoomRolloff = other.reverbRoomRolloff; reverbDecayTime = other.reverbDecayTime; reverbDecayHFRatio = other.reverbDecayHFRatio;
		reverbReflectionsLevel = other.reverbReflectionsLevel; reverbReflectionsDelay = other.reverbReflectionsDelay;
		reverbLevel = other.reverbLevel; reverbDelay = other.reverbDelay; reverbDiffusion = other.reverbDiffusion;
		reverbDensity = other.reverbDensity; reverbHfReference = other.reverbHfReference; reverbRoomLF = other.reverbRoomLF;
		// Name, channel, octave, thresholds, grid layers and membranes are left as they were.
		reverblFReference = other.reverblFReference; volume = other.volume;
	}
}
