/*
 * Forwards a pointer release or click to NewDataMenu.ActuallyDelete, which acts on whatever
 * ShowConfirmDelete last chose.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class NewConfirmDelete : MonoBehaviour, IPointerUpHandler
{
	public void OnPointerUp(PointerEventData eventData)
	{
		OnClick();
	}

	public void OnClick()
	{
		MonoBehaviorSingleton<NewDataMenu>.singleton.ActuallyDelete();
	}
}
