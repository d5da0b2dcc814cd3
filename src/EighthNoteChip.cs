/*
 * Sets up a one-slot note chip whose value equals its width.
 */
using UnityEngine;

public class EighthNoteChip : SingleWideChip 
{
	void OnEnable ()
	{
		val = width = 1;
		chipType = ChipTypes.E;
	}
}
