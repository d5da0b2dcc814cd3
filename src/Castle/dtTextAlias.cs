using UnityEngine;
using System;
using System.Xml.Serialization;

using Castle.Serialization;
namespace Castle {
	/// <summary>
	/// A text that forwards its raw value to another text and carries its own generated GUID uid.
	/// </summary>
	public class dtTextAlias : dtText, iGloballyUniqueID, iSerializable
	{
		/// <summary>
		/// This is the actual text that the alias refers to
		/// </summary>
		dtTextInterface aliasedText;
		/// <summary>
		/// This is the uid of the actual text that the alias refers to.
		/// </summary>
		string _AliasedTextUID = string.Empty;

		/// <summary>
		/// This holds the raw-value string that was given before the aliasedText is set.
		/// </summary>
		private string tempRawValue = string.Empty;

		/// <summary>
		/// Default constructor for an alias.
		/// </summary>
		public dtTextAlias()
			: base( dtManager.getDTManager(), string.Empty )
		{
			// A fresh GUID uid re-registers this alias under that uid via the UID setter.
			generateGUID();
		} // dtTextAlias

		/// <summary>
		/// This is the optimized constructor for an alias. You should use this
		/// if you know before generating the dtTextAlias that you already have the UID
		/// of your aliased dtText object in the generic dtTextInterface container.
		/// </summary>
		/// <param name="aliasedTextUID">If you do not know that the UID pointed to by your
		/// dtTextInterface object exists in the generic dtTextInterface container,
		/// you should use the other constructor.</param>
		public dtTextAlias( string aliasedTextUID )
			: base( dtManager.getDTManager(), string.Empty )
		{
			generateGUID();
			// Resolved immediately through the manager, which must already hold or be able to
			// create this uid.
			AliasedTextUID = aliasedTextUID;
		} // dtTextAlias

		/// <summary>
		/// Use this function instead of a constructor, initialization is handled in this function.
		/// It returns the new container bound to the manager specified.
		/// </summary>
		/// <returns>The text.</returns>
		/// <param name="manager">Manager.</param>
		/// <param name="uid">U ID.</param>
		public static dtTextAlias makeTextAlias( dtManager manager, string uid, dtTextInterface aliasedText  )
		{
			// Uses the protected constructor, so the alias keeps the given uid instead of a GUID.
			dtTextAlias textAlias = new dtTextAlias( manager, uid );
			textAlias.setAlias( aliasedText );
			return textAlias;
		}

		protected dtTextAlias( dtManager manager, string uid )
			: base( manager, uid )
		{
		} // dtTextAlias( manager, uid )

		#region implementation of serializable items

		/// <summary>
		/// Assigns or retrieves the unique id
		/// of the aliased text object, similarly to assign the
		/// aliased text directly. In short this is the virtual representation
		/// of the list "AliasedTextUID" above.
		/// </summary>
		/// <value>The aliased text UID.</value>
		public string AliasedTextUID
		{
			get { return _AliasedTextUID; }
			set {
				setAlias( value );
			}
		}

		/// <summary>
		/// Serializations the UID. This function is essentially xml deserialization.
		/// This is called by the serializer only. As in you can't have an text object and serialize it to
		/// a file and then call dtText.UID on it because the serializers lock this up
		/// with UID=... above in dtText.
		/// </summary>
		/// <value>The UID.</value>
		[ XmlIgnore ]
		public override string UID
		{ 
			get { return base.UID; } 
			set { base.UID = value; } 
		}

		/// <summary>
		/// This is used by the serializer to get the actual
		/// value of the aliased text. It passes the set into the aliased text.
		/// </summary>
		/// <value>The raw value.</value>
		public override string RawValue
		{
			get {
				if ( aliasedText != null )
				{
					// Reads come from the aliased text once it is set; before that, only the
					// stored temporary value.
					return aliasedText.RawValue;
				} // if the aliased text has been set
				return tempRawValue;
			}
			set {
				// A value assigned before the alias target exists is kept in tempRawValue.
				tempRawValue = value;
				if ( aliasedText != null )
				{
					aliasedText.RawValue = value;
				} // if the aliased text has been set
			}
		} // RawValue

		#endregion

		#region initialization helper functions

		/// <summary>
		/// Sets the alias of the text via the aliased text uid.
		/// </summary>
		/// <param name="aliasedUID">Aliased U ID.</param>
		private void setAlias( string aliasedTextUID )
		{
			_AliasedTextUID = aliasedTextUID;
			// Without a manager only the uid is stored and aliasedText stays unset.
			if ( manager != null ) aliasedText = manager.getText( _AliasedTextUID, true );
		}
		
		/// <summary>
		/// Sets the alias of the text via the aliased text object.
		/// </summary>
		/// <param name="aliased">Aliased.</param>
		private void setAlias( dtTextInterface text )
		{
			aliasedText = text;
			_AliasedTextUID = text != null ? text.getUID() : string.Empty;
		} // setAlias

		#endregion


		/// <summary>
		/// This is a nicer handle a user can use instead of the typical naming convention (see dtText).
		/// This function generates a baked text alias based on the passed text.
		/// </summary>
		/// <returns>The alias( string raw value string aliased text).</returns>
		/// <returns>The alias( text text).</returns>
		public static string makeAlias( dtTextInterface text )
		{
			// Builds the reference syntax dtText parses, so "$" + uid resolves to that text when
			// used as a raw value.
			return "$" + text.getUID();
		} // makeAlias

		/// <summary>
		/// This is a nicer handle a user can use instead of the typical naming convention (see dtText).
		/// This function generates a baked text alias based on the passed uid.
		/// </summary>
		/// <returns>The alias( string uID ).</returns>
		public static string makeAlias( string uid )
		{
			return "$" + uid;
		} // makeAlias
		
		/// <summary>
		/// Generates a new GUID to act as a UID
		/// </summary>
		public void generateGUID()
		{
			UID = System.Guid.NewGuid().ToString();
		} // generateGUID
	} // class dtTextAlias : dtText, iGloballyUniqueID, Castle.Serialization.iSerializable
}
