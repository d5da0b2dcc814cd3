using UnityEngine;

/// <summary>
/// Rebuilds its MeshFilter's mesh as a box centred on the local origin.
/// </summary>
[RequireComponent(typeof(MeshFilter))]
public class SimpleProceduralCube : MonoBehaviour
{
	/// <summary>
	/// Corner i has bit 0 for +x, bit 1 for +y and bit 2 for +z.
	/// </summary>
	static readonly int[] faceCorners = {
		0, 2, 3, 1, // -z
		5, 7, 6, 4, // +z
		4, 6, 2, 0, // -x
		1, 3, 7, 5, // +x
		2, 6, 7, 3, // +y
		4, 0, 1, 5  // -y
	};

	public void Rebuild(float height, float width, float depth)
	{
		Vector3 half = new Vector3(width, height, depth) * 0.5f;
		Vector3[] vertices = new Vector3[24];
		int[] triangles = new int[36];
		// Four vertices a face, so each face gets its own flat normals; corners are listed clockwise
		// seen from outside.
		for (int f = 0; f < 6; f++)
		{
			for (int v = 0; v < 4; v++)
			{
				int c = faceCorners[f * 4 + v];
				vertices[f * 4 + v] = new Vector3((c & 1) == 0 ? -half.x : half.x, (c & 2) == 0 ? -half.y : half.y, (c & 4) == 0 ? -half.z : half.z);
			}
			int[] quad = { 0, 1, 2, 0, 2, 3 };
			for (int t = 0; t < 6; t++)
			{
				triangles[f * 6 + t] = f * 4 + quad[t];
			}
		}

		Mesh mesh = GetComponent<MeshFilter>().mesh;
		mesh.Clear();
		mesh.vertices = vertices;
		mesh.triangles = triangles;
		mesh.RecalculateNormals();
		mesh.RecalculateBounds();
	}
}
