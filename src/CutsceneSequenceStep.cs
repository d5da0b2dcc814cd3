/*
 * Runs one step of a cutscene. When enabled, it fires its immediate events and starts one timer
 * per delayed event. If set to, it also moves the CutsceneSequenceManager to the next step when
 * TTSReader finishes reading.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Events;

public class CutsceneSequenceStep : MonoBehaviour {
	public UnityEvent unityEvents;

	public DelayedEvents[] delayedEvents;

	public NextStepEvents goToNextStepOn = NextStepEvents.Other;	//what we listen for in order to go to the next step
	

	private void OnEnable() {
		if (TTSReader.SingletonExists()) {
			TTSReader.singleton.OnDoneReading += TTSDoneReading;
		}

		unityEvents.Invoke ();

		if (delayedEvents.Length > 0) {
			PlayDelayedEvents(); 
		}
	}


	/// <summary>
	/// All timers run side by side and each delay counts from enable, so delays of 1 and 3 fire at
	/// 1 s and 3 s, not at 1 s and 4 s.
	/// </summary>
	void PlayDelayedEvents() {
		for (int i = 0; i < delayedEvents.Length; i++) {
			StartCoroutine(WaitAndPlay(delayedEvents[i]));
		}
	}

	IEnumerator WaitAndPlay(DelayedEvents delayedEvent) {
		yield return new WaitForSeconds (delayedEvent.delay);
		
		delayedEvent.unityEvents.Invoke ();
	}


	/// <summary>
	/// Unsubscribing matches the subscription in OnEnable, so a disabled step no longer advances
	/// the sequence.
	/// </summary>
	private void OnDisable() {
		if (TTSReader.SingletonExists()) {
			TTSReader.singleton.OnDoneReading -= TTSDoneReading;
		}
	}

	public void TTSDoneReading() {
		if (goToNextStepOn == NextStepEvents.TTSReaderDoneReading) {
			NextStep ();
		}
	}

	public void NextStep() {
		CutsceneSequenceManager.singleton.NextStep ();
	}

	[System.Serializable]
	public struct DelayedEvents {
		public float delay;
		public UnityEvent unityEvents;
	}

	public enum NextStepEvents {
		TTSReaderDoneReading,
		Other
	}
}
