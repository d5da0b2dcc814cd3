/*
 * One rack mixer strip: mute and solo pass position and channel to the rack, and the slider stores
 * and applies the volume.
 */
using UnityEngine;
using UnityEngine.UI;
using CSharpSynthHelpers;

public class RackSoundboardChannel : MonoBehaviour {

    public int position;
    public int channel;

	bool playSliderSFX;

	void Awake() {
		channel = position;
	}

	public void Mute() {
		Rack.singleton.MuteChannel(position, channel);
	}

	public void Solo() {
		Rack.singleton.SoloChannel(position, channel);
	}

	public void SliderChange(float sliderVal) {

		if(!Rack.singleton.tweeningParent && playSliderSFX) {
			SFXManager.singleton.PlaySFXWithTimeout(SFXManager.SFX.Slider, 0.2f);
		}
		// The first slider change makes no sound; later ones play it unless the rack parent is
		// tweening.
		playSliderSFX = true;

		GameManager.singleton.currentGameData.brainData[channel].volume = sliderVal;

        UnitySynthTest.singleton.SetVolume(channel, sliderVal);
    }
    
}
