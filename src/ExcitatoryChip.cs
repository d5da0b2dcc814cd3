/*
 * A one-slot chip that sends a threshold of 2 and plays no notes.
 */
using UnityEngine;

public class ExcitatoryChip : SingleWideChip 
{
	void OnEnable ()
	{
		val = width = 1;
		chipType = ChipTypes.X;
		_thresholdToSend = 2;
		_playsNotes = false;
	}
}
