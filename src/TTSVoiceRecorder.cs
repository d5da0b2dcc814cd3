/*
 * Drives a step-by-step screen that builds a new voice from the microphone. The start button plays
 * a fixed sentence three times and records the third pass into one clip, while start and end
 * sample positions per phoneme are captured when StartRecordPhoneme and EndRecordPhoneme are
 * called. The adjust screen then walks the phonemes in enum order: sliders move each phoneme's
 * range within that clip, and playing it cuts that range into the voice's clip for the phoneme.
 * Saving writes each cut clip as a wav file in a folder named after the entered voice name.
 */
using UnityEngine;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;


public class TTSVoiceRecorder : MonoBehaviour {

	public TTSReader reader;
	public GameObject instructionsParent;
	public GameObject readRecordParent;
	public GameObject adjustParent;
	public GameObject reviewSaveParent;
	private Phonemes adjustCurrentPhoneme;

	public Slider readSlider;
	public Slider startSlider;
	public Slider endSlider;

	public Text adjustPhonemeName;
	public Text number;
	public InputField voiceName;
	public GameObject recordingText;

	private WaitForSeconds wait;
	private int waitLength = 12;

	private TTSVoice defaultVoice;
	private TTSVoice voiceToRecordTo;

	/// <summary>
	/// Sample offsets into the recorded clip per phoneme; zero means not yet captured, and the
	/// capture methods fill only a zero entry.
	/// </summary>
	private Dictionary<Phonemes, int> startSamples;
	private Dictionary<Phonemes, int> endSamples;

	private const int recordingSampleRate = 44100;
	private const string sentence = "Eureka. A whole joy was reaping, but they've gone south. Go fetch azure mike duchamp.";
	private const string previewSentence = "Bother, father caught hot coffee in the car park.";

	string path;

	public string[] microphones;
	public string microphoneToUse;

	private AudioClip fullSentence;

	private float readStartTime;
	private bool setSlidersProgramatically;

	void Start () {

		defaultVoice = reader.voice;
		voiceToRecordTo = TTSVoice.CreateInstance();

		SetAllInactive();

		microphones = Microphone.devices;
		// Takes the first listed device for all recording; an empty device list throws here.
		microphoneToUse = microphones[0];

		int minFreq;
		int maxFreq;

		Microphone.GetDeviceCaps(microphoneToUse, out minFreq, out maxFreq);

		if(recordingSampleRate < minFreq || recordingSampleRate > maxFreq) {
			Debug.LogWarning("recording sample rate is not within device caps");
		}

		//this is a fix for the os x bug
		//without it microphone will actually record null data at 0 length clips
		Microphone.Start(microphoneToUse, false, 1, recordingSampleRate);
		Microphone.End(microphoneToUse);

		instructionsParent.SetActive(true);

		IntializeSampleTimes();

		CreatePath();
	}

	void IntializeSampleTimes() {

		startSamples = new Dictionary<Phonemes, int>();
		endSamples = new Dictionary<Phonemes, int>();

		string[] names = System.Enum.GetNames(typeof(Phonemes));

		foreach(string name in names) {
			Phonemes p = TTSVoice.PhonemeStringToEnum(name);
			startSamples.Add(p, 0);
			endSamples.Add(p, 0);
		}
	}

	void SetAllInactive() {

		reader.StopSpeaking();

		instructionsParent.SetActive(false);
		readRecordParent.SetActive(false);
		adjustParent.SetActive(false);
		reviewSaveParent.SetActive(false);
		recordingText.SetActive(false);

		reader.voice = defaultVoice;
	}

	public void OnStartButtonClick() {
		
		SetAllInactive();
		readRecordParent.SetActive(true);

		IntializeSampleTimes();

		voiceToRecordTo.Init();

		StartCoroutine(LoopSentence());

	}

	public void OpenDataFolder() {
		
	}

	IEnumerator LoopSentence() {

		if(wait == null) {
			wait = new WaitForSeconds(waitLength);
		}

		// Three passes of 12 seconds each: the number label counts 1 to 3, and only the third pass
		// shows the recording text and starts a 12-second microphone clip, which at 44100 Hz holds
		// 529200 samples.
		for(int i = 1; i<=3; i++) {
			
			number.text = i.ToString();

			recordingText.SetActive(i == 3);

			reader.StartSpeaking(sentence, (i == 3));

			readStartTime = Time.time;

			if(i == 3) {
				fullSentence = Microphone.Start(microphoneToUse, false, waitLength, recordingSampleRate);
			}

			yield return wait;

		}

		SetAllInactive();

		// Adjusting begins at the first enum member, with sliders placed at its captured range.
		adjustCurrentPhoneme = Phonemes.AA;

		SetAdjustPhoneme();

		adjustParent.SetActive (true);

	}

	void Update() {
		if(readRecordParent.activeInHierarchy) {
			// Progress of the current pass, e.g. 6 seconds in gives 6 / 12 = 0.5.
			readSlider.value = (Time.time - readStartTime) / waitLength;
		}
	}

	public void OnCancelButtonClick() {
		StopAllCoroutines();
		SetAllInactive();
		instructionsParent.SetActive(true);
	}

	public void StartRecordPhoneme(Phonemes pEnumVal) {

		// Only the first start per phoneme while recording is kept, so a phoneme met twice keeps
		// its earliest position.
		if(Microphone.IsRecording(microphoneToUse) && startSamples[pEnumVal] == 0) {
			startSamples[pEnumVal] = Microphone.GetPosition(microphoneToUse);
		}

		Debug.Log("start recording " + pEnumVal.ToString() + " samples " + startSamples[pEnumVal]);
	}

	public void EndRecordPhoneme(Phonemes pEnumVal) {

		if(Microphone.IsRecording(microphoneToUse) && endSamples[pEnumVal] == 0) {
			endSamples[pEnumVal] = Microphone.GetPosition(microphoneToUse);
		}

		Debug.Log("end recording " + pEnumVal.ToString() + " samples " + endSamples[pEnumVal]);
	}

	//adjust functions

	public void OnAdjustPlayReferencePhoneme() {
		
		reader.audioSource.Stop();
		reader.audioSource.clip = defaultVoice.GetPhonemeClipWithEnumVal(adjustCurrentPhoneme).audioClip;
		reader.audioSource.Play();

	}

	public void OnAdjustPlayRecordingPhoneme() {
		reader.audioSource.Stop();

		PhonemeClip phonemeClip = voiceToRecordTo.GetPhonemeClipWithEnumVal(adjustCurrentPhoneme);

		// Copies the samples between the stored start and end out of the full recording into a new
		// clip for this phoneme, replacing any earlier cut, then plays it.
		float[] data = new float[endSamples[adjustCurrentPhoneme] - startSamples[adjustCurrentPhoneme]];

		fullSentence.GetData(data, startSamples[adjustCurrentPhoneme]);

		phonemeClip.audioClip = AudioClip.Create(adjustCurrentPhoneme.ToString(), data.Length, fullSentence.channels, fullSentence.frequency, false);

		phonemeClip.audioClip.SetData(data, 0);

		reader.audioSource.clip = phonemeClip.audioClip;

		reader.audioSource.Play();
	}


	/// <summary>
	/// Maps both sliders, as fractions of the recording, to sample offsets, and keeps end just
	/// above start.
	/// </summary>
	public void OnSliderChange() {

		//this function is hit when we set the values via code rather than manually
		if(setSlidersProgramatically) {
			setSlidersProgramatically = false;
			return;
		}

		if(endSlider.value <= startSlider.value) {
			endSlider.value = startSlider.value + .01f;
		}

		Debug.Log("slider changed");

		// E.g. a start slider at 0.25 over 529200 samples stores 132300.
		startSamples[adjustCurrentPhoneme] = (int)((startSlider.value * fullSentence.samples));
		endSamples[adjustCurrentPhoneme] = (int)((endSlider.value * fullSentence.samples));

	}
		

	public void OnAdjustBackButton() {
		
		// Going back from enum value 0 returns to the read-and-record screen; otherwise the
		// previous phoneme is shown.
		if(adjustCurrentPhoneme == 0) {
			SetAllInactive();
			readRecordParent.SetActive(true);
		}
		else {
			adjustCurrentPhoneme--;
			SetAdjustPhoneme();
		}

	}

	public void OnAdjustNextButton() {
		
		// ZH is treated as the last phoneme; moving past it opens the review-and-save screen.
		if(adjustCurrentPhoneme == Phonemes.ZH) {
			SetAllInactive();
			reviewSaveParent.SetActive(true);
		}
		else {
			adjustCurrentPhoneme++;
			SetAdjustPhoneme();
		}

	}

	private void SetAdjustPhoneme() {
		
		adjustPhonemeName.text = adjustCurrentPhoneme.ToString();

		setSlidersProgramatically = true;
		startSlider.value = (float)startSamples[adjustCurrentPhoneme] / (float)fullSentence.samples;

		setSlidersProgramatically = true;
		endSlider.value = (float)endSamples[adjustCurrentPhoneme] / (float)fullSentence.samples;
	}

	public void OnPreviewButton() {
		// Swaps in the recorded voice; SetAllInactive later restores the default voice.
		reader.voice = voiceToRecordTo;
		reader.StartSpeaking(previewSentence);
	}

	void CreatePath() {

		// Builds persistentDataPath/Voices/<voice name>/ with a trailing separator so file names
		// can be appended directly; it is rebuilt on save to pick up the name typed since Start.
		path = Application.persistentDataPath + Path.DirectorySeparatorChar + "Voices" + Path.DirectorySeparatorChar + voiceName.text + Path.DirectorySeparatorChar;

		if(!Directory.Exists(path)) {
			Directory.CreateDirectory(path);
		}

	}

	public void OnSaveButtonClick() {

		CreatePath();

		// Phonemes never played on the adjust screen have no clip and are only logged, not saved.
		for(int i = 0; i<voiceToRecordTo.phonemeClips.Length; i++) {

			string clipPath = path + voiceToRecordTo.phonemeClips[i].phoneme.ToString() + ".wav";

			if(voiceToRecordTo.phonemeClips[i].audioClip != null) {
				SavWav.Save(clipPath, voiceToRecordTo.phonemeClips[i].audioClip, endSamples[voiceToRecordTo.phonemeClips[i].phoneme]);	
			}
			else {
				Debug.Log("null clip on phoneme " + voiceToRecordTo.phonemeClips[i].phoneme.ToString());
			}

		}

		OpenDataFolder();

		SetAllInactive();
		instructionsParent.SetActive(true);
	}

}
