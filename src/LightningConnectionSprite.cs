/// <summary>
/// A lightning bolt along a connection, shown while the sender fires.
/// </summary>
public class LightningConnectionSprite : ConnectionSprite
{
}
