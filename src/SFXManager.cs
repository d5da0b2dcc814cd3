/*
 * Plays synthesised sound effects: each SFX value maps to a USfxrParams preset parsed from a
 * parameter string, and each play draws a pooled object and has its SfxrAudioPlayer render that
 * preset. PlaySFX drops repeats of the same effect within one frame. PlaySFXWithTimeout also
 * enforces a minimum gap on the audio DSP clock, shared across all effects, and PlaySFXMutated
 * plays a varied copy with neither check. Awake must run before any play call, since it builds the
 * pool and the per-frame list.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class SFXManager : MonoBehaviorSingleton<SFXManager> {
    /// <summary>
    /// Keys for soundEffects; a value with no entry there would make the dictionary lookup throw.
    /// </summary>
    public enum SFX {
        ChipExplosion,
        ChipPlaced,
        ButtonPressed,
        StarEarned1,
        StarEarned2,
        StarEarned3,
        ChipMorph,
        StudioZoom,
        BrainZoom,
        BrainSeqHover,
        SphereOpen,
        SphereClose,
        RackButton,
        Slider,
        SphereSelect,
        Nope,
        PosterShuffle,
		// Start of created SFX for Module 1
		m1CutsceneSolder,
		m1CutsceneDreamSequence,
		m1CutsceneCoffeeGlug,
		m1CutsceneCrowd,
		m1KnobOSketch,
		NanoJetpack,
		m1KnobTurn,
		m1CassiePowerup,
		m1NanoGoesIn,
		m1ChipTada,
		// End of created SFX for Module 1
    }


    /// <summary>
    /// Each string is parsed by USfxrParams into one preset for the matching effect.
    /// </summary>
    public Dictionary<SFXManager.SFX, USfxrParams> soundEffects = new Dictionary<SFX, USfxrParams>() {
        {SFX.ChipExplosion, new USfxrParams("3,,0.395,0.2977,0.4788,0.0767,,,,,,-0.4095,0.7893,,,0.4554,0.3961,-0.2556,1,,,,,0.25")},
        {SFX.ChipPlaced, new USfxrParams("3,0.0045,0.1101,0.1859,0.2218,0.4933,,0.1168,-0.0048,,,-0.3967,,-0.6956,-0.0074,0.1072,0.1593,-0.0273,0.3007,-0.5224,,0.0603,,0.25")},
        {SFX.ButtonPressed, new USfxrParams("2,0.0002,0.0533,0.1756,0.6152,0.1645,,-0.0104,0.0031,0.0057,0.5888,-0.3446,-0.6408,0.3084,,0.8265,-0.037,-0.0015,0.9973,0.008,,0.0011,-0.0001,0.25")},
        {SFX.StarEarned1, new USfxrParams("2,,0.23,0.35,0.59,0.5,0.4243,-0.2882,,,,,,0.1645,0.0917,1,-0.9,0.28,1,,,0.0074,,0.25")},
        {SFX.StarEarned2, new USfxrParams("2,,0.23,0.35,0.59,0.6,0.4243,-0.2882,,,,,,0.1645,0.0917,1,-0.9,0.28,1,,,0.0074,,0.25")},
        {SFX.StarEarned3, new USfxrParams("2,,0.23,0.35,0.59,0.7,0.4243,-0.2882,,,,,,0.1645,0.0917,1,-0.9,0.28,1,,,0.0074,,0.25")},
        {SFX.ChipMorph, new USfxrParams("0,,1,1,1,0.5782,,-0.16,0.06,1,0.6438,0.6799,0.62,0.7986,-0.2104,,1,-0.7,0.07,0.04,1,0.0117,,0.2")},
        {SFX.StudioZoom, new USfxrParams("3,0.65,0.47,,0.49,0.5782,,1,-0.3199,,,0.6799,0.62,0.7986,-0.2104,,1,-0.7,0.07,0.06,1,,,0.25")},
        {SFX.BrainZoom, new USfxrParams("0,0.59,0.12,,0.86,0.07,,0.5,-0.4599,,,,,1,-1,0.47,1,1,0.33,0.02,1,,-1,0.18")}, 
        {SFX.BrainSeqHover, new USfxrParams("0,0.1,0.36,,0.38,0.45,,1,-0.1999,1,1,-1,,1,-0.76,1,1,-1,0.34,-0.12,1,,-1,0.25")},
        {SFX.SphereOpen, new USfxrParams("0,0.59,0.12,,0.57,0.07,,0.5,-0.4599,,,,,1,-1,0.47,1,1,0.62,1,1,,-1,0.18")},
        {SFX.SphereClose, new USfxrParams("0,0.59,0.12,,0.57,0.07,,0.5,-0.4599,,,,,1,-1,0.47,1,1,0.62,-0.0999,1,,-1,0.18")},
        {SFX.RackButton, new USfxrParams("2,0.08,0.09,,0.2595,0.26,0.05,0.3713,0.1445,0.0488,,0.5931,0.56,,-0.8997,0.8521,-0.0135,0.4076,0.1596,-0.5587,,0.13,-0.7953,0.5")},
        {SFX.Slider, new USfxrParams("3,0.29,0.28,0.83,,1,0.77,0.12,-0.64,1,0.82,-1,,,-1,1,-1,-1,0.93,-0.42,,1,1,0.25")},
        {SFX.SphereSelect, new USfxrParams("0,0.59,0.12,,0.57,0.07,,0.5,-0.4599,,,,,1,-1,0.47,1,1,0.67,-0.3,1,,-1,0.18")},
        {SFX.Nope, new USfxrParams("0,0.0475,0.3316,0.018,0.1644,0.341,,0.1285,0.082,0.8492,0.1067,-0.3818,0.4836,-0.7975,0.845,0.6775,0.3093,0.1684,0.996,0.3044,-0.6866,0.086,0.0076,0.5")},
        {SFX.PosterShuffle, new USfxrParams("3,0.1889,0.0775,,0.1775,0.2445,,0.578,-1,0.1,0.1,-0.133,0.1889,0.1003,0.0621,0.8109,,,0.222,-0.1999,,0.822,1,0.5")},
		// Start of created SFX for Module 1
		{SFX.m1CutsceneSolder, new USfxrParams("3,0.2775,0.2775,,0.2555,0.3665,0.3,-0.733,-0.645,,0.0775,1,1,0.003,0.0179,0.9445,,,1,,,,,0.333")},
		{SFX.m1CutsceneDreamSequence, new USfxrParams("2,1,1,0.5555,1,0.122,,0.244,-0.1561,0.1225,,1,,0.6341,,0.3976,0.4439,-0.0501,0.9523,-0.1086,0.2039,0.0175,0.1155,0.5")},
		{SFX.m1CutsceneCoffeeGlug, new USfxrParams("3,0.3665,0.01,,,0.5561,,,0.4657,0.6944,,-0.8226,0.1913,,-0.2937,,0.4219,-0.4,0.3335,-0.578,0.8334,0.0028,0.2,0.278")},
		{SFX.m1CutsceneCrowd, new USfxrParams("3,1,1,,1,0.089,0.0445,0.6219,-1,,,-1,,0.6336,-0.0714,0.8334,-0.2219,0.022,1,1,,1,-0.045,0.5")},
		{SFX.m1KnobOSketch, new USfxrParams("3,0.1445,0.01,,0.1775,0.3156,,1,1,0.6212,0.4193,0.9299,0.8507,0.4988,0.0477,1,-1,-1,0.6948,-0.0127,0.326,0.6596,0.7009,0.25")},
		{SFX.m1KnobTurn, new USfxrParams("3,,0.2775,1,,1,0.1555,1,1,1,1,0.911,,,-0.3908,,,0.0181,0.222,-1,,1,1,0.333")},
		{SFX.NanoJetpack, new USfxrParams("3,1,1,,1,0.2335,0.1664,1,0.489,,,-1,,,-1,,1,1,1,0.4219,1,1,1,0.05")},
		{SFX.m1CassiePowerup, new USfxrParams("0,,0.3445,,1,0.0665,,0.2002,,,,,,0.3367,,,,,1,,,,,0.478")},
		{SFX.m1NanoGoesIn, new USfxrParams("2,,0.3371,0.4438,0.3623,0.2509,0.1032,-0.217,0.0326,0.017,0.0192,0.0292,0.0618,0.0422,-0.1548,0.0602,0.1844,-0.2676,0.8577,0.0296,0.1668,0.1664,0.1173,0.478")},
		{SFX.m1ChipTada, new USfxrParams("0,0.4775,0.722,,0.4554,0.389,,0.3751,,,,,,0.1202,,0.509,,,1,1,,,-1,0.333")}
		// End of created SFX for Module 1
    };

    public PoolManager pool;
    public GameObject soundEffectPrefab;

    void Awake() {
        // Every play draws from this pool and calls GetComponent for SfxrAudioPlayer, so
        // soundEffectPrefab must carry one.
        pool = new PoolManager(soundEffectPrefab, gameObject);
        currentSFX = new List<SFX>();
    }

    /// <summary>
    /// DSP time of the last call that passed the timeout check, shared by all effects.
    /// </summary>
    double timoutLastPlayTime = 0;
    /// <summary>
    /// Frame whose plays are listed in currentSFX; once Time.frameCount moves on, the list is
    /// cleared.
    /// </summary>
    int currentFrame = 0;
    List<SFX> currentSFX;

    /// <summary>
    /// Returns null when the same effect already started this frame, so callers must allow null;
    /// two StudioZoom calls in frame 100 play once, and a call in frame 101 plays again.
    /// </summary>
    public SfxrAudioPlayer PlaySFX (SFXManager.SFX soundEffect) {
        SfxrAudioPlayer asp = null;
        if(currentFrame != Time.frameCount) {
            currentFrame = Time.frameCount;
            currentSFX.Clear();
        }
        if(!currentSFX.Contains(soundEffect)) {
            asp = pool.GetObjectFromPool().GetComponent<SfxrAudioPlayer>();
            asp.PlaySoundWithParameters(soundEffects[soundEffect]);
            currentSFX.Add(soundEffect);
        }
        return asp;
    }

    public SfxrAudioPlayer PlaySFXWithTimeout(SFXManager.SFX soundEffect, float timeoutLength = 0.2f, bool mutated = false) {
        SfxrAudioPlayer asp = null;
        // With the default 0.2 s, a call 0.15 s after the last accepted one returns null; the time
        // is stamped even when PlaySFX skipped a same-frame duplicate.
        if (AudioSettings.dspTime - timoutLastPlayTime > timeoutLength) {
            if (mutated) {
                asp = PlaySFXMutated(soundEffect);
            } else {
                asp = PlaySFX(soundEffect);
            }
            timoutLastPlayTime = AudioSettings.dspTime;
        }
        return asp;
    }

    /// <summary>
    /// Bypasses the per-frame check and does not add to currentSFX, so mutated copies can stack
    /// within one frame.
    /// </summary>
    public SfxrAudioPlayer PlaySFXMutated(SFXManager.SFX soundEffect) {
        SfxrAudioPlayer asp = null;
        asp = pool.GetObjectFromPool().GetComponent<SfxrAudioPlayer>();
        asp.PlaySoundWithParametersMutated(soundEffects[soundEffect]);
        return asp;
    }
	
}
