/*
 * On Awake, recolors the vertices of this object's shared mesh with one color.
 */
using Utils;
using UnityEngine;

public class SetVertexColorOnAwake : MonoBehaviour
{
	public Color color;

	private void Awake ()
	{
		GlobalUtils.ChangeVertColor(GetComponent<MeshFilter>().sharedMesh, color);
	}
}
