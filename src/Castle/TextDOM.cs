/*
 * Turns markup text into a tree of TextNodes with XmlReader, then flattens the nodes that carry
 * text into an ordered leaf list. The constructor runs parse, falls back to a single plain node
 * when parsing fails, collects the leaves and joins their text into DomValue. getNodeAtIndex walks
 * the same leaves, so plain-text indices and nodes stay in step.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;

namespace Castle {
	/// <summary>
	/// A resolved text parsed as an XML fragment: &lt;b&gt;, &lt;i&gt;, &lt;color value="#f00"&gt;,
	/// &lt;size value="20"&gt;, &lt;a href="anchor"&gt; and &lt;br/&gt;. TopNode.ToString() is the engine's rich
	/// text, DomValue the plain text. Text that is not well-formed is one plain node.
	/// </summary>
	public class TextDOM {
		/// <summary>
		/// Element nodes carry a lowercased tag; text leaves have an empty tag and hold the text
		/// itself. A br node also holds "\n", so it counts as one plain character.
		/// </summary>
		public class TextNode {
			public string tag = string.Empty;
			public string attribute = string.Empty;
			public string anchor = string.Empty;
			public string text = string.Empty;
			public List<TextNode> children = new List<TextNode>();

			public override string ToString() {
				StringBuilder sb = new StringBuilder();
				foreach (TextNode c in children) sb.Append(c.ToString());
				// Example: <color value="#f00">hi</color> yields "<color=#f00>hi</color>". "a" and
				// unknown tags emit only their children, and an empty tag (a leaf or the top node)
				// emits its text before its children.
				switch (tag) {
				case "b": return "<b>" + sb + "</b>";
				case "i": return "<i>" + sb + "</i>";
				case "color": return "<color=" + attribute + ">" + sb + "</color>";
				case "size": return "<size=" + attribute + ">" + sb + "</size>";
				case "br": return "\n";
				case "": return text + sb;
				default: return sb.ToString();
				}
			}

			public void collectLeaves(List<TextNode> leaves) {
				if (text.Length > 0) leaves.Add(this);
				foreach (TextNode c in children) c.collectLeaves(leaves);
			}
		}

		protected TextNode topNode = new TextNode();
		protected string domValue = string.Empty;
		protected List<TextNode> leaves = new List<TextNode>();

		public TextDOM(string value) {
			if (value == null) value = string.Empty;
			// On failure the whole raw string, tags included, becomes one leaf, so DomValue equals
			// the input.
			if (!parse(value)) {
				topNode = new TextNode();
				topNode.text = value;
			}
			topNode.collectLeaves(leaves);
			StringBuilder sb = new StringBuilder();
			foreach (TextNode leaf in leaves) sb.Append(leaf.text);
			domValue = sb.ToString();
		}

		public TextNode TopNode {
			get { return topNode; }
		}

		public string DomValue {
			get { return domValue; }
		}

		/// <summary>
		/// The text node holding the plain-text character at index, or null past the end.
		/// </summary>
		public TextNode getNodeAtIndex(int index) {
			if (index < 0) return null;
			int start = 0;
			foreach (TextNode leaf in leaves) {
				// With leaves "ab" and "cd", index 2 skips "ab" (2 < 2 fails and start becomes 2)
				// and returns "cd".
				if (index < start + leaf.text.Length) return leaf;
				start += leaf.text.Length;
			}
			return null;
		}

		private bool parse(string value) {
			if (value.IndexOf('<') < 0 && value.IndexOf('&') < 0) {
				topNode.text = value;
				return true;
			}
			XmlReaderSettings settings = new XmlReaderSettings();
			settings.ConformanceLevel = ConformanceLevel.Fragment;
			// A DTD makes the reader throw XmlException, which lands in the plain-text fallback.
			settings.DtdProcessing = DtdProcessing.Prohibit;
			settings.XmlResolver = null;
			Stack<TextNode> open = new Stack<TextNode>();
			open.Push(topNode);
			try {
				using (XmlReader reader = XmlReader.Create(new StringReader(value), settings)) {
					while (reader.Read()) {
						TextNode parent = open.Peek();
						switch (reader.NodeType) {
						case XmlNodeType.Element:
							TextNode node = new TextNode();
							node.tag = reader.LocalName.ToLowerInvariant();
							// Each node inherits its parent's anchor, so text nested anywhere
							// inside <a> carries that href.
							node.anchor = parent.anchor;
							node.attribute = reader.GetAttribute("value") ?? string.Empty;
							if (node.tag == "a") node.anchor = reader.GetAttribute("href") ?? reader.GetAttribute("name") ?? string.Empty;
							if (node.tag == "br") node.text = "\n";
							parent.children.Add(node);
							// Self-closing elements get no EndElement, so pushing them would leave
							// the stack unbalanced.
							if (!reader.IsEmptyElement) open.Push(node);
							break;
						case XmlNodeType.EndElement:
							open.Pop();
							break;
						case XmlNodeType.Text:
						case XmlNodeType.CDATA:
						case XmlNodeType.Whitespace:
						case XmlNodeType.SignificantWhitespace:
							TextNode leaf = new TextNode();
							leaf.anchor = parent.anchor;
							leaf.text = reader.Value;
							parent.children.Add(leaf);
							break;
						}
					}
				}
			} catch (XmlException) {
				topNode = new TextNode();
				return false;
			}
			return true;
		}
	}
}
