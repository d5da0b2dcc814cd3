/*
 * Sets up a fixed one-slot chip that cannot be dragged and takes part in no connections. Each time
 * it is enabled it gets a random quarter-turn angle, and that angle is applied when the chip is
 * placed.
 */
using UnityEngine;

public class GlialScarChip : SingleWideChip 
{
	private float zRotation;

	void OnEnable ()
	{
		chipType = ChipTypes.G;
		width = 1;
		unconnectable = true;
		unconnectableHorizontal = true;
		unconnectableVertical = true;
		unMovable = true;
		Draggable = false;
		_playsNotes = false;
		// The integer Random.Range excludes 4, so the angle is 0, 90, 180 or 270 degrees.
		zRotation = Random.Range(0, 4) * 90;
	}

	private void Rotate()
	{
		chipModel.transform.localEulerAngles = new Vector3(0, 180, zRotation);
		this.transform.LookAt(LightLookAt.singleton.myTransform);
	}

	public override void FindConnections(bool __preplaced = false)
	{
		// The model is rotated before the base connection search runs.
		Rotate();
		base.FindConnections(false);
	}
}
