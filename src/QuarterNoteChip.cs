/*
 * Sets up a note chip two slots wide whose value equals its width.
 */
using UnityEngine;

public class QuarterNoteChip : MultiWideChip 
{
	void OnEnable ()
	{
		val = width = 2;
		chipType = ChipTypes.Q;
	}
}
