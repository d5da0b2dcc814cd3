using UnityEngine;

/// <summary>
/// A lightning bolt along a connection, shown while the sender fires. The sprite is one unit
/// long and is stretched to the connection's length.
/// </summary>
public class LightningConnectionSprite : ConnectionSprite
{
	public new void StartAnimation()
	{
		transform.localScale = new Vector3(connectionLength, 1f, 1f);
		base.StartAnimation();
	}
}
