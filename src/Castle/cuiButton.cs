using System.Collections.Generic;

namespace Castle {
	/// <summary>
	/// A text control that is pressed with the left mouse button: a press inside raises OnClickDelegate and
	/// holds the Depressed state until the button is let go, which raises OnReleaseDelegate.
	/// Each state may have a graphic (a hidden child) drawn behind the text; cuiButton_Unity draws them.
	/// </summary>
	public abstract class cuiButton : cuiTextControl {
		public enum ButtonState { Normal, Depressed, Disabled, DetectionMask }

		public delegate void ButtonDelegate(cuiButton sender);
		public event ButtonDelegate OnClickDelegate;
		public event ButtonDelegate OnReleaseDelegate;

		protected Dictionary<ButtonState, cuiGraphicControl> graphics = makeGraphics();
		public bool textureAlphaIsClickable = true;
		private ButtonState state = ButtonState.Normal;

		protected cuiButton(cuiWindow parent, string name) : base(parent, name) { }

		protected cuiButton(cuiWindow parent, string val, string name) : base(parent, val, name) { }

		protected cuiButton(cuiWindow parent, dtTextInterface text, string name) : base(parent, text, name) { }

		/// <summary>
		/// The button of the engine implementation in use.
		/// </summary>
		public static cuiButton makeButton(cuiWindow parent) {
			return cuiButton_Unity.makeButton_Unity(parent);
		}

		private static Dictionary<ButtonState, cuiGraphicControl> makeGraphics() {
			Dictionary<ButtonState, cuiGraphicControl> g = new Dictionary<ButtonState, cuiGraphicControl>();
			foreach (ButtonState s in System.Enum.GetValues(typeof(ButtonState))) g[s] = null;
			return g;
		}

		public ButtonState State {
			get { return state; }
		}

		public cuiGraphicControl getGraphic(ButtonState buttonState) {
			return graphics[buttonState];
		}

		/// <summary>
		/// The graphic of the current state, else the Normal one.
		/// </summary>
		protected cuiGraphicControl currentBackground {
			get { return graphics[state] != null ? graphics[state] : graphics[ButtonState.Normal]; }
		}

		public virtual dtFontInterface fontForState() {
			return Font;
		}

		protected override void drawThis() {
			drawTexture();
			drawValue();
			base.drawThis();
		}

		protected abstract void drawTexture();
		protected abstract void drawValue();

		protected override void receiveMouseInput(cuiMouseEvent mouseEvent) {
			if (state != ButtonState.Disabled) {
				cuiMouseEvent.MouseState b = mouseEvent.button(0);
				if (b == cuiMouseEvent.MouseState.PRESS && !mouseEvent.Used && containsScreenPos(mouseEvent.Pos)) {
					mouseEvent.use();
					state = ButtonState.Depressed;
					if (OnClickDelegate != null) OnClickDelegate(this);
				} else if (state == ButtonState.Depressed && (b == cuiMouseEvent.MouseState.RELEASE || b == cuiMouseEvent.MouseState.NONE)) {
					state = ButtonState.Normal;
					if (OnReleaseDelegate != null) OnReleaseDelegate(this);
				}
			}
			base.receiveMouseInput(mouseEvent);
		}
	}
}
