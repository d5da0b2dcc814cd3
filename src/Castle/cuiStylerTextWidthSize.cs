/*
 * Sizes a target window's width to fit the text of a source text control and keeps the region's
 * height. apply runs calculateSize on the target's current region and applies the result only when
 * it reports a change. The preventFallacy flag blocks re-entry while that result is applied. The
 * width can be clamped to an absolute pixel range or to a range relative to the parent; the mode
 * is whichever of Range or RelativeRange was set last. Size, show, text-edit and required-height
 * events from the source each call apply.
 */
using System;
using System.Collections.Generic;
using Castle.Units;
using Castle.Utilities;

namespace Castle {
	public class cuiStylerTextWidthSize : cuiStyler_TextControl, cuiWindowRegionStyler, cuiWindowPositionStyler, cuiWindowSizeStyler {

		/// <summary>
		/// Mode flag: false uses range and true uses relativeRange. Each setter switches the flag
		/// and reapplies immediately.
		/// </summary>
		private bool useRelativeRange = false;
		private Vector2i range = new Vector2i(0,0);
		private Vector2f relativeRange = new Vector2f(0,0);

		public cuiStylerTextWidthSize() : base() {  }
		public cuiStylerTextWidthSize(cuiStylerTextWidthSize copy) : base(copy) {  }

		public Vector2i Range
		{
			get{ return this.range; }
			set
			{
				this.range = value;
				this.useRelativeRange = false;
				this.apply();
			}
		}

		public Vector2f RelativeRange
		{
			get{ return this.relativeRange; }
			set
			{
				this.relativeRange = value;
				this.useRelativeRange = true;
				this.apply();
			}
		}

		public bool calculateRegion(cuiWindow window, WindowRegion region, out WindowRegion newRegion)
		{
			newRegion = new WindowRegion(region);
			return this.calculateSize(window, region, out newRegion);
		}

		/// <summary>
		/// This styler only resizes, so the position is always returned unchanged with false.
		/// </summary>
		public bool calculatePosition(cuiWindow window, WindowRegion region, out WindowRegion newRegion)
		{
			newRegion = new WindowRegion(region);
			return false;
		}

		public bool calculateSize(cuiWindow window, WindowRegion region, out WindowRegion newRegion)
		{
			newRegion = new WindowRegion(region);

			// Without a source, a parent or a window manager, no size can be computed and the
			// region stays as it was.
			if(this.SourceText == null || window.Parent == null || window.WindowManager == null){
				return false;
			}

			// A pixel range of (0,0) means no clamping: the width is the text's required width
			// plus the offset.
			if(this.useRelativeRange == false && this.range.min == 0 && this.range.max == 0)
			{
				newRegion.Size = new Vector2i(this.SourceText.getRequiredWidth(), region.Size.y) + this.AppliableOffset;
				if(newRegion.Size != region.Size){
					newRegion.calculateSizeFromWindow(window, cuiWindow.Coordinates.Local);
					return true;
				}
				return false;
			}
			else if (this.useRelativeRange == true && this.relativeRange.min == 0.0f && this.relativeRange.max == 0.0f)
			{
				// Relative mode with a zero range turns the width into a fraction of the parent's
				// width, so a zero parent width returns false instead of dividing. Example:
				// required width 90, offset x 10 and parent width 400 give a relative width of
				// 0.25.
				Vector2i pSize = window.Parent.Size;
				if(pSize.x != 0){
					int minwidth = this.SourceText.getRequiredWidth() + this.AppliableOffset.x;
					newRegion.RelativeSize = new Vector2f((float)minwidth / (float)window.Parent.Size.x, region.RelativeSize.y) + this.RelativeOffset;
					if(newRegion.RelativeSize != region.RelativeSize){
						newRegion.calculateSizeFromWindow(window, cuiWindow.Coordinates.LocalRelative);
					}
					if(window.Name == "UserRole")
						UnityEngine.Debug.Log("UserRole: size: " + newRegion.Size + " old: " + region.Size + " old.relateSize: " + region.RelativeSize + "");
					return true;
				}
				return false;
			}

			if(this.useRelativeRange == false)
			{
				// The required width is clamped to [min, max]. For example, range (100,200) turns
				// a text width of 250 into 200 and a width of 60 into 100. The offset is added
				// after clamping, so the final width can go past max.
				int minwidth = this.SourceText.getRequiredWidth();
				if(this.range.min <= minwidth && minwidth <= this.range.max) {
					//NOOP: Do nothing.
				} else {
					if(this.range.min > minwidth) {
						minwidth = this.range.min;
					} else if(this.range.max < minwidth) {
						minwidth = this.range.max;	
					}	
				}
				newRegion.Size = new Vector2i(minwidth, region.Size.y) + this.AppliableOffset;
				if(newRegion.Size != region.Size){
					newRegion.calculateSizeFromWindow(window, cuiWindow.Coordinates.Local);
					return true;
				}
			}
			else
			{
				//Obey Ranges of otherSize:.
				//Obey others size!
				newRegion.Size = new Vector2i(this.SourceText.getRequiredWidth(), region.Size.y) + this.AppliableOffset;

				// Relative range: the size is first fitted to the text in pixels, then converted
				// to parent-relative units, and the relative x is clamped.
				if(newRegion.Size != region.Size)
				{
					//Coordiante : local.
					newRegion.calculateSizeFromWindow(window, cuiWindow.Coordinates.Local);
					// Switches the region to parent-relative size coordinates after the relative
					// size has been computed from local pixels.
					newRegion.SizeCoordinates = cuiWindow.Coordinates.LocalRelative;
				}

				// Only x is clamped and the old relative height is kept. Example: relativeRange
				// (0.2,0.5) with a computed 0.6 gives 0.5.
				if(this.relativeRange.min > newRegion.RelativeSize.x){
						newRegion.RelativeSize =  new Vector2f(this.relativeRange.min, region.RelativeSize.y);
				} else if(this.relativeRange.max < newRegion.RelativeSize.x) {
						newRegion.RelativeSize =  new Vector2f(this.relativeRange.max, region.RelativeSize.y);
				}

				if(newRegion.RelativeSize != region.RelativeSize)
				{
					newRegion.calculateSizeFromWindow(window, cuiWindow.Coordinates.LocalRelative);
					return true;
				}

			}

			return false;
		}

		public override void apply(){
			if(this.preventFallacy == false
				&& this.Target != null
				&& this.SourceText != null
				&& this.Target.WindowManager != null){
				// Set before the new region is applied, so events raised by the resize that route
				// back into apply do nothing.
				this.preventFallacy = true;
				WindowRegion newReg;
				if(this.calculateSize(this.Target, this.Target.WindowRegion, out newReg))
					newReg.applyToWindow(this.Target);
				this.preventFallacy = false;
			}
		}

		public override cuiStyler copy(){
			return new cuiStylerTextWidthSize(this);
		}

		protected override void removeSourceEvents(cuiTextControl source) {
			source.OnSizeEvent -= this.onSizeEvent;
			source.onTextEditDelegate -= this.onTextEdit;
			source.onWindowShowEvent -= this.onShowEvent;
			source.onRequiredHeightUpdate -= this.onReqHeithEvent;
			base.removeSourceEvents(source);
		}

		protected override void addSourceEvents(cuiTextControl source) {
			source.OnSizeEvent += this.onSizeEvent;
			source.onTextEditDelegate += this.onTextEdit;
			source.onWindowShowEvent += this.onShowEvent;
			source.onRequiredHeightUpdate += this.onReqHeithEvent;
			base.addSourceEvents(source);
		}

		/// <summary>
		/// No target events are subscribed, so window-manager changes on the target do not reach
		/// apply through the base handler.
		/// </summary>
		protected override void removeTargetEvents(cuiWindow win) {
		}
		
		protected override void addTargetEvents(cuiWindow win) {
		}
		
		protected void onSizeEvent(cuiWindow sender)
		{
			apply();
		}

		protected void onReqHeithEvent(cuiWindow sender){
			apply();
		}
		
		protected void onShowEvent(cuiWindow sender, bool show)
		{
			if(show == true){
				apply();
			}
		}

		protected void onSetText(dtTextInterface text){
			apply();
		}

		protected void onSetText(string val){
			apply();
		}

		protected void onSetFont(dtFontInterface font){
			apply();
		}

		protected void onTextEdit(cuiTextControl sender, string newValue)
		{
			apply();
		}

		//Serializable:
		public override List<cuiAttributePair> getSerialAttributes() {
			List<cuiAttributePair> retList = base.getSerialAttributes();
			// Only the active mode's range is written, so loading restores the same mode.
			if(this.useRelativeRange == false){
				retList.Add(cuiFactory.makeAttr("Range", this.Range));
			} else {
				retList.Add(cuiFactory.makeAttr("RelativeRange", this.RelativeRange));
			}
			return retList;
		}
		
		public override void setSerialAttributes(List<cuiAttributePair> attrList, cuiWindow relativeTo = null) {
			base.setSerialAttributes(attrList, relativeTo);
			foreach (cuiAttributePair attr in attrList) {
				switch (attr.Key) {
				// Assigning Range or RelativeRange also switches the mode and calls apply, so each
				// parsed attribute takes effect at once.
				case "Range"://x,y
					this.Range = cuiFactory.parseVector2i(attr.Value);
					break;
				case "RelativeRange"://x,y
					this.RelativeRange = cuiFactory.parseVector2f(attr.Value);
					break;
				}
			}
		}
	}
}
