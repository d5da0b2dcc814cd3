// The speech editor scenes, opened with `scene NAME` beside the persistent scene: the speech test screen (Speech),
// the voice recorder (VoiceRecorder) and the flite voice generator (VoiceGenerator). Blank placeholders for what
// code reaches; the controls wired as the inspector does.
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static partial class GameStart {
	// TTSTestUI: a text field, the Speak button, the words and phonemes read so far; the reader with the kal voice.
	static void BuildSpeechScene(Scene scene) {
		AddReader();
		var ui = Add<TTSTestUI>("TTSTestUI");
		ui.inputField = Add<InputField>("Input", ui.transform);
		ui.currentWordsText = Add<Text>("Words", ui.transform);
		ui.currentPhonemesText = Add<Text>("Phonemes", ui.transform);
		Button(Blank("Speak", ui.transform), ui.OnSpeakButtonClick);
	}

	// TTSVoiceRecorder with its four pages: instructions, reading and recording the sentence, adjusting each
	// phoneme's start and end, review and save. The reader speaks the sentence and marks the phonemes for it.
	static void BuildVoiceRecorderScene(Scene scene) {
		var reader = AddReader();
		var recorder = reader.recorder = Add<TTSVoiceRecorder>("TTSVoiceRecorder");
		recorder.reader = reader;

		recorder.instructionsParent = Blank("Instructions", recorder.transform);
		Button(Blank("Start", recorder.instructionsParent.transform), recorder.OnStartButtonClick);

		var read = (recorder.readRecordParent = Blank("ReadRecord", recorder.transform)).transform;
		recorder.readSlider = Add<Slider>("Progress", read);
		recorder.number = Add<Text>("Number", read);
		recorder.recordingText = Blank("Recording", read);
		Button(Blank("Cancel", read), recorder.OnCancelButtonClick);

		var adjust = (recorder.adjustParent = Blank("Adjust", recorder.transform)).transform;
		recorder.adjustPhonemeName = Add<Text>("Phoneme", adjust);
		recorder.startSlider = Add<Slider>("Start", adjust);
		UnityEventTools.AddVoidPersistentListener(recorder.startSlider.onValueChanged, recorder.OnSliderChange);
		recorder.endSlider = Add<Slider>("End", adjust);
		UnityEventTools.AddVoidPersistentListener(recorder.endSlider.onValueChanged, recorder.OnSliderChange);
		Button(Blank("PlayReference", adjust), recorder.OnAdjustPlayReferencePhoneme);
		Button(Blank("PlayRecording", adjust), recorder.OnAdjustPlayRecordingPhoneme);
		Button(Blank("Back", adjust), recorder.OnAdjustBackButton);
		Button(Blank("Next", adjust), recorder.OnAdjustNextButton);

		var review = (recorder.reviewSaveParent = Blank("ReviewSave", recorder.transform)).transform;
		recorder.voiceName = Add<InputField>("VoiceName", review);
		Button(Blank("Preview", review), recorder.OnPreviewButton);
		Button(Blank("Save", review), recorder.OnSaveButtonClick);
	}

	// FliteVoiceGenerator as saved: Debian's flite, the kal voice, `run` ticked, so it writes the voice's phoneme
	// WAVs (under Voices/ in the data path) as the scene opens.
	static void BuildVoiceGeneratorScene(Scene scene) {
		var generator = Add<FliteVoiceGenerator>("FliteVoiceGenerator");
		generator.fliteFilePath = "flite";
		generator.run = true;
	}
}
