// Stands in for CSharpSynth's helper namespace (CSharpSynthHelpers): the song key and scale types that
// MidiFile.Key / MidiFile.Scale carry and the game saves, and the scale table that names and pitches the
// eight note rows. Kept here because the synth stand-in and the game both use these types.
namespace CSharpSynthHelpers
{
	/// <summary>
	/// The song key: the MIDI note of the bottom row, one per semitone from middle C.
	/// </summary>
	public enum MidiMiddleRowNotes
	{
		C_4_ = 60, Db_4_ = 61, D_4_ = 62, Eb_4_ = 63, E_4_ = 64, F_4_ = 65,
		Gb_4_ = 66, G_4_ = 67, Ab_4_ = 68, A_4_ = 69, Bb_4_ = 70, B_4_ = 71
	}

	public enum Scales
	{
		Scale_1, Scale_2, Scale_3, Scale_4, Scale_5, Scale_6,
		Scale_7, Scale_8, Scale_9, Scale_10, Scale_11, Scale_12
	}

	public static class ScaleHelper
	{
		// Semitones above the key for rows 0 (bottom) to 7: major, natural minor, dorian, phrygian,
		// lydian, mixolydian, locrian, harmonic minor, melodic minor, major pentatonic, minor
		// pentatonic, blues.
		static readonly int[][] rowSteps = {
			new[] {0, 2, 4, 5, 7, 9, 11, 12}, new[] {0, 2, 3, 5, 7, 8, 10, 12},
			new[] {0, 2, 3, 5, 7, 9, 10, 12}, new[] {0, 1, 3, 5, 7, 8, 10, 12},
			new[] {0, 2, 4, 6, 7, 9, 11, 12}, new[] {0, 2, 4, 5, 7, 9, 10, 12},
			new[] {0, 1, 3, 5, 6, 8, 10, 12}, new[] {0, 2, 3, 5, 7, 8, 11, 12},
			new[] {0, 2, 3, 5, 7, 9, 11, 12}, new[] {0, 2, 4, 7, 9, 12, 14, 16},
			new[] {0, 3, 5, 7, 10, 12, 15, 17}, new[] {0, 3, 5, 6, 7, 10, 12, 15}
		};

		static readonly string[] noteNames = {"C", "C#", "D", "D#", "E", "F", "F#", "G", "G#", "A", "A#", "B"};

		/// <summary>
		/// MIDI note of a row (0 = bottom) in the key and scale, before octave and step modifiers.
		/// </summary>
		public static int RowNote(MidiMiddleRowNotes key, Scales scale, int row)
		{
			return (int)key + rowSteps[(int)scale][row];
		}

		/// <summary>
		/// Names of the eight rows, bottom first, e.g. C major gives C4 D4 E4 F4 G4 A4 B4 C5.
		/// </summary>
		public static string[] GenerateScaleStrings(MidiMiddleRowNotes key, Scales scale)
		{
			string[] names = new string[8];
			for (int row = 0; row < 8; row++) {
				int note = RowNote(key, scale, row);
				names[row] = noteNames[note % 12] + (note / 12 - 1);
			}
			return names;
		}
	}
}
