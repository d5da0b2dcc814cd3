/*
 * Calls RearrangeBand's toggle when the pointer is released over an interactable Selectable, using
 * the one on this object if none is assigned.
 */
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class RearrangeBandButton : UnityEngine.MonoBehaviour, IPointerUpHandler
{
    public Selectable button;

    void Awake()
    {
        if (button == null)
        {
            button = GetComponent<Selectable>();
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (button.IsInteractable())
        {
            MonoBehaviorSingleton<RearrangeBand>.singleton.ToggleRearrangeMode();
        }
    }
}
