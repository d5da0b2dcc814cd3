using UnityEngine;

namespace Castle {
	/// <summary>
	/// Hands out and takes back the GameObjects of the window system.
	/// </summary>
	public static class cauGameObjectPool {
		public static GameObject Withdraw(string name) {
			return new GameObject(name);
		}

		public static void DestroyThis(GameObject gameObject) {
			if (gameObject != null) Object.Destroy(gameObject);
		}
	}
}
