/*
 * Colors one robot part's renderers through a property block and toggles its selection on click,
 * reporting the change to the customize UI singleton.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ModularPartUI : MonoBehaviour
{
	public ModularPartParentUI partParent;

	public Renderer[] partRenderers;

	private bool selected;

	private void Awake()
	{
		if (partRenderers == null || partRenderers.Length == 0)
		{
			partRenderers = GetComponentsInChildren<Renderer>();
		}
	}

	private void OnMouseDown()
	{
		if (!selected)
		{
			// Clearing the whole parent first means only one part stays highlighted.
			partParent.ResetColor();
			SetColor(partParent.partClickColor, selected: true);
			MonoBehaviorSingleton<ModularRobotCustomizeUI>.singleton.SelectPart(base.name);
		}
		else
		{
			SetColor(partParent.clearColor);
			MonoBehaviorSingleton<ModularRobotCustomizeUI>.singleton.DeselectPart();
		}
	}

	public void SetColor(Color color, bool selected = false)
	{
		// Any call that omits selected resets the flag, so clearing a part also unselects it.
		this.selected = selected;
		// A property block sets _Color per renderer without creating material instances.
		MaterialPropertyBlock materialPropertyBlock = new MaterialPropertyBlock();
		materialPropertyBlock.SetColor("_Color", color);
		foreach (Renderer renderer in partRenderers)
		{
			renderer.SetPropertyBlock(materialPropertyBlock);
		}
	}
}
