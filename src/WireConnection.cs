using UnityEngine;

/// <summary>
/// The wire of a connection: a strip (Quad) from the sender to the receiver, coloured by the
/// connection's type.
/// </summary>
public class WireConnection : MonoBehaviour
{
	public Renderer thisRenderer;
	public Quad quad;

	Connection connection;
	Vector3 start;
	Vector3 end;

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
		quad.Rebuild(start, end, color);
		thisRenderer.enabled = true;
	}

	public void Reset()
	{
		thisRenderer.enabled = false;
	}
}
