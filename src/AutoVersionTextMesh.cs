/*
 * Shows "version " plus AutoVersion's string on a TextMesh, using the one on this GameObject when
 * tm is unassigned.
 */
using UnityEngine;

public class AutoVersionTextMesh : MonoBehaviour 
{
	public TextMesh tm;


	// Use this for initialization
	void Start () 
	{
		Find.ComponentIfNull<TextMesh>(ref tm, gameObject);
		tm.text = "version " + AutoVersion.getVersion();
    }
}
