/*
 * Wraps a text object and a font as a UI window, sizes the window to fit that text, and turns
 * mouse clicks on the text into anchor and character pick events. Assigning `Text` moves the
 * `OnValueChange` subscription to the new object, so later text changes refresh the window pose
 * and fire `onValueChange`. `updateWindowSize` uses `ExtendWindowToFitText` to fit either the
 * height at the current width or the width alone. A press on an anchor puts the control in a
 * depressed state, and the matching release fires the pick events. The attribute get/set pair
 * writes and reads back the text, font and fit mode.
 */
using UnityEngine;
using System;
using Castle.Generics;
using Castle.Units;
using System.Collections.Generic;

namespace Castle
{
	public class cuiTextControl: cuiWindow
	{
		
		/// <summary>
		/// With NONE, `updateWindowSize` fits the height to the text at the current width. With
		/// WIDTH, it grows the width to the text's minimum width. Any other value leaves the region
		/// size alone.
		/// </summary>
		private Defines.WindowDimension extendWindowToFitText = Defines.WindowDimension.NONE;
		
		public event Defines.BasicWindowDelegate
			onRequiredHeightUpdate; // in case someone wants to be informed any required height changed events
		
		/// <summary>
		/// Sends a new required height.
		/// </summary>
		public void
		sendNewRequiredHeight ()
		{
			// The pose is refreshed first, so listeners get this control as sender after the pose
			// update.
			updateWindowPose (true);
			if (onRequiredHeightUpdate!=null) {
				onRequiredHeightUpdate(this);
			}
		}
		
		/// <summary>
		/// Gets the required height. This allows controls to impose conditions on the parent container or itself to ensure correct display.
		/// </summary>
		/// <returns>The required height.</returns>
		public virtual int getRequiredHeight ()
		{
			if (getRenderStyle () == null)
				Debug.Log (this.ToString () + " cuiTextControl.getRequiredHeight() style==null");
			// The height is computed by the style wrapping `Value` at the current window width
			// `Size.x`.
			return (int)(getRenderStyle ().CalcHeight (new GUIContent (Value), (float)Size.x));
		}
		
		/// <summary> 
		/// Mainly for labels. 
		/// Tries to grow the window width to fit the label value.
		/// </summary>
		public Defines.WindowDimension
			ExtendWindowToFitText {
			get { return extendWindowToFitText;}
			
			set {
				extendWindowToFitText = value;
				updateWindowPose (true);
			}
		}
		
		protected override bool
		updateWindowSize ()
		{
			if (WindowManager!=null) {
				// The coordinate mode is saved here because the steps below switch the region to
				// local coordinates, and it is restored before returning.
				Coordinates ss = SizeCoordinates;
				region.calculateSizeFromWindow (this, SizeCoordinates);
				if (ExtendWindowToFitText == Defines.WindowDimension.NONE) {
                    float height = (float)getRequiredHeight();
                    // Empty or very short text still gets one full line. For example, a computed 0
                    // with a line height of 16 gives 16.
                    if (Font != null && height < Font.UnityStyle.lineHeight) height = Font.UnityStyle.lineHeight;
                    // The width is kept and the height is rounded, so 17.6 becomes 18.
                    region.Size = new Vector2i(region.Size.x, (int)Mathf.Round(height));

                    
					region.calculateSizeFromWindow (this, Coordinates.Local);
				} else if (ExtendWindowToFitText == Defines.WindowDimension.WIDTH) {
					int width = getRequiredWidth ();
					// The width never drops below 10, so a required width of 4 gives 10.
					if(width<10) width = 10;
					region.Size = new Vector2i(width,region.Size.y);
					region.calculateSizeFromWindow (this, Coordinates.Local);
				}
				region.SizeCoordinates = ss;
			}
			// The base sizing always runs, even when no window manager is set.
			return base.updateWindowSize ();
		}
		
		/// <summary>
		/// Gets the required width of a spawned window by this control. If the WindowDimension is not specified to use this width then it is ignored.
		/// </summary>
		/// <returns>The required width.</returns>
		public virtual int
		getRequiredWidth ()
		{
			if(getRenderStyle()==null) {
				Debug.Log(this.ToString () + " cuiTextControl.getRequiredWidth() style==null");
			}
			float minWidth, maxWidth;
			getRenderStyle ().CalcMinMaxWidth (new GUIContent (Value), out minWidth, out maxWidth);
			// The minimum width is the narrowest width the style reports for `Value`, truncated to
			// an int.
			return (int)(minWidth);
		}
		
		public virtual bool
		Multiline {
			get { return true;}
		}
		
		
		/// <summary>
		/// Starts true. The `Value` setter sets it when the text actually changes, and `sendEvent`
		/// clears it.
		/// </summary>
		protected bool valueChanged = true;
		
		public virtual string
		Value {
			get {
				// A missing text object reads as an empty string.
				if (textValue != null)
					return textValue.Value;
				return string.Empty;
			}
			set {
                // Nothing happens when the new string equals the current one. Otherwise the raw
                // value is written and `onTextEditDelegate` fires with the new `Value`.
                if (textValue.Value != value) {
					valueChanged = true;
                    textValue.RawValue = value;
                    textEditEvent();
				}
			}
		}

        public virtual string 
        DrawValue
        {
            get { return Text.DomValue; }
        }
        
		private ObservableEvent< string > _onValueChange
			= new ObservableEvent< string > ();
		
		public virtual string 
        CleanValue {
			get { return Value;}
		}
		
		
		
		protected dtTextInterface textValue;
		public virtual dtTextInterface Text {
			get { return textValue; }
			set {
				if(textValue != null) {
					// The handler is unhooked first, so the outgoing text object stops refreshing
					// this control.
					textValue.OnValueChange -= valueChangedDelegate;
				}
				// `sendEvent` runs before the swap, so any pending change flag is cleared while
				// the old text is still attached.
				sendEvent ();
				textValue = value;
				updateWindowPose (true);
				// Listeners get the new text object, which may be null.
				if (onSetText != null) onSetText (textValue);
				if(textValue != null) {
					textValue.OnValueChange += valueChangedDelegate;
				}
			}
		}

		public Generics.ObservableEvent<string>
			onValueChange {
			get { return _onValueChange; }
			set { _onValueChange = value; }
		}

		public event Defines.SetDtTextDelegate onSetText;
		
		protected virtual
		void valueChangedDelegate (string val)
		{
			// Fired for every change reported by the attached text object, whether or not it came
			// through the `Value` setter.
			updateWindowPose (true);
			if (onValueChange != null)
				onValueChange.fire (val);
		}
		
		public void setText (dtTextInterface text)
		{
			Text = text;
		}
		
		
		
		public event Defines.SetDtFontDelegate onSetFont;
		
		/// <summary>
		/// Each control starts with the pool's default font. `getRenderStyle` falls back to
		/// `GUIStyle.none` only if this is set to null.
		/// </summary>
		protected dtFontInterface font = caMaterialPool.defaultFont();
		public virtual dtFontInterface Font {
			get { return font; }
			set {
				font = value;
				if (onSetFont != null) onSetFont (font);
			}
		}
		
		/// <summary>
		/// Returns the renderstyle depending on the state of the window. Mainly for buttons. Should not return null. Keep at "none" at the worst case.
		/// </summary>
		/// <returns>The render style.</returns>
		protected virtual GUIStyle getRenderStyle ()
		{
			if (Font != null)
				return Font.UnityStyle;
			else
				return GUIStyle.none;
		}
		
		/// <summary>
		/// Fired by `textEditEvent` whenever the `Value` setter changes the text.
		/// </summary>
		private ObservableEvent< cuiTextControl, string > _onTextEditDelegate = new ObservableEvent< cuiTextControl, string > ();
		public Generics.ObservableEvent<cuiTextControl, string> onTextEditDelegate {
			get { return _onTextEditDelegate; }
			set { _onTextEditDelegate = value; }
		}

		/// <summary>
		/// Fired from `released` when a press and its release land on the same anchor.
		/// </summary>
		private ObservableEvent< cuiTextControl ,int , string > _onAnchorPick = new ObservableEvent< cuiTextControl, int , string > ();
		
		protected void textEditEvent ()
		{
			if (onTextEditDelegate != null)
				onTextEditDelegate.fire (this, Value);
		}
		
		protected cuiTextControl (cuiWindow parent, string name): base(parent, name)
		{
            // Each constructor leaves a text object attached and hooks focus and show events so
            // pending changes get flushed.
            Text = dtText.makeText(null, string.Empty, string.Empty);
			onWindowFocus += textControlFocusChange;
			onWindowShowEvent += textControlShowChange;
		}
		
		protected cuiTextControl (cuiWindow parent, string val, string name): base(parent, name)
		{
            Text = dtText.makeText(null, string.Empty, string.Empty);
            // The raw value is set directly, bypassing the `Value` setter, so construction fires
            // no text-edit event.
            Text.RawValue = val;
			onWindowFocus += textControlFocusChange;
			onWindowShowEvent += textControlShowChange;
		}
		
		/// <summary>
		/// A null text argument is replaced by a fresh empty text object.
		/// </summary>
		protected cuiTextControl (cuiWindow parent, dtTextInterface text, string name): base(parent, name)
		{
			Text = text;
			if(Text == null) {
                Text = dtText.makeText(null, string.Empty, string.Empty);
			}
			onWindowFocus += textControlFocusChange;
			onWindowShowEvent += textControlShowChange;
		}
		
		protected virtual
		void textControlFocusChange (cuiWindow sender, bool focused)
		{
			// Only losing focus flushes; gaining focus does nothing.
			if (!focused) {
				sendEvent ();
			}
		}
		
		protected void textControlShowChange (cuiWindow sender, bool show)
		{
			// Both showing and hiding flush the change flag.
			sendEvent ();
		}
		
		protected void sendEvent ()
		{
			// Only clears the flag, and only while a text object is attached.
			if (valueChanged && Text != null) {
				valueChanged = false;
			}
		}
		
		
		public virtual event Defines.BasicWindowDelegate onCursorPositionChange ;
		public virtual event Defines.OnWindowShow onCursorShowChange;

		/// <summary>
		/// The base cursor members do nothing: position is always 0, writes are ignored, and the
		/// cursor is never shown.
		/// </summary>
		public virtual int CursorPosition {
			set{}
			get{return 0;}
		}
		
		public virtual Vector2i CursorScreenPosition {
			get{return new Vector2i(0,0);}
		}
		
		public virtual bool ShowCursor {
			get{return false;}
		}
		
		public event Defines.TextPickDelegate onTextPick;
		public Generics.ObservableEvent< cuiTextControl, int, string> onAnchorPick {
			get { return _onAnchorPick; }
			set { _onAnchorPick = value; }
		}
		
		/// <summary>
		/// LabelEvent that is used by all labels...
		/// </summary>
		public static event Defines.TextPickDelegate onAllAnchorPick;
		
		
		/// <summary>
		/// This index picks which mouse button `receiveMouseInput` watches.
		/// </summary>
		int detectMouseButton = 0; /// left = 0
		int DetectMouseButton {
			get {return detectMouseButton;}
			set {detectMouseButton = value;}
		}
		
		/// <summary>
		/// Normal until a press lands on an anchor, then Depressed until that button is released or
		/// reports NONE.
		/// </summary>
		private cuiButton.ButtonState State = cuiButton.ButtonState.Normal;
		
		protected override void
		receiveMouseInput (cuiMouseEvent mouseEvent)
		{
			if (State != cuiButton.ButtonState.Disabled) {
				// A press counts only inside the control, while not already depressed, and when
				// nothing else has used the event.
				if (containsScreenPos (mouseEvent.Pos)) {
					if (State != cuiButton.ButtonState.Depressed) {
						if (mouseEvent.button (DetectMouseButton) == cuiMouseEvent.MouseState.PRESS) {
                            if (!mouseEvent.Used) {
							clicked (mouseEvent);
							}
						}
					}
				}
				// A release inside the control completes the pick. A release outside cancels it.
				if (State == cuiButton.ButtonState.Depressed) {
					if ((mouseEvent.button (DetectMouseButton) == cuiMouseEvent.MouseState.RELEASE) 
                            || (mouseEvent.button(DetectMouseButton) == cuiMouseEvent.MouseState.NONE)) {
						if (containsScreenPos(mouseEvent.Pos)) {
							released(mouseEvent.Pos);
						} else {
							exit();
						}
					}
				}
			} else {
				// While disabled, presses inside the control are consumed so windows underneath
				// never see them.
				if (containsScreenPos (mouseEvent.Pos)) {
					if (mouseEvent.button (DetectMouseButton) == cuiMouseEvent.MouseState.PRESS) {
						if (!mouseEvent.Used) {
							mouseEvent.use (); // so that this blocks all mouse clicks underneath
						}
					}
				}
			}
			
			// The base handler runs on every event, whatever the state.
			base.receiveMouseInput (mouseEvent);
		}
		
		void clicked (cuiMouseEvent mouseEvent)
		{
			// Only anchor hits change state or consume the event, so a press on plain text leaves
			// the control Normal and fires nothing.
			if (doesHitAnchor (mouseEvent.Pos, out clickedAnchor)) { //test did it hit something that could be an anchor.
				State = cuiButton.ButtonState.Depressed;
				mouseEvent.use ();
			}
			
		}
		
		string clickedAnchor = string.Empty;
		
		void released (Vector2i mousePos)
		{
			// The release position maps to a character index; -1 means no character, so no events
			// and no focus change.
			int screenStringIndex = returnStringIndex (mousePos);
			if (screenStringIndex != -1) {
                string anchor;
                
                    // The anchor under the release must equal the one pressed. A press on anchor
                    // "a" released over anchor "b" fires no anchor events.
                    if (doesHitAnchor(screenStringIndex, out anchor) && clickedAnchor == anchor) {
						if (onAnchorPick != null)
							onAnchorPick.fire (this, screenStringIndex, anchor);
						if (onAllAnchorPick != null)
							onAllAnchorPick (this, screenStringIndex, anchor);
					
				}
				// An index past the end of `Value` throws here, and the empty catch skips the text
				// pick. A space character also fires no text pick.
				try {
					if (Value [screenStringIndex] != ' ') {
						if (onTextPick != null)
							onTextPick (this, screenStringIndex, Value [screenStringIndex].ToString ());
					}
				} catch {
				}
                // Any release that maps to a character gives this control focus, anchor or not.
                if (windowManager != null)
                    windowManager.setWindowFocus(this);
			}
			// `clickedAnchor` is kept here and is replaced by the next anchor press or cleared by
			// `exit`.
			State = cuiButton.ButtonState.Normal;
		}
		
		void exit ()
		{
			State = cuiButton.ButtonState.Normal;
			clickedAnchor = string.Empty;
		}
		
		
		bool doesHitAnchor (Vector2i mousePos, out string anchor)
		{
			anchor = string.Empty;
			int checkCharIndex = returnStringIndex (mousePos);
			if (checkCharIndex != -1) {
				return doesHitAnchor (checkCharIndex, out anchor);
			}
			return false;
		}
		
		bool doesHitAnchor (int index, out string anchor)
		{
			anchor = string.Empty;
			// The anchor comes from the DOM node at the index. A missing text, DOM or node gives
			// an empty anchor, which counts as no hit.
			if (Text != null) {
				if(Text.Dom != null) {
					TextDOM.TextNode node = Text.Dom.getNodeAtIndex(index);
					if(node != null) {
						anchor = node.anchor;
					}
				}
			}
            return anchor != string.Empty;
		}
		
		/// <summary>
		/// The base mapping returns 0 for every point, which resolves every click to the first
		/// character.
		/// </summary>
		protected virtual int returnStringIndex (Vector2i screenPt)
		{
			return 0;
		}

		public override
		List<cuiAttributePair> getWindowDataAttributes()
		{
			List<cuiAttributePair> base_attr = base.getWindowDataAttributes();
			
			// Local text is written as its raw string under a text attribute, and other text is
			// written as a text reference.
			if(textValue != null) {
				if(textValue.isLocal()) {
					base_attr.Add(cuiFactory.makeTextAttr(textValue.RawValue));
				}else {
                    base_attr.Add(cuiFactory.makeDTTextAttr(textValue));
				}
			}
			
			if(Font!=null) {
				base_attr.Add(cuiFactory.makeFontAttr(Font));
			}
			
			// Stored as the enum name so `Enum.Parse` below can read it back. An unknown name
			// makes that parse throw.
			base_attr.Add(cuiFactory.makeAttr("ExtendWindowToFitText",ExtendWindowToFitText.ToString()));
			
			return base_attr;
		}

		public override	void
		setWindowDataAttributes(List<cuiAttributePair> attributes)
		{
			base.setWindowDataAttributes(attributes);
			
			cuiAttributePair attr = null;
			// Attributes are applied in list order, so a later text or font key overrides an
			// earlier one.
			for(int i =0;i < attributes.Count;++i) {
				attr = attributes[i];
				switch(attr.Key) {
				case "Text":
					Value = attr.Value;
					break;
				case "Font":
					// A font string that does not parse leaves the current font unchanged.
					if(cuiFactory.parseFont(attr.Value)!=null) {
						Font = cuiFactory.parseFont(attr.Value);
					}
					break;
                case "dtText":
                    if (attr.Value != string.Empty) {
                        // The shared manager is searched for the key first, and a new text is made
                        // under that key when none exists. An empty key is ignored.
                        dtTextInterface textValue = dtManager.getDTManager().getText(attr.Value, false);
                        if (textValue == null) {
                            textValue = dtText.makeText(dtManager.getDTManager(), attr.Value, string.Empty);
                        }
                        setText(textValue);
                    }
                    break;
				case "ExtendWindowToFitText":
					ExtendWindowToFitText = (Defines.WindowDimension)System.Enum.Parse(typeof(Defines.WindowDimension),attr.Value);
					break;
				}
			}
		}
	}
}
