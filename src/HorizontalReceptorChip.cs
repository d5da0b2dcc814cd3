/*
 * Sets up a fixed one-slot receptor that plays no notes and connects only sideways. It reports its
 * current summed threshold as the amount it sends. It shows pooled shape graphics for the signal
 * type it requires (left parent) and the type it sends (right parent).
 */
using UnityEngine;

public class HorizontalReceptorChip : SingleWideChip 
{
	[Header("Receptor Stuff")]
	public Transform leftShapeParent;
	public Transform rightShapeParent;

	GameObject currentRequiredShape;
	GameObject currentSentShape;

	/// <summary>
	/// This returns the running input sum rather than a fixed value, so the receptor passes on
	/// whatever it has collected.
	/// </summary>
	public override int thresholdToSend
	{
		get
		{
			return currentThresholdValue;
		}
	}

	void OnEnable ()
	{
		val = width = 1;
		chipType = ChipTypes.HR;
		unMovable = true;
		_playsNotes = false;
		unconnectableVertical = true;
	}

	public override void FindConnections (bool __preplaced = false)
	{		
		// Only horizontal neighbours are searched, which matches unconnectableVertical.
		grid.FindHorizontalConnections(X, Y, width);
		grid.AddChip(__preplaced);
	}

	public override void ChangeSignalTypeRequiredGraphic (SignalShapes previousSignalType, SignalShapes newSignalType)
	{
		SetShape (ref currentRequiredShape, leftShapeParent, previousSignalType, newSignalType);
	}

	public override void ChangeSignalTypeSentGraphic (SignalShapes previousSignalType, SignalShapes newSignalType)
	{
		SetShape (ref currentSentShape, rightShapeParent, previousSignalType, newSignalType);
	}

	/// <summary>
	/// The old shape goes back to the pool keyed by previousSignalType before a new one is taken
	/// from the newSignalType pool. The previous type must therefore be the type that is currently
	/// shown. The new shape is reset to its parent's origin with no rotation.
	/// </summary>
	private void SetShape(ref GameObject currentShape, Transform parent, SignalShapes previousSignalType, SignalShapes newSignalType)
	{
		if (currentShape != null)
		{
			ChipSpawner.singleton.receptorShapePools [previousSignalType].ReturnObjectToPool (currentShape);
		}

		currentShape = ChipSpawner.singleton.receptorShapePools [newSignalType].GetObjectFromPool ();
		currentShape.transform.SetParent (parent, false);
		currentShape.transform.localPosition = Vector3.zero;
		currentShape.transform.localRotation = Quaternion.identity;
	}
}
