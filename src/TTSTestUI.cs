/*
 * Sends the input field's text to the TTSReader singleton and, each frame, copies its revealed
 * words and phoneme string into two labels.
 */
using UnityEngine;
using UnityEngine.UI;

public class TTSTestUI : MonoBehaviour
{
    public InputField inputField;
    public Text currentWordsText;
    public Text currentPhonemesText;

    public void OnSpeakButtonClick()
    {
        currentWordsText.text = string.Empty;
        currentPhonemesText.text = string.Empty;
        TTSReader.singleton.StartSpeaking( inputField.text );
    }

    void Update()
    {
        // A label's update is skipped when its Text is unassigned.
        if( currentWordsText != null )
        {
            currentWordsText.text = TTSReader.singleton.currentWords;
        }
        
        if( currentPhonemesText != null )
        {
            currentPhonemesText.text = TTSReader.singleton.currentPhonemes;
        }
    }
}
