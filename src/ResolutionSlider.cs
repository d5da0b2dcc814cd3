/*
 * Drives a resolution picker: the slider indexes GlobalUtils' resolution list, and the label shows
 * the chosen entry with its reduced aspect ratio and native or current tags. Applying sets that
 * size with the toggle's fullscreen state.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class ResolutionSlider : MonoBehaviour
{
	public Slider slider;
	public Text text;
	public Toggle toggle;
	void Start ()
	{
		slider.minValue = 0;
		slider.maxValue = GlobalUtils.singleton.resolutions.Length - 1;

		// Defaults to the last entry when the display's rendering size matches no entry in the
		// list.
		float resolutionIndex = slider.maxValue;
		for (int i=0;i<GlobalUtils.singleton.resolutions.Length;i++)
		{
			if(GlobalUtils.singleton.resolutions[i].width == Display.main.renderingWidth && GlobalUtils.singleton.resolutions[i].height == Display.main.renderingHeight)
			{
				resolutionIndex = (float)i;
				break;
			}
		}

		slider.value = resolutionIndex;

		SliderChanged();

		toggle.isOn = Screen.fullScreen;
	}

	public void SliderChanged()
	{
		Resolution res = GlobalUtils.singleton.resolutions[(int)slider.value];

		text.text = res.width + " x " + res.height;
		// Reduces the ratio by dividing both sides by their greatest common divisor.
		int gcd = FindGCD(res.width, res.height);
		text.text +=  " (" + (res.width/gcd) +":"+(res.height/gcd)+")";

		if(res.width == GlobalUtils.singleton.nativeRes.width && res.height == GlobalUtils.singleton.nativeRes.height)
		{
			text.text += " (native)";
		}
		if(res.width == Screen.width && res.height == Screen.height)
		{
			text.text += " (current)";
		}
	}

	public void ApplyResolution()
	{
		Resolution res = GlobalUtils.singleton.resolutions[(int)slider.value];
		Screen.SetResolution(res.width, res.height, toggle.isOn);
		// Screen size reflects the change only after it takes effect, so the label is refreshed a
		// frame later to tag the current entry correctly.
		StartCoroutine(WaitAndChange());
	}

	IEnumerator WaitAndChange()
	{
		yield return null;
		SliderChanged();
	}

	/// <summary>
	/// Euclid's algorithm: (1920, 1080) goes to (1080, 840), then (840, 240), then (240, 120), then
	/// (120, 0), and returns 120.
	/// </summary>
	int FindGCD(int a, int b)
	{
		if(b == 0)
			return a;
		else
			return FindGCD(b,a%b);
	}
}
