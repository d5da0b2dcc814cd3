/*
 * Runs the studio panel that edits one robot channel's instrument and robot. DrawWindow opens it:
 * ResizeWindow records the channel and fits the window around the robot's on-screen bounds, then
 * setScaleLoopData starts a looping eight-note scale preview. It keeps that loop going by
 * subscribing LoadNext to MidiSequencer.SequencerLoadNext. The next/previous buttons go through
 * ChangeInstrument or ChangeInstrumentWithoutRobot, which copy the synth's channel settings into
 * GameManager's song data, refit the window and restart the preview. CloseWindow and OnDisable
 * unsubscribe LoadNext, which ends the loop.
 */
using CSharpSynth.Sequencer;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class SwitchInstrumentPanel : MonoBehaviorSingleton<SwitchInstrumentPanel> {
#region variables
    public RectTransform window;

    public Text sfzName;
    public Text robotName;

    public RectTransform canvasRectTransform;

    /// <summary>
    /// The index of the studio robot and song channel being edited. Only ResizeWindow sets it, so
    /// DrawWindow must run before the next/previous and change methods act on a channel.
    /// </summary>
    private int channel;
    /// <summary>
    /// The throwaway level that LoadNext replays. setScaleLoopData rebuilds it each time the
    /// instrument or octave changes.
    /// </summary>
    public GameLevelData gld;

    public bool isOpen = false;

    /// <summary>
    /// These objects are deactivated while the panel is open. CloseWindow turns them back on only
    /// when the studio is not playing.
    /// </summary>
    public GameObject[] hideOnPlay;
    public Dropdown dropdown;
    public RobotType currentType;
    /// <summary>
    /// The dropdown index to fall back to when a robot-type change cannot be applied.
    /// </summary>
    private int lastSelection;

    /// <summary>
    /// The sentinel instrument name that marks a channel as empty. It is compared with == against
    /// the label text.
    /// </summary>
    private string emptyChannelString = GameManager.empty;
#endregion

#region computed variables
    public int Channel {
        get {
            return channel;
        }
    }

#endregion

    /// <summary>
    /// Holds the eight projected corners of the robot collider's bounding box. The array is reused
    /// on every resize.
    /// </summary>
    private Vector3[] pts = new Vector3[8];

    private float uiHeight;
    private float uiWidth;

    /// <summary>
    /// Canvas units of padding added on every side of the robot's projected rectangle.
    /// </summary>
    private float margin = 100;

    #region iOS functions

    /// <summary>
    /// OnDropdownValueChange casts option indices straight to RobotType, so this list has to keep
    /// the order Enum.GetNames returns.
    /// </summary>
    void Awake() {
        dropdown.ClearOptions();
        dropdown.AddOptions(System.Enum.GetNames(typeof(RobotType)).ToList());
        window.gameObject.SetActive(false);
    }

    public void OnDropdownValueChange(int selection) {
        // This skips a repeat of the fallback index, which also stops the dropdown.value
        // assignment below from re-entering the handler through the dropdown's change event, if
        // the handler is wired to it.
        if(selection == lastSelection)
            return;
        lastSelection = (int)currentType;
        currentType = (RobotType)selection;
        switch(currentType) {
            // A single-instrument robot needs no other setup, so the new type is kept as is.
            case RobotType.SingleInstrumentRobot:
            return;
            case RobotType.ModularRobot:
                string[] files = null;
                if (Directory.Exists(MonoBehaviorSingleton<ModularRobotsManager>.singleton.robotSaveFullPath))
                    files = Directory.GetFiles(MonoBehaviorSingleton<ModularRobotsManager>.singleton.robotSaveFullPath , "*.xml");
                // With no saved modular robot there is nothing to load, and the switch falls out
                // to the revert below.
                if (files == null || files.Length == 0) {
                    break;
                }
                RobotData newRobot = new RobotData();
                newRobot.robotType = RobotType.ModularRobot;
                // Uses whichever .xml file Directory.GetFiles returned first; its name without the
                // extension becomes the robot name.
                newRobot.robotName = Path.GetFileNameWithoutExtension(files[0]);
                MonoBehaviorSingleton<StudioManager>.singleton.SetRobot(channel , newRobot);
            return;
        }
        // Only the modular case with no saved files gets here; it restores both the stored type
        // and the visible dropdown choice.
        currentType = (RobotType)lastSelection;
        dropdown.value = lastSelection;
    }

    void OnDisable() {
        // Unsubscribing stops the sequencer from calling LoadNext on a disabled panel.
        MidiSequencer.SequencerLoadNext -= LoadNext;
        isOpen = false;
    }

    #endregion

    #region Studio Functions

#region Automated Window Sizing/Placement
    /// <summary>
    /// Hides the rack, fits the window to the robot and fills the labels. For an empty slot, only
    /// the instrument label changes: no preview starts and robotName keeps its old text.
    /// </summary>
    public void DrawWindow(int robot) {
        MonoBehaviorSingleton<Rack>.singleton.ShowRack(false);
        ResizeWindow(robot);



        // Hide/Record buttons (looks hacky, needs a better solution)
        isOpen = true;
        for(int i=0;i<hideOnPlay.Length;i++) {
            hideOnPlay[i].SetActive(false);
        }

        window.gameObject.SetActive(true);
        if(MonoBehaviorSingleton<StudioManager>.singleton.robots[robot].emptySlot) {
            sfzName.text = emptyChannelString;
        } else {
            sfzName.text = MonoBehaviorSingleton<GameManager>.singleton.songData.channels[robot].instrumentName;
            // A saved robot name takes priority. Otherwise the scene object's name is shown with
            // its 7-character "modRob_" prefix removed, so "modRob_Bass" is shown as "Bass".
            if(string.IsNullOrEmpty(MonoBehaviorSingleton<GameManager>.singleton.songData.channels[robot].robotData.robotName)) {
                if(MonoBehaviorSingleton<StudioManager>.singleton.robots[robot].robot.name.StartsWith("modRob_")) {
                    robotName.text = MonoBehaviorSingleton<StudioManager>.singleton.robots[robot].robot.name.Remove(0,7);
                } else {
                    robotName.text = MonoBehaviorSingleton<StudioManager>.singleton.robots[robot].robot.name;
                }
            } else {
                robotName.text = MonoBehaviorSingleton<GameManager>.singleton.songData.channels[robot].robotData.robotName;
            }

            // Starts the scale preview at the channel's default octave.
            setScaleLoopData(MonoBehaviorSingleton<GameManager>.singleton.songData.channels[robot].defaultOctave);
        }
    }

    /// <summary>
    /// Projects the eight corners of the robot's world-space collider bounds to screen pixels and
    /// keeps their min and max as a screen rectangle. It scales that to canvas units, pads it by
    /// margin and clips it to the canvas before applying it to the window.
    /// </summary>
    private void ResizeWindow(int robot) {
        // The channel is stored before the early return below, so it is updated even when the
        // window is not resized.
        channel = robot;

        Camera cam = InputScript.mainCamera;

        uiHeight = canvasRectTransform.rect.height;
        uiWidth = canvasRectTransform.rect.width;

        Bounds bounds = MonoBehaviorSingleton<StudioManager>.singleton.robots[channel].boxCollider.bounds;
        Vector3 screenPos = cam.WorldToScreenPoint(bounds.center);
        // A negative depth means the robot's center is behind the camera, so projected points
        // would be meaningless. The window then keeps its previous size and position.
        if(screenPos.z < 0) {
            return;
        }

        // push all verts into the point array
        pts[0] = cam.WorldToScreenPoint(new Vector3(bounds.center.x + bounds.extents.x,
                                                        bounds.center.y + bounds.extents.y,
                                                        bounds.center.z + bounds.extents.z));
        pts[1] = cam.WorldToScreenPoint(new Vector3(bounds.center.x + bounds.extents.x,
                                                        bounds.center.y + bounds.extents.y,
                                                        bounds.center.z - bounds.extents.z));
        pts[2] = cam.WorldToScreenPoint(new Vector3(bounds.center.x + bounds.extents.x,
                                                        bounds.center.y - bounds.extents.y,
                                                        bounds.center.z + bounds.extents.z));
        pts[3] = cam.WorldToScreenPoint(new Vector3(bounds.center.x + bounds.extents.x,
                                                        bounds.center.y - bounds.extents.y,
                                                        bounds.center.z - bounds.extents.z));

        pts[4] = cam.WorldToScreenPoint(new Vector3(bounds.center.x - bounds.extents.x,
                                                        bounds.center.y + bounds.extents.y,
                                                        bounds.center.z + bounds.extents.z));
        pts[5] = cam.WorldToScreenPoint(new Vector3(bounds.center.x - bounds.extents.x,
                                                        bounds.center.y + bounds.extents.y,
                                                        bounds.center.z - bounds.extents.z));
        pts[6] = cam.WorldToScreenPoint(new Vector3(bounds.center.x - bounds.extents.x,
                                                        bounds.center.y - bounds.extents.y,
                                                        bounds.center.z + bounds.extents.z));
        pts[7] = cam.WorldToScreenPoint(new Vector3(bounds.center.x - bounds.extents.x,
                                                        bounds.center.y - bounds.extents.y,
                                                        bounds.center.z - bounds.extents.z));

        // make it a rect
        Vector3 min = pts[0];
        Vector3 max = pts[0];
        for(int i = 1; i < pts.Length; i++) {
            min = Vector3.Min(min , pts[i]);
            max = Vector3.Max(max , pts[i]);
        }
        Rect rect = Rect.MinMaxRect(min.x , min.y , max.x , max.y);

        // convert it to newscreen(ui) space somehow and resize window
        float rectX = (rect.x / (float)cam.pixelWidth) * uiWidth;
        float rectY = (rect.y / (float)cam.pixelHeight) * uiHeight;

        float rectWidth = (rect.width / (float)cam.pixelWidth) * uiWidth;
        float rectHeight = (rect.height / (float)cam.pixelHeight) * uiHeight;

        rectX -= margin;
        rectY -= margin;
        rectWidth += margin * 2;
        rectHeight += margin * 2;


        // The left overflow is cut from the width so the right edge stays where it was.
        if(rectX < 0) {
            rectWidth += rectX;
            rectX = 0;
        }
        if(rectX + rectWidth > uiWidth) {
            rectWidth -= ((rectX + rectWidth) - uiWidth);
        }
        if(rectY + rectHeight > uiHeight) {
            rectHeight -= ((rectY + rectHeight) - uiHeight);
        }

        // The bottom edge is only clamped into the canvas; unlike the left edge, the height is not
        // reduced by the amount cut off.
        rectY = Mathf.Clamp(rectY , 0 , uiHeight);
        rectHeight = Mathf.Clamp(rectHeight , 0 , uiHeight);

        window.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal , rectWidth);
        window.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical , rectHeight);
        // Screen pixels are measured from the bottom-left corner, and these values keep that
        // origin in canvas units.
        window.anchoredPosition = new Vector2(rectX , rectY);
    }
#endregion

    /// <summary>
    /// Starts a looping preview of the current instrument: it builds a one-off level from eight
    /// seeded goals, wraps it in gld and hooks LoadNext so the sequencer replays it each time it
    /// asks for the next loop.
    /// </summary>
    void setScaleLoopData(int octave=0) {
        // remove delegate first so this doesnt start a loop
        MonoBehaviorSingleton<UnitySynthTest>.singleton.StopAudio(true);
        MidiSequencer.SequencerLoadNext -= LoadNext;

        // The level is named after the instrument label, so each instrument gets its own scale
        // level name.
        LevelData ld = new LevelData("scale" + sfzName.text);
        ld.octave = octave;
        // seed the scale
        for(int i = 0; i < 8; i ++) {
            ld.SetGoalData(i , i , 2);
        }

        
        gld = new GameLevelData("scale" + sfzName.text , channel , 0);
        // The preview level is never written out as saved level data.
        gld.saveLevelData = false;
        gld.data = ld;

        // re-add it with the newly assigned game data
        MidiSequencer.SequencerLoadNext += LoadNext;

        MonoBehaviorSingleton<StudioManager>.singleton.PlayInstrumentPreview();

    }

    /// <summary>
    /// Undoes DrawWindow. It removes the LoadNext hook so the preview stops looping, restores the
    /// hidden controls, shows the rack again and ends the studio's instrument preview.
    /// </summary>
    public void CloseWindow() {
        // to stop it from looping
        MonoBehaviorSingleton<UnitySynthTest>.singleton.StopAudio(true);
        MidiSequencer.SequencerLoadNext -= LoadNext;

        for(int i = 0; i < hideOnPlay.Length; i++) {
            hideOnPlay[i].SetActive(!MonoBehaviorSingleton<StudioManager>.singleton.isPlaying);
        }

        window.gameObject.SetActive(false);
        isOpen = false;

        MonoBehaviorSingleton<Rack>.singleton.ShowRack(true);

        // hide it at the end
        MonoBehaviorSingleton<StudioManager>.singleton.StopInstrumentPreview();
    }
    

    /// <summary>
    /// The label text is the only record of the current instrument; the sound bank steps from it
    /// and the result is applied immediately.
    /// </summary>
    public void NextInstrument() {
        sfzName.text = MonoBehaviorSingleton<UnitySynthTest>.singleton.midiStreamSynthesizer.SoundBank.getNextInstrument(sfzName.text);
        ChangeInstrument(sfzName.text);
    }
    
    
    public void PreviousInstrument() {
        sfzName.text = MonoBehaviorSingleton<UnitySynthTest>.singleton.midiStreamSynthesizer.SoundBank.getPreviousInstrument(sfzName.text);
        ChangeInstrument(sfzName.text);
    }

    public void NextRobot() {

        // StudioManager swaps the robot model on the channel and returns the name to show.
        robotName.text = MonoBehaviorSingleton<StudioManager>.singleton.LoadNextRobot(channel);
        // Re-applies the current instrument without calling SetRobot, so the robot just picked is
        // not replaced.
        ChangeInstrumentWithoutRobot(sfzName.text);
    }

    public void PreviousRobot() {

        robotName.text = MonoBehaviorSingleton<StudioManager>.singleton.LoadPreviousRobot(channel);
        ChangeInstrumentWithoutRobot(sfzName.text);
    }

    /// <summary>
    /// Applies instName to the current channel. The empty sentinel clears the channel and pools its
    /// robot model. Any other name switches the synth, syncs GameManager's song data, resets the
    /// brain programs, sets the robot and restarts the preview.
    /// </summary>
    void ChangeInstrument(string instName) {
        // if its 'empty' then just turn off audio and set instrumentname empty
        if(instName == emptyChannelString) {
            MonoBehaviorSingleton<UnitySynthTest>.singleton.StopAudio(true);
            MonoBehaviorSingleton<GameManager>.singleton.songData.channels[channel].instrumentName = emptyChannelString;
            MonoBehaviorSingleton<GameManager>.singleton.songData.channels[channel].robotData.instrumentName = emptyChannelString;
            MonoBehaviorSingleton<StudioManager>.singleton.robots[channel].ReturnRobotModelToPool();
            MonoBehaviorSingleton<StudioManager>.singleton.robots[channel].emptySlot = true;


            // The empty branch neither refits the window nor restarts the preview.
            MonoBehaviorSingleton<StudioManager>.singleton.robots[channel].ResizeCollider();
        } else {
            // otherwise clear cache, and switch the instrument (which also changes the audio on the studio side
            MonoBehaviorSingleton<UnitySynthTest>.singleton.cacheData.Clear();
            MonoBehaviorSingleton<UnitySynthTest>.singleton.SwitchInstrument(channel , instName);
            

            // make sure to set these things for the audio again
            MonoBehaviorSingleton<GameManager>.singleton.songData.channels[channel].instrumentName = MonoBehaviorSingleton<UnitySynthTest>.singleton.songData.channels[channel].instrumentName;
            MonoBehaviorSingleton<GameManager>.singleton.songData.channels[channel].defaultOctave = MonoBehaviorSingleton<UnitySynthTest>.singleton.songData.channels[channel].defaultOctave;
            MonoBehaviorSingleton<GameManager>.singleton.songData.channels[channel].isDrums = MonoBehaviorSingleton<UnitySynthTest>.singleton.songData.channels[channel].isDrums;

            // if you choose a different studio instrument we want brain one to hush up.
            for(int i = 0; i < UnitySynthTest.INSTRUMENTS; i++) {
                // Re-sends each brain channel's own instrument for all UnitySynthTest.INSTRUMENTS
                // channels, taken from currentGameData.brainData.
                MonoBehaviorSingleton<UnitySynthTest>.singleton.SetMidiFileProgram(i , MonoBehaviorSingleton<GameManager>.singleton.currentGameData.brainData[i].instrumentName);
            }

            MonoBehaviorSingleton<StudioManager>.singleton.SetRobot(channel, instName);

            // The robot model may have changed, so the window is refitted to the new bounds.
            ResizeWindow(channel);
            setScaleLoopData(MonoBehaviorSingleton<GameManager>.singleton.songData.channels[channel].defaultOctave);
        }
    }
    /// <summary>
    /// Same steps as ChangeInstrument but without SetRobot, for use after NextRobot or
    /// PreviousRobot has already picked the model.
    /// </summary>
    void ChangeInstrumentWithoutRobot(string instName) {
        // if its 'empty' then just turn off audio and set instrumentname empty
        if(instName == emptyChannelString) {
            MonoBehaviorSingleton<UnitySynthTest>.singleton.StopAudio(true);
            MonoBehaviorSingleton<GameManager>.singleton.songData.channels[channel].instrumentName = emptyChannelString;
            MonoBehaviorSingleton<GameManager>.singleton.songData.channels[channel].robotData.instrumentName = emptyChannelString;
            MonoBehaviorSingleton<StudioManager>.singleton.robots[channel].ReturnRobotModelToPool();
            MonoBehaviorSingleton<StudioManager>.singleton.robots[channel].emptySlot = true;


            MonoBehaviorSingleton<StudioManager>.singleton.robots[channel].ResizeCollider();
        } else {
            // otherwise clear cache, and switch the instrument (which also changes the audio on the studio side
            MonoBehaviorSingleton<UnitySynthTest>.singleton.cacheData.Clear();
            MonoBehaviorSingleton<UnitySynthTest>.singleton.SwitchInstrument(channel , instName);


            // make sure to set these things for the audio again
            MonoBehaviorSingleton<GameManager>.singleton.songData.channels[channel].instrumentName = MonoBehaviorSingleton<UnitySynthTest>.singleton.songData.channels[channel].instrumentName;
            MonoBehaviorSingleton<GameManager>.singleton.songData.channels[channel].defaultOctave = MonoBehaviorSingleton<UnitySynthTest>.singleton.songData.channels[channel].defaultOctave;
            MonoBehaviorSingleton<GameManager>.singleton.songData.channels[channel].isDrums = MonoBehaviorSingleton<UnitySynthTest>.singleton.songData.channels[channel].isDrums;

            // if you choose a different studio instrument we want brain one to hush up.
            for(int i = 0; i < UnitySynthTest.INSTRUMENTS; i++) {
                MonoBehaviorSingleton<UnitySynthTest>.singleton.SetMidiFileProgram(i , MonoBehaviorSingleton<GameManager>.singleton.currentGameData.brainData[i].instrumentName);
            }

            

            ResizeWindow(channel);
            setScaleLoopData(MonoBehaviorSingleton<GameManager>.singleton.songData.channels[channel].defaultOctave);
        }
    }

    /// <summary>
    /// Called by MidiSequencer.SequencerLoadNext while subscribed; it queues the gld scale again on
    /// this channel, which keeps the preview looping.
    /// </summary>
    void LoadNext() {
        MonoBehaviorSingleton<UnitySynthTest>.singleton.PlayLoop(channel , 0 , gld , 1 , true , false);
    }

    #endregion

}
