/*
 * Releasing the pointer here tells OptionsMenu to carry out the delete it is confirming.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ConfirmDelete : MonoBehaviour, IPointerUpHandler
{
    public void OnPointerUp(PointerEventData eventData)
    {
        OnClick();
    }

    public void OnClick()
    {
        MonoBehaviorSingleton<OptionsMenu>.singleton.ActuallyDelete();
    }
}
