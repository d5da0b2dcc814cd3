/*
 * Plays the button-pressed sound effect when the pointer is released over this object, but only
 * while the linked Selectable is interactable.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ButtonClickSound : MonoBehaviour, IPointerUpHandler
{
    public Selectable button;

    void Reset()
    {
        if (button == null)
        {
            button = GetComponent<Selectable>();
        }
    }

    void Awake()
    {
        // Fills button at runtime the same way Reset fills it in the editor.
        Reset();
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (button.IsInteractable())
        {
            ClickSound();
        }
    }

    public void ClickSound()
    {
        MonoBehaviorSingleton<SFXManager>.singleton.PlaySFX(SFXManager.SFX.ButtonPressed);
    }
}
