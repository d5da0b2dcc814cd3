using System.Collections.Generic;
using UnityEngine;

namespace Castle {
	/// <summary>
	/// Sits on a camera and keeps the camera windows that show it.
	/// </summary>
	public class cuiCameraWindowManager : MonoBehaviour {
		public List<cuiCameraWindow_Unity> cameraWindows;

		public void Start() {
			if (cameraWindows == null) cameraWindows = new List<cuiCameraWindow_Unity>();
		}

		public void AddCameraWindow(cuiCameraWindow_Unity window) {
			if (!cameraWindows.Contains(window)) cameraWindows.Add(window);
		}

		public void RemoveCameraWindow(cuiCameraWindow_Unity window) {
			cameraWindows.Remove(window);
		}
	}
}
