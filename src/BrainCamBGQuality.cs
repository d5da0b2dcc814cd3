/*
 * Chooses between a render-texture camera and a normal camera for the brain background. Both flags
 * are local constants set to false, so Awake always takes the else branch: it deactivates
 * renderTextureCam and activates normalCam.
 */
using UnityEngine;
using Utils;

public class BrainCamBGQuality : MonoBehaviour 
{
    public GameObject renderTextureCam;
    public GameObject normalCam;

    public RenderTexture renderTexture;

    void Awake()
    {
        bool useRenderTextureForBackground = false;
        bool lowResTexture = false;

        int quality = QualitySettings.GetQualityLevel();

        // This branch would set the texture format and a 2:1 size (512×256 or 1024×512), then
        // switch to the render-texture camera.
        if (useRenderTextureForBackground)
        {	
            renderTexture.format = RenderTextureFormat.Default;

            if (lowResTexture)
            {
                GlobalUtils.DebugLog("Using low res render texture");

                int width, height;

                width = 512;
                height = 256;

                renderTexture.width = width;
                renderTexture.height = height;
            }
            
            else
            {
                GlobalUtils.DebugLog("Using render texture");

                int width, height;

                width = 1024;
                height = 512;
                
                renderTexture.width = width;
                renderTexture.height = height;
            }

            renderTextureCam.SetActive (true);
            normalCam.SetActive(false);		
        }	
        
        else
        {
            GlobalUtils.DebugLog("No render texture");

            renderTextureCam.SetActive(false);
            normalCam.SetActive(true);
        }

    }
}
