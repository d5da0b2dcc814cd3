using UnityEngine;

/// <summary>
/// A named attachment point of a robot body, where parts of that name are parented.
/// </summary>
[System.Serializable]
public class PartParentTransforms
{
	public string name;
	public Transform transform;
}
