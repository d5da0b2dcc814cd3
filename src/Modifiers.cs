/*
 * Shows markers for an octave modifier and a step modifier by toggling child objects; each setter
 * hides its own group first, so at most one marker per group stays visible.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class Modifiers : MonoBehaviour
{
	public GameObject modifierParent;

	public GameObject downOctaveModifier;

	public GameObject upOctaveModifier;

	public GameObject starOctaveModifier;

	public GameObject downStepModifier;

	public GameObject upStepModifier;

	public void SetOctaveModifier(int mod)
	{
		upOctaveModifier.SetActive(false);
		downOctaveModifier.SetActive(false);
		starOctaveModifier.SetActive(false);
		switch (mod)
		{
		case -1:
			downOctaveModifier.SetActive(true);
			break;
		case 0:
			break;
		case 1:
			upOctaveModifier.SetActive(true);
			break;
		// -5 selects the star marker; any value not listed leaves all octave markers hidden.
		case -5:
			starOctaveModifier.SetActive(true);
			break;
		}
	}

	public void SetStepModifier(int mod)
	{
		upStepModifier.SetActive(false);
		downStepModifier.SetActive(false);
		// Zero or any unlisted value leaves both step markers hidden.
		switch (mod)
		{
		case -1:
			downStepModifier.SetActive(true);
			break;
		case 1:
			upStepModifier.SetActive(true);
			break;
		}
	}

	public void HideAll()
	{
		upOctaveModifier.SetActive(false);
		downOctaveModifier.SetActive(false);
		starOctaveModifier.SetActive(false);
		upStepModifier.SetActive(false);
		downStepModifier.SetActive(false);
	}
}
