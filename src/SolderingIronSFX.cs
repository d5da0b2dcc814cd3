/*
 * Each frame, while the particle system plays with a visible renderer and audio is not paused,
 * requests the sound effect through PlaySFXWithTimeout and places it at this object's position.
 */
using UnityEngine;

public class SolderingIronSFX : MonoBehaviour 
{
	public ParticleSystem paricleSystem; 
	public SFXManager.SFX sound = SFXManager.SFX.m1CutsceneSolder; 

    private ParticleSystemRenderer particleRenderer;

	void Start () 
	{
		particleRenderer = paricleSystem.GetComponent<ParticleSystemRenderer>();
	}
	
	void Update () 
	{
		if(!AudioListener.pause && paricleSystem.isPlaying && particleRenderer.enabled)
		{
			var sfx = MonoBehaviorSingleton<SFXManager>.singleton.PlaySFXWithTimeout(sound, 0.1f, true);
			if(sfx!=null)
			{
				sfx.Set3D(this.transform.position);
                // Keeping ignoreListenerPause false lets pausing the AudioListener silence this
                // sound.
                sfx.audioSource.ignoreListenerPause = false;
			}
		}
	}
}
