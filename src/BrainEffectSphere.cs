/*
 * Tag-cloud sphere that picks the effect for one slot, effectIndex, of the current level's effect
 * list. RefreshEffectsList builds the choices, Open turns them into BrainEffect tags, and
 * RotateToTag writes the picked type into the level in create mode, applies it through
 * EffectsManager and adds the next slot's node. Choosing "none" removes the slot's effect and sets
 * the static resetEffectNodes flag, which all spheres share; Close then resets BrainNav's nodes
 * after the close animation.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
public class BrainEffectSphere : TagCloudSphere {
	public List<string> effects;

	public int effectIndex;

	public static bool resetEffectNodes = false;

	public BrainNavNode node;

	void Awake()
	{
		base.Awake ();

		effects = new List <string> ();

		RefreshEffectsList ();
	}

	public void RefreshEffectsList()
	{
		effects.Clear ();
		
		// "none" is offered only when this slot already holds an effect.
		if (effectIndex < MonoBehaviorSingleton <BrainManager>.singleton.GetCurrentLevelData ().effects.Count) {
			effects.Add ("none");
		}
		
		effects.AddRange (System.Enum.GetNames (typeof(EffectsManager.EffectType)));

		// Types used by other slots are removed so no type appears twice; with effects [Echo,
		// Reverb] and effectIndex 1, the list is "none" plus every type except Echo.
		for (int i = 0; i < MonoBehaviorSingleton <BrainManager>.singleton.GetCurrentLevelData ().effects.Count; i++) {
			if(i != effectIndex){
				effects.Remove(MonoBehaviorSingleton <BrainManager>.singleton.GetCurrentLevelData ().effects[i].ToString());
			}
		}
	}

	public override void Open ()
	{
		if (MonoBehaviorSingleton<BrainManager>.singleton.GetCurrentLevelData().name == GameManager.empty) {
			return;
		}
		if (closing || isOpen) {
			return;
		}
		
		RefreshEffectsList ();
		
		StartOpen (effects.Count);
		
		for (int i = 0; i < effects.Count; i++) {
			string effect = effects [i];

			if (effectIndex < MonoBehaviorSingleton<BrainManager>.singleton.GetCurrentLevelData().effects.Count) {
				EffectsManager.EffectType effectType = MonoBehaviorSingleton <BrainManager>.singleton.GetCurrentLevelData ().effects [effectIndex];
				
				// The slot's current type stays in the list but gets no tag.
				if (effectType.ToString () == effect) {
					continue;
				}
			}
			
			GameObject tag = OpenGetTag ();
			tag.GetComponent <BrainEffect>().SetType(effect, this);
			
			// The "none" tag becomes selected when nothing is selected yet.
			if (selectedTag == null && effect == "none") {
				SetSelectedTag (tag, false);
			}

			IterateZandLon ();
		}
		
		EndOpen ();
	}

	public override void Close ()
	{
		// The reset runs only after a "none" choice, and only while BrainNav holds more nodes than
		// the level has effects.
		if (resetEffectNodes && MonoBehaviorSingleton<BrainNav>.singleton.effectNodes.Count > MonoBehaviorSingleton<BrainManager>.singleton.GetCurrentLevelData().effects.Count) {
			StartCoroutine(WaitAndResetEffectNodes());
		}

		base.Close ();
	}

	public override void RotateToTag (GameObject tag)
	{
		BrainEffect brainEffect = tag.GetComponent <BrainEffect> ();
		
		// A second click on the selected tag opens the parameter window instead of changing the
		// effect.
		if (tag == selectedTag) {
			MonoBehaviorSingleton<BrainManager>.singleton.ShowEffectsParamWindow(brainEffect.type, MonoBehaviorSingleton <BrainManager>.singleton.GetCurrentLevelData());
		} else {
			RotateToTagSetSelectionAndRotate (tag);
			
			if (MonoBehaviorSingleton<GameManager>.singleton.currentGameMode == GameModes.create) {
				LevelData loop = MonoBehaviorSingleton <BrainManager>.singleton.GetCurrentLevelData();
				
				string effectTypeStr = brainEffect.type;
				
				if (effectTypeStr != "none") {
					EffectsManager.EffectType effectType = GlobalUtils.StringToEnum <EffectsManager.EffectType> (effectTypeStr);
					
					if (loop != null && loop.name != GameManager.empty) {
						// An existing slot is overwritten; a new one is appended, and BrainNav is
						// told the new count.
						if (loop.effects.Count > effectIndex) {
							loop.effects[effectIndex] = effectType;
						} else {
							loop.effects.Add(effectType);
							MonoBehaviorSingleton<BrainNav>.singleton.checkIfHighestNumEffects(loop.effects.Count, true);
						}
						
						MonoBehaviorSingleton<EffectsManager>.singleton.ApplyEffects(loop, MonoBehaviorSingleton <BrainManager>.singleton.brainIndex);

						resetEffectNodes = false;
					} else if (loop == null) {
						Utils.GlobalUtils.DebugLogWarning ("null level data");
					}
					
					// A node for the next slot is added only if none exists yet and the limit
					// allows it.
					if (MonoBehaviorSingleton<BrainNav>.singleton.effectNodes.Count <= effectIndex + 1 && effectIndex + 1 < BrainNav.maxNumEffects) {
						MonoBehaviorSingleton<BrainNav>.singleton.AddEffectNode (true);
					}
					
					MonoBehaviorSingleton<BrainCopyEffects>.singleton.UpdateUI();
				} else {
					if (loop != null && effectIndex < loop.effects.Count) {
						// RemoveAt shifts every later effect down one slot; the node reset on
						// Close follows from this.
						loop.effects.RemoveAt (effectIndex);
					}
					
					MonoBehaviorSingleton<BrainCopyEffects>.singleton.UpdateUI();

					resetEffectNodes = true;
				}
			}
		}
	}

	IEnumerator WaitAndResetEffectNodes()
	{
		yield return waitOpenCloseAnimationTime;

		MonoBehaviorSingleton<BrainNav>.singleton.ResetEffectNodes ();
		resetEffectNodes = false;
	}
}
