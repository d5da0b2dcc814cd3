using UnityEngine;

//Helper class to automate the linking of Chip objects
public class ConnectionManager : MonoBehaviorSingleton<ConnectionManager>
{
	//Offset distnace for circle to circle connectors
	public float offsetSpeed = 0.6f;
	/// <summary>
	/// Static so sprites can read it without a reference. It stays at its default until Awake runs.
	/// </summary>
	public static Color normalGreen;

    public Material circleMaterial;
    public Material squareMaterial;
    public Material diamondMaterial;
    public Material sqiamondMaterial;

    void Awake()
	{
		// The pale green used for Normal connections, RGB (0.8, 1, 0.8).
		normalGreen = new Color(0.8f, 1.0f, 0.8f, 1f);
	}
}
