/*
 * A one-slot chip that sends a threshold of -1 and plays no notes.
 */
using UnityEngine;

public class InhibitoryChip : SingleWideChip 
{
	void OnEnable ()
	{
		val = width = 1;
		chipType = ChipTypes.I;
		_thresholdToSend = -1;
		_playsNotes = false;
	}
}
