/*
 * Deactivates its own GameObject as soon as Unity wakes it.
 */
using UnityEngine;

public class DisableOnAwake : MonoBehaviour {

	void Awake () {
		gameObject.SetActive (false);
	}
	
}
