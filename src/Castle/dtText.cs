using UnityEngine;
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Text.RegularExpressions;
using System.Security;

using Castle;
namespace Castle {
	/// <summary>
	/// A text whose RawValue may hold "$id" references to other texts; the resolved output is
	/// rebuilt whenever the raw value or any referenced text changes.
	/// </summary>
	public class dtText : dtManagedObject, dtTextInterface, dtAliasable
	{
		/// <summary>
		/// The non-serializable part of the class.
		/// This handles the references, look up, sub-literization, (awesome!), regex (awful!).
		/// </summary>
		protected TextDOM dom;
		/// <summary>
		/// This is the list of references inside of the dtText that
		/// the actual output will be bolstered with.
		/// </summary>
		protected List<dtTextInterface> references = new List<dtTextInterface>();
		/// <summary>
		/// Whether this text can use reference references or not.
		/// </summary>
		protected bool allowReferences = true;
		/// <summary>
		/// The unparsed value of the text.
		/// </summary>
		protected string rawValue = string.Empty;
		/// <summary>
		/// The parsed value of the text with all references resolved.
		/// </summary>
		private string cachedValue = string.Empty;
		/// <summary>
		/// Not read or written anywhere in this class.
		/// </summary>
		private bool initRemove;

		/// <summary>
		/// This is the UI's delegate for when the text changes
		/// classes that use the text should register delegates
		/// that use text.getString to update the UI component
		/// </summary>
		private Defines.SetStringDelegate valueChangeHandlers;

		/// <summary>
		/// This is the initialization function for basic text. Note that this should be
		/// overridden by titled text and alias text.
		/// </summary>
		public dtText() : base( dtManager.getDTManager(), string.Empty )
		{
		} // default constructor
		protected dtText( dtManager manager, string uid ) : base( manager, uid )
		{
			// Registration happens during construction, so the uid must already be final when
			// base( manager, uid ) returns.
			if( manager != null ) manager.addText( this );
		} // basic call for dtTextTitled

		/// <summary>
		/// Makes the text.
		/// 
		/// This is the manager used creation function for dtText and all of its subtypes.
		/// Manager use requires that this function handle creation of the text. When calling
		/// this function, do not call any constructors like new dtText or anything like that.
		///
		/// </summary>
		/// <returns>The text.</returns>
		/// <param name="manager">Manager.</param>
		/// <param name="uid">U ID.</param>
		/// <param name="rawValue">Raw value.</param>
		public static dtText makeText( dtManager manager, string uid, string rawValue = "" )
		{
			dtTextInterface text = null;
			// Spaces become '\0' characters rather than being removed, so "a b" and "ab" stay
			// distinct ids.
			uid = uid.Replace( ' ', '\0' );
			
			// An existing text with this uid is reused and its raw value overwritten, so two calls
			// with the same uid return the same object.
			if( manager != null && uid != string.Empty && manager.hasText( uid ) )
			{
				text = manager.getText( uid, true );
			}
			else
			{ 
				text = new dtText( manager, uid ); 
			}
			text.RawValue = rawValue;
			// The cast throws if the reused entry for this uid is some other dtTextInterface
			// implementation.
			return (dtText)text;
		}
		
		/// <summary>
		/// Makes text without referring to the FontManager instance directly.
		/// See dtText.makeText( dtManager, ... ) for the only reason this function
		/// exists.
		///
		/// In short it gets around a bad forward reference and optimizes (only by
		/// a small amount) later calls to potentially static functions.
		/// </summary>
		/// <returns>The text.</returns>
		/// <param name="uid">U ID.</param>
		/// <param name="rawValue">Raw value.</param>
		public static dtText makeText(string uid, string rawValue )
		{
			return makeText( dtManager.getDTManager(), uid, rawValue );
		} // makeText( string, string )

		/// <summary>
		/// Destructors in c# are non-deterministic, do not put anything reference sensitive here.
		/// Only serializable items (that are primitives!) can be handled in the destructor, as they
		/// are created in serialization and not initialization.
		/// </summary>
		~dtText()
		{

		} // destructor

		public void addOnValueChangeDelegate( Defines.SetStringDelegate func ) {
			this.OnValueChange += func;
		}

		/// <summary>
		/// It is important to only call this method after setting the exact raw value of the
		/// class.
		/// </summary>
		/// <returns><c>true</c> if this instance is valid; otherwise, <c>false</c>.</returns>
		public bool isValid()
		{
			// Reparses the raw value, rebuilding the reference list and DOM; returns false only
			// when called during an interpretation already in progress.
			return interpret();
		}

		/// <summary>
		/// Sets whether the text is allowed to recurse or not. Allow references
		/// default to true in contructor/initializer.
		/// </summary>
		[XmlIgnore]
		public bool AllowReferences
		{
			get {
				return allowReferences;
			}
			set {
				allowReferences = value;
			}
		}

		/// <summary>
		/// General purpose interpreter. Handles literization and sub literization of
		/// strings in an iterative, character by at a time, way.
		/// </summary>
		/// <returns><c>true</c>, if interpret was successful, <c>false</c> otherwise.</returns>
		protected bool interpret()
		{
			// With references off, the raw value is XML-escaped and no "$" is resolved, so "a&$b"
			// becomes "a&amp;$b".
			if ( !allowReferences )
			{
				cachedValue = SecurityElement.Escape( rawValue );
				dom = new TextDOM( cachedValue );
				return true;
			} // if allowReferences is false

			// Guards against reference cycles: if A refers to B and B to A, B's reparse calls back
			// into A, which stops here instead of recursing forever.
			if ( recursedInterpretation )
			{
				return false;
			} // if we're recursing

			recursedInterpretation = true;

			//remove all of the old delegate assignments for the non-referencing references.
			for ( int i = 0; i < references.Count; ++i )
			{
				dtTextInterface r = references[ i ];
				r.OnValueChange -= referencesValueChange;
			} // for i

			references.Clear();
			cachedValue = string.Empty;
			string refId;
			
			//to iterate we should first make a copy of the value
			string params_copy = rawValue;

			// Fast path: text with no "$" is copied as is and no references are registered.
			if ( rawValue != null && !rawValue.Contains( "$" ) )
			{
				cachedValue = params_copy;
			}
			else if ( params_copy != null)
			{
				// The loop consumes params_copy from the front, one character, one "$$" escape, or
				// one whole reference per pass.
				do
				{
				//while we still have characters to read
				if( params_copy.Length > 0)
				{
					//switch upon the current character
					if( params_copy[ 0 ] == '$' )
					{
						//if the next character is a $
						if( params_copy.Length > 1 && params_copy[ 1 ] == '$' )
						{
							//append the character and remove the next character
							cachedValue += params_copy[ 0 ];
							// "$$" is an escape for a single literal "$", so "a$$b" yields "a$b".
							params_copy = params_copy.Remove( 0, 2 );	
						}
						//check if we have a reference reference
						else if( isReference( params_copy, out params_copy, out refId ) )
						{
							dtTextInterface reference = null;
							if( Manager != null ) 
							{
								if ( !Manager.existsText( refId ) )
								{
									if ( refId.StartsWith( "Anti" ) )
									{
										Debug.Log( getUID() + " cannot find refID:" + refId + " in Singleton?: " + dtManager.getDTManager().hasText( refId ) );
									}
									// An unknown id creates a placeholder in the global manager
									// whose raw value "$$id" renders as "$id", so the unresolved
									// reference stays visible and later updates to that id reach
									// this text.
									reference = makeText( dtManager.getDTManager(), refId, "$$" + refId );
								}
								else
								{
									reference = Manager.getText( refId, true );
								}
							}
							else
							{
								// With no own manager, missing ids are looked up globally without
								// creation, so the result may be null.
								reference = dtManager.getDTManager().getText( refId, false );
							}

							if ( reference != null )
							{
								if ( getUID().StartsWith( "48aa8a1e" ) )
								{
									Debug.Log( getUID() + "interpret lookup Ref.DomValue:" + reference.DomValue + " RawValue:" + reference.RawValue );
								}

								references.Add( reference );
								// Subscribing makes this text reparse whenever the referenced text
								// changes.
								reference.OnValueChange += referencesValueChange;
								cachedValue += reference.DomValue;
							}
							else
							{
								// Without a resolved reference the "$id" literal is kept in the
								// output.
								cachedValue = cachedValue + "$" + refId;
							}
						}
						else
						{
							// A "$" not followed by a valid id is kept as a literal character.
							cachedValue += params_copy[ 0 ];
							params_copy = params_copy.Remove( 0, 1 );	
						}
					}
					else //normal character
					{
						cachedValue += params_copy[ 0 ];
						params_copy = params_copy.Remove( 0, 1 );	
					}	
				}
				} while( params_copy.Length > 0 );
			} // else
			else
			{
				Debug.LogWarning( "dtText.interpret failed on [" + UID + "] the RawValue is null" );
			} // else

			dom = new TextDOM( cachedValue );
			recursedInterpretation = false;
			return true;
		} // interpret


		/// <summary>
		/// Handler attached to every referenced text; the passed value is ignored because the whole
		/// text is reinterpreted.
		/// </summary>
		protected void referencesValueChange( string val )
		{
			// A change coming back round a reference cycle while this text passes it on stops here.
			if ( !interpret() ) return;

			//and inform the outside groups that our value has change e.g. the font this text is
			//assigned to
			recursedInterpretation = true;
			if ( valueChangeHandlers != null ) valueChangeHandlers( Value );
			recursedInterpretation = false;
		}

		/// <summary>
		/// Sub parser
		/// 
		/// This is a simple regular expression matcher based on a simple recursive descent parser.
		/// </summary>
		/// <returns><c>true</c>, if reference was ised, <c>false</c> otherwise.</returns>
		/// <param name="input">Input.</param>
		/// <param name="remainder">Remainder.</param>
		/// <param name="refId">Ref I.</param>
		private bool isReference( string input, out string remainder, out string refId )
		{
			// Matches "$" followed by an id, returning the id without the "$" and the input after
			// it.
			bool working = true;
			refId = string.Empty;
			remainder = input;
			if ( input.Length < 2 )
			{
				return false;
			}

			if( input[0] == '$' )
			{
				// The id starts after the "$", so "$name rest" gives refId "name" and remainder "
				// rest".
				working = working && midCharacter( input.Substring( 1 ), out remainder, ref refId);
			} // if the first character is a $
			else
			{
				working = false;
			}
			if ( !working ) remainder = input;
			return working;
		} // isReference

		/// <summary>
		/// Sub parser
		/// 
		/// This is a simple regular expression matcher based on a simple recursive descent parser.
		/// This parses a single character in the center of a regex term.
		/// </summary>
		/// <returns><c>true</c> if is mid( the specified input, out string remainder ); otherwise, <c>false</c>.</returns>
		/// <param name="input">Input.</param>
		/// <param name="remainder">Remainder.</param>
		private bool midCharacter( string input, out string remainder, ref string refID )
		{
			remainder = input;
			string outparm = string.Empty;
			string refId = string.Empty;
			
			// An id needs at least one character after the "$".
			if( input.Length == 0 )
			{
				return false;
			}

			// Greedy: inner characters may include '.' and '_', but the recursion backs off so the
			// id always ends on a letter or digit; "$a.b." yields "a.b" and leaves ".".
			if( Regex.IsMatch( input.Substring( 0, 1 ), "[a-zA-Z0-9\\._]" ))
			{
				if (midCharacter( input.Substring( 1 ), out outparm, ref refId))
				{
					refID += input[0];
					refID += refId;
					remainder = outparm;
					return true;
				}
			}

			// Falls back to treating this character as the last one of the id when the longer
			// match fails.
			if (finalCharacter( input, out outparm, ref refId))
			{
				refID += refId;
				remainder = outparm;
				return true;
			}
			return false;	
		} // midCharacter

		/// <summary>
		/// Sub parser
		/// 
		/// This is a simple regular expression matcher based on a simple recursive descent parser.
		/// This parses the tail end of regex item.
		/// </summary>
		/// <returns><c>true</c> if is final( the specified input, out string remainder ); otherwise, <c>false</c>.</returns>
		/// <param name="input">Input.</param>
		/// <param name="remainder">Remainder.</param>
		private bool finalCharacter( string input, out string remainder, ref string refID )
		{
			remainder = input;
			// The last id character must be alphanumeric, so "$a." matches only "a".
			if( Regex.IsMatch( input.Substring( 0, 1 ), "[a-zA-Z0-9]", RegexOptions.IgnoreCase ) )
			{
				refID += input[0];
				remainder = input.Remove( 0, 1 );
				return true;
			}
			return false;
		} // finalCharacter

		#region functions for serialization and other things

		/// <summary>
		/// Serializations the UID. This function is essentially xml deserialization.
		/// This is called by the serializer only. If you create a text and then change
		/// it's UID, you've exploded something really badly, especially if you've changed fonts.
		/// </summary>
		/// <value>The UID.</value>
		public override string UID
		{
			get { return uid; }
			set
			{
				// Changing the uid re-keys the text in its manager: remove under the old uid, then
				// add under the new one.
				if( value != uid )
				{
					//Save the value of the manager variable
					dtManager mgr = manager;
					//remove from manager
					if( manager != null )
					{
						manager.removeText( this );
					} // manager non-null
					uid = value;
					manager = mgr;
					//add to manager
					if( manager != null )
					{
						manager.addText( this );
					} // manager non-null
				} // if the values are different
			} // setter
		} // UID

		/// <summary>
		/// The styled parsed output of the TextDOM
		/// </summary>
		/// <value>The value.</value>
		[ XmlIgnore ]
		public string Value
		{
			get {
				// Value is the DOM's styled output, while DomValue is the unstyled value that is
				// spliced into texts referencing this one.
				if ( dom != null ) return dom.TopNode.ToString();
				return cachedValue;
			}
		}//Value

		/// <summary>
		/// The un-styled parsed output of the TextDOM
		/// </summary>
		/// <value>The value.</value>
		[ XmlIgnore ]
		public string DomValue
		{
			get {
				if ( dom != null ) return dom.DomValue;
				return cachedValue;
			}
		}//Value

		public virtual string RawValue
		{
			get { return rawValue; }
			set
			{
				// An unchanged value skips both reparsing and the change notification.
				if( value != rawValue )
				{
					rawValue = value;
					interpret();

					if ( getUID().StartsWith( "Sodium" ) )
					{
						Debug.Log( string.Format( "rawValue = value? {0} = {1}", rawValue, value ) );
					}

					// Notification follows interpret so listeners read the newly resolved value.
					if ( valueChangeHandlers != null ) valueChangeHandlers( Value );
				}//fi if the value is different
			}//setImpl
		}//RawValue

		[XmlIgnore]
		public TextDOM Dom
		{
			get {
				if ( dom == null )
				{
					// Built lazily from the cached value when no interpretation has produced one
					// yet.
					dom = new TextDOM( cachedValue );
				}
				return dom;
			}
		}

		/// <summary>
		/// Adds a OnValueChange delegate that invokes when the text is changed.
		/// </summary>
		/// <value>The on value change.</value>
		public event Defines.SetStringDelegate OnValueChange
		{
			add
			{
				Defines.SetStringDelegate temp;
				Defines.SetStringDelegate target;
				// Lock-free add: retries until valueChangeHandlers is swapped without another thread
				// having changed it in between.
				do
				{
					temp = valueChangeHandlers;
					target = (Defines.SetStringDelegate)System.Delegate.Combine(temp, value);
				}
				while ((object)System.Threading.Interlocked.CompareExchange(ref valueChangeHandlers, target, temp) != (object)temp);
			}
			remove
			{
				Defines.SetStringDelegate temp;
				Defines.SetStringDelegate target;
				do 
				{
					temp = valueChangeHandlers;
					target = (Defines.SetStringDelegate)System.Delegate.Remove( temp, value );
				}
				while ( (object)System.Threading.Interlocked.CompareExchange( ref valueChangeHandlers, target, temp ) != (object)temp );
			}
			
		} // OnValueChanged
		
		private bool recursedInterpretation = false;
		/// <summary>
		/// Meant to be used in the FontManager save, this logs information we can reparse a file with
		/// </summary>
		/// <returns>The text data.</returns>
		public virtual dtTextData getTextData()
		{
			// Stores the raw value with its "$" references unresolved, so a reload rebuilds the
			// links.
			return new dtTextData() { _uid = UID, _value = RawValue };
		} // getTextData

		/// <summary>
		/// This is used by the TextManager, it's important this returns true are false.
		/// </summary>
		/// <returns><c>true</c> if this instance is local; otherwise, <c>false</c>.</returns>
		public bool isLocal()
		{
			return Manager == null;
		}
		
		#endregion

		#region cm compatability

		//For future use, if you want to save the output of a dtText/TextDom structure.
		public void fileEvent( cmEvent.EventPriority prio = cmEvent.EventPriority.VERBOSE )
		{
			cmEvent eventItem = cmEvent.makeEvent( getUID(), cmEvent.EventClass.DATA, prio, 
			                                  		cmEvent.EventInstance.INSTANCE, "dtText.setRawValue", rawValue );
			cmManager.get().addEvent( eventItem );
		} // fileEvent

		#endregion

		/// <summary>
		/// This is used when you want to change what Manager you 
		/// this TextInterface object is assigned to. If you want
		/// to make the TextInterface object a member of the global manager, 
		/// you can actually call setManager( dtManager.getDTManager() );
		/// </summary>
		/// <param name="mgr">Mgr.</param>
		public void setManager( dtManager mgr )
		{
			dtManager mgrTemp = manager;
			// Cleared before removal so nothing touches the old manager while this text is being
			// unregistered.
			manager = null;
			if ( mgrTemp != null )
			{
				mgrTemp.removeText( this );
			}
			manager = mgr;
			if ( manager != null )
			{
				manager.addText( this );
			}
		}
	} // class dtText : dtManagedObject, dtTextInterface, dtAliasable
}
