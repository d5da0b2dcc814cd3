/*
 * An unmovable receptor chip that connects only vertically and picks the signal shape by the other
 * chip's side. Its shape graphics are pooled objects placed under top or bottom anchors. Its
 * connections are found with a vertical search that uses a flag telling whether the chip sits on
 * the membrane's top edge.
 */
using UnityEngine;

public class VerticalReceptorChip : SingleWideChip {

	[Header("Receptor Stuff")]
	public Transform topShapeParent;
	public Transform bottomShapeParent;
	
	private GameObject currentRequiredShape;
	private GameObject currentSentShape;

	public SignalShapes topShape{
		get{ return _signalTypeRequired; }
	}

	public SignalShapes bottomShape{
		get{ return _signalTypeSent; }
	}

	/// <summary>
	/// A chip with a lower Y gets bottomShape (_signalTypeSent), and any other chip gets topShape
	/// (_signalTypeRequired). Only a null chip falls back to this method's own field.
	/// </summary>
	public override SignalShapes GetSignalTypeRequiredBy(Chip chip){
		if(chip != null){
			if(chip.Y < Y){
				return bottomShape;
			}
			return topShape;
		}
		return _signalTypeRequired;
	}


	/// <summary>
	/// Same side rule as GetSignalTypeRequiredBy, so both lookups give one answer for a given chip.
	/// </summary>
	public override SignalShapes GetSignalTypeSentTo(Chip chip){
		if(chip != null){
			if(chip.Y < Y){
				return bottomShape;
			}
			return topShape;
		}
		return _signalTypeSent;
	}

	// Use this for initialization
	void OnEnable () {
		val = width = 1;
		chipType = ChipTypes.VR;
		unMovable = true;
		_playsNotes = false;
		unconnectableHorizontal = true;
	}


	/// <summary>
	/// Passes on whatever threshold value the chip currently holds, instead of a fixed amount.
	/// </summary>
	public override int thresholdToSend { 
		get {
			return currentThresholdValue;
		}
	}

    /// <summary>
    /// Only vertical connections are searched, and base.FindConnections is not called.
    /// </summary>
    public override void FindConnections(bool __preplaced = false)
    {
        grid.FindVerticalConnections(X, Y, width, OnMembraneTop());
        grid.AddChip(__preplaced);
    }

	public override void ChangeSignalTypeRequiredGraphic(SignalShapes previousSignalType, SignalShapes newSignalType){
		SetShape(ref currentRequiredShape, false, previousSignalType, newSignalType);
	}

	public override void ChangeSignalTypeSentGraphic(SignalShapes previousSignalType, SignalShapes newSignalType){
		SetShape(ref currentSentShape, true, previousSignalType, newSignalType);
	}

	/// <summary>
	/// Returns the old shape to the pool keyed by previousSignalType, then takes one for
	/// newSignalType and snaps it to the parent's origin. Required shapes go under topShapeParent
	/// and sent shapes under bottomShapeParent.
	/// </summary>
	private void SetShape(ref GameObject currentShape, bool isSentShape, SignalShapes previousSignalType, SignalShapes newSignalType){
		if(currentShape != null){
			MonoBehaviorSingleton<ChipSpawner>.singleton.receptorShapePools[previousSignalType].ReturnObjectToPool(currentShape);
		}
		Transform parent = topShapeParent;
		if(isSentShape){
			parent = bottomShapeParent;
		}
		currentShape = MonoBehaviorSingleton<ChipSpawner>.singleton.receptorShapePools[newSignalType].GetObjectFromPool ();
		currentShape.transform.SetParent(parent, false);
		currentShape.transform.localPosition = Vector3.zero;
		currentShape.transform.localRotation = Quaternion.identity;
	}

    private bool OnMembraneTop()
    {
        Vector2 slot = new Vector2(X, Y);
        // The membrane is looked up by slot only once and then cached in the membrane field.
        if (membrane == null)
        {
            membrane = MonoBehaviorSingleton<Grid>.singleton.GetMembraneAtPosition(slot);
        }
        if (membrane == null) {
            Utils.GlobalUtils.DebugLogWarning("couldn't find membrane, that's bad");
        }
        return membrane.IsOnTopEdge(slot);
    }
}
