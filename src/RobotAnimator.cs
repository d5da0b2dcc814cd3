/*
 * Plays note, dance and power animations on a robot's Animator. SetAnimationTriggers picks a
 * trigger table by the channel's instrument name. PlayNote then sets speed from the song tempo and
 * fires a trigger chosen by octave and note. StartDancing runs a coroutine firing random dance
 * triggers during playback, and StopAnimating ends it and forces idle.
 */
using UnityEngine;
using System.Collections;
using Utils;

public class RobotAnimator : MonoBehaviour
{
	protected Animator _anim;

    public RobotAnimationTriggers[] soundfontAnimationTriggers;
    RobotAnimationTriggers currentAnimationTriggers;

	public string[] danceAnimationTriggers;
	float danceLength;

    int noteSpeedHash = Animator.StringToHash("noteSpeed");
    public const string idleTrigger = "idle";
    public const string powerUpAnimationTrigger = "powerUp";
    public const string powerUpIdleTrigger = "powerUpIdle";

    public virtual Animator anim
    {
        get
        {
            return _anim ?? (_anim = GetComponent<Animator>());
        }
    }

	WaitForSeconds waitDanceLength;
	protected bool isDancing;
	int? _idleHash;
	protected int idleHash
    {
        get { return _idleHash ?? (_idleHash = Animator.StringToHash (idleTrigger)).Value; }
    }

    public void SetAnimationTriggers(int channel)
    {
		// Any table whose asset name contains the instrument name matches, and a later match
		// overrides an earlier one; with no match, the first table is used and a warning is
		// logged.
		for (int i = 0; i < soundfontAnimationTriggers.Length; i++)
        {
			if(soundfontAnimationTriggers[i].name.Contains(GameManager.singleton.songData.channels[channel].instrumentName))
			{
				currentAnimationTriggers = soundfontAnimationTriggers[i];
			}
        }
		if(currentAnimationTriggers == null && soundfontAnimationTriggers.Length > 0)
		{
			GlobalUtils.DebugLogWarning(
				"couldn't find animation triggers for " + GameManager.singleton.songData.channels[channel].instrumentName,
			    gameObject);
			currentAnimationTriggers = soundfontAnimationTriggers[0];
		}
    }

    public virtual void PlayNote(int noteVal, int noteLength, int octaveModifier)
    {
        SetAnimSpeed(noteLength);

        // Speed is set even when no table was chosen, in which case no trigger fires.
        if(currentAnimationTriggers == null)
        {
            return;
        }
        
        for (int i = 0; i < currentAnimationTriggers.octaves.Length; i++)
        {
            if(currentAnimationTriggers.octaves[i].octaveModifierVal == octaveModifier)
            {
                RobotAnimationTriggers.AnimationTriggers[] animationTriggers = currentAnimationTriggers.octaves[i].animationTriggers;

                // Clamps the note into the octave's list: with 7 entries, note 9 becomes 6 and -2
                // becomes 0.
                if(noteVal >= animationTriggers.Length)
                {
                    noteVal = animationTriggers.Length - 1;
                }

                if(noteVal < 0)
                {
                    noteVal = 0;
                }
                
                string animationTrigger = animationTriggers[noteVal].triggers[GetAnimationIndex(animationTriggers, noteVal)];
                anim.SetTrigger(animationTrigger);

                // Only the first octave whose modifier matches is used; if none matches, nothing
                // fires.
                break;
            }
        }
	}

    protected virtual void SetAnimSpeed(int noteLength)
    {
        float speed;
        int bpm = GameManager.singleton.songData.bpm;
        // Tempos above the robot animation BPM speed clips up in proportion, so twice that BPM
        // gives speed 2; slower songs keep speed 1.
        if (bpm > StudioManager.ROBOT_ANIMATION_BPM)
        {
            speed = bpm / (float)StudioManager.ROBOT_ANIMATION_BPM;
        }
        else
        {
            speed = 1f;
        }

        anim.speed = speed;

        // Note length 16 sets noteSpeed to 2; every other length sets 1.
        anim.SetFloat(noteSpeedHash, noteLength == 16 ? 2f : 1f);
    }

    public virtual void StopAnimating()
    {
		isDancing = false;
		if(danceLoopCoroutine != null)
			StopCoroutine(danceLoopCoroutine);

        bool needsIdle = false;

        // Idle is needed if any layer that owns an idle state is in another state or
        // mid-transition.
        for (int i = 0; i < anim.layerCount; i++)
        {
            if (anim.HasState(i, idleHash))
            {
                if (anim.GetCurrentAnimatorStateInfo(i).shortNameHash != idleHash || anim.IsInTransition(i))
                {
                    needsIdle = true;
                    break;
                }
            }
        }

        if (needsIdle)
        {
			anim.SetTrigger(idleHash);
			anim.Update(0f);//Force animator tick, without it when we change note speed via morph or rig, we would not snap to idle
        }

        anim.speed = 1f;
    }

    public virtual int GetAnimationIndex(RobotAnimationTriggers.AnimationTriggers[] animationTriggers, int noteVal)
    {
        int len = animationTriggers[noteVal].triggers.Length;
        // Integer Random.Range excludes its upper bound, so the result runs from 0 to len - 1.
        return Random.Range(0, len);
    }

    public virtual void PowerUpAnimation()
    {
        // Fires powerUpIdle before powerUp, and each trigger is followed by a zero-time Update so
        // it is processed at once.
        PowerOffAnimation();
        anim.SetTrigger(powerUpAnimationTrigger);
        anim.Update(0f);
    }
    public virtual void PowerOffAnimation()
    {
        anim.SetTrigger(powerUpIdleTrigger);
        anim.Update(0f);
    }

	#region Dancing Animation

    protected System.Collections.IEnumerator danceLoopCoroutine;

	/// <summary>
	/// Stops any running loop, caches the wait, and starts a fresh loop only when dance triggers
	/// exist; isDancing is set either way.
	/// </summary>
	public virtual void StartDancing(float danceLengthSeconds)
	{
		isDancing = true;
		if(danceLoopCoroutine != null)
			StopCoroutine(danceLoopCoroutine);

		danceLoopCoroutine = DanceLoop();
		danceLength = danceLengthSeconds;
		waitDanceLength = new WaitForSeconds(danceLength);
        
        if (danceAnimationTriggers != null && danceAnimationTriggers.Length > 0)
        {
            StartCoroutine(danceLoopCoroutine);
        }
	}

    public virtual void KeepDancing()
    {
        isDancing = true;
    }

    protected virtual System.Collections.IEnumerator DanceLoop()
	{
        // Runs while the studio plays, or while an arena helper exists and plays, dancing and then
        // waiting danceLength seconds.
        while(StudioManager.singleton.isPlaying || (ArenaEventHelper.SingletonExists() && ArenaEventHelper.singleton.isPlaying))
		{
			Dance();
			yield return waitDanceLength;
		}
	}

	protected virtual void Dance()
	{
		// Skipped while isDancing is false, which StopAnimating sets; KeepDancing sets it true
		// again.
		if(isDancing)
		{
			anim.SetTrigger(danceAnimationTriggers[Random.Range(0, danceAnimationTriggers.Length)]);
		}
	}
	#endregion
}
