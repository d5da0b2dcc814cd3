/*
 * Records one logged event: id, class, priority, instance kind, description, value, time and
 * access level. Public fields carry the data for XML serialization, and the get-only string
 * properties expose it as text. The Safe accessors escape ampersands and quotes into percent
 * tokens so the text can be embedded elsewhere. Time round-trips as a string with whole-second
 * precision.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using Castle.Serialization;
using System.Text.RegularExpressions;

namespace Castle {
	public class cmEvent : iSerializable
	{
		public enum EventPriority { HIGH, MID, LOW, VERBOSE }
		public enum EventClass { APP_ERROR, APP_WARNING, APP_LOG, USER_ACTION, USER_CHOICE, DATA, USER_PROGRESS, EDIT_COMMENT }
		public enum EventInstance { INSTANCE, BEGIN, END, CUMULATIVE }
		public enum EventAccess { PUBLIC, PRIVATE }
		public cmEvent() {}

		protected cmEvent( string _ID, EventClass _class, EventPriority _priority, EventInstance _type, string _description, string _value, DateTime _time, EventAccess _access = EventAccess.PUBLIC )
		{	
			eID				   = _ID;
			eClass			   = _class;
			ePriority 		   = _priority;
			eType 			   = _type;
			eDescription 	   = _description;
			eValue			   = _value;
			eTime_original	   = _time;
			eAccess			   = _access;
		}

		/// <summary>
		/// Time is always stamped as local DateTime.Now. Only the protected constructor accepts an
		/// explicit time.
		/// </summary>
		public static cmEvent makeEvent( string _ID, EventClass _class, EventPriority _priority, EventInstance _type, string _description, string _value, EventAccess access = EventAccess.PUBLIC )
		{
			return new cmEvent( _ID, _class, _priority, _type, _description, _value, System.DateTime.Now, access );
		}

		public override string ToString ()
		{
			// Produces local time to the second, then priority, class, instance kind, ID, value
			// and description, all comma-separated.
			return eTime_original.ToString( "yyyy-MM-dd HH:mm:ss" ) + "," + ePriority + ", " + eClass + ", " + eType 
					+ ", " + eID + ", " + eValue + ", " + eDescription ;
		}

		#region non-sanitary accessors
		public EventPriority ePriority;
		public String Priority
		{
			get { return ePriority.ToString(); }
		}

		public String eID;
		public String ID
		{
			get { return eID; }
		}

		public EventClass eClass;
		public String Class
		{
			get { return eClass.ToString(); }
		}

		public EventInstance eType;
		public String Type
		{
			get { return eType.ToString(); }
		}

		public String eDescription;
		public String Description
		{
			get { return eDescription; }
		}

		public String eValue;
		public String Value
		{
			get { return eValue; }
		}

		/// <summary>
		/// The DateTime is kept out of the XML and travels as the eTime string instead, so
		/// sub-second precision is lost on a round trip.
		/// </summary>
		[XmlIgnore]
		public DateTime eTime_original;
		public String Time
		{
			//this is always local time
			get { return eTime_original.ToString("yyyy-MM-dd HH:mm:ss"); }
		}

		public EventAccess eAccess;
		public String Access
		{
			get { return eAccess.ToString(); }
		}

		public DateTime FullTime
		{
			get { return eTime_original; }
		}
		#endregion

		#region sanitized accessors
		public String SafePriority
		{
			get { return SafeRegex(Priority); }
		}
		public String SafeID
		{
			get { return SafeRegex(eID); }
		}
		public String SafeClass
		{
			get { return SafeRegex(eClass.ToString()); }
		}
		public String SafeType
		{
			get { return SafeRegex(eType.ToString()); }
		}
		public String SafeDescription
		{
			get { return SafeRegex(eDescription); }
		}
		public String SafeValue
		{
			get { return SafeRegex(eValue); }
		}
		public string SafeTime
		{
			// The fixed date format yields only digits, dashes, spaces and colons, so it needs no
			// escaping.
			get { return eTime_original.ToString("yyyy-MM-dd HH:mm:ss"); }
		}
		public string SafeAccess
		{
			get { return SafeRegex(eAccess.ToString()); }
		}
		#endregion
		//internal functions

		protected static string SafeRegex( String str )
		{
			// Ampersands go first, then quotes, so a&"b becomes a%amp%%quot%b. A null field throws
			// here, because Regex.Replace rejects null input.
			return ReplaceQuote( ReplaceAmpersand( str ) );
		}
		protected static string ReplaceAmpersand( String str )
		{
			return Regex.Replace( str, @"[\&]" , "%amp%" );
		}
		protected static string ReplaceQuote( String str )
		{
			return Regex.Replace( str, @"['\x22]" , "%quot%" );
		}
		protected static string ReplaceNewLine( String str )
		{
			return Regex.Replace( str, @"[\n]" , "%newline%" );
		}

		#region Xml serialization members
		/// <summary>
		/// The exact timestamp of the cmEvent(s)
		/// </summary>
		/// <value>The time of the cmEvent</value>
		public string eTime {
			get { return eTime_original.ToString("yyyy-MM-dd HH:mm:ss"); }
			set {
				// Any unparsable or null string gives the event the load time rather than failing.
				if (!DateTime.TryParse(value, out eTime_original))
					eTime_original = DateTime.Now;
			}
		}
		#endregion
	}
}
