/*
 * Binds a Unity Camera to a window so the camera renders into that window's screen rectangle. The
 * Camera setter registers the window with a cuiCameraWindowManager component on the camera's
 * GameObject, creating the component if needed. It also records the camera's name and notifies
 * listeners. destroyThis unregisters the window before the base teardown. updatePixelRect maps the
 * window's rectangle into the camera's pixelRect and sets the depth one below
 * WindowManager.CastleCameraDepth.
 */
using System;
using Castle.Utilities;
using Castle.Units;
using UnityEngine;

namespace Castle {
	public class cuiCameraWindow_Unity : cuiCameraWindow {
		private Camera unityCamera = null;
		
		protected cuiCameraWindow_Unity (cuiWindow parent, Camera camera, string name) : base(parent, name) {
			Camera = camera;
		}
		
		public static cuiCameraWindow_Unity makeCameraWindow_Unity(cuiWindow parent, string name = ""){
			return new cuiCameraWindow_Unity (parent, null, name);
		}
		public static cuiCameraWindow_Unity makeCameraWindow_Unity(cuiWindow parent, Camera camera, string name = ""){
			return new cuiCameraWindow_Unity (parent, camera, name);
		}

		/// <summary>
		/// Exceptions from unregistering are swallowed so the base teardown and clearing the camera
		/// still run.
		/// </summary>
		protected override void destroyThis(){
			try {
				camMan.RemoveCameraWindow(this);
			} catch (MissingReferenceException) {
			} catch (System.Exception) {
			}
			base.destroyThis ();
			Camera = null;
		}

		public override void setCamera(string cameraName){
			this.cameraName = cameraName;
			GameObject go = GameObject.Find(cameraName);
			if(go != null){
				Camera = go.GetComponent<Camera>();
			}
		}
		
		protected override void updatePixelRect(){
			if(this.unityCamera != null && WindowShow == true) {
				Vector2i sPos = this.getScreenPos();
				// Unity's pixelRect counts y from the bottom of the screen, so y = screen height -
				// (top + height). Example: screen height 600 and a window at y 100 with height 200
				// give y 300.
				this.unityCamera.pixelRect = new Rect(sPos.x, WindowManager.getViewport().ScreenSize.y + -1 * (sPos.y + Size.y), Size.x, Size.y);
				this.unityCamera.depth = WindowManager.CastleCameraDepth - 1;
				windowManager.notifyWindowOrderChange();
			}
		}
		
		protected override void updateShow() {
			if(this.unityCamera != null) {
				if (WindowShow == true) {
					this.updatePixelRect ();
					initFOV();
				}
			}
		}
		
		//---------------------------------------
		
		//Camera-Units:
		
		public override object Camera{
			get { return this.unityCamera;}
			set {
				if (value != this.unityCamera) {
					// Unity's Camera bool conversion is false for null and for destroyed objects,
					// so both take the clearing branch.
					if ((value as Camera)) {
						this.unityCamera = (Camera)value;
						if(this.unityCamera!=null){
							cameraName = unityCamera.gameObject.name;
							camMan.AddCameraWindow(this);
							initFOV();
						}
						distributeOnCameraChange();
						changeAll(null);
					} else {
						if(this.unityCamera != null){
							camMan.RemoveCameraWindow(this);
						}
						this.unityCamera = null;
						cameraName = string.Empty;
						distributeOnCameraChange();
					}
				}
			}
		}

		private cuiCameraWindowManager camMan{
			get {
				if(this.unityCamera != null){
					cuiCameraWindowManager camMan = unityCamera.GetComponent<cuiCameraWindowManager>();
					if(camMan == null) {
						camMan = unityCamera.gameObject.AddComponent<cuiCameraWindowManager>();
					}
					// Start is called on every access, not only when the component is first added.
					camMan.Start();
					return camMan;
				}
				return null;
			}
		}

		public override System.Type getUnityType() {
			return typeof(cuiCameraWindow);
		}

		private void initFOV(){
			// An FOV of -1 means unset: the camera's current field of view is adopted. Any other
			// value is pushed to the camera.
			if(FOV == -1){
				FOV = unityCamera.fieldOfView;
			} else {
				unityCamera.fieldOfView = FOV;
			}
		}

		public override float FOV {
			set {
				if(this.fov != value) {
					this.fov = value;
					if(this.unityCamera != null) {
						this.unityCamera.fieldOfView = value;
					}
				}
			}
		}
	}
}
