using UnityEngine;

/// <summary>
/// Lives on the Animator's object and forwards IK callbacks to the instrument's body script.
/// </summary>
public class ModularRobotBodyAnimatorIKDummy : MonoBehaviour
{
    // a dummy class to call a subclass of RobotAnimatorIK's OnAnimatorIK function
    public ModularRobotBody modRobBody;

    void OnAnimatorIK(int layerIndex)
    {
        if(modRobBody != null)
        {
            modRobBody.HandleOnAnimatorIK(layerIndex);
        }
    }
}
