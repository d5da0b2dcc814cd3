/*
 * Drives a drummer's hands by IK onto two stick objects, one hand per IK layer pass. During the
 * power-up states only the weights are set and no target is given. Notes with exactly two
 * candidate animations alternate between them.
 */
using UnityEngine;
using Utils;

public class ModularRobotBodyDrumsAnimator : ModularRobotBody
{
    public int leftHandIKlayer = 1;
    public int rightHandIKlayer = 2;

    public Vector3 ikPosition;
    public Quaternion ikRotation;

    public Vector3 ikRotationOffset;

    public GameObject ikLeftStick;
    public GameObject ikRightStick;

    bool hand;

    public override Animator anim
    {
        get
        {
            // Searches the parent and its descendants, the instrument included, and caches the
            // first Animator found.
            return _anim = _anim ?? transform.parent.GetComponentInChildren<Animator>();
        }
    }

    public override void HandleOnAnimatorIK(int layerIndex)
    {
        #region left hand
        if(layerIndex == leftHandIKlayer)
        {
            if(anim.GetCurrentAnimatorStateInfo(0).IsName(powerUpAnimationTrigger) || anim.GetCurrentAnimatorStateInfo(0).IsName(powerUpIdleTrigger))
            {
                // Only the left-hand pass moves ikWeight up or down; the right-hand pass reuses
                // its current value.
                DecrementIKWeight();

                anim.SetIKPositionWeight(AvatarIKGoal.LeftHand, ikWeight);
                anim.SetIKRotationWeight(AvatarIKGoal.LeftHand, ikWeight);
            }
            else
            {
                IncrementIKWeight();

                // Targets are read each frame, so the hands follow the sticks as they move.
                ikPosition = ikLeftStick.transform.position;
                
                anim.SetIKPositionWeight(AvatarIKGoal.LeftHand, ikWeight);
                anim.SetIKPosition(AvatarIKGoal.LeftHand, ikPosition);

                anim.SetIKRotationWeight(AvatarIKGoal.LeftHand, ikWeight);

                ikRotation = ikLeftStick.transform.rotation;
                anim.SetIKRotation(AvatarIKGoal.LeftHand, ikRotation);
            }
        }
        #endregion

        #region right hand
        if(layerIndex == rightHandIKlayer)
        {
            if(anim.GetCurrentAnimatorStateInfo(0).IsName(powerUpAnimationTrigger) || anim.GetCurrentAnimatorStateInfo(0).IsName(powerUpIdleTrigger))
            {
                anim.SetIKPositionWeight(AvatarIKGoal.RightHand, ikWeight);
                anim.SetIKRotationWeight(AvatarIKGoal.RightHand, ikWeight);
            }
            else
            {
                ikPosition = ikRightStick.transform.position;
                
                anim.SetIKPositionWeight(AvatarIKGoal.RightHand, ikWeight);
                anim.SetIKPosition(AvatarIKGoal.RightHand, ikPosition);

                anim.SetIKRotationWeight(AvatarIKGoal.RightHand, ikWeight);
                ikRotation = ikRightStick.transform.rotation;
                anim.SetIKRotation(AvatarIKGoal.RightHand, ikRotation);
            }
        }
        #endregion
    }

    public override int GetAnimationIndex(RobotAnimationTriggers.AnimationTriggers[] animationTriggers, int noteVal)
    {
        int numPossibleAnims = animationTriggers[noteVal].triggers.Length;
        // With two triggers the hands alternate: hand flips from false to true and returns 1, then
        // back to false and returns 0. Otherwise a random index from 0 to count minus 1 is chosen,
        // since the int overload of Range excludes its upper bound.
        if(numPossibleAnims == 2)
        {
            hand = !hand;
            return System.Convert.ToInt32(hand);
        }
        else
        {
            return UnityEngine.Random.Range(0, numPossibleAnims);
        }
    }
}
