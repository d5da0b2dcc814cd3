/*
 * Spawns single-instrument robots from pools, one per band member, that are created lazily from
 * Resources prefabs and keyed by robot name.
 */
using UnityEngine;
using System.Collections.Generic;

public class SingleInstrumentRobotsManager : MonoBehaviorSingleton<SingleInstrumentRobotsManager> 
{
    public string[] robotNames;
    public Dictionary<string, PoolManager> robotPools;

    private void OnEnable()
    {
        base.OnEnable();
        // This runs on every enable, so re-enabling discards any existing pools.
        robotPools = new Dictionary<string, PoolManager>(robotNames.Length);
    }

    public SingleInstrumentRobot LoadRobot(RobotData customData)
    {
        var instrument = MonoBehaviorSingleton<UnitySynthTest>.singleton.midiStreamSynthesizer.SoundBank.getInstrument(customData.instrumentName);
        var bandMemberVal = instrument.BandMember;
        // The instrument's BandMember value indexes robotNames, so it must be below
        // robotNames.Length.
        string robotName = robotNames[bandMemberVal];
        GameObject prefab;
        if(robotPools.ContainsKey(robotName))
        {
            prefab = robotPools[robotName].prefab;
        }
        else
        {
            // Pools are keyed by robotName but robots return by prefab.name, so the loaded
            // prefab's name must match robotName.
            prefab = Resources.Load<GameObject>("Instruments/Single/" + robotName);
            robotPools.Add(robotName, new PoolManager(prefab));
        }
        GameObject robotObj = robotPools[robotName].GetObjectFromPool();
        SingleInstrumentRobot robot = robotObj.GetComponent<SingleInstrumentRobot>();
        robot.prefab = prefab;
        return robot;
    }
}
