/*
 * Links two UI sliders to the graphics quality level and the frame-rate mode. Start loads the live
 * settings into the sliders and labels. The change handlers only relabel, and ApplyQuality is what
 * commits both choices. Frame-rate positions 0, 1 and 2 mean 30 fps, 60 fps and uncapped.
 */
using UnityEngine;
using UnityEngine.UI;

public class QualitySlider : MonoBehaviour 
{
	public Slider qualitySlider;
	public Text qualityText;
	int currentQualityLevel;
	public Slider frameRateSlider;
	public Text frameRateText;

	void Reset()
	{
		// Reset runs in the editor, filling an empty reference from this GameObject.
		if (!qualitySlider) qualitySlider = GetComponent<Slider>();
	}

	void Start()
	{
		currentQualityLevel = QualitySettings.GetQualityLevel();
		qualitySlider.value = currentQualityLevel;
		OnGraphicsQualityChange(currentQualityLevel);
		frameRateSlider.value = GetFrameRateSliderVal();
		OnFrameRateSliderChange();
	}

	
	public void OnGraphicsQualityChange(float quality)
	{
		int sliderVal = (int)quality;
		// The slider value indexes QualitySettings.names, so the slider's range must fit the
		// number of quality levels.
		qualityText.text = QualitySettings.names[sliderVal];
		if(sliderVal == currentQualityLevel){
			qualityText.text += " (current)";
		}
		if(sliderVal == GlobalUtils.recommendedQuality){
			qualityText.text += " (recommended)";
		}
	}
	public void OnFrameRateSliderChange()
	{
		frameRateText.text = GetSliderValString((int)frameRateSlider.value);
		// The comparison is against the mode read back from the live settings, so only the applied
		// mode is tagged.
		if(frameRateSlider.value == GetFrameRateSliderVal()){
			 frameRateText.text += " (current)";
		}
	}
	public void ApplyQuality()
	{
		currentQualityLevel = (int)qualitySlider.value;
		GlobalUtils.singleton.SetQualityLevel(currentQualityLevel);
		ScionQuality.singleton.SetQuality();
		// The frame rate is set after the quality calls, so the slider's choice is the last value
		// written to vSyncCount in this call.
		SetFPSandVsync((int)frameRateSlider.value);
		OnGraphicsQualityChange(currentQualityLevel);
		OnFrameRateSliderChange();
	}
	int GetFrameRateSliderVal()
	{
		// Mobile is read through targetFrameRate and desktop through vSyncCount. Any value not
		// listed falls through to position 1.
		if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer){
			if(Application.targetFrameRate == 30){
				return 0;
			} else if(Application.targetFrameRate == 60){
				return 1;
			} else if(Application.targetFrameRate == -1){
				return 2; // UNLIMITED frame rate
			}
		} else {
			if(QualitySettings.vSyncCount == 2){
				return 0;
			} else if(QualitySettings.vSyncCount == 1){
				return 1;
			} else if(QualitySettings.vSyncCount == 0){
				return 2; // UNLIMITED frame rate
			}
		}
		return 1;
	}
	void SetFPSandVsync(int sliderVal){
		// Values outside 0 to 2 leave the settings unchanged.
		switch(sliderVal){
			case 0:
				QualitySettings.vSyncCount = 2; // 30 fps
				Application.targetFrameRate = 30;
				break;
			case 1:
				QualitySettings.vSyncCount = 1;
				Application.targetFrameRate = 60; // 60 fps
				break;
			case 2:
				QualitySettings.vSyncCount = 0; // uncapped
				Application.targetFrameRate = -1;
				break;
		}
	}
	string GetSliderValString(int val){
		switch(val){
			case 0:
				return "30, vsync";
			case 1:
				return "60, vsync";
			case 2:
				return "unlocked, no vsync if possible";
		}
		return "";
	}
}
