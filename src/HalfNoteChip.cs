/*
 * Sets up a note chip four slots wide whose value equals its width.
 */
using UnityEngine;

public class HalfNoteChip : MultiWideChip 
{
	void OnEnable ()
	{
		val = width = 4;
		chipType = ChipTypes.H;
	}
}
