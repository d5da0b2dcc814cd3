/*
 * Defines the protobuf-serialized song layout. SongData holds per-instrument channels and a
 * dictionary of loops keyed by name. Each LevelCollection channel lists loop names in order. Those
 * names resolve through SongData.loops, which getLevelData does by channel and position. A new
 * SongData starts with one shared empty loop that every channel references once.
 */
#pragma warning disable 1591
#region Designer generated code

using System;
using ProtoBuf;
using System.ComponentModel;
using System.Collections.Generic;
using CSharpSynthHelpers;

/// <summary>
/// SkipConstructor means deserialized instances bypass the constructor and field initializers, so a
/// loaded song gets only what the stream carries.
/// </summary>
[ProtoContract(SkipConstructor=true)]
public class SongData {

        [ProtoMember(2, IsRequired = true, DataFormat = DataFormat.FixedSize)]
        [global::System.ComponentModel.DefaultValueAttribute((Scales) 0)]
        public Scales scale;
        [ProtoMember(4, IsRequired = true)]
        public LevelCollection[] channels;
        [ProtoMember(5, IsRequired = true)]
        public SerializableDictionary<string, LevelData> loops;
        
        [ProtoMember(6)]
        public UnityEngine.Vector2[] robotPositions;
        [ProtoMember(7)]
        public float[] robotRotations;
        [ProtoMember(1, IsRequired = true, DataFormat = DataFormat.FixedSize)]
        [global::System.ComponentModel.DefaultValueAttribute(MidiMiddleRowNotes.C_4_)]
        public MidiMiddleRowNotes key = MidiMiddleRowNotes.C_4_;
        [ProtoMember(3, IsRequired = true, DataFormat = DataFormat.FixedSize)]
        [global::System.ComponentModel.DefaultValueAttribute(120)]
        public int bpm = 120;
        [ProtoMember(8)]
        [global::System.ComponentModel.DefaultValueAttribute("")]
        public string lastLoopName = string.Empty;

        /// <summary>
        /// Default to the performance level
        /// </summary>
        [ProtoMember(9, IsRequired = true, DataFormat = DataFormat.FixedSize)]
        [global::System.ComponentModel.DefaultValueAttribute(10)]
        public int bandScene = 11;

        public SongData()
        {
            // There is one channel per instrument, and getLevelData relies on this length when it
            // bounds-checks the channel.
            channels = new LevelCollection[UnitySynthTest.INSTRUMENTS];
            loops = new SerializableDictionary<string, LevelData>();
            string emptyName = GameManager.empty;
            loops.Add(emptyName, new LevelData(emptyName));
            loops[emptyName].levelDataChanged = false;
            for (int i = 0; i < UnitySynthTest.INSTRUMENTS; i++)
            {
                channels[i] = new LevelCollection();
                // Every channel starts with the same single entry, so each one resolves to the one
                // shared empty LevelData instance.
                channels[i].levels.Add(emptyName);
            }
        }

        public LevelData getLevelData(int channel, int index)
        {
            // Returns null for a channel at or beyond INSTRUMENTS, for an index past the end of
            // the channel's list, or for a name with no loop, which also logs a warning. For
            // example, on a new song getLevelData(0, 0) yields the empty loop and getLevelData(0,
            // 1) yields null.
            if (channel < UnitySynthTest.INSTRUMENTS && index < channels[channel].levels.Count)
            {
                string key = channels[channel].levels[index];
                if (loops.ContainsKey(key))
                    return loops[key];
                else
                    Utils.GlobalUtils.DebugLogWarning("Couldn't find key: " + key);
            }
            return null;
        }
    
}

[ProtoContract]
public class LevelCollection {

        [ProtoMember(1, IsRequired = true)]
        public string instrumentName = string.Empty;
        
        [ProtoMember(2)]
        [global::System.ComponentModel.DefaultValueAttribute(1F)]
        public float volume = 1f;
        
        [ProtoMember(3)]
        [global::System.ComponentModel.DefaultValueAttribute(false)]
        public bool isDrums;
        
        [ProtoMember(4)]
        [global::System.ComponentModel.DefaultValueAttribute(0)]
        public int defaultOctave;
        
        private List<string> _levels;

        [ProtoMember(5, IsRequired = true)]
        public List<string> levels
        {
            // The list is created on first access, so it is never null, even after deserializing a
            // collection that has no levels.
            get { return _levels ?? (_levels = new List<string>()); }
            set { _levels = value; }
        }

        [ProtoMember(6, IsRequired = true)]
        public UnityEngine.Color32 color;

        [ProtoMember(7)]
		[global::System.ComponentModel.DefaultValueAttribute(-1)]
		public int startPuzzleIndex = -1;

        [ProtoMember(8)]
		[global::System.ComponentModel.DefaultValueAttribute(-1)]
		public int endPuzzleIndex = -1;

        [ProtoMember(9)]
        public RobotData robotData;
}

#endregion
#pragma warning restore 1591
