/*
 * Holds a menu canvas's raycaster and transform, which Reset fills from the same object, and
 * switches whether the menu is active and accepts input.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuCanvas : MonoBehaviour
{
	public GraphicRaycaster raycaster;

	public Canvas canvas;

	public RectTransform rectTransform;

	public bool toggled;

	[ReadOnly]
	public bool activeMenu;

	private void Reset()
	{
		if (!raycaster)
		{
			raycaster = GetComponent<GraphicRaycaster>();
		}
		if (!canvas)
		{
			canvas = GetComponent<Canvas>();
		}
		if (!rectTransform)
		{
			rectTransform = GetComponent<RectTransform>();
		}
	}

	public void SetActiveMenu(bool active)
	{
		// Deactivating only hides the object when toggled is set; otherwise the canvas stays
		// visible but stops receiving raycasts.
		if (toggled || active)
		{
			base.gameObject.SetActive(active);
		}
		activeMenu = active;
		raycaster.enabled = active;
	}
}
