using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using CSharpSynthHelpers;
using UnityEngine.UI;

/// <summary>
/// Manages the on-screen UI of the Studio.
/// Moves panels up and down to open and close them, respectively.
/// </summary>
public class Rack : MonoBehaviorSingleton<Rack>
{
    /// <summary>
    /// Parent of the display panel.
    /// </summary>
    public RectTransform displayParentTransform;
    
    /// <summary>
    /// The default y-position of the display panel.
    /// </summary>
    private float displayParentDefaultPosY;
    
    /// <summary>
    /// The current key.
    /// </summary>
    public Image displayRackKeyImage;
    
    /// <summary>
    /// The current scale.
    /// </summary>
    public Image displayRackScaleImage;
    
    /// <summary>
    /// The current BPM.
    /// </summary>
    public Text displayRackBPMLabel;

    /// <summary>
    /// Parent of the BPM Rack (popups after one clicks the displayed BPM)
    /// </summary>
    public RectTransform bpmRackParentTransform;
    /// <summary>
    /// Image of the BPM Rack.
    /// </summary>
    public Image bpmRackParentImage;
    /// <summary>
    /// The exact bpm as a label.
    /// </summary>
    public Text bpmRackLabel;
    /// <summary>
    /// The bpm slider that can be manipulated.
    /// </summary>
    public Slider bpmSlider;
    /// <summary>
    /// Whether or not the rack is open.
    /// </summary>
    private bool bpmRackIsOpen = false;
    /// <summary>
    /// Offset to move the rack into position.
    /// </summary>
    private float bpmRackOffsetY;
    /// <summary>
    /// Minimum and maximum bpm.
    /// </summary>
    private float bpmMin = 30, bpmMax = 300;
    /// <summary>
    /// Whether or not the bpm gets adjusted with one of the big buttons on the bpm rack.
    /// </summary>
    private bool bpmValueChangedByButton = false;

    /// <summary>
    /// Parent of the Key and Scale Rack (both use the same, since they are mutually exclusive)
    /// </summary>
    public RectTransform scaleKeyRackParentTransform;
    /// <summary>
    /// Parent of the keys.
    /// </summary>
    public GameObject keySpriteGO;
    /// <summary>
    /// Parent of the scales.
    /// </summary>
    public GameObject scaleSpriteGO;
    /// <summary>
    /// Whether or not the scale rack is open.
    /// </summary>
    private bool scaleRackIsOpen = false;
    /// <summary>
    /// Whether or not the key rack is open.
    /// </summary>
    private bool keyRackIsOpen = false;
    /// <summary>
    /// Offset to move the rack into position.
    /// </summary>
    private float scaleKeyRackOffsetY;
    /// <summary>
    /// Rows (up to 4) of scales/keys.
    /// </summary>
    private const int keyScaleRows = 4;
    /// <summary>
    /// Height of each row.
    /// </summary>
    private const float keyScaleRowHeight = -29.9f;
    /// <summary>
    /// Width of each column.
    /// </summary>
    private const float keyScaleColWidth = 342.4f;
    /// <summary>
    /// The selection indicator to show what key/scale is currently selected.
    /// </summary>
    public RectTransform selectionIndicator;
    /// <summary>
    /// The default position of the selection indicator (top left).
    /// </summary>
    private Vector2 selectionIndicatorDefaultPos;
    /// <summary>
    /// All the different key textures.
    /// </summary>
    public KeySprite[] keySprites;
    /// <summary>
    /// All the different scale textures.
    /// </summary>
    public ScaleSprite[] scaleSprites;
    /// <summary>
    /// Links key to its texture.
    /// </summary>
    private Dictionary<MidiMiddleRowNotes, Sprite> keySpriteDictionary;
    /// <summary>
    /// Links scale to its texture.
    /// </summary>
    private Dictionary<Scales, Sprite> scaleSpriteDictionary;

    /// <summary>
    /// Parent of the channel mixer rack.
    /// </summary>
    public RectTransform mixerParentTransform;
    /// <summary>
    /// Image of the channel mixer rack.
    /// </summary>
    public Image mixerParentImage;
    /// <summary>
    /// Whether or not the mixer is open.
    /// </summary>
    private bool mixerIsOpen = false;
    /// <summary>
    /// Offset to move the rack into position.
    /// </summary>
    private float mixerParentOffsetY;
    /// <summary>
    /// The button on the display that opens the mixer.
    /// </summary>
    public Toggle mixerButton;
    /// <summary>
    /// Whether or not the mixer stuff gets executed when we turn off the light ourselves.
    /// </summary>
    private bool mixerDoStuffOnValueChange = true;
    /// <summary>
    /// Mute buttons for the mixer channels.
    /// </summary>
    public Toggle[] muteButtons;
    /// <summary>
    /// Solo buttons for the mixer channels.
    /// </summary>
    public Toggle[] soloButtons;
    /// <summary>
    /// Array that shows the order of channels currently in the soundboard, played when we click load.
    /// </summary>
    public RackSoundboardChannel[] soundboardChannels;
    /// <summary>
    /// Whether or not the studio was playing when we clicked to move a slider in the mixer.
    /// </summary>
    private bool studioManagerWasPlaying = false;
    /// <summary>
    /// The last position they song was at.
    /// </summary>
    private int studioManagerPrevPosition = 0;

    /// <summary>
    /// Open and close time for the UI panels (in seconds).
    /// </summary>
    private float openCloseTime = 1f;
    /// <summary>
    /// Whether or not the parent is tweening (opening or closing).
    /// </summary>
    public bool tweeningParent = false;
    /// <summary>
    /// Close the UI overlay when you click off if applicable.
    /// </summary>
    public GameObject closeOutsideButton;
    /// <summary>
    /// Slider for the volume options
    /// </summary>
    public Slider[] sliders;

    /// <summary>
    /// The game object this class is attached to; both BPM and Key/Scale rack only get enabled
    /// when someone interacts with it since they're not supposed to always show.
    /// </summary>
    public GameObject myGameObject;

    /// <summary>
    /// The parent GameObject of all studio UI.
    /// </summary>
    public GameObject creativeModeUIParent;

    /// <summary>
    /// The switchInstrument buttons
    /// </summary>
    public SwitchInstrumentButton[] switchButtons;

    /// <summary>
    /// Load relevant images, calculate positions for the panels.
    /// </summary>
    private void Awake()
    {
        // assign sprites to dictionary
        keySpriteDictionary = new Dictionary<MidiMiddleRowNotes, Sprite>();
        // Dictionary.Add throws on a duplicate key, so each key may appear only once in
        // keySprites; a key left out makes ChangeKey throw when it looks up the sprite.
        for (int i = 0; i < keySprites.Length; i++)
        {
            keySpriteDictionary.Add(keySprites[i].key, keySprites[i].sprite);
        }
        scaleSpriteDictionary = new Dictionary<Scales, Sprite>();
        // The same rule holds for scaleSprites: each scale once, and every scale that ChangeScale
        // can receive must be listed.
        for (int i = 0; i < scaleSprites.Length; i++)
        {
            scaleSpriteDictionary.Add(scaleSprites[i].scale, scaleSprites[i].sprite);
        }

        // set positions of the three panels
        displayParentDefaultPosY = (displayParentTransform.sizeDelta.y * 0.5f);
        // Each rack opens by moving the display parent up by that rack's full height, so a rack's
        // height is its open offset.
        bpmRackOffsetY = bpmRackParentTransform.sizeDelta.y;
        scaleKeyRackOffsetY = scaleKeyRackParentTransform.sizeDelta.y;
        mixerParentOffsetY = mixerParentTransform.sizeDelta.y;

        // the display panel stays active, the racks
        // that are not open get disabled
        displayParentTransform.gameObject.SetActive(true);
        DisableInactive();
        closeOutsideButton.SetActive(false);

        // default positions should be in a known state
        // by default
        ResetAllPositions();

        // StudioLoaded needs StudioManager and GameManager data, so it waits for the creative UI
        // event; without a StudioManager the displays keep their inspector values.
        if (MonoBehaviorSingleton<StudioManager>.SingletonExists())
        {
            MonoBehaviorSingleton<StudioManager>.singleton.CreativeUILoadedEvent += StudioLoaded;         
        }
    }

    /// <summary>
    /// Determine default selection indicator position.
    /// </summary>
    private void Start()
    {
        if (myGameObject == null)
        {
            myGameObject = gameObject;
        }
        // This is the anchored position of the top-left cell; the column width and row height step
        // away from it.
        selectionIndicatorDefaultPos = new Vector2(-493f, 43f);
    }
    
    /// <summary>
    /// Called when the studio loads.
    /// </summary>
    private void StudioLoaded()
    {
        // It unsubscribes at once, so only the first load seeds key, scale and BPM from song data.
        MonoBehaviorSingleton<StudioManager>.singleton.CreativeUILoadedEvent -= StudioLoaded;
    
        ChangeKey(MonoBehaviorSingleton<GameManager>.singleton.songData.key);
        ChangeScale(MonoBehaviorSingleton<GameManager>.singleton.songData.scale);
        // The slider runs from 0 to 1 over bpmMin to bpmMax; for example 165 BPM gives
        // (165-30)/270 = 0.5.
        bpmSlider.value = GlobalUtils.Normalize(MonoBehaviorSingleton<StudioManager>.singleton.data.bpm, bpmMin, bpmMax);
        displayRackBPMLabel.text = MonoBehaviorSingleton<StudioManager>.singleton.data.bpm.ToString();
        bpmRackLabel.text = MonoBehaviorSingleton<StudioManager>.singleton.data.bpm.ToString();
        
    }

    /// <summary>
    /// Subscribe to song change evenet.
    /// </summary>
    private void OnEnable()
    {
        // UnitySynthTest must already exist when this component is enabled, because its MIDI file
        // is dereferenced here with no check.
        MonoBehaviorSingleton<UnitySynthTest>.singleton.sequencedMidiFile.SongLevelChangeEvent += SongChanged;       

        base.OnEnable();
    }

    /// <summary>
    /// Unsubscribe to song change event.
    /// </summary>
    private void OnDisable()
    {
        // While the application quits, the singletons may already be gone, so unsubscribing is
        // skipped.
        if (GlobalUtils.singleton != null && !GlobalUtils.singleton.applicationQuitting &&
            MonoBehaviorSingleton<UnitySynthTest>.SingletonExists() &&
            MonoBehaviorSingleton<UnitySynthTest>.singleton.sequencedMidiFile != null)
        {
            MonoBehaviorSingleton<UnitySynthTest>.singleton.sequencedMidiFile.SongLevelChangeEvent -=
                SongChanged;
        }
    }

    /// <summary>
    /// Called when a new song is loaded.
    /// </summary>
    private void SongChanged()
    {
        MonoBehaviorSingleton<UnitySynthTest>.singleton.cacheData.Clear();
    }

    /// <summary>
    /// Disables the three panels by default, so they are off-screen.
    /// </summary>
    private void DisableInactive()
    {
        if (!bpmRackIsOpen)
        {
            bpmRackParentTransform.gameObject.SetActive(false);
        }

        if (!scaleRackIsOpen && !keyRackIsOpen)
        {
            scaleKeyRackParentTransform.gameObject.SetActive(false);
        }

        if (!mixerIsOpen)
        {
            mixerParentTransform.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Resets all the positions of the panels to a known state.
    /// </summary>
    private void ResetAllPositions()
    {
        // Killing the tween first stops an unfinished open or close from moving the panel back
        // after the reset.
        KillAllTweens();
        displayParentTransform.anchoredPosition = new Vector2(0, displayParentDefaultPosY);
        bpmRackIsOpen = false;
        scaleRackIsOpen = false;
        keyRackIsOpen = false;
        mixerIsOpen = false;
        // Every open flag was cleared above, so all three racks are always hidden here.
        DisableInactive();
    }

    /// <summary>
    /// Close all racks by moving them off-screen.
    /// </summary>
    public void Close()
    {
        // The racks stay active until the close tween ends; NotTweeningParent then hides them, so
        // they stay visible while the panel slides down.
        TurnOffMixerLight();
        KillAllTweens();
        tweeningParent = true;
        displayParentTransform.DOAnchorPos(
            new Vector2(0, displayParentDefaultPosY), openCloseTime).OnComplete(NotTweeningParent);
        bpmRackIsOpen = false;
        scaleRackIsOpen = false;
        keyRackIsOpen = false;
        mixerIsOpen = false;

        closeOutsideButton.SetActive(false);
    }

    public void HideAllUI()
    {
        creativeModeUIParent.SetActive(false);
    }


    public void ShowRack(bool val)
    {
        myGameObject.SetActive(val);
    }

    /// <summary>
    /// Called after the panel has finished opening/closing.
    /// </summary>
    private void NotTweeningParent()
    {
        tweeningParent = false;
        DisableInactive();
    }
    /// <summary>
    /// Stop all tweens so panels dont move unintentionally.
    /// </summary>
    private void KillAllTweens()
    {
        // Only the display parent is tweened; the racks ride on it as children, so this covers
        // every panel movement.
        DOTween.Kill(displayParentTransform);
    }

    /// <summary>
    /// Open the rack by moving it onto the display panel.
    /// </summary>
    /// <param name="yOffset">y-offset that moves the rack into position</param>
    private void OpenRack(float yOffset)
    {
        // tweeningParent stays true until the tween completes, which silences button sounds and
        // makes IsOpen report true during the motion.
        tweeningParent = true;
        closeOutsideButton.SetActive(true);
        //if the switch instrument panel is open, close it
        if (MonoBehaviorSingleton<SwitchInstrumentPanel>.singleton.isOpen)
        {
            MonoBehaviorSingleton<SwitchInstrumentPanel>.singleton.CloseWindow();
        }
        displayParentTransform.DOAnchorPos(
            new Vector2(0, displayParentDefaultPosY + yOffset), openCloseTime).OnComplete(NotTweeningParent);
    }

    /// <summary>
    /// Turns the mixer off and does not execute on toggled event
    /// </summary>
    private void TurnOffMixerLight()
    {
        if (mixerButton.isOn)
        {
            mixerDoStuffOnValueChange = false;
            // Setting isOn fires the toggle's value-changed handler, which calls ShowMixer; the
            // flag makes that call return without reopening or closing anything.
            mixerButton.isOn = false;
        }
    }

    /// <summary>
    /// Show the BPM Rack (Close it if already open)
    /// </summary>
    public void ShowBPMRack()
    {
        TurnOffMixerLight();
        MonoBehaviorSingleton<SFXManager>.singleton.PlaySFX(SFXManager.SFX.RackButton);
        if (bpmRackIsOpen)
        {
            Close();
        }
        else
        {
            ResetAllPositions();
            bpmRackIsOpen = true;
            bpmRackParentTransform.gameObject.SetActive(true);
            OpenRack(bpmRackOffsetY);
        }
    }

    /// <summary>
    /// Show scaleKeyRack (in scale mode). Close it if already open.
    /// </summary>
    public void ShowScaleRack()
    {
        TurnOffMixerLight();
        if (scaleRackIsOpen)
        {
            MonoBehaviorSingleton<SFXManager>.singleton.PlaySFX(SFXManager.SFX.RackButton);
            Close();
        }
        else if (keyRackIsOpen)
        {
            // Switching from key to scale keeps the shared rack in place and only swaps its
            // content.
            KeyMasterScaleMode();
        }
        else
        {
            ResetAllPositions();
            KeyMasterScaleMode();
            scaleKeyRackParentTransform.gameObject.SetActive(true);
            OpenRack(scaleKeyRackOffsetY);
        }
    }

    /// <summary>
    /// Show scaleKeyRack (in key mode). Close it if already open.
    /// </summary>
    public void ShowKeyRack()
    {
        TurnOffMixerLight();
        if (keyRackIsOpen)
        {
            MonoBehaviorSingleton<SFXManager>.singleton.PlaySFX(SFXManager.SFX.RackButton);
            Close();
        }
        else if (scaleRackIsOpen)
        {
            KeyMasterKeyMode();
        }
        else
        {
            ResetAllPositions();
            KeyMasterKeyMode();
            scaleKeyRackParentTransform.gameObject.SetActive(true);
            OpenRack(scaleKeyRackOffsetY);
        }
    }

    /// <summary>
    /// Show Mixer Rack. Close it if already open.
    /// </summary>
    public void ShowMixer()
    {
        // This consumes the flag set in TurnOffMixerLight, so only the programmatic toggle change
        // is ignored.
        if (!mixerDoStuffOnValueChange)
        {
            mixerDoStuffOnValueChange = true;
            return;
        }
        MonoBehaviorSingleton<SFXManager>.singleton.PlaySFX(SFXManager.SFX.RackButton);
        if (mixerIsOpen)
        {
            Close();
        }
        else
        {
            ResetAllPositions();
            mixerIsOpen = true;
            mixerParentTransform.gameObject.SetActive(true);
            OpenRack(mixerParentOffsetY);
        }
    }

    /// <summary>
    /// If StudioManager is playing, stop it and make a note of where it was.
    /// </summary>
    private void StopStudioManagerIfPlaying()
    {
        studioManagerWasPlaying = MonoBehaviorSingleton<StudioManager>.singleton.isPlaying;
        // currentlyPlaying is taken as one past the step to resume from, so 0 and 1 both resume at
        // step 0.
        if (MonoBehaviorSingleton<StudioManager>.singleton.currentlyPlaying > 0)
        {
            studioManagerPrevPosition = MonoBehaviorSingleton<StudioManager>.singleton.currentlyPlaying - 1;
        }
        else
        {
            studioManagerPrevPosition = 0;
        }
        if (studioManagerWasPlaying)
        {
            MonoBehaviorSingleton<StudioManager>.singleton.PlaySong(false, studioManagerPrevPosition);
        }
    }

    /// <summary>
    /// Restart StudioManager playback after changing a setting.
    /// </summary>
    private void StartStudioManagerIfWasPlaying()
    {
        if (studioManagerWasPlaying)
        {
            MonoBehaviorSingleton<StudioManager>.singleton.PlaySong(true, studioManagerPrevPosition);
        }
    }

    /// <summary>
    /// Change the key of StudioManager/UnitySynth, potentially restarting playback.
    /// </summary>
    /// <param name="newKey">The new key</param>
    public void ChangeKey(CSharpSynthHelpers.MidiMiddleRowNotes newKey)
    {
        StopStudioManagerIfPlaying();
        
        MonoBehaviorSingleton<StudioManager>.singleton.data.key = newKey;
        MonoBehaviorSingleton<UnitySynthTest>.singleton.sequencedMidiFile.Key = newKey;
        MonoBehaviorSingleton<UnitySynthTest>.singleton.songData.key = newKey;
        
        StartStudioManagerIfWasPlaying();
        MoveSelectionIndicator(newKey);
        displayRackKeyImage.sprite = keySpriteDictionary[newKey];
    }

    /// <summary>
    /// Change the scale of StudioManager/UnitySynth, potentially restarting playback.
    /// </summary>
    /// <param name="newScale">The new scale</param>
    public void ChangeScale(CSharpSynthHelpers.Scales newScale)
    {
        StopStudioManagerIfPlaying();
        
        MonoBehaviorSingleton<StudioManager>.singleton.data.scale = newScale;
        MonoBehaviorSingleton<UnitySynthTest>.singleton.sequencedMidiFile.Scale = newScale;
        MonoBehaviorSingleton<UnitySynthTest>.singleton.songData.scale = newScale;
        
        StartStudioManagerIfWasPlaying();
        MoveSelectionIndicator(newScale);
        displayRackScaleImage.sprite = scaleSpriteDictionary[newScale];
    }

    /// <summary>
    /// Move the selection indicator based on the new key.
    /// </summary>
    /// <param name="newKey">The new key</param>
    private void MoveSelectionIndicator(CSharpSynthHelpers.MidiMiddleRowNotes newKey)
    {
        // Keys run from 60 to 71, so the index runs from 0 to 11; for example 65 gives index 5.
        int index = (int) newKey - (int) CSharpSynthHelpers.MidiMiddleRowNotes.C_4_;
        MoveSelectionIndicator(index);
    }

    /// <summary>
    /// Move the selection indicator based on the new scale.
    /// </summary>
    /// <param name="newScale">The new scale</param>
    private void MoveSelectionIndicator(CSharpSynthHelpers.Scales newScale)
    {
        MoveSelectionIndicator((int) newScale);
    }

    /// <summary>
    /// Move the selection indicator based on an index.
    /// </summary>
    /// <param name="index">The index of the selection</param>
    private void MoveSelectionIndicator(int index)
    {
        // Cells fill down the columns, four per column; index 5 gives column 1, row 1, which is
        // 342.4 right and 29.9 down from the top-left cell.
        int col = index / keyScaleRows;
        int row = (index % keyScaleRows);
        MoveSelectionIndicator(col, row);
    }
    
    /// <summary>
    /// Move the selection indicator.
    /// </summary>
    /// <param name="col">Number of columns it will be moved</param>
    /// <param name="row">Number of rows it will be moved</param>
    private void MoveSelectionIndicator(int col, int row)
    {
        selectionIndicator.anchoredPosition = new Vector2(selectionIndicatorDefaultPos.x + (col * keyScaleColWidth),
            selectionIndicatorDefaultPos.y + (row * keyScaleRowHeight));
    }

    /// <summary>
    /// Move the key or scale "up" by one (wraps to 60 in key mode, 0 in scale mode)
    /// </summary>
    public void KeyScaleUpOne()
    {
        // scale
        if (scaleRackIsOpen)
        {
            if (!tweeningParent)
            {
                MonoBehaviorSingleton<SFXManager>.singleton.PlaySFX(SFXManager.SFX.RackButton);
            }

            // Scale_12 wraps back to Scale_1; the arithmetic step assumes the enum values in
            // between are consecutive integers.
            if (MonoBehaviorSingleton<StudioManager>.singleton.data.scale == Scales.Scale_12)
            {
                ChangeScale(Scales.Scale_1);
            }
            else
            {
                int newScale = (int) MonoBehaviorSingleton<StudioManager>.singleton.data.scale + 1;
                ChangeScale((Scales) newScale);
            }
        }
        // key
        else if (keyRackIsOpen)
        {
            if (!tweeningParent)
            {
                MonoBehaviorSingleton<SFXManager>.singleton.PlaySFX(SFXManager.SFX.RackButton);
            }

            // Keys 60 to 71 form one octave, and stepping up from 71 wraps to 60.
            if (MonoBehaviorSingleton<StudioManager>.singleton.data.key == CSharpSynthHelpers.MidiMiddleRowNotes.B_4_)
            {
                ChangeKey(CSharpSynthHelpers.MidiMiddleRowNotes.C_4_);
            }
            else
            {
                int newKey = (int) MonoBehaviorSingleton<StudioManager>.singleton.data.key + 1;
                ChangeKey((CSharpSynthHelpers.MidiMiddleRowNotes) newKey);   
            }
        }
    }

    /// <summary>
    /// Move the key or scale "down" by one (wraps to 71 in key mode, 11 in scale mode)
    /// </summary>
    public void KeyScaleDownOne()
    {
        // scale
        if (scaleRackIsOpen)
        {
            if (!tweeningParent)
            {
                MonoBehaviorSingleton<SFXManager>.singleton.PlaySFX(SFXManager.SFX.RackButton);
            }

            if (MonoBehaviorSingleton<StudioManager>.singleton.data.scale == Scales.Scale_1)
            {
                ChangeScale(Scales.Scale_12);
            }
            else
            {
                int newScale = (int) MonoBehaviorSingleton<StudioManager>.singleton.data.scale - 1;
                ChangeScale((Scales) newScale);
            }
        }
        // key
        else if (keyRackIsOpen)
        {
            if (!tweeningParent)
            {
                MonoBehaviorSingleton<SFXManager>.singleton.PlaySFX(SFXManager.SFX.RackButton);
            }

            // Stepping down from 60 wraps to 71, the top of the same octave.
            if (MonoBehaviorSingleton<StudioManager>.singleton.data.key == CSharpSynthHelpers.MidiMiddleRowNotes.C_4_)
            {
                ChangeKey(CSharpSynthHelpers.MidiMiddleRowNotes.B_4_);
            }
            else
            {
                int newKey = (int) MonoBehaviorSingleton<StudioManager>.singleton.data.key - 1;
                ChangeKey((CSharpSynthHelpers.MidiMiddleRowNotes) newKey);
            }
        }
    }

    /// <summary>
    /// Switch the key rack to key mode.
    /// </summary>
    public void KeyMasterKeyMode()
    {
        MonoBehaviorSingleton<SFXManager>.singleton.PlaySFX(SFXManager.SFX.RackButton);
        keyRackIsOpen = true;
        keySpriteGO.SetActive(true);
        scaleRackIsOpen = false;
        scaleSpriteGO.SetActive(false);
        MoveSelectionIndicator(MonoBehaviorSingleton<StudioManager>.singleton.data.key);
    }
    
    /// <summary>
    /// Switch the key rack to scale mode.
    /// </summary>
    public void KeyMasterScaleMode()
    {
        MonoBehaviorSingleton<SFXManager>.singleton.PlaySFX(SFXManager.SFX.RackButton);
        keyRackIsOpen = false;
        keySpriteGO.SetActive(false);
        scaleRackIsOpen = true;
        scaleSpriteGO.SetActive(true);
        MoveSelectionIndicator(MonoBehaviorSingleton<StudioManager>.singleton.data.scale);
    }

    /// <summary>
    /// Called when the BPM Slider changes.
    /// </summary>
    public void BPMSliderChanged()
    {
        // Setting bpmSlider.value in the button handlers fires this callback; the flag skips that
        // single echo so the BPM is not applied twice.
        if (bpmValueChangedByButton)
        {
            bpmValueChangedByButton = false;
            return;
        }
        float sliderVal = bpmSlider.value;
        int newBPM = Mathf.RoundToInt(GlobalUtils.Denormalize(sliderVal, bpmMin, bpmMax));
        BPMChanged(newBPM);
    }

    /// <summary>
    /// Increase the bpm by one
    /// </summary>
    public void BPMUpOne()
    {
        if (MonoBehaviorSingleton<StudioManager>.singleton.data.bpm < bpmMax)
        {
            if (!tweeningParent)
            {
                MonoBehaviorSingleton<SFXManager>.singleton.PlaySFX(SFXManager.SFX.RackButton);
            }
        
            bpmValueChangedByButton = true;
            int newBPM = MonoBehaviorSingleton<StudioManager>.singleton.data.bpm + 1;
            bpmSlider.value = GlobalUtils.Normalize(newBPM, bpmMin, bpmMax);
            BPMChanged(newBPM);   
        }
    }

    /// <summary>
    /// Decrease the bpm by one
    /// </summary>
    public void BPMDownOne()
    {
        if (MonoBehaviorSingleton<StudioManager>.singleton.data.bpm > bpmMin)
        {
            if (!tweeningParent)
            {
                MonoBehaviorSingleton<SFXManager>.singleton.PlaySFX(SFXManager.SFX.RackButton);
            }
        
            bpmValueChangedByButton = true;
            int newBPM = MonoBehaviorSingleton<StudioManager>.singleton.data.bpm - 1;
            MonoBehaviorSingleton<StudioManager>.singleton.data.bpm -= 1;
            bpmSlider.value = GlobalUtils.Normalize(newBPM, bpmMin, bpmMax);
            BPMChanged(newBPM);   
        }
    }

    /// <summary>
    /// Change the BPM, calculated from the slider position.
    /// </summary>
    /// <param name="newBPM">The new bpm</param>
    private void BPMChanged(int newBPM)
    {
        // Nothing happens when the value matches the synth's current BPM, for example repeated
        // slider events at the same integer.
        if (newBPM != MonoBehaviorSingleton<UnitySynthTest>.singleton.midiBPM)
        {
            if (!tweeningParent)
            {   
                // calling with time skip so we don't play constantly when dragging
                MonoBehaviorSingleton<SFXManager>.singleton.PlaySFXWithTimeout(SFXManager.SFX.Slider, 0.2f);
            }

            StopStudioManagerIfPlaying();
            MonoBehaviorSingleton<StudioManager>.singleton.data.bpm = newBPM;
            MonoBehaviorSingleton<UnitySynthTest>.singleton.ChangeBPM(
                MonoBehaviorSingleton<StudioManager>.singleton.data.bpm);
            MonoBehaviorSingleton<UnitySynthTest>.singleton.songData.bpm =
                MonoBehaviorSingleton<StudioManager>.singleton.data.bpm;
            StartStudioManagerIfWasPlaying();       
            
            // This label reads GameManager's song data while the rack label reads StudioManager
            // data, so the two agree only if those objects stay in sync.
            displayRackBPMLabel.text = MonoBehaviorSingleton<GameManager>.singleton.songData.bpm.ToString();
            bpmRackLabel.text = MonoBehaviorSingleton<StudioManager>.singleton.data.bpm.ToString();
        }
    }

    /// <summary>
    /// Mute/Unmute a channel.
    /// </summary>
    /// <param name="position">Position in the "order" array</param>
    /// <param name="channel">Channel to mute</param>
    public void MuteChannel(int position, int channel)
    {
        if (!tweeningParent)
        {
            MonoBehaviorSingleton<SFXManager>.singleton.PlaySFX(SFXManager.SFX.RackButton);
        }
        
        // A muted channel gets volume 0; unmuting restores the volume stored in brainData for that
        // channel.
        if (muteButtons[position].isOn)
        {
            MonoBehaviorSingleton<UnitySynthTest>.singleton.SetVolume(channel, 0);
        }
        else
        {
            MonoBehaviorSingleton<UnitySynthTest>.singleton.
                SetVolume(channel, MonoBehaviorSingleton<StudioManager>.singleton.data.brainData[channel].volume);
        }
    }

    /// <summary>
    /// Solo/Unsolo a channel.
    /// </summary>
    /// <param name="position">Position in the "order" array</param>
    /// <param name="channel">Channel to solo</param>
    public void SoloChannel(int position, int channel)
    {
        if (!tweeningParent)
        {
            MonoBehaviorSingleton<SFXManager>.singleton.PlaySFX(SFXManager.SFX.RackButton);
        }

        // Solo behaviour depends on whether another channel is already soloed, so that is checked
        // before this button's state.
        bool soloed = AreAnyOtherChannelsSoloed(position);
        if (soloButtons[position].isOn)
        {
            // if not any is soloed just make this one the only one on
            if (!soloed)
            {
                // The loop covers exactly five channels, so soundboardChannels, muteButtons and
                // soloButtons each need at least five entries.
                for (int i = 0; i < UnitySynthTest.INSTRUMENTS; i++)
                {
                    if (i != position)
                    {
                        MonoBehaviorSingleton<UnitySynthTest>.singleton.SetVolume(soundboardChannels[i].channel, 0);
                    }
                    else
                    {
                        // A muted channel stays silent even when soloed.
                        if (!muteButtons[i].isOn)
                        {
                            MonoBehaviorSingleton<UnitySynthTest>.singleton.
                                SetVolume(soundboardChannels[i].channel, 
                                    MonoBehaviorSingleton<StudioManager>.singleton.data.brainData[soundboardChannels[i].channel].volume);
                        }
                    }
                }
            }
            // else unmute if not muted
            else
            {
                if (!muteButtons[position].isOn)
                {
                    MonoBehaviorSingleton<UnitySynthTest>.singleton.
                        SetVolume(channel, MonoBehaviorSingleton<StudioManager>.singleton.data.brainData[channel].volume);
                }   
            }
        }
        else
        {
            // if all are unsolo, make all on
            if (!soloed)
            {
                // Turning off the last solo restores every channel that is not muted.
                for (int i = 0; i < UnitySynthTest.INSTRUMENTS; i++)
                {
                    if (!muteButtons[i].isOn)
                    {
                        MonoBehaviorSingleton<UnitySynthTest>.singleton.
                            SetVolume(soundboardChannels[i].channel, 
                                MonoBehaviorSingleton<StudioManager>.singleton.data.brainData[soundboardChannels[i].channel].volume);
                    }   
                }
            }
            // else turn it off
            else
            {
                // Other solos are still active, so this channel goes back to being silent.
                MonoBehaviorSingleton<UnitySynthTest>.singleton.SetVolume(channel, 0);
            }   
        }
    }

    /// <summary>
    /// Update the mutes/solos after loading new data.
    /// </summary>
    public void LoadNext()
    {
        // Solo is applied first and mute second, so a channel that is both soloed and muted ends
        // silent.
        bool anySoloed = AreAnyChannelsSoloed();
        for (int i = 0; i < UnitySynthTest.INSTRUMENTS; i++)
        {
            if (soloButtons[i].isOn)
            {
                MonoBehaviorSingleton<UnitySynthTest>.singleton.
                    SetVolume(soundboardChannels[i].channel, 
                        MonoBehaviorSingleton<StudioManager>.singleton.data.brainData[soundboardChannels[i].channel].volume);
            }
            else
            {
                // A channel that is not soloed keeps its current volume when nothing is soloed.
                if (anySoloed)
                {
                    MonoBehaviorSingleton<UnitySynthTest>.singleton.SetVolume(soundboardChannels[i].channel, 0);
                }
            }
            if (muteButtons[i].isOn)
            {
                MonoBehaviorSingleton<UnitySynthTest>.singleton.SetVolume(soundboardChannels[i].channel, 0);
            }
        }
    }

    /// <summary>
    /// Returns true if any of the solo buttons are on.
    /// </summary>
    /// <returns>Whether or not anything is soloed</returns>
    private bool AreAnyChannelsSoloed()
    {
        for (int i = 0; i < UnitySynthTest.INSTRUMENTS; i++)
        {
            if (soloButtons[i].isOn)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Returns true if any of the solo buttons are on (excluding the one passed as the argument, the current channel)
    /// </summary>
    /// <param name="currentChannel">The channel to leave out of the check</param>
    /// <returns>Whether or not any other channel is soloed</returns>
    private bool AreAnyOtherChannelsSoloed(int currentChannel)
    {
        for (int i = 0; i < UnitySynthTest.INSTRUMENTS; i++)
        {
            if (i != currentChannel)
            {
                if (soloButtons[i].isOn)
                {
                    return true;
                }
            }
            
        }
        return false;
    }

    /// <summary>
    /// Returns true if any of the racks (or mixer) are open.
    /// </summary>
    /// <returns>Whether or not any of the racks are open</returns>
    public bool IsOpen()
    {
        // A panel that is still tweening counts as open, so a closing panel still reports open
        // until its tween finishes.
        return bpmRackIsOpen || keyRackIsOpen || scaleRackIsOpen || mixerIsOpen || tweeningParent;
    }
    
    /// <summary>
    /// Returns true if the mixer panel is open.
    /// </summary>
    /// <returns>Whether or not the mixer is open</returns>
    public bool IsMixerOpen()
    {
        // This checks the rack's active state rather than mixerIsOpen, so it stays true during the
        // close tween until NotTweeningParent hides the rack.
        return mixerParentTransform.gameObject.activeInHierarchy;
    }

    /// <summary>
    /// Called when we switch instruments, updates the display rack to the proper pos of the sliders
    /// </summary>
	public void SetNewSoundboardOrder()
	{
        for (int i = 0; i < sliders.Length; i++)
        {
            // Slider i follows channel i of the song data, so channels needs at least as many
            // entries as there are sliders.
            sliders[i].value = MonoBehaviorSingleton<GameManager>.singleton.songData.channels[i].volume;
        }
        for (int j = 0; j < switchButtons.Length; j++)
        {
            switchButtons[j].UpdatePosition();
        }
    }
}
