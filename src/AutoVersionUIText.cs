/*
 * Shows "version " plus AutoVersion's string in a UI Text, using the one on this GameObject when
 * label is unassigned.
 */
using UnityEngine;
using UnityEngine.UI;

public class AutoVersionUIText : MonoBehaviour 
{
	public Text label;


	// Use this for initialization
	void Start () 
	{
		Find.ComponentIfNull<Text>(ref label, gameObject);
		label.text = "version " + AutoVersion.getVersion();
    }
}
