/*
 * Links two chips with a connection drawn by three sprites: a wire, a lightning bolt and a
 * particle effect, which all get the same endpoints when the connection is created. The connection
 * type comes from the sending chip's thresholdToSend and decides the sprites' color.
 * UpdateConnection works the type out again, flips direction when a different chip becomes the
 * sender, and rebuilds the wire quad when anything changed. AnimateConnection chooses particles or
 * lightning from the sender's neuron model, and disabling the object resets all three sprites.
 */
using UnityEngine;

public class Connection : MonoBehaviour
{
    public WireConnection wire;
    public LightningConnectionSprite lightning;
    public ParticleConnectionSprite particle;

	public Chip connectedFrom;
	public Chip connectedTo;

    public enum ConnectionType
    {
        Normal = 0,
        Excitatory = 1,
        Inhibitory = 2,
        GhostNormal = 3,
        GhostExcitatory = 4,
        GhostInhibitory = 5,
        Pullout = 6
    }
    public ConnectionType connectionType = ConnectionType.Normal;
    Vector3 startPos;
    Vector3 endPos;

    public Transform startTrans;
    public Transform endTrans;

    Vector3 startCenter;
    Vector3 endCenter;

    public Vector3 currentEnd;
    public Vector3 currentStart;

    /// <summary>
    /// Maps the sender's thresholdToSend to a type: 1 gives Normal, 2 gives Excitatory and -1 gives
    /// Inhibitory, or the Ghost variants when ghost is true. Any other threshold falls back to
    /// Normal, or to GhostNormal in ghost mode, so a threshold of 0 with ghost true gives
    /// GhostNormal.
    /// </summary>
    ConnectionType GetConnectionType(bool ghost = false)
    {
        if (!ghost)
        {
            switch (connectedFrom.thresholdToSend)
            {
                case 1:
                    return ConnectionType.Normal;
                case 2:
                    return ConnectionType.Excitatory;
                case -1:
                    return ConnectionType.Inhibitory;
            }
        }
        else
        {
            switch (connectedFrom.thresholdToSend)
            {
                case 1:
                    return ConnectionType.GhostNormal;
                case 2:
                    return ConnectionType.GhostExcitatory;
                case -1:
                    return ConnectionType.GhostInhibitory;
            }
            return ConnectionType.GhostNormal;
        }
        return ConnectionType.Normal;
    }

    public Connection CreateConnection(Chip chipFrom, Chip chipTo, Transform start, Transform end, Vector3 sCenter, Vector3 eCenter)
	{
		connectedFrom = chipFrom;
		connectedTo = chipTo;

        startCenter = sCenter;
        endCenter = eCenter;

		connectionType = GetConnectionType();

        wire.CreateConnection(this,sCenter, eCenter);
        lightning.CreateConnection(this, sCenter, eCenter);
        particle.CreateConnection(this, sCenter, eCenter);

		transform.position = new Vector3(transform.position.x, transform.position.y, transform.position.z);
        currentStart = startCenter;
        currentEnd = endCenter;
		return this;
	}

    /// <summary>
    /// Chipless overload: connectedFrom and connectedTo keep their previous values, and the type is
    /// fixed at Normal rather than derived from a sender.
    /// </summary>
    public Connection CreateConnection(Chip chip, Vector3 start, Vector3 end)
    {
        connectionType = ConnectionType.Normal;

        wire.CreateConnection(this, start, end);
        lightning.CreateConnection(this, start, end);
        particle.CreateConnection(this, start, end);

        transform.position = new Vector3(transform.position.x, transform.position.y, transform.position.z);
        currentStart = start;
        currentEnd = end;
        return this;
    }

	public void UpdateConnection(Chip chip, bool rebuildWire = true, bool updateGhost = false)
	{
        lightning.StopAnimation();
        // When a different chip is passed in, it becomes the sender and the old sender becomes
        // connectedTo, so the result is a true swap only when chip was the previous receiver. The
        // wire and particle sprites are flipped toward the new sender, and a rebuild is forced.
        if (chip != connectedFrom)
		{
            connectedTo = connectedFrom;
            connectedFrom = chip;
            wire.FlipConnection(chip);
            particle.FlipConnection(chip);
            rebuildWire = true;
		}

		// A changed sender threshold, or a switch between ghost and non-ghost mode, changes the
		// type and also forces a wire rebuild.
		if (GetConnectionType(updateGhost) != connectionType)
		{
			connectionType = GetConnectionType(updateGhost);
			rebuildWire = true;
		}

		if (rebuildWire)
		{
			wire.RebuildQuad();
		}
	}

	public void AnimateConnection(Chip chip)
	{
        // The particle animation plays when the sender has an active neuronModel; otherwise the
        // lightning animation plays.
        if (connectedFrom.neuronModel != null && connectedFrom.neuronModel.activeSelf)
        {
            particle.StartAnimation();
        }
        else
        {
            lightning.StartAnimation();
        }
    }

    public void TurnIntoNeuron()
    {
        wire.thisRenderer.enabled = false;
    }

    void OnDisable()
    {
        // Resets all three sprites whenever this object is disabled.
        wire.Reset();
        lightning.Reset();
        particle.Reset();
    }
}
