/*
 * Adds a source window, whose changes a styler reacts to while it writes to its target. The source
 * can be set directly, or by name or path from serialized data. When the window cannot be found
 * yet, searchForSource retries whenever the target's window manager changes. With
 * SearchSourcePath_UntilFound set and a path known, it also retries on each next-frame update of
 * that manager until the path resolves. Subclasses hook source events through addSourceEvents and
 * removeSourceEvents.
 */
using System.Collections.Generic;
using Castle.Generics;
using Castle.Utilities;

namespace Castle {
	public class cuiStyler_Sourced : cuiStyler_Base {
		/// <summary>
		/// When true, an unresolved source path is retried every frame and not only when the window
		/// manager changes.
		/// </summary>
		public bool SearchSourcePath_UntilFound;

		private cuiWindow source = null;
		
		private bool firstSearch = true;
		private bool secondSearch = true;
		private string sourcePath = string.Empty;
		private string sourceName = string.Empty;

		protected cuiStyler_Sourced () { }

		protected cuiStyler_Sourced (cuiStyler_Sourced copy) : base(copy) { }

		public override void destroy ()
		{
			if (this.Target != null && this.Target.WindowManager != null) { 
				this.Target.WindowManager.OnNextFrameUpdate -= this.searchForSource; 
			}
			base.destroy ();
		}

		public virtual cuiWindow Source {
			get { return this.source; }
			set {
				if (value != this.source) {
					
					if (this.Source != null) {
						this.removeSourceEvents (this.source);
						this.Source.removeStyler (this);
						this.source = null;
					}

					if (value != null) {
						this.addSourceEvents (value);
						this.source = value;
						this.sourcePath = string.Empty;
						this.firstSearch = true;

						if (this.Target != null) {
							// The path from target to source is stored so the link can be
							// serialized and found again later.
							this.sourcePath = this.Target.getPathToAnyRelative (this.source);
						}
						// Clearing the name makes the stored path the lookup that searchForSource
						// uses.
						this.sourceName = string.Empty;

						autoApply ();
					}
				}
			}
		}

		public override void remove ()
		{
			this.Source = null;
			base.remove ();
		}

		protected virtual void removeSourceEvents (cuiWindow win) {

		}
		
		protected virtual void addSourceEvents (cuiWindow win) {

		}

		public override cuiStyler copy () {
			return new cuiStyler_Sourced(this);
		}

		protected override void HandleWinOnWindowManagerChange (cuiManagedObject sender)
		{
			searchForSource ();
			
			base.HandleWinOnWindowManagerChange (sender);
		}

		protected void searchForSource ()
		{
			// A stored name takes precedence over a stored path, and nothing is searched once a
			// source is set.
			if (Target != null && Target.WindowManager != null && this.Source == null) {
				if (this.sourceName != string.Empty)
					findSourceWindow_ByName (this.sourceName);
				else if (this.sourcePath != string.Empty) {
					findSourceWindow_ByPath (this.sourcePath);
				}
			}
			if (Target != null && Target.WindowManager != null && this.Source == null && sourcePath != string.Empty && SearchSourcePath_UntilFound) {
				// Removing before adding keeps a single subscription, however often this runs.
				Target.WindowManager.OnNextFrameUpdate -= this.searchForSource;
				Target.WindowManager.OnNextFrameUpdate += this.searchForSource;
			}

		}

		private void findSourceWindow_ByName (string name)
		{
			sourceName = name;
			if (Target != null) {
				Source = Target.getWindowByName (sourceName);
			} else if (cuiWindowManager_Unity.get () != null && cuiWindowManager_Unity.get ().getTopWindow() != null) {
				Source = cuiWindowManager_Unity.get ().getTopWindow().getWindowByName (sourceName);
			}
		}
		
		private void findSourceWindow_ByPath (string path)
		{
			sourcePath = path;
			cuiWindow tmpSource = null;
			if (Target != null) {
				tmpSource = Target.getWindowByPath (sourcePath, false, true);
			} else if (cuiWindowManager_Unity.get () != null && cuiWindowManager_Unity.get ().getTopWindow() != null) {
				tmpSource = cuiWindowManager_Unity.get ().getTopWindow().getWindowByPath (sourcePath, false, false);
			}
			// A failed path lookup leaves the current source in place.
			if (tmpSource != null) {
				Source = tmpSource;
			}
		}

		//----------------------------------------------------

		public override List<cuiAttributePair> getSerialAttributes(){
			List<cuiAttributePair> retList = base.getSerialAttributes();
			// A live source is saved as a path recomputed from the target. Otherwise the stored
			// path is saved, then the stored name.
			if(Target != null && Source != null){
				retList.Add(new cuiAttributePair("SourcePath", Target.getPathToAnyRelative(Source)));
			} else if (sourcePath != string.Empty){
				retList.Add(new cuiAttributePair("SourcePath", sourcePath));
			}else if (sourceName != string.Empty){
				retList.Add(new cuiAttributePair("Source", sourceName));
			}
			retList.Add(new cuiAttributePair("SearchSourcePath_UntilFound", this.SearchSourcePath_UntilFound.ToString()));
			return retList;
		}
		
		public override void setSerialAttributes(List<cuiAttributePair> attrList, cuiWindow relativeTo = null) {
			base.setSerialAttributes(attrList, relativeTo);
			foreach (cuiAttributePair attr in attrList) {
				switch (attr.Key) {
				case "SourcePath":
					this.findSourceWindow_ByPath(attr.Value);
					break;
				case "Source":
					this.findSourceWindow_ByName(attr.Value);
					break;
				case "SearchSourcePath_UntilFound":
					this.SearchSourcePath_UntilFound = bool.Parse(attr.Value);
					break;
				}
			}
		}
	}
}
