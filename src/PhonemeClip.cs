/*
 * Serializable pairing of a phoneme value with the audio clip that voices it.
 */
using UnityEngine;
using System;

[Serializable]
public class PhonemeClip
{
    public Phonemes phoneme;
    public AudioClip audioClip;
}
