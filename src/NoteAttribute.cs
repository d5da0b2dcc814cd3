/*
 * Property attribute that carries one read-only note string.
 */
using UnityEngine;

public class NoteAttribute : PropertyAttribute {
	public readonly string note;
	
	public NoteAttribute (string _note)
	{
		note = _note;
	}
}
