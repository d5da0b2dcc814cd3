/*
 * Protobuf-serialized description of a customizable robot: its name, color, body type and style,
 * and a map from part parent names to chosen styles. The contract skips constructors on
 * deserialization, so the dictionary may be null afterwards; SetPartStyle recreates it before use.
 */
using ProtoBuf;
using UnityEngine;

[System.Serializable]
[ProtoContract(SkipConstructor=true)]
public class CustomModRobData  {

    [ProtoMember(1)]
    public string robotName;
    [ProtoMember(2)]
    public Color32 color;
    [ProtoMember(3)]
    public string bodyType;
    [ProtoMember(4)]
    public string bodyStyle;


    [ProtoMember(5)]
    public SerializableDictionary<string, string> partParentStyleDictionary;

    public bool randomize;

    /// <summary>
    /// Both constructors default to the toon body type and yellow; randomize is not a proto member,
    /// so it is not serialized.
    /// </summary>
    public CustomModRobData()
    {
        bodyType = "toon";
        color = Color.yellow;

        if (partParentStyleDictionary == null)
        {
            partParentStyleDictionary = new SerializableDictionary<string, string>();
        }
    }

    public CustomModRobData(string name)
    {
        robotName = name;
        bodyType = "toon";
        color = Color.yellow;

        if(partParentStyleDictionary == null)
        {
            partParentStyleDictionary = new SerializableDictionary<string, string>();
        }
    }

    public void SetBodyStyle(string style)
    {
        bodyStyle = style;
    }

    public void SetPartStyle(string partParentName, string style)
    {
        if (partParentStyleDictionary == null)
            partParentStyleDictionary = new SerializableDictionary<string, string>();

        // Adds a new entry or overwrites an existing one, so setting the same part twice keeps the
        // latest style.
        if (!partParentStyleDictionary.ContainsKey(partParentName))
        {
            partParentStyleDictionary.Add(partParentName, style);
        }
        else
        {
            partParentStyleDictionary[partParentName] = style;
        }
    }
}
