using UnityEngine;

/// <summary>
/// Holds the groups to merge and the target group. The run flag is only stored here.
/// </summary>
[ExecuteInEditMode]
public class CombineLightProbeGroups : MonoBehaviour
{
	//References to other light probe groups
	public LightProbeGroup[] groups;
	public bool run = false;
	//The new LPG
	public LightProbeGroup newLPG;
}
