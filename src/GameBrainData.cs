/*
 * Holds one channel's progress: a dictionary from loop name to GameLevelData, which the
 * constructor seeds with a GameManager.empty entry, plus the last completed puzzle index. Only
 * those fields and the channel number are serialized. The color, volume, instrument, robot and
 * level-sequence properties read and write the live channel record in GameManager's current
 * songData, so they follow whichever song is loaded. Completion counts only non-empty entries
 * whose loop data is marked as a puzzle.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using ProtoBuf;
using ProtoBuf.Meta;
using UnityEngine;
using System.ComponentModel;

[ProtoContract(SkipConstructor = true)]
public class GameBrainData {
	[ProtoMember(1, IsRequired = true)]
	public int channel;
	[ProtoMember(2, IsRequired = true)]
	public SerializableDictionary<string, GameLevelData> levels;

	[ProtoIgnore]
	[XmlIgnore]
	public Texture2D brainLoopTextures;
	[ProtoIgnore]
	[XmlIgnore]
	public Dictionary<string, Rect> brainLoopTexturesRects;

	[DefaultValue(-1), ProtoMember(3, IsRequired = true)]
	public int lastCompletedPuzzle = -1;

	/// <summary>
	/// With SkipConstructor, protobuf-net runs neither this constructor nor the field initializers,
	/// so deserialized objects get levels and lastCompletedPuzzle only from stored data.
	/// </summary>
	public GameBrainData() {
		levels = new SerializableDictionary<string, GameLevelData>();
		levels.Add(GameManager.empty, new GameLevelData()); //add blank for every channel
	}
	
	public GameBrainData(int channel) : this() { this.channel = channel; }
	
	[ProtoIgnore]
	[XmlIgnore]
	public Color32 color {
		// A clear color counts as unset: the first read picks a random color and stores it in the
		// channel record, so later reads return that same color.
		get {
			if (MonoBehaviorSingleton<GameManager>.singleton.songData.channels[channel].color == Color.clear) {
				return MonoBehaviorSingleton<GameManager>.singleton.songData.channels[channel].color = ColorUtil.getRandomColor();
			}
			return MonoBehaviorSingleton<GameManager>.singleton.songData.channels[channel].color;
		}
		set { MonoBehaviorSingleton<GameManager>.singleton.songData.channels[channel].color = value; }
	}

	[ProtoIgnore]
	[XmlIgnore]
	public float volume {
		get { return MonoBehaviorSingleton<GameManager>.singleton.songData.channels[channel].volume; }
		set { MonoBehaviorSingleton<GameManager>.singleton.songData.channels[channel].volume = value; }
	}

	[ProtoIgnore]
	[XmlIgnore]
	public string instrumentName {
		get { return MonoBehaviorSingleton<GameManager>.singleton.songData.channels[channel].instrumentName; }
	}
	
	[ProtoIgnore]
	[XmlIgnore]
	public RobotData robotData {
		get { return MonoBehaviorSingleton<GameManager>.singleton.songData.channels[channel].robotData; }
	}
	
	[ProtoIgnore]
	[XmlIgnore]
	public List<string> levelSequence {
		get { return MonoBehaviorSingleton<GameManager>.singleton.songData.channels[channel].levels; }
		set { MonoBehaviorSingleton<GameManager>.singleton.songData.channels[channel].levels = value; }
	}

    /// <summary>
    /// seqPos is a position in the channel's level sequence, and the name found there is the key
    /// into levels.
    /// </summary>
    public GameLevelData GetGameLevelData(int seqPos) {
        return levels[levelSequence[seqPos]];
    }

	public int GetCompletionPercent() {
		int s = 0;
		
		float numPuzzles = 0;
		float numPuzzlesComplete = 0;
		foreach (string key in levels.Keys) {
			if (key != GameManager.empty && levels[key].data.isPuzzle) {
				numPuzzles++;
				if (levels[key].complete) {
					numPuzzlesComplete++;
				}
			}
		}

		if (numPuzzles == 0) { //song with no puzzles. might occur when making new songs.
			return 100;
		}

		// Float division keeps the fraction; the cast then truncates, so 2 complete puzzles out of
		// 3 give 66.67 and return 66.
		s = (int) ((numPuzzlesComplete / numPuzzles) * 100);	

		return s;
	}

	public bool complete {
		get { return GetCompletionPercent() == 100; }
	}

	public int GetNumberOfUniqueLoops() {
		int n = 0;

		foreach (string key in levels.Keys) {
			if (key != GameManager.empty) {
				n++;
			}
		}

		return n;
	}
}
