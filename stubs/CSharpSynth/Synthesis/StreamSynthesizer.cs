// Stands in for CSharpSynth's StreamSynthesizer: renders each channel's notes, as its sequencer plays the
// loaded MidiFile, into float sample blocks with a plain oscillator-and-envelope voice per instrument kind
// (percussive noise and tone for drum kits, the samples of a user SFZ file where there is one).
using System;
using System.Collections.Generic;
using CSharpSynth.Banks;
using CSharpSynth.Midi;
using CSharpSynth.Sequencer;

namespace CSharpSynth.Synthesis
{
	public class StreamSynthesizer
	{
		readonly int sampleRate, audioChannels, bufferSize, polyphony;
		readonly List<Voice>[] voices = new List<Voice>[MidiFile.Channels];
		InstrumentBank bank;
		internal MidiSequencer Sequencer;

		public StreamSynthesizer(int sampleRate, int audioChannels, int bufferSize, int maxPolyphony)
		{
			this.sampleRate = sampleRate;
			this.audioChannels = Math.Max(1, audioChannels);
			this.bufferSize = bufferSize;
			polyphony = maxPolyphony;
			for (int i = 0; i < voices.Length; i++) voices[i] = new List<Voice>();
		}

		public int BufferSize { get { return bufferSize; } }
		internal int SampleRate { get { return sampleRate; } }
		public InstrumentBank SoundBank { get { return bank; } }

		int ActiveVoices {
			get { int n = 0; foreach (var v in voices) n += v.Count; return n; }
		}

		public void LoadBank(string bankPath)
		{
			bank = new InstrumentBank(bankPath);
		}

		// Renders the channel's block at the sequencer's sample time. False once nothing sounds in this
		// block and no note of the loop starts after it.
		public bool GetNext(int channel, float[] buffer)
		{
			Array.Clear(buffer, 0, buffer.Length);
			var seq = Sequencer;
			if (seq == null || seq.Midi == null || bank == null) return false;
			int frames = buffer.Length / audioChannels, t0 = seq.SampleTime, t1 = t0 + frames;
			double samplesPerStep = seq.SamplesPerStep;
			MidiFile midi = seq.Midi;
			List<Voice> list = voices[channel];
			bool notesAhead = false;
			Instrument inst = bank.getInstrument(midi.programs[channel]);
			if (seq.IsPlaying && MidiSequencer.ChannelOn(channel) && inst != null) {
				if (!inst.Loaded) inst.Load();
				foreach (var note in midi.GetNotes(channel)) {
					int start = (int)Math.Round(note.Start * samplesPerStep);
					if (start >= t1) { notesAhead = true; continue; }
					if (start < t0) continue;
					if (ActiveVoices >= polyphony && list.Count > 0) list.RemoveAt(0);
					if (ActiveVoices < polyphony)
						list.Add(new Voice(inst, midi.IsDrums(channel) || inst.IsDrums, note.Pitch, note.Row, start,
							(int)Math.Round(note.Length * samplesPerStep), sampleRate));
				}
			}
			for (int i = list.Count - 1; i >= 0; i--) {
				Voice v = list[i];
				for (int f = 0; f < frames; f++) {
					float s = v.Sample(t0 + f);
					for (int c = 0; c < audioChannels; c++) buffer[f * audioChannels + c] += s;
				}
				if (v.EndsBefore(t1)) list.RemoveAt(i);
			}
			for (int i = 0; i < buffer.Length; i++) buffer[i] = Math.Max(-1f, Math.Min(1f, buffer[i]));
			return list.Count > 0 || notesAhead;
		}

		public void IncrementSampleCounter()
		{
			if (Sequencer != null) Sequencer.SampleTime += bufferSize / audioChannels;
		}

		public void ClearActiveVoices()
		{
			foreach (var v in voices) v.Clear();
		}

		class Voice
		{
			const float Gain = 0.25f;
			readonly Instrument inst;
			readonly Instrument.SfzRegion region;
			readonly bool drums;
			readonly int row, start, length, rate, end;
			readonly double freq, attack, decay, sustain, release;

			public Voice(Instrument inst, bool drums, int pitch, int row, int start, int length, int rate)
			{
				this.inst = inst;
				this.drums = drums;
				this.row = row;
				this.start = start;
				this.length = Math.Max(1, length);
				this.rate = rate;
				freq = 440.0 * Math.Pow(2, (pitch - 69) / 12.0);
				region = inst.RegionFor(pitch);
				if (region != null && region.Data != null)
					freq = Math.Pow(2, (pitch - region.KeyCenter) / 12.0) * region.Rate;
				else region = null;
				attack = 0.005 * rate;
				release = 0.05 * rate;
				bool pluck = inst.Wave == Waveform.Pluck;
				decay = (pluck ? 0.3 : 0.15) * rate;
				sustain = pluck ? 0 : 0.7;
				end = drums ? start + (int)(0.4 * rate) : start + this.length + (int)release;
			}

			public bool EndsBefore(int t) { return t >= end; }

			public float Sample(int t)
			{
				if (t < start || t >= end) return 0f;
				double tau = t - start, sec = tau / rate;
				if (drums) return (float)(Gain * Drum(sec, t));
				double env = Level(Math.Min(tau, length));
				if (tau >= length) env *= 1 - (tau - length) / release;
				return (float)(Gain * env * Osc(tau));
			}

			double Level(double tau)
			{
				if (tau < attack) return tau / attack;
				return sustain + (1 - sustain) * Math.Exp(-(tau - attack) / decay);
			}

			double Osc(double tau)
			{
				if (region != null) {
					double pos = tau * freq / rate;
					int i = (int)pos;
					if (i + 1 >= region.Data.Length) return 0;
					return region.Data[i] + (region.Data[i + 1] - region.Data[i]) * (pos - i);
				}
				double p = tau * freq / rate;
				p -= Math.Floor(p);
				switch (inst.Wave) {
					case Waveform.Square: return p < 0.5 ? 0.6 : -0.6;
					case Waveform.Saw: return 0.7 * (2 * p - 1);
					case Waveform.Triangle: return 1 - 4 * Math.Abs(p - 0.5);
					case Waveform.Pluck: return 0.5 * (2 * p - 1) + 0.5 * Math.Sin(2 * Math.PI * p);
					default: return Math.Sin(2 * Math.PI * p);
				}
			}

			// Rows cycle through kick, snare, closed hat and a tom at the note's pitch.
			double Drum(double sec, int t)
			{
				switch (row % 4) {
					case 0: return Math.Sin(2 * Math.PI * (50 * sec + 3 * (1 - Math.Exp(-sec / 0.03)))) * Math.Exp(-sec / 0.15);
					case 1: return (0.6 * Noise(t) + 0.4 * Math.Sin(2 * Math.PI * 180 * sec)) * Math.Exp(-sec / 0.07);
					case 2: return 0.8 * (Noise(t) - Noise(t - 1)) * Math.Exp(-sec / 0.02);
					default: return Math.Sin(2 * Math.PI * freq / 2 * sec) * Math.Exp(-sec / 0.12);
				}
			}

			double Noise(int t)
			{
				uint x = (uint)(t * 747796405 + start * 2891336453u + 1);
				x ^= x >> 16; x *= 0x7feb352d; x ^= x >> 15; x *= 0x846ca68b; x ^= x >> 16;
				return x / (double)uint.MaxValue * 2 - 1;
			}
		}
	}
}
