/*
 * Win screen that counts the final score up, lights stars as thresholds pass, then shows any new
 * high score and counts the bank up. Both Show overloads reset stars and labels, then start
 * CountUpScore, which chains SetNewHighScore and AddToBank. The three-argument form also fills the
 * bank label; the two-argument form hides the bank panel. Disabling the panel stops all of its
 * running coroutines.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using CSharpSynthHelpers;

public class WinPanelUI : MonoBehaviour {

	public Image[] stars;
	public GameObject[] starFlashs;
	public Sprite activeStarSprite;
	public Sprite inactiveStarSprite;

	public Text finalScore;
	public Text bestScore;
    public Text bankScore;
	public Text newHighScore;

    public GameObject scorePanel;
    public GameObject bankPanel;

	/// <summary>
	/// Star j lights once the count reaches j times this step, so with three stars the thresholds
	/// are 0, 100 and 200, and the first star lights at once.
	/// </summary>
	public const int starScoreStep = 100;

	int score;
	int highScore;
    int bank;

    /// <summary>
    /// Wait objects are created once and reused across coroutine runs.
    /// </summary>
    WaitForSeconds waitHalfASecond = new WaitForSeconds(0.5f);
    WaitForFixedUpdate waitForFixedUpdate = new WaitForFixedUpdate();
    WaitForSeconds waitAQuarterSecond = new WaitForSeconds(0.25f);

    public void Show(int ps, int hs, int bs) {
        
		score = ps;
		highScore = hs;
        bank = bs;

		for(int i=0; i<stars.Length; i++) {
			stars[i].sprite = inactiveStarSprite;
			starFlashs[i].SetActive(false);
		}

        scorePanel.SetActive(true);
        bestScore.text = highScore.ToString();
		bestScore.color = Color.white;
        bankScore.text = bank.ToString();
        newHighScore.gameObject.SetActive(false);

        StartCoroutine(CountUpScore());
	}

	public void Show(int ps, int hs) {
        
		score = ps;
		highScore = hs;

		for(int i=0; i<stars.Length; i++) {
			stars[i].sprite = inactiveStarSprite;
			starFlashs[i].SetActive(false);
		}

		scorePanel.SetActive(true);
		if(bankPanel != null) {
			bankPanel.SetActive(false);
		}
		bestScore.text = highScore.ToString();
		bestScore.color = Color.white;
		newHighScore.gameObject.SetActive(false);

		StartCoroutine(CountUpScore());
	}
    
    public void ShowForTutorial() {
        scorePanel.SetActive(false);
    }

	IEnumerator CountUpScore() {
		int i = 0;
		finalScore.text = i.ToString();
		// Counts up by 2 on each fixed update. If the score is odd, the last step is 1, so the
		// last value shown is the score.
		while(i <= score) {
			finalScore.text = i.ToString();

			for (int j = 0; j < stars.Length; j++) {
				// The sprite check makes each star light only once; sounds are defined for the
				// first three stars.
				if(i >= j*starScoreStep && stars[j].sprite != activeStarSprite) {
					stars[j].sprite = activeStarSprite;
					switch (j) {
						case 0:
							SFXManager.singleton.PlaySFX(SFXManager.SFX.StarEarned1);
							break;
						case 1:
							SFXManager.singleton.PlaySFX(SFXManager.SFX.StarEarned2);
							break;
						case 2:
							SFXManager.singleton.PlaySFX(SFXManager.SFX.StarEarned3);
							break;
					}
					starFlashs[j].SetActive(true);
				}
			}
			i = (i < score && i + 2 > score) ? score : i + 2;
			yield return waitForFixedUpdate;
		}

        yield return waitHalfASecond;

		// Only a score above the previous best shows the new best and the banner.
		if(score > highScore) {
            StartCoroutine(SetNewHighScore());
            yield return waitHalfASecond;
		}

        // Adds score minus old best; e.g. score 250 and best 180 add 70. A difference of zero or
        // less leaves AddToBank's loop unrun.
        StartCoroutine(AddToBank(score - highScore));
	}

    IEnumerator SetNewHighScore() {
        bestScore.text = score.ToString();
		bestScore.color = Color.yellow;
		yield return waitAQuarterSecond;
		newHighScore.gameObject.SetActive(true);
    }

    /// <summary>
    /// Uses bank as set by the three-argument Show; e.g. bank 500 and diff 7 show 502, 504, 506,
    /// then 507.
    /// </summary>
    IEnumerator AddToBank(int diff) {
        int bankScoreInt = bank;
		while(bankScoreInt < bank + diff) {
			// Steps by 2, and the last step stops at the target.
			bankScoreInt = Mathf.Min(bankScoreInt + 2, bank + diff);
            bankScore.text = bankScoreInt.ToString();
			yield return waitForFixedUpdate;
		}
    }

	void OnDisable() {
		StopAllCoroutines();
	}
}
