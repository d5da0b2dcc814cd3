/*
 * Shows a fixed NewMenuManager menu when clicked; Reset fills in the Button from the same object
 * in the editor.
 */
using UnityEngine;
using UnityEngine.UI;

public class MenuNavigationButton : MonoBehaviour
{
	public Button button;
	public NewMenuManager.Menu navigateToMenu;

	private void Reset()
	{
		if(!button) {
			button = gameObject.GetComponent<Button>();
		}
	}

	public void OnClickEvent()
	{
		MonoBehaviorSingleton<NewMenuManager>.singleton.ShowMenu(navigateToMenu);
	}
}
