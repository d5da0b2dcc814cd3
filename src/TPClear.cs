/*
 * Unloads every atlas listed by TPackManager, then clears the manager, on both Awake and
 * OnDestroy.
 */
using UnityEngine;
public class TPClear : MonoBehaviour {


	void Awake() {
		Clear ();
	}

	void OnDestroy() {
		Clear ();
	}

	public void Clear() {
		for( int i = 0; i < TPackManager.loadedAtlases.Count; i++ )
		{
			TPackManager.getAtlas( TPackManager.loadedAtlases[i] ).unload();
		}
		TPackManager.clear();
	}
}
