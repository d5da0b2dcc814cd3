// The speech assets as Unity imports them: the pronouncing dictionary (src/Resources/Speech/Dictionary.txt) and the
// kal voice, whose phoneme clips are the WAVs FliteVoiceGenerator made with flite (src/Resources/Voices/kal).
using System;
using System.IO;
using UnityEngine;

public static partial class GameStart {
	static TTSVoice kalVoice;

	// The voice asset, loaded once and deserialized as Unity does when it loads an asset.
	public static TTSVoice KalVoice() {
		if (kalVoice == null) {
			var names = Enum.GetNames(typeof(Phonemes));
			var voice = ScriptableObject.CreateInstance<TTSVoice>();
			voice.name = "kal";
			voice.phonemeClips = new PhonemeClip[names.Length];
			for (int i = 0; i < names.Length; i++) {
				voice.phonemeClips[i] = new PhonemeClip { phoneme = (Phonemes)i, audioClip = Wav(names[i], Resources.Load<TextAsset>("Voices/kal/" + names[i]).bytes) };
			}
			voice.OnAfterDeserialize();
			kalVoice = voice;
		}
		return kalVoice;
	}

	// The reader with its audio source, the kal voice and the pronouncing dictionary.
	public static TTSReader AddReader(Transform parent = null) {
		var reader = Add<TTSReader>("TTSReader", parent);
		reader.audioSource = reader.gameObject.AddComponent<AudioSource>();
		reader.voice = KalVoice();
		reader.wordDictionaryTextAsset = Resources.Load<TextAsset>("Speech/Dictionary");
		return reader;
	}

	// A 16-bit PCM WAV file as an AudioClip.
	public static AudioClip Wav(string name, byte[] bytes) {
		var r = new BinaryReader(new MemoryStream(bytes));
		r.ReadBytes(12);
		int channels = 1, rate = 0;
		while (true) {
			string id = new string(r.ReadChars(4));
			int size = r.ReadInt32();
			if (id == "fmt ") {
				r.ReadInt16();
				channels = r.ReadInt16();
				rate = r.ReadInt32();
				r.ReadBytes(size - 8);
			} else if (id == "data") {
				var data = new float[size / 2];
				for (int i = 0; i < data.Length; i++) {
					data[i] = r.ReadInt16() / 32768f;
				}
				var clip = AudioClip.Create(name, data.Length / channels, channels, rate, false);
				clip.SetData(data, 0);
				return clip;
			} else {
				r.ReadBytes(size);
			}
		}
	}
}
