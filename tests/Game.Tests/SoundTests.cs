// The synthesizer renders a channel's loop (jobs 23) and sound effects play (job 24).
using System;
using CSharpSynth.Sequencer;
using CSharpSynthHelpers;
using UnityEngine;
using Xunit;

public class SoundTests : IDisposable {
	static GameLevelData playing;

	// As a puzzle does: the sequencer's LoadNext plays the loop on channel 0.
	static void LoadNext() {
		UnitySynthTest.singleton.PlayLoop(0, 0, playing, 1f);
	}

	public void Dispose() {
		MidiSequencer.SequencerLoadNext -= LoadNext;
	}

	// Boots, gives the game a song with loop "test" on channel 0 (a sine instrument), starts the audio and runs
	// until the first pass is rendered.
	static UnitySynthTest Play(int bpm, MidiMiddleRowNotes key, Scales scale, LevelData loop) {
		TestGame.Boot();
		var song = new SongData { bpm = bpm, key = key, scale = scale };
		song.loops.Add(loop.name, loop);
		song.channels[0].levels[0] = loop.name;
		song.channels[0].instrumentName = "nur pad";
		GameManager.singleton.songData = song;
		var synth = UnitySynthTest.singleton;
		synth.songData = song;
		synth.SetMidiFileProgram(0, song.channels[0].instrumentName);
		playing = new GameLevelData(loop.name, 0, 0);
		MidiSequencer.SequencerLoadNext += LoadNext;
		synth.StopAudio(false);
		TestGame.RunUntil(() => synth.midiSequencer.SampleTime >= synth.midiSequencer.EndSampleTime, "loop not rendered");
		return synth;
	}

	static float[] Samples(AudioClip clip, int from, int to) {
		var data = new float[to - from];
		clip.GetData(data, from);
		return data;
	}

	// Frequency from upward zero crossings.
	static double Pitch(float[] s) {
		int first = -1, last = -1, n = 0;
		for (int i = 1; i < s.Length; i++) {
			if (s[i - 1] < 0 && s[i] >= 0) {
				if (first < 0) first = i; else n++;
				last = i;
			}
		}
		return n * 44100.0 / (last - first);
	}

	[Fact]
	public void LoopRendersItsNotesAtTheirStepsAndPitches() {
		var loop = new LevelData("test");
		loop.SetGoalData(2, 0, 2);
		loop.SetGoalData(9, 4, 1);
		var synth = Play(100, MidiMiddleRowNotes.D_4_, Scales.Scale_2, loop);

		AudioClip clip = synth.audioSourcesA[0].clip;
		Assert.Equal("test", clip.name);
		int step = 44100 * 60 / 100;
		Assert.Equal(16 * step, clip.samples);
		var expected = new[] { 440 * Math.Pow(2, (ScaleHelper.RowNote(MidiMiddleRowNotes.D_4_, Scales.Scale_2, 0) - 69) / 12.0),
			440 * Math.Pow(2, (ScaleHelper.RowNote(MidiMiddleRowNotes.D_4_, Scales.Scale_2, 4) - 69) / 12.0) };
		Assert.Equal(expected[0], Pitch(Samples(clip, 2 * step + step / 10, 4 * step - step / 10)), expected[0] * 0.01);
		Assert.Equal(expected[1], Pitch(Samples(clip, 9 * step + step / 10, 10 * step - step / 10)), expected[1] * 0.01);
		// Silence before the first note, between the notes (after a short release) and after the last one.
		Assert.All(Samples(clip, 0, 2 * step), s => Assert.Equal(0f, s));
		Assert.All(Samples(clip, 4 * step + step / 5, 9 * step), s => Assert.Equal(0f, s));
		Assert.All(Samples(clip, 10 * step + step / 5, 16 * step), s => Assert.Equal(0f, s));
	}

	// At the tempo the synth starts with, the timers keep the start's clip: the next pass is scheduled on set B
	// and takes the rendered clip from the cache.
	[Fact]
	public void NextPassPlaysOnSetBFromTheCache() {
		var loop = new LevelData("test");
		loop.SetGoalData(0, 3, 4);
		var synth = Play(120, MidiMiddleRowNotes.C_4_, Scales.Scale_1, loop);
		AudioClip first = synth.audioSourcesA[0].clip;

		TestGame.RunUntil(() => synth.timerAudioSource == synth.timerAudioSourceB, "timer B never took over", 700);
		Assert.True(synth.timerAudioSourceB.isPlaying);
		Assert.True(synth.audioSourcesB[0].isPlaying);
		Assert.Same(first, synth.audioSourcesB[0].clip);
		Assert.False(synth.fillingChannel[0]);
		Assert.Single(synth.cacheData.clips);
	}

	[Fact]
	public void VolumeEffectHalvesWhatPassesThrough() {
		var loop = new LevelData("test");
		loop.SetGoalData(0, 2, 8);
		loop.effects.Add(EffectsManager.EffectType.Volume);
		loop.volume = 0.5f;
		var synth = Play(120, MidiMiddleRowNotes.C_4_, Scales.Scale_1, loop);

		AudioSource source = synth.audioSourcesA[0];
		Assert.NotNull(source.GetComponent<AudioVolumeFilter>());
		var output = new float[1024];
		source.GetOutputData(output, 0);
		var clipData = Samples(source.clip, source.timeSamples - 1023, source.timeSamples + 1);
		Assert.Contains(clipData, s => Math.Abs(s) > 0.05f);
		for (int i = 0; i < output.Length; i++) {
			Assert.Equal(clipData[i] * 0.5f, output[i], 1e-6f);
		}
	}

	// A menu button's click plays the button sound, which is not silent.
	[Fact]
	public void ButtonClickPlaysANonSilentSound() {
		TestGame.Boot();
		UnityEngine.EventSystems.EventSystem.Click(NewMenuManager.singleton.mainMenu.transform.Find("Options").gameObject);

		Assert.True(TestGame.PlaysSound(SFXManager.SFX.ButtonPressed));
		var player = SFXManager.singleton.GetComponentInChildren<SfxrAudioPlayer>();
		var data = Samples(player.audioSource.clip, 0, player.audioSource.clip.samples);
		Assert.Contains(data, s => Math.Abs(s) > 0.05f);
	}

	// Each effect plays once a frame; another effect in the same frame and the same one next frame play.
	[Fact]
	public void SoundEffectPlaysOncePerFrame() {
		TestGame.Boot();
		var sfx = SFXManager.singleton;
		Assert.NotNull(sfx.PlaySFX(SFXManager.SFX.ChipPlaced));
		Assert.Null(sfx.PlaySFX(SFXManager.SFX.ChipPlaced));
		Assert.NotNull(sfx.PlaySFX(SFXManager.SFX.Nope));
		Player.Frame();
		Assert.NotNull(sfx.PlaySFX(SFXManager.SFX.ChipPlaced));
	}
}
