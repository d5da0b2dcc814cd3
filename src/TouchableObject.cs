using UnityEngine;

/// <summary>
/// Something InputScript can touch. Each call gets the pointer's screen position and returns the
/// object that keeps the touch, or null.
/// </summary>
public interface TouchableObject
{
	TouchableObject touchBegin(Vector2 inputPos);
	TouchableObject touchHold(Vector2 inputPos);
	TouchableObject touchRelease(Vector2 inputPos);
	TouchableObject touchReleaseAsButton(Vector2 inputPos);
}
