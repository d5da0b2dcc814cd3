/*
 * Tints a camera background and two brain materials with GameManager's brainGD color, and rotates
 * or scales a background sphere, either at once or through DOTween tweens. OnEnable records the
 * sphere's current scale as the default and derives the zoom scale from it. The material color
 * changes outlive this object, so OnDestroy sets both back to white.
 */
using UnityEngine;
using DG.Tweening;

public class BrainCamBGColor : MonoBehaviorSingleton<BrainCamBGColor> 
{
    public Camera cam;

    public Transform brainBGSphere;
    public Material brainBGMat;
    public Material brainPieceMat;

    Vector3 brainSphereDefaultScale;
    Vector3 brainSphereZoomInScale;

    /// <summary>
    /// Example: RotateBrainSphere(2) turns the sphere 20° about x, while the Vector3 overload maps
    /// (100, 0, 0) to 5°.
    /// </summary>
    float brainRotateYMultiplier = 10f;
    float brainRotateAllMultiplier = .05f;
    float brainScaleMultiplier = 10f;

    void OnEnable()
    {
        if (cam == null)
        {
            cam = this.GetComponent<Camera> ();
        }

        cam.backgroundColor = GameManager.singleton.brainGD.color;
        brainBGMat.SetColor("_Color", GameManager.singleton.brainGD.color);
        brainPieceMat.SetColor("_Color", GameManager.singleton.brainGD.color);

        brainSphereDefaultScale = brainBGSphere.localScale;
        // Example: a default scale of (1, 1, 1) gives a zoom-in scale of (10, 10, 10).
        brainSphereZoomInScale = brainSphereDefaultScale * brainScaleMultiplier;

        // Calls the base method so MonoBehaviorSingleton's own enable logic still runs.
        base.OnEnable();
	}

    void OnDestroy()
    {
        brainBGMat.SetColor("_Color", Color.white);
        brainPieceMat.SetColor("_Color", Color.white);
        
        base.OnDestroy();
    }

    public void RotateBrainSphere(float yAmount)
    {
        brainBGSphere.Rotate(Vector3.right * yAmount * brainRotateYMultiplier);
    }

	public void RotateBrainSphere(Vector3 amount)
	{					
        brainBGSphere.Rotate(amount * brainRotateAllMultiplier);			
    }
		
	public void TweenBrainSphereRotation(float yAmount, float animationTime)
	{
        // WorldAxisAdd adds yAmount × 10 degrees about world x on top of the current rotation.
        brainBGSphere.DORotate(Vector3.right * yAmount * brainRotateYMultiplier, animationTime, RotateMode.WorldAxisAdd);
    }

    public void TweenBrainSphereRotation(Vector3 amount, float animationTime)
    {
        // The delta is multiplied on the left, so it applies in world space. RotateMode.Fast then
        // tweens to the resulting Euler angles along the shortest path.
        Quaternion deltaRot = Quaternion.Euler(amount*brainRotateAllMultiplier);
        Quaternion newRot = deltaRot * brainBGSphere.rotation;

        brainBGSphere.DORotate(newRot.eulerAngles, animationTime, RotateMode.Fast);
    }

    public void BrainSphereZoomIn(float animationTime)
    {
        // A linear ease keeps the zoom speed constant, which matches the zoom-out below.
        brainBGSphere.DOScale(brainSphereZoomInScale, animationTime).SetEase(Ease.Linear);
    }

    public void BrainSphereZoomOut(float animationTime)
    {
        brainBGSphere.DOScale(brainSphereDefaultScale, animationTime).SetEase(Ease.Linear);
    }
}
