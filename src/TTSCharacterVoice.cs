/*
 * Passes text, with this component's voice and speed settings, to the shared TTSReader instance.
 */
using UnityEngine;

public class TTSCharacterVoice : MonoBehaviour
{
    public TTSVoice voice;
    /// <summary>
    /// The Inspector slider limits speed to between 0 and 3.
    /// </summary>
    [Range(0f, 3f)]
    public float speed = 1f;

    public void StartSpeaking(string text)
    {
        MonoBehaviorSingleton<TTSReader>.singleton.StartSpeaking(text, voice, speed);
    }

    public void StartSpeakingGameText(string text)
    {
        MonoBehaviorSingleton<TTSReader>.singleton.StartSpeakingGameText(text, voice, speed);
    }
}
