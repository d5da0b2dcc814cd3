/*
 * On each enable, waits delaySeconds and then plays myAnimation, or this object's Animation if
 * none is set. The wait object is created once, so later changes to delaySeconds are ignored.
 */
using UnityEngine;
using System.Collections;

public class PlayAnimationDelayed : MonoBehaviour {

	public Animation myAnimation;

	
	public float delaySeconds;

	private WaitForSeconds wait;

	void OnEnable() {
		if (myAnimation == null) {
			myAnimation = GetComponent<Animation> ();
		}
		if (wait == null) {
			wait = new WaitForSeconds (delaySeconds);
		}

		StartCoroutine (WaitAndPlay ());
	}

	IEnumerator WaitAndPlay() {
		yield return wait;

		myAnimation.Play ();
	}
}
