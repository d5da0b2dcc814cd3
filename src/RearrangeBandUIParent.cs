/*
 * Singleton component exposing one GameObject reference, creativeModeUIParent, for other code to
 * reach.
 */
using UnityEngine;

public class RearrangeBandUIParent : MonoBehaviorSingleton<RearrangeBandUIParent>
{
	public GameObject creativeModeUIParent;
}
