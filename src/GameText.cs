/*
 * Holds key-text pairs in a ScriptableObject asset created from Unity's asset menu.
 */
using UnityEngine;

[System.Serializable]
public class GameText
{
	public string key;
	public string text;
}

[CreateAssetMenu]
public class GameTextCollection : ScriptableObject
{
	public GameText[] gameTexts;
}
