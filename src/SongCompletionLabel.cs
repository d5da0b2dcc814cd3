/*
 * Shows the studio data's completion percentage, e.g. "75% complete"; in create mode it hides
 * itself at start.
 */
using UnityEngine;
using UnityEngine.UI;

public class SongCompletionLabel : MonoBehaviour {

	public Text label;
    
    void Start() {
        if(GameManager.SingletonExists() && GameManager.singleton.currentGameMode == GameModes.create) {
            gameObject.SetActive(false);
            return;
        }
    }

	public void UpdateLabel() {
		if(label == null) {
			label = GetComponent<Text>();
		}
		label.text = StudioManager.singleton.data.GetCompletionPercent().ToString() + "% complete";
	}

}
