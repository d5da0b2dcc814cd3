/*
 * Builds and updates a four-vertex, two-triangle mesh for its GameObject. Awake caches the
 * MeshFilter's mesh and allocates the vertex, index and UV arrays, so it must run before any
 * Rebuild or change method. One group of Rebuild overloads makes a rectangle of size w by h
 * centred on the origin, with plain or rotated tiling UVs. The other group stretches the quad as a
 * strip between two points and moves the transform to their midpoint. changeUVCoords and
 * changeVertColor patch one attribute in place, and SetMesh swaps the mesh that later rebuilds
 * write into.
 */
using UnityEngine;
using UnityEngine.UI;
[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class Quad : MonoBehaviour {
	public readonly int vertCount = 4;
	/// <summary>
	/// Counts indices, not triangles: six indices make two triangles.
	/// </summary>
	public readonly int triCount = 6;
	public Material material;
	MeshFilter myMeshFilter;
	Renderer myRenderer;
	Color32[] colors;
	Mesh mesh;
	Vector3[] verts;
	int[] triangles;
	Vector2[] uvs;
	/// <summary>
	/// Used as the default strip width, and an exact match with it is what makes the strip Rebuild
	/// rewrite its UVs.
	/// </summary>
	float defaultConnectionWidth = .075f;
	public GameObject myGameObject;
	public int sortingOrder = 0;
	void Awake() {
		myMeshFilter = GetComponent<MeshFilter>();
		// Reading MeshFilter.mesh gives this object its own mesh instance, so edits do not change
		// a shared mesh asset.
		mesh = myMeshFilter.mesh;
		verts = new Vector3[vertCount];
		triangles = new int[triCount];
		uvs = new Vector2[vertCount];
		myGameObject = this.gameObject;
		myRenderer = GetComponent<Renderer>();
		myRenderer.sortingOrder = sortingOrder;
	}
	public void Rebuild(float h, float w) {
		Rebuild(h, w, Color.white);
	}
	public void Rebuild(float h, float w, Color vertexColor){
		Rect uvCoords = new Rect(0f, 0f, 1f, 1f);
		Rebuild(h, w, vertexColor, uvCoords, false, 0);
	}
	public void Rebuild(float h, float w, bool tilable, int timesRotated){
		Rect uvCoords = new Rect(0f, 0f, 1f, 1f);
		Rebuild(h, w, Color.white, uvCoords, tilable, timesRotated);
	}
	public void Rebuild(float h, float w, Color vertexColor, Rect uvCoords, bool tilable, int timesRotated){
		//verts
		verts [0] = new Vector3(-.5f*w, 0.5f*h, 0);
		verts [1] = new Vector3(0.5f*w, 0.5f*h, 0);
		verts [2] = new Vector3(-.5f*w, -.5f*h, 0);
		verts [3] = new Vector3(0.5f*w, -.5f*h, 0);
		//tris
		triangles[0] = 0;
		triangles[1] = 1;
		triangles[2] = 2;
		triangles[3] = 3;
		triangles [4] = 2;
		triangles [5] = 1;
		
		if(tilable == false){
			uvs[0] = new Vector2(uvCoords.xMin, uvCoords.yMin + uvCoords.height);
			uvs[1] = new Vector2(uvCoords.xMin + uvCoords.width, uvCoords.yMin + uvCoords.height);
			uvs[2] = new Vector2(uvCoords.xMin, uvCoords.yMin);
			uvs[3] = new Vector2(uvCoords.xMin + uvCoords.width, uvCoords.yMin);
		} else {
			// U runs out to the larger of h and w instead of to the rect's right edge. Corners are
			// listed clockwise and shifted back by timesRotated slots; with timesRotated=1, the
			// top-left UV lands in slot 3 and ends on vertex 2, which turns the texture one step.
			Vector2[] rotatedUVs = new Vector2[vertCount];
			rotatedUVs[mod(-timesRotated,4)] = new Vector2(uvCoords.xMin, uvCoords.yMin + uvCoords.height);
			rotatedUVs[mod(1-timesRotated,4)] = new Vector2((h>w)?h:w, uvCoords.yMin + uvCoords.height);
			rotatedUVs[mod(2-timesRotated,4)] = new Vector2((h>w)?h:w, uvCoords.yMin);
			rotatedUVs[mod(3-timesRotated,4)] = new Vector2(uvCoords.xMin, uvCoords.yMin);
			// Slots run clockwise, but vertices 2 and 3 are bottom-left and bottom-right, so slots
			// 2 and 3 swap here.
			uvs[0] = rotatedUVs[0];
			uvs[1] = rotatedUVs[1];
			uvs[2] = rotatedUVs[3];
			uvs[3] = rotatedUVs[2];
		}

		//colors
		if (colors == null || colors.Length != vertCount) {
			colors = new Color32[vertCount];
		}
		for (int i = 0; i < vertCount; i++) {
			colors[i] = vertexColor;
		}

		mesh.vertices = verts;
		mesh.colors32 = colors;
		mesh.triangles = triangles;
		mesh.uv = uvs;
		// Material and sorting order are set again on each rebuild, so changes to the public
		// fields take effect.
		myRenderer.sharedMaterial = material;
		myRenderer.sortingOrder = sortingOrder;
	}
	/// <summary>
	/// C# % keeps the sign of x, so adding m makes the result non-negative: mod(-1,4) gives
	/// (-1+4)%4 = 3.
	/// </summary>
	int mod(int x, int m){
		return ((x % m) + m) % m;
	}
	public void changeUVCoords(Rect uvCoords){
		uvs[0] = new Vector2(uvCoords.xMin, uvCoords.yMin + uvCoords.height);
		uvs[1] = new Vector2(uvCoords.xMin + uvCoords.width, uvCoords.yMin + uvCoords.height);
		uvs[2] = new Vector2(uvCoords.xMin, uvCoords.yMin);
		uvs[3] = new Vector2(uvCoords.xMin + uvCoords.width, uvCoords.yMin);
		mesh.uv = uvs;
	}
	public void changeVertColor(Color vertexColor){
		// The array is sized from the mesh on the MeshFilter, which is not always the one held in
		// mesh after SetMesh.
		colors = new Color32[myMeshFilter.mesh.vertices.Length];
		for (int i = 0; i < myMeshFilter.mesh.vertices.Length; i++) {
			colors[i] = vertexColor;
		}
		myMeshFilter.mesh.colors32 = colors;
	}
	public void Rebuild(Vector3 start, Vector3 end){
		Rebuild(start, end, this.defaultConnectionWidth, ConnectionManager.normalGreen);
	}
	public void Rebuild(Vector3 start, Vector3 end, Color color){
		Rebuild(start, end, this.defaultConnectionWidth, color);
	}
	public void Rebuild(Vector3 start, Vector3 end, float width){
		Rebuild(start, end, width, ConnectionManager.normalGreen);
	}
	public void Rebuild(Vector3 start, Vector3 end, float width, Color vertexColor){
		float dist = Vector3.Distance (start, end);
		// Each side is offset by the full width, so the strip is 2*width thick: 0.15 at the
		// default.
		float halfWidth = width;
		Vector3 diff = (start-end);
		// pos is the midpoint of start and end. Vertices are built relative to it with z dropped,
		// and the transform holds the real position.
		Vector3 pos = start - diff/2f;
		Vector3 startt = new Vector3(start.x, start.y, 0) - new Vector3(pos.x, pos.y, 0);
		Vector3 endd = new Vector3 (end.x, end.y, 0) - new Vector3(pos.x, pos.y, 0);
		// The cross product with forward gives a perpendicular in the xy plane: for diff (1,0,0),
		// perp is (0,-1,0). If start equals end, n is zero and all vertices collapse to one point.
		Vector3 perp = Vector3.Cross (diff, Vector3.forward);
		Vector3 n = perp.normalized;
		//verts
		verts [0] =  startt + n*halfWidth;
		verts [1] = endd + n*halfWidth;
		verts [2] = startt + -n*halfWidth;
		verts [3] = endd + -n*halfWidth;
		//tris
		triangles[0] =  0;
		triangles [1] = 1;
		triangles [2] = 2;
		triangles [3] = 3;
		triangles [4] = 2;
		triangles [5] = 1;
		//uvs
		if (width == defaultConnectionWidth) {
			uvs [0] = new Vector2 (0, 0);
			uvs [1] = new Vector2 (.5f * dist, 0);
			uvs [2] = new Vector2 (0, 1);
			uvs [3] = new Vector2 (.5f * dist, 1);
		}
		//colors
		if (colors == null || colors.Length != vertCount) {
			colors = new Color32[vertCount];
		}
		for (int i = 0; i < vertCount; i++) {
			colors[i] = vertexColor;
		}
		mesh.Clear ();
		mesh.vertices = verts;
		mesh.colors32 = colors;
		mesh.uv = uvs;
		mesh.triangles = triangles;
		mesh.RecalculateNormals ();
		// The local vertices line up with start and end only when the transform has no rotation or
		// scale.
		transform.position = pos;
	}
	public void SetMesh(Mesh m){
		// Only later writes are affected. The MeshFilter keeps showing its own mesh.
		mesh = m;
	}
	public Mesh GetMesh(){
		return mesh;
	}
}
