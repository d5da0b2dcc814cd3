using UnityEngine;

/// <summary>
/// Fills an unset reference, leaving a set one as it is.
/// </summary>
public static class Find {

	public static void ComponentIfNull<T>(ref T component, GameObject go) where T : Component {
		if (component == null) {
			component = go.GetComponent<T>();
		}
	}

	/// <summary>
	/// Looks the object up by name; it stays null when no active object has that name.
	/// </summary>
	public static void GameobjectIfNull(ref GameObject go, string name) {
		if (go == null) {
			go = GameObject.Find(name);
		}
	}
}
