/*
 * Animates a keytar player with a single IK layer. PlayNote strums and chooses a fret locator, and
 * the right hand slides from the previous locator to the new one over the animation offset time.
 * Only the hand's position is targeted.
 */
using UnityEngine;
using Utils;

public class ModularRobotBodyKeytarAnimator : ModularRobotBody
{
    int strumHash;
    public int idleNoteVal = 3;

    public int IKlayer = 2;

    int ikNoteVal;
    int ikLastNoteVal;

    public Vector3 ikPosition;

    public Vector3 ikRotationOffset;

    public Transform[] fretLocators;

    float t;

    float animationOffsetSeconds;
    float animationStartTime;

    public override Animator anim
    {
        get
        {
            return _anim = _anim ?? transform.parent.GetComponentInChildren<Animator>();
        }
    }

    void Awake()
    {
        base.Awake();

        strumHash = Animator.StringToHash("strum");

        ikPosition = fretLocators[0].position;
    }

    public override void PlayNote(int noteVal, int noteLength, int octaveModifier)
    {
        // Notes beyond the last locator are clamped to it, so fret indices used below stay within
        // the upper bound.
        if(noteVal > fretLocators.Length - 1)
            noteVal = fretLocators.Length - 1;

        SetAnimSpeed(noteLength);
        anim.SetTrigger(strumHash);

        ikLastNoteVal = ikNoteVal;
        ikNoteVal = noteVal;

        animationStartTime = Time.time;
        animationOffsetSeconds = MonoBehaviorSingleton<StudioManager>.singleton.GetAnimationOffsetSeconds(StudioManager.ROBOT_ANIMATION_WINDUP_FRAMES);
    }

    public override void HandleOnAnimatorIK(int layerIndex)
    {
        if(layerIndex != IKlayer)
            return;

        if(anim.GetCurrentAnimatorStateInfo(0).IsName(powerUpAnimationTrigger) || anim.GetCurrentAnimatorStateInfo(0).IsName(powerUpIdleTrigger) || anim.GetCurrentAnimatorStateInfo(0).IsTag(idleTrigger))
        {
            DecrementIKWeight();
        }
        else
        {
            IncrementIKWeight();
        }

        // The whole IK layer's weight follows ikWeight, so it fades out in idle and power-up
        // states and back in while playing.
        anim.SetLayerWeight(layerIndex, ikWeight);
        t = (Time.time - animationStartTime) / animationOffsetSeconds;
        // Lerps from the previous fret to the current one. Once elapsed time exceeds the offset, t
        // passes 1 and Lerp holds the hand at the new fret.
        ikPosition = Vector3.Lerp(fretLocators[ikLastNoteVal].position, fretLocators[ikNoteVal].position, t);
        anim.SetIKPositionWeight(AvatarIKGoal.RightHand, ikWeight);
        anim.SetIKPosition(AvatarIKGoal.RightHand, ikPosition);

        anim.SetIKRotationWeight(AvatarIKGoal.RightHand, ikWeight);
    }
}
