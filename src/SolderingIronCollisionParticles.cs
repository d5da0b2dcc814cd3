/*
 * Plays the particle system when a collider enters this trigger and stops it when one exits.
 */
using UnityEngine;

public class SolderingIronCollisionParticles : MonoBehaviour 
{
	public ParticleSystem paricleSystem;
	
	void OnTriggerEnter(Collider other) 
	{
		paricleSystem.Play();
	}
	
	void OnTriggerExit(Collider other) 
	{
		paricleSystem.Stop();
	}
}
