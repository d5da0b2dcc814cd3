/*
 * Scene-wide singleton exposing an inspector-set array of instrument names.
 */
using UnityEngine;

public class MultipleInstrumentRobotManager : MonoBehaviorSingleton<MultipleInstrumentRobotManager> {
    public string[] instrumentNames;
}
