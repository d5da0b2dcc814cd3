/*
 * ScriptableObject asset listing body types, each with a name, style names, a default style and a
 * prefab. CreateAssetMenu lets it be created from the editor's Assets menu.
 */
using UnityEngine;
using System.Collections.Generic;

[CreateAssetMenu()]
public class BodyTypeStructs : ScriptableObject 
{
    [SerializeField]
    public List <BodyType> bodyTypes;
}

[System.Serializable]
public class BodyType
{
	public string name;
    public List <string> styles;
    public string defaultStyle;
    public GameObject prefab;
}
