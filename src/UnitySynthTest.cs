/*
 * Renders five MIDI instrument channels into mono 44100 Hz AudioClips and plays them in loops on
 * two alternating sets of AudioSources, A and B, each paired with a silent timer source. Awake
 * fixes the sample rate, builds the synthesizer, and loads the bank plus any valid user SFZ files.
 * Start loads the sequence and creates the empty clip whose length defines one loop. PlayLoop
 * writes grid notes into the MIDI file and either reuses a cached clip or creates a blank one
 * flagged for rendering. Each frame Update watches the active timer: near the loop end it switches
 * to the other set, starts FillClip to render the flagged clips, and schedules that set; when the
 * timer wraps it raises TimerLooped and aligns the timer with the new set.
 */
using Utils;
using CSharpSynth.Banks;
using CSharpSynth.Midi;
using CSharpSynth.Sequencer;
using CSharpSynth.Synthesis;
using UnityEngine;
using System.IO;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using UnityEngine.Audio;

public class UnitySynthTest : MonoBehaviorSingleton<UnitySynthTest>
{
	/// <summary>
	/// Mono output; every AudioClip.Create call and the synthesizer use this channel count.
	/// </summary>
	public const int AUDIO_CHANNELS = 1;
	/// <summary>
	/// Number of instrument channels. It sizes fillingChannel, toggleChannels and sampleBuffer, and
	/// bounds every loop over the A, B and active source arrays.
	/// </summary>
	public const int INSTRUMENTS = 5;

	/// <summary>
	/// Overwritten in Awake with the DSP buffer length; the synthesizer renders twice this many
	/// samples per step.
	/// </summary>
	public int bufferSize = 1024;
	public delegate void TimerLoopedEventHandler();

	/// <summary>
	/// Raised once when playback starts and again each time Update sees the active timer wrap.
	/// </summary>
	public static event TimerLoopedEventHandler TimerLooped;
	private SongData _songData;
	public int currentChannel;

	public int currentLoop;
	public int actualSampleRate;

	/// <summary>
	/// One render buffer per instrument, each synthesizer BufferSize long, reused on every FillClip
	/// step.
	/// </summary>
	public float[][] sampleBuffer;

	public MidiSequencer midiSequencer;
	public StreamSynthesizer midiStreamSynthesizer;
	public MidiFile sequencedMidiFile;

	public AudioClip emptyAudioClip;

	/// <summary>
	/// The active set: each element points at the matching element of audioSourcesA or
	/// audioSourcesB and is repointed by StopAudio and the Flip methods.
	/// </summary>
	public AudioSource[] audioSources;
	public AudioSource[] audioSourcesA;
	public AudioSource[] audioSourcesB;
	public CacheData cacheData;

	public List<string> cachedAudioClipsArray;

	/// <summary>
	/// True while FillClip is writing rendered samples; cleared when it finishes or when
	/// IfFillingAudioClipsStop aborts it.
	/// </summary>
	public bool fillingAudioClip;

	/// <summary>
	/// Marks channels whose current clip still needs rendering. FillAudioClip sets an entry;
	/// FillClip clears it when the synthesizer has no more data, and an aborted fill clears it too.
	/// </summary>
	public bool[] fillingChannel;

	static readonly string bankFilePath = "GM Bank/gm 1";
	public bool playAudio;

	/// <summary>
	/// The timer of the active set, playing the silent emptyAudioClip; its timeSamples is the
	/// playhead for the current loop.
	/// </summary>
	public AudioSource timerAudioSource;
	public AudioSource timerAudioSourceA;
	public AudioSource timerAudioSourceB;

	public int voicesInUse;

	[UnityEngine.Range(30, 200)]
	public int midiBPM = 120;

	[HideInInspector]
	public float[] specData;

	/// <summary>
	/// Timer position from the previous frame; a smaller value this frame means the timer wrapped.
	/// </summary>
	private float previousTimerSamples = 0;

	private bool calledTimerLooped;

	/// <summary>
	/// Setting the song pushes its bpm, key and scale into the MIDI file and calls ChangeBPM, which
	/// only rebuilds when the bpm differs from midiBPM. It then resets channels to the empty clip
	/// and clears the cache, because cached clips were rendered for the previous song.
	/// </summary>
	public SongData songData
	{
		get
		{
			return _songData;
		} set
		{
			this._songData = value;
			sequencedMidiFile.BeatsPerMinute = _songData.bpm;
			sequencedMidiFile.Key = _songData.key;
			sequencedMidiFile.Scale = _songData.scale;
			ChangeBPM(_songData.bpm);

			for (int i = 0; i < INSTRUMENTS; i++)
			{
				audioSources[i].clip = emptyAudioClip;
			}
			cacheData.Clear();
		}
	}

	public string userSoundfontFilePath;

	public AudioMixerSnapshot musicOnSnapshot;
	public AudioMixerSnapshot musicOffSnapshot;
	/// <summary>
	/// Kept so IfFillingAudioClipsStop can stop the running fill.
	/// </summary>
	private IEnumerator fillClipCoroutine;

	/// <summary>
	/// Flipped after each render step so FillClip yields only every second step, writing two
	/// buffers per frame.
	/// </summary>
	bool filledOnceThisFrame = true;

	/// <summary>
	/// Set once the next loop is scheduled, so the remaining frames inside the last-buffer window
	/// do not schedule it again; cleared on wrap and on stop or start.
	/// </summary>
	private bool waitingForTimerLoop;

	void Awake()
	{
		_songData = new SongData();
		cacheData = new CacheData();
		specData = new float[1024];
		fillingChannel = new bool[INSTRUMENTS];
		for (int i = 0; i < INSTRUMENTS; i++)
		{
			fillingChannel[i] = false;
		}

		// Static on MidiSequencer; all channels start enabled.
		MidiSequencer.toggleChannels = new bool[INSTRUMENTS];
		for (int i = 0; i < INSTRUMENTS; i++)
		{
			MidiSequencer.toggleChannels[i] = true;
		}

		int minBufferSize;
		AudioConfiguration atStart = AudioSettings.GetConfiguration();
		// Assumed rate, replaced only if the reset below fails.
		actualSampleRate = 44100;

		//Force the sample rate to 44100, because this is what the FluidSynth bank uses.
		//This could cause issues with some users, but leave it for now.
		if (atStart.sampleRate != 44100)
		{
			atStart.sampleRate = 44100;
			if (!AudioSettings.Reset(atStart))
			{
				// On failure the device keeps its own rate, while the synthesizer and all clips
				// still use 44100.
				actualSampleRate = AudioSettings.GetConfiguration().sampleRate;
				GlobalUtils.DebugLogWarning("Audio sample rate could not be set. Sample rate is " + actualSampleRate);
			}
		}

		// minBufferSize is not used afterwards.
		AudioSettings.GetDSPBufferSize(out bufferSize, out minBufferSize);

		// Render step is twice the DSP buffer; for example a 1024-sample DSP buffer gives 2048
		// samples per GetNext.
		midiStreamSynthesizer = new StreamSynthesizer(44100, AUDIO_CHANNELS, bufferSize * 2, 100);

		sampleBuffer = new float[INSTRUMENTS][];
		for (int x = 0; x < INSTRUMENTS; x++)
		{
			sampleBuffer[x] = new float[midiStreamSynthesizer.BufferSize];
		}

		// The bank must exist before LookForUserSFZs, which adds instruments to it.
		midiStreamSynthesizer.LoadBank(bankFilePath);
		LookForUserSFZs();

		midiSequencer = new MidiSequencer(midiStreamSynthesizer);
		sequencedMidiFile = new MidiFile();
		sequencedMidiFile.BeatsPerMinute = midiBPM;
	}

	public void LookForUserSFZs()
	{
		// User SFZ files are read from an SFZ folder under the persistent data path.
		userSoundfontFilePath = Application.persistentDataPath + System.IO.Path.DirectorySeparatorChar + "SFZ";
		//check if the folder already exists to avoid errors because we try to create it every time
		if (!Directory.Exists(userSoundfontFilePath))
		{
			// A newly created folder is empty, so the scan only happens on a later run.
			Directory.CreateDirectory(userSoundfontFilePath);
		}
		else
		{
			//look for .sfz files in folder
			string[] files = Directory.GetFiles(userSoundfontFilePath, "*.sfz");
			for (int i = 0; i < files.Length; i++)
			{
				//check if we don't already have a sfz of that name
				var txt = Resources.Load<TextAsset>(bankFilePath);
				var res = txt.text.Split(new[] { "\r\n", "\n" }, System.StringSplitOptions.None);

				string sfzName = Path.GetFileNameWithoutExtension(files[i]);
				bool alreadyInBank = false;
				//check bank for sfz
				foreach (string entry in res)
				{
					string[] instString = entry.Split('/');
					if (instString[0].Equals(sfzName))
					{
						alreadyInBank = true;
						break;
					}
				}

				if (alreadyInBank)
				{
					GlobalUtils.DebugLog("We already have a soundfont named: " + files[i]);
					continue;
				}

				///validate sfz file and load it if valid
				string[] SFZdata;
				using (FileStream stream = File.Open(files[i], FileMode.Open))
				{
					// Returns the distinct sample names the SFZ references.
					SFZdata = ReadFromStream(stream);
				}

				bool sfzValid = true;
				// A file that references no samples is rejected.
				if (SFZdata.Length == 0)
				{
					sfzValid = false;
				}
				foreach (string entry in SFZdata)
				{
					//un-escape slashes and backslashes
					string sample = entry.Replace('\\', Path.DirectorySeparatorChar);
					// Sample paths are resolved relative to the SFZ folder, with backslashes
					// turned into the platform separator; the first missing sample rejects the
					// whole file.
					string sampleFilePath = userSoundfontFilePath + Path.DirectorySeparatorChar + sample;
					sampleFilePath = sampleFilePath.Replace('\\', Path.DirectorySeparatorChar);

					//check if we have this sample referenced in the sfz
					if (!File.Exists(sampleFilePath))
					{
						GlobalUtils.DebugLog("Couldn't find sample " + sampleFilePath + " for user sondfont " + sfzName);
						sfzValid = false;
						break;
					}
				}

				if (sfzValid)
				{
					// Registered with 0, 0, and marked as drums when its name contains "drum" in
					// any letter case.
					midiStreamSynthesizer.SoundBank.AddSFZToInstrumentList(sfzName, files[i], 0, 0, sfzName.ContainsCaseInsensitive("drum"));
					GlobalUtils.DebugLog("Loaded user sondfont " + sfzName);
				}
			}
		}
	}

	void Start()
	{
		// The sequence must be loaded and playing before the empty clip is made, since its length
		// comes from EndSampleTime.
		sequencedMidiFile.ReloadSequenceData();
		midiSequencer.LoadMidi(sequencedMidiFile);
		midiSequencer.Looping = true;
		midiSequencer.Play();
		emptyAudioClip = AudioClip.Create(GameManager.empty, midiSequencer.EndSampleTime, AUDIO_CHANNELS, 44100, false);
		// Marks the empty loop's level data as unchanged.
		songData.loops[GameManager.empty].levelDataChanged = false;
	}

	/// <summary>
	/// Reads every line, closes the reader and the stream, and returns the sample names found by
	/// ParseInstrumentData.
	/// </summary>
	private string[] ReadFromStream(Stream InstrumentStream)
	{
		StreamReader r = new StreamReader(InstrumentStream);
		List<string> Lines = new List<string>();
		while (r.Peek() > -1)
		{
			Lines.Add(r.ReadLine());
		}
		r.Close();
		InstrumentStream.Close();
		return ParseInstrumentData(Lines.ToArray());
	}

	/// <summary>
	/// Collects distinct trimmed sample= values from &lt;global&gt;, &lt;group&gt; and
	/// &lt;region&gt; sections, in first-seen order, editing the given array in place. Blank lines
	/// are skipped, and only a line starting with '&lt;' opens a section. A section consumes lines
	/// until a blank line, the end of the text, or a line starting with '&lt;', which is stepped
	/// back over so the outer loop reads it as the next header.
	/// </summary>
	private string[] ParseInstrumentData(string[] text)
	{
		List<string> sampleArray = new List<string>();
		//iterate through the lines of data
		for (int i = 0; i < text.Length; i++)
		{ //get the data for each instrument
			string line = text[i].Trim();
			if (line == string.Empty)
				continue;
			string surfaceInfo1 = line.Substring(0, 1).ToLower();
			//PreParse
			switch (surfaceInfo1)
			{
				case "<":
					if (line.StartsWith("<global>"))
					{
						while (text[i] != string.Empty)
						{
							// A header followed by parameters on the same line is stripped of its
							// tag, and i is stepped back so that line is parsed. For example
							// "<global> sample=a.wav" becomes " sample=a.wav", and its leading
							// space is then removed. A bare "<global>" (length 8) is left alone.
							if (text[i].StartsWith("<global>") && text[i].Trim().Length > 8)
							{
								text[i] = text[i].Remove(0, 8);
								--i;
							}
							i++;
							if (i >= text.Length)
								break;
							if (text[i].StartsWith(" "))
							{
								text[i] = text[i].Remove(0, 1);
							}
							if (text[i] == string.Empty)
								break;
							if (text[i].StartsWith("<"))
							{
								i--;
								break;
							}
							string[] instLineStrings;
							//single vs multiple parameters, multiple ones are split by a single space
							if (text[i].Count(c => c == '=') > 1)
							{
								//Cavern (cave) sample=CaveScaryOrgan2.wav	lokey=35	hikey=44	loop_mode=no_loop	pitch_keycenter=35
								instLineStrings = text[i].Split(new string[] { " " }, System.StringSplitOptions.RemoveEmptyEntries);
							}
							else
							{
								//Cavern (cave) volume=75
								instLineStrings = new string[] { text[i] };
							}

							foreach (string parameter in instLineStrings)
							{
								// An odd number of parts is skipped: "sample=a.wav" (2 parts) is
								// kept, while "a=b=c" (3) and a bare word (1) are ignored.
								string[] instParameterStrings = parameter.Split(new string[] { "=" }, System.StringSplitOptions.RemoveEmptyEntries);
								if (instParameterStrings.Length % 2 != 0)
								{
									continue;
								}
								// Only the sample key is recorded; all other keys are ignored.
								switch (instParameterStrings[0])
								{
									case "sample":
										if (!sampleArray.Contains(instParameterStrings[1].Trim()))
											sampleArray.Add(instParameterStrings[1].Trim());
										break;
								}
							}
						}
					}
					else if (line.StartsWith("<group>"))
					{
						while (text[i] != string.Empty)
						{
							if (text[i].StartsWith("<group>") && text[i].Trim().Length > 7)
							{
								text[i] = text[i].Remove(0, 7);
								--i;
							}
							i++;
							if (i >= text.Length)
								break;
							if (text[i].StartsWith(" "))
							{
								text[i] = text[i].Remove(0, 1);
							}
							if (text[i] == string.Empty)
								break;
							if (text[i].StartsWith("<"))
							{
								i--;
								break;
							}
							string[] instLineStrings;
							//single vs multiple parameters, multiple ones are split by a single space
							if (text[i].Count(c => c == '=') > 1)
							{
								//Cavern (cave) sample=CaveScaryOrgan2.wav	lokey=35	hikey=44	loop_mode=no_loop	pitch_keycenter=35
								instLineStrings = text[i].Split(new string[] { " " }, System.StringSplitOptions.RemoveEmptyEntries);
							}
							else
							{
								//Cavern (cave) volume=75
								instLineStrings = new string[] { text[i] };
							}

							foreach (string parameter in instLineStrings)
							{
								string[] instParameterStrings = parameter.Split(new string[] { "=" }, System.StringSplitOptions.RemoveEmptyEntries);
								if (instParameterStrings.Length % 2 != 0)
								{
									continue;
								}
								switch (instParameterStrings[0])
								{
									case "sample":
										if (!sampleArray.Contains(instParameterStrings[1].Trim()))
											sampleArray.Add(instParameterStrings[1].Trim());
										break;
								}
							}
						}
					}
					else if (line.StartsWith("<region>"))
					{
						while (text[i] != string.Empty)
						{
							if (text[i].StartsWith("<region>") && text[i].Trim().Length > 8)
							{
								text[i] = text[i].Remove(0, 8);
								--i;
							}
							i++;
							if (i >= text.Length)
								break;
							if (text[i].StartsWith(" "))
							{
								text[i] = text[i].Remove(0, 1);
							}
							if (text[i] == string.Empty)
								break;
							if (text[i].StartsWith("<"))
							{
								i--;
								break;
							}
							string[] instLineStrings;
							//single vs multiple parameters, multiple ones are split by a single space
							if (text[i].Split('=').Length - 1 > 1)
							{
								//Cavern (cave) sample=CaveScaryOrgan2.wav	lokey=35	hikey=44	loop_mode=no_loop	pitch_keycenter=35
								instLineStrings = text[i].Split(new string[] { " " }, System.StringSplitOptions.RemoveEmptyEntries);
							}
							else
							{
								//Cavern (cave) volume=75
								instLineStrings = new string[] { text[i] };
							}

							for (int f = 0; f < instLineStrings.Length; f++)
							{
								bool hackyStringCombineFlag = false;
								string[] instParameterStrings = instLineStrings[f].Split(new string[] { "=" }, System.StringSplitOptions.RemoveEmptyEntries);
								if (instParameterStrings.Length % 2 != 0)
								{
									continue;
								}
								switch (instParameterStrings[0])
								{
									case "sample":
										// In region sections only values containing ".wav" are
										// recorded; any other value is treated as the first piece
										// of a name that contains spaces.
										if (instParameterStrings[1].Contains(".wav"))
										{
											if (!sampleArray.Contains(instParameterStrings[1].Trim()))
												sampleArray.Add(instParameterStrings[1].Trim());
										}
										else
										{
											hackyStringCombineFlag = true;
										}
										break;
								}

								//sample names containing spaces were split apart, join them with the next part
								if (hackyStringCombineFlag && f + 1 < instLineStrings.Length)
								{
									// For example "sample=my file.wav lokey=35" splits into
									// "sample=my", "file.wav" and "lokey=35". The first token
									// lacks ".wav", so the next token becomes "sample=my file.wav"
									// and is recorded on the following pass.
									instLineStrings[f + 1] = instLineStrings[f] + " " + instLineStrings[f + 1];
								}
							}
						}
					}
					break;
				default:
					break;
			} //end switch
		} //ends for PreParse
		return sampleArray.ToArray();
	}

	/// <summary>
	/// Does nothing when the tempo is unchanged. Otherwise it rebuilds and restarts the sequence
	/// and clears the cache, because clips rendered at the old tempo have the wrong length. It also
	/// replaces the empty clip, sized to the new EndSampleTime, on both timers.
	/// </summary>
	public void ChangeBPM(int newBPM)
	{
		if (newBPM != midiBPM)
		{
			sequencedMidiFile.BeatsPerMinute = midiBPM = newBPM;
			sequencedMidiFile.ReloadSequenceData();
			midiSequencer.Stop(true);
			midiSequencer.LoadMidi(sequencedMidiFile);
			midiSequencer.Looping = true;
			midiSequencer.Play();
			cacheData.Clear();
			if (emptyAudioClip != null)
			{
				// The old empty clip is destroyed before it is replaced.
				Destroy(emptyAudioClip);
			}
			emptyAudioClip = AudioClip.Create(GameManager.empty, midiSequencer.EndSampleTime, AUDIO_CHANNELS, 44100, false);
			timerAudioSourceA.clip = emptyAudioClip;
			timerAudioSourceB.clip = emptyAudioClip;
		}
	}

	public void ClearAllChannels()
	{
		for (int i = 0; i < INSTRUMENTS; i++)
		{
			audioSources[i].clip = emptyAudioClip;
			audioSourcesA[i].clip = emptyAudioClip;
			audioSourcesB[i].clip = emptyAudioClip;
		}
	}

	public void RemoveCurrentClipFromCache(int channel)
	{
		// Cache entries are keyed by the channel's program and the name of the current loop.
		cacheData.RemoveClipFromCache(sequencedMidiFile.programs[channel], GetCurrentLoopName(channel));
	}

	/// <summary>
	/// Acts only on a real change: stopping while playing, starting while stopped, or stopping
	/// while the listener is paused. For example, StopAudio(false) with playAudio false gives
	/// playAudio == stop, so playback starts.
	/// </summary>
	public void StopAudio(bool stop = true)
	{
		if (playAudio == stop || (stop && AudioListener.pause))
		{
			playAudio = !stop;
			AudioListener.pause = false;
			waitingForTimerLoop = false;
			if (stop)
			{
				for (int i = 0; i < INSTRUMENTS; i++)
				{
					audioSourcesA[i].Stop();
					audioSourcesB[i].Stop();
					// Stopping also wipes each channel's sequence data, aborts any render and
					// resets every clip to empty.
					sequencedMidiFile.ClearSequenceData(i);
				}
				timerAudioSourceA.Stop();
				timerAudioSourceB.Stop();
				IfFillingAudioClipsStop();
				ClearAllChannels();
			}
			else
			{
				// Playback always starts on set A.
				timerAudioSource = timerAudioSourceA;
				for (int i = 0; i < INSTRUMENTS; i++)
				{
					audioSources[i] = audioSourcesA[i];
				}
				midiSequencer.LoadNext(midiBPM);
				fillClipCoroutine = FillClip();
				StartCoroutine(fillClipCoroutine);
				if (TimerLooped != null)
				{
					// TimerLooped runs before PlayAllClips, so any clip a listener assigns to the
					// active set is in place when PlayAllClips checks it.
					TimerLooped();
				}
				PlayAllClips();
				// Reset so that the first frame is not mistaken for a wrap.
				previousTimerSamples = 0;
			}
		}
	}

	/// <summary>
	/// Only acts during a render. Channels still flagged lose their half-rendered clip from the
	/// cache, so those clips are created again later.
	/// </summary>
	void IfFillingAudioClipsStop()
	{
		if (fillingAudioClip)
		{
			GlobalUtils.DebugLog("still filling audio clips, stop that");
			//stop filling clips
			fillingAudioClip = false;
			if (fillClipCoroutine != null)
			{
				StopCoroutine(fillClipCoroutine);
			}
			for (int i = 0; i < INSTRUMENTS; i++)
			{
				if (fillingChannel[i])
				{
					fillingChannel[i] = false;
					RemoveCurrentClipFromCache(i);
				}
			}
		}
	}

	/// <summary>
	/// Update stops managing playback while playAudio is false.
	/// </summary>
	public void PauseAudio(bool pause)
	{
		playAudio = !pause;
		AudioListener.pause = pause;
	}

	private void PlayAllClips()
	{
		for (int i = 0; i < audioSources.Length; i++)
		{
			// Channels holding the empty clip stay silent; the timer is always started.
			if (audioSources[i].clip != emptyAudioClip)
				audioSources[i].Play();
		}
		timerAudioSource.Play();
	}

	public void PlayLoop(int channel, int loop, GameLevelData levelData, float volume, bool playGoalNotes = true, bool playPPNotes = false)
	{
		currentChannel = channel;
		currentLoop = loop;

		// In loop edit mode the channel is cleared first, so notes from the previous edit do not
		// accumulate.
		if (MonoBehaviorSingleton<PuzzleManager>.SingletonExists() && PuzzleManager.singleton.loopEditMode)
		{
			sequencedMidiFile.ClearSequenceData(channel);
		}

		sequencedMidiFile.SetOctave(channel, levelData.data.octave);

		if (levelData.data.name != emptyAudioClip.name)
		{
			for (int x = 0; x < GameManager.GRID_WIDTH; x++)
			{
				for (int y = 0; y < GameManager.GRID_HEIGHT; y++)
				{
					if (playGoalNotes)
					{
						// Octave and step modifiers fall back to 0 when the level data has none.
						sequencedMidiFile.setSequenceData(channel, x, y, levelData.data.GetGoalData(x, y),
							levelData.data.HasOctaveModifiers == false ? 0 : levelData.data.GetOctaveModifier(x, y),
						levelData.data.HasStepModifiers == false ? 0 : levelData.data.GetStepModifier(x, y));
					}
					//pre-placed chips play

					if (playPPNotes && levelData.data.GetPrePlacedChip(x, y) != ChipTypes.None)
					{
						// Pre-placed chips are written with the note length mapped from their chip
						// type.
						sequencedMidiFile.setSequenceData(channel, x, y, Chip.ChipTypeToSeqDataLength(
							levelData.data.GetPrePlacedChip(x, y)),
							levelData.data.HasOctaveModifiers == false ? 0 : levelData.data.GetOctaveModifier(x, y),
						levelData.data.HasStepModifiers == false ? 0 : levelData.data.GetStepModifier(x, y));
					}
				}
			}
		}
		else
		{
			sequencedMidiFile.ClearSequenceData(channel);
		}

		// A cached clip for this program and loop is reused. Otherwise a blank one is created and
		// flagged, or the empty clip is used for an empty loop.
		if (IsAudioClipCached(channel, levelData.data.name) == false)
		{
			//gen new one
			if (levelData.data.name != emptyAudioClip.name)
				FillAudioClip(channel, levelData.data.name, volume);
			else
				PlayEmptyLoop(channel, loop);
		}
		else
		{
			//load cached one
			SetAudioClip(channel, levelData.data.name, volume);
		}

		// Effects are applied after the clip is chosen, for every path through the method.
		MonoBehaviorSingleton<EffectsManager>.singleton.ApplyEffects(levelData.data, channel);
	}

	public void PlayEmptyLoop(int channel, int loop)
	{
		this.currentChannel = channel;
		this.currentLoop = loop;
		SetAudioClip(channel, emptyAudioClip, 1);
	}

	/// <summary>
	/// The clip starts silent and is cached at once. FillClip writes its samples when next started,
	/// either from Update near the loop end or from StopAudio(false).
	/// </summary>
	public void FillAudioClip(int channel, string clipName, float volume)
	{
		AudioClip currentAudioClip = AudioClip.Create(clipName, midiSequencer.EndSampleTime, AUDIO_CHANNELS, 44100, false);
		cacheData.AddClipToCache(sequencedMidiFile.programs[channel], clipName, currentAudioClip);
		SetAudioClip(channel, currentAudioClip, volume);
		fillingChannel[channel] = true;
	}

	public void SetAudioClip(int channel, AudioClip clip, float volume)
	{
		audioSources[channel].clip = clip;
		audioSources[channel].volume = volume;
	}

	/// <summary>
	/// A cache hit is fetched by name alone. A miss creates a blank loop-length clip that is
	/// neither cached nor flagged for rendering.
	/// </summary>
	public void SetAudioClip(int channel, string clipName, float volume)
	{
		AudioClip audioClipToSet;
		if (IsAudioClipCached(channel, clipName))
		{
			//grab cached one
			audioClipToSet = cacheData.clips[clipName];
		}
		else
		{
			audioClipToSet = AudioClip.Create(clipName, midiSequencer.EndSampleTime, AUDIO_CHANNELS, 44100, false);
		}
		// Also catches a cache entry holding a destroyed clip, because Unity objects compare equal
		// to null once destroyed.
		if (audioClipToSet == null)
		{
			GlobalUtils.DebugLogError("null clip. Clip name: " + clipName);
			return;
		}
		SetAudioClip(channel, audioClipToSet, volume);
	}

	/// <summary>
	/// Does nothing until either timer has started. It points the active set at the set the current
	/// timer is not using, and turns off looping on the set being left. The per-element checks make
	/// repeated calls harmless.
	/// </summary>
	public void FlipAudioSources()
	{
		if (timerAudioSourceA.timeSamples == 0 && timerAudioSourceB.timeSamples == 0)
		{
			return;
		}
		for (int i = 0; i < INSTRUMENTS; i++)
		{
			if (timerAudioSource == timerAudioSourceB && audioSources[i] != audioSourcesA[i])
			{
				audioSources[i] = audioSourcesA[i];
				audioSourcesB[i].loop = false;
			}
			else if (timerAudioSource == timerAudioSourceA && audioSources[i] != audioSourcesB[i])
			{
				audioSources[i] = audioSourcesB[i];
				audioSourcesA[i].loop = false;
			}
		}
	}

	/// <summary>
	/// Runs on wrap, after FlipAudioSources has already moved the active set. The timer follows
	/// audioSources[0], the whole set is aligned with the timer, and everything is restarted if the
	/// timer is not playing.
	/// </summary>
	void FlipTimerAudioSources()
	{
		//Double check that nothing has gone wrong, reset back to a default state if it has
		if (timerAudioSource != timerAudioSourceA && audioSources[0] == audioSourcesA[0])
		{
			timerAudioSource = timerAudioSourceA;
			timerAudioSource.clip = emptyAudioClip;
			timerAudioSource.loop = false;
		}
		else if (timerAudioSource != timerAudioSourceB && audioSources[0] == audioSourcesB[0])
		{
			timerAudioSource = timerAudioSourceB;
			timerAudioSource.clip = emptyAudioClip;
			timerAudioSource.loop = false;
		}
		if (timerAudioSource == timerAudioSourceA)
		{
			for (int i = 0; i < INSTRUMENTS; i++)
			{
				audioSources[i] = audioSourcesA[i];
			}
		}
		else
		{
			for (int i = 0; i < INSTRUMENTS; i++)
			{
				audioSources[i] = audioSourcesB[i];
			}
		}
		if (!timerAudioSource.isPlaying)
		{
			GlobalUtils.DebugLogWarning("timeraudiosource not playing");
			PlayAllClips();
		}
	}

	/// <summary>
	/// An existing entry is overwritten by name alone.
	/// </summary>
	public void AddCurrentClipToCache(int channel, string clipName)
	{
		if (IsAudioClipCached(channel, clipName) == false)
		{
			AudioClip currentAudioClip = audioSources[channel].clip;
			cacheData.AddClipToCache(sequencedMidiFile.programs[channel], clipName, currentAudioClip);
		}
		else
		{
			cacheData.clips[clipName] = audioSources[channel].clip;
		}
	}

	public void DeleteCurrentClip(int channel)
	{
		// The empty clip is shared, so it is never destroyed here.
		if (audioSources[channel].clip != emptyAudioClip)
		{
			Destroy(audioSources[channel].clip);
		}
		// StopAudio only acts while audio is playing or paused, so the channel is reset to empty
		// explicitly afterwards.
		StopAudio(true);
		audioSources[channel].clip = emptyAudioClip;
	}

	void Update()
	{
		if (midiStreamSynthesizer.SoundBank == null)
		{//Not got sound bank, therefore no instruments, so return
			GlobalUtils.DebugLog("null bank");
			return;
		}

		if (playAudio)
		{
			int sampleDifferenceBetweenTimerAndEmptyClip = 0;
			// Remaining samples before the timer ends its clip. The next loop is prepared once
			// this is within one render step; for example, with an 88200-sample loop and a
			// 2048-sample step, this happens from sample 86152 onward.
			if ((sampleDifferenceBetweenTimerAndEmptyClip = emptyAudioClip.samples - timerAudioSource.timeSamples) <= midiStreamSynthesizer.BufferSize)
			{
				if (waitingForTimerLoop)
				{
					return;
				}
				AudioListener.pause = false;
				Time.timeScale = 1;
				waitingForTimerLoop = true;
				IfFillingAudioClipsStop();
				FlipAudioSources();
				midiSequencer.LoadNext(midiBPM);
				// StartCoroutine runs FillClip up to its first yield at once, so at least one
				// buffer of the new clips is written before the scheduled start.
				fillClipCoroutine = FillClip();
				StartCoroutine(fillClipCoroutine);
				// Start time equals the moment the current timer reaches its end: for example,
				// 1000 remaining samples gives about 0.0227 s from now on the DSP clock.
				double scheduledPlayTime = AudioSettings.dspTime + (sampleDifferenceBetweenTimerAndEmptyClip / (double)44100);

				if (timerAudioSource == timerAudioSourceA)
				{
					timerAudioSourceB.PlayScheduled(scheduledPlayTime);
					for (int i = 0; i < INSTRUMENTS; i++)
					{
						// The inactive set is scheduled; channels with the empty clip are stopped
						// rather than left to play.
						if (audioSourcesB[i].clip != emptyAudioClip)
							audioSourcesB[i].PlayScheduled(scheduledPlayTime);
						else
							audioSourcesB[i].Stop();
					}
				}
				else
				{
					timerAudioSourceA.PlayScheduled(scheduledPlayTime);
					for (int i = 0; i < INSTRUMENTS; i++)
					{
						if (audioSourcesA[i].clip != emptyAudioClip)
							audioSourcesA[i].PlayScheduled(scheduledPlayTime);
						else
							audioSourcesA[i].Stop();
					}
				}
			}
			//if we're still filling clips and the timer source is somehow ahead of us, catch up
			else if (fillingAudioClip && midiSequencer.SampleTime < timerAudioSource.timeSamples)
			{
				GlobalUtils.DebugLogWarning("running slow and playback has caught up with the clip we are filling, pause and catch up"
					+ " midiSequencer.SampleTime: " + midiSequencer.SampleTime + " timerAudioSource.timeSamples: " + timerAudioSource.timeSamples);
				// Pausing the listener and setting time scale to 0 halt playback and game time
				// until rendering gets ahead; the branch below resumes them.
				AudioListener.pause = true;
				Time.timeScale = 0;
			}
			else
			{
				AudioListener.pause = false;
				Time.timeScale = 1;
			}

			//check to see if it has looped, reset values too
			if (timerAudioSource.timeSamples == emptyAudioClip.samples || timerAudioSource.timeSamples < previousTimerSamples || !timerAudioSource.isPlaying)
			{
				waitingForTimerLoop = false;
				if (TimerLooped != null)
				{
					TimerLooped();
				}
				FlipTimerAudioSources();
			}
			previousTimerSamples = timerAudioSource.timeSamples;

			//resync looping active sources to active timer
			for (int i = 0; i < INSTRUMENTS; i++)
			{
				if (audioSourcesA[i].clip != emptyAudioClip && timerAudioSourceA.isPlaying
					&& audioSourcesA[i].isPlaying && audioSourcesA[i].timeSamples != timerAudioSourceA.timeSamples
					&& timerAudioSourceA.timeSamples < audioSourcesA[i].clip.length)
				{
					// Drifting sources are snapped back to their own timer's position.
					audioSourcesA[i].timeSamples = timerAudioSourceA.timeSamples;
				}

				if (audioSourcesB[i].clip != emptyAudioClip && timerAudioSourceB.isPlaying
					&& audioSourcesB[i].isPlaying && audioSourcesB[i].timeSamples != timerAudioSourceB.timeSamples
					&& timerAudioSourceB.timeSamples < audioSourcesB[i].clip.length)
				{
					audioSourcesB[i].timeSamples = timerAudioSourceB.timeSamples;
				}
			}
		}

		// Runs whether or not audio is playing.
		if (MonoBehaviorSingleton<GameManager>.singleton.IsPuzzleOrLoopEditorScene() || MonoBehaviorSingleton<GameManager>.singleton.IsBrainScene())
			GetAudioSource(MonoBehaviorSingleton<GameManager>.singleton.brainGD.channel).GetSpectrumData(specData, 0, FFTWindow.Hamming);
	}

	/// <summary>
	/// Renders every flagged channel into its active clip, one buffer per channel per step, at the
	/// sequencer's current sample position. It exits at once when nothing is flagged, and yields
	/// after every second step.
	/// </summary>
	IEnumerator FillClip()
	{
		//check if any of the channels have changes
		bool aChannelHasChanges = false;
		for (int i = 0; i < INSTRUMENTS; i++)
		{
			if (fillingChannel[i] == true)
			{
				aChannelHasChanges = true;
				break;
			}
		}

		//none of the channels have changed, don't bother and break out
		if (aChannelHasChanges == false)
		{
			yield break;
		}

		while (this.midiSequencer.SampleTime < this.midiSequencer.EndSampleTime)
		{
			for (int i = 0; i < INSTRUMENTS; i++)
			{
				if (fillingChannel[i])
				{
					//Don't bother filling if the instrument channel has no changes in midi/levelData
					if (midiStreamSynthesizer.GetNext(i, sampleBuffer[i]) == false)
					{
						// A channel that returns no data is unflagged, but this step's buffer is
						// still written.
						fillingChannel[i] = false;
					}
					else
					{
						fillingAudioClip = true;
					}
					int samplesLeftInChannelClip = audioSources[i].clip.samples - midiSequencer.SampleTime;
					int samplesToFill = samplesLeftInChannelClip;
					// The last write is truncated to the clip end. For example, with an
					// 88200-sample clip at position 88064, only 136 samples are copied.
					if (samplesLeftInChannelClip <= sampleBuffer[i].Length && samplesToFill > 0)
					{
						//fill out remaining samples and truncate
						float[] endSamples = new float[samplesToFill];
						System.Array.Copy(sampleBuffer[i], 0, endSamples, 0, samplesToFill);
						audioSources[i].clip.SetData(endSamples, midiSequencer.SampleTime);
					}
					else
					{
						audioSources[i].clip.SetData(sampleBuffer[i], midiSequencer.SampleTime);
					}
				}
			}
			midiStreamSynthesizer.IncrementSampleCounter();
			filledOnceThisFrame = !filledOnceThisFrame;
			if (!filledOnceThisFrame)
			{
				continue;
			}
			else
			{
				yield return null;
			}
		}

		fillingAudioClip = false;
		// Active voices are cleared so held notes do not carry into the next render.
		midiStreamSynthesizer.ClearActiveVoices();
	}

	public string GetCurrentLoopName(int channel)
	{
		if (_songData.getLevelData(channel, currentLoop) == null)
			return GameManager.empty;
		return _songData.getLevelData(channel, currentLoop).name;
	}

	public AudioSource GetAudioSource(int channel)
	{
		return this.audioSources[channel];
	}

	public bool IsAudioClipCached(int channel, string loopName)
	{
		// The key includes the channel's program, so the same loop on a different instrument is a
		// separate cache entry.
		return (cacheData.CheckIfClipIsCached(sequencedMidiFile.programs[channel], loopName)) ? true : false;
	}

	public void ReloadBankFile()
	{
		List<string> programNames = new List<string>();
		for (int i = 0; i < INSTRUMENTS; i++)
		{
			programNames.Add(songData.channels[i].instrumentName);
		}
		// The bank is reloaded around the current channel instruments, and then each instrument is
		// added again.
		midiStreamSynthesizer.SoundBank.ReloadBank(programNames);
		for (int i = 0; i < INSTRUMENTS; i++)
		{
			midiStreamSynthesizer.SoundBank.addInstrument(songData.channels[i].instrumentName);
		}
	}

	public void UnloadBank()
	{
		midiStreamSynthesizer.SoundBank.Clear();
	}

	public void SwitchInstrument(int channel, string newInstrument)
	{
		// Only the bank and song data change here; SetMidiFileProgram sets the program in the MIDI
		// file.
		var inst = midiStreamSynthesizer.SoundBank.addInstrument(newInstrument);
		songData.channels[channel].instrumentName = newInstrument;
		//grab the default octave
		if (inst != null)
		{
			// Drums and octave are updated only when addInstrument returns an instrument.
			songData.channels[channel].isDrums = inst.IsDrums;
			songData.channels[channel].defaultOctave = inst.DefaultOctave;
		}
	}

	public void SetMidiFileProgram(int channel, string inst)
	{
		var idx = midiStreamSynthesizer.SoundBank.getInstrumentIndex(inst);
		if (idx != -1)
		{
			sequencedMidiFile.setProgram(channel, idx);
			Instrument instrument = midiStreamSynthesizer.SoundBank.getInstrument(idx);
			sequencedMidiFile.SetChannelDrums(channel, instrument.IsDrums);
		}
		else
		{
			// An unknown instrument falls back to program 0, not drums.
			sequencedMidiFile.setProgram(channel, 0);
			sequencedMidiFile.SetChannelDrums(channel, false);
		}
	}

	public void SetVolume(int channel, float volume)
	{
		// Both sets are updated so the volume survives the A/B flips.
		audioSourcesA[channel].volume = volume;
		audioSourcesB[channel].volume = volume;
	}

	public void FadeMusicOut(float length = 1.0f)
	{
		GlobalUtils.DebugLog("Fade Music Out");
		musicOffSnapshot.TransitionTo(length);
	}

	public void FadeMusicIn(float length = 1.0f)
	{
		StartCoroutine(FadeMusicInCoroutine(length));
	}

	private IEnumerator FadeMusicInCoroutine(float length)
	{
		GlobalUtils.DebugLog("Fade Music In");
		// Snaps to silence, waits one frame, then fades up, so the fade always starts from the off
		// snapshot.
		musicOffSnapshot.TransitionTo(0.0f);
		yield return null;
		musicOnSnapshot.TransitionTo(length);
	}

	public void MusicMixerVolumeOn()
	{
		GlobalUtils.DebugLog("Set Music Volume to Play");
		musicOnSnapshot.TransitionTo(0.0f);
	}
}
