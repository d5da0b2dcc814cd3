/*
 * Sends its configured key to the rack when the pointer is released over it.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using CSharpSynthHelpers;

public class RackKeyButton : MonoBehaviour, IPointerUpHandler {

	public MidiMiddleRowNotes key;

    public void OnPointerUp(PointerEventData eventData) {
	    OnClick();
	}

    public void OnClick() {
        Rack.singleton.ChangeKey(key);
    }
}
