/*
 * Builds and maintains a chain of pooled connection lines that runs from brainLineStart through
 * the loop node and each effect node to brainLineEnd, and puts the current level's audio filters
 * on them. CreateBrainConnections appends lines in chain order, and ApplyEffects depends on that
 * order: index 0 starts at brainLineStart, index 1 leaves the loop node, and each later index lies
 * one effect node further along. Lines are taken from and returned to a PoolManager, so a reused
 * line can still carry filters from earlier use; AddEffect skips types already present and
 * ApplyEffects removes types the level lacks. Effects are applied by calling ApplyEffects with
 * level data, either directly, through LoadNext, or after EffectNodeAdded.
 */
using UnityEngine;
using System.Collections.Generic;

public class BrainConnectionManager : MonoBehaviorSingleton<BrainConnectionManager> {

	public GameObject brainConnectionLinePrefab;
	public PoolManager brainConnectionPool;

	public List<BrainConnectionLine> brainConnections;

	void GetNewConnectionLine(Transform start, Transform end){
		// Line colour is the background colour inverted, with alpha raised back up: a background
		// of (0.2, 0.3, 0.4, 1) gives (0.8, 0.7, 0.6, 0), and adding (0,0,0,1) makes the alpha 1.
		Color color = Color.white - MonoBehaviorSingleton<BrainCamBGColor>.singleton.cam.backgroundColor + new Color(0,0,0,1);
		
		GameObject brainConnectionGo = brainConnectionPool.GetObjectFromPool ();
		BrainConnectionLine brainConnectionScript = brainConnectionGo.GetComponent <BrainConnectionLine> ();
		
		brainConnectionScript.SetPositions(start, end, 0.1f);
		brainConnectionScript.line.startColor = color;
		brainConnectionScript.line.endColor = color;
		
		// The order of these Add calls defines the chain indices that ApplyEffects and
		// EffectNodeAdded rely on.
		brainConnections.Add (brainConnectionScript);
	}

	void OnEnable(){
		// A pool is only created when none is assigned, so it is kept across re-enabling, while
		// the connection list starts empty each time before the chain is built.
		if (brainConnectionPool == null) {
			brainConnectionPool = new PoolManager(brainConnectionLinePrefab);
		}

		brainConnections = new List<BrainConnectionLine>();
		
		CreateBrainConnections();
		
		base.OnEnable();
	}

	void OnDestroy(){
		// Every line goes back to the pool before the singleton's own teardown runs.
		ClearBrainConnections();

		base.OnDestroy();
	}

	public void LoadNext(){
		// Effects are applied for whichever level BrainManager now reports as current.
		ApplyEffects(MonoBehaviorSingleton<BrainManager>.singleton.GetCurrentLevelData());
	}

	public void ClearBrainConnections(){
		for (int i = 0; i < brainConnections.Count; i++) {
			// Lines are returned to the pool, not destroyed, so their filter components stay on
			// the object until the next ApplyEffects reconciles them.
			brainConnectionPool.ReturnObjectToPool(brainConnections[i].myGameObject);
		}
		
		brainConnections.Clear ();
	}

	public void CreateBrainConnections(){
		//Instanciate the brainConnectionlines
		
		GetNewConnectionLine (MonoBehaviorSingleton<BrainNav>.singleton.brainLineStart, MonoBehaviorSingleton<BrainNav>.singleton.loopNode);
		
		//Connections between effects
		if (MonoBehaviorSingleton<BrainNav>.singleton.effectNodes.Count > 0) {
			// With effect nodes, the chain runs start to loop node, loop node to first node, each
			// node to the next, and last node to brainLineEnd; three nodes give five lines in all.
			GetNewConnectionLine (MonoBehaviorSingleton<BrainNav>.singleton.loopNode, MonoBehaviorSingleton<BrainNav>.singleton.effectNodes [0].myTransform);
			
			// The bound is Count - 1, so every effect-to-effect link is created here; with
			// three nodes the links from node 0 to node 1 and node 1 to node 2 are made.
			for (int i = 0; i < MonoBehaviorSingleton<BrainNav>.singleton.effectNodes.Count - 1; i++) {
				GetNewConnectionLine (MonoBehaviorSingleton<BrainNav>.singleton.effectNodes [i].myTransform, MonoBehaviorSingleton<BrainNav>.singleton.effectNodes [i + 1].myTransform);
			}
			
			GetNewConnectionLine (MonoBehaviorSingleton<BrainNav>.singleton.effectNodes [MonoBehaviorSingleton<BrainNav>.singleton.effectNodes.Count - 1].myTransform, MonoBehaviorSingleton<BrainNav>.singleton.brainLineEnd);
			
		} else {
			// Without effect nodes the chain is just two lines: start to loop node, and loop node
			// to end.
			GetNewConnectionLine(MonoBehaviorSingleton<BrainNav>.singleton.loopNode, MonoBehaviorSingleton<BrainNav>.singleton.brainLineEnd);
		}
	}

	public void ResetBrainConnections(){
		// Clearing first returns the old lines, so the rebuilt list holds only lines for
		// BrainNav's current nodes.
		ClearBrainConnections ();
		CreateBrainConnections ();
	}

	public void EffectNodeAdded(Transform newEffectNode){
		// The last line in the list ends at brainLineEnd; it is re-pointed to end at the new node
		// and keeps its start, and a fresh line from the new node to brainLineEnd is appended, so
		// chain order still holds.
		brainConnections [brainConnections.Count - 1].SetPositions (brainConnections [brainConnections.Count - 1].startPos, newEffectNode, 0.1f);

		GetNewConnectionLine (newEffectNode, MonoBehaviorSingleton<BrainNav>.singleton.brainLineEnd);

		// Effects are reapplied because the new line has no filters yet, and readers must be added
		// again after the filters.
		ApplyEffects (MonoBehaviorSingleton<BrainManager>.singleton.GetCurrentLevelData ());
	}

	public void Reset(){
		// Each line gets an empty sample buffer and is redrawn straight.
		for (int i = 0; i < brainConnections.Count; i++) {
			brainConnections[i].Reset();
		}
	}

	/// <summary>
	/// effectNum indexes brainConnections, not the level's effect list. Each case adds a filter
	/// only when the line's GameObject lacks one, so repeated ApplyEffects calls do not stack
	/// duplicate filters of a type.
	/// </summary>
	public void AddEffect(int effectNum, EffectsManager.EffectType type){
		//Switch for the different effect types
		switch (type) {
			
		case EffectsManager.EffectType.LowPass:
			if(brainConnections[effectNum].GetComponent<AudioLowPassFilter>() == null){
				brainConnections[effectNum].myGameObject.AddComponent <AudioLowPassFilter>();
			}
			break;
			
		case EffectsManager.EffectType.HighPass:
			if(brainConnections[effectNum].GetComponent<AudioHighPassFilter>() == null){
				brainConnections[effectNum].myGameObject.AddComponent <AudioHighPassFilter>();
			}
			break;
			
		case EffectsManager.EffectType.Echo:
			if(brainConnections[effectNum].GetComponent<AudioEchoFilter>() == null){
				brainConnections[effectNum].myGameObject.AddComponent <AudioEchoFilter>();
			}
			break;
			
		case EffectsManager.EffectType.Distortion:
			if(brainConnections[effectNum].GetComponent<AudioDistortionFilter>() == null){
				brainConnections[effectNum].myGameObject.AddComponent <AudioDistortionFilter>();
			}
			break;
			
		case EffectsManager.EffectType.Reverb:
			if(brainConnections[effectNum].GetComponent<AudioReverbFilter>() == null){
				brainConnections[effectNum].myGameObject.AddComponent <AudioReverbFilter>();
			}
			break;
			
		case EffectsManager.EffectType.Chorus:
			if(brainConnections[effectNum].GetComponent<AudioChorusFilter>() == null){
				brainConnections[effectNum].myGameObject.AddComponent <AudioChorusFilter>();
			}
			break;
			
		case EffectsManager.EffectType.Volume:
			if(brainConnections[effectNum].GetComponent<AudioVolumeFilter>() == null){
				brainConnections[effectNum].myGameObject.AddComponent <AudioVolumeFilter>();
			}
			break;
		}
	}
	
	/// <summary>
	/// Destroys the filter of the given type on that line, if present; a type with no case here is
	/// left alone.
	/// </summary>
	public void RemoveEffect(int effectNum, EffectsManager.EffectType type){
		switch (type) {
			
		case EffectsManager.EffectType.LowPass:
			AudioLowPassFilter lowPass = brainConnections[effectNum].GetComponent<AudioLowPassFilter>();
			
			if(lowPass != null){
				// Destroy is Unity's deferred removal, so the component goes at the end of the
				// frame, not on return.
				Destroy(lowPass);
			}
			break;
			
		case EffectsManager.EffectType.HighPass:
			AudioHighPassFilter highPass = brainConnections[effectNum].GetComponent<AudioHighPassFilter>();
			
			if(highPass != null){
				Destroy(highPass);
			}
			break;
			
		case EffectsManager.EffectType.Echo:
			AudioEchoFilter echo = brainConnections[effectNum].GetComponent<AudioEchoFilter>();
			
			if(echo != null){
				Destroy(echo);
			}
			break;
			
		case EffectsManager.EffectType.Distortion:
			AudioDistortionFilter distortion = brainConnections[effectNum].GetComponent<AudioDistortionFilter>();
			
			if(distortion != null){
				Destroy(distortion);
			}
			break;
			
		case EffectsManager.EffectType.Reverb:
			AudioReverbFilter reverb = brainConnections[effectNum].GetComponent<AudioReverbFilter>();
			
			if(reverb != null){
				Destroy(reverb);
			}
			break;
			
		case EffectsManager.EffectType.Chorus:
			AudioChorusFilter chorus = brainConnections[effectNum].GetComponent<AudioChorusFilter>();
			
			if(chorus != null){
				Destroy(chorus);
			}
			break;
			
		case EffectsManager.EffectType.Volume:
			AudioVolumeFilter volume = brainConnections[effectNum].GetComponent<AudioVolumeFilter>();
			
			if(volume != null){
				Destroy(volume);
			}
			break;
		}
	}

	/// <summary>
	/// Reconciles every line with the level's effect list in three passes: strip unwanted filters,
	/// add and configure wanted ones cumulatively down the chain, then attach a new reader and
	/// start playback.
	/// </summary>
	public void ApplyEffects(LevelData loop){
		for (int i = 0; i < brainConnections.Count; i++) {
			// Old readers are removed so that the reader added at the end sits after every filter;
			// Unity runs OnAudioFilterRead components in component order, so the reader sees the
			// filtered samples.
			Destroy(brainConnections[i].brainEffectReader);
		}

		foreach(EffectsManager.EffectType effectType in System.Enum.GetValues(typeof(EffectsManager.EffectType)))
		{
			// Any effect type missing from the level is removed from every line, including lines
			// that never had it.
			if (!loop.effects.Contains (effectType)) {
				for (int i = 0; i < brainConnections.Count; i++) {
					RemoveEffect(i, effectType);
				}
			}
		}
		
		// x is the first line index that receives the current effect; it skips the start line and
		// the line leaving the loop node, and moves one further for each effect.
		int x = 2; //first two elements are added and should not be iterated.
		
		for (int i = 0; i < loop.effects.Count; i++) {
			EffectsManager.EffectType effectType = loop.effects [i];
			
			for (int j = x; j < brainConnections.Count; j++) {

				AddEffect (j, effectType);

				if (effectType == EffectsManager.EffectType.Chorus) {
					// GetComponent finds the filter AddEffect just added or the one already on the
					// line; each branch copies that effect's parameters from the level data.
					AudioChorusFilter chorus = brainConnections[j].GetComponent<AudioChorusFilter>();

					chorus.dryMix = loop.chorusDryMix;
					chorus.wetMix1 = loop.chorusWetMix1;
					chorus.wetMix2 = loop.chorusWetMix2;
					chorus.wetMix3 = loop.chorusWetMix3;
					
					chorus.delay = loop.chorusDelay;
					chorus.rate = loop.chorusRate;
					chorus.depth = loop.chorusDepth;

				} else if (effectType == EffectsManager.EffectType.Distortion) {
					AudioDistortionFilter distortion = brainConnections[j].GetComponent<AudioDistortionFilter>();
					
					distortion.distortionLevel = loop.distortionLevel;

				} else if (effectType == EffectsManager.EffectType.Echo) {
					AudioEchoFilter echo = brainConnections[j].GetComponent<AudioEchoFilter>();
					
					echo.delay = loop.echoDelay;
					echo.decayRatio = loop.echoDecayRatio;
					echo.dryMix = loop.echoDryMix;
					echo.wetMix = loop.echoWetMix;

				} else if (effectType == EffectsManager.EffectType.HighPass) {
					AudioHighPassFilter highPass = brainConnections[j].GetComponent<AudioHighPassFilter>();
					
					highPass.cutoffFrequency = loop.highPassCutoffFrequency;
					highPass.highpassResonanceQ = loop.highPassResonanceQ;

				} else if (effectType == EffectsManager.EffectType.LowPass) {
					AudioLowPassFilter lowPass = brainConnections[j].GetComponent<AudioLowPassFilter>();
					
					lowPass.cutoffFrequency = loop.lowPassCutoffFrequency;
					lowPass.lowpassResonanceQ = loop.lowPassResonanceQ;

				} else if (effectType == EffectsManager.EffectType.Reverb) {
					AudioReverbFilter reverb = brainConnections[j].GetComponent<AudioReverbFilter>();
					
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

				} else if (effectType == EffectsManager.EffectType.Volume) {
					AudioVolumeFilter volume = brainConnections[j].GetComponent<AudioVolumeFilter>();
					
					volume.volume = loop.volume;
				}
			}
			
			x++;
		}

		for (int i = 0; i < brainConnections.Count; i++) {
			BrainConnectionLine brain = brainConnections[i];
			
			//draw wave only after the first line which starts at brainLineStart
			if (brain.startPos != MonoBehaviorSingleton<BrainNav>.singleton.brainLineStart) { 
				brain.AddBrainEffectReader(); //only after all the effects have been added, we can add the effect reader
				// Every other line plays the clip of the current brain's audio source; with the
				// reader's clearSamples at its default of true, that output is zeroed after it is
				// sampled.
				brain.audioSource.clip = MonoBehaviorSingleton<UnitySynthTest>.singleton.GetAudioSource (MonoBehaviorSingleton<BrainManager>.singleton.brainIndex).clip;
			
				brain.audioSource.Play();
			}
		}
	}
}
