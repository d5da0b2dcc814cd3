using UnityEngine;
using DG.Tweening;

public class Basics : MonoBehaviour 
{
	// You can use cubeA and cubeB as parameters in code examples for applying effects to objects. This is just an aesthetic thing.
	public Transform cubeA;
	public Transform cubeB;
	
	void Start () 
	{
		// No recycling, safe mode on, and only errors are logged.
		DOTween.Init(false, true, LogBehaviour.ErrorsOnly);
		
		// A 1 second long relative Tween which moves the object by (-2, 2, 0), looping forever as a yoyo
		cubeA.DOMove(new Vector3 (-2, 2, 0), 1f).SetRelative().SetLoops (-1, LoopType.Yoyo);
		
		// Same as above, using DOTween.To with a getter, a setter, the end value and the duration
		DOTween.To(()=> cubeB.position, x=> cubeB.position = x, new Vector3(-2,2,0), 1f).SetRelative().SetLoops (-1, LoopType.Yoyo);

	}

}
