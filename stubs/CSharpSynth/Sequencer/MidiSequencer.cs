// Stands in for CSharpSynth's MidiSequencer: plays the loaded MidiFile as a 16-step loop (one step per beat
// at the file's tempo) on its synthesizer, keeps the render position and asks the game for the next loop.
using System;
using CSharpSynth.Midi;
using CSharpSynth.Synthesis;

namespace CSharpSynth.Sequencer
{
	public class MidiSequencer
	{
		public delegate void SequencerLoadNextHandler();
		public static event SequencerLoadNextHandler SequencerLoadNext;
		// Channels switched off here render silence.
		public static bool[] toggleChannels;

		readonly StreamSynthesizer synth;
		MidiFile midi;
		bool playing;

		public bool Looping;
		public int SampleTime;

		public MidiSequencer(StreamSynthesizer synth)
		{
			this.synth = synth;
			synth.Sequencer = this;
		}

		internal MidiFile Midi { get { return midi; } }
		internal bool IsPlaying { get { return playing; } }

		internal double SamplesPerStep {
			get { return midi == null ? 0 : synth.SampleRate * 60.0 / midi.BeatsPerMinute; }
		}

		public int EndSampleTime {
			get { return (int)Math.Round(SamplesPerStep * MidiFile.Steps); }
		}

		internal static bool ChannelOn(int channel)
		{
			return toggleChannels == null || channel >= toggleChannels.Length || toggleChannels[channel];
		}

		public void LoadMidi(MidiFile file)
		{
			midi = file;
			SampleTime = 0;
		}

		public void Play()
		{
			playing = midi != null;
		}

		public void Stop(bool immediate)
		{
			playing = false;
			SampleTime = 0;
			if (immediate) synth.ClearActiveVoices();
		}

		// Starts the next pass of the loop at the given tempo and lets the listeners set its notes.
		public void LoadNext(int bpm)
		{
			if (midi != null) midi.BeatsPerMinute = bpm;
			SampleTime = 0;
			synth.ClearActiveVoices();
			if (SequencerLoadNext != null) SequencerLoadNext();
		}
	}
}
