// Speech (job 25), the voice recorder (job 26) and the flite voice generator (job 27).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

public class SpeechTests {
	// The speech test screen as the start opens it, with its reader (the kal voice and the dictionary).
	static TTSTestUI TestScreen() {
		TestGame.OpenScene("Speech");
		return UnityEngine.Object.FindObjectOfType<TTSTestUI>();
	}

	static void Click(Component page, string button) {
		EventSystem.Click(page.transform.Find(button).gameObject);
	}

	[Fact]
	public void ReaderSpeaksEachWordsPhonemeClipsInOrderAndRevealsTheWords() {
		var ui = TestScreen();
		var reader = TTSReader.singleton;
		int done = 0;
		reader.OnDoneReading += () => done++;
		// "zap" is not in the dictionary: it is sounded out letter by letter.
		const string text = "Hello robots, <b>zap</b> the band!";
		ui.inputField.text = text;
		Click(ui, "Speak");
		var clips = new List<string>();
		var shown = new List<string>();
		Assert.True(Player.RunUntil(() => {
			if (reader.audioSource.isPlaying && (clips.Count == 0 || clips[clips.Count - 1] != reader.audioSource.clip.name)) {
				clips.Add(reader.audioSource.clip.name);
			}
			shown.Add(ui.currentWordsText.text);
			return done > 0;
		}, 1200));
		Assert.Equal("HH AH L OW R OW B AA T S Z AA P DH AH B AE N D", string.Join(" ", clips));
		Assert.Equal(string.Join(" ", clips) + " ", ui.currentPhonemesText.text);
		// Words appear in order, a word partly shown keeps its bold tag closed, and the whole text ends shown.
		int hello = shown.IndexOf("He"), robots = shown.IndexOf("Hello rob"), zap = shown.IndexOf("Hello robots, <b>za</b>");
		Assert.True(hello >= 0 && hello < robots && robots < zap, string.Join("|", shown.Distinct()));
		Assert.Equal(text, shown.Last());
	}

	[Fact]
	public void StopSpeakingEndsTheReadingWithoutDone() {
		var ui = TestScreen();
		var reader = TTSReader.singleton;
		int done = 0;
		reader.OnDoneReading += () => done++;
		reader.StartSpeaking("Hello robots. Play the band.");
		Player.Run(30);
		reader.StopSpeaking();
		var clip = reader.audioSource.clip;
		Player.Run(300);
		Assert.Equal(0, done);
		Assert.Same(clip, reader.audioSource.clip);
		Assert.Equal("", reader.currentPhonemes);
		// The word being revealed stops with the reading.
		Assert.Equal("", reader.currentWords);
	}

	// A handed-in signal whose 16-bit value is its sample index (mod 20000), so each saved sample tells where it came from.
	static float Signal(int i) {
		return (i % 20000 + 0.5f) / 32767f;
	}

	static string Tag(BinaryReader r) {
		return new string(r.ReadChars(4));
	}

	// A 16-bit mono PCM WAV file's samples, its header checked.
	static short[] ReadWav(string path) {
		const int rate = 44100;
		var r = new BinaryReader(File.OpenRead(path));
		Assert.Equal("RIFF", Tag(r));
		int riffSize = r.ReadInt32();
		Assert.Equal("WAVE", Tag(r));
		Assert.Equal("fmt ", Tag(r));
		Assert.Equal(16, r.ReadInt32());
		Assert.Equal(1, r.ReadInt16());
		Assert.Equal(1, r.ReadInt16());
		Assert.Equal(rate, r.ReadInt32());
		Assert.Equal(rate * 2, r.ReadInt32());
		Assert.Equal(2, r.ReadInt16());
		Assert.Equal(16, r.ReadInt16());
		Assert.Equal("data", Tag(r));
		var samples = new short[r.ReadInt32() / 2];
		Assert.Equal(36 + samples.Length * 2, riffSize);
		for (int i = 0; i < samples.Length; i++) {
			samples[i] = r.ReadInt16();
		}
		Assert.Equal(r.BaseStream.Length, r.BaseStream.Position);
		return samples;
	}

	[Fact]
	public void RecorderRecordsEachPhonemeAndSavesTrimmedWavs() {
		TestGame.OpenScene("VoiceRecorder");
		var recorder = UnityEngine.Object.FindObjectOfType<TTSVoiceRecorder>();
		Microphone.SetInput(Enumerable.Range(0, 12 * 44100).Select(Signal).ToArray());
		Click(recorder.instructionsParent.transform, "Start");
		TestGame.RunUntil(() => recorder.adjustParent.activeSelf, "the three readings did not end", 3000);
		// Each phoneme is played back from the recording; AA is trimmed with the sliders first (the end kept past the start).
		foreach (string phoneme in Enum.GetNames(typeof(Phonemes))) {
			Assert.Equal(phoneme, recorder.adjustPhonemeName.text);
			if (phoneme == "AA") {
				recorder.startSlider.value = 0.5f;
				recorder.endSlider.value = 0.4f;
			}
			Click(recorder.adjustParent.transform, "PlayRecording");
			Click(recorder.adjustParent.transform, "Next");
		}
		Assert.True(recorder.reviewSaveParent.activeSelf);
		recorder.voiceName.text = "Mine";
		// The preview speaks with the recorded clips (44.1 kHz; the kal voice's are 8 kHz).
		Click(recorder.reviewSaveParent.transform, "Preview");
		TestGame.RunUntil(() => recorder.reader.audioSource.isPlaying, "the preview did not speak");
		Assert.Equal(44100, recorder.reader.audioSource.clip.frequency);
		Click(recorder.reviewSaveParent.transform, "Save");

		string folder = Path.Combine(Application.persistentDataPath, "Voices", "Mine");
		Assert.Equal(39, Directory.GetFiles(folder, "*.wav").Length);
		var aa = ReadWav(Path.Combine(folder, "AA.wav"));
		Assert.InRange(aa.Length, 5291, 5293);
		Assert.Equal(264600 % 20000, aa[0]);
		// An untrimmed phoneme spans the frames its reference clip played, from the recorded signal in order.
		var zh = ReadWav(Path.Combine(folder, "ZH.wav"));
		float played = GameStart.KalVoice().GetPhonemeClipWithEnumVal(Phonemes.ZH).audioClip.length * 44100;
		Assert.InRange(zh.Length, played - 735, played + 2 * 735);
		for (int i = 1; i < zh.Length; i++) {
			Assert.Equal((zh[i - 1] + 1) % 20000, zh[i]);
		}
	}

	// Cancel while the sentence is read stops the reading; Start after it reads the three passes once.
	[Fact]
	public void RecorderCancelStopsTheReading() {
		TestGame.OpenScene("VoiceRecorder");
		var recorder = UnityEngine.Object.FindObjectOfType<TTSVoiceRecorder>();
		Click(recorder.instructionsParent.transform, "Start");
		Player.Run(6 * 60);
		Click(recorder.readRecordParent.transform, "Cancel");
		Player.Run(6 * 60);
		Assert.True(recorder.instructionsParent.activeSelf);
		Click(recorder.instructionsParent.transform, "Start");
		float started = Time.time;
		TestGame.RunUntil(() => recorder.adjustParent.activeSelf, "the three readings did not end", 3000);
		Assert.True(Time.time - started >= 36f);
	}

	[Fact]
	public void FliteVoiceGeneratorWritesTheKalVoiceAsShipped() {
		string folder = Path.Combine(Application.dataPath, "Voices", "kal");
		if (Directory.Exists(folder)) {
			Directory.Delete(folder, true);
		}
		// The scene's generator runs flite for each phoneme as it opens; flite makes the voice the game ships.
		TestGame.OpenScene("VoiceGenerator");
		foreach (string phoneme in Enum.GetNames(typeof(Phonemes))) {
			Assert.Equal(Resources.Load<TextAsset>("Voices/kal/" + phoneme).bytes, File.ReadAllBytes(Path.Combine(folder, phoneme + ".wav")));
		}
		Assert.Equal(39, Directory.GetFiles(folder).Length);
	}
}
