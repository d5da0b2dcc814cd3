/*
 * Tints all child part UIs, in edit mode and play mode, either clearing every part or highlighting
 * one selected part by its object name.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ModularPartParentUI : MonoBehaviour
{
	public Color clearColor;

	public Color partClickColor;

	public ModularPartUI[] partUIs;

	private void Awake()
	{
		// Parts assigned in the inspector are kept; only an empty list is filled from the
		// children.
		if (partUIs == null || partUIs.Length == 0)
		{
			partUIs = GetComponentsInChildren<ModularPartUI>();
		}
	}

	public void ResetColor()
	{
		foreach (ModularPartUI modularPartUI in partUIs)
		{
			modularPartUI.SetColor(clearColor);
		}
	}

	public void ResetColor(string selectedPartName)
	{
		foreach (ModularPartUI modularPartUI in partUIs)
		{
			if (modularPartUI.gameObject.name != selectedPartName)
			{
				modularPartUI.SetColor(clearColor);
			}
			else
			{
				modularPartUI.SetColor(partClickColor, selected: true);
			}
		}
	}
}
