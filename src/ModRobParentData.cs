/*
 * Defines three ScriptableObject asset types, each creatable from the asset menu, that store name
 * data for a modular robot: body part piece lists, groups of customizable parts, and
 * child-to-parent name pairs.
 */
using UnityEngine;

[CreateAssetMenu]
public class ModRobBodyPartPieceList : ScriptableObject
{
	public string bodyPartName;

	public System.Collections.Generic.List<string> pieces;
}

[CreateAssetMenu]
public class ModRobCustomizableParts : ScriptableObject
{
	[System.Serializable]
	public class customizableParts
	{
		public string name;

		public string[] partParentsToChange;
	}

	public customizableParts[] parts;
}

[CreateAssetMenu]
public class ModRobParentData : ScriptableObject
{
	[System.Serializable]
	public class childParentPair
	{
		public string childName;

		public string parentName;
	}

	public childParentPair[] pairs;
}
