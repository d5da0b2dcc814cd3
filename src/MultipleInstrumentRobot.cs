/*
 * Robot subclass with two instrument objects and an empty, overridable loading hook.
 */
using UnityEngine;

public class MultipleInstrumentRobot : Robot {
    public GameObject instrumentLOD0;
    public GameObject instrumentLOD1;

    public virtual void LoadInstrument (RobotData data)
    {
        
    }
    
}
