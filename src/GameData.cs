/*
 * Holds each mode's saved song records, keyed by song name, with protobuf field numbers on each
 * member. CreativeGameData rebuilds its dictionary from the XML files in the creative song folder.
 * It drops entries with no matching file, deserializes and adds new files, then saves the game.
 * CampaignGameData fills its dictionary from assets under Resources/Songs whose names start with
 * three digits, marks the empty level of each instrument complete for new songs, then saves. Both
 * subclasses skip constructors on deserialization, so initializers and constructor code run only
 * for fresh objects.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using UnityEngine;
using ProtoBuf;

[ProtoContract]
public class GameData {

    /// <summary>
    /// Keyed by song name; in creative mode this is the XML file name without its extension.
    /// </summary>
    [ProtoMember(1, IsRequired = true)]
    public SerializableDictionary<string, GameSongData> songData;

    public virtual void CheckForNewSongs() {}
}

[ProtoContract(SkipConstructor = true)]
public class CreativeGameData : GameData {

    [ProtoMember(1, IsRequired = true), DefaultValue(false)]
    public bool seenLoopEditorTutorial;

    [ProtoMember(2, IsRequired = true), DefaultValue(false)]
    public bool seenBrainTutorial;
   
	[ProtoMember(3, IsRequired = false)]
	public string[] labRobots;

	[ProtoMember(4, IsRequired = false)]
	public SerializableDictionary<string, string> publishedSongKeys;

	/// <summary>
	/// Runs only for fresh data, since deserialization skips it; it creates five lab robot slots,
	/// each an empty string.
	/// </summary>
	public CreativeGameData() {
		songData = new SerializableDictionary<string, GameSongData>();
		labRobots = new string[5];
		for (int i = 0; i < 5; i++) {
			labRobots[i] = string.Empty;
		}
		publishedSongKeys = new SerializableDictionary<string, string>();
	}

    public override void CheckForNewSongs() {
        if(!Directory.Exists(GameManager.singleton.creativeModeSongPath)) {
            Directory.CreateDirectory(GameManager.singleton.creativeModeSongPath);
        }

        string[] paths = Directory.GetFiles(GameManager.singleton.creativeModeSongPath, "*.xml");

        if(paths != null) {
            // Keys are gathered here and removed after the loop, so the dictionary is not changed
            // while it is being enumerated.
            List<string> removeKeys = new List<string>();
            // A song survives only if some file has exactly its name, e.g. key "Groove" matches
            // "Groove.xml".
            foreach (KeyValuePair<string, GameSongData> sd in songData) {
                bool remove = true;
                for (int i = 0; i < paths.Length; i++) {
                    if (sd.Key == Path.GetFileNameWithoutExtension(paths[i])) {remove = false;}
                }
                if(remove) {removeKeys.Add(sd.Key);}
            }
            for (int i = 0; i < removeKeys.Count; i++) {
                songData.Remove(removeKeys[i]);
            }

            for (int i = 0; i < paths.Length; i++) {
                string songName = Path.GetFileNameWithoutExtension(paths[i]);
                // Entries already present are kept as they are, so their stored progress is not
                // re-read from the file.
                if (!songData.ContainsKey(songName)) {
                    GameSongData newGameSongData;
                    try {
                        newGameSongData = new GameSongData(
                            GlobalUtils.DeserializeTextAssetFromPath<SongData>(paths[i]), 
                            songName 
                        );
                    } catch (Exception e) {
	                    // A file that fails to parse is logged and left out of songData, so it is
	                    // tried again on the next check.
	                    Utils.GlobalUtils.DebugLogWarning($"Song at [{paths[i]}] failed to deserialize with exception: {e.Message}");
                        continue;
                    }
                    songData.Add(songName, newGameSongData);
                }
            }

            // Saves even when nothing was added or removed.
            GameManager.singleton.SaveGame();
        }
    }
}

[ProtoContract(SkipConstructor = true)]
public class CampaignGameData : GameData {

    /// <summary>
    /// With SkipConstructor this initializer runs only for new objects, not when data is loaded.
    /// </summary>
    [ProtoMember(2, IsRequired = true), DefaultValue(false)]
	public bool firstTimePlaying = true;

    [ProtoMember(1, IsRequired = true), DefaultValue(0)]
	public int money;

	[ProtoMember(3, IsRequired = true), DefaultValue(true)]
    public bool seenTutorialChipUnderStimulated;

	[ProtoMember(4, IsRequired = true), DefaultValue(true)]
    public bool seenTutorialChipOverStimulated;

    /// <summary>
    /// Runs only for new campaign data; it fills songData straight away from the bundled song
    /// assets.
    /// </summary>
    public CampaignGameData() {
        songData = new SerializableDictionary<string, GameSongData>();
        CheckForNewSongs();
    }

    public override void CheckForNewSongs() {
        UnityEngine.Object[] songAssets = Resources.LoadAll("Songs");
        // Scans only when there are more assets than stored songs; e.g. 12 assets and 12 entries
        // skip both the scan and the save.
        if (songAssets != null && songAssets.Length > songData.Count) {
            for (int i = 0; i < songAssets.Length; i++) {
                UnityEngine.Object song = songAssets[i];

                try {
                    // Only assets whose first three characters parse as an integer count as songs,
                    // e.g. "003 Intro"; names shorter than three characters throw too and are
                    // skipped.
                    Convert.ToInt32(song.name.Substring(0, 3));
                } catch {
                    continue;
                }

                if (!songData.Keys.Contains(song.name)) {
                    songData.Add(song.name, new GameSongData(song.name));
                    for(int j=0; j<UnitySynthTest.INSTRUMENTS; j++) {
                        // For each new song, the level at index GameManager.empty is pre-marked
                        // complete on every instrument channel.
                        songData[song.name].brainData[j].levels[GameManager.empty].complete = true;
                    }
                }
            }

            GameManager.singleton.SaveGame();
        }
    }
}
