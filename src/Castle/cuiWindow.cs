using System;
using System.Collections.Generic;
using Castle.Units;
using UnityEngine;

namespace Castle {
	/// <summary>
	/// A window of the tree: position and size in pixels or relative to the parent (the viewport for the
	/// top window), shown state, focus, stylers, and the draw/update/input passes the manager runs.
	/// Children are drawn after (over) their parent, later children over earlier ones.
	/// </summary>
	public class cuiWindow : cuiManagedObject {
		public enum Coordinates { Local, LocalRelative }

		protected cuiWindow parent = null;
		protected List<cuiWindow> children = new List<cuiWindow>();
		protected List<cuiStyler> stylers = new List<cuiStyler>();
		protected string name = string.Empty;
		protected WindowRegion region = new WindowRegion();

		private Vector2i lastSize = new Vector2i(0, 0);
		private Vector2i lastPos = new Vector2i(0, 0);
		private bool show = true;
		private bool debugBorder = false;
		private bool destroyed = false;

		public event Defines.OnWindowShow onWindowFocus;
		public event Defines.OnWindowShow onWindowShowEvent;
		public event Defines.BasicWindowDelegate OnSizeEvent;
		public event Defines.OnWindowUpdate OnUpdateEvent;
		public event Defines.MouseEventDelegate OnMouseEvent;
		public event Defines.KeyEventDelegate OnKeyEvent;

		protected cuiWindow(cuiWindow parent, string name) {
			this.name = name ?? string.Empty;
			Parent = parent;
		}

		public static cuiWindow makeWindow(cuiWindow parent) {
			return new cuiWindow(parent, string.Empty);
		}

		#region lifetime

		/// <summary>
		/// Destroys the children, then this window: its stylers go, it loses the focus and leaves its parent.
		/// </summary>
		public void destroy() {
			if (destroyed) return;
			foreach (cuiWindow c in children.ToArray()) c.destroy();
			destroyThis();
		}

		protected virtual void destroyThis() {
			foreach (cuiStyler s in stylers.ToArray()) s.destroy();
			stylers.Clear();
			if (windowManager != null) {
				if (windowManager.FocusedWindow == this) windowManager.setWindowFocus(null);
				windowManager.notifyWindowOrderChange();
			}
			if (parent != null) parent.children.Remove(this);
			parent = null;
			destroyed = true;
		}

		#endregion

		#region tree

		public cuiWindow Parent {
			get { return parent; }
			set {
				if (value == parent || value == this) return;
				if (windowManager != null) windowManager.notifyWindowOrderChange();
				if (parent != null) parent.children.Remove(this);
				parent = value;
				if (parent != null) {
					parent.children.Add(this);
					WindowManager = parent.WindowManager;
				} else {
					WindowManager = null;
				}
				if (windowManager != null) windowManager.notifyWindowOrderChange();
				updateWindowPose(true);
			}
		}

		/// <summary>
		/// Passes the manager down the tree; each window raises OnWindowManagerChange.
		/// </summary>
		public override cuiWindowManager WindowManager {
			get { return windowManager; }
			set {
				if (value == windowManager) return;
				if (windowManager != null && windowManager.FocusedWindow == this) windowManager.setWindowFocus(null);
				windowManager = value;
				foreach (cuiWindow c in children.ToArray()) c.WindowManager = value;
				distributeWindowManagerChange();
				if (windowManager != null) {
					windowManager.notifyWindowOrderChange();
					updateWindowPose(false);
				}
			}
		}

		public string Name {
			get { return name; }
			set { name = value ?? string.Empty; }
		}

		public cuiWindow getRoot() {
			cuiWindow w = this;
			while (w.parent != null) w = w.parent;
			return w;
		}

		public bool isDescendantOf(cuiWindow window) {
			for (cuiWindow p = parent; p != null; p = p.parent) {
				if (p == window) return true;
			}
			return false;
		}

		/// <summary>
		/// "." is this window; otherwise this window or the first descendant of that name, or null.
		/// </summary>
		public cuiWindow getWindowByName(string name) {
			if (name == "." || this.name == name) return this;
			foreach (cuiWindow c in children) {
				cuiWindow w = c.getWindowByName(name);
				if (w != null) return w;
			}
			return null;
		}

		/// <summary>
		/// Absolute path of this window: "/Top/Panel/Label".
		/// </summary>
		public string getPathToParent() {
			return (parent != null ? parent.getPathToParent() : string.Empty) + "/" + name;
		}

		/// <summary>
		/// Path from this window to another: "." for itself, ".." for a parent, names for children,
		/// e.g. "../Title"; the absolute path when they share no ancestor.
		/// </summary>
		public string getPathToAnyRelative(cuiWindow other) {
			if (other == this) return ".";
			List<cuiWindow> up = new List<cuiWindow>();
			for (cuiWindow w = this; w != null; w = w.parent) up.Add(w);
			List<string> down = new List<string>();
			for (cuiWindow w = other; w != null; w = w.parent) {
				int i = up.IndexOf(w);
				if (i >= 0) {
					List<string> path = new List<string>();
					for (int k = 0; k < i; k++) path.Add("..");
					down.Reverse();
					path.AddRange(down);
					return path.Count == 0 ? "." : string.Join("/", path.ToArray());
				}
				down.Add(w.name);
			}
			return other.getPathToParent();
		}

		/// <summary>
		/// Follows a path made by getPathToAnyRelative or getPathToParent (a leading "/" starts at the root).
		/// fromRoot reads a relative path from the root; searchByName falls back to the last name
		/// anywhere under the root when the path does not lead to a window.
		/// </summary>
		public cuiWindow getWindowByPath(string path, bool fromRoot, bool searchByName) {
			if (string.IsNullOrEmpty(path)) return null;
			cuiWindow w = fromRoot ? getRoot() : this;
			string[] parts = path.Split(new char[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
			int start = 0;
			if (path.StartsWith("/")) {
				w = getRoot();
				if (parts.Length > 0 && parts[0] == w.name) start = 1;
				else w = null;
			}
			for (int i = start; i < parts.Length && w != null; i++) {
				if (parts[i] == ".") continue;
				if (parts[i] == "..") {
					w = w.parent;
					continue;
				}
				cuiWindow next = null;
				foreach (cuiWindow c in w.children) {
					if (c.name == parts[i]) {
						next = c;
						break;
					}
				}
				w = next;
			}
			if (w == null && searchByName && parts.Length > 0) w = getRoot().getWindowByName(parts[parts.Length - 1]);
			return w;
		}

		/// <summary>
		/// The deepest shown window under the point, later (upper) children first; null when none.
		/// </summary>
		public cuiWindow getWindowByFocus(Vector2i screenPos) {
			if (!show) return null;
			for (int i = children.Count - 1; i >= 0; i--) {
				cuiWindow w = children[i].getWindowByFocus(screenPos);
				if (w != null) return w;
			}
			return containsScreenPos(screenPos) ? this : null;
		}

		#endregion

		#region region

		public Vector2i Pos {
			get { return region.Pos; }
			set {
				region.Pos = value;
				region.PosCoordinates = Coordinates.Local;
				updateWindowPose(true);
			}
		}

		public Vector2i Size {
			get { return region.Size; }
			set {
				region.Size = value;
				region.SizeCoordinates = Coordinates.Local;
				updateWindowPose(true);
			}
		}

		public Vector2f RelativePos {
			get { return region.RelativePos; }
			set {
				region.RelativePos = value;
				region.PosCoordinates = Coordinates.LocalRelative;
				updateWindowPose(true);
			}
		}

		public Vector2f RelativeSize {
			get { return region.RelativeSize; }
			set {
				region.RelativeSize = value;
				region.SizeCoordinates = Coordinates.LocalRelative;
				updateWindowPose(true);
			}
		}

		public bool UseRelativePos {
			get { return region.PosCoordinates == Coordinates.LocalRelative; }
			set {
				region.PosCoordinates = value ? Coordinates.LocalRelative : Coordinates.Local;
				updateWindowPose(true);
			}
		}

		public bool UseRelativeSize {
			get { return region.SizeCoordinates == Coordinates.LocalRelative; }
			set {
				region.SizeCoordinates = value ? Coordinates.LocalRelative : Coordinates.Local;
				updateWindowPose(true);
			}
		}

		public Coordinates SizeCoordinates {
			get { return region.SizeCoordinates; }
		}

		/// <summary>
		/// A copy of the region; styler results come back through WindowRegion.applyToWindow.
		/// </summary>
		public WindowRegion WindowRegion {
			get { return new WindowRegion(region); }
		}

		internal void setWindowRegion(WindowRegion newRegion) {
			region = new WindowRegion(newRegion);
			updateWindowPose(true);
		}

		public Vector2i ScreenPos {
			get { return getScreenPos(); }
		}

		public Vector2i getScreenPos() {
			return parent != null ? parent.getScreenPos() + region.Pos : region.Pos;
		}

		public virtual bool containsScreenPos(Vector2i point) {
			Vector2i s = getScreenPos();
			return point.x >= s.x && point.y >= s.y && point.x < s.x + region.Size.x && point.y < s.y + region.Size.y;
		}

		/// <summary>
		/// Recomputes size and position (relative values against the current reference, then the
		/// stylers), then the children when asked or when this window changed; raises OnSizeEvent.
		/// </summary>
		public virtual void updateWindowPose(bool updateChildren) {
			if (destroyed) return;
			bool sizeChanged = updateWindowSize();
			bool posChanged = updateWindowPosition();
			if (updateChildren || sizeChanged || posChanged) {
				foreach (cuiWindow c in children.ToArray()) c.updateWindowPose(true);
			}
			if (sizeChanged && OnSizeEvent != null) OnSizeEvent(this);
		}

		protected virtual bool updateWindowSize() {
			region.calculateSizeFromWindow(this, region.SizeCoordinates);
			foreach (cuiStyler s in stylers.ToArray()) {
				cuiWindowSizeStyler sizeStyler = s as cuiWindowSizeStyler;
				WindowRegion newRegion;
				if (sizeStyler != null && sizeStyler.calculateSize(this, region, out newRegion)) region = newRegion;
			}
			bool changed = region.Size != lastSize;
			lastSize = region.Size;
			return changed;
		}

		protected virtual bool updateWindowPosition() {
			region.calculatePosFromWindow(this, region.PosCoordinates);
			foreach (cuiStyler s in stylers.ToArray()) {
				cuiWindowPositionStyler posStyler = s as cuiWindowPositionStyler;
				WindowRegion newRegion;
				if (posStyler != null && posStyler.calculatePosition(this, region, out newRegion)) region = newRegion;
			}
			bool changed = region.Pos != lastPos;
			lastPos = region.Pos;
			return changed;
		}

		#endregion

		#region show and focus

		public bool Show {
			get { return show; }
			set {
				if (show != value) {
					show = value;
					distribute_onWindowShow();
				}
			}
		}

		/// <summary>
		/// Shown on screen: this window and all its ancestors are shown.
		/// </summary>
		public bool WindowShow {
			get { return show && (parent == null || parent.WindowShow); }
		}

		private void distribute_onWindowShow() {
			if (onWindowShowEvent != null) onWindowShowEvent(this, WindowShow);
			foreach (cuiWindow c in children.ToArray()) {
				if (c.show) c.distribute_onWindowShow();
			}
		}

		public bool DebugBorder {
			get { return debugBorder; }
			set { debugBorder = value; }
		}

		public bool Focused {
			get { return windowManager != null && windowManager.FocusedWindow == this; }
		}

		/// <summary>
		/// Called by the manager on the window losing and the window taking the focus.
		/// </summary>
		public void distribute_onWindowFocus() {
			if (onWindowFocus != null) onWindowFocus(this, Focused);
		}

		#endregion

		#region passes

		public virtual void draw() {
			if (!show || destroyed) return;
			drawThis();
			foreach (cuiWindow c in children.ToArray()) c.draw();
		}

		protected virtual void drawThis() {
			if (debugBorder) {
				Vector2i s = getScreenPos();
				GUI.Box(new Rect(s.x, s.y, region.Size.x, region.Size.y), string.Empty);
			}
		}

		public virtual void update() {
			if (destroyed) return;
			if (OnUpdateEvent != null) OnUpdateEvent();
			foreach (cuiWindow c in children.ToArray()) c.update();
		}

		/// <summary>
		/// Lists this window and its descendants in drawing order (parents before children); totalDepth is
		/// depth plus the number of windows listed.
		/// </summary>
		public void calculateWindowOrder(int depth, out int totalDepth, LinkedList<cuiWindow> orderList) {
			orderList.AddLast(this);
			int d = depth + 1;
			foreach (cuiWindow c in children) c.calculateWindowOrder(d, out d, orderList);
			totalDepth = d;
		}

		/// <summary>
		/// The manager calls this for each window, topmost first. A press takes the focus for the topmost
		/// shown window under it; mouse events go to every shown window, key events to the focused one.
		/// </summary>
		public virtual void handleInput(List<cuiInputEvent> inputEvents) {
			if (destroyed || !WindowShow) return;
			foreach (cuiInputEvent e in inputEvents) {
				cuiMouseEvent mouseEvent = e as cuiMouseEvent;
				if (mouseEvent != null) {
					if (!mouseEvent.focusTaken && mouseEvent.button(0) == cuiMouseEvent.MouseState.PRESS && containsScreenPos(mouseEvent.Pos)) {
						mouseEvent.focusTaken = true;
						if (windowManager != null) windowManager.setWindowFocus(this);
					}
					receiveMouseInput(mouseEvent);
					continue;
				}
				cuiKeyEvent keyEvent = e as cuiKeyEvent;
				if (keyEvent != null && Focused) receiveKeyInput(keyEvent);
			}
		}

		protected virtual void receiveMouseInput(cuiMouseEvent mouseEvent) {
			if (OnMouseEvent != null) OnMouseEvent(mouseEvent);
		}

		protected virtual void receiveKeyInput(cuiKeyEvent keyEvent) {
			if (OnKeyEvent != null) OnKeyEvent(keyEvent);
		}

		#endregion

		#region stylers and data

		public void addStyler(cuiStyler styler) {
			if (styler != null && !stylers.Contains(styler)) {
				stylers.Add(styler);
				updateWindowPose(true);
			}
		}

		public void removeStyler(cuiStyler styler) {
			stylers.Remove(styler);
		}

		public virtual Type getUnityType() {
			return GetType();
		}

		public virtual List<cuiAttributePair> getWindowDataAttributes() {
			List<cuiAttributePair> attributes = new List<cuiAttributePair>();
			attributes.Add(cuiFactory.makeAttr("Name", Name));
			if (UseRelativePos) attributes.Add(cuiFactory.makeAttr("RelativePos", RelativePos));
			else attributes.Add(cuiFactory.makeAttr("Pos", Pos));
			if (UseRelativeSize) attributes.Add(cuiFactory.makeAttr("RelativeSize", RelativeSize));
			else attributes.Add(cuiFactory.makeAttr("Size", Size));
			attributes.Add(cuiFactory.makeAttr("Show", show.ToString()));
			attributes.Add(cuiFactory.makeAttr("DebugBorder", debugBorder.ToString()));
			return attributes;
		}

		public virtual void setWindowDataAttributes(List<cuiAttributePair> attributes) {
			foreach (cuiAttributePair attr in attributes) {
				switch (attr.Key) {
				case "Name": Name = attr.Value; break;
				case "Pos": Pos = cuiFactory.parseVector2i(attr.Value); break;
				case "RelativePos": RelativePos = cuiFactory.parseVector2f(attr.Value); break;
				case "Size": Size = cuiFactory.parseVector2i(attr.Value); break;
				case "RelativeSize": RelativeSize = cuiFactory.parseVector2f(attr.Value); break;
				case "Show": Show = bool.Parse(attr.Value); break;
				case "DebugBorder": DebugBorder = bool.Parse(attr.Value); break;
				}
			}
		}

		/// <summary>
		/// This window and its descendants in saved form, with the stylers that target them.
		/// </summary>
		public cuiWindowDataType getWindowData() {
			cuiWindowDataType data = new cuiWindowDataType();
			data.name = Name;
			data.type = getUnityType().Name;
			data.attributes = getWindowDataAttributes();
			foreach (cuiStyler s in stylers) {
				cuiStylerSerializable serial = s as cuiStylerSerializable;
				if (serial != null) data.stylers.Add(serial.getSerialData());
			}
			foreach (cuiWindow c in children) data.children.Add(c.getWindowData());
			return data;
		}

		#endregion
	}
}
