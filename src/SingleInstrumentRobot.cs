/*
 * A robot that returns its GameObject to the manager's pool keyed by its prefab's name; a robot
 * with no recorded prefab is not pooled.
 */
using UnityEngine;

public class SingleInstrumentRobot : Robot {

    [HideInInspector]
    public GameObject prefab;

    public override void ReturnRobotToPool()
    {
        if (prefab != null)
        {
            MonoBehaviorSingleton<SingleInstrumentRobotsManager>.singleton.robotPools[prefab.name].ReturnObjectToPool(this.gameObject);
        }
    }
}
