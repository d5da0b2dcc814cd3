/*
 * Quit button that is hidden in expo mode and otherwise fades in over one second after a
 * two-second delay.
 */
using UnityEngine;
using DG.Tweening;

public class QuitGameButton : MonoBehaviour {

	public CanvasGroup canvasGroup;    

    void Start() {
        if (GameManager.singleton.GetExpoMode()) {
			gameObject.SetActive(false);
			return;
		}

		if(canvasGroup == null) {
			canvasGroup = GetComponent<CanvasGroup>();
		}
		if(canvasGroup != null) {
			canvasGroup.alpha = 0;
			canvasGroup.DOFade(1, 1).SetDelay(2);
		}
    }

	public void Click() {
		Application.Quit();
	}
}
