using UnityEngine;

public static class ColorUtil {

	/// <summary>
	/// An opaque colour with random channels.
	/// </summary>
	public static Color32 getRandomColor() {
		return new Color32((byte)Random.Range(0, 256), (byte)Random.Range(0, 256), (byte)Random.Range(0, 256), 255);
	}
}
