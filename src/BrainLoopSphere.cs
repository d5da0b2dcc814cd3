using UnityEngine;
using DG.Tweening;


/// \cond
public class BrainLoopSphere : TagCloudSphere
{

	void Awake()
	{
		base.Awake ();
	}

	public override void Open()
	{
		// Ignored while the sphere is opening or closing, so tags are not created twice.
		if (closing || isOpen)
			return;

		StartOpen (BrainManager.singleton.data.levels.Count);

		foreach(string key in BrainManager.singleton.data.levels.Keys)
		{
			// The level at the selected slot is left out, and past the end of the sequence only
			// the empty level is left out; the position still advances for every key.
			if (BrainSeq.singleton.selectedIndex >= BrainManager.singleton.data.levelSequence.Count && key != GameManager.empty
				|| BrainSeq.singleton.selectedIndex < BrainManager.singleton.data.levelSequence.Count && BrainManager.singleton.data.levelSequence[BrainSeq.singleton.selectedIndex] != key)
			{
				GameObject tag = OpenGetTag();
				tag.GetComponent<BrainLoop>().SetLevelData(key, -1, BrainManager.singleton.data.levels[key], this);
			}
			
			IterateZandLon();
		}

		EndOpen();
	}

	/// <summary>
	/// used in create mode only
	/// </summary>
	/// <param name="tag">Tag.</param>

	public override void RotateToTag(GameObject tag)
	{
		// if tag tapped is the same as the origin tag, load it

		if (tag == selectedTag)
		{
			// used in create mode, to set at current index

			BrainLoop bl = tag.GetComponent<BrainLoop>();

			// Tapping the selected tag loads it in create mode, or elsewhere if the level is not
			// complete.
			if (GameManager.singleton.currentGameMode == GameModes.create || !bl.data.complete)
				bl.ZoomAndLoadLevel ();

			return;
		}

		// rotate only
		RotateToTagSetSelectionAndRotate (tag);

		// in create mode, auto change the level

		if (GameManager.singleton.currentGameMode == GameModes.create)
		{
			BrainLoop item = newSelectedTag.GetComponent<BrainLoop>();

			string key = item.data.data.name;

			// A slot inside the sequence is overwritten; past the end, the gaps are padded with
			// empty entries so the key lands exactly at selectedIndex.
			if (BrainSeq.singleton.selectedIndex < BrainManager.singleton.data.levelSequence.Count)
			{
				// swap

				BrainManager.singleton.data.levelSequence [BrainSeq.singleton.selectedIndex] = key; 

			}
			else 
			{
				for (int i = BrainManager.singleton.data.levelSequence.Count; i < BrainSeq.singleton.selectedIndex; i++)
				{
					BrainManager.singleton.data.levelSequence.Add (GameManager.empty);
				}

				BrainManager.singleton.data.levelSequence.Add (key); 
			}

			// Rerun because the sequence just changed.
			BrainManager.singleton.FindFirstNotCompletedLoop ();

			// remove effect icons

			BrainNav.singleton.RemoveAllEffectNodeLabels ();

			// redisplay with new level data

			BrainSeqItem b = BrainSeq.singleton.closedBrainSeqItem.GetComponent<BrainSeqItem>();
			// The effect labels are removed before this, so labels from the replaced level do not
			// stay on screen.
			b.AddAllEffectLabels (key, item);
		}
	}
}
/// \endcond
