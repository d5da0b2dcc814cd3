using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml;
namespace Castle {
	/// <summary>
	/// Collects text, font and font-alias data and writes them into one XML document under a
	/// "castle_dynamictext" root.
	/// </summary>
	public class dtWriter_CSharpXML : dtWriterInterface
	{
		List<dtTextData>  texts = new List<dtTextData> ();
		List<dtFontData>  fonts = new List<dtFontData> ();
		List<dtFontAliasData> fontAlia = new List<dtFontAliasData>();

		public dtWriter_CSharpXML ()
		{

		}

		public void addText( List< dtTextInterface > addText )
		{
			foreach ( dtTextInterface t in addText )
			{
				texts.Add( t.getTextData() );
			} // foreach dtTextInterface t in addText
		} // addText
		public void addFont( List< dtFont > addFonts )
		{
			foreach ( dtFont f in addFonts )
			{
				fonts.Add( f.getFontData() );
			} // foreach dtFont f in addFonts
		} // addFonts

		public void addFontAlias( List< dtFontAlias > addFontAlia )
		{
			foreach ( dtFontAlias a in addFontAlia )
			{
				fontAlia.Add( a.getFontAliasData() );
			} // foreach dtFontAlias a in addFontAlia
		} // addFontAlia

		//V2 Add interface as we now prune dtTextInterface/dtFont objects before we've serialized
		//versions of dtTextData and dtFontData
		
		public void addText( List< dtTextData > addText )
		{
			foreach ( dtTextData t in addText )
			{
				texts.Add( t );
			} // foreach dtTextInterface t in addText
		} // addText
		public void addFont( List< dtFontData > addFonts )
		{
			foreach ( dtFontData f in addFonts )
			{
				fonts.Add( f );
			} // foreach dtFont f in addFonts
		} // addFonts

		public void addFontAlias( List< dtFontAliasData > addFontAlia )
		{
			foreach ( dtFontAliasData a in addFontAlia )
			{
				fontAlia.Add( a );
			} // foreach dtFontAlias a in addFontAlia
		}

		public void addText( dtTextData addText )
		{
			texts.Add( addText );
		} // addText
		public void addFont( dtFontData addFonts )
		{
			fonts.Add( addFonts );
		} // addFonts
		
		public void addFontAlias( dtFontAliasData addFontAlia )
		{
			fontAlia.Add( addFontAlia );
		}

		public void saveToPath( string path )
		{
			// An empty path writes nothing; a null path does not match here and reaches Save.
			if ( path == string.Empty )
			{
				return;
			} // if path is data

			// Resource-relative paths are turned into full file paths before saving.
			if ( Utilities.UnityPaths.isResourcePath( path ) )
			{
				path = Utilities.UnityPaths.makeFullPathFromResource( path );
			} // if it's a resource path

			// Write failures are logged and swallowed, so callers receive no error.
			try
			{
				//Save and Load are done in XML.
				generateXmlDoc().Save( path );
			} // try save
			catch( Exception e )
			{
				Debug.LogError( "dtWriter - Exception in writing: " + path );
				Debug.LogException( e );
			} // catch
		}

		/// <summary>
		/// Returns the XmlDocument of the asset names as child nodes.
		/// 
		/// This is an internal function, the caller is responsible to null check.
		/// </summary>
		/// <returns>The xml document.</returns>
		private XmlDocument generateXmlDoc()
		{
			XmlDocument doc = new XmlDocument();
			XmlNode declaration = doc.CreateNode( XmlNodeType.XmlDeclaration, string.Empty, null);
			XmlNode root = doc.CreateNode( XmlNodeType.Element, "castle_dynamictext", null);

			doc.AppendChild( declaration );
			doc.AppendChild( root );

			//display everything up
			foreach ( dtTextData t in texts  )
			{ 
				makeNode( t, root, doc ); 
			} // foreach text

			foreach ( dtFontData f in fonts )
			{
				makeNode( f, root, doc );
			} // foreach font

			foreach ( dtFontAliasData a in fontAlia )
			{
				makeNode( a, root, doc );
			} // foreach fontAlia

			return doc;
		} // generateXmlDoc

		private static XmlNode makeNode( dtTextData data, XmlNode parent, XmlDocument xmlDoc )
		{
			XmlNode baseText = xmlDoc.CreateNode(XmlNodeType.Element, "text", null );

			XmlNode uid   = xmlDoc.CreateNode( XmlNodeType.Element, "uid", null );
			XmlNode value = xmlDoc.CreateNode( XmlNodeType.Element, "value", null );
			uid.InnerText   = data._uid;
			// The value is set as markup, not text, so any XML tags in a raw value are written as
			// child elements; malformed markup throws and aborts the save.
			value.InnerXml = data._value == null ? string.Empty : data._value;

			baseText.AppendChild( uid );
			baseText.AppendChild( value );
			parent.AppendChild( baseText );
			return baseText;
		} // makeNode

		private static XmlNode makeNode( dtFontData data, XmlNode parent, XmlDocument xmlDoc )
		{
			XmlNode baseFont = xmlDoc.CreateNode(XmlNodeType.Element, "font", null );
			XmlNode uid   = xmlDoc.CreateNode( XmlNodeType.Element, "uid", null );
			XmlNode file  = xmlDoc.CreateNode( XmlNodeType.Element, "file", null );
			XmlNode size  = xmlDoc.CreateNode( XmlNodeType.Element, "size", null );
			XmlNode color = xmlDoc.CreateNode( XmlNodeType.Element, "color", null );
			XmlNode style = xmlDoc.CreateNode( XmlNodeType.Element, "style", null );
			XmlNode hAlign = xmlDoc.CreateNode( XmlNodeType.Element, "h-align", null );
			XmlNode vAlign = xmlDoc.CreateNode( XmlNodeType.Element, "v-align", null );
			
			uid.InnerText  = data._uid;
			file.InnerText = data._file;
			size.InnerText = data._size.ToString();
			color.InnerText = data._color;
			style.InnerText = data._style;
			hAlign.InnerText = data._hAlign;
			vAlign.InnerText = data._vAlign;
			
			baseFont.AppendChild( uid );
			baseFont.AppendChild( file );
			baseFont.AppendChild( size );
			baseFont.AppendChild( color );
			baseFont.AppendChild( style );
			baseFont.AppendChild( hAlign );
			baseFont.AppendChild( vAlign );
			parent.AppendChild( baseFont );
			return baseFont;
		} // makeNode

		private static XmlNode makeNode( dtFontAliasData data, XmlNode parent, XmlDocument xmlDoc )
		{
			XmlNode baseFont = xmlDoc.CreateNode( XmlNodeType.Element, "fontalias", null );
			XmlNode uid   = xmlDoc.CreateNode( XmlNodeType.Element, "uid", null );
			XmlNode font  = xmlDoc.CreateNode( XmlNodeType.Element, "alias", null );
			
			uid.InnerText  = data._uid;
			font.InnerText = data._aliasedFont;
			
			baseFont.AppendChild( uid );
			baseFont.AppendChild( font );
			parent.AppendChild( baseFont );
			return baseFont;
		}
	}
}
