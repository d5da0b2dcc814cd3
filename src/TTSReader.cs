/*
 * Speaks text by chaining prerecorded phoneme clips from a TTSVoice and reveals the text in step
 * with the audio. Start parses the pronunciation asset into two parallel arrays that ReadText
 * binary-searches. The StartSpeaking overloads stop any current reading, refresh speed-dependent
 * state and start the ReadText coroutine. ReadText walks sentence fragments and words, strips
 * rich-text tags while remembering their closing tags, plays one clip per phoneme and waits for
 * each to end, and drives a linear string tween whose updates rebuild currentWords. StopSpeaking
 * clears that shared state, and OnDoneReading fires after the last fragment's pause.
 */
using DG.Tweening;
using Utils;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Linq;

public class TTSReader : MonoBehaviorSingleton<TTSReader>
{
    public TTSVoice voice;
    public TextAsset wordDictionaryTextAsset;
    public AudioSource audioSource;
    public float pauseLength = 0.5f;
    WaitForSeconds pauseWait;
    float prevPauseLength;
    [Range( 0, 3 )]
    public float speed = 1;
    float prevSpeed;
    [SerializeField]
    bool readNow;
    [MultilineAttribute]
    public string textToSpeak = "Eureka. A whole joy was reaping, but they've gone south. Go fetch azure mike duchamp.";
    /// <summary>
    /// Parallel arrays: the word at index i of wordDictionaryArray is pronounced by the
    /// space-separated phonemes at the same index of phonemeArray.
    /// </summary>
    string[] wordDictionaryArray;
    string[] phonemeArray;
    IEnumerator readCoroutine;

    string _currentWords;
    public string currentWords
    {
        get
        {
            return _currentWords;
        }
    }

    string _currentPhonemes;
    public string currentPhonemes
    {
        get
        {
            return _currentPhonemes;
        }
    }

    // document playback
    public TTSVoiceRecorder recorder;

    /// <summary>
    /// When set, each clip fades in over its first half and out over its second half.
    /// </summary>
    public bool fadeBetweenPhonemesToAvoidClicking;

    public delegate void DoneReadingDelegate();
    public event DoneReadingDelegate OnDoneReading;

    /// <summary>
    /// completedWords is the revealed text before the current word, tweeningWord is the partly
    /// revealed word, and tempEndTags holds the closing tags of rich-text tags still open,
    /// innermost first.
    /// </summary>
    string completedWords;
    string tweeningWord;
    string tempEndTags;

    void Reset()
    {
        // Unity calls Reset in the editor when the component is added or reset; an AudioSource is
        // added to the object if none is found.
        if( audioSource == null )
        {
            audioSource = GetComponent<AudioSource>();
        }
        if( audioSource == null )
        {
            gameObject.AddComponent<AudioSource>();
        }
    }

    void Start()
    {
        if( audioSource == null )
        {
            audioSource = GetComponent<AudioSource>();
        }
        // Without a CutsceneManager the source ignores AudioListener.pause, so speech goes on
        // while listener audio is paused.
        if( !CutsceneManager.SingletonExists() )
        {
            audioSource.ignoreListenerPause = true;
        }
        // Each non-empty line is "word  phonemes" with two spaces between them. Lines starting
        // with ";;;" are skipped and leave null slots. BinarySearch in ReadText only finds words
        // if the asset's lines are in OrdinalIgnoreCase order.
        string[] entries = wordDictionaryTextAsset.text.Split( new string[] { "\n" }, StringSplitOptions.RemoveEmptyEntries );
        wordDictionaryArray = new string[entries.Length];
        phonemeArray = new string[entries.Length];
        for( int i = 0; i < entries.Length; i++ )
        {
            if( entries[i].StartsWith( ";;;" ) )
            {
                continue;
            }
            string[] wordAndPhoneme = entries[i].Split( new string[] { "  " }, StringSplitOptions.RemoveEmptyEntries );
            wordDictionaryArray[i] = wordAndPhoneme[0];
            phonemeArray[i] = wordAndPhoneme[1];
        }
    }

    void Update()
    {
        if( readNow )
        {
            readNow = false;
            StartSpeaking( textToSpeak );
        }
    }

    public void StopSpeaking()
    {
        // Every tween is created with this reader as its id, so this kills the reveal tween; the
        // coroutine is stopped through the stored enumerator.
        DOTween.Kill( this );
        if( readCoroutine != null )
        {
            StopCoroutine( readCoroutine );
        }
        completedWords = string.Empty;
        tweeningWord = string.Empty;
        tempEndTags = string.Empty;
        _currentWords = string.Empty;
        _currentPhonemes = string.Empty;
    }

    public void StartSpeakingGameText( string gameTextKey )
    {
        StartSpeaking( MonoBehaviorSingleton<GameTextManager>.singleton.GetGameText( gameTextKey ) );
    }

    public void StartSpeakingGameText( string gameTextKey, TTSVoice newVoice, float newSpeed = 1 )
    {
        voice = newVoice;
        speed = newSpeed;
        StartSpeaking( MonoBehaviorSingleton<GameTextManager>.singleton.GetGameText( gameTextKey ) );
    }

    public void StartSpeaking( string text )
    {
        StartSpeaking( text, false );
    }

    public void StartSpeaking( string text, TTSVoice newVoice, float newSpeed = 1 )
    {
        voice = newVoice;
        speed = newSpeed;
        StartSpeaking( text, false );
    }

    public void StartSpeaking( string text, bool recordPhonemes )
    {
        StopSpeaking();
        textToSpeak = text;
        // For example, pauseLength 0.5 at speed 2 gives a 0.25 second wait. prevSpeed is refreshed
        // below on every call, so a speed change rebuilds the wait once.
        if( pauseWait == null || pauseLength != prevPauseLength || speed != prevSpeed )
        {
            pauseWait = new WaitForSeconds( pauseLength / speed );
            prevPauseLength = pauseLength;
        }
        // Pitch also scales the playback rate, which is why ReadText divides clip lengths by
        // speed.
        audioSource.pitch = speed;
        prevSpeed = speed;
        // Recording is turned off when there is no recorder, so ReadText never calls into a
        // missing one.
        if( recordPhonemes && recorder == null )
        {
            recordPhonemes = false;
        }
        readCoroutine = ReadText( textToSpeak, recordPhonemes );
        StartCoroutine( readCoroutine );
    }

    IEnumerator ReadText( string text, bool recordPhonemes = false )
    {
        // Fragments end at punctuation or line breaks, and each is followed by one pause; e.g.
        // "Eureka. A whole joy" gives "Eureka" and " A whole joy".
        string[] sentences = text.Split( new char[] { '.', '?', '!', ',', ':', ';', '\n', '\r' }, System.StringSplitOptions.RemoveEmptyEntries );
        int indexInOriginalText = 0;
        for( int i = 0; i < sentences.Length; i++ )
        {
            // Hyphens split words too, so "well-known" is read as two words.
            string[] words = sentences[i].Split( new char[] { ' ', '-' }, StringSplitOptions.RemoveEmptyEntries );
            for( int j = 0; j < words.Length; j++ )
            {
                string wordWithTags = words[j];
                // Removes every "<...>" tag from the word. Opening b, i, color and size tags
                // prepend their closing tag to tempEndTags, so nested tags close in reverse order.
                // Closing tags fall to the default branch and are only stripped; e.g. "<b>big</b>"
                // pushes "</b>" and leaves "big".
                while( words[j].Contains( "<" ) && words[j].Contains( ">" ) )
                {
                    int startIndex = words[j].IndexOf( "<", StringComparison.Ordinal );
                    int endIndex = words[j].IndexOf( ">", StringComparison.Ordinal );
                    int tagLength = endIndex - startIndex + 1;
                    string tag = words[j].Substring( startIndex, tagLength );
                    switch( tag )
                    {
                        case "<b>":
                            tempEndTags = "</b>" + tempEndTags;
                            break;
                        case "<i>":
                            tempEndTags = "</i>" + tempEndTags;
                            break;
                        default:
                            if( tag.StartsWith( "<color" ) )
                            {
                                tempEndTags = "</color>" + tempEndTags;
                            }
                            else if( tag.StartsWith( "<size" ) )
                            {
                                tempEndTags = "</size>" + tempEndTags;
                            }
                            break;
                    }
                    words[j] = words[j].Remove( startIndex, tagLength );
                }

                if( words[j].Length > 0 )
                {
                    string scrubbedText = words[j];
                    // The quoteless form is only used for the lookup; words[j] keeps its quotes so
                    // it can still be found in the original text.
                    scrubbedText = scrubbedText.Replace( "\"", string.Empty ); // remove quotes for searching the list
                    int indexInWordDictionary = Array.BinarySearch<string>( wordDictionaryArray, scrubbedText, StringComparer.OrdinalIgnoreCase );
                    List<string> soundItOut = new List<string>();
                    string[] phonemesInWord;
                    if( indexInWordDictionary >= 0 )
                    {
                        phonemesInWord = phonemeArray[indexInWordDictionary].Split( new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries );
                    }
                    else
                    {
                        GlobalUtils.DebugLog( "word not in dictionary: " + words[j] );
                        // segment the word into letters for a best guess of pronunciation
                        bool isNotAcronym = !words[j].Equals( words[j].ToUpper(), StringComparison.Ordinal );
                        if( isNotAcronym )
                        {
                            // Each letter maps to the first Phonemes name that starts with it,
                            // ignoring case; a letter with no such name is dropped.
                            for( int k = 0; k < words[j].Length; k++ )
                            {
                                string letter = words[j].Substring( k, 1 );
                                string letterName = Enum.GetNames( typeof( Phonemes ) ).Where( p => p.StartsWith( letter, StringComparison.OrdinalIgnoreCase ) ).FirstOrDefault();
                                if( !string.IsNullOrEmpty( letterName ) )
                                {
                                    soundItOut.Add( letterName );
                                }
                            }
                        }
                        else
                        {
                            // Acronyms are spelled out: each letter is looked up as a dictionary
                            // word and its whole pronunciation is appended.
                            for( int k = 0; k < words[j].Length; k++ )
                            {
                                string letter = words[j].Substring( k, 1 );
                                int letterIndexInWordDictionary = Array.BinarySearch<string>( wordDictionaryArray, letter, StringComparer.OrdinalIgnoreCase );
                                if( letterIndexInWordDictionary >= 0 )
                                {
                                    soundItOut.AddRange( phonemeArray[letterIndexInWordDictionary].Split( new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries ) );
                                }
                            }
                        }
                        phonemesInWord = soundItOut.ToArray();
                    }
                    // This first pass sums the playing time of the clips that exist, at the
                    // current speed, to time the reveal tween; e.g. clips of 0.2 and 0.3 seconds
                    // at speed 2 give 0.25. Missing clips are skipped here and in the playback
                    // loop, so the two passes agree.
                    float pronunciationLength = 0;
                    for( int k = 0; k < phonemesInWord.Length; k++ )
                    {
                        string phoneme = phonemesInWord[k];
                        // Tokens longer than two characters keep only their first two, e.g. "AB1"
                        // becomes "AB".
                        if( phoneme.Length > 2 )
                        {
                            phoneme = phoneme.Substring( 0, 2 );
                        }
                        Phonemes phonemeEnum = TTSVoice.PhonemeStringToEnum( phoneme );
                        PhonemeClip phonemeClip = voice.GetPhonemeClipWithEnumVal( phonemeEnum );
                        if( phonemeClip == null )
                        {
                            continue;
                        }
                        pronunciationLength += phonemeClip.audioClip.length / speed;
                    }
                    // Finds where the stripped word begins at or after the last position. The text
                    // before it becomes the completed part, then the position moves past the word.
                    int wordIndex = text.IndexOf( words[j], indexInOriginalText, StringComparison.Ordinal );
                    // A tag inside the word splits it in the text, so the tagged form is used instead.
                    int wordLengthInText = wordIndex >= 0 ? words[j].Length : wordWithTags.Length;
                    indexInOriginalText = wordIndex >= 0 ? wordIndex : text.IndexOf( wordWithTags, indexInOriginalText, StringComparison.Ordinal );
                    UpdateCurrentWords( text, indexInOriginalText );
                    indexInOriginalText += wordLengthInText;
                    // The tween must be created after UpdateCurrentWords, whose Kill would
                    // otherwise remove it. It grows tweeningWord from empty to the full word over
                    // the summed clip time.
                    DOTween.To(
                        () => tweeningWord,
                        x => tweeningWord = x,
                        words[j],
                        pronunciationLength ).SetEase( Ease.Linear ).SetId( this ).OnUpdate( UpdateCurrentWordsOnTweenUpdate );

                    for( int k = 0; k < phonemesInWord.Length; k++ )
                    {
                        string phoneme = phonemesInWord[k];
                        if( phoneme.Length > 2 )
                        {
                            phoneme = phoneme.Substring( 0, 2 );
                        }
                        Phonemes phonemeEnum = TTSVoice.PhonemeStringToEnum( phoneme );
                        PhonemeClip phonemeClip = voice.GetPhonemeClipWithEnumVal( phonemeEnum );
                        if( phonemeClip == null )
                        {
                            continue;
                        }
                        audioSource.clip = phonemeClip.audioClip;
                        audioSource.Play();
                        _currentPhonemes += phoneme + " ";
                        if( recordPhonemes )
                        {
                            recorder.StartRecordPhoneme( phonemeEnum );
                        }
                        // With fading on, the volume follows a triangle: for a 1000-sample clip it
                        // rises to 1 at sample 500 and falls back to 0.5 by sample 750.
                        int clipSamples = audioSource.clip.samples;
                        int fadeIntervalSamples = clipSamples / 2;
                        int endFadeSample = clipSamples - fadeIntervalSamples;
                        while( audioSource.isPlaying )
                        {
                            if( fadeBetweenPhonemesToAvoidClicking )
                            {
                                if( audioSource.timeSamples < fadeIntervalSamples )
                                {
                                    audioSource.volume = ( float )audioSource.timeSamples / ( float )fadeIntervalSamples;
                                }
                                else if( audioSource.timeSamples > endFadeSample )
                                {
                                    audioSource.volume = 1 - ( float )( audioSource.timeSamples - endFadeSample ) / ( float )fadeIntervalSamples;
                                }
                                GlobalUtils.DebugLog( audioSource.clip.name + " " + audioSource.volume );
                            }
                            // Waits one frame at a time, so the next phoneme starts only after
                            // this clip stops.
                            yield return null;
                        }

                        if( recordPhonemes )
                        {
                            recorder.EndRecordPhoneme( phonemeEnum );
                        }
                    }
                }
                else
                {
                    // A word made only of tags moves the position past its tagged form without
                    // speaking.
                    indexInOriginalText = text.IndexOf( wordWithTags, indexInOriginalText, StringComparison.Ordinal ) + wordWithTags.Length;
                    UpdateCurrentWords( text, indexInOriginalText );
                }
                
                // end tags
                if( wordWithTags.Contains( "</b>" ) )
                {
                    tempEndTags = tempEndTags.Replace( "</b>", string.Empty );
                }
                if( wordWithTags.Contains( "</i>" ) )
                {
                    tempEndTags = tempEndTags.Replace( "</i>", string.Empty );
                }
                if( wordWithTags.Contains( "</color>" ) )
                {
                    tempEndTags = tempEndTags.Replace( "</color>", string.Empty );
                }
                if( wordWithTags.Contains( "</size>" ) )
                {
                    tempEndTags = tempEndTags.Replace( "</size>", string.Empty );
                }
            }
            // Jumps to the start of the next fragment, past the punctuation between them, or to
            // the end of the text after the last fragment, before pausing.
            if( i < sentences.Length - 1 )
            {
                indexInOriginalText = text.IndexOf( sentences[i + 1], indexInOriginalText, StringComparison.Ordinal );
            }
            else
            {
                indexInOriginalText = text.Length;
            }
            UpdateCurrentWords( text, indexInOriginalText );
            yield return pauseWait;
        }
        if( OnDoneReading != null )
        {
            OnDoneReading();
        }
    }

    private void UpdateCurrentWords( string text, int indexInOriginalText )
    {
        DOTween.Kill( this );
        // A position at or past the end shows the whole text; otherwise the prefix before it is
        // shown, e.g. position 6 in "Eureka. A" gives "Eureka".
        if( indexInOriginalText >= text.Length )
        {
            _currentWords = text;
        }
        else
        {
            _currentWords = text.Substring(0, indexInOriginalText);
        }
        completedWords = _currentWords;
        tweeningWord = string.Empty;
    }

    public void UpdateCurrentWordsOnTweenUpdate()
    {
        // Once the whole text is shown, late tween updates no longer overwrite it.
        if( _currentWords != textToSpeak )
        {
            _currentWords = completedWords + tweeningWord + tempEndTags;
        }
    }
}
