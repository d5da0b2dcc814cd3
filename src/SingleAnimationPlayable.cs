using UnityEngine;

/// <summary>
/// Plays one clip once and reports when it has finished.
/// </summary>
public class SingleAnimationPlayable : MonoBehaviour
{
	public delegate void ClipFinishedEventHandler();
	public event ClipFinishedEventHandler OnClipFinished;

	public AnimationClip clip;

	bool playing;
	float time;

	public void Play()
	{
		time = 0f;
		playing = true;
	}

	public void Stop()
	{
		playing = false;
		time = 0f;
	}

	void Update()
	{
		if (!playing)
		{
			return;
		}
		time += Time.deltaTime;
		// A missing clip counts as zero length, so it finishes on the first frame.
		if (clip == null || time >= clip.length)
		{
			playing = false;
			if (OnClipFinished != null)
			{
				OnClipFinished();
			}
		}
	}
}
