using System;
using UnityEngine;

/// <summary>
/// Rotates towards the main camera (This version looks at the camera)
/// </summary>

public class LookAtCamera : MonoBehaviour {
	
	private float slerpSpeed;
	private Quaternion lastRot;
	private Vector3 cameraStartPos;

	// Use this for initialization
	private void Start () {
		// Each instance gets its own speed between 1 and 2, so several objects do not turn in
		// step.
		slerpSpeed = UnityEngine.Random.Range(1f,2f);	
		cameraStartPos = Camera.main.transform.position;
	}
	
	// Update is called once per frame
	private void Update () {
		// LookRotation is given the camera's start position as a direction from the world origin,
		// not from this object.
		var lkRot = Quaternion.LookRotation(cameraStartPos);
		
		if(lkRot != lastRot) {
			transform.rotation = Quaternion.Slerp(transform.rotation, lkRot, slerpSpeed * Time.deltaTime);
		}
		lastRot = transform.rotation;
	}
}
