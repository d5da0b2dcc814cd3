/*
 * Matches camera effects to the active Unity quality level: the highest level gets post-processing
 * with 8x MSAA, the second-highest gets it with 4x, and any lower level gets neither.
 */
using UnityEngine;
using UnityEngine.PostProcessing;
using Utils;


public class ScionQuality : MonoBehaviorSingleton<ScionQuality> {
    public Camera cam;
    public MonoBehaviour[] imageEffects;
    public MSAARenderTexture antialiasing;
    
    /// <summary>
    /// Unity calls Reset in the editor; it fills missing references from this object and leaves
    /// post-processing and MSAA disabled for SetQuality to decide.
    /// </summary>
    private void Reset() {
        if(cam == null) {
            cam = GetComponent<Camera>();
        }
        if((imageEffects == null || imageEffects.Length == 0)) {
            PostProcessingBehaviour post = GetComponent<PostProcessingBehaviour>();
            if(post != null) {
                imageEffects = new MonoBehaviour[1];
                imageEffects[0] = post;
                post.enabled = false;
            }
        }
        if(antialiasing == null) {
            antialiasing = GetComponent<MSAARenderTexture>();
            antialiasing.enabled = false;
        }
    }

    void Start () {
        //set defaults
        antialiasing.EnableAntiAliasing(0);
        SetQuality();
	}

    public void SetQuality() {
        int q = QualitySettings.GetQualityLevel();
        GlobalUtils.DebugLog("quality level " + q + " of " + (QualitySettings.names.Length - 1) + " " + QualitySettings.names[q]);
        // Levels count from the end of QualitySettings.names: with six names, index 4 gets 4x MSAA
        // and index 5 gets 8x.
        if (q == QualitySettings.names.Length - 2) {
            EnablePostProcessing(true); //medium
            antialiasing.EnableAntiAliasing(4);
        }
        else if (q == QualitySettings.names.Length - 1) {
            EnablePostProcessing(true); //ultra
            antialiasing.EnableAntiAliasing(8);
        }
        else {
            EnablePostProcessing(false);
            antialiasing.EnableAntiAliasing(0);
        }
    }

    void EnablePostProcessing(bool enabled) {
        GlobalUtils.DebugLog("Enable Post Effects " + enabled);
        // Null entries are skipped.
        for (int i = 0; i < imageEffects.Length; i++) {
            if(imageEffects[i] != null) {
                imageEffects[i].enabled = enabled;
            }
        }
    }

}
