/*
 * Drives a piano-playing robot's hands through the animator's IK passes. PlayNote sends each note
 * to the left or right hand by pitch, turns it into an index into that hand's key and up locator
 * arrays, and records the start time. HandleOnAnimatorIK runs once per IK layer and uses the time
 * since that start to move the hand above the key, press it and fire a chord trigger, hold it for
 * the note's length, and then ease it back to a rest position. The play flags, timers and note
 * indices are the state the two methods share.
 */
using UnityEngine;

public class ModularRobotBodyPianoAnimator : ModularRobotBody
{

    public override Animator anim
    {
        // Found in the parent's hierarchy on first access and cached in _anim, so later reads skip
        // the search.
        get { return _anim ?? (_anim = transform.parent.GetComponentInChildren<Animator>()); }
    }

	/// <summary>
	/// Indices into the key and up locator arrays for the note each hand is playing, set by
	/// PlayNote.
	/// </summary>
	private int ikNoteValLeft;
	private int ikNoteValRight;

	public Vector3 ikPositionLeft;
	public Vector3 ikPositionRight;

	public Quaternion ikRotationLeft;
	public Quaternion ikRotationRight;
	public Quaternion ikRotationOffset;

	public int ikLayerLeftHand;
	public int ikLayerRightHand;

	/// <summary>
	/// While a note plays, this is elapsed time in multiples of animationOffsetSeconds. While the
	/// hand is returning to rest, it is a slowly growing blend factor.
	/// </summary>
	private float tLeft;

	private float tRight;

	private float animationOffsetSeconds; // How long from when the  Note is pressed until it hits

	private float animationStartTimeLeft; // Time when the note is pressed

	private float animationStartTimeRight; // Time when the note is pressed

	private int noteLengthLeft;
	private int noteLengthRight;

	private bool playRight;
	private bool playLeft;

	/// <summary>
	/// Set with each new note and cleared once the chord trigger fires, so each note fires its
	/// trigger on one IK pass only.
	/// </summary>
	private bool keyPressRight;
	private bool keyPressLeft;

	public Transform[] leftHandKeyLocators;
	public Transform[] rightHandKeyLocators;

	public Transform[] leftHandUpLocators;
	public Transform[] rightHandUpLocators;

    public const int DANCE_LENGTH_FRAMES = 128;

	/// <summary>
	/// The locator index each hand rests over. It is also the pitch split: values below 4 after the
	/// octave shift go to the left hand.
	/// </summary>
	private const int defaultHandNotePositionLeft = 4;
	private const int defaultHandNotePositionRight = 4;

	public override void PlayNote(int noteVal, int noteLength, int octaveModifier)
	{
		SetAnimSpeed(noteLength);
		// Each octave moves the value by 8, e.g. note 2 with octaveModifier -1 becomes -6.
		noteVal += (8 * octaveModifier);

		// Length 16 counts as 1 for the hold timing below, after the original value has already
		// set the animation speed.
		if (noteLength == 16) {
			noteLength = 1;
		}

		if (noteVal < defaultHandNotePositionLeft)
        {
			playLeft = true;
			keyPressLeft = true;

			noteLengthLeft = noteLength;

			// The left hand covers values -4 to 3 as indices 0 to 7, and anything lower clamps to
			// 0. For example, 2 gives 6, -4 gives 0 and -6 gives 0.
			if (noteVal < defaultHandNotePositionLeft-8)
            {
				ikNoteValLeft = 0;
			}
			else
            {
				ikNoteValLeft = noteVal + defaultHandNotePositionLeft;
			}
			animationStartTimeLeft = Time.time;
		}
        else
        {
			playRight = true;
			keyPressRight = true;

			noteLengthRight = noteLength;

			// The right hand covers values 4 to 11 as indices 0 to 7, and anything higher clamps
			// to the last locator. For example, 4 gives 0, 11 gives 7 and 15 gives the last index.
			if (noteVal > 7 + defaultHandNotePositionRight)
            {
				ikNoteValRight = rightHandKeyLocators.Length - 1;
			}
			else
            {
				ikNoteValRight = noteVal - defaultHandNotePositionRight;
            }
			animationStartTimeRight = Time.time;
		}

        // Fetched again on every note and shared by both hands, so a new note changes the timing
        // of a hand that is still mid-note.
        animationOffsetSeconds = StudioManager.singleton.GetAnimationOffsetSeconds(StudioManager.ROBOT_ANIMATION_WINDUP_FRAMES);
	}

	public override void HandleOnAnimatorIK(int layerIndex)
	{
		// Each hand is solved on its own IK layer, so passes for any other layer do nothing.
		if (layerIndex != ikLayerLeftHand && layerIndex != ikLayerRightHand)
        {
			return;
		}

		if (layerIndex == ikLayerLeftHand)
        {
            // Only the left-hand pass changes ikWeight, fading it out in the power-up and idle
            // states and in otherwise. The right-hand pass reuses whatever value it left.
            if (anim.GetCurrentAnimatorStateInfo(0).IsName(powerUpAnimationTrigger) ||
                anim.GetCurrentAnimatorStateInfo(0).IsName(powerUpIdleTrigger) ||
                anim.GetCurrentAnimatorStateInfo(0).IsTag(idleTrigger))
            {
                DecrementIKWeight();
			}
            else
            {
				IncrementIKWeight();
			}

			anim.SetIKPositionWeight(AvatarIKGoal.LeftHand, ikWeight);
			anim.SetIKRotationWeight(AvatarIKGoal.LeftHand, ikWeight);

			if (playLeft)
            {
				// 0.5 is halfway through the windup and 1 is when the key should be struck.
				tLeft = (Time.time - animationStartTimeLeft) / animationOffsetSeconds;
				// Keeps the hand's current pitch but turns it to face the same way as the robot
				// root, with no roll.
				anim.SetIKRotation(AvatarIKGoal.LeftHand, Quaternion.Euler(anim.GetIKRotation(AvatarIKGoal.LeftHand).eulerAngles.x, anim.rootRotation.eulerAngles.y, 0));
				// Hold phase. With bpm 120 and noteLength 2 the threshold is 1 + 0.5 × 2 = 2. The
				// hand stays pinned to the key until tLeft reaches 2 + animationOffsetSeconds,
				// then the note ends and tLeft restarts at 0 for the return.
				if (tLeft > 1f + (60.0f / GameManager.singleton.songData.bpm) * noteLengthLeft)
                {
                    if (tLeft < 1f + (60.0f / GameManager.singleton.songData.bpm) * noteLengthLeft + animationOffsetSeconds)
                    {
						anim.SetIKPosition(AvatarIKGoal.LeftHand, leftHandKeyLocators[ikNoteValLeft].position);
                    }
                    else
                    {
						playLeft = false;
						tLeft = 0;
                    }
                }
                else if (tLeft < 0.5f)
                {
					// First half of the windup: ease from the current IK position toward the up
					// locator above the key.
					ikPositionLeft = Vector3.Lerp(anim.GetIKPosition(AvatarIKGoal.LeftHand), leftHandUpLocators[ikNoteValLeft].position, tLeft);

					anim.SetIKPosition(AvatarIKGoal.LeftHand, ikPositionLeft);
				}
                else
                {
                    // The trigger fires on the first pass in this phase and is reset on every
                    // later pass.
                    if (keyPressLeft)
                    {
						anim.SetTrigger("leftChord");
						keyPressLeft = false;
                    }
                    else
                    {
						anim.ResetTrigger("leftChord");
                    }

					// Vector3.Lerp clamps t to 1, so from t = 1 until the hold phase the hand sits
					// on the key.
					ikPositionLeft = Vector3.Lerp(anim.GetIKPosition(AvatarIKGoal.LeftHand), leftHandKeyLocators[ikNoteValLeft].position, tLeft);
					anim.SetIKPosition(AvatarIKGoal.LeftHand, ikPositionLeft);
				}
			}
            else
            {
				// tLeft grows by half a unit per second from its reset value of 0, so the hand
				// reaches the rest locator about two seconds after the note ends.
				tLeft += Time.deltaTime * 0.5f;

				ikPositionLeft = Vector3.Lerp(anim.GetIKPosition(AvatarIKGoal.LeftHand), leftHandUpLocators[defaultHandNotePositionLeft].position, tLeft);
				anim.SetIKPosition(AvatarIKGoal.LeftHand, ikPositionLeft);
			}
		}
        else if (layerIndex == ikLayerRightHand)
        {
			anim.SetIKPositionWeight(AvatarIKGoal.RightHand, ikWeight);
			anim.SetIKRotationWeight(AvatarIKGoal.RightHand, ikWeight);

			if (playRight)
            {
				tRight = (Time.time - animationStartTimeRight) / animationOffsetSeconds;
				anim.SetIKRotation(AvatarIKGoal.RightHand, Quaternion.Euler(anim.GetIKRotation(AvatarIKGoal.RightHand).eulerAngles.x, anim.rootRotation.eulerAngles.y, 0));
                if (tRight > 1f + (60.0f / GameManager.singleton.songData.bpm) * noteLengthRight)
                {
                    // The right hand releases at a fixed 2 plus the hold rather than 1 plus
                    // animationOffsetSeconds, e.g. at t = 3 for bpm 120 and noteLength 2.
                    if (tRight < 2f + (60.0f / GameManager.singleton.songData.bpm) * noteLengthRight)
                    {
						anim.SetIKPosition(AvatarIKGoal.RightHand, rightHandKeyLocators[ikNoteValRight].position);
                    }
                    else
                    {
						playRight = false;
						tRight = 0;
                    }
                }
                else if (tRight < 0.5f)
                {
					ikPositionRight = Vector3.Lerp(anim.GetIKPosition(AvatarIKGoal.RightHand), rightHandUpLocators[ikNoteValRight].position, tRight);

					anim.SetIKPosition(AvatarIKGoal.RightHand, ikPositionRight);
				}
                else
                {
                    if (keyPressRight)
                    {
						anim.SetTrigger("rightChord");
						keyPressRight = false;
                    }
                    else
                    {
						anim.ResetTrigger("rightChord");
                    }

					ikPositionRight = Vector3.Lerp(anim.GetIKPosition(AvatarIKGoal.RightHand), rightHandKeyLocators[ikNoteValRight].position, tRight);
					anim.SetIKPosition(AvatarIKGoal.RightHand, ikPositionRight);
				}
			}
            else
            {
				tRight += Time.deltaTime * 0.5f;

				ikPositionRight = Vector3.Lerp(anim.GetIKPosition(AvatarIKGoal.RightHand), rightHandUpLocators[defaultHandNotePositionRight].position, tRight);
				anim.SetIKPosition(AvatarIKGoal.RightHand, ikPositionRight);
			}
		}
	}
}
