/*
 * Base animator for modular robot bodies and instruments. Awake indexes the serialized part parent
 * transforms by name, dancing fires only the first dance trigger, and IK is left to subclasses
 * through HandleOnAnimatorIK, which does nothing here.
 */
using UnityEngine;
using System.Collections.Generic;
using Utils;

[ExecuteInEditMode]
public class ModularRobotBody : RobotAnimatorIK
{
    public PartParentTransforms[] partParentTransforms;
    public Dictionary<string, Transform> partParentTransformDictionary;

    public float YOffset;

    protected void Awake()
    {
        if(partParentTransformDictionary == null)
        {
            partParentTransformDictionary = new Dictionary<string, Transform>();
            for(int i = 0; i < partParentTransforms.Length; i++)
            {
                partParentTransformDictionary.Add(partParentTransforms[i].name, partParentTransforms[i].transform);
            }
        }
    }

    public override void StopAnimating()
    {
        isDancing = false;
        anim.ResetTrigger(danceAnimationTriggers[0]);

        // The idle trigger is set unless the base layer already rests in an idle-tagged state with
        // no transition. Update(0) applies it immediately.
        if(!(anim.GetCurrentAnimatorStateInfo(0).IsTag(idleTrigger) && !anim.IsInTransition(0)))
        {
            anim.SetTrigger(idleHash);
        }
        anim.Update(0);
        anim.speed = 1;
    }

    public override void StartDancing(float danceLengthSeconds)
    {
        isDancing = true;

        Dance();
    }

    protected override void Dance()
    {
        if(isDancing)
        {
            anim.SetTrigger(danceAnimationTriggers[0]);
        }
    }

    public virtual void HandleOnAnimatorIK(int layerIndex) { }
}
