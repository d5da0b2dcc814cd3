using UnityEngine;

/// <summary>
/// The loop's playhead. It follows UnitySynthTest's timer source and raises OnBeat for each of
/// the 16 columns as the loop reaches it.
/// </summary>
public class TimerBar : MonoBehaviorSingleton<TimerBar>
{
	public const int columns = 16;

	public delegate void BeatEventHandler(int beat);
	public static event BeatEventHandler OnBeat;

	/// <summary>
	/// Seconds per column (one grid unit) at the current tempo.
	/// </summary>
	public float secondsPerSample;

	int lastBeat = -1;

	void Update()
	{
		UnitySynthTest synth = MonoBehaviorSingleton<UnitySynthTest>.singleton;
		AudioClip loopClip = synth.emptyAudioClip;
		if (loopClip == null || loopClip.samples == 0)
		{
			return;
		}
		secondsPerSample = loopClip.samples / (float)loopClip.frequency / columns;

		AudioSource timer = synth.timerAudioSource;
		if (timer == null || !timer.isPlaying)
		{
			lastBeat = -1;
			return;
		}
		// Paused: the playhead waits where it is.
		if (!synth.playAudio)
		{
			return;
		}

		float position = Mathf.Clamp01(timer.timeSamples / (float)loopClip.samples);
		int beat = Mathf.Min((int)(position * columns), columns - 1);
		// Every column passed since the last frame gets its beat, in order, wrapping from 15 to 0.
		while (lastBeat != beat)
		{
			lastBeat = (lastBeat + 1) % columns;
			if (OnBeat != null)
			{
				OnBeat(lastBeat);
			}
		}

		if (Grid.SingletonExists())
		{
			Grid grid = MonoBehaviorSingleton<Grid>.singleton;
			Vector3 p = transform.position;
			transform.position = new Vector3(grid.transform.position.x + grid.gridWidth * (position - 0.5f), p.y, p.z);
		}
	}
}
