/*
 * Sends its configured scale to the rack on pointer release or when OnClick is called.
 */
using UnityEngine.EventSystems;
using UnityEngine;
using UnityEngine.UI;
using CSharpSynthHelpers;

public class RackScaleButton : MonoBehaviour, IPointerUpHandler  {

	public Scales scale;

    public void OnPointerUp(PointerEventData eventData) {
	    OnClick();
	}

    public void OnClick() {
        Rack.singleton.ChangeScale(scale);
    }
}
