using UnityEngine;

/// <summary>
/// The point that glial scar chips turn to face.
/// </summary>
public class LightLookAt : MonoBehaviorSingleton<LightLookAt>
{
	public Transform myTransform;

	void Awake()
	{
		myTransform = transform;
	}
}
