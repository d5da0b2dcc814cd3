/*
 * Chooses which animation trigger a drummer note plays.
 */
using UnityEngine;

public class DrummerAnimator : RobotAnimator {

	bool hand = false;

	public override int GetAnimationIndex(RobotAnimationTriggers.AnimationTriggers[] animationTriggers, int noteVal) {

		int num = animationTriggers[noteVal].triggers.Length;

		// With exactly two triggers it alternates between 1 and 0, starting at 1; otherwise it
		// picks a random index below the trigger count.
		if (num == 2) {
			hand = !hand;
			return System.Convert.ToInt32(hand);
		}

		return Random.Range(0, num);
	}
}
