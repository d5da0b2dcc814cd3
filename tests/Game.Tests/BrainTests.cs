// The brain screen (job 13) and the brain in create mode (job 18). Each brain opens as the studio's robots
// open it, through GameManager.LoadBrain, which loads the Brain scene and hands the channel to BrainManager.LoadBrain.
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using Utils;
using Xunit;

public class BrainTests {
	const string Song = GameManager.campaignSong2Name;

	// Boots and opens channel 0's brain of the campaign song, its two loops solved as given.
	static BrainManager OpenCampaignBrain(bool firstSolved, bool secondSolved) {
		TestGame.Boot();
		var gm = GameManager.singleton;
		TestGame.PlayedCampaign();
		gm.LoadGameMode(GameModes.campaign, Song, false);
		gm.currentGameData.brainData[0].GetGameLevelData(0).complete = firstSolved;
		gm.currentGameData.brainData[0].GetGameLevelData(1).complete = secondSolved;
		return OpenBrain();
	}

	// Boots and opens channel 0's brain of a creative copy of the campaign song (loops 002-0A and 002-0B).
	static BrainManager OpenCreativeBrain() {
		TestGame.Boot();
		TestGame.AddCreativeSong("Remix", GlobalUtils.DeserializeTextAssetFromResources<SongData>(GameManager.songDataPath + Song));
		GameManager.singleton.LoadGameMode(GameModes.create, "Remix", false);
		return OpenBrain();
	}

	// A new game starts with the win flags clear; a win in an earlier test may have left them set.
	static BrainManager OpenBrain() {
		BrainManager.unlockCurrentLoop = BrainManager.playOnLoad = false;
		var gm = GameManager.singleton;
		gm.LoadBrain(0);
		TestGame.RunUntil(() => TestGame.IsLoaded(Scenes.Brain) && !gm.loadingScreen.activeSelf, "brain did not load");
		return BrainManager.singleton;
	}

	static AudioClip Clip() {
		return UnitySynthTest.singleton.audioSources[0].clip;
	}

	// Taps with the mouse through InputScript's raycast, at the object (or that far above it) once it has stopped moving.
	static void Tap(Component obj, float up = 0f) {
		Vector3? was = null;
		TestGame.RunUntil(() => was == (was = obj.transform.position), obj.name + " did not stop moving");
		Vector2 at = Camera.main.WorldToScreenPoint(obj.transform.position + Vector3.up * up);
		TestGame.Drag(at, at);
	}

	// Taps a node of the brain line above the loop tile (or effect label) in front of its middle.
	static void ClickNode(Transform node) {
		Tap(node, 0.75f);
	}

	// Taps the loop node with the key held, which marks the selected slot.
	static void MarkSlot(KeyCode key) {
		Input.SetKey(key, true);
		ClickNode(BrainNav.singleton.loopNode);
		Input.SetKey(key, false);
	}

	// Opens the effect node's sphere and taps the effect's tag in it.
	static BrainEffect PickEffect(int node, string type) {
		BrainEffectSphere sphere = BrainNav.singleton.effectNodes[node].sphere;
		ClickNode(sphere.node.myTransform);
		TestGame.RunUntil(() => sphere.isOpen, "effect sphere did not open");
		BrainEffect tag = sphere.GetComponentsInChildren<BrainEffect>().First(e => e.type == type);
		Tap(tag);
		return tag;
	}

	static ParamWidget Widget(string param) {
		return BrainManager.singleton.brainEffectsParamWindow.scrollParent.GetComponentsInChildren<ParamWidget>().Single(w => w.label.text == param);
	}

	[Fact]
	public void ChannelPlaysItsLoopsOneAfterAnotherAndStops() {
		var brain = OpenCampaignBrain(true, true);
		var synth = UnitySynthTest.singleton;
		var play = BrainPlaySong.singleton;
		// Every loop solved: the brain opens on the last one and plays from there.
		Assert.Equal(1, BrainSeq.singleton.selectedIndex);
		EventSystem.Click(play.gameObject);
		Assert.False(brain.stopped);
		Assert.True(synth.playAudio);
		Assert.Equal("stop song", play.label.text);
		AudioClip second = Clip();
		Assert.Equal("002-0B", second.name);

		TestGame.RunUntil(() => Clip().name == "002-0A", "first loop did not follow", 2000);
		Assert.Equal(0, BrainSeq.singleton.selectedIndex);
		Assert.True(TestGame.HasSound(second));
		TestGame.RunUntil(() => Clip().name == "002-0B", "second loop did not follow", 2000);
		Assert.Equal(1, BrainSeq.singleton.selectedIndex);

		EventSystem.Click(play.gameObject);
		Assert.True(brain.stopped);
		Assert.False(synth.playAudio);
		Assert.Equal("play song", play.label.text);
	}

	[Fact]
	public void CampaignPlaysUnsolvedLoopAsSilenceAndGoesBackToTheStartBeforeIt() {
		OpenCampaignBrain(true, false);
		var synth = UnitySynthTest.singleton;
		Assert.Equal(1, BrainSeq.singleton.selectedIndex);
		BrainPlaySong.singleton.Clicked();
		Assert.Equal(GameManager.empty, Clip().name);
		TestGame.RunUntil(() => Clip().name == "002-0A", "first loop did not follow", 2000);
		// The unsolved loop is not played again: the first loop repeats on the other set of sources.
		AudioSource source = synth.audioSources[0];
		TestGame.RunUntil(() => synth.audioSources[0] != source, "next loop not loaded", 2000);
		Assert.Equal("002-0A", Clip().name);
		Assert.Equal(0, BrainSeq.singleton.selectedIndex);
	}

	[Fact]
	public void LockedLoopStaysShutAClickedTileOpensItsPuzzleAWinUnlocksTheNextAndTheLastPlaysTheChannel() {
		var brain = OpenCampaignBrain(false, false);
		var gm = GameManager.singleton;
		BrainLoop first = BrainSeq.singleton.brainSeqItems[0].brainLoop;
		BrainLoop second = BrainSeq.singleton.brainSeqItems[1].brainLoop;
		Assert.Equal(0, BrainSeq.singleton.selectedIndex);
		Assert.Same(first.unlockedSprite, first.statusQuadSprite.sprite);
		Assert.Same(second.lockedSprite, second.statusQuadSprite.sprite);
		Player.Run(2);
		Assert.False(BrainSeq.singleton.AddLoopBrainSeqItem.gameObject.activeSelf);

		second.Clicked(null);
		BrainSeq.singleton.AddLoopBrainSeqItem.Clicked(null);
		Player.Run(150);
		Assert.True(brain.uiRoot.activeSelf);
		Assert.False(TestGame.IsLoaded(Scenes.Puzzle));
		Assert.Equal(2, gm.brainGD.levelSequence.Count);

		GameLevelData level = first.data;
		Tap(first);
		Assert.False(brain.uiRoot.activeSelf);
		WinAndContinue(level);
		// The unlock is shown: the won loop is checked off, then the list moves on to the next one, which opens.
		first = BrainSeq.singleton.brainSeqItems[0].brainLoop;
		second = BrainSeq.singleton.brainSeqItems[1].brainLoop;
		Assert.True(second.data.unlocked);
		Assert.Same(second.lockedSprite, second.statusQuadSprite.sprite);
		TestGame.RunUntil(() => second.statusQuadSprite.sprite == second.unlockedSprite, "next loop not shown unlocked");
		Assert.Same(first.checkmarkSprite, first.statusQuadSprite.sprite);
		Assert.Equal(1, BrainSeq.singleton.selectedIndex);

		// The last loop won, the brain comes back playing the channel.
		Player.Run(60);
		Tap(second);
		WinAndContinue(second.data);
		Assert.False(BrainManager.singleton.stopped);
		Assert.Equal("stop song", BrainPlaySong.singleton.label.text);
	}

	// Once the loop's puzzle has loaded: a win, then the win panel's continue button goes back to the brain.
	static void WinAndContinue(GameLevelData level) {
		var gm = GameManager.singleton;
		TestGame.RunUntil(() => TestGame.IsLoaded(Scenes.Puzzle) && PuzzleManager.singleton.loadedLevel == level && !gm.loadingScreen.activeSelf, "puzzle did not load");
		Assert.Same(level, gm.puzzleBD);
		PuzzleManager.singleton.OnPuzzleComplete();
		EventSystem.Click(Object.FindObjectsOfType<YouWinButton>().Single(b => b.winUI).gameObject);
		TestGame.RunUntil(() => TestGame.IsLoaded(Scenes.Brain) && !gm.loadingScreen.activeSelf, "brain did not load again");
	}

	[Fact]
	public void CreateModeAddsASlotGivesItALoopAndMarksTheStart() {
		OpenCreativeBrain();
		var gm = GameManager.singleton;
		var seq = BrainSeq.singleton;
		var nav = BrainNav.singleton;
		Assert.Equal(new[] { "002-0A", "002-0B" }, gm.brainGD.levelSequence);
		Assert.Equal(1, seq.selectedIndex);

		// While the channel plays no slot is added.
		BrainPlaySong.singleton.Clicked();
		Tap(seq.AddLoopBrainSeqItem);
		Assert.Equal(2, gm.brainGD.levelSequence.Count);
		BrainPlaySong.singleton.Clicked();

		Tap(seq.AddLoopBrainSeqItem);
		Assert.Equal(new[] { "002-0A", "002-0B", GameManager.empty }, gm.brainGD.levelSequence);
		Assert.Equal(3, seq.length);
		Assert.Equal(2, seq.selectedIndex);
		Assert.True(seq.AddLoopBrainSeqItem.gameObject.activeSelf);
		Assert.All(gm.songData.channels, c => Assert.Equal(3, c.levels.Count));

		// Key 2 held: the loop node marks the selected slot as the channel's end puzzle; key 1, a tapped row as the start.
		MarkSlot(KeyCode.Alpha2);
		Assert.Equal(2, gm.songData.channels[0].endPuzzleIndex);
		Assert.True(seq.brainSeqItems[2].brainLoop.endArrow.activeSelf);
		Tap(seq.brainSeqItems[1]);
		MarkSlot(KeyCode.Alpha1);
		Assert.Equal(1, gm.songData.channels[0].startPuzzleIndex);
		Assert.True(seq.brainSeqItems[1].brainLoop.startArrow.activeSelf);
		Assert.False(nav.loopSphere.isOpen);

		// The loop sphere offers the channel's other loops; picking one puts it in the new slot.
		Tap(seq.brainSeqItems[2]);
		ClickNode(nav.loopNode);
		TestGame.RunUntil(() => nav.loopSphere.isOpen, "loop sphere did not open");
		// The slot's own tile sits in the middle as the selected tag.
		var tags = nav.loopSphere.GetComponentsInChildren<BrainLoop>().Where(t => t.gameObject != nav.loopSphere.selectedTag).ToList();
		Assert.Equal(new[] { "002-0A", "002-0B" }, tags.Select(t => t.data.name).OrderBy(n => n));
		Tap(tags.Single(t => t.data.name == "002-0B"));
		Assert.Equal(new[] { "002-0A", "002-0B", "002-0B" }, gm.brainGD.levelSequence);

		// The Studio button leads out of the brain.
		EventSystem.Click(Object.FindObjectOfType<LoadStudio>().gameObject);
		TestGame.RunUntil(() => TestGame.IsLoaded(Scenes.Studio) && !TestGame.IsLoaded(Scenes.Brain), "studio did not load");
	}

	[Fact]
	public void DragOnTheOpenLoopSphereTurnsItInPlaceAndPicksNoTagAndTheSequenceNodeStillOpensTheSequence() {
		OpenCreativeBrain();
		var gm = GameManager.singleton;
		TagCloudSphere sphere = BrainNav.singleton.loopSphere;
		ClickNode(BrainNav.singleton.loopNode);
		float opened = Time.time;
		TestGame.RunUntil(() => sphere.isOpen && Time.time > opened + 1.1f, "loop sphere did not open");
		Vector3 at = sphere.transform.position;
		Quaternion rotation = sphere.transform.rotation;

		// Pressed inside the sphere below its tags and the nodes, moved and held past the click time.
		Vector2 press = Camera.main.WorldToScreenPoint(at - Vector3.up * 4f);
		Input.mousePosition = press;
		Input.SetMouseButton(0, true);
		Player.Frame();
		Input.mousePosition = press + new Vector2(0f, 40f);
		float pressed = Time.time;
		TestGame.RunUntil(() => Time.time > pressed + 0.3f, "time did not pass");
		Input.SetMouseButton(0, false);
		Player.Frame();

		Assert.NotEqual(rotation, sphere.transform.rotation);
		Assert.Equal(at, sphere.transform.position);
		Assert.True(sphere.isOpen);
		Assert.Equal(new[] { "002-0A", "002-0B" }, gm.brainGD.levelSequence);

		// The sequence node beside the open sphere takes a tap: the sphere closes and the sequence opens.
		ClickNode(BrainNav.singleton.seqNode);
		TestGame.RunUntil(() => BrainSeq.singleton.isOpen, "sequence did not open");
		Assert.False(sphere.isOpen);
	}

	[Fact]
	public void EffectParameterSetsTheChannelFilterAndEffectsCopyToAnotherLoop() {
		var brain = OpenCreativeBrain();
		var seq = BrainSeq.singleton;
		var effects = EffectsManager.singleton;
		LevelData first = brain.data.levels["002-0A"].data, second = brain.data.levels["002-0B"].data;
		Tap(seq.brainSeqItems[0]);
		Assert.Single(BrainNav.singleton.effectNodes);

		BrainEffect lowPass = PickEffect(0, "LowPass");
		Assert.Equal(new[] { EffectsManager.EffectType.LowPass }, first.effects);
		Assert.Equal(2, BrainNav.singleton.effectNodes.Count);
		GameObject player = effects.midiChannelPlayers[0];
		Assert.Equal(5000f, player.GetComponent<AudioLowPassFilter>().cutoffFrequency);

		// The picked effect tapped again in the sphere's middle opens its parameters and plays the loop through them.
		Tap(lowPass);
		Assert.True(brain.effectParamWindowGO.activeSelf);
		Assert.True(UnitySynthTest.singleton.playAudio);
		ParamWidget cutoff = Widget("cutoffFrequency");
		Assert.Equal(5000f, cutoff.leftValue + (cutoff.rightValue - cutoff.leftValue) * cutoff.slider.value, 1);
		cutoff.slider.value = 0.5f;
		Assert.Equal(11005f, player.GetComponent<AudioLowPassFilter>().cutoffFrequency, 1);
		Assert.Equal(11005f, first.lowPassCutoffFrequency, 1);

		// The next loop's sources get the filter with the saved cutoff, and so do the brain's connection lines.
		TestGame.RunUntil(() => effects.midiChannelPlayers[0] != player, "next loop not loaded", 2000);
		Assert.Equal(11005f, effects.midiChannelPlayers[0].GetComponent<AudioLowPassFilter>().cutoffFrequency, 1);
		var lines = BrainConnectionManager.singleton.brainConnections.Select(l => l.GetComponent<AudioLowPassFilter>()).Where(f => f != null).ToList();
		Assert.NotEmpty(lines);
		Assert.All(lines, f => Assert.Equal(11005f, f.cutoffFrequency, 1));
		EventSystem.Click(brain.effectParamWindowGO.transform.Find("Close").gameObject);

		// Copy from this loop, paste onto the other one, which has no effects.
		var button = BrainCopyEffects.singleton.copyPasteButton;
		Assert.Equal(button.copyText, button.label.text);
		EventSystem.Click(button.gameObject);
		Assert.Equal(button.copiedText, button.label.text);
		ClickNode(BrainNav.singleton.seqNode);
		TestGame.RunUntil(() => seq.isOpen, "sequence did not open");
		Tap(seq.brainSeqItems[1]);
		Assert.Equal(button.pasteText, button.label.text);
		EventSystem.Click(button.gameObject);
		Assert.Equal(new[] { EffectsManager.EffectType.LowPass }, second.effects);
		Assert.Equal(11005f, second.lowPassCutoffFrequency, 1);
		Assert.Equal(button.copyText, button.label.text);
	}

	[Fact]
	public void ReverbLfReferenceSliderSpansItsRange() {
		var brain = OpenCreativeBrain();
		LevelData loop = brain.data.levels["002-0B"].data;
		Tap(PickEffect(0, "Reverb"));
		ParamWidget lf = Widget("lfReference");
		Assert.Equal(20f, lf.leftValue);
		Assert.Equal(1000f, lf.rightValue);
		Assert.Equal((250f - 20f) / 980f, lf.slider.value, 3);
		lf.slider.value = 0f;
		Assert.Equal(20f, EffectsManager.singleton.midiChannelPlayers[0].GetComponent<AudioReverbFilter>().lfReference);
		Assert.Equal(20f, loop.reverblFReference);
	}
}
