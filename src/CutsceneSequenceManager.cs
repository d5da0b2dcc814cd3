/*
 * Runs one cutscene scene as an ordered list of step objects, with only the current step active.
 * On start it hides the cursor, registers with CutsceneManager when one exists, clears the fade
 * panel and shows the first step. NextStep, PreviousStep and NextStepIn move between steps, and
 * stepping past the last one raises OnCutsceneComplete. It also loads the scene's environment when
 * enabled, wraps the fade panel calls, and can play a song loop by loop through the MIDI
 * sequencer's load-next event.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using Utils;
using CSharpSynth.Sequencer;
using DG.Tweening;
using System.Collections.Generic;
//This just turns objects on and off. All the animations should happen in animator controllers

//We can give game objects names and change between them easily if we want
public class CutsceneSequenceManager : MonoBehaviorSingleton<CutsceneSequenceManager> 
{
    public delegate void CutsceneCompleteDelegate();
    public event CutsceneCompleteDelegate OnCutsceneComplete;

    public SceneField environmentScene;

    public bool update;
    public GameObject[] steps;
    public int currentStep = 0;
    float startTime;

    public string songName;
    int currentlyPlaying;

    void OnEnable()
    {
        base.OnEnable();
        // The environment loads only in play mode, and the loading screen is hidden once the load
        // finishes.
        if (Application.isPlaying)
            StartCoroutine(SetEnvironment());
    }

    IEnumerator SetEnvironment()
    {
        yield return StartCoroutine(MonoBehaviorSingleton<GameManager>.singleton.LoadEnvironment(environmentScene.SceneName));
        MonoBehaviorSingleton<GameManager>.singleton.ShowLoadingScreen(false);
    }

    void Awake()
    {
        // Every step starts inactive so that Start can enable only the first one.
        for (int i = 0; i < steps.Length; i++)
        {
            steps[i].SetActive(false);
        }
    }

    // Use this for initialization
    void Start()
    {
        Cursor.visible = false;
        if(CutsceneManager.SingletonExists())
            CutsceneManager.singleton.OnUnitySceneLoaded(this);

        FadeOff();
        currentStep = 0;
        // Requires at least one step.
        steps[currentStep].SetActive(true);
        startTime = Time.time;
    }

    void Update()
    {
        if (Debug.isDebugBuild)
        {
            // Without Shift, the debug keys move between steps after killing running tweens; with
            // Shift, the same keys belong to CutsceneManager.
            if (!Input.GetKey(KeyCode.LeftShift) && Input.GetKeyDown(KeyCode.RightBracket))
            {
                DOTween.KillAll(false);
                NextStep();
            }
            if (!Input.GetKey(KeyCode.LeftShift) && Input.GetKeyDown(KeyCode.LeftBracket))
            {
                DOTween.KillAll(false);
                PreviousStep();
            }
        }
    }

    public void NextStep()
    {
        MonoBehaviorSingleton<TTSReader>.singleton.StopSpeaking();

        steps[currentStep].SetActive(false);
        // After the last step, currentStep equals steps.Length, no step is active, and the
        // completion event fires.
        currentStep++;
        if (currentStep < steps.Length)
        {
            steps[currentStep].SetActive(true);
        }
        else
        {
            GlobalUtils.DebugLog("SEQUENCE DONE, LOAD THE NEXT SCENE OR SOMETHING");
            if(OnCutsceneComplete != null)
            {
                OnCutsceneComplete();
            }
        }
        startTime = Time.time;
    }

    public void PreviousStep()
    {
        MonoBehaviorSingleton<TTSReader>.singleton.StopSpeaking();
        MonoBehaviorSingleton<UnitySynthTest>.singleton.StopAudio(true);

        steps[currentStep].SetActive(false);
        // Stops at step 0, so going back from the first step just re-enables it.
        if (currentStep > 0)
        {
            currentStep--;
        }
        steps[currentStep].SetActive(true);

        startTime = Time.time;
    }

    public void NextStepIn(float wait)
    {
        // The coroutine waits the given number of seconds in scaled time before advancing.
        StartCoroutine(WaitAndGoToNextStep(wait));
    }

    IEnumerator WaitAndGoToNextStep(float wait)
    {
        yield return new WaitForSeconds(wait);
        NextStep();
    }

    bool CanFade
    {
        // Fade calls are skipped silently when no FadePanel exists.
        get { return MonoBehaviorSingleton<FadePanel>.SingletonExists(); }
    }

    public void FadeIn(float time)
    {
        if (CanFade)
            MonoBehaviorSingleton<FadePanel>.singleton.FadeIn(time);
    }

    public void FadeOut(float time)
    {
        if (CanFade)
            MonoBehaviorSingleton<FadePanel>.singleton.FadeOut(time);
    }

    public void FadeOn()
    {
        if (CanFade)
            MonoBehaviorSingleton<FadePanel>.singleton.On();
    }

    public void FadeOff()
    {
        if (CanFade)
            MonoBehaviorSingleton<FadePanel>.singleton.Off();
    }

    public void PlaySong()
    {
        if (string.IsNullOrEmpty(songName))
            return;

        // Loads the song, then sets each channel's instrument and the tempo. It hooks LoadNext to
        // the sequencer so loops are fed as the sequencer requests them, and then calls StopAudio
        // with false.
        MonoBehaviorSingleton<GameManager>.singleton.LoadSongFromResources(songName);
        MonoBehaviorSingleton<UnitySynthTest>.singleton.songData = MonoBehaviorSingleton<GameManager>.singleton.songData;
        for (int i = 0; i < UnitySynthTest.INSTRUMENTS; i++)
        {
            MonoBehaviorSingleton<UnitySynthTest>.singleton.SetMidiFileProgram(i, MonoBehaviorSingleton<GameManager>.singleton.songData.channels[i].instrumentName);
        }
        MonoBehaviorSingleton<UnitySynthTest>.singleton.ChangeBPM(MonoBehaviorSingleton<GameManager>.singleton.songData.bpm);
        MidiSequencer.SequencerLoadNext += LoadNext;
        MonoBehaviorSingleton<UnitySynthTest>.singleton.StopAudio(false);
    }

    void OnDisable()
    {
        // Unhooking here stops a disabled cutscene from receiving sequencer requests; the music
        // mixer volume is also switched back on.
        MidiSequencer.SequencerLoadNext -= LoadNext;
        MonoBehaviorSingleton<UnitySynthTest>.singleton.MusicMixerVolumeOn();
    }

    void LoadNext()
    {
        GlobalUtils.DebugLog(currentlyPlaying + " " + MonoBehaviorSingleton<GameManager>.singleton.songData.channels[0].levels.Count);
        // currentlyPlaying indexes the song's level slots. Once it reaches channel 0's level
        // count, the audio stops and LoadNext unhooks itself; with 4 levels, for example, calls
        // one to four queue slots 0 to 3 and the fifth call stops playback.
        if (currentlyPlaying >= MonoBehaviorSingleton<GameManager>.singleton.songData.channels[0].levels.Count)
        {
            MonoBehaviorSingleton<UnitySynthTest>.singleton.StopAudio(true);
            MidiSequencer.SequencerLoadNext -= LoadNext;
            return;
        }
        for (int channel = 0; channel < UnitySynthTest.INSTRUMENTS; channel++)
        {
            // Each channel's level entry at this slot is an index into songData.loops; a null loop
            // is skipped for that channel.
            LevelData level = MonoBehaviorSingleton<GameManager>.singleton.songData.loops[MonoBehaviorSingleton<GameManager>.singleton.songData.channels[channel].levels[currentlyPlaying]];
            if (level != null)
            {
                MonoBehaviorSingleton<UnitySynthTest>.singleton.PlayLoop(channel, currentlyPlaying, new GameLevelData(level.name, channel, currentlyPlaying), MonoBehaviorSingleton<GameManager>.singleton.songData.channels[channel].volume, true, false);
            }
        }
        currentlyPlaying++;
    }

    public void FadeInMusic(float length)
    {
        MonoBehaviorSingleton<UnitySynthTest>.singleton.FadeMusicIn(length);
    }

    public void FadeOutMusic(float length)
    {
        MonoBehaviorSingleton<UnitySynthTest>.singleton.FadeMusicOut(length);
    }
}
