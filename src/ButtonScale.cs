/*
 * Animates a button's scale with DOTween to show its state: normal size 1, hover or selected 1.1,
 * and pressed 1.05. Pointer and selection events choose the target size. Each tween runs 0.2
 * seconds with InOutSine easing. A non-interactable button ignores all of these events and keeps
 * its current scale.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ButtonScale : MonoBehaviour, ISelectHandler, IDeselectHandler, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
{
    public Selectable button;
    Transform myTransform;
    Vector3 hover = new Vector3(1.1f, 1.1f, 1.1f);
    Vector3 pressed = new Vector3(1.05f, 1.05f, 1.05f);
    float duration = 0.2f;
    Ease ease = Ease.InOutSine;

    void Awake()
    {
        myTransform = transform;
        Reset();
    }

    void Reset()
    {
        if (button == null)
        {
            button = GetComponent<Selectable>();
        }
    }
    /// <summary>
    /// Each enable starts the button at normal size, even if it was disabled while hovered or
    /// pressed.
    /// </summary>
    void OnEnable()
    {
        myTransform.localScale = Vector3.one;
    }

    void TweenNormalSize()
    {
        if (button.IsInteractable())
        {
            myTransform.DOScale(Vector3.one, duration).SetEase(ease);
        }
    }

    void TweenHoverSize()
    {
        if (button.IsInteractable())
        {
            myTransform.DOScale(hover, duration).SetEase(ease);
        }
    }

    void TweenPressedSize()
    {
        if (button.IsInteractable())
        {
            myTransform.DOScale(pressed, duration).SetEase(ease);
        }
    }
    public void OnSelect(BaseEventData eventData)
    {
        TweenHoverSize();
    }

    public void OnDeselect(BaseEventData eventData)
    {
        TweenNormalSize();
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        TweenPressedSize();
    }

    /// <summary>
    /// Release returns the button to hover size rather than normal; normal size comes only from
    /// exit or deselect.
    /// </summary>
    public void OnPointerUp(PointerEventData eventData)
    {
        TweenHoverSize();
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        TweenHoverSize();
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        TweenNormalSize();
    }
}
