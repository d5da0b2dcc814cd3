/*
 * Parses layout XML into plain data records, then builds windows from them depth first, making
 * each window under its parent before its own children. During the build, styler records are only
 * queued. They are made once the whole tree exists. The top window of the last load and the styler
 * queue are the state shared between these steps.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Castle.Utilities;
using UnityEngine;

namespace Castle {
	/// <summary>
	/// Builds a window tree from a layout file:
	/// &lt;castle_layout&gt;&lt;window type="cuiLabel" name="Title"&gt;&lt;attribute key="RelativeSize" value="1,0.1"/&gt;
	/// &lt;styler type="cuiStylerTextWidthSize"&gt;&lt;attribute key="Target" value="."/&gt;...&lt;/styler&gt;
	/// &lt;window ...&gt;children&lt;/window&gt;&lt;/window&gt;&lt;/castle_layout&gt;.
	/// Window types are the saved ones (cuiWindow, cuiLabel, cuiButton, cuiTextArea, cuiCameraWindow);
	/// stylers are made after the whole tree so their paths find their windows.
	/// </summary>
	public class cuiLayoutReader_XML {
		private cuiWindow topWindow = null;
		private List<KeyValuePair<cuiWindow, cuiStylerDataType>> pendingStylers = new List<KeyValuePair<cuiWindow, cuiStylerDataType>>();

		public cuiLayoutReader_XML() { }

		public cuiWindow getTopWindow() {
			return topWindow;
		}

		/// <summary>
		/// Reads the text UnityPaths.readText finds.
		/// </summary>
		public bool loadFromResource(string path) {
			// This is cleared first, so any failed load leaves getTopWindow returning null.
			topWindow = null;
			if (string.IsNullOrEmpty(path)) return false;
			string xml = UnityPaths.readText(path);
			if (xml == null) {
				Debug.LogWarning("cuiLayoutReader_XML - cannot find " + path);
				return false;
			}
			XmlDocument doc = new XmlDocument();
			// With no resolver, the parser fetches no external DTD or entity that the file refers
			// to.
			doc.XmlResolver = null;
			// Malformed XML throws from LoadXml, and the exception is not caught here.
			doc.LoadXml(xml);
			// Only the first window element directly under castle_layout is read, and any later
			// sibling is ignored.
			XmlNode window = doc.SelectSingleNode("castle_layout/window");
			if (window == null) return false;
			pendingStylers.Clear();
			topWindow = build(readWindow(window), null);
			// The queue is in pre-order: a parent's stylers come before those of its children, and
			// each window's stylers keep their file order.
			foreach (KeyValuePair<cuiWindow, cuiStylerDataType> p in pendingStylers) makeStyler(p.Key, p.Value);
			pendingStylers.Clear();
			return true;
		}

		private static cuiWindowDataType readWindow(XmlNode node) {
			cuiWindowDataType data = new cuiWindowDataType();
			data.type = attribute(node, "type", "cuiWindow");
			data.name = attribute(node, "name", string.Empty);
			data.attributes = readAttributes(node);
			foreach (XmlNode child in node.ChildNodes) {
				// Elements other than window and styler are skipped here; attribute elements are
				// read by readAttributes.
				if (child.Name == "window") data.children.Add(readWindow(child));
				else if (child.Name == "styler") {
					cuiStylerDataType styler = new cuiStylerDataType();
					styler.type = attribute(child, "type", string.Empty);
					styler.name = attribute(child, "name", string.Empty);
					styler.attributes = readAttributes(child);
					data.stylers.Add(styler);
				}
			}
			return data;
		}

		private static List<cuiAttributePair> readAttributes(XmlNode node) {
			List<cuiAttributePair> list = new List<cuiAttributePair>();
			foreach (XmlNode child in node.ChildNodes) {
				if (child.Name == "attribute") list.Add(new cuiAttributePair(attribute(child, "key", string.Empty), attribute(child, "value", string.Empty)));
			}
			return list;
		}

		private static string attribute(XmlNode node, string name, string fallback) {
			// Attributes is null for nodes that are not elements, and a missing XML attribute
			// gives the fallback.
			XmlAttribute a = node.Attributes == null ? null : node.Attributes[name];
			return a == null ? fallback : a.Value;
		}

		private cuiWindow build(cuiWindowDataType data, cuiWindow parent) {
			cuiWindow window;
			switch (data.type) {
			case "cuiWindow": window = cuiWindow.makeWindow(parent); break;
			case "cuiLabel": window = cuiLabel.makeLabel(parent, string.Empty, data.name); break;
			case "cuiButton": window = cuiButton_Unity.makeButton_Unity(parent, data.name); break;
			case "cuiTextArea": window = cuiTextArea.makeTextArea(parent); break;
			case "cuiCameraWindow": window = cuiCameraWindow_Unity.makeCameraWindow_Unity(parent, data.name); break;
			default:
				Debug.LogWarning("cuiLayoutReader_XML - unknown window type " + data.type + ", made a cuiWindow");
				window = cuiWindow.makeWindow(parent);
				break;
			}
			// The name is set after creation because the cuiWindow and cuiTextArea factories are
			// not given it.
			window.Name = data.name;
			window.setWindowDataAttributes(data.attributes);
			foreach (cuiStylerDataType s in data.stylers) pendingStylers.Add(new KeyValuePair<cuiWindow, cuiStylerDataType>(window, s));
			// The attributes are set before the children are built, so each child is added to an
			// already configured window.
			foreach (cuiWindowDataType c in data.children) build(c, window);
			return window;
		}

		private static void makeStyler(cuiWindow window, cuiStylerDataType data) {
			// The type name is looked up in the Castle namespace of the assembly that defines
			// cuiWindow, and the type must implement cuiStylerSerializable; otherwise a warning is
			// logged and no styler is made.
			Type type = typeof(cuiWindow).Assembly.GetType("Castle." + data.type);
			if (type == null || !typeof(cuiStylerSerializable).IsAssignableFrom(type)) {
				Debug.LogWarning("cuiLayoutReader_XML - unknown styler type " + data.type);
				return;
			}
			// Passing true lets a non-public parameterless constructor be used.
			cuiStylerSerializable styler = (cuiStylerSerializable)Activator.CreateInstance(type, true);
			if (styler is cuiStyler) ((cuiStyler)styler).Name = data.name;
			styler.setSerialAttributes(data.attributes, window);
		}
	}
}
