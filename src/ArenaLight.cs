/*
 * Drives one moving arena light with DOTween. Play starts a look-at tween toward a random point in
 * ArenaManager's stage light bounds, tilted by offsetAngle. OnComplete then starts the next tween,
 * so the sweep repeats until Stop or ToggleCone kills it. LookAt aims the light at a given object
 * instead. Awake reads the bounds and speed from ArenaManager, so that singleton must exist when
 * this light wakes.
 */
using UnityEngine;
using DG.Tweening;

public class ArenaLight : MonoBehaviour
{
    Sequence sequence;
    Sequence lookAtSequence;
    BoxCollider box;
    
    [SerializeField]
    Light light;
    
    [SerializeField]
    GameObject lightCone;
    
    Quaternion origRotation;

    float speed = 1;
    public float offsetAngle = 45f; 
    void Awake()
    {        
        box = MonoBehaviorSingleton<ArenaManager>.singleton.stageLightBounds;
        speed = MonoBehaviorSingleton<ArenaManager>.singleton.stageLightSpeed;

        origRotation = transform.rotation;
    }

    Vector3 RandomPosition()
    {
        // Picks a uniform random point inside the box's axis-aligned world bounds.
        return new Vector3(box.bounds.center.x + Random.Range(-box.bounds.extents.x, box.bounds.extents.x), 
            box.bounds.center.y + Random.Range(-box.bounds.extents.y, box.bounds.extents.y), 
            box.bounds.center.z + Random.Range(-box.bounds.extents.z, box.bounds.extents.z));
    }

	Vector3 RandomPositionWithOffset()
	{
		return PositionWithOffset(RandomPosition ());
	}


	Vector3 PositionWithOffset(Vector3 pos)
	{
		// The rotation axis is the cross product of the light-to-target direction and world up, so
		// the aim is tilted up or down by offsetAngle.
		return RotatePointAroundPivot( pos, transform.position, offsetAngle);
	}


    public void LookAt(GameObject obj)
    {             
        lookAtSequence = DOTween.Sequence();
        // Scaling the world position by a random 0.95 to 1.05 spreads the lights' aim points. The
        // turn takes 1 / speed seconds; for example, speed 2 gives 0.5 s.
        lookAtSequence.Append(transform.DOLookAt(PositionWithOffset(obj.transform.position * Random.Range(0.95f,1.05f)), 1f / speed));
        lookAtSequence.Play();
    }

    public void LookAt(GameObject obj, float length)
    {
        lookAtSequence = DOTween.Sequence();
        lookAtSequence.Append(transform.DOLookAt(PositionWithOffset(obj.transform.position * Random.Range(0.95f,1.05f)), 1f / speed));
        // The scale tween adds `length` seconds to the sequence before OnComplete starts random
        // sweeping.
        lookAtSequence.Append(transform.DOScale(Vector3.one, length));
        lookAtSequence.OnStepComplete(OnComplete);
        lookAtSequence.Play();
    }

    public void Play(float _speed)
    {
        // Stored so each OnComplete reuses the same speed.
        speed = _speed;

        sequence = DOTween.Sequence();
        sequence.SetEase(Ease.Linear);
        
        // Duration is 1 / speed, varied by ±25%; at speed 1 a sweep takes between 0.75 and 1.25 s.
        sequence.Append(transform.DOLookAt(RandomPositionWithOffset(), 1f / speed * Random.Range(0.75f, 1.25f)));        
        sequence.OnStepComplete(OnComplete);        
        sequence.Play();
    }
    
    void OnComplete()
    {
        sequence = DOTween.Sequence();
        sequence.SetEase(Ease.Linear);

        sequence.Append(transform.DOLookAt(RandomPositionWithOffset(), 1f / speed * Random.Range(0.75f, 1.25f)));
        sequence.OnStepComplete(OnComplete);
        sequence.Play();
    }

    public void Stop()
    {
        // Leaves a fresh empty sequence rather than a killed one in the field.
        sequence.Kill();
        sequence = DOTween.Sequence();
    }

    public Vector3 RotatePointAroundPivot(Vector3 point, Vector3 pivot, float angles) 
    {                
        point = point - pivot; //get point direction relative to pivot        
        point = Quaternion.AngleAxis (angles, Vector3.Cross(point.normalized, Vector3.up)) * point; //rotate it
        point = point + pivot; //calculate rotated point        
        return point; //return it
    }

    public void ToggleLight(bool enable)
    {
        light.enabled = enable;        
    }

    public void ToggleCone(bool enable)
    {
        lightCone.SetActive(enable);

        if (sequence != null)
        {
            sequence.Kill();
        }
    }

    public void ResetRotation()
    {
        this.transform.rotation = origRotation;
    }
    
    void Update()
    {
        
    }
}
