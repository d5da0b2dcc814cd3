using UnityEngine;

/// <summary>
/// The wire of a connection: a flat quad from the sender to the receiver, coloured by the
/// connection's type (ghost types half transparent).
/// </summary>
public class WireConnection : MonoBehaviour
{
	public Renderer thisRenderer;
	public MeshFilter meshFilter;
	public float width = 0.1f;

	Connection connection;
	Vector3 start;
	Vector3 end;

	void Awake()
	{
		if (thisRenderer == null)
		{
			thisRenderer = GetComponent<Renderer>();
		}
		if (meshFilter == null)
		{
			meshFilter = GetComponent<MeshFilter>();
		}
	}

	public void CreateConnection(Connection conn, Vector3 start, Vector3 end)
	{
		connection = conn;
		this.start = start;
		this.end = end;
		RebuildQuad();
	}

	/// <summary>
	/// The chip is the new sender; the ends swap. Connection rebuilds the quad afterwards.
	/// </summary>
	public void FlipConnection(Chip chip)
	{
		Vector3 s = start;
		start = end;
		end = s;
	}

	public void RebuildQuad()
	{
		Vector3 side = Vector3.Cross((end - start).normalized, Vector3.forward) * (width * 0.5f);
		Mesh mesh = meshFilter.mesh;
		mesh.Clear();
		mesh.vertices = new Vector3[] {
			transform.InverseTransformPoint(start - side),
			transform.InverseTransformPoint(start + side),
			transform.InverseTransformPoint(end + side),
			transform.InverseTransformPoint(end - side)
		};
		mesh.triangles = new int[] { 0, 3, 2, 0, 2, 1 };
		mesh.RecalculateBounds();

		Color color = ConnectionManager.normalGreen;
		switch (connection.connectionType)
		{
			case Connection.ConnectionType.Excitatory:
			case Connection.ConnectionType.GhostExcitatory:
				color = Chip.activeGreen;
				break;
			case Connection.ConnectionType.Inhibitory:
			case Connection.ConnectionType.GhostInhibitory:
				color = Chip.activeRed;
				break;
		}
		if (connection.connectionType >= Connection.ConnectionType.GhostNormal && connection.connectionType <= Connection.ConnectionType.GhostInhibitory)
		{
			color.a *= 0.5f;
		}
		thisRenderer.material.color = color;
		thisRenderer.enabled = true;
	}

	public void Reset()
	{
		thisRenderer.enabled = false;
	}
}
