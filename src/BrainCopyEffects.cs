/*
 * Offers copy and paste of a level's effect list in create mode, using one button whose label
 * picks the action. UpdateUI runs when BrainSeq's selected index changes and sets the button
 * state, and Clicked either copies the selected level's data to the clipboard or pastes it into
 * the current level.
 */
using UnityEngine;

public class BrainCopyEffects : MonoBehaviorSingleton <BrainCopyEffects> 
{
	public CopyPasteButton copyPasteButton;

	GameLevelData selected;

	LevelData clipboard;

	void OnEnable()
	{
		if (MonoBehaviorSingleton<GameManager>.singleton.currentGameMode != GameModes.create) {
			gameObject.SetActive (false);
		}
		
		BrainSeq.SelectedIndexChanged += UpdateUI;

		base.OnEnable();
	}

	void OnDestroy()
	{
		BrainSeq.SelectedIndexChanged -= UpdateUI;

		base.OnDestroy ();
	}

	public void UpdateUI()
	{
		if (MonoBehaviorSingleton<BrainSeq>.singleton.selectedIndex < MonoBehaviorSingleton<GameManager>.singleton.brainGD.levelSequence.Count) {
			selected = MonoBehaviorSingleton<GameManager>.singleton.brainGD.levels [MonoBehaviorSingleton<GameManager>.singleton.brainGD.levelSequence [MonoBehaviorSingleton<GameManager>.singleton.brainSelectedIndex]];
		} else {
			return;
		}

		// A clipboard holding the selected level shows Copied, an empty selected level can take a
		// paste, and any other selected level can be copied.
		if (clipboard != null) {
			if (selected.name == clipboard.name) {
				copyPasteButton.Copied();
			} else if (selected.data.effects.Count == 0) {
				copyPasteButton.CanPaste();
			} else {
				copyPasteButton.CanCopy();
			}
		} else if (selected.data.effects.Count > 0) {
			copyPasteButton.CanCopy();
		} else {
			copyPasteButton.CantCopy();
		}
	}

	public void Clicked()
	{
		MonoBehaviorSingleton<BrainManager>.singleton.clikedUIButtonTime = Time.realtimeSinceStartup;

		if (selected == null) {
			return;
		}

		if (copyPasteButton.label.text == copyPasteButton.copyText) {
			if (selected.data.effects.Count > 0) {
				clipboard = selected.data;
				copyPasteButton.Copied();
			}
		} else {
			// A paste only goes into a level with no effects and writes into BrainManager's
			// current level; the clipboard is then emptied and the sequence view is reopened.
			if (clipboard != null && selected.data.effects.Count == 0) {
				LevelData loop = MonoBehaviorSingleton<BrainManager>.singleton.GetCurrentGameLevelData().data;

				loop.CopyEffectsFrom(clipboard);

				clipboard = null;

				copyPasteButton.CanCopy();

				MonoBehaviorSingleton<BrainSeq>.singleton.ReOpen ();
			}
		}
	}
}
