/*
 * On enable, fits the orthographic camera over the band bounds box and places it five units along
 * the bounds' up axis.
 */
using UnityEngine;

public class RearrangeBandCameraTop : MonoBehaviour
{
	Camera cam;
	BandBounds bandBounds;

	void Awake()
	{
		cam = GetComponent<Camera>();
		bandBounds = FindObjectOfType<BandBounds>();
	}

	void OnEnable ()
	{
		float horizontalBounds = bandBounds.collider.size.x;
		float maxWidthHeight = horizontalBounds / cam.aspect;

		float size = (maxWidthHeight / 2);
		float testSize = ((bandBounds.collider.size.z) / 2);

		// For example, width 16 at aspect 2 gives 4 and depth 10 gives 5, so 5 is kept and then
		// padded to 5.5.
		if (size < testSize)
			cam.orthographicSize = testSize;
		else
			cam.orthographicSize = size;

		cam.orthographicSize *= 1.1f;

		float distance = 5;
		transform.position = bandBounds.transform.position + bandBounds.transform.up * distance;
	}
}
