/*
 * Animates a guitarist. PlayNote strums and picks a target fret, and the left hand's IK slides
 * from the previous fret locator to the new one over the animation offset time. The right hand is
 * pinned to rHandLoc. Both IK passes share ikWeight, which fades out in power-up and idle states.
 */
using UnityEngine;
using Utils;

public class ModularRobotBodyGuitarAnimator : ModularRobotBody
{
    public int idleNoteVal = 3;

    public int IKlayerRight = 1;
    public int IKlayerLeft = 2;

    public Vector3 ikPosition;

    public Vector3 ikRotationOffset;

    public Transform[] fretLocators;

    int strumHash;

    int ikNoteVal;
    int ikLastNoteVal;

    public GameObject rHandLoc;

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

        // Both fret indices start at idleNoteVal, so the left hand rests on that locator until the
        // first note. fretLocators needs at least one entry here.
        ikPosition = fretLocators[0].position;

        ikLastNoteVal = idleNoteVal;
        ikNoteVal = idleNoteVal;
    }

    public override void PlayNote(int noteVal, int noteLength, int octaveModifier)
    {
        // Notes above the last locator are clamped to it: with 5 locators, noteVal 9 becomes 4.
        if(noteVal > fretLocators.Length - 1)
        {
            noteVal = fretLocators.Length - 1;
        }

        SetAnimSpeed(noteLength);
        anim.SetTrigger(strumHash);

        ikLastNoteVal = ikNoteVal;
        ikNoteVal = noteVal;

        animationStartTime = Time.time;
        animationOffsetSeconds = MonoBehaviorSingleton<StudioManager>.singleton.GetAnimationOffsetSeconds(StudioManager.ROBOT_ANIMATION_WINDUP_FRAMES);
    }

    public override void HandleOnAnimatorIK(int layerIndex)
    {
        if(layerIndex != IKlayerLeft && layerIndex != IKlayerRight)
            return;

        #region Left Arm
        if(layerIndex == IKlayerLeft)
        {
            if(anim.GetCurrentAnimatorStateInfo(0).IsName(powerUpAnimationTrigger) || anim.GetCurrentAnimatorStateInfo(0).IsName(powerUpIdleTrigger) || anim.GetCurrentAnimatorStateInfo(0).IsTag(idleTrigger))
            {
                DecrementIKWeight();
            }
            else
            {
                IncrementIKWeight();
            }

			// t is elapsed time divided by the offset: with a 0.2 s offset and 0.1 s elapsed, t is
			// 0.5, halfway between frets. Lerp clamps t to 1, so the hand then stays on the new
			// fret.
			t = (Time.time - animationStartTime) / animationOffsetSeconds;
            ikPosition = Vector3.Lerp(fretLocators[ikLastNoteVal].position, fretLocators[ikNoteVal].position, t);
            anim.SetIKPositionWeight(AvatarIKGoal.LeftHand, ikWeight);
            anim.SetIKPosition(AvatarIKGoal.LeftHand, ikPosition);

            anim.SetIKRotationWeight(AvatarIKGoal.LeftHand, ikWeight);
            // Rotation snaps to the new fret rather than sliding. The x, y and z offsets are
            // applied in that order about local axes.
            Quaternion basePose = fretLocators[ikNoteVal].rotation;

            var anim_IK_left_rot = basePose * 
                Quaternion.AngleAxis(ikRotationOffset.x, Vector3.right) * 
                Quaternion.AngleAxis(ikRotationOffset.y, Vector3.up) * 
                Quaternion.AngleAxis(ikRotationOffset.z, Vector3.forward);

            anim.SetIKRotation(AvatarIKGoal.LeftHand, anim_IK_left_rot);
        }
        #endregion

        #region right arm
        if(layerIndex == IKlayerRight)
		{
			// The right-hand layer weight follows the ikWeight adjusted in the left-hand pass.
			anim.SetLayerWeight(layerIndex, ikWeight);

				anim.SetIKPositionWeight(AvatarIKGoal.RightHand, ikWeight);
				anim.SetIKRotationWeight(AvatarIKGoal.RightHand, ikWeight);
			
			anim.SetIKPosition(AvatarIKGoal.RightHand, rHandLoc.transform.position); 
        }
        #endregion
    }
}
