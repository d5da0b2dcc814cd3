/*
 * Sets up a fixed one-slot chip that plays no notes.
 */
using UnityEngine;

public class MembraneChip : SingleWideChip 
{
	void OnEnable ()
	{
		val = width = 1;
		chipType = ChipTypes.M;
		unMovable = true;
		_playsNotes = false;
	}
}
