/*
 * Base robot component that picks one of two LOD animators from the quality settings and tints
 * both LODs' renderers. The tint is a one-pixel texture passed in a material property block. Awake
 * applies the serialized prefab color, and renderer lists are cached on the first tint.
 */
using UnityEngine;

public class Robot : MonoBehaviour
{
	[SerializeField] protected Transform zoomTransform;

    public RobotAnimator robotAnimatorLOD0;
    public RobotAnimator robotAnimatorLOD1;

    protected Renderer[] lod0renderers;
    protected Renderer[] lod1renderers;

	[SerializeField] protected Texture2D colorTexture;

    public Color prefabColor;

	public virtual Transform ZoomTransform
	{
		get { return zoomTransform; }
	}

	Color lastColor = Color.white;
	string materialTextureName = "_DetailAlbedoMap";

	/// <summary>
	/// A maximum LOD level of 0 allows full detail, so LOD0 animates; any higher level uses LOD1.
	/// </summary>
	public RobotAnimator robotAnimator
	{
		get 
		{
            if (QualitySettings.maximumLODLevel == 0)
            {
                return robotAnimatorLOD0;
            }
            else
            {
                return robotAnimatorLOD1;
            }
        }
	}

	public Texture2D ColorTexture
	{
		get 
        {
            // Creates a 1x1 texture on first access when none is assigned, so callers always get a
            // texture to tint.
            if (colorTexture == null)
            {
                colorTexture = new Texture2D(1, 1);
            }
            return colorTexture;
        }
	}

	public static int lightProbeMinQuality = 2;
	public float floorBoundsYOffset;

	public void SetRobotDetailMaskColor(Color c)
	{
		SetRobotDetailMaskColor(c, ColorTexture);
	}

    /// <summary>
    /// Rereads the child renderers of both LOD animators, replacing any lists cached by an earlier
    /// tint.
    /// </summary>
    public virtual void UpdateLODs()
    {
        lod0renderers = robotAnimatorLOD0.GetComponentsInChildren<Renderer>();
        lod1renderers = robotAnimatorLOD1.GetComponentsInChildren<Renderer>();
    }
	
	/// <summary>
	/// Writes the color into the texture's single pixel and uploads it with Apply before binding.
	/// One property block is reused for every non-null renderer of both LODs, and a missing
	/// animator is skipped.
	/// </summary>
	public virtual void SetRobotDetailMaskColor(Color c, Texture2D t)
	{
		t.SetPixel(0,0,c);	
		t.Apply();

		MaterialPropertyBlock block = new MaterialPropertyBlock();
		block.SetTexture(materialTextureName, t);

        if (robotAnimatorLOD0 != null)
        {
            // The list is read once here and reused until UpdateLODs rereads it.
            if (lod0renderers == null)
            {
                lod0renderers = robotAnimatorLOD0.GetComponentsInChildren<Renderer>();
            }
            foreach (Renderer r in lod0renderers)
            {
                if (r != null)
                {
                    r.SetPropertyBlock(block);
                }
            }
        }

        if (robotAnimatorLOD1 != null)
        {
            if (lod1renderers == null)
            {
                lod1renderers = robotAnimatorLOD1.GetComponentsInChildren<Renderer>();
            }
            foreach (Renderer r in lod1renderers)
            {
                if (r != null)
                {
                    r.SetPropertyBlock(block);
                }
            }
        }
	}

	#region Pool Garbage Collection

	public virtual void ReturnRobotToPool()
	{
	}

	#endregion

	protected void Awake()
	{
        // Records the prefab color as the last color and applies it to the default texture.
        SetRobotDetailMaskColor(lastColor = prefabColor);
	}

	/// <summary>
	/// Walks the whole child hierarchy depth-first, turning off light probe use on every renderer
	/// found.
	/// </summary>
	void DisableLightProbesRecursive(Transform t)
	{
		Renderer renderer = t.GetComponent<Renderer>();
		if(renderer != null)
		{
			renderer.lightProbeUsage = UnityEngine.Rendering.LightProbeUsage.Off;
		}

		foreach(Transform c in t)
		{
			DisableLightProbesRecursive(c);
		}
	}

    public void AnimatorSetTrigger(string trigger)
    {
        robotAnimator.anim.SetTrigger(trigger);
    }
}
