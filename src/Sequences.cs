using UnityEngine;
using DG.Tweening;

public class Sequences : MonoBehaviour 
{
	public Transform target;

	void Start () 
	{
				// Here is a big DOTween Sequence
		// Moves the gameobject up
		// Rotates it Y 135 at the same time
		// Shrinks its scale on the Y axis
		// Moves the gameobject on the X axis over the whole sequence
		// Repeats the sequence 4 times as a yoyo
		
		Sequence sequence = DOTween.Sequence ();
		
		sequence.Append (target.DOMoveY (2f, 1f));
		sequence.Join (target.DORotate (new Vector3 (0f, 135f, 0f), 1f, RotateMode.Fast));
		sequence.Append (target.DOScaleY (0.2f, 1f));
		// Duration is read after the two Appends, so this 2 second X move spans both steps from
		// time 0.
		sequence.Insert (0f, target.DOMoveX (4, sequence.Duration (), false).SetRelative ());
		// Four yoyo loops means two forward and two backward passes.
		sequence.SetLoops (4, LoopType.Yoyo);

	}

}
