/*
 * Plays one SFXManager sound, optionally mutated and positioned in 3D, on Start or when Play is
 * called. With no delay and a repeat of 0 it plays at once. Otherwise a coroutine waits, plays,
 * then plays repeat more times, spacing them by repeatDelay, or forever when repeat is -1.
 */
using UnityEngine;
using System.Collections;

public class PlaySFX : MonoBehaviour {

	public bool mutate;
	public bool play3D;
	public bool playOnStart;

	

	public Transform positionFor3D;


	public float delay;
	public float repeatDelay = 0.1f;
	public int repeat;



	private SfxrAudioPlayer sfxPlayer;

	public SFXManager.SFX sfx;


	void Start() {
		if (playOnStart) {
			Play();
		}
	}

	private WaitForSeconds delayWait;

	private WaitForSeconds repeatWait;

	public void Play() 
	{
		if (delay > 0 || repeat != 0 ) { // make sure this is not 0 here
			StartCoroutine( PlayWithParams());
		} else {

			ActuallyPlay ();
		}
	}

	IEnumerator PlayWithParams() {

		if (delay > 0 ) {
			// The wait is cached on first use, so later changes to delay or repeatDelay do not
			// apply.
			if (delayWait == null) {
				delayWait = new WaitForSeconds (delay);
			}
			
			yield return delayWait;
		}

		ActuallyPlay ();

		if (repeat > 0) {
			if (repeatWait == null) {
				repeatWait = new WaitForSeconds (repeatDelay);
			}

			for (int i = 0; i < repeat; i++) {
	
			
				yield return repeatWait;
				ActuallyPlay ();
			}
		} else if (repeat == -1) { //forever loop
			while(true) {
				if (repeatWait == null) {
					repeatWait = new WaitForSeconds (repeatDelay);
				}
								
				yield return repeatWait;
				ActuallyPlay ();
			}
		}

	}

	void ActuallyPlay() {
		if (mutate) {
			sfxPlayer = MonoBehaviorSingleton<SFXManager>.singleton.PlaySFXMutated (sfx);

		} else {
			sfxPlayer = MonoBehaviorSingleton<SFXManager>.singleton.PlaySFX (sfx);


		}
		
		if (sfxPlayer != null) {
			if (play3D) {
				if (positionFor3D == null) {
					positionFor3D = this.transform;
				}
				sfxPlayer.Set3D (positionFor3D.position);

			}

			// With this false, the sound pauses while AudioListener.pause is set.
			sfxPlayer.audioSource.ignoreListenerPause = false;
		}
	}
}
