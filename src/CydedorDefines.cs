/*
 * Holds shared touch timing thresholds in seconds, a viewport click-distance limit, and the click
 * callback delegate.
 */
using UnityEngine;

public class CydedorDefines
{
	public delegate void ClickEvent (TouchableObject sender);
	
	public static double swipeTime = 0.1;
	public static double clickTime = 0.2;
	public static double doubleClickTime = 0.2;
	public static double longPressTime = 0.5;
	public static float clickDistanceMaxDifference = 0.025f;
}
