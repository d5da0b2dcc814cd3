using System;
using UnityEngine;
using System.ComponentModel;

using ProtoBuf;

/// <summary>
/// The members are saved as integers, so reordering them changes what saved robots load as.
/// </summary>
public enum RobotType
{
    //The order in this list is the order they show up in the toggles!
    Toon,
    Bot,
    ModularRobot,
    SingleInstrumentRobot,
    MultipleInstrumentRobot
}

/// <summary>
/// SkipConstructor means loaded objects do not run field initialisers. Fields missing from the data
/// stay at their defaults.
/// </summary>
[System.Serializable]
[ProtoContract(SkipConstructor = true)]
public class RobotData
{
    //!!!DO NOT CHANGE THE SERIALZIATION ORDER OR THE PROTOBUFINDEX NUMBER--DAMMIT ERROR!!
    [ProtoMember(1)]
    public string robotName = string.Empty;

    [ProtoMember(2, IsRequired = true), DefaultValue("")]
    public string instrumentName = string.Empty;

    [ProtoMember(3)]
    public RobotType robotType;

    //BLAH! Can't use Colors with protobuf-net
    [ProtoMember(4)]
    public Color32 color;
}
