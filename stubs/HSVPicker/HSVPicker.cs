// Stands in for the HSVPicker asset's colour picker component: the current colour, AssignColor and the
// onValueChanged event that fires with the new colour.
using UnityEngine;
using UnityEngine.Events;

public class HSVPicker : MonoBehaviour
{
	[System.Serializable]
	public class HSVChangedEvent : UnityEvent<Color> { }

	public Color currentColor = Color.white;
	public HSVChangedEvent onValueChanged = new HSVChangedEvent();

	public void AssignColor(Color color, bool notify = true)
	{
		currentColor = color;
		if (notify) onValueChanged.Invoke(color);
	}
}
