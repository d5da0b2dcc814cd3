/*
 * Plays an arena song loop by loop through the synth and moves the band robots in time with it.
 * PlayArenaSong loads the song through GameManager and gives its data to UnitySynthTest. It then
 * sets each instrument's program and the BPM, and subscribes LoadNext to the sequencer's load-next
 * event. LoadNext queues the next loop on every instrument until songLength is reached, then
 * unsubscribes and stops everything. InitRobotAnimation derives beat timing from the sequencer.
 * Update then calls AnimateRobots each frame, which sends note animations to the robots on each of
 * 16 beats per measure, shifted earlier by the animation windup so moves land on the beat. The
 * lighting methods only forward to ArenaManager when it exists.
 */
using UnityEngine;
using System.Collections;

public class ArenaEventHelper : MonoBehaviorSingleton<ArenaEventHelper>
{
    public string arenaSongName;
    /// <summary>
    /// Number of entries in channel 0's level list, held as a float; LoadNext ends the song once
    /// currentlyPlaying reaches it.
    /// </summary>
    float songLength;
    /// <summary>
    /// Index of the next loop LoadNext will queue; AnimateRobots treats currentlyPlaying - 1 as the
    /// loop being heard.
    /// </summary>
    int currentlyPlaying = 0;
    public bool isPlaying;

    //Robots animation-----
    public Robot[] robots;
    /// <summary>
    /// Songs faster than this BPM get their animation offsets scaled down in
    /// GetAnimationOffsetSeconds; slower songs use the raw frame timing.
    /// </summary>
    public const int ROBOT_ANIMATION_BPM = 90;
    public const int ROBOT_ANIMATION_WINDUP_FRAMES = 8;
    /// <summary>
    /// The value 16 also serves as the wrap point for upcomingBeat and as the goal value that
    /// triggers a double note in AnimateRobots.
    /// </summary>
    public const int ROBOT_ANIMATION_DANCE_WINDUP_FRAMES = 16; //dancing 16 sixteenth robot forever, one loop
    public const int ROBOT_ANIMATION_DANCE_LENGTH_FRAMES = 32;
    public const int ROBOT_ANIMATION_FRAMERATE = 24;

    /// <summary>
    /// Next sixteenth (0 to 15) within the measure that AnimateRobots is waiting to fire.
    /// </summary>
    public int upcomingBeat;
    /// <summary>
    /// Sample position where the sequencer's current loop ends; the per-beat values below are
    /// derived from it.
    /// </summary>
    public float endTimeSample;
    public float samplesPerBeat;
    /// <summary>
    /// Derived assuming a 44100 Hz sample rate.
    /// </summary>
    public float secondsPerBeat;
    //---

    ///////////////////////////////////////////////////////////////////////////////////////

    public void PlayArenaSong()
    {
        // The song must be loaded first, because the next line hands the same songData to the
        // synth.
        MonoBehaviorSingleton<GameManager>.singleton.LoadSongFromResources(arenaSongName);
        MonoBehaviorSingleton<UnitySynthTest>.singleton.songData = MonoBehaviorSingleton<GameManager>.singleton.songData;

        // Channel 0's level count is used as the length for every channel in LoadNext and Update.
        songLength = MonoBehaviorSingleton<GameManager>.singleton.songData.channels[0].levels.Count;

        //set first loop instrument types
        for (int a = 0; a < UnitySynthTest.INSTRUMENTS; a++)
        {
            // Indexes channels 0 to INSTRUMENTS - 1, so songData.channels needs at least that many
            // entries.
            MonoBehaviorSingleton<UnitySynthTest>.singleton.SetMidiFileProgram(a, MonoBehaviorSingleton<GameManager>.singleton.songData.channels[a].instrumentName);
        }

        //set bpm
        MonoBehaviorSingleton<UnitySynthTest>.singleton.ChangeBPM(MonoBehaviorSingleton<GameManager>.singleton.songData.bpm);

        //set load next event
        CSharpSynth.Sequencer.MidiSequencer.SequencerLoadNext += LoadNext;

        // isPlaying gates Update's animation and the work done by the delayed coroutines.
        isPlaying = true;

        //robot animations
        InitRobotAnimation();
    }

    /// <summary>
    /// PlayArenaSong never resets currentlyPlaying, so this is how a caller picks the starting
    /// loop.
    /// </summary>
    public void PlayArenaSongFromLoop(int loopindex)
    {
        currentlyPlaying = loopindex;     
        PlayArenaSong();
    }

    private void InitRobotAnimation()
    {
        // Audio is stopped here and only restarted in DelayAudioForAnimation, after the dance
        // windup has played.
        MonoBehaviorSingleton<UnitySynthTest>.singleton.StopAudio(true);

        // Example: at 90 BPM or slower the delay is 16 / 24 ≈ 0.667 s; at 120 BPM it is scaled by
        // 0.75 to 0.5 s.
        StartCoroutine(DelayAudioForAnimation(GetAnimationOffsetSeconds(ROBOT_ANIMATION_DANCE_WINDUP_FRAMES)));

        upcomingBeat = 0;
        endTimeSample = MonoBehaviorSingleton<UnitySynthTest>.singleton.midiSequencer.EndSampleTime;

        //16 pieces in a measure.
        samplesPerBeat = endTimeSample / 16;
        secondsPerBeat = samplesPerBeat / 44100;

        for (int c = 0; c < UnitySynthTest.INSTRUMENTS; c++)
        {
            if (robots[c] != null && robots[c].robotAnimator != null)
            {
                robots[c].robotAnimator.SetAnimationTriggers(c);
            }
        }

        // For the windup (8 frames, 0.333 s at 90 BPM or slower), danceDelay stays true and Update
        // skips AnimateRobots.
        StartCoroutine(DelayRobotPlayAnimation(GetAnimationOffsetSeconds(ROBOT_ANIMATION_WINDUP_FRAMES))); //dont play any animations until robots are spun up

        for (int i = 0; i < UnitySynthTest.INSTRUMENTS; i++)
        {
            if (robots[i] == null)
            {
                continue;
            }

            if (robots[i] != null && robots[i].robotAnimator != null)
            {
                // The dance length is 32 frames, about 1.333 s at 90 BPM or slower.
                robots[i].robotAnimator.StartDancing(GetAnimationOffsetSeconds(ROBOT_ANIMATION_DANCE_LENGTH_FRAMES));
            }
        }
    }

    private IEnumerator DelayAudioForAnimation(float wait)
    {
        yield return new WaitForSeconds(wait);
        // If the song ended during the wait, LoadNext has cleared isPlaying and the audio stays
        // stopped.
        if (isPlaying)
        {
            MonoBehaviorSingleton<UnitySynthTest>.singleton.StopAudio(false); //reset then do actual start. oh prevent glitch
        }
    }

    //should be called when its not dancing (vid anim or start of song)
    public float GetAnimationOffsetSeconds(int frames)
    {
        // Converts frames to seconds at 24 fps, then scales by 90 / song BPM when the song is
        // faster. Example: 8 frames at 120 BPM gives 0.333 × 0.75 = 0.25 s.
        float baseBPMOffset = (float)frames / ROBOT_ANIMATION_FRAMERATE;

        float reducedBPMValue = 1; //if the song bpm is greater than robot anim timing, change how we play the animation's timing
        if (MonoBehaviorSingleton<GameManager>.singleton.songData.bpm > ROBOT_ANIMATION_BPM)
        {
            reducedBPMValue = (float)ROBOT_ANIMATION_BPM / (float)MonoBehaviorSingleton<GameManager>.singleton.songData.bpm;
        }

        return baseBPMOffset * reducedBPMValue;
    }

    /// <summary>
    /// True while DelayRobotPlayAnimation waits; Update skips robot animation during that time.
    /// </summary>
    bool danceDelay = false;

    private IEnumerator DelayRobotPlayAnimation(float wait)
    {
        danceDelay = true;
        yield return new WaitForSeconds(wait);
        danceDelay = false;
    }

    /// <summary>
    /// Runs on each sequencer load-next event. It queues loop currentlyPlaying on every channel,
    /// then advances the index.
    /// </summary>
    private void LoadNext()
    {
        // Example: with 4 loops, calls 1 to 4 queue loops 0 to 3, and the fifth call ends the
        // song.
        if (currentlyPlaying >= songLength)
        {           
            CSharpSynth.Sequencer.MidiSequencer.SequencerLoadNext -= LoadNext;
            
            isPlaying = false;
            MonoBehaviorSingleton<UnitySynthTest>.singleton.StopAudio(true);

            //robot animation
            for (int c = 0; c < UnitySynthTest.INSTRUMENTS; c++)
            {
                if (robots[c] != null && robots[c].robotAnimator != null)
                {
                    robots[c].robotAnimator.StopAnimating();
                }
            }

            return;
        }
        
        for (int a = 0; a < UnitySynthTest.INSTRUMENTS; a++)
        {
            // A channel's level entry is an index into songData.loops; the looked-up LevelData's
            // name is wrapped in a GameLevelData for the synth.
            LevelData nextData = MonoBehaviorSingleton<GameManager>.singleton.songData.loops[MonoBehaviorSingleton<GameManager>.singleton.songData.channels[a].levels[currentlyPlaying]];
            if (nextData != null)
            {
                MonoBehaviorSingleton<UnitySynthTest>.singleton.PlayLoop(a, currentlyPlaying, new GameLevelData(nextData.name, a, currentlyPlaying), MonoBehaviorSingleton<GameManager>.singleton.songData.channels[a].volume, true);
            }
        }        

        // The index advances only after queueing, so it stays one past the loop just queued.
        currentlyPlaying++;
    }

    void OnDisable()
    {
        CSharpSynth.Sequencer.MidiSequencer.SequencerLoadNext -= LoadNext; //Prevent null reference upon exiting scene
    }

    void Update()
    {
        // Uses <= so animation continues through the last loop, when currentlyPlaying already
        // equals songLength.
        if (danceDelay == false && isPlaying == true && currentlyPlaying <= songLength)
        {          
            AnimateRobots();
        }
    }

    //send notes to robots to songaround with
    void AnimateRobots()
    {
        // The audio position in samples, compared against each beat's sample position.
        float timeSample = MonoBehaviorSingleton<UnitySynthTest>.singleton.timerAudioSource.timeSamples;
        
        //offset the animation
        float animationOffsetSeconds = GetAnimationOffsetSeconds(ROBOT_ANIMATION_WINDUP_FRAMES);
        //get the time that is in sync to the animation
        float animationOffsetTime = -1 * animationOffsetSeconds * 44100;
        
        //offset the sample times so its still playing that much earlier

        float nextBeatSample = samplesPerBeat * upcomingBeat + animationOffsetTime;
        // The window ends where the following beat starts. Example: 5512.5 samples per beat with a
        // -14700 offset puts beat 8 at 44100 - 14700 = 29400.
        float nextNextBeatSample = samplesPerBeat * (upcomingBeat + 1) + animationOffsetTime;
        
        //send time on beat - animation time
        
        float endTimeBuffer = MonoBehaviorSingleton<UnitySynthTest>.singleton.midiSequencer.EndSampleTime + animationOffsetTime; //end with the wind down in mind

        float firstRunBeatNum = 0;
        // Beat 0 fires at the very start (position 0) or once the position passes endTimeBuffer, a
        // windup ahead of the next loop.
        bool firstRunSixteenth = upcomingBeat == firstRunBeatNum && (timeSample == 0 || timeSample >= endTimeBuffer);
        // Beats 1 to 15 fire only inside their own window; upcomingBeat advances after firing, so
        // each beat triggers once per measure.
        bool subsequentBeatsSixteenth = upcomingBeat > firstRunBeatNum && timeSample >= nextBeatSample && timeSample < nextNextBeatSample;

        if (firstRunSixteenth || subsequentBeatsSixteenth) //prevent double fireing any given note
        {
            //get the currently playing loop based on the specified window           
            int currLoop = currentlyPlaying - 1;
            // Firing in the end buffer anticipates the loop about to start, which is
            // currentlyPlaying itself.
            if (firstRunSixteenth && timeSample >= endTimeBuffer)
            {
                currLoop = currentlyPlaying;
            }

            // At position 0 this falls back to loop 0; otherwise it wraps to the last loop index.
            if (currLoop == -1) //for when end (currentlyPlaying) is at the end of the list, but the beats are playing at the beginning
            {
                if (timeSample == 0)
                {
                    currLoop = 0;
                }
                else
                {
                    currLoop = MonoBehaviorSingleton<GameManager>.singleton.songData.channels[0].levels.Count - 1;
                }
            }
                        
            for (int c = UnitySynthTest.INSTRUMENTS - 1; c >= 0; c--)
            {
                if (robots[c] == null)
                {
                    continue;
                }

                LevelData leveldata = null;

                //find the corresponding loop to play
                leveldata = MonoBehaviorSingleton<GameManager>.singleton.songData.getLevelData(c, currLoop);

                if (leveldata == null)
                {
                    continue;
                }

                //stay dancing for this time frame
                if (robots[c].robotAnimator != null)
                {
                    // Renewed on every beat the channel has data, before any notes are played.
                    robots[c].robotAnimator.KeepDancing();
                              
                        // i runs from 0 to 7 and is the second index into the LevelData getters.
                        // The note is i plus that step's modifier; for example, i = 3 with
                        // modifier 2 gives note 5.
                        for (int i = 0; i < ROBOT_ANIMATION_WINDUP_FRAMES; i++)
                        {
                            int noteVal = i + leveldata.GetStepModifier(upcomingBeat, i);
                            int goalVal = leveldata.GetGoalData(upcomingBeat, i);
                            int octaveModifier = leveldata.GetOctaveModifier(upcomingBeat, i);
                            if (goalVal != 0) //goal only | 0 = nothing
                            {

                            // A goal of 16 plays the note twice through delayed coroutines.
                            // Example: a 0.333 s offset and 0.125 s beats give waits of 0.167 s
                            // and 0.229 s.
                            if (goalVal == ROBOT_ANIMATION_DANCE_WINDUP_FRAMES) //super fast run
                            {
                                float offsetToUse = .5f * animationOffsetSeconds; //half a beat length offset
                                StartCoroutine(AnimateSixteenth(robots[c].robotAnimator, offsetToUse, noteVal, octaveModifier));
                                float sixteethBeatOffset = .5f * secondsPerBeat;
                                float newOffset = sixteethBeatOffset + offsetToUse;
                                StartCoroutine(AnimateSixteenth(robots[c].robotAnimator, newOffset, noteVal, octaveModifier));
                            }
                            else
                            {
                                
                                //play the upcoming note
                                robots[c].robotAnimator.PlayNote(noteVal, goalVal, octaveModifier);
                            }
                        }
                        }
                }
            }

            //next note to look for after being triggered by timing, loop it around if the note count goes beyond 16
            upcomingBeat++;
            // Wraps after 16 beats so the next measure starts back at beat 0.
            if (upcomingBeat == ROBOT_ANIMATION_DANCE_WINDUP_FRAMES)
            {
                upcomingBeat = 0;
            }
        }
    }

    IEnumerator AnimateSixteenth(RobotAnimator robotAnimator, float wait, int noteVal, int octaveModifier)
    {
        // The isPlaying check drops notes that were scheduled before the song ended; the goal
        // passed is always 16.
        yield return new WaitForSeconds(wait); //full length offset for arbitrary speedup at end of beat
        if (isPlaying)
        {
           robotAnimator.PlayNote(noteVal, 16, octaveModifier);
        }
    }

    /// <summary>
    /// When no ArenaManager singleton exists, every lighting method below does nothing.
    /// </summary>
    bool ArenaManagerExists { get { return MonoBehaviorSingleton<ArenaManager>.SingletonExists(); } }

    //Lighting functionality
    public void ToggleStageLights(bool enable)
    {
        if (ArenaManagerExists)
        {
            MonoBehaviorSingleton<ArenaManager>.singleton.ToggleStageLights(enable);
        }
    }

    public void ToggleSpotLights(bool enable)
    {
        if (ArenaManagerExists)
        {
            MonoBehaviorSingleton<ArenaManager>.singleton.ToggleSpotLights(enable);
        }
    }

    public void ToggleLasers(bool enable)
    {
        if (ArenaManagerExists)
        {
            MonoBehaviorSingleton<ArenaManager>.singleton.ToggleLasers(enable);
        }
    }

    public void SpotlightObject(GameObject obj)
    {
        if (ArenaManagerExists)
        {
            MonoBehaviorSingleton<ArenaManager>.singleton.SpotlightObject(obj);
        }
    }

    public void StopLights()
    {
        if (ArenaManagerExists)
        {
            MonoBehaviorSingleton<ArenaManager>.singleton.StopLights();
        }
    }

    public void PlayLights(float speed)
    {
        if (ArenaManagerExists)
        {
            MonoBehaviorSingleton<ArenaManager>.singleton.PlayLights(speed);
        }
    }

    public void FireFlares()
    {
        if (ArenaManagerExists)
        {
            MonoBehaviorSingleton<ArenaManager>.singleton.FireFlares();        
        }
    }

    public void StopFlares()
    {
        if (ArenaManagerExists)
        {
            MonoBehaviorSingleton<ArenaManager>.singleton.StopFlares();
        }
    }
}
