using UnityEngine;

/// <summary>
/// The arena's lasers: shown while the show fires them, hidden otherwise.
/// </summary>
public class LaserManager : MonoBehaviour
{
	public GameObject[] lasers;

	public void FireLasers()
	{
		SetLasers(true);
	}

	public void StopLasers()
	{
		SetLasers(false);
	}

	void SetLasers(bool on)
	{
		for (int i = 0; i < lasers.Length; i++)
		{
			lasers[i].SetActive(on);
		}
	}
}
