using System;
using System.Collections.Generic;
using UnityEngine;
namespace Castle {
	/// <summary>
	/// This is the only class that the user sees in the cm namespace. As per its name, it is meant to
	/// manage all of your previously recorded cmEvents. Each manager handles a Metrics Manger instance,
	/// a box that is installed onto each of your individual Castle computers and aggregates events before
	/// sending them up, although, the architecture lends itself to be easily extendable to a variety
	/// of writers and even users.
	/// </summary>
	public class cmManager {
		/// <summary>
		/// Process-wide instance created on first get() call.
		/// </summary>
		static protected cmManager cm = null;
		
		protected LinkedList<cmEvent> eventList;
		protected List<cmWriter> writerList;
		private cmEvent.EventPriority priorityThreshold;
		
		protected cmManager()
		{
			eventList     = new LinkedList<cmEvent>();
			writerList    = new List<cmWriter>();
			// VERBOSE, the least important level, lets every event through by default.
			priorityThreshold = cmEvent.EventPriority.VERBOSE;
		}
		
		/// <summary>
		/// Gets the cmManager instance, creating it on first use. This is meant to
		/// be called statically.
		/// </summary>
		/// <returns>The cmManager.</returns>
		static public cmManager get() 
		{ 
			if( cm == null )
			{	
				cm = new cmManager();
			}
			
			return cm; 
		} //
		
		public override string ToString()
		{
			string returnString = string.Empty;
			foreach ( cmEvent e in eventList )
			{
				returnString += e.ToString() + "\n";
			}	
			return returnString;
		}
		
		/// <summary>
		/// This is called by cmEvent.makeEvent(..). Note that when using the provided interface this is the
		/// only function we should use, however, it should be noted that this is still publicly exported.
		/// </summary>
		/// <param name="eventItem">Event item.</param>
		public void addEvent( cmEvent eventItem )
		{
			// Events less important than the threshold or with an empty id are dropped before
			// storage and writers.
			if ( eventItem.ePriority <= priorityThreshold && eventItem.ID != string.Empty )
			{
				eventList.AddLast( eventItem );
				// Writers receive each event right after it is stored, in the order they were
				// added.
				foreach( cmWriter writer in writerList )
					writer.onNewEvent( eventItem );
			}
		}
		
		/// <summary>
		/// Overload for adding the event directly. This is not really used anywhere but can be.
		/// </summary>
		/// <param name="_ID">I.</param>
		/// <param name="_class">Class.</param>
		/// <param name="_priority">Priority.</param>
		/// <param name="_type">Type.</param>
		/// <param name="_description">Description.</param>
		/// <param name="_value">Value.</param>
		public void addEvent( string _ID, cmEvent.EventClass _class, cmEvent.EventPriority _priority, cmEvent.EventInstance _type, string _description, string _value)
		{
			addEvent( cmEvent.makeEvent( _ID, _class, _priority, _type, _description, _value) );
		}

		public static void AddEvent( cmEvent eventItem )
		{
			get().addEvent( eventItem );
		}
		public static void AddEvent( string _ID, cmEvent.EventClass _class, cmEvent.EventPriority _priority, cmEvent.EventInstance _type, string _description, string _value)
		{
			AddEvent( cmEvent.makeEvent( _ID, _class, _priority, _type, _description, _value) );
		}

		public static void SetPriorityThreshold(cmEvent.EventPriority priorityThreshold)
		{
			get().priorityThreshold = priorityThreshold;
		}

		public LinkedList<cmEvent> getEventList()
		{
			// The internal list itself is returned, so callers can change the stored events.
			return eventList;
		}
		
		public void addWriter( cmWriter writer )
		{
			writerList.Add(writer);
		}
		
		public static void AddWriter( cmWriter writer )
		{
			get().addWriter(writer);
		}
		
		public static bool HasWriter()
		{
			return get().writerList.Count > 0;
		}
	}
}
