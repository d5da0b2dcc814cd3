/*
 * Draws a button with Unity's immediate-mode GUI, and only treats a click as a hit on an opaque
 * pixel of the button's texture. The constructors are protected, so instances come from the static
 * factory methods. drawValue dims the shared GUI.color while the button is disabled, draws the
 * label with a style taken from the state's font, and then restores the alpha. containsScreenPos
 * runs the base rectangle test first and only then samples the detection or background texture.
 */
using System;
using UnityEngine;
using Castle.Utilities;
using Castle.Units;
using Castle.Threading;

namespace Castle {
	public class cuiButton_Unity : cuiButton{
		protected cuiButton_Unity (cuiWindow parent, string name) : base (parent, name) { }
		
		protected cuiButton_Unity (cuiWindow parent, string val, string name) : base (parent, val, name) { }
		
		protected cuiButton_Unity (cuiWindow parent, dtTextInterface text, string name) : base (parent, text, name) { }
		
		public static cuiButton_Unity makeButton_Unity(cuiWindow parent) {
			return new cuiButton_Unity (parent, string.Empty);
		}
		
		public static cuiButton_Unity makeButton_Unity(cuiWindow parent, string name) {
			return new cuiButton_Unity (parent, name);
		}

		public static cuiButton_Unity makeButton_Unity (cuiWindow parent, string val, string name)
		{
			return new cuiButton_Unity (parent, val, name);
		}

		public static cuiButton_Unity makeButton_Unity (cuiWindow parent, dtTextInterface text, string name)
		{
			return new cuiButton_Unity (parent, text, name);
		}

		//Drawing Fucntions:---------------------------------------
		
		protected override void drawTexture() {
			// The background is shown only for its own draw call and hidden again right after, so
			// it is visible only when the button draws it.
			if (currentBackground != null) {
				currentBackground.Show = true;
				currentBackground.draw ();
				currentBackground.Show = false;
			}
		}
		
		protected override void drawValue ()
		{
			// Disabled buttons draw at 30% opacity. The previous alpha is kept so that GUI.color,
			// which all GUI drawing shares, can be put back afterwards.
			float disabledAlpha = .3f;
			float oldAlpha;
			oldAlpha = GUI.color.a;
			Color newColor = GUI.color;

			if(this.State == cuiButton.ButtonState.Disabled){
				newColor.a = disabledAlpha;
				GUI.color = newColor;
			}

			Vector2i sPos = this.getScreenPos ();
			
			Rect rect = new Rect (sPos.x, sPos.y, Size.x, Size.y);
			dtFontInterface currFont = fontForState();

			if (graphics [State] != null) {
				GUIStyle gstyle = GUIStyle.none;
				if(currFont != null) {
					gstyle = currFont.UnityStyle;
				}
				GUI.Box (rect, Value, gstyle);
			} else if (currFont != null) {
				// GUI.skin is shared by all GUI drawing, so the cursor colour is set to the font's
				// text colour only for this Box call and then restored.
				Color originalCursorColor = GUI.skin.settings.cursorColor;

				GUIStyle fstyle = currFont.UnityStyle;
				GUI.skin.settings.cursorColor = fstyle.normal.textColor;
				
				GUI.Box (rect, Value, fstyle);

				GUI.skin.settings.cursorColor = originalCursorColor;
			} else {
				GUI.Box(rect, this.Value);
			}

			if(this.State == cuiButton.ButtonState.Disabled){
				newColor.a = oldAlpha;
				GUI.color = newColor;
			}
		}

		public override bool containsScreenPos (Vector2i point)
		{
			bool hit = base.containsScreenPos(point);
			if(hit == true){
				hit = TextureOpaquePixel(point);
			}
			return hit;
		}

		protected virtual bool TextureOpaquePixel(Vector2i position)
		{
			// A DetectionMask graphic takes precedence. The current background is used only when
			// there is no mask and textureAlphaIsClickable is false. With neither, every point
			// inside the rectangle is a hit.
			cuiGraphicControl graph = getGraphic(cuiButton.ButtonState.DetectionMask);
			if(graph == null && textureAlphaIsClickable == false){
				graph = currentBackground;
			}

			if(graph == null) {
				return true;
			}

			if(graph.GetType().IsSubclassOf(typeof(cuiTexturedWindow))){
				cuiTexturedWindow_Unity bkgUnity = graph as cuiTexturedWindow_Unity;
				Texture2D buTexture = bkgUnity.getTexture() as Texture2D;
				Vector2i winRelativePosition = position - bkgUnity.getScreenPos();
				// Screen y grows downward and texture rows grow upward, so y is flipped before
				// scaling to native size. Example: a 100x50 window with native size 200x100,
				// clicked at offset (25,10), gives (0.25, 0.8) and then pixel (50,80).
				Vector2  relativePosition = new Vector2((float)winRelativePosition.x / (float)bkgUnity.Size.x, 1 - (float)winRelativePosition.y / (float)bkgUnity.Size.y);
				winRelativePosition = new Vector2i(relativePosition.x * bkgUnity.getNativeSize().x, relativePosition.y * bkgUnity.getNativeSize().y);
				try {
					// Only a fully transparent pixel rejects the click. If GetPixel throws, a
					// warning is logged and the click still counts.
					if(buTexture.GetPixel(winRelativePosition.x, winRelativePosition.y).a == 0){
						return false;
					}
				} catch (Exception e) {
					Debug.LogWarning("Your button texture probably needs to be set read/write enabled in it's import settings. Exception: " + e);
				}
			}
			return true;
		}
		
		public override Type getUnityType() {
			return typeof(cuiButton);
		}
	}

}
