/*
 * Stores the saved progress for one loop (score, completion, unlock state, channel and sequence
 * position) and resolves the loop's LevelData by name from GameManager's current songData. When
 * saveLevelData is false, a LevelData that is not already in the song is held on this object
 * instead of being added to the song.
 */
using System.Xml.Serialization;
using System.ComponentModel;
using ProtoBuf;
using ProtoBuf.Meta;
using UnityEngine;

[ProtoContract]
public class GameLevelData {
	[DefaultValue(0), ProtoMember(1, IsRequired = true)]
	public int score;
	[DefaultValue(false), ProtoMember(2, IsRequired = true)]
	public bool complete;
	[DefaultValue(false), ProtoMember(3, IsRequired = true)]
	public bool unlocked;

	[DefaultValue("empty"), ProtoMember(4, IsRequired = true)]
	public string name = GameManager.empty; //cached to eliminate string compares

	private LevelData _levelData;
	[ProtoIgnore]
	[XmlIgnore]
	public bool saveLevelData = true;

    [DefaultValue(0), ProtoMember(5, IsRequired = true)]
	public int channel;
	[DefaultValue(0), ProtoMember(6, IsRequired = true)]
	public int levelIndex;

	public GameLevelData() {
		score = 0;
        complete = false;
	}

	public GameLevelData(string name, int chan, int index) : this() { this.name = name; channel = chan; levelIndex = index; }
	
	[ProtoIgnore]
	[XmlIgnore]
	public LevelData data {
		// The song's loop table wins over the local copy; the local copy is used only when
		// saveLevelData is false, and otherwise a missing name logs a warning and yields null.
		get {
			if (MonoBehaviorSingleton<GameManager>.singleton.songData != null && MonoBehaviorSingleton<GameManager>.singleton.songData.loops.ContainsKey(this.name)) {
				return MonoBehaviorSingleton<GameManager>.singleton.songData.loops[this.name];
			}
			if (!saveLevelData && _levelData != null) {
				return _levelData;
			}
			Utils.GlobalUtils.DebugLogWarning("Couldn't find loop with key: " + this.name + " in song " + MonoBehaviorSingleton<GameManager>.singleton.currentSongName);
			return null;
		}
		set {
			// Keyed by value.name rather than this.name, so a later read finds the stored loop
			// only when the two names match.
			if (MonoBehaviorSingleton<GameManager>.singleton.songData.loops.ContainsKey(value.name)) {
				MonoBehaviorSingleton<GameManager>.singleton.songData.loops[value.name] = value;
			}
			else if (saveLevelData) {
				MonoBehaviorSingleton<GameManager>.singleton.songData.loops.Add(value.name, value);
			}
			else if (!saveLevelData) {
				_levelData = value;
			}
		}
	}
}
