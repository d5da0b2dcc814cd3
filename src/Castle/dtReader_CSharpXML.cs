/*
 * Reads dynamic-text XML into three lists of saved data (texts, fonts and font aliases), which
 * callers read after loadFromResource returns true. Each load clears the lists first, so they hold
 * only the latest source. parse fills them in document order, and inner reads each child element,
 * giving an empty string for missing ones.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;
using Castle.Utilities;

namespace Castle {
	/// <summary>
	/// Reads the &lt;castle_dynamictext&gt; XML that dtWriter_CSharpXML writes: texts, fonts and font aliases.
	/// </summary>
	public class dtReader_CSharpXML {
		protected List<dtTextData> texts = new List<dtTextData>();
		protected List<dtFontData> fonts = new List<dtFontData>();
		protected List<dtFontAliasData> fontAlia = new List<dtFontAliasData>();

		public dtReader_CSharpXML() { }

		public List<dtTextData> Texts { get { return texts; } }
		public List<dtFontData> Fonts { get { return fonts; } }
		public List<dtFontAliasData> FontAliases { get { return fontAlia; } }

		/// <summary>
		/// Reads the text UnityPaths.readText finds. An empty path reads nothing; a missing source is
		/// logged and returns false.
		/// </summary>
		public bool loadFromResource(string path) {
			// Cleared before the path check, so an empty path or a missing source leaves all three
			// lists empty.
			texts.Clear();
			fonts.Clear();
			fontAlia.Clear();
			if (string.IsNullOrEmpty(path)) return false;

			string xml = UnityPaths.readText(path);
			if (xml == null) {
				Debug.LogWarning("dtReader_CSharpXML - cannot find " + path);
				return false;
			}
			try {
				parse(xml);
			} catch (Exception e) {
				Debug.LogError("dtReader_CSharpXML - cannot read " + path);
				Debug.LogException(e);
				return false;
			}
			return true;
		}

		private void parse(string xml) {
			XmlDocument doc = new XmlDocument();
			// With no resolver, external entities and DTDs are not fetched while loading.
			doc.XmlResolver = null;
			doc.LoadXml(xml);
			XmlNode root = doc.SelectSingleNode("castle_dynamictext");
			if (root == null) throw new XmlException("no castle_dynamictext root");
			foreach (XmlNode node in root.ChildNodes) {
				// Elements with other names are skipped.
				switch (node.Name) {
				case "text":
					dtTextData t = new dtTextData();
					t._uid = inner(node, "uid");
					XmlNode value = node.SelectSingleNode("value");
					// InnerXml keeps markup as text, e.g. <value>a<b>x</b></value> gives
					// "a<b>x</b>".
					t._value = value == null ? string.Empty : value.InnerXml;
					texts.Add(t);
					break;
				case "font":
					dtFontData f = new dtFontData();
					f._uid = inner(node, "uid");
					f._file = inner(node, "file");
					int size;
					// A missing or unparsable size keeps the default of 14.
					if (int.TryParse(inner(node, "size"), out size)) f._size = size;
					// A missing color becomes an empty string in place of the default, and dtFont
					// then draws black.
					f._color = inner(node, "color");
					f._style = inner(node, "style");
					f._hAlign = inner(node, "h-align");
					f._vAlign = inner(node, "v-align");
					fonts.Add(f);
					break;
				case "fontalias":
					dtFontAliasData a = new dtFontAliasData();
					a._uid = inner(node, "uid");
					a._aliasedFont = inner(node, "alias");
					fontAlia.Add(a);
					break;
				}
			}
		}

		/// <summary>
		/// Only the first matching child counts, and a missing child yields an empty string, never
		/// null.
		/// </summary>
		private static string inner(XmlNode node, string child) {
			XmlNode c = node.SelectSingleNode(child);
			return c == null ? string.Empty : c.InnerText;
		}
	}
}
