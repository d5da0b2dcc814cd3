/*
 * Reparents this object under the main camera once, when it starts.
 */
using UnityEngine;

public class MakeChildOfMainCamera : MonoBehaviour
{
	private void Start()
	{
		base.transform.parent = Camera.main.transform;
	}
}
