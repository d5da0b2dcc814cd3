using System;
using UnityEngine;

/// <summary>
/// Rotates towards the main camera (This one looks at its position so it rotates towards where the camera was when the script was first started)
/// </summary>
public class LookAtCameraPosition : MonoBehaviour {
	
	private float slerpSpeed;
	private Quaternion lastRot;
	private Transform myTransform;
	private Vector3 cameraStartPos;

	// Use this for initialization
	private void Start () {
		slerpSpeed = UnityEngine.Random.Range(1f,2f);	
		cameraStartPos = Camera.main.transform.position;
		myTransform = transform;
	}
	
	// Update is called once per frame
	private void Update () {
		// Direction from this object to where the camera stood in Start; the target moves only if
		// this object moves.
		var lkRot = Quaternion.LookRotation(cameraStartPos - myTransform.position);
		
		if(lkRot != lastRot) {
			// The fraction is speed times frame time, so at speed 1.5 and 60 fps each frame closes
			// about 2.5% of the remaining angle.
			transform.rotation = Quaternion.Slerp(myTransform.rotation, lkRot, slerpSpeed * Time.deltaTime);
		}
		lastRot = transform.rotation;

	}
}
