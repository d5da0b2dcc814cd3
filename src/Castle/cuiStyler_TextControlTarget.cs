/*
 * Mirrors the text-control styler with the roles swapped: the target must be a text control.
 * Setting a text control as Source also makes it the target when none is set. TargetText moves
 * event subscriptions and the styler registration between controls and reapplies.
 */
using System;
using Castle.Units;
using System.Collections.Generic;

namespace Castle {
	public class cuiStyler_TextControlTarget : cuiStyler_Sourced {

		private cuiTextControl targetTextControl = null;
		public cuiTextControl TargetText
		{
			get { return this.targetTextControl; }
			set {
				if(value != this.targetTextControl) {
					
					if(this.targetTextControl != null){
						// Both the base and the text-control hooks are called, because the base
						// Target setter is bypassed.
						base.removeTargetEvents(this.targetTextControl);
						this.removeTargetEvents(this.targetTextControl);
						this.targetTextControl.removeStyler(this);
						this.targetTextControl = null;
					}
					this.targetTextControl = value;
					if(value != null) {
						base.addTargetEvents(value);
						this.addTargetEvents(value);
						this.targetTextControl = value;
						this.targetTextControl.addStyler(this);
						this.autoApply ();
					}
				}
			}
		}

		protected cuiStyler_TextControlTarget () { }

		protected cuiStyler_TextControlTarget (cuiStyler_TextControlTarget copy) : base(copy) { }
		
		public override cuiWindow Target {
			get {
				return TargetText;
			}
			set {
				// Windows that are not text controls, including null, are ignored, so assigning
				// null through Target does not clear the target.
				if (value is cuiTextControl) {
					this.TargetText = (cuiTextControl)value;
				}
			}
		}

		public override cuiWindow Source {
			set {
				if (value is cuiTextControl && this.TargetText == null) {
					this.TargetText = (cuiTextControl)value;
				}
				base.Source = value;
			}
		}

		protected virtual void removeTargetEvents(cuiTextControl target){
			base.removeTargetEvents(target);
		}
		
		protected virtual void addTargetEvents(cuiTextControl target){
			base.addTargetEvents(target);
		}

		//Serializable:
		public override List<cuiAttributePair> getSerialAttributes() {
			return base.getSerialAttributes();
		}
		
		public override void setSerialAttributes(List<cuiAttributePair> attrList, cuiWindow relativeTo = null) {
			base.setSerialAttributes(attrList, relativeTo);
		}
	}
}
