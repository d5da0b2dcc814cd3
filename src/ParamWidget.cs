/*
 * Lets a slider edit one setting of an audio effect component on the MIDI channel player for the
 * current brain index, and writes that effect's settings back into a LevelData. SetValues stores
 * the range, property, level data, effect type and component, then sets the label and the slider
 * position. OnValueChange maps the slider back into the range, sets the property by reflection,
 * and copies every field of the matching filter into the data. While enabled, LoadNext runs on
 * each UnitySynthTest.TimerLooped and uses the data and effectType that SetValues stored, so
 * SetValues must run first.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Reflection;

public class ParamWidget : MonoBehaviour
{
	public Text label;
	public Slider slider;

	/// <summary>
	/// Property values that slider positions 0 and 1 stand for; for the echo delay, SetValues
	/// replaces them with bounds based on the tempo.
	/// </summary>
	public float leftValue;
	public float rightValue;

	/// <summary>
	/// Last property value computed from the slider in OnValueChange.
	/// </summary>
	public float value;

	PropertyInfo propertyInfo;

	void OnEnable()
	{
		// Subscribed only while enabled, and removed in OnDisable, so a disabled widget does not
		// react to the timer loop.
		UnitySynthTest.TimerLooped += LoadNext;
	}

	void OnDisable()
	{
		UnitySynthTest.TimerLooped -= LoadNext;
	}

	LevelData data;
	System.Type effectType;
	Component effectComponent;

	void LoadNext()
	{
		// Looks the component up again on the player at the current brainIndex, so later slider
		// edits go to that player's filter instead of the one passed to SetValues.
		effectComponent = EffectsManager.singleton.midiChannelPlayers[BrainManager.singleton.brainIndex].GetComponent(effectType);
		if (effectType == typeof(AudioVolumeFilter))
		{
			AudioVolumeFilter volumeFilter = effectComponent as AudioVolumeFilter;
			// Only the volume is reapplied from the data here; other effects keep whatever values
			// their component already holds.
			volumeFilter.volume = data.volume;
		}
	}

	/// <summary>
	/// For the volume filter the slider holds the raw volume; for other effects the slider is the
	/// property value's place in the range, (value - leftValue) / (rightValue - leftValue).
	/// </summary>
	public void SetValues(float leftValue, float rightValue, PropertyInfo pi, LevelData data, System.Type effectType, Component effectComponent)
	{
		this.leftValue = leftValue;
		this.rightValue = rightValue;

		this.propertyInfo = pi;

		this.data = data;
		this.effectType = effectType;
		this.effectComponent = effectComponent;

		if (effectType == typeof(AudioVolumeFilter))
		{
			label.text = "volume";
			slider.value = data.volume;

			AudioVolumeFilter volumeFilter = effectComponent as AudioVolumeFilter;
			volumeFilter.volume = data.volume;
		}
		else
		{
			label.text = pi.Name;
			if (pi.Name == "delay" && effectType == typeof(AudioEchoFilter))
			{
				// At 120 BPM this gives beatTime 250, so the slider range becomes 125 to 1000.
				float beatTime = 30000 / MonoBehaviorSingleton<UnitySynthTest>.singleton.midiBPM;
				// Both the fields and the parameters are overwritten so the slider math below uses
				// the beat-based bounds.
				this.leftValue = leftValue = beatTime / 2;
				this.rightValue = rightValue = beatTime * 4;

				// Truncation through int snaps the delay down to a whole multiple of beatTime: 620
				// with beatTime 250 gives 500, and the slider lands at (500 - 125) / 875, about
				// 0.43. A delay under 250 snaps to 0 and is shown as leftValue, slider 0.
				float setValue = ((int)(((float)pi.GetValue (effectComponent, null)) / beatTime)) * beatTime;
				slider.value = ((setValue == 0 ? leftValue : setValue) - leftValue) / (rightValue - leftValue);
			}
			else
			{
				// The (float) cast unboxes the reflected value, so it works only for float
				// properties; any other type throws InvalidCastException.
				slider.value = ((float)pi.GetValue(effectComponent, null) - leftValue) / (rightValue - leftValue);
			}
		}
	}

	public void OnValueChange()
	{
		MonoBehaviorSingleton<SFXManager>.singleton.PlaySFXWithTimeout(SFXManager.SFX.Slider, 0.2f, false);

		// The inverse of the scaling in SetValues: slider 0.5 with range 10 to 1010 gives 510.
		value = leftValue + (rightValue - leftValue) * slider.value;

		// value is still updated before this early return, even when there is no component to
		// change.
		if (effectComponent == null)
		{
			Utils.GlobalUtils.DebugLogWarning ("null effectComponent");
			return;
		}
			
		// The volume case does not use propertyInfo, so the volume is written in its own branch
		// further down.
		if (propertyInfo != null)
		{
			propertyInfo.SetValue(effectComponent, value, null);
		}


		if (effectType == typeof(AudioChorusFilter))
		{
			// The playback position is saved and restored around Stop and Play, so the track
			// resumes at the same sample.
			int timeSamples = MonoBehaviorSingleton<UnitySynthTest>.singleton.audioSources[BrainManager.singleton.brainIndex].timeSamples;

			// hack to get chorus filter to recompute?
			MonoBehaviorSingleton<UnitySynthTest>.singleton.audioSources[BrainManager.singleton.brainIndex].Stop();
			MonoBehaviorSingleton<UnitySynthTest>.singleton.audioSources[BrainManager.singleton.brainIndex].timeSamples = timeSamples;
			MonoBehaviorSingleton<UnitySynthTest>.singleton.audioSources[BrainManager.singleton.brainIndex].Play();

			AudioChorusFilter chorusFilter = effectComponent as AudioChorusFilter;
			// Every chorus field is copied, not just the edited one, so the data matches the
			// component as a whole.
			data.chorusDryMix = chorusFilter.dryMix;
			data.chorusWetMix1 = chorusFilter.wetMix1;
			data.chorusWetMix2 = chorusFilter.wetMix2;
			data.chorusWetMix3 = chorusFilter.wetMix3;
			data.chorusDelay = chorusFilter.delay;
			data.chorusRate = chorusFilter.rate;
			data.chorusDepth = chorusFilter.depth;
		}
		else if (effectType == typeof(AudioDistortionFilter))
		{
			AudioDistortionFilter distortionFilter = effectComponent as AudioDistortionFilter;
			data.distortionLevel = distortionFilter.distortionLevel;
		}
		else if (effectType == typeof(AudioEchoFilter))
		{
			AudioEchoFilter echoFilter = effectComponent as AudioEchoFilter;
			data.echoDelay = echoFilter.delay;
			data.echoDecayRatio = echoFilter.decayRatio;
			data.echoDryMix = echoFilter.dryMix;
			data.echoWetMix = echoFilter.wetMix;
		}
		else if (effectType == typeof(AudioHighPassFilter))
		{
			AudioHighPassFilter highPassFilter = effectComponent as AudioHighPassFilter;
			data.highPassCutoffFrequency = highPassFilter.cutoffFrequency;
			data.highPassResonanceQ = highPassFilter.highpassResonanceQ;
		}
		else if (effectType == typeof(AudioLowPassFilter))
		{
			AudioLowPassFilter lowPassFilter = effectComponent as AudioLowPassFilter;
			data.lowPassCutoffFrequency = lowPassFilter.cutoffFrequency;
			data.lowPassResonanceQ = lowPassFilter.lowpassResonanceQ;
		}
		else if (effectType == typeof(AudioReverbFilter))
		{
			AudioReverbFilter reverbFilter = effectComponent as AudioReverbFilter;
			data.reverbDryLevel = reverbFilter.dryLevel;
			data.reverbRoom = reverbFilter.room;
			data.reverbRoomHF = reverbFilter.roomHF;
			data.reverbRoomRolloff = reverbFilter.roomRolloff;
			data.reverbDecayTime = reverbFilter.decayTime;
			data.reverbDecayHFRatio = reverbFilter.decayHFRatio;
			data.reverbReflectionsLevel = reverbFilter.reflectionsLevel;
			data.reverbReflectionsDelay = reverbFilter.reflectionsDelay;
			data.reverbLevel = reverbFilter.reverbLevel;
			data.reverbDelay = reverbFilter.reverbDelay;
			data.reverbDiffusion = reverbFilter.diffusion;
			data.reverbDensity = reverbFilter.density;
			data.reverbHfReference = reverbFilter.hfReference;
			data.reverbRoomLF = reverbFilter.roomLF;
			data.reverblFReference = reverbFilter.lfReference;
		}
		else if (effectType == typeof(AudioVolumeFilter))
		{
			AudioVolumeFilter volumeFilter = effectComponent as AudioVolumeFilter;

			// The raw slider value is stored, not the mapped value, to match SetValues, which sets
			// the slider straight from data.volume.
			data.volume = slider.value;
			volumeFilter.volume = slider.value;
		}
	}
}
