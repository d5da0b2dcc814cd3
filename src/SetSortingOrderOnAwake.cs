/*
 * Applies a fixed sorting order to a renderer on Awake, falling back to this object's own Renderer
 * when none is assigned.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SetSortingOrderOnAwake : MonoBehaviour
{
	public Renderer myRenderer;
	public int sortingOrder;
	public bool forceUpdate;

	private void Awake ()
	{
		if ( myRenderer == null )
		{
			myRenderer = GetComponent<Renderer>();
		}
		myRenderer.sortingOrder = sortingOrder;
	}
}
