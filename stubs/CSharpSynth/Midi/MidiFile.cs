// Stands in for CSharpSynth's MidiFile: the 16-step, 8-row note grid per channel that the game fills through
// setSequenceData, with the song's tempo, key and scale and each channel's program, octave and drum flag.
using System;
using System.Collections.Generic;
using CSharpSynthHelpers;

namespace CSharpSynth.Midi
{
	public class MidiFile
	{
		public const int Channels = 16, Steps = 16, Rows = 8;

		public delegate void SongLevelChangeHandler();
		// Raised when the key or scale changes, since every rendered loop then sounds different.
		public event SongLevelChangeHandler SongLevelChangeEvent;

		public int[] programs = new int[Channels];
		readonly bool[] drums = new bool[Channels];
		readonly int[] octaves = new int[Channels];
		readonly int[,,] lengths = new int[Channels, Steps, Rows];
		readonly int[,,] octaveMods = new int[Channels, Steps, Rows];
		readonly int[,,] stepMods = new int[Channels, Steps, Rows];
		readonly List<Note>[] notes = new List<Note>[Channels];

		int bpm = 120;
		MidiMiddleRowNotes key = MidiMiddleRowNotes.C_4_;
		Scales scale = Scales.Scale_1;

		// One note of a channel: start and length in steps (one step is one beat at the tempo) and its MIDI pitch.
		internal struct Note
		{
			public double Start, Length;
			public int Pitch, Row;
		}

		public MidiFile()
		{
			ReloadSequenceData();
		}

		public int BeatsPerMinute {
			get { return bpm; }
			set { bpm = Math.Max(1, value); }
		}

		public MidiMiddleRowNotes Key {
			get { return key; }
			set {
				bool changed = key != value;
				key = value;
				ReloadSequenceData();
				if (changed && SongLevelChangeEvent != null) SongLevelChangeEvent();
			}
		}

		public Scales Scale {
			get { return scale; }
			set {
				bool changed = scale != value;
				scale = value;
				ReloadSequenceData();
				if (changed && SongLevelChangeEvent != null) SongLevelChangeEvent();
			}
		}

		internal bool IsDrums(int channel) { return drums[channel]; }

		internal List<Note> GetNotes(int channel) { return notes[channel]; }

		public void ReloadSequenceData()
		{
			for (int c = 0; c < Channels; c++) Rebuild(c);
		}

		public void ClearSequenceData()
		{
			for (int c = 0; c < Channels; c++) ClearSequenceData(c);
		}

		public void ClearSequenceData(int channel)
		{
			for (int s = 0; s < Steps; s++)
				for (int r = 0; r < Rows; r++)
					lengths[channel, s, r] = octaveMods[channel, s, r] = stepMods[channel, s, r] = 0;
			Rebuild(channel);
		}

		public void SetOctave(int channel, int octave)
		{
			octaves[channel] = octave;
			Rebuild(channel);
		}

		// length: 1, 2, 4, 8 are that many steps (eighth, quarter, half, whole chips); 16 is two half-step notes.
		public void setSequenceData(int channel, int step, int row, int length, int octaveMod, int stepMod)
		{
			lengths[channel, step, row] = length;
			octaveMods[channel, step, row] = octaveMod;
			stepMods[channel, step, row] = stepMod;
			Rebuild(channel);
		}

		public void setProgram(int channel, int program) { programs[channel] = program; }

		public void SetChannelDrums(int channel, bool isDrums) { drums[channel] = isDrums; }

		// MIDI pitch of a row: the key's note plus the scale's steps, continuing the scale beyond the 8 rows.
		internal int RowPitch(int row)
		{
			int period = 1;
			while (period < Rows && ScaleHelper.RowNote(key, scale, period) - (int)key < 12) period++;
			int octave = (int)Math.Floor(row / (double)period);
			return ScaleHelper.RowNote(key, scale, row - octave * period) + 12 * octave;
		}

		void Rebuild(int channel)
		{
			var list = new List<Note>();
			for (int s = 0; s < Steps; s++) {
				for (int r = 0; r < Rows; r++) {
					int len = lengths[channel, s, r];
					if (len <= 0) continue;
					int pitch = RowPitch(r + stepMods[channel, s, r]) + 12 * (octaves[channel] + octaveMods[channel, s, r]);
					if (len == 16) {
						list.Add(new Note { Start = s, Length = 0.5, Pitch = pitch, Row = r });
						list.Add(new Note { Start = s + 0.5, Length = 0.5, Pitch = pitch, Row = r });
					} else {
						list.Add(new Note { Start = s, Length = len, Pitch = pitch, Row = r });
					}
				}
			}
			notes[channel] = list;
		}
	}
}
