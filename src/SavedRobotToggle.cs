/*
 * References the toggle and text label of one saved-robot UI entry.
 */
using UnityEngine;
using UnityEngine.UI;

public class SavedRobotToggle : MonoBehaviour {
	public Toggle toggle;
	public Text label;
}
