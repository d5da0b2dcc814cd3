// Stands in for CSharpSynth's Instrument: one entry of the bank with the settings the game reads (drums,
// default octave, robot kinds) and what its voice needs: an oscillator kind, or the samples of a user SFZ file.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;

namespace CSharpSynth.Banks
{
	internal enum Waveform { Sine, Square, Saw, Triangle, Pluck, Drums }

	public class Instrument
	{
		public string Name;
		internal string SfzPath;
		public bool IsDrums;
		public int DefaultOctave;
		public int BandMember;
		public int ModularBandMember;
		internal Waveform Wave;
		public bool Loaded { get; private set; }
		internal List<SfzRegion> Regions { get; private set; }

		internal class SfzRegion
		{
			public int LoKey = 0, HiKey = 127, KeyCenter = 60;
			public float[] Data;
			public int Rate;
		}

		// A bank line: "name/key=value/..." with drums, octave, band, modular and wave; other fields are ignored.
		internal static Instrument FromBankLine(string line)
		{
			string[] fields = line.Split('/');
			var inst = new Instrument { Name = fields[0].Trim() };
			inst.IsDrums = inst.Name.IndexOf("drum", StringComparison.OrdinalIgnoreCase) >= 0;
			inst.Wave = GuessWave(inst.Name, inst.IsDrums);
			for (int i = 1; i < fields.Length; i++) {
				string[] kv = fields[i].Split('=');
				if (kv.Length != 2) continue;
				string k = kv[0].Trim().ToLowerInvariant(), v = kv[1].Trim();
				int n;
				bool isInt = int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out n);
				switch (k) {
					case "drums": inst.IsDrums = v == "1" || v.Equals("true", StringComparison.OrdinalIgnoreCase); break;
					case "octave": if (isInt) inst.DefaultOctave = n; break;
					case "band": if (isInt) inst.BandMember = n; break;
					case "modular": if (isInt) inst.ModularBandMember = n; break;
					case "wave": Waveform w; if (Enum.TryParse(v, true, out w)) inst.Wave = w; break;
				}
			}
			if (inst.IsDrums) inst.Wave = Waveform.Drums;
			return inst;
		}

		internal static Waveform GuessWave(string name, bool drums)
		{
			string n = name.ToLowerInvariant();
			if (drums) return Waveform.Drums;
			if (n.Contains("bass")) return Waveform.Saw;
			if (n.Contains("guitar")) return Waveform.Pluck;
			if (n.Contains("sq")) return Waveform.Square;
			if (n.Contains("synth")) return Waveform.Saw;
			if (n.Contains("piano") || n.Contains("key")) return Waveform.Triangle;
			return Waveform.Sine;
		}

		// Loads an SFZ instrument's samples; oscillator instruments have nothing to read.
		internal void Load()
		{
			if (Loaded) return;
			Loaded = true;
			if (SfzPath == null) return;
			try {
				Regions = ParseSfz(SfzPath);
			} catch (Exception e) {
				UnityEngine.Debug.LogWarning("Could not read SFZ " + SfzPath + ": " + e.Message);
				Regions = null;
			}
		}

		internal void Unload()
		{
			Loaded = false;
			Regions = null;
		}

		/// <summary>
		/// A pitch outside every region's lokey to hikey range gets the nearest region here, with
		/// ties going to the earliest region. Where several regions cover the pitch, only the first
		/// is taken. Under the SFZ format, such a note would play no region at all, and every
		/// overlapping region would sound together.
		/// </summary>
		internal SfzRegion RegionFor(int pitch)
		{
			if (Regions == null || Regions.Count == 0) return null;
			SfzRegion best = null;
			int bestDist = int.MaxValue;
			foreach (var r in Regions) {
				int d = pitch < r.LoKey ? r.LoKey - pitch : pitch > r.HiKey ? pitch - r.HiKey : 0;
				if (d < bestDist) { best = r; bestDist = d; }
			}
			return best;
		}

		static readonly Regex opcode = new Regex(@"(\w+)=(.*?)(?=\s+\w+=|\s*$)");

		static List<SfzRegion> ParseSfz(string path)
		{
			string dir = Path.GetDirectoryName(path);
			var regions = new List<SfzRegion>();
			var global = new Dictionary<string, string>();
			var group = new Dictionary<string, string>();
			Dictionary<string, string> current = null;
			string section = null;
			Action flush = () => {
				if (section == "region") regions.Add(MakeRegion(dir, global, group, current));
			};
			foreach (string raw in File.ReadAllLines(path)) {
				string line = raw;
				int comment = line.IndexOf("//", StringComparison.Ordinal);
				if (comment >= 0) line = line.Substring(0, comment);
				foreach (string part in Regex.Split(line, @"(?=<)")) {
					string text = part;
					var header = Regex.Match(text, @"^\s*<(\w+)>");
					if (header.Success) {
						flush();
						section = header.Groups[1].Value.ToLowerInvariant();
						current = section == "global" ? global : section == "group" ? (group = new Dictionary<string, string>()) : new Dictionary<string, string>();
						text = text.Substring(header.Length);
					}
					if (current == null) continue;
					foreach (Match m in opcode.Matches(text)) current[m.Groups[1].Value.ToLowerInvariant()] = m.Groups[2].Value.Trim();
				}
			}
			flush();
			return regions;
		}

		static SfzRegion MakeRegion(string dir, params Dictionary<string, string>[] layers)
		{
			var all = new Dictionary<string, string>();
			foreach (var l in layers) foreach (var kv in l) all[kv.Key] = kv.Value;
			var r = new SfzRegion();
			string v;
			if (all.TryGetValue("key", out v)) r.LoKey = r.HiKey = r.KeyCenter = ParseKey(v);
			if (all.TryGetValue("lokey", out v)) r.LoKey = ParseKey(v);
			if (all.TryGetValue("hikey", out v)) r.HiKey = ParseKey(v);
			if (all.TryGetValue("pitch_keycenter", out v)) r.KeyCenter = ParseKey(v);
			if (all.TryGetValue("sample", out v)) {
				string sample = Path.Combine(dir, v.Replace('\\', Path.DirectorySeparatorChar));
				if (File.Exists(sample)) r.Data = ReadWav(sample, out r.Rate);
			}
			return r;
		}

		static int ParseKey(string v)
		{
			int n;
			if (int.TryParse(v, out n)) return n;
			var m = Regex.Match(v.ToLowerInvariant(), @"^([a-g])([#b]?)(-?\d+)$");
			if (!m.Success) return 60;
			int[] semis = { 9, 11, 0, 2, 4, 5, 7 };
			int note = semis[m.Groups[1].Value[0] - 'a'] + (m.Groups[2].Value == "#" ? 1 : m.Groups[2].Value == "b" ? -1 : 0);
			return note + 12 * (int.Parse(m.Groups[3].Value) + 1);
		}

		// Reads a PCM (8/16/24/32-bit) or float WAV file, mixed down to mono.
		static float[] ReadWav(string path, out int rate)
		{
			rate = 44100;
			using (var br = new BinaryReader(File.OpenRead(path))) {
				if (new string(br.ReadChars(4)) != "RIFF") return null;
				br.ReadInt32();
				if (new string(br.ReadChars(4)) != "WAVE") return null;
				int format = 1, channels = 1, bits = 16;
				while (br.BaseStream.Position + 8 <= br.BaseStream.Length) {
					string id = new string(br.ReadChars(4));
					int size = br.ReadInt32();
					long next = br.BaseStream.Position + size + (size & 1);
					if (id == "fmt ") {
						format = br.ReadInt16(); channels = br.ReadInt16(); rate = br.ReadInt32();
						br.ReadInt32(); br.ReadInt16(); bits = br.ReadInt16();
					} else if (id == "data") {
						int bytes = bits / 8, frames = size / (bytes * channels);
						var data = new float[frames];
						for (int f = 0; f < frames; f++) {
							float sum = 0;
							for (int c = 0; c < channels; c++) {
								if (format == 3 && bits == 32) sum += br.ReadSingle();
								else if (bits == 8) sum += (br.ReadByte() - 128) / 128f;
								else if (bits == 16) sum += br.ReadInt16() / 32768f;
								else if (bits == 24) { int b0 = br.ReadByte(), b1 = br.ReadByte(), b2 = (sbyte)br.ReadByte(); sum += ((b2 << 16) | (b1 << 8) | b0) / 8388608f; }
								else sum += br.ReadInt32() / 2147483648f;
							}
							data[f] = sum / channels;
						}
						return data;
					}
					br.BaseStream.Position = next;
				}
			}
			return null;
		}
	}
}
