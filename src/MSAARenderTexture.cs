using UnityEngine;
using Utils;
using System.Collections.Generic;

/// <summary>
/// MonoBehavior the supports using a render texture with multi sample antialiasing
/// oncreased quality will also decrease performance depending on the
/// specified multi sample antialiasing value, default value is 1
/// </summary>
public class MSAARenderTexture : MonoBehaviour
{
    public Camera cam = null;
    public int samples = 1;
    public List<Camera> aaCams;

    private int lastCamWidth;
    private int lastCamHeight;

    public RenderTexture msaaRenderTexture;

    /// <summary>
    /// Reset runs when the component is added or reset in the Editor. It defaults to this camera
    /// and starts disabled, so there is no MSAA until EnableAntiAliasing is called with more than
    /// 1.
    /// </summary>
    private void Reset()
    {
        if (cam == null)
        {
            cam = GetComponent<Camera>();
        }

        if (aaCams == null)
        {
            aaCams = new List<Camera>();
        }

        if (aaCams.Count == 0)
        {
            aaCams.Add(cam);
        }

        enabled = false;
    }

    /// <summary>
    /// A value of 1 or less returns the listed cameras to the screen and disables the component.
    /// The texture is built only on the first call, so a later sample count applies only when
    /// Update rebuilds it.
    /// </summary>
    public void EnableAntiAliasing(int val)
    {
        GlobalUtils.DebugLog("Enable AA " + val);
        samples = val;
        if (samples > 1)
        {
            enabled = true;

            if (msaaRenderTexture == null)
            {
                msaaRenderTexture = new RenderTexture(cam.pixelWidth, cam.pixelHeight, 24, RenderTextureFormat.ARGBHalf, RenderTextureReadWrite.sRGB);
                msaaRenderTexture.antiAliasing = samples;
            }

            if (aaCams == null)
            {
                aaCams = new List<Camera>();
            }

            if (aaCams.Count == 0)
            {
                aaCams.Add(cam);
            }
        }
        else
        {
            for (int i = 0; i < aaCams.Count; i++)
            {
                aaCams[i].targetTexture = null;
            }

            enabled = false;
        }
    }

    private void Update()
    {
        if (samples > 1)
        {
            //if screen size changes then adjust the msaa texture size to match
            if (lastCamWidth != cam.pixelWidth || lastCamHeight != cam.pixelHeight)
            {
                if (msaaRenderTexture != null)
                {
                    Destroy(msaaRenderTexture);
                }
                msaaRenderTexture = new RenderTexture(cam.pixelWidth, cam.pixelHeight, 24, RenderTextureFormat.ARGBHalf, RenderTextureReadWrite.sRGB);
                msaaRenderTexture.antiAliasing = samples;
            }
        }

        lastCamWidth = cam.pixelWidth;
        lastCamHeight = cam.pixelHeight;
    }

    /// <summary>
    /// while rendering, set all cams in the list to render to the specified
    /// multisample antialiasing render texture, Note this will
    /// decrease performance depending on the mutli sample value
    /// </summary>
    private void OnPreCull()
    {
        // The cameras are retargeted every frame because OnPostRender clears cam's target texture.
        if (samples > 1)
        {
            for (int i = 0; i < aaCams.Count; i++)
            {
                aaCams[i].targetTexture = msaaRenderTexture;
            }
        }
    }

    /// <summary>
    /// after rendering is complete, then
    /// blit the higher quaility msaa render texture
    /// to the camera to finish rendering a high
    /// quality image back to the normal camera
    /// </summary>
    private void OnPostRender()
    {
        if (samples > 1)
        {
            // With the target cleared, a null blit destination copies the MSAA image to the
            // screen.
            cam.targetTexture = null;
            Graphics.Blit(msaaRenderTexture, null);
        }
    }
}
