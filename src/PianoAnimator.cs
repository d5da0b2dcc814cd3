/*
 * Drives a robot's hands on piano keys through Animator IK. PlayNote shifts the note by octave and
 * picks a hand. It records that hand's key index, note length and start time, and sets its play
 * flag. Each IK pass, OnAnimatorIK reads those values to lift the hand, press the key, hold and
 * release, and eases idle hands back to their default raised positions. During power-up states and
 * states tagged pullOutFile, the IK weight is lowered. Otherwise it is raised, and a random idle
 * delay fires the pullOutFile trigger. The drawer methods swap the cabinet objects between their
 * open and closed sets.
 */
using UnityEngine;

public class PianoAnimator : RobotAnimatorIK
{
	public const string pullOutFileAnimationTrigger = "pullOutFile";
	const int defaultHandNotePositionLeft = 4;
	const int defaultHandNotePositionRight = 1;

	int ikNoteValLeft;
	int ikNoteValRight;
	public Vector3 ikPositionLeft;
	public Vector3 ikPositionRight;
	public Quaternion ikRotationOffset;

	float tLeft;
	float tRight;
	float animationOffsetSeconds;
	float animationStartTimeLeft;
	float animationStartTimeRight;

	int noteLengthLeft;
	int noteLengthRight;

	bool playRight;
	bool playLeft;

	public Transform[] leftHandKeyLocators;
	public Transform[] rightHandKeyLocators;
	public Transform[] leftHandUpLocators;
	public Transform[] rightHandUpLocators;

	public const int DANCE_LENGTH_FRAMES = 128;

    float idleTimer = 0;
	public float pullOutFileIdleDelay;

    public override void PlayNote(int noteVal, int noteLength, int octaveModifier)
	{
		SetAnimSpeed (noteLength);

		// Each octave shifts the note by 8: noteVal 2 with octaveModifier 1 becomes 10.
		noteVal += 8 * octaveModifier;
		// A length of 16 is treated as 1 for the hold time.
		if (noteLength == 16)
		{
			noteLength = 1;
		}

		// Notes below 4 go to the left hand at index noteVal + 4, clamped to 0 below -4 (-2 maps
		// to 2). Other notes go right at noteVal - 4 (7 maps to 3), and anything above 11 uses the
		// last right locator.
		if (noteVal < 4)
		{
			playLeft = true;
			noteLengthLeft = noteLength;
			if (noteVal < -4)
			{
				ikNoteValLeft = 0;
			}
			else
			{
				ikNoteValLeft = noteVal + 4;
			}
			animationStartTimeLeft = Time.time;
		}
		else
		{
			playRight = true;
			noteLengthRight = noteLength;
			if (noteVal > 11)
			{
				ikNoteValRight = rightHandKeyLocators.Length - 1; 
			}
			else
			{
				ikNoteValRight = noteVal - 4;
			}

			animationStartTimeRight = Time.time;
		}

		// A single value is shared by both hands, so each new note resets the time scale of a note
		// that is still playing.
		animationOffsetSeconds = MonoBehaviorSingleton<StudioManager>.singleton.GetAnimationOffsetSeconds (StudioManager.ROBOT_ANIMATION_WINDUP_FRAMES);
	}

	void OnEnable()
	{
		// The float overload picks a delay between 15 and 50 seconds.
		pullOutFileIdleDelay = Random.Range(15f, 50);
	}

	void OnAnimatorIK(int layerIndex)
	{
		// In these states the IK weight drops, so the animation clips move the hands instead.
		if (anim.GetCurrentAnimatorStateInfo (0).IsName(powerUpAnimationTrigger) || anim.GetCurrentAnimatorStateInfo(0).IsName(powerUpIdleTrigger) || anim.GetCurrentAnimatorStateInfo(0).IsTag(pullOutFileAnimationTrigger))
		{
			DecrementIKWeight ();
			anim.SetIKPositionWeight (AvatarIKGoal.LeftHand, ikWeight);
			anim.SetIKRotationWeight (AvatarIKGoal.LeftHand, ikWeight);
			anim.SetIKPositionWeight (AvatarIKGoal.RightHand, ikWeight);
			anim.SetIKRotationWeight (AvatarIKGoal.RightHand, ikWeight);
		}
		else
		{
			IncrementIKWeight ();

            if (anim.GetCurrentAnimatorStateInfo(0).IsName(idleTrigger))
            {
                // The timer only accumulates while the idle state continues and resets otherwise,
                // so the trigger needs an unbroken idle stretch.
                idleTimer += Time.deltaTime;
                if (idleTimer >= pullOutFileIdleDelay)
                {
                    anim.SetTrigger(pullOutFileAnimationTrigger);
                    idleTimer = 0;
					pullOutFileIdleDelay = Random.Range(15f, 50);
                }
            }
            else
            {
                idleTimer = 0;
            }

			anim.SetIKPositionWeight (AvatarIKGoal.RightHand, ikWeight);
			anim.SetIKPositionWeight (AvatarIKGoal.LeftHand, ikWeight);

			// play animation for notes
			if (playRight)
			{
					// t counts time since the note began in units of animationOffsetSeconds. Below
					// 0.5 the hand moves toward the raised locator, and after that toward the key;
					// Vector3.Lerp clamps t at 1. The hold adds 60 / bpm * length: at 120 BPM with
					// length 1, the hand stays on the key from t 1.5 to 2.5, and then the note
					// ends.
					tRight = (Time.time - animationStartTimeRight) / animationOffsetSeconds;

				if (tRight > 1.0f + 60f / MonoBehaviorSingleton<GameManager>.singleton.songData.bpm * noteLengthRight)
				{
					if (tRight < 2.0f + 60f / MonoBehaviorSingleton<GameManager>.singleton.songData.bpm * noteLengthRight)
					{
						anim.SetIKPosition (AvatarIKGoal.RightHand, rightHandKeyLocators[ikNoteValRight].position);
					}
					else
					{
						playRight = false;
						tRight = 0;
					}
				}
				else if (tRight < 0.5f)
				{
					ikPositionRight = Vector3.Lerp (anim.GetIKPosition(AvatarIKGoal.RightHand), rightHandUpLocators[ikNoteValRight].position, tRight);
					anim.SetIKPosition (AvatarIKGoal.RightHand, ikPositionRight);
				}
				else
				{
					ikPositionRight = Vector3.Lerp (anim.GetIKPosition(AvatarIKGoal.RightHand), rightHandKeyLocators[ikNoteValRight].position, tRight);
					anim.SetIKPosition (AvatarIKGoal.RightHand, ikPositionRight);
				}
			}
			else
			{
				// An idle hand's t grows by 0.5 per second and eases it toward the default raised
				// locator. Resetting t to 0 when a note ends restarts this easing.
				tRight += Time.deltaTime * 0.5f;
				ikPositionRight = Vector3.Lerp (anim.GetIKPosition(AvatarIKGoal.RightHand), rightHandUpLocators[defaultHandNotePositionRight].position, tRight);
				anim.SetIKPosition (AvatarIKGoal.RightHand, ikPositionRight);
			}

			if (playLeft)
			{
				tLeft = (Time.time - animationStartTimeLeft) / animationOffsetSeconds;

				if (tLeft > 1.0f + 60f / MonoBehaviorSingleton<GameManager>.singleton.songData.bpm * noteLengthLeft)
				{
					// After its press window, the left hand is held at its raised locator until
					// animationOffsetSeconds more of t has passed, and then it is released.
					if (tLeft < 1.0f + 60f / MonoBehaviorSingleton<GameManager>.singleton.songData.bpm * noteLengthLeft + animationOffsetSeconds)
					{
						anim.SetIKPosition (AvatarIKGoal.LeftHand, leftHandUpLocators[ikNoteValLeft].position);
					}
					else
					{
						playLeft = false;
						tLeft = 0;
					}
				}
				else if (tLeft < 0.5f)
				{
					ikPositionLeft = Vector3.Lerp (anim.GetIKPosition(AvatarIKGoal.LeftHand), leftHandUpLocators[ikNoteValLeft].position, tLeft);
					anim.SetIKPosition (AvatarIKGoal.LeftHand, ikPositionLeft);
				}
				else
				{
					ikPositionLeft = Vector3.Lerp (anim.GetIKPosition(AvatarIKGoal.LeftHand), leftHandKeyLocators[ikNoteValLeft].position, tLeft);
					anim.SetIKPosition (AvatarIKGoal.LeftHand, ikPositionLeft);
				}
			}
			else
			{
				tLeft += Time.deltaTime * 0.5f;
				ikPositionLeft = Vector3.Lerp (anim.GetIKPosition(AvatarIKGoal.LeftHand), leftHandUpLocators[defaultHandNotePositionLeft].position, tLeft);
				anim.SetIKPosition (AvatarIKGoal.LeftHand, ikPositionLeft);
			}
		}
	}

	public override void StartDancing(float danceLengthSeconds)
	{
		// The requested length is ignored; the dance length always comes from DANCE_LENGTH_FRAMES.
		base.StartDancing(MonoBehaviorSingleton<StudioManager>.singleton.GetAnimationOffsetSeconds(DANCE_LENGTH_FRAMES));
	}

	public GameObject Drawer;
	public GameObject noDrawer;
	public GameObject paperPullOut;

    public void TurnOnCabinetDrawer()
    {
		Drawer.SetActive (true);
		paperPullOut.SetActive (true);
		noDrawer.SetActive (false);
    }

	public void TurnOffCabinetDrawer()
	{
		Drawer.SetActive (false);
		paperPullOut.SetActive (false);
		noDrawer.SetActive (true);
	}
}
