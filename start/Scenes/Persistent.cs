// The persistent scene (build index 0): the managers reached through `singleton`, and the loading screen.
using UnityEngine;
using UnityEngine.SceneManagement;

public static partial class GameStart {
	static void BuildPersistentScene(Scene scene) {
		Add<Utils.GlobalUtils>("GlobalUtils");

		var castle = Add<CastleSetup>("CastleSetup");
		castle.gameObject.AddComponent<cuiWindowManager_Unity>();
		castle.gameObject.AddComponent<Camera>();
		// The inspector's rubric version id of each campaign song on each site; CastleSetup's site picks the four used.
		var sable = Add<SableHelper>("SableHelper");
		sable.song1ProductionRubricVersionID = "101";
		sable.song2ProductionRubricVersionID = "102";
		sable.song3ProductionRubricVersionID = "103";
		sable.song4ProductionRubricVersionID = "104";
		sable.song1StagingRubricVersionID = "201";
		sable.song2StagingRubricVersionID = "202";
		sable.song3StagingRubricVersionID = "203";
		sable.song4StagingRubricVersionID = "204";

		// Each channel plays through a player object carrying its A and B audio sources; effect filters go on them.
		var synth = Add<UnitySynthTest>("UnitySynthTest");
		var effects = synth.gameObject.AddComponent<EffectsManager>();
		synth.audioSources = new AudioSource[UnitySynthTest.INSTRUMENTS];
		synth.audioSourcesA = new AudioSource[UnitySynthTest.INSTRUMENTS];
		synth.audioSourcesB = new AudioSource[UnitySynthTest.INSTRUMENTS];
		effects.midiChannelPlayers = new GameObject[UnitySynthTest.INSTRUMENTS];
		effects.midiChannelPlayersA = new GameObject[UnitySynthTest.INSTRUMENTS];
		effects.midiChannelPlayersB = new GameObject[UnitySynthTest.INSTRUMENTS];
		for (int i = 0; i < UnitySynthTest.INSTRUMENTS; i++) {
			synth.audioSourcesA[i] = Add<AudioSource>("ChannelA " + i, synth.transform);
			synth.audioSourcesB[i] = Add<AudioSource>("ChannelB " + i, synth.transform);
			synth.audioSources[i] = synth.audioSourcesA[i];
			effects.midiChannelPlayersA[i] = synth.audioSourcesA[i].gameObject;
			effects.midiChannelPlayersB[i] = synth.audioSourcesB[i].gameObject;
		}
		synth.timerAudioSourceA = Add<AudioSource>("TimerA", synth.transform);
		synth.timerAudioSourceB = Add<AudioSource>("TimerB", synth.transform);
		synth.timerAudioSource = synth.timerAudioSourceA;
		// The timers' silent clip from the inspector: one loop (16 beats) at the inspector's tempo; ChangeBPM
		// replaces it when a song's tempo differs.
		synth.timerAudioSourceA.clip = synth.timerAudioSourceB.clip = AudioClip.Create(GameManager.empty, CSharpSynth.Midi.MidiFile.Steps * 60 * 44100 / synth.midiBPM, 1, 44100, false);
		// The music snapshots of the one audio mixer.
		var mixer = new UnityEngine.Audio.AudioMixer();
		synth.musicOnSnapshot = new UnityEngine.Audio.AudioMixerSnapshot(mixer, "MusicOn");
		synth.musicOffSnapshot = new UnityEngine.Audio.AudioMixerSnapshot(mixer, "MusicOff");

		var sfx = Add<SFXManager>("SFXManager");
		sfx.soundEffectPrefab = Blank("SoundEffect", sfx.transform);
		sfx.soundEffectPrefab.AddComponent<AudioSource>();
		sfx.soundEffectPrefab.AddComponent<SfxrAudioPlayer>();
		sfx.soundEffectPrefab.SetActive(false);

		var text = Add<GameTextManager>("GameTextManager");
		text.gameTextCollection = ScriptableObject.CreateInstance<GameTextCollection>();
		text.gameTextCollection.gameTexts = LoadGameTexts();

		var quality = Add<ScionQuality>("ScionQuality");
		quality.cam = quality.gameObject.AddComponent<Camera>();
		quality.antialiasing = quality.gameObject.AddComponent<MSAARenderTexture>();
		quality.antialiasing.cam = quality.cam;

		Add<InputScript>("InputScript");
		Add<SteamManager>("SteamManager");

		// The background cubes of the puzzle, brain and loop-editor scenes, with their own camera; hidden until shown.
		var cubes = Add<WelrorioCubes>("WelrorioCubes");
		cubes.parentGO = Blank("Cubes", cubes.transform);
		cubes.cam = cubes.parentGO.AddComponent<Camera>();
		cubes.cubes = new Renderer[] { Add<MeshRenderer>("Cube", cubes.parentGO.transform) };
		cubes.cubes[0].sharedMaterial = new Material((Shader)null);
		cubes.parentGO.SetActive(false);

		AddModularRobotsManager();

		var game = Add<GameManager>("GameManager");
		game.loadingScreen = Blank("LoadingScreen", game.transform);
	}
}
