/*
 * Holds a Light reference and a multiplier that defaults to 2.
 */
using UnityEngine;

public class RealtimeLight : MonoBehaviour {
    public Light light;
    public float noLightprobesMultiplier = 2f;
}
