// Stands in for usfxr's player component (SfxrAudioPlayer): synthesises sfxr parameters into an AudioClip on
// its object's AudioSource and plays it; Set3D places the player (the sound's source) in the world.
using UnityEngine;

public class SfxrAudioPlayer : MonoBehaviour
{
	AudioSource source;

	public AudioSource audioSource {
		get {
			if (source == null) source = GetComponent<AudioSource>();
			if (source == null) source = gameObject.AddComponent<AudioSource>();
			return source;
		}
	}

	public void PlaySoundWithParameters(USfxrParams parameters)
	{
		Play(parameters);
	}

	public void PlaySoundWithParametersMutated(USfxrParams parameters)
	{
		Play(parameters.Mutated());
	}

	public void Set3D(Vector3 position)
	{
		transform.position = position;
	}

	void Play(USfxrParams parameters)
	{
		float[] samples = SfxrSynth.Generate(parameters);
		AudioClip clip = AudioClip.Create("sfxr", Mathf.Max(1, samples.Length), 1, SfxrSynth.SampleRate, false);
		clip.SetData(samples, 0);
		audioSource.Stop();
		audioSource.clip = clip;
		audioSource.Play();
	}
}
