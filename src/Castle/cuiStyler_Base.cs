/*
 * Base for stylers, which are objects attached to one target window that recompute and write parts
 * of its layout. Setting Target detaches events and the styler registration from the old window,
 * then subscribes to the new one, applies, and registers. remove and destroy clear the target.
 * apply is the hook subclasses override, and the targetEvent handlers call it only when the cached
 * size or position changes. Serialization writes a name, a type string and key/value attributes.
 * Reading resolves the target by name or path from a given window, or else from the window
 * manager's top window.
 */
using Castle.Generics;
using UnityEngine;
using Castle.Units;
using System;
using System.Collections.Generic;
using Castle.Utilities;

namespace Castle
{
	public class cuiStyler_Base : cuiStyler, cuiStylerSerializable
	{
		protected cuiWindow target = null;
		protected cuiWindow stylerLatch = null;

		private Vector2i sizeTargetCache = new Vector2i();
		private Vector2i screenPosTargetCache = new Vector2i();
		private Vector2i posTargetCache = new Vector2i();

		protected cuiStyler_Base(){}

		protected cuiStyler_Base(cuiStyler_Base copy){

		}

		protected string name = string.Empty;

		public virtual void destroy()
		{
			this.remove();
		}

		public virtual cuiWindow Target
		{
			get { return this.target; }
			set
			{
				// Assigning the same window again is ignored, so events are not subscribed twice.
				if(value != this.target) {

					if(this.target != null){
						this.removeTargetEvents(this.target);
						this.target.removeStyler(this);
						this.target = null;
					}
					
					if(value != null) {
						this.addTargetEvents(value);
						// The field is set before autoApply so apply works on the new window; the
						// registration with the window comes last.
						this.target = value;				
						this.autoApply ();
						this.target.addStyler(this);
					}
				}
			}
		}

		public cuiWindow StylerLatch {
			get{ return Target; }
		}

		public virtual void remove(){
			this.Target = null;
		}

		protected virtual void removeTargetEvents(cuiWindow win){
			win.OnWindowManagerChange -= this.HandleWinOnWindowManagerChange;
		}

		protected virtual void addTargetEvents(cuiWindow win){
			win.OnWindowManagerChange += this.HandleWinOnWindowManagerChange;
		}

		protected virtual void HandleWinOnWindowManagerChange(cuiManagedObject sender){
			autoApply();
		}

		protected virtual void targetEventSize(cuiWindow sender)
		{
			// The cache skips apply when the size equals the last one seen. The cache starts as a
			// default-constructed vector, so a first event with that exact size is skipped too.
			if(sender.Size == this.sizeTargetCache) {
				return;
			} else {
				this.sizeTargetCache = sender.Size;
			}
			this.apply();
		}

		protected virtual void targetEventScreenPos(cuiWindow sender)
		{
			if(sender.ScreenPos == this.screenPosTargetCache) {
				return;
			} else {
				this.screenPosTargetCache = sender.ScreenPos;
			}
			this.apply();
		}

		protected void targetEventPos(cuiWindow sender){
			if(sender.Pos == this.posTargetCache) {
				return;
			} else {
				this.posTargetCache = sender.Pos;
			}
			if(Target != null)
				DebugLight.log(this.GetType().ToString() + " targetEventPos " + Target.getPathToParent());
			this.apply();
		}

		protected virtual void autoApply(){
			apply();
		}

		/// <summary>
		/// Re-entry guard that subclasses set while they apply their own computed result.
		/// </summary>
		protected bool preventFallacy = false;

		public virtual void apply(){
			if(Target != null)
				DebugLight.log(this.GetType().ToString() + " apply to target " + Target.getPathToParent());
		}

		public virtual cuiWindowDataType calcAppliedWindowData(cuiWindow ancestorOfTarget)
		{
			if(Target != null) {
				// Returns data only when ancestorOfTarget is the target itself or one of its
				// ancestors; otherwise it throws.
				if(this.Target.isDescendantOf(ancestorOfTarget) || this.Target == ancestorOfTarget) {
					return ancestorOfTarget.getWindowData();
				} else {
					throw new Exception("cuiStyler_Base.calcAppliedWindowData: ancestorOfTarget is NOT ancestor of Target Window");
				}
			}else {
				throw new Exception("cuiStyler_Base.calcAppliedWindowData: Target == NULL");
			}
		}

		//Naming:
		
		public string Name
		{
			get{ return this.name; }
			set{ this.name = value; }
		}

		//Copiable:
		public virtual cuiStyler copy(){
			return new cuiStyler_Base(this);
		}

		//Serializeable:
		public virtual Type getUnityType() {
			return this.GetType();
		}
		public cuiStylerDataType getSerialData()
		{
			cuiStylerDataType selfStyler = new cuiStylerDataType();
			selfStyler.name = Name;
			string prae = "Castle.";
			selfStyler.type = this.getUnityType().ToString().TrimStart(prae.ToCharArray());
			selfStyler.attributes = this.getSerialAttributes();
			return selfStyler;
		}

		/// <summary>
		/// Names and paths in the merged data are resolved relative to the current target.
		/// </summary>
		public void mergeSerialData(cuiStylerDataType wdt){
			this.setSerialAttributes(wdt.attributes, Target);
		}

		public virtual List<cuiAttributePair> getSerialAttributes(){
			List<cuiAttributePair> retList = new List<cuiAttributePair> ();
			if (this.Target != null) {
				retList.Add(new cuiAttributePair("Target", "."));
			}
			return retList;
		}

		public virtual void setSerialAttributes(List<cuiAttributePair> attrList, cuiWindow relativeTo = null)
		{
			for(int i = 0;i < attrList.Count; i++) {
				switch (attrList[i].Key) {
				// TargetPath resolves a path and Target resolves a name, each from relativeTo or
				// else the manager's top window. When neither is available, the target is left
				// unchanged.
				case "TargetPath":
					if(relativeTo != null){
						Target = relativeTo.getWindowByPath(attrList[i].Value, false, false);
					} else {
						if (cuiWindowManager_Unity.get () != null && cuiWindowManager_Unity.get ().getTopWindow () != null) {
							Target = cuiWindowManager_Unity.get ().getTopWindow ().getWindowByPath (attrList [i].Value, false, false);
						}
					}
					break;
				case "Target":
					if (relativeTo != null) {
						Target = relativeTo.getWindowByName (attrList [i].Value);
					} else {
						if (cuiWindowManager_Unity.get () != null && cuiWindowManager_Unity.get ().getTopWindow () != null) {
							Target = cuiWindowManager_Unity.get ().getTopWindow ().getWindowByName (attrList [i].Value);
						}
					}
					break;
				}
			}
		}
	}
}
