/*
 * Holds one audio clip per phoneme for a voice and keeps two lookups, from phoneme name to enum
 * value and from enum value to clip. Both lookups are rebuilt after Unity deserializes the asset,
 * or by Init for a voice built in code, which first creates one empty clip slot per enum name.
 * Callers then fetch clips by enum value or by name, and a missing entry throws.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Class to contain all clips required for a given voice
/// </summary>
public class TTSVoice : ScriptableObject, ISerializationCallbackReceiver {

	public PhonemeClip[] phonemeClips;

	/// <summary>
	/// Static, so every voice shares one name map, and it is replaced whenever any voice finishes
	/// deserializing.
	/// </summary>
	private static Dictionary<string, Phonemes> phonemeStringToEnum;
	private Dictionary<int, PhonemeClip> phonemeEnumToClip;

	public TTSVoice() {

	}

	public void OnBeforeSerialize() {

	}
		
	public void OnAfterDeserialize() {
		
		phonemeStringToEnum = new Dictionary<string, Phonemes>();

		foreach (Phonemes v in System.Enum.GetValues(typeof(Phonemes))) {
			phonemeStringToEnum.Add(v.ToString(), v);
		}

		phonemeEnumToClip = new Dictionary<int, PhonemeClip>();

		foreach (PhonemeClip v in phonemeClips) {

			try {
				// A second clip for the same phoneme throws here; the error is logged and the
				// first clip is kept.
				phonemeEnumToClip.Add((int)v.phoneme, v);
			}
			catch (System.ArgumentException) {
				Debug.LogError("Duplicate Phoneme Entry for " + v.phoneme);
			}
			
		}
	}

	public void Init() {
		string[] names = System.Enum.GetNames(typeof(Phonemes));

		phonemeClips = new PhonemeClip[names.Length];

		for(int i = 0; i<names.Length; i++) {

			phonemeClips[i] = new PhonemeClip();
			// Depends on the static name map from an earlier deserialization, because the call
			// below builds it only afterwards.
			phonemeClips[i].phoneme = PhonemeStringToEnum(names[i]);

		}
		// Maps the new clips: a voice made in code is never deserialized.
		OnAfterDeserialize();

	}
		
	public PhonemeClip GetPhonemeClipWithEnumVal(Phonemes phonemeEnumVal) {
		return phonemeEnumToClip[(int)phonemeEnumVal];
	}

	public PhonemeClip GetPhonemeClipWithStringVal(string phonemeStringVal) {
		
		Phonemes phonemeEnumVal = PhonemeStringToEnum(phonemeStringVal);

		return GetPhonemeClipWithEnumVal(phonemeEnumVal);
	}

	public static TTSVoice CreateInstance() {
		TTSVoice myAsset = CreateInstance<TTSVoice>();
		myAsset.Init();
		return myAsset;
	}

	/// <summary>
	/// Surrounding whitespace is ignored, so " AA " finds "AA"; an unknown name throws.
	/// </summary>
	public static Phonemes PhonemeStringToEnum(string phonemeString) {
		
		//cleanup ie remove whitespaces
		return phonemeStringToEnum[phonemeString.Trim()];
	}
}
