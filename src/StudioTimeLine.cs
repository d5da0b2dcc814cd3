/*
 * Draws a loop timeline: CreateTimeLine places numLoops + 1 copies of the divider prefab evenly
 * across this RectTransform's width and sets the completion slider, while UpdateTimeLine moves the
 * playhead slider.
 */
using UnityEngine;
using UnityEngine.UI;

public class StudioTimeLine : MonoBehaviour {

	public GameObject divider;
	public Slider slider;
	public Slider completionSlider;
	public Transform dividerParent;
	public GameObject thisGameObject;

	RectTransform thisRectTransform;
	private float width;

	void Awake() {

		if(this.thisGameObject == null) {
			thisGameObject = gameObject;
		}
	}

	public void CreateTimeLine(int numLoops, int completionIndex = -1) {

        thisRectTransform = GetComponent<RectTransform> ();
		width = thisRectTransform.rect.width;

		for(int i =0; i <= numLoops; i++) {
			GameObject divider = Instantiate (this.divider);
			divider.name = "Divider";
			RectTransform dividerRect = divider.transform as RectTransform;
			dividerRect.SetParent(dividerParent, false);

			// Positions are measured from the parent's center; with a width of 300 and numLoops 3
			// the dividers land at -150, -50, 50 and 150.
			dividerRect.anchoredPosition = new Vector2(width / numLoops * i - width / 2, 0);
		}

        // The default completionIndex of -1 gives 0; with index 2 of 3 loops the bar is full.
        completionSlider.value = (float)(completionIndex+1) / (float)numLoops;
	}

	public void UpdateTimeLine(float pos) {
		slider.value = pos;
	}
}
