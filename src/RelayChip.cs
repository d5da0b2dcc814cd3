/*
 * Sets up a one-slot chip that plays no notes.
 */
using UnityEngine;

public class RelayChip : SingleWideChip 
{
	void OnEnable ()
	{
		val = width = 1;
		chipType = ChipTypes.R;
		_playsNotes = false;
	}
}
