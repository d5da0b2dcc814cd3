/*
 * Base behaviour for touchable objects: it turns begin, hold and release calls into click,
 * long-click, double-click and release events, and drags the object under the finger. touchBegin
 * records the start time, viewport position and world offset that the hold and release methods
 * read, so it must come first.
 */
using UnityEngine;

public abstract class ObjectInputManager : MonoBehaviour, TouchableObject
{
	public bool Draggable = true;
	public bool LongClick = true;
	public bool FaceCamera;
	
	public event CydedorDefines.ClickEvent OnClick;
    public event CydedorDefines.ClickEvent OnLongClick;
    public event CydedorDefines.ClickEvent OnDoubleClick;
    public event CydedorDefines.ClickEvent OnTouchBegin;
	public event CydedorDefines.ClickEvent OnTouchRelease;
	public event CydedorDefines.ClickEvent OnTouchReleaseAsButton;
	
	protected float touchTime;
	protected Vector3 screenPoint;
	protected Vector3 offset;
	protected Vector2 beginViewportPos;
	protected Transform mTransform = null;
	
	private float lastReleaseTime;
	private int doubleClickCount;
	
	protected bool longClicked;

	public virtual TouchableObject touchBegin (Vector2 inputPos)
	{
		longClicked = false;
		touchTime = Time.time;
		
		//Viewport position of touch
		beginViewportPos = InputScript.mainCamera.ScreenToViewportPoint (inputPos);
		
		screenPoint = InputScript.mainCamera.WorldToScreenPoint(transform.position);
		// World offset at the object's screen depth keeps the grab point under the finger while
		// dragging instead of snapping the object's position to it.
		offset = transform.position - InputScript.mainCamera.ScreenToWorldPoint(new Vector3(inputPos.x, inputPos.y, screenPoint.z));
		
		if (OnTouchBegin != null)
		{
			OnTouchBegin(this);
		}
		
		return this;
	}
	
	public virtual TouchableObject touchHold (Vector2 inputPos)
	{
		//Check for long click events
		float heldTime = Time.time - touchTime;
		// longClicked makes this fire once per touch; with the 0.5 second threshold, a hold
		// reaching 0.6 seconds fires it on that call only.
		if (LongClick && !longClicked && heldTime > CydedorDefines.longPressTime)
		{
			longClicked = true;
			
			if (OnLongClick != null)
			{
				OnLongClick(this);
			}
		}
		
		if (Draggable)
		{
			Vector3 curScreenPoint = new Vector3(inputPos.x, inputPos.y, screenPoint.z) ;
			Vector3 curPosition = InputScript.mainCamera.ScreenToWorldPoint(curScreenPoint) + offset;
			transform.position = curPosition;
			if (FaceCamera) transform.LookAt (InputScript.mainCamera.transform);
		}
		return this;
	}
	
	public virtual TouchableObject touchRelease (Vector2 inputPos)
	{
		longClicked = false;
		
		if (OnTouchRelease != null)
		{
			// Release listeners receive null as the sender.
			OnTouchRelease(null);
		}
		
		return null;
	}

	public virtual TouchableObject touchReleaseAsButton (Vector2 inputPos)
	{
		Vector2 viewportPos = InputScript.mainCamera.ScreenToViewportPoint (inputPos);
		
		float heldTime = Time.time - touchTime;
        // A click needs a short hold and little movement: 0.3 seconds and 0.01 of the viewport
        // qualify, since 0.3 < 0.5 and 0.01 < 0.025.
        if (heldTime < CydedorDefines.longPressTime && Vector2.Distance(beginViewportPos, viewportPos) < CydedorDefines.clickDistanceMaxDifference)
        {
            if (OnClick != null)
            {
                OnClick(this);
            }
        }
		
		doubleClickCount++;
        // The count rises on every button release, so a double click also needs the previous
        // release within doubleClickTime.
        if (Time.time - lastReleaseTime < CydedorDefines.doubleClickTime && Vector2.Distance(beginViewportPos, viewportPos) < CydedorDefines.clickDistanceMaxDifference && doubleClickCount > 1)
		{
			doubleClickCount = 0;
			
			if (OnDoubleClick != null)
			{
				OnDoubleClick(this);
				
				// Returns early only when a double-click handler exists, skipping the
				// lastReleaseTime update and the release-as-button event.
				return null;
			}
		}
		lastReleaseTime = Time.time;
		
		if (OnTouchReleaseAsButton != null)
		{
			OnTouchReleaseAsButton(null);
		}
			
			
		return null;
	}

	public Vector3 getPosition ()
	{
		if (mTransform == null)
			mTransform = transform;
		
		return mTransform.position;
	}

	public Transform getTransform ()
	{
		if (mTransform == null)
			mTransform = transform;

		return transform;
	}
}
