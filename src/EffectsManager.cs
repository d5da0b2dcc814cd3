/*
 * Adds, removes and configures Unity audio filter components on the GameObject that plays each
 * MIDI channel. It keeps one dictionary from effect type to component per channel, for each of two
 * player sets, A and B. ApplyEffects first points the channel at the player set whose audio source
 * UnitySynthTest is using, then removes every effect type the loop lacks. It then adds the rest
 * through AddEffect and copies the loop's parameters onto each filter. The dictionaries let
 * AddEffect avoid stacking a second filter of the same type.
 */
using UnityEngine;
using System.Collections.Generic;

public class EffectsManager : MonoBehaviorSingleton<EffectsManager> {

	/// <summary>
	/// Awake overwrites each entry with midiChannelPlayersA, so only this array's length counts; it
	/// sets the channel count, and midiChannelPlayersA and midiChannelPlayersB need at least that
	/// many entries.
	/// </summary>
	public GameObject[] midiChannelPlayers;

	public GameObject[] midiChannelPlayersA;
	public GameObject[] midiChannelPlayersB;

	/// <summary>
	/// Per channel, this holds the dictionary of the player set currently in use; each slot refers
	/// to the same dictionary object as the matching A or B slot.
	/// </summary>
	private Dictionary<EffectType,Behaviour>[] midiChannelPlayerEffects;

	private Dictionary<EffectType,Behaviour>[] midiChannelPlayerEffectsA;
	private Dictionary<EffectType,Behaviour>[] midiChannelPlayerEffectsB;

	void Awake() {
		midiChannelPlayerEffectsA = new Dictionary<EffectType, Behaviour>[midiChannelPlayers.Length];
		midiChannelPlayerEffectsB = new Dictionary<EffectType, Behaviour>[midiChannelPlayers.Length];

		// Every channel starts on player set A with empty dictionaries. The clone below copies
		// only the array, so active and A slots share dictionaries until ApplyEffects swaps a
		// slot.
		for (int i = 0; i < midiChannelPlayers.Length; i++) {
			midiChannelPlayers [i] = midiChannelPlayersA[i];
			midiChannelPlayerEffectsA [i] = new Dictionary<EffectType, Behaviour>();
			midiChannelPlayerEffectsB [i] = new Dictionary<EffectType, Behaviour>();
		}
		// The active dictionary is switched per channel, so it follows that channel's player set.
		midiChannelPlayerEffects = (Dictionary<EffectType, Behaviour>[])midiChannelPlayerEffectsA.Clone();
	}

	/// <summary>
	/// Creates at most one filter of each type per channel, on that channel's active player.
	/// Calling it for an effect that is already live does nothing, so setting values is left to the
	/// caller.
	/// </summary>
	public void AddEffect(int channel, EffectType type) {
		//safetycheck - if the effect is set as a key but the value is null, remove that key
		//this happens when not enough time has passed for the dictionary to register that the effect was removed
		if (midiChannelPlayerEffects[channel].ContainsKey(type) && midiChannelPlayerEffects[channel][type]== null) {
			midiChannelPlayerEffects[channel].Remove(type);
		}

		// A value outside the seven enum members matches no case and adds nothing.
		switch (type) {
		case EffectType.LowPass:
			if (!midiChannelPlayerEffects [channel].ContainsKey (type)) {
				midiChannelPlayerEffects [channel].Add (type, midiChannelPlayers [channel].AddComponent<AudioLowPassFilter> ());
			} 
			break;
		case EffectType.HighPass:
			if (!midiChannelPlayerEffects [channel].ContainsKey (type)) {
				midiChannelPlayerEffects [channel].Add (type, midiChannelPlayers [channel].AddComponent<AudioHighPassFilter> ());
			} 
			break;		
		case EffectType.Echo:
			if (!midiChannelPlayerEffects [channel].ContainsKey (type)) { 
				midiChannelPlayerEffects [channel].Add (type, midiChannelPlayers [channel].AddComponent<AudioEchoFilter> ());
			}
			break;		
		case EffectType.Distortion:
			if (!midiChannelPlayerEffects [channel].ContainsKey (type)) {
				midiChannelPlayerEffects [channel].Add (type, midiChannelPlayers [channel].AddComponent<AudioDistortionFilter> ());
			}
			break;		
		case EffectType.Reverb:
			if (!midiChannelPlayerEffects [channel].ContainsKey (type)) {
				midiChannelPlayerEffects [channel].Add (type, midiChannelPlayers [channel].AddComponent<AudioReverbFilter> ());
			}
			break;		
		case EffectType.Chorus:
			if (!midiChannelPlayerEffects [channel].ContainsKey (type)) {
				midiChannelPlayerEffects [channel].Add (type, midiChannelPlayers [channel].AddComponent<AudioChorusFilter> ());
			}
			break;		
		case EffectType.Volume:
			if (!midiChannelPlayerEffects [channel].ContainsKey (type)) {
				midiChannelPlayerEffects [channel].Add (type, midiChannelPlayers [channel].AddComponent<AudioVolumeFilter> ());
			}
			break;		
		}
	}

	/// <summary>
	/// Only a live component is removed. An absent key, or a key whose component is already
	/// destroyed, leaves the dictionary unchanged, and AddEffect clears such stale keys later.
	/// </summary>
	public void RemoveEffect(int channel, EffectType type) {
		Behaviour effect = null;
		midiChannelPlayerEffects[channel].TryGetValue (type, out effect);

		if (effect != null) {
			midiChannelPlayerEffects[channel].Remove (type);
			Destroy (effect);
		}
	}

	/// <summary>
	/// Maps each enum member to its filter component type; null comes back only for a value outside
	/// the enum.
	/// </summary>
	public System.Type getEffectComponent(EffectType type) {
		switch (type) {
		case EffectType.LowPass:
			return typeof(AudioLowPassFilter);
		case EffectType.HighPass:
			return typeof(AudioHighPassFilter);		
		case EffectType.Echo:
			return typeof(AudioEchoFilter);		
		case EffectType.Distortion:
			return typeof(AudioDistortionFilter);		
		case EffectType.Reverb:
			return typeof(AudioReverbFilter);		
		case EffectType.Chorus:
			return typeof(AudioChorusFilter);		
		case EffectType.Volume:
			return typeof(AudioVolumeFilter);		
		}
		return null;
	}

	public System.Type getEffectComponent(string type) {
		// The literal "none" returns null before any enum parsing.
		if (type == "none") {
			return null;
		}

		return getEffectComponent (Utils.GlobalUtils.StringToEnum<EffectType> (type));
	}

	/// <summary>
	/// Makes the channel's filters match the loop exactly. For example, if loop.effects holds Echo
	/// and Reverb, LowPass, HighPass, Distortion, Chorus and Volume are destroyed if present. Echo
	/// and Reverb are then added if missing and receive the loop's echo and reverb values.
	/// </summary>
	public void ApplyEffects(LevelData loop, int channel) {
		//check if we're on the same track
		if (MonoBehaviorSingleton<UnitySynthTest>.singleton.audioSources[channel] == MonoBehaviorSingleton<UnitySynthTest>.singleton.audioSourcesA[channel] && midiChannelPlayers[channel] == midiChannelPlayersB[channel]) {
			midiChannelPlayers[channel] = midiChannelPlayersA[channel];
			midiChannelPlayerEffects[channel] = midiChannelPlayerEffectsA[channel];
		} else if (MonoBehaviorSingleton<UnitySynthTest>.singleton.audioSources[channel] == MonoBehaviorSingleton<UnitySynthTest>.singleton.audioSourcesB[channel] && midiChannelPlayers[channel] == midiChannelPlayersA[channel]) {
			midiChannelPlayers[channel] = midiChannelPlayersB[channel];
			midiChannelPlayerEffects[channel] = midiChannelPlayerEffectsB[channel];
		}

		//remove old
		foreach (EffectType type in System.Enum.GetValues(typeof(EffectType))) {
			if (!loop.effects.Contains(type)) {
				RemoveEffect(channel, type);
			}
		} 

		//apply new
		for (int i = 0; i < loop.effects.Count; i++) {
			var effect = loop.effects[i];
			AddEffect(channel, effect);

			// The key is present here because AddEffect's switch covers every enum member. If the
			// stored component reads as null, its settings are skipped and the next effect is
			// handled.
			if (midiChannelPlayerEffects[channel][effect] == null) {
				Utils.GlobalUtils.DebugLogWarning("null " + effect.ToString() + " filter for some mysterious reason");
				continue;
			}

			//set settings		
			if (effect == EffectType.Chorus) {
				AudioChorusFilter chorus = midiChannelPlayerEffects[channel][effect] as AudioChorusFilter;
				chorus.dryMix = loop.chorusDryMix;
				chorus.wetMix1 = loop.chorusWetMix1;
				chorus.wetMix2 = loop.chorusWetMix2;
				chorus.wetMix3 = loop.chorusWetMix3;
				chorus.delay = loop.chorusDelay;
				chorus.rate = loop.chorusRate;
				chorus.depth = loop.chorusDepth;

				//stop and start to register changes
				int old =  MonoBehaviorSingleton<UnitySynthTest>.singleton.audioSources[channel].timeSamples;
				MonoBehaviorSingleton<UnitySynthTest>.singleton.audioSources[channel].Stop();
				MonoBehaviorSingleton<UnitySynthTest>.singleton.audioSources[channel].timeSamples = old;
				MonoBehaviorSingleton<UnitySynthTest>.singleton.audioSources[channel].Play();
			} else if (effect == EffectType.Distortion) {
				AudioDistortionFilter distortion = midiChannelPlayerEffects[channel][effect] as AudioDistortionFilter;
				distortion.distortionLevel = loop.distortionLevel;
				
			} else if (effect == EffectType.Echo) {
				AudioEchoFilter echo = midiChannelPlayerEffects[channel][effect] as AudioEchoFilter;
				echo.delay = loop.echoDelay;
				echo.decayRatio = loop.echoDecayRatio;
				echo.dryMix = loop.echoDryMix;
				echo.wetMix = loop.echoWetMix;
			} else if (effect == EffectType.HighPass) {
				AudioHighPassFilter highPass = midiChannelPlayerEffects[channel][effect] as AudioHighPassFilter;
				highPass.cutoffFrequency = loop.highPassCutoffFrequency;
				highPass.highpassResonanceQ = loop.highPassResonanceQ;
			} else if (effect == EffectType.LowPass) {
				AudioLowPassFilter lowPass = midiChannelPlayerEffects[channel][effect] as AudioLowPassFilter;
				lowPass.cutoffFrequency = loop.lowPassCutoffFrequency;
				lowPass.lowpassResonanceQ = loop.lowPassResonanceQ;
			} else if (effect == EffectType.Reverb) {
				AudioReverbFilter reverb = midiChannelPlayerEffects[channel][effect] as AudioReverbFilter;
				reverb.dryLevel = loop.reverbDryLevel;
				reverb.room = loop.reverbRoom;
				reverb.roomHF = loop.reverbRoomHF;
				reverb.roomRolloff = loop.reverbRoomRolloff;
				reverb.decayTime = loop.reverbDecayTime;
				reverb.decayHFRatio = loop.reverbDecayHFRatio;
				reverb.reflectionsLevel = loop.reverbReflectionsLevel;
				reverb.reflectionsDelay = loop.reverbReflectionsDelay;
				reverb.reverbLevel = loop.reverbLevel;
				reverb.reverbDelay = loop.reverbDelay;
				reverb.diffusion = loop.reverbDiffusion;
				reverb.density = loop.reverbDensity;
				reverb.hfReference = loop.reverbHfReference;
				reverb.roomLF = loop.reverbRoomLF;
				reverb.lfReference = loop.reverblFReference;
			} else if (effect == EffectType.Volume) {
				AudioVolumeFilter volume = midiChannelPlayerEffects[channel][effect] as AudioVolumeFilter;
				volume.volume = loop.volume;
			}

		}
	}

	/// <summary>
	/// ApplyEffects walks all of these members through Enum.GetValues. A new member therefore needs
	/// a case in AddEffect, or ApplyEffects would index a missing key and throw
	/// KeyNotFoundException.
	/// </summary>
	public enum EffectType {LowPass, HighPass, Echo, Distortion, Reverb, Chorus, Volume};
}
