/*
 * Places an instrument switch button under its robot once the creative UI has loaded, and opens
 * the instrument panel when clicked.
 */
using UnityEngine;
using UnityEngine.UI;

public class SwitchInstrumentButton : MonoBehaviour {
    
	public int channel;
	public RectTransform canvasRectTransform;
	public RectTransform rectTransform;

	void Awake() {
		if(StudioManager.SingletonExists()) {
			// Subscribes only if the studio exists; UpdatePosition unsubscribes itself, so it runs
			// once.
			StudioManager.singleton.CreativeUILoadedEvent += UpdatePosition;
		}
	}

	void Start() {
		if(rectTransform == null) {
			rectTransform = (RectTransform)transform;
		}
	}

	public void UpdatePosition() {
		StudioManager.singleton.CreativeUILoadedEvent -= UpdatePosition;
		// Viewport x runs from 0 to 1, so scaling by canvas width gives canvas units; e.g. 0.25 on
		// a 1920-wide canvas gives 480.
		float ndcPosition = InputScript.mainCamera.WorldToViewportPoint(StudioManager.singleton.robots[channel].boxCollider.bounds.center).x * canvasRectTransform.rect.width;
		rectTransform.anchoredPosition = new Vector2(ndcPosition, rectTransform.anchoredPosition.y);
	}

    public void OnClick() {
		// Opens the panel only in create mode, when not playing, not rearranging, and with the
		// rack closed.
		if(!StudioManager.singleton.rearrangeMode && GameManager.singleton.currentGameMode == GameModes.create && !StudioManager.singleton.isPlaying && !Rack.singleton.IsOpen()) {
	        SwitchInstrumentPanel.singleton.DrawWindow(channel);
		}
    }

}
