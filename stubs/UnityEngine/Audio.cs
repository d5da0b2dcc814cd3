// Stand-in for UnityEngine's audio (engine absent): clips with real samples, sources whose play position follows the
// audio clock (Player.AudioTime), game filters (OnAudioFilterRead) run on what a source outputs, the built-in
// filters' parameters, a microphone fed by tests, and the mixer types. Nothing is played aloud.
using System;

namespace UnityEngine {
	public enum FFTWindow { Triangle = 1, Hamming, Hanning, Blackman, BlackmanHarris }

	public struct AudioConfiguration {
		public int sampleRate;
		public int dspBufferSize;
	}

	public static class AudioSettings {
		static AudioConfiguration config = new AudioConfiguration { sampleRate = 44100, dspBufferSize = 1024 };
		public static double dspTime => Player.AudioTime;
		public static AudioConfiguration GetConfiguration() => config;
		public static bool Reset(AudioConfiguration config) { AudioSettings.config = config; return true; }
		public static void GetDSPBufferSize(out int bufferLength, out int numBuffers) { bufferLength = config.dspBufferSize; numBuffers = 4; }
	}

	public sealed class AudioClip : Object {
		float[] data;
		// Brings a recording (Microphone) clip up to date before it is read or written.
		internal Action sync;
		public int samples { get; private set; }
		public int channels { get; private set; }
		public int frequency { get; private set; }
		public float length => samples / (float)frequency;

		AudioClip() { }

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) {
			if (channels < 1) { Debug.LogError("Number of channels in created clip must be greater than 0."); return null; }
			if (frequency < 1) { Debug.LogError("Frequency in created clip must be greater than 0."); return null; }
			if (lengthSamples < 1) { Debug.LogError("Length of created clip must be larger than 0."); return null; }
			return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, data = new float[lengthSamples * channels] };
		}

		// offsetSamples counts frames; past the end of the clip the copy wraps to its start.
		public bool SetData(float[] data, int offsetSamples) => Copy(data, offsetSamples, true);
		public bool GetData(float[] data, int offsetSamples) => Copy(data, offsetSamples, false);
		bool Copy(float[] buf, int offsetSamples, bool write) {
			if (buf == null || offsetSamples < 0 || offsetSamples >= samples) { Debug.LogError("AudioClip." + (write ? "SetData" : "GetData") + " failed; invalid data or offsetSamples."); return false; }
			sync?.Invoke();
			for (int i = 0, j = offsetSamples * channels % data.Length; i < buf.Length; i++, j = (j + 1) % data.Length)
				if (write) data[j] = buf[i]; else buf[i] = data[j];
			return true;
		}
		internal float Sample(long frame, int channel) => data[(int)(frame % samples) * channels + channel];
		internal void Put(long frame, float v) => data[(int)(frame % samples) * channels] = v;
	}

	public sealed class AudioSource : Behaviour {
		AudioClip m_Clip;
		bool playing, m_Loop, m_IgnorePause;
		// Play position in frames at the clock time anchor; the scheduled start on the clock.
		double pos, anchor, start;
		float m_Volume = 1f, m_Pitch = 1f;

		public bool mute { get; set; }

		static AudioSource() { Player.OnFrame += RunFilters; }

		// Advances the position to the clock; a non-looping source stops at the end of its clip.
		internal void Sync() {
			double now = AudioSettings.dspTime;
			if (playing && m_Clip != null && (m_IgnorePause || !AudioListener.pause)) {
				double from = Math.Max(anchor, start);
				if (now > from) pos += (now - from) * m_Clip.frequency * m_Pitch;
				int n = m_Clip.samples;
				if (pos < 0 || pos >= n) { if (m_Loop) pos = (pos % n + n) % n; else Halt(); }
			}
			anchor = now;
		}
		void Halt() { playing = false; pos = 0; }

		public AudioClip clip {
			get => m_Clip;
			set {
				if (ReferenceEquals(value, m_Clip)) return;
				Sync();
				Halt();
				m_Clip = value;
			}
		}
		public float volume { get => m_Volume; set => m_Volume = Mathf.Clamp01(value); }
		public float pitch { get => m_Pitch; set { Sync(); m_Pitch = Mathf.Clamp(value, -3f, 3f); } }
		public bool loop { get => m_Loop; set { Sync(); m_Loop = value; } }
		public bool ignoreListenerPause { get => m_IgnorePause; set { Sync(); m_IgnorePause = value; } }
		// True from Play (or PlayScheduled) until Stop or the end of a non-looping clip.
		public bool isPlaying { get { Sync(); return playing; } }
		public int timeSamples {
			get { Sync(); return (int)pos; }
			set { Sync(); if (m_Clip != null) pos = Math.Max(0, Math.Min(value, m_Clip.samples - 1)); }
		}

		// Starting a playing source restarts its clip; a stopped one starts where timeSamples was set.
		public void PlayScheduled(double time) {
			Sync();
			if (m_Clip == null) return;
			if (playing) pos = 0;
			playing = true;
			start = time;
		}
		public void Play() => PlayScheduled(AudioSettings.dspTime);
		public void Stop() { Sync(); Halt(); }

		// The last frames up to the play position, interleaved, through the game's filters, then volume.
		float[] Output(int frames, out int ch) {
			Sync();
			ch = m_Clip != null ? m_Clip.channels : 1;
			var buf = new float[frames * ch];
			if (playing && m_Clip != null && AudioSettings.dspTime >= start) {
				long last = (long)pos;
				for (int f = 0; f < frames; f++) {
					long fr = last - frames + 1 + f;
					if (fr < 0) { if (!m_Loop) continue; fr += m_Clip.samples * ((-fr) / m_Clip.samples + 1); }
					for (int c = 0; c < ch; c++) buf[f * ch + c] = m_Clip.Sample(fr, c);
				}
			}
			if (gameObject != null) ApplyFilters(gameObject, buf, ch);
			float v = mute ? 0f : m_Volume;
			for (int i = 0; i < buf.Length; i++) buf[i] *= v;
			return buf;
		}

		public void GetOutputData(float[] samples, int channel) {
			var buf = Output(samples.Length, out int ch);
			for (int i = 0; i < samples.Length; i++) samples[i] = buf[i * ch + channel % ch];
		}

		// Magnitudes of the windowed FFT of the last 2 * samples.Length output frames.
		public void GetSpectrumData(float[] samples, int channel, FFTWindow window) {
			int n = samples.Length;
			if (n < 64 || n > 8192 || !Mathf.IsPowerOfTwo(n)) { Debug.LogError("Length of the spectrum array must be a power of 2 between 64 and 8192."); return; }
			int size = 2 * n;
			var buf = Output(size, out int ch);
			double[] re = new double[size], im = new double[size];
			for (int i = 0; i < size; i++) re[i] = buf[i * ch + channel % ch] * Window(window, i, size);
			Fft(re, im);
			for (int k = 0; k < n; k++) samples[k] = (float)(Math.Sqrt(re[k] * re[k] + im[k] * im[k]) / n);
		}

		static double Window(FFTWindow w, int i, int size) {
			double x = 2 * Math.PI * i / (size - 1);
			switch (w) {
				case FFTWindow.Triangle: return 1 - Math.Abs((i - (size - 1) / 2.0) / (size / 2.0));
				case FFTWindow.Hamming: return 0.54 - 0.46 * Math.Cos(x);
				case FFTWindow.Hanning: return 0.5 - 0.5 * Math.Cos(x);
				case FFTWindow.Blackman: return 0.42 - 0.5 * Math.Cos(x) + 0.08 * Math.Cos(2 * x);
				case FFTWindow.BlackmanHarris: return 0.35875 - 0.48829 * Math.Cos(x) + 0.14128 * Math.Cos(2 * x) - 0.01168 * Math.Cos(3 * x);
				default: return 1;
			}
		}

		static void Fft(double[] re, double[] im) {
			int n = re.Length;
			for (int i = 1, j = 0; i < n; i++) {
				int bit = n >> 1;
				for (; (j & bit) != 0; bit >>= 1) j ^= bit;
				j ^= bit;
				if (i < j) { (re[i], re[j]) = (re[j], re[i]); (im[i], im[j]) = (im[j], im[i]); }
			}
			for (int len = 2; len <= n; len <<= 1)
				for (int k = 0; k < len / 2; k++) {
					double wr = Math.Cos(-2 * Math.PI * k / len), wi = Math.Sin(-2 * Math.PI * k / len);
					for (int a = k; a < n; a += len) {
						int b = a + len / 2;
						double xr = re[b] * wr - im[b] * wi, xi = re[b] * wi + im[b] * wr;
						re[b] = re[a] - xr; im[b] = im[a] - xi; re[a] += xr; im[a] += xi;
					}
				}
		}

		// Calls OnAudioFilterRead(float[] data, int channels) on the enabled scripts of go in component order, as the
		// audio thread does for the sound passing through that object.
		public static void ApplyFilters(GameObject go, float[] data, int channels) {
			foreach (var mb in go.GetComponents<MonoBehaviour>()) {
				if (!mb.enabledSent || Player.FindMethod(mb.GetType(), "OnAudioFilterRead", 2) == null) continue;
				Player.Send(mb, "OnAudioFilterRead", data, channels);
			}
		}

		// Once a frame each playing source passes one DSP buffer through the filters on its object.
		static void RunFilters() {
			AudioSettings.GetDSPBufferSize(out int frames, out _);
			foreach (var b in Player.behaviours.ToArray())
				if (b is AudioSource s && s.isActiveAndEnabled && s.isPlaying) s.Output(frames, out _);
		}
	}

	public sealed class AudioListener : Behaviour {
		static bool paused;
		// Pausing freezes every source that does not ignore the listener's pause; the clock goes on.
		public static bool pause {
			get => paused;
			set {
				if (paused == value) return;
				foreach (var b in Player.behaviours.ToArray()) if (b is AudioSource s) s.Sync();
				paused = value;
			}
		}
	}

	public sealed class AudioLowPassFilter : Behaviour {
		public float cutoffFrequency { get; set; } = 5000f;
		public float lowpassResonanceQ { get; set; } = 1f;
	}

	public sealed class AudioHighPassFilter : Behaviour {
		public float cutoffFrequency { get; set; } = 5000f;
		public float highpassResonanceQ { get; set; } = 1f;
	}

	public sealed class AudioEchoFilter : Behaviour {
		public float delay { get; set; } = 500f;
		public float decayRatio { get; set; } = 0.5f;
		public float dryMix { get; set; } = 1f;
		public float wetMix { get; set; } = 1f;
	}

	public sealed class AudioDistortionFilter : Behaviour {
		public float distortionLevel { get; set; } = 0.5f;
	}

	public sealed class AudioReverbFilter : Behaviour {
		public float dryLevel { get; set; }
		public float room { get; set; }
		public float roomHF { get; set; }
		public float roomRolloff { get; set; } = 10f;
		public float decayTime { get; set; } = 1f;
		public float decayHFRatio { get; set; } = 0.5f;
		public float reflectionsLevel { get; set; } = -10000f;
		public float reflectionsDelay { get; set; }
		public float reverbLevel { get; set; }
		public float reverbDelay { get; set; } = 0.04f;
		public float diffusion { get; set; } = 100f;
		public float density { get; set; } = 100f;
		public float hfReference { get; set; } = 5000f;
		public float roomLF { get; set; }
		public float lfReference { get; set; } = 250f;
	}

	public sealed class AudioChorusFilter : Behaviour {
		public float dryMix { get; set; } = 0.5f;
		public float wetMix1 { get; set; } = 0.5f;
		public float wetMix2 { get; set; } = 0.5f;
		public float wetMix3 { get; set; } = 0.5f;
		public float delay { get; set; } = 40f;
		public float rate { get; set; } = 0.8f;
		public float depth { get; set; } = 0.03f;
	}

	// One device. It records, on the audio clock, the samples a test handed in with SetInput (silence after them).
	public static class Microphone {
		static float[] input = new float[0];
		static AudioClip clip;
		static bool recording, looping;
		static double started;
		static long written;

		public static string[] devices => new[] { "Stand-in Microphone" };
		// Test setter of the stand-in: the samples the next recordings hear, from their start.
		public static void SetInput(float[] samples) { input = samples ?? new float[0]; }
		public static void GetDeviceCaps(string deviceName, out int minFreq, out int maxFreq) { minFreq = 0; maxFreq = 0; }

		public static AudioClip Start(string deviceName, bool loop, int lengthSec, int frequency) {
			End(deviceName);
			clip = AudioClip.Create("Microphone", lengthSec * frequency, 1, frequency, false);
			if (clip == null) return null;
			clip.sync = Fill;
			recording = true; looping = loop; started = AudioSettings.dspTime; written = 0;
			return clip;
		}

		static void Fill() {
			if (!recording) return;
			long due = (long)((AudioSettings.dspTime - started) * clip.frequency);
			if (!looping) due = Math.Min(due, clip.samples);
			for (; written < due; written++) clip.Put(written, written < input.Length ? input[written] : 0f);
			if (!looping && written >= clip.samples) { recording = false; clip.sync = null; }
		}

		public static int GetPosition(string deviceName) { Fill(); return recording ? (int)(written % clip.samples) : 0; }
		public static bool IsRecording(string deviceName) { Fill(); return recording; }
		public static void End(string deviceName) {
			if (!recording) return;
			Fill();
			recording = false;
			clip.sync = null;
		}
	}
}

namespace UnityEngine.Audio {
	public class AudioMixer : Object { }

	public class AudioMixerSnapshot : Object {
		public AudioMixer audioMixer { get; }
		// Stand-in's own: a snapshot of mixer.
		public AudioMixerSnapshot(AudioMixer mixer, string name) {
			this.name = name;
			audioMixer = mixer;
		}
		// Nothing is mixed, so no level moves.
		public void TransitionTo(float timeToReach) { }
	}
}
