/*
 * On enable, activates the chip object once the puzzle manager reports its puzzle complete.
 */
using UnityEngine;

public class ResetMorph : MonoBehaviour
{
	public GameObject chip;
	void OnEnable ()
	{
		if (PuzzleManager.singleton.complete)
		{
			chip.SetActive(true);
		}
	}
}
