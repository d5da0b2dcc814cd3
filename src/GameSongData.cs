/*
 * Tracks progress through one song across UnitySynthTest.INSTRUMENTS channels, one GameBrainData
 * per channel. Each constructor builds those channels and fills their level dictionaries from a
 * SongData: sequenced loop names first, then any further loops assigned to the channel. Key,
 * scale, tempo, scene and robot layout are not stored here but read through to GameManager's
 * current songData. The counting methods walk every channel's non-empty entries and ask each
 * entry's loop data whether it is a puzzle.
 */
using System;
using System.Linq;
using System.Xml.Serialization;
using System.ComponentModel;
using ProtoBuf;
using ProtoBuf.Meta;
using UnityEngine;

[ProtoContract(SkipConstructor = true)]
public class GameSongData {
	[ProtoMember(1, IsRequired = true)]
	public GameBrainData[] brainData;

	[ProtoMember(2, IsRequired = true)]
	public String songName;
	
	[DefaultValue(false), ProtoMember(3, IsRequired = true)]
	public bool complete;

	/// <summary>
	/// protobuf-net skips this constructor through SkipConstructor, so deserialized songs get
	/// brainData from stored data.
	/// </summary>
	public GameSongData() {
		brainData = new GameBrainData[UnitySynthTest.INSTRUMENTS];
		for (int i = 0; i < UnitySynthTest.INSTRUMENTS; i++) {
			brainData[i] = new GameBrainData(i);
		}
	}
	
	public GameSongData(string name) {
		brainData = new GameBrainData[UnitySynthTest.INSTRUMENTS];
		for (int i = 0; i < UnitySynthTest.INSTRUMENTS; i++) {
			brainData[i] = new GameBrainData(i);
		}

		songName = name;

		SongData sd;
		// Where the level list comes from depends on the game mode; any mode other than campaign or
		// command-line test starts from a fresh SongData.
		if (MonoBehaviorSingleton<GameManager>.singleton.currentGameMode == GameModes.campaign) {
			sd = GlobalUtils.DeserializeTextAssetFromResources<SongData>(GameManager.songDataPath + songName);
		} else if (MonoBehaviorSingleton<GameManager>.singleton.currentGameMode == GameModes.songCommandLineTest) {
			sd = GlobalUtils.DeserializeTextAssetFromPath<SongData>(MonoBehaviorSingleton<GameManager>.singleton.commandLineSongPath);
		} else {
			sd = new SongData();
		}
		
		AddSongDataLevelsToBrainData(sd);
	}

	public GameSongData(SongData sd, string name) {
		brainData = new GameBrainData[UnitySynthTest.INSTRUMENTS];
		for (int i = 0; i < UnitySynthTest.INSTRUMENTS; i++) {
			brainData[i] = new GameBrainData(i);
		}

		this.songName = name;
		AddSongDataLevelsToBrainData(sd);
	}

	[ProtoIgnore]
	[XmlIgnore]
	public Vector2[] robotPositions {
		// With no robot positions in the song, five defaults are written into songData and
		// returned, so later reads get the same array.
		get {
			if (MonoBehaviorSingleton<GameManager>.singleton.songData.robotPositions != null) {
				return MonoBehaviorSingleton<GameManager>.singleton.songData.robotPositions;
			} else {
				SongData sd = MonoBehaviorSingleton<GameManager>.singleton.songData;
				return sd.robotPositions = new Vector2[]{ 
					new Vector2(-2.4450076f, 5.313833f), new Vector2(-1.2216308f, 7.667589f), new Vector2(0.5869483f, 7.13164f), 
					new Vector2(2.1712012f, 6.2323713f), new Vector2(3.435973f, 5.6859922f) };
			}
		}
	}

	[ProtoIgnore]
	[XmlIgnore]
	public float[] robotRotations {
		// Same fallback as robotPositions, with five default angles.
		get {
			if (MonoBehaviorSingleton<GameManager>.singleton.songData.robotRotations != null) {
				return MonoBehaviorSingleton<GameManager>.singleton.songData.robotRotations;
			} else {
				SongData sd = MonoBehaviorSingleton<GameManager>.singleton.songData;
				return sd.robotRotations = new float[]{ 324.19775f, 0.09187305f, 30.80191f, 26.001568f, 41.202717f };
			}
		}
	}

	[ProtoIgnore]
	[XmlIgnore]
	public CSharpSynthHelpers.MidiMiddleRowNotes key {
		get { return MonoBehaviorSingleton<GameManager>.singleton.songData.key; }
		set { MonoBehaviorSingleton<GameManager>.singleton.songData.key = value; }
	}

	[ProtoIgnore]
	[XmlIgnore]
	public CSharpSynthHelpers.Scales scale {
		get { return MonoBehaviorSingleton<GameManager>.singleton.songData.scale; }
		set { MonoBehaviorSingleton<GameManager>.singleton.songData.scale = value; }
	}

	[ProtoIgnore]
	[XmlIgnore]
	public int bpm {
		get { return MonoBehaviorSingleton<GameManager>.singleton.songData.bpm; }
		set { MonoBehaviorSingleton<GameManager>.singleton.songData.bpm = value; }
	}

	[ProtoIgnore]
	[XmlIgnore]
	public int bandScene {
		get { return MonoBehaviorSingleton<GameManager>.singleton.songData.bandScene; }
		set { MonoBehaviorSingleton<GameManager>.singleton.songData.bandScene = value; }
	}

	/// <summary>
	/// Each sequenced name is added once with its first position as levelIndex: a sequence a,
	/// empty, a, b yields a at 0 and b at 3. Loops assigned to the channel but absent from its
	/// sequence then get levelIndex -1. Skipping GameManager.empty matters because every channel
	/// already holds that key and Dictionary.Add would throw on it.
	/// </summary>
	private void AddSongDataLevelsToBrainData(SongData sd) {
		for (int channel = 0; channel < UnitySynthTest.INSTRUMENTS; channel++) {
			for (int i = 0; i < sd.channels[channel].levels.Count; i++) {
				string name = sd.channels[channel].levels[i];
				if (name != GameManager.empty && !brainData[channel].levels.ContainsKey(name)) {
					brainData[channel].levels.Add(name, new GameLevelData(name, channel, i));
				}
			}

			//add in creative mode
			foreach (string key in sd.loops.Keys) {
				if (key != GameManager.empty &&
					sd.loops[key].channel == channel &&
					!brainData[channel].levels.Keys.Contains(key)) {
					brainData[channel].levels.Add(key, new GameLevelData(key, channel, -1));
				}
			}
		}
	}

	public bool SongContainsLoopName(string name) {
		for (int channel = 0; channel < UnitySynthTest.INSTRUMENTS; channel++) {
			foreach (string key in brainData[channel].levels.Keys) {
				if (key == name) {
					return true;
				}
			}
		}
		return false;
	}

	public int GetNumPuzzles() {
		int n = 0;

		for (int channel = 0; channel < UnitySynthTest.INSTRUMENTS; channel++) {
			foreach (string key in brainData[channel].levels.Keys) {
				// data is looked up by loop name in GameManager's current songData, so these
				// counts depend on the song loaded there.
				if (key != GameManager.empty && brainData[channel].levels[key].data.isPuzzle) {
					n++;
				}
			}
		}

		return n;
	}

	public int GetNumUniqueLoops() {
		int n = 0;

		for (int channel = 0; channel < UnitySynthTest.INSTRUMENTS; channel++) {
			if (brainData[channel].levels.Keys.Count > 1) {
				n += brainData[channel].levels.Keys.Count - 1; // -1 because they always have the "empty" loop
			}
		}

		return n;
	}

	public int GetCompletionPercent() {
		int s = 0;

		float numPuzzles = 0;
		float numPuzzlesComplete = 0;
		for (int channel = 0; channel < UnitySynthTest.INSTRUMENTS; channel++) {
			foreach (string key in brainData[channel].levels.Keys) {
				if (key != GameManager.empty && brainData[channel].levels[key].data.isPuzzle) {
					numPuzzles++;
					if (brainData[channel].levels[key].complete) {
						numPuzzlesComplete++;
					}
				}
			}
		}

		if (numPuzzles == 0) { //song with no puzzles. might occur when making new songs.
			this.complete = true;
			return 100;
		}

		s = (int) ((numPuzzlesComplete / numPuzzles) * 100);

		// complete is only ever set to true here, never cleared, so a song that once reached 100
		// stays complete if the percentage later falls.
		if (s == 100) {
			this.complete = true;
		}

		return s;
	}

	public int GetThreeStarCompletionPerecent() {
		int s = 0;
		float numPuzzles = 0;
		float numPuzzlesComplete = 0;
		for (int channel = 0; channel < UnitySynthTest.INSTRUMENTS; ++channel) {
			foreach (string key in brainData[channel].levels.Keys) {
				if (key != GameManager.empty && brainData[channel].levels[key].data.isPuzzle) {
					numPuzzles++;
					// A puzzle counts only if it is both complete and scored at least 200; four
					// puzzles with three qualifying give 75.
					if (brainData[channel].levels[key].complete && brainData[channel].levels[key].score >= 200) {
						numPuzzlesComplete++;
					}
				}
			}
		}

		if (numPuzzles == 0) { //song with no puzzles. might occur when making new songs.
			return 100;
		}

		s = (int) ((numPuzzlesComplete / numPuzzles) * 100);

		return s;
	}

	/// <summary>
	/// Stops at the first channel still at -1 and returns the value of the channel before it:
	/// values 4, 2, -1, 7 give 2, and -1 on channel 0 gives -1.
	/// </summary>
	public int GetLastCompletedPuzzlePosition() {
		int latestPuzzlePosition = -1;
		for (int channel = 0; channel < UnitySynthTest.INSTRUMENTS; channel++) {
			if (brainData[channel].lastCompletedPuzzle != -1) {
				latestPuzzlePosition = brainData[channel].lastCompletedPuzzle;
			} else {
				break;
			}
		}
		return latestPuzzlePosition;
	}

	public bool HasPuzzles() {
		for (int channel = 0; channel < UnitySynthTest.INSTRUMENTS; channel++) {
			foreach (string key in brainData[channel].levels.Keys) {
				if (key != GameManager.empty && brainData[channel].levels[key].data.isPuzzle) {
					return true;
				}
			}
		}
		return false;
	}
	
	/// <summary>
	/// The result is one past the last position holding a non-empty name in any channel (any name
	/// when countEmpties is true), at least 1. Each channel's scan starts at the length found so
	/// far, so only later positions can raise it: sequences x, empty, y, empty and empty, empty,
	/// empty, z give 3 after the first channel and 4 after the second.
	/// </summary>
	public int GetCreativeModeSongLength(bool countEmpties = false) {
		int length = 1;

		for (int channel = 0; channel < UnitySynthTest.INSTRUMENTS; channel++) {
			for (int i = length; i < brainData[channel].levelSequence.Count; i++) { //start one over song length
				int pos = i + 1;
				if (pos > length) {
					if (countEmpties || brainData[channel].levelSequence[i] != GameManager.empty) {
						length = pos;
					}
				}
			}
		}

        // Computing the length also trims or pads every channel's sequence in songData to it, so
        // this call changes the song.
        SetSongLength(length);
		Utils.GlobalUtils.DebugLog("song length: " + length);
		return length;
	}

	public void SetSongLength(int length) {
		//fill levelSequence with "empty" to acheive desired length if neccesary, or remove if overlength
		for (int channel = 0; channel < UnitySynthTest.INSTRUMENTS; channel++) {
			if (brainData[channel].levelSequence.Count > length) {
				// With length 3, a channel of five names loses the last two, and a channel of one
				// gains two GameManager.empty entries.
				brainData[channel].levelSequence.RemoveRange(length, brainData[channel].levelSequence.Count - (length)); //get rid of extra
			}
			while (brainData[channel].levelSequence.Count < length) {
				brainData[channel].levelSequence.Add(GameManager.empty);
			}
		}
	}
}
