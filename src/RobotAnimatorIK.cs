using UnityEngine;

// this class purely exists to later have an animator with IK vs one without
public class RobotAnimatorIK : RobotAnimator
{
	/// <summary>
	/// IK weight moves between 0 and 1 at speed units per second and is clamped at both ends.
	/// </summary>
	protected float ikWeight = 1;
    float speed = 1;

	protected void DecrementIKWeight()
	{
        if (ikWeight != 0)
        {
            ikWeight -= Time.deltaTime * speed;
        }

        if (ikWeight < 0)
        {
            ikWeight = 0;
        }
	}
	protected void IncrementIKWeight()
	{
        if (ikWeight != 1)
        {
            ikWeight += Time.deltaTime * speed;
        }

        if (ikWeight > 1)
        {
            ikWeight = 1;
        }
    }

    public override void PowerOffAnimation()
    {
        // Drops IK at once so the power-off pose is not pulled by IK targets.
        ikWeight = 0;
        base.PowerOffAnimation();
    }
}
