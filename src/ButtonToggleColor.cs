/*
 * Colors an image by a toggle's value: true applies onColor and false applies offColor.
 */
using UnityEngine;
using UnityEngine.UI;

public class ButtonToggleColor : MonoBehaviour
{
    public Image image;
    public Color onColor;
    public Color offColor;

    public void ToggleChanged(bool val)
    {
        if (val)
        {
            image.color = onColor;
        }
        else
        {
            image.color = offColor;
        }
    }
}
