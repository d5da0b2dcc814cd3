/*
 * Asset, creatable from Unity's asset menu, listing width and height pairs.
 */
using UnityEngine;

[CreateAssetMenu]
public class ResolutionList : ScriptableObject
{
	[System.Serializable]
	public class Res
	{
		public int width;
		public int height;
	}
	public Res[] resolutions;
}
