using UnityEngine;

/// <summary>
/// An audio filter beside Unity's own ones: scales the samples that pass through by volume.
/// </summary>
public class AudioVolumeFilter : MonoBehaviour
{
	[Range(0f, 1f)]
	public float volume = 1f;

	void OnAudioFilterRead(float[] data, int channels)
	{
		for (int i = 0; i < data.Length; i++)
		{
			data[i] *= volume;
		}
	}
}
