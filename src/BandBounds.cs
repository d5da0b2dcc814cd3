/*
 * Singleton wrapping a BoxCollider that marks the band area. Editor gizmos draw it as a green wire
 * box, Awake disables it, and SetEnabled switches it on or off. When the collider is unassigned,
 * it is taken from the same GameObject.
 */
using UnityEngine;

public class BandBounds : MonoBehaviorSingleton<BandBounds>
{
    public BoxCollider collider;

    void OnDrawGizmos()
    {
        if (collider == null)
        {
            collider = this.GetComponent<BoxCollider>();
        }

        Gizmos.color = Color.green;
        Gizmos.DrawWireCube(collider.bounds.center, collider.bounds.size);
    }

    // Use this for initialization
    void Awake()
    {
        if (collider == null)
        {
            collider = this.GetComponent<BoxCollider>();
        }

        // The collider starts disabled; other code turns it on through SetEnabled.
        SetEnabled(false);
    }

    public void SetEnabled(bool enable)
    {
        collider.enabled = enable;
    }
}
