// The studio, the rack, the instrument switcher, band rearranging and the `song FILE` mode.
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Utils;
using Xunit;

public class StudioTests {
	const string Song = GameManager.campaignSong1Name;

	// A campaign song as a creative song saves it: the same loops, played by modular robots.
	static SongData CreativeCopy(string campaignSong) {
		var sd = GlobalUtils.DeserializeTextAssetFromResources<SongData>(GameManager.songDataPath + campaignSong);
		foreach (var channel in sd.channels) {
			channel.robotData = new RobotData { robotType = RobotType.ModularRobot, instrumentName = channel.instrumentName };
		}
		return sd;
	}

	// Boots to the menu and opens the campaign song in the studio, its puzzles solved or not.
	static StudioManager OpenCampaignSong(bool solved) {
		TestGame.Boot();
		var gm = GameManager.singleton;
		TestGame.PlayedCampaign();
		if (solved) {
			TestGame.CompleteSong(Song);
		}
		gm.LoadGameMode(GameModes.campaign, Song);
		TestGame.RunUntil(() => TestGame.IsLoaded(Scenes.Studio) && !gm.loadingScreen.activeSelf, "studio did not load");
		return StudioManager.singleton;
	}

	// Boots to the menu and edits a saved creative song (a copy of campaign song 1) in the studio.
	static StudioManager OpenCreativeSong(int bpm = 110) {
		TestGame.Boot();
		var gm = GameManager.singleton;
		var sd = CreativeCopy(Song);
		sd.bpm = bpm;
		TestGame.AddCreativeSong("Remix", sd);
		gm.LoadGameMode(GameModes.create, "Remix");
		TestGame.RunUntil(() => TestGame.IsLoaded(Scenes.CreativeUI) && !gm.loadingScreen.activeSelf, "creative studio did not load");
		return StudioManager.singleton;
	}

	static Vector2 OnScreen(Vector3 world) {
		return InputScript.mainCamera.WorldToScreenPoint(world);
	}

	[Fact]
	public void SongFileOpensInStudioWithItsBandAndRobots() {
		string dir = TestGame.TempDir();
		string file = Path.Combine(dir, "Drop It Remix.xml");
		using (var stream = File.Create(file)) {
			ProtoBuf.Serializer.Serialize(stream, CreativeCopy("004 Drop It"));
		}
		string log = TestGame.RunStart(dir, 200, "song", file);
		var lines = log.Split('\n').Select(l => l.Trim()).ToList();
		Assert.Contains("Level Loaded: STUDIO", lines);
		Assert.Contains("load env 14 -1", lines);
		// Each robot logs its instrument as it is loaded, before the band scene counts as loaded.
		int loaded = lines.IndexOf("ADDITIVE BAND SCENE LOADED");
		Assert.True(loaded > 0, log);
		foreach (string instrument in new[] { "nur lead", "nur drum", "nurguitar", "nur piano", "nur bass 3" }) {
			Assert.InRange(lines.IndexOf(instrument), 0, loaded);
		}
		Assert.DoesNotContain("Exception", log);
	}

	[Fact]
	public void StudioPlaysSongWithRobotsCameraAndTimelineThenStops() {
		var studio = OpenCampaignSong(true);
		var synth = UnitySynthTest.singleton;
		var cam = studio.StudioCamera.transform;
		Vector3 home = cam.position;
		var play = UnityEngine.Object.FindObjectOfType<StudioPlaySongButton>();

		EventSystem.Click(play.gameObject);
		Assert.True(studio.isPlaying);
		Assert.Equal("stop song", play.label.text);
		bool camMoved = false;
		TestGame.RunUntil(() => (camMoved |= cam.position != home) && studio.timeLine.slider.value > 0.3f, "playhead or camera did not move", 3000);
		for (int i = 0; i < 5; i++) {
			Assert.Equal("001-" + i + "A", synth.audioSources[i].clip.name);
			Assert.True(TestGame.HasSound(synth.audioSources[i].clip));
			Assert.True(studio.robots[i].robotAnimator.anim.GetBool("dance"));
		}
		Assert.True(studio.timeLine.thisGameObject.activeSelf);
		Assert.Equal("100% complete", studio.songCompletionLabel.label.text);
		Assert.Equal("100% complete", studio.channelCompletionlabels[3].label.text);

		EventSystem.Click(play.gameObject);
		Assert.False(studio.isPlaying);
		Assert.False(synth.playAudio);
		Assert.Equal(home, cam.position);
		Assert.False(studio.timeLine.thisGameObject.activeSelf);
	}

	// A part-solved song plays what is solved: with brains 0 and 1 solved and brain 2's first loop, channel 2 plays
	// that loop and the channels above it stay silent.
	[Fact]
	public void PartSolvedSongPlaysItsSolvedLoops() {
		OpenCampaignSong(false);
		var synth = UnitySynthTest.singleton;
		GameBrainData[] brains = GameManager.singleton.currentGameData.brainData;
		foreach (GameLevelData level in brains.Take(2).SelectMany(b => b.levels.Values)) {
			level.complete = true;
		}
		brains[2].GetGameLevelData(0).complete = true;
		EventSystem.Click(UnityEngine.Object.FindObjectOfType<StudioPlaySongButton>().gameObject);
		TestGame.RunUntil(() => synth.audioSources[2].clip.name == "001-2A" && TestGame.HasSound(synth.audioSources[2].clip), "channel 2 is silent", 3000);
		Assert.Equal(GameManager.empty, synth.audioSources[3].clip.name);
	}

	[Fact]
	public void ClickingAnUnlockedRobotLoadsItsChannelsBrain() {
		var studio = OpenCampaignSong(false);
		var gm = GameManager.singleton;
		// Slot 1 stays locked until brain 0 is solved: its click does nothing.
		Vector2 locked = OnScreen(studio.robots[1].boxCollider.bounds.center);
		TestGame.Drag(locked, locked);
		Assert.False(studio.isLoadingBrain);
		Assert.Equal("0% complete", studio.channelCompletionlabels[1].label.text);

		Vector2 first = OnScreen(studio.robots[0].boxCollider.bounds.center);
		TestGame.Drag(first, first);
		Assert.True(studio.isLoadingBrain);
		TestGame.RunUntil(() => TestGame.IsLoaded(Scenes.Brain), "brain did not load");
		Assert.Equal(0, gm.currentBrainIndex);
		Assert.Same(gm.currentGameData.brainData[0], gm.brainGD);
		Assert.False(TestGame.IsLoaded(Scenes.Studio));
	}

	[Fact]
	public void RackChangesBpmKeyAndScale() {
		// The BPM slider's value, set from the song on load, gives back the song's tempo.
		var studio = OpenCreativeSong(205);
		var rack = Rack.singleton;
		var synth = UnitySynthTest.singleton;
		var song = GameManager.singleton.songData;
		Assert.Equal(205, song.bpm);
		studio.PlaySong(true);
		TestGame.RunUntil(() => synth.audioSources[0].clip.name == "001-0A" && TestGame.HasSound(synth.audioSources[0].clip), "loop not rendered", 3000);
		int oldLength = synth.audioSources[0].clip.samples;

		// The slider's middle is 165 BPM; the song restarts and its loops are rendered again at the new length.
		EventSystem.Click(rack.displayRackBPMLabel.gameObject);
		rack.bpmSlider.value = 0.5f;
		Assert.Equal(165, song.bpm);
		Assert.Equal(165, synth.midiBPM);
		Assert.Equal("165", rack.displayRackBPMLabel.text);
		Assert.True(studio.isPlaying);
		TestGame.RunUntil(() => synth.audioSources[0].clip.name == "001-0A" && synth.audioSources[0].clip.samples > oldLength && TestGame.HasSound(synth.audioSources[0].clip), "loop not rendered again", 3000);
		Assert.Equal(synth.midiSequencer.EndSampleTime, synth.audioSources[0].clip.samples);
		EventSystem.Click(rack.bpmRackParentTransform.Find("BPMUp").gameObject);
		Assert.Equal(166, song.bpm);
		EventSystem.Click(rack.bpmRackParentTransform.Find("BPMDown").gameObject);
		Assert.Equal(165, song.bpm);

		EventSystem.Click(rack.displayRackKeyImage.gameObject);
		EventSystem.Click(rack.keySpriteGO.transform.Find("E_4_").gameObject);
		Assert.Equal(CSharpSynthHelpers.MidiMiddleRowNotes.E_4_, song.key);
		Assert.Equal(CSharpSynthHelpers.MidiMiddleRowNotes.E_4_, synth.sequencedMidiFile.Key);
		Assert.Equal("E_4_", rack.displayRackKeyImage.sprite.name);
		EventSystem.Click(rack.displayRackScaleImage.gameObject);
		EventSystem.Click(rack.scaleSpriteGO.transform.Find("Scale_2").gameObject);
		Assert.Equal(CSharpSynthHelpers.Scales.Scale_2, song.scale);
		Assert.Equal(CSharpSynthHelpers.Scales.Scale_2, synth.sequencedMidiFile.Scale);
		// The arrows wrap around the ends: the first scale goes down to the last, the last key up to the first.
		rack.ChangeScale(CSharpSynthHelpers.Scales.Scale_1);
		EventSystem.Click(rack.scaleKeyRackParentTransform.Find("Down").gameObject);
		Assert.Equal(CSharpSynthHelpers.Scales.Scale_12, synth.sequencedMidiFile.Scale);
		EventSystem.Click(rack.displayRackKeyImage.gameObject);
		rack.ChangeKey(CSharpSynthHelpers.MidiMiddleRowNotes.B_4_);
		EventSystem.Click(rack.scaleKeyRackParentTransform.Find("Up").gameObject);
		Assert.Equal(CSharpSynthHelpers.MidiMiddleRowNotes.C_4_, synth.sequencedMidiFile.Key);
	}

	[Fact]
	public void MixerSetsVolumeMuteAndSolo() {
		var studio = OpenCreativeSong();
		var rack = Rack.singleton;
		var synth = UnitySynthTest.singleton;
		rack.mixerButton.isOn = true;
		Assert.True(rack.IsMixerOpen());

		rack.sliders[2].value = 0.5f;
		Assert.Equal(0.5f, GameManager.singleton.songData.channels[2].volume);
		Assert.Equal(0.5f, synth.audioSourcesA[2].volume);
		Assert.Equal(0.5f, synth.audioSourcesB[2].volume);
		rack.muteButtons[2].isOn = true;
		Assert.Equal(0f, synth.audioSourcesA[2].volume);
		rack.muteButtons[2].isOn = false;
		Assert.Equal(0.5f, synth.audioSourcesA[2].volume);

		// Soloing one channel silences the others; a second solo joins it; the last solo off restores all.
		rack.soloButtons[0].isOn = true;
		Assert.Equal(new[] { 1f, 0f, 0f, 0f, 0f }, synth.audioSourcesA.Select(a => a.volume));
		rack.soloButtons[2].isOn = true;
		Assert.Equal(new[] { 1f, 0f, 0.5f, 0f, 0f }, synth.audioSourcesA.Select(a => a.volume));
		rack.soloButtons[0].isOn = false;
		Assert.Equal(new[] { 0f, 0f, 0.5f, 0f, 0f }, synth.audioSourcesA.Select(a => a.volume));
		rack.soloButtons[2].isOn = false;
		Assert.Equal(new[] { 1f, 1f, 0.5f, 1f, 1f }, synth.audioSourcesA.Select(a => a.volume));

		// The VU meter lights with the channel's sound while the song plays.
		rack.muteButtons[1].isOn = true;
		studio.PlaySong(true);
		var meter = rack.soundboardChannels[0].GetComponentInChildren<RackVUMeter>();
		TestGame.RunUntil(() => meter.lights[0].activeSelf, "VU meter did not light", 3000);
		Assert.Equal(0f, synth.audioSourcesA[1].volume);
		Assert.Equal(0f, synth.audioSourcesB[1].volume);
	}

	[Fact]
	public void SwitcherMovesChannelToNextInstrumentAndBack() {
		var studio = OpenCreativeSong();
		var panel = SwitchInstrumentPanel.singleton;
		var synth = UnitySynthTest.singleton;
		var song = GameManager.singleton.songData;
		EventSystem.Click(Rack.singleton.switchButtons[0].gameObject);
		Assert.True(panel.isOpen);
		Assert.Equal("nursynth", panel.sfzName.text);
		Assert.Equal("keytar", studio.robots[0].robotAnimator.name);

		Action<string> click = name => EventSystem.Click(panel.window.Find(name).gameObject);
		click("NextInstrument");
		Assert.Equal("nur drum", song.channels[0].instrumentName);
		Assert.True(song.channels[0].isDrums);
		Assert.Equal("drums", studio.robots[0].robotAnimator.name);
		// The scale preview of the new instrument plays on the channel.
		TestGame.RunUntil(() => synth.audioSources[0].clip.name == "scalenur drum" && TestGame.HasSound(synth.audioSources[0].clip), "scale preview not played", 3000);

		click("PreviousInstrument");
		Assert.Equal("nursynth", song.channels[0].instrumentName);
		Assert.False(song.channels[0].isDrums);
		Assert.Equal("keytar", studio.robots[0].robotAnimator.name);

		// The robot switcher steps from the modular robot to the single-instrument robot of the channel's instrument.
		click("NextRobot");
		Assert.Equal("leadBot", panel.robotName.text);
		Assert.Equal(RobotType.SingleInstrumentRobot, song.channels[0].robotData.robotType);
		Assert.IsType<SingleInstrumentRobot>(studio.robots[0].robot);
		click("PreviousRobot");
		Assert.Equal(RobotType.ModularRobot, song.channels[0].robotData.robotType);
		Assert.IsType<ModularRobot>(studio.robots[0].robot);
		panel.CloseWindow();
		Assert.False(panel.isOpen);
		Assert.True(Rack.singleton.gameObject.activeSelf);

		// While the song plays the switcher stays shut.
		studio.PlaySong(true);
		EventSystem.Click(Rack.singleton.switchButtons[1].gameObject);
		Assert.False(panel.isOpen);
	}

	[Fact]
	public void RearrangingMovesRobotAndSavesPositionAndChannelOrder() {
		var studio = OpenCreativeSong();
		var song = GameManager.singleton.songData;
		var moved = studio.robots[0];
		EventSystem.Click(UnityEngine.Object.FindObjectOfType<RearrangeBandButton>().gameObject);
		Assert.True(studio.rearrangeMode);
		Player.Frame();
		Assert.Equal("TopCamera", InputScript.mainCamera.name);

		// Drag the leftmost robot to the back right of the stage, seen from the top camera.
		Vector3 from = moved.transform.position;
		TestGame.Drag(OnScreen(from), OnScreen(new Vector3(4f, from.y, 8.5f)));
		Assert.Equal(4f, moved.transform.position.x, 1);
		Assert.Equal(8.5f, moved.transform.position.z, 1);

		var done = UnityEngine.Object.FindObjectsOfType<RearrangeBandButton>().Single(b => b.name == "DoneButton");
		EventSystem.Click(done.gameObject);
		Assert.False(studio.rearrangeMode);
		TestGame.RunUntil(() => moved.robotIndex == 4, "channels not reordered");
		// The moved robot's channel is now the rightmost one; the others moved one to the left.
		Assert.Equal(new[] { "nur drum", "nurguitar", "Nur Sq3", "nur bass 3", "nursynth" }, song.channels.Select(c => c.instrumentName));
		Assert.Equal(4f, song.robotPositions[4].x, 1);
		Assert.Equal(8.5f, song.robotPositions[4].y, 1);
		GameManager.singleton.SaveGame();
		var saved = GlobalUtils.LoadProtoBuf<SongData>(GameManager.songDataPath + "Remix");
		Assert.Equal("nursynth", saved.channels[4].instrumentName);
		Assert.Equal(8.5f, saved.robotPositions[4].y, 1);
	}

	[Fact]
	public void OnlyDebugBuildsCompleteTheSongByShortcut() {
		var studio = OpenCampaignSong(false);
		Input.SetTouches(Enumerable.Range(0, 5).Select(i => new Touch { fingerId = i, phase = TouchPhase.Stationary }).ToArray());
		Player.Frame();
		Input.SetTouches();
		Assert.Equal(0, studio.data.GetCompletionPercent());
		try {
			Debug.isDebugBuild = true;
			TestGame.PressKey(KeyCode.Return);
			Assert.Equal(100, studio.data.GetCompletionPercent());
			Assert.Equal("100% complete", studio.songCompletionLabel.label.text);
		} finally {
			Debug.isDebugBuild = false;
		}
	}
}
