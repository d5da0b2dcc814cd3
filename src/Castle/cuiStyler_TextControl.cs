/*
 * Limits the source of a sourced styler to a text control and adds an offset that subclasses add
 * to their computed sizes. Source forwards to SourceText, which moves event subscriptions between
 * controls and reapplies. Setting a text control as Target also makes it the source when none is
 * set. The offset is either absolute pixels or a fraction, chosen by whichever setter ran last.
 */
using System;
using Castle.Units;
using UnityEngine;
using System.Collections.Generic;

namespace Castle {
	public class cuiStyler_TextControl : cuiStyler_Sourced {

		private cuiTextControl sourceTextControl = null;
		public cuiTextControl SourceText
		{
			get { return this.sourceTextControl; }
			set {
				if(value != this.sourceTextControl) {

					if(this.sourceTextControl != null){
						// Both the base and the text-control overloads of the event hooks are
						// called, because the base Source setter is bypassed here.
						base.removeSourceEvents(this.sourceTextControl);
						this.removeSourceEvents(this.sourceTextControl);
						this.sourceTextControl = null;
					}
					
					if(value != null) {
						base.addSourceEvents(value);
						this.addSourceEvents(value);
						this.sourceTextControl = value;
						this.autoApply ();
					}
				}
			}
		}

		protected cuiStyler_TextControl () { }

		protected cuiStyler_TextControl (cuiStyler_TextControl copy) : base(copy) { }

		public override cuiWindow Source {
			get {
				return SourceText;
			}
			set {
				// A window that is not a text control is ignored, so the source stays as it was
				// rather than being cleared.
				if (value == null || value is cuiTextControl) {
					this.SourceText = (cuiTextControl)value;
				}
			}
		}

		public override cuiWindow Target {
			set {
				if (value is cuiTextControl && this.SourceText == null) {
					this.SourceText = (cuiTextControl)value;
				}
				base.Target = value;
			}
		}



		private bool useRelativeOffset = false;
		private Vector2i offset = new Vector2i(0,0);
		private Vector2f relativeOffset = new Vector2f(0,0);
		
		public Vector2i Offset
		{
			get{ return offset; }
			set
			{
				this.offset = value;
				this.useRelativeOffset = false;
				apply();
			}
		}
		
		public Vector2f RelativeOffset
		{
			get{ return this.relativeOffset; }
			set
			{
				this.relativeOffset = value;
				this.useRelativeOffset = true;
				apply();
			}
		}
		
		protected Vector2i AppliableOffset
		{
			get{
				if(this.useRelativeOffset == true){
					if(Target != null && this.SourceText != null){
						// Relative x scales the target's width and relative y scales the text's
						// required height. Example: a target width of 200 with (0.1,0.5) and a
						// required height of 40 give (20,20).
						return new Vector2i(Target.Size.x * this.relativeOffset.x, this.SourceText.getRequiredHeight() * this.relativeOffset.y);
					} else {
						Debug.Log("Application Offset is null");
						return new Vector2i(0,0);
					}
				}
				return this.offset;
			}
		}

		protected virtual void removeSourceEvents(cuiTextControl source){
			base.removeSourceEvents(source);
		}

		protected virtual void addSourceEvents(cuiTextControl source){
			base.addSourceEvents(source);
		}


		//Serializable:
		public override List<cuiAttributePair> getSerialAttributes() {
			List<cuiAttributePair> retList = base.getSerialAttributes();
			// Only the active kind of offset is saved, so loading restores the same mode.
			if(this.useRelativeOffset == false){
				retList.Add(cuiFactory.makeAttr("Offset", this.Offset));
			} else {
				retList.Add(cuiFactory.makeAttr("RelativeOffset", this.RelativeOffset));
			}

			return retList;
		}
		
		public override void setSerialAttributes(List<cuiAttributePair> attrList, cuiWindow relativeTo = null) {
			base.setSerialAttributes(attrList, relativeTo);
			foreach (cuiAttributePair attr in attrList) {
				switch (attr.Key) {
				case "Offset"://x,y
					this.Offset = cuiFactory.parseVector2i(attr.Value);
					break;
				case "RelativeOffset"://x,y
					this.RelativeOffset = cuiFactory.parseVector2f(attr.Value);
					break;
				}
			}
		}
	}
}
