// Issue 8: the brain screen (jobs 13 and 18).
using System;
using System.Linq;
using UnityEngine;
using Utils;
using Xunit;
using Xunit.Abstractions;

public class BrainTests {
	readonly ITestOutputHelper output;
	public BrainTests(ITestOutputHelper output) { this.output = output; }

	[Fact]
	public void Explore() {
		TestGame.Boot();
		var gm = GameManager.singleton;
		gm.LoadCampaignData();
		((CampaignGameData)gm.campaignGameData).firstTimePlaying = false;
		foreach (string song in new[] { GameManager.campaignSong1Name, GameManager.campaignSong2Name, GameManager.campaignSong3Name, GameManager.campaignSong4Name }) {
		gm.LoadGameMode(GameModes.campaign, song, false);
		output.WriteLine(song);
		for (int c = 0; c < 5; c++) {
			var b = gm.currentGameData.brainData[c];
			output.WriteLine(c + ": " + string.Join(",", b.levelSequence.Select(k => k + (b.levels[k].data.isPuzzle ? "*" : ""))) + " start " + gm.songData.channels[c].startPuzzleIndex + " end " + gm.songData.channels[c].endPuzzleIndex);
		}}
		gm.LoadBrain(0);
		TestGame.RunUntil(() => TestGame.IsLoaded(Scenes.Brain) && !gm.loadingScreen.activeSelf, "brain did not load");
		Player.Run(10);
		output.WriteLine("sel " + BrainSeq.singleton.selectedIndex + " items " + BrainSeq.singleton.brainSeqItems.Count + " nodes " + BrainNav.singleton.effectNodes.Count);
	}
}
