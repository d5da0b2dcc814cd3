/*
 * Places this camera in front of the band bounds so the whole band fits in view, recomputed each
 * time the camera is enabled.
 */
using System.Collections;
using UnityEngine;

public class RearrangeBandCameraFront : MonoBehaviour
{
    private Camera cam;
    private BandBounds bandBounds;

    private void Awake()
    {
        cam = GetComponent<Camera>();
        bandBounds = FindObjectOfType<BandBounds>();
    }

    private void OnEnable()
    {
        StartCoroutine(WaitAndEnable());
    }

    private IEnumerator WaitAndEnable()
    {
        //wait till the end of the frame so we can see the character
        yield return new WaitForEndOfFrame();

        // max keeps min.z, so the measured span is the x/y diagonal of the front face.
        Vector3 min = new Vector3(bandBounds.collider.bounds.min.x,
            bandBounds.collider.bounds.min.y, bandBounds.collider.bounds.min.z);
        Vector3 max = new Vector3(bandBounds.collider.bounds.max.x,
            bandBounds.collider.bounds.max.y, bandBounds.collider.bounds.min.z);

        // Half the diagonal divided by tan(half field of view), then by aspect; for example, a
        // diagonal of 4, a 60° field of view and an aspect of 2 give 2 / 0.577 / 2 ≈ 1.73.
        float dist = Vector3.Distance(min, max) / 2f / Mathf.Tan(Mathf.Deg2Rad * (cam.fieldOfView * 0.5f)) / cam.aspect;

        // The camera sits a quarter of the bounds' height below the centre and half its depth
        // back, then steps back along -forward by dist.
        Vector3 pos = new Vector3(bandBounds.transform.position.x,
            bandBounds.transform.position.y - bandBounds.collider.bounds.size.y / 4f,
            bandBounds.transform.position.z - bandBounds.collider.bounds.size.z / 2f);

        transform.position = pos - bandBounds.transform.forward * dist;
    }
}
