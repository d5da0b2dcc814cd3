namespace Castle {
	/// <summary>
	/// A text control the user edits: while focused, typed characters are added at the end of its text,
	/// backspace removes the last one, return adds a line break when it is multiline.
	/// </summary>
	public class cuiTextControlDynamic : cuiTextControl {
		protected cuiTextControlDynamic(cuiWindow parent, string name) : base(parent, name) { }

		protected override void receiveKeyInput(cuiKeyEvent keyEvent) {
			if (!keyEvent.Used && keyEvent.RawKeyStroke.Length > 0) {
				string value = Text.RawValue;
				foreach (char c in keyEvent.RawKeyStroke) {
					if (c == '\b') {
						if (value.Length > 0) value = value.Substring(0, value.Length - 1);
					} else if (c == '\n' || c == '\r') {
						if (Multiline) value += "\n";
					} else {
						value += c;
					}
				}
				Value = value;
				keyEvent.use();
			}
			base.receiveKeyInput(keyEvent);
		}
	}
}
