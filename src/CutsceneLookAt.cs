/*
 * Keeps its transform facing a target from the moment it is enabled. It raises OnUpdate every
 * frame, and raises OnComplete on every frame once more than duration seconds have passed.
 */
using UnityEngine;
using UnityEngine.Events;

public class CutsceneLookAt : MonoBehaviour
{
    public Transform lookAtTransform;
    public float duration;

    public UnityEvent OnUpdate;
    public UnityEvent OnComplete;
    
    float startTime;

    void OnEnable()
    {
        startTime = Time.time;
        transform.LookAt(lookAtTransform.position);

    }

    void Update()
    {
        if (OnUpdate != null)
        {
            OnUpdate.Invoke();
        }

        if (OnComplete != null)
        {
            if (Time.time - startTime > duration)
            {
                OnComplete.Invoke();
            }
        }
    }

    void LateUpdate()
    {
        // The midpoint lies on the line to the target, so the resulting facing is the same as
        // looking at the target directly.
        transform.LookAt(Vector3.Lerp(transform.position, lookAtTransform.position, 0.5f));
    }
}
