/*
 * Turns touches on the loop editor grid into edits of the loaded level, chosen by
 * LoopEditorManager's currentEditMode. It places and resizes goal notes and preplaced chips, draws
 * and deletes membranes, and cycles chip types, signal shapes and octave or step modifiers.
 * touchBegin finds the slot under the finger and picks or creates the item there, touchHold
 * stretches it, and touchRelease commits or cycles it. The fields beginSlot, slotIsEmpty, chip,
 * goalNote and currentMembrane carry state from begin through hold to release, so hold and release
 * rely on touchBegin having run first. Each edit is written both to Grid.singleton and to
 * loadedLevel.data, usually followed by LevelChanged.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Utils;

public class LoopEditorGridInput : ObjectInputManager
{
  //needed for raycasting
  public Camera cam;
  /// <summary>
  /// Update blocks all grid input while any of these popups is active in the hierarchy.
  /// </summary>
  public GameObject modePopup;
  public GameObject compositionPopup;
  public GameObject puzzleDesignPopup;

  /// <summary>
  /// Set only in touchBegin, and only in the preplacedChips and goalNotes modes. True means the
  /// touch started on an empty slot where a new one-wide item was just added, so hold and release
  /// resize it instead of removing or cycling an existing one.
  /// </summary>
  bool slotIsEmpty;
  /// <summary>
  /// The world point and nearest grid slot where the touch began. beginSlot is the fixed left end
  /// when a note or chip is resized, and HoldOrReleaseMembrane overwrites it with the membrane's
  /// start while scaling.
  /// </summary>
  Vector3 beginWorld;
  Vector2 beginSlot;

  /// <summary>
  /// The latest drag or release position, refreshed by touchRelease and by each HoldOrRelease
  /// method before use.
  /// </summary>
  Vector3 holdWorld;
  Vector2 holdSlot;

  /// <summary>
  /// The goal note and chip under the touch start, or the ones just created. AddGoalNote and
  /// AddPreplacedChip overwrite these fields, and the Return methods set them to null.
  /// </summary>
  GoalNote goalNote;
  Chip chip;
  /// <summary>
  /// Width of the goal note most recently removed by ReturnGoalNote. DoubleClick reads it right
  /// after a removal.
  /// </summary>
  int lastNoteWidth;

  /// <summary>
  /// Both raycasters are switched off in touchBegin and switched back on in touchRelease, on the
  /// normal path and on the early-return path alike.
  /// </summary>
  public GraphicRaycaster twoDRaycaster;
  public GraphicRaycaster threeDRaycaster;

  /// <summary>
  /// The membrane being drawn or resized. In membrane mode, null means the touch began on an edge
  /// but not on a corner, which makes HoldOrReleaseMembrane do nothing.
  /// </summary>
  Membrane currentMembrane;

  void Start() {
    Draggable = false;

    // Falls back to the main camera, which every screen-to-world conversion below uses.
    if (cam == null) {
      cam = Camera.main;
    }

    CreativeGameData d = GameManager.singleton.creativeGameData as CreativeGameData;
    // An unseen tutorial marks the panel as open, and Update then treats that as a reason to stop
    // input.
    if (!d.seenLoopEditorTutorial) {
      LoopEditorManager.singleton.tutorialPanelIsOpen = true;
    }
  }

  void OnEnable() {
    // Subscribes to the base class's click events only while enabled, and unsubscribes in
    // OnDisable, so a disabled component gets no callbacks.
    OnDoubleClick += DoubleClick;
    OnClick += Click;
  }

  void OnDisable() {
    OnDoubleClick -= DoubleClick;
    OnClick -= Click;
  }

  /// <summary>
  /// Shared follow-up after an edit: flags the level data as changed and drops the cached audio
  /// clip for the current brain. It then clears isPuzzle, rewrites the loop, clears the clipboard
  /// and refreshes the UI.
  /// </summary>
  void LevelChanged() {
    LoopEditorManager.singleton.loadedLevel.data.levelDataChanged = true;
    UnitySynthTest.singleton.RemoveCurrentClipFromCache(
      GameManager.singleton.currentBrainIndex
    );
    LoopEditorManager.singleton.loadedLevel.data.isPuzzle = false;
    LoopEditorManager.singleton.OverwriteLoop();
    LoopEditorManager.singleton.ClearClipboard();
    LoopEditorManager.singleton.UpdateUI();
  }

  void AddGoalNote(int length, int x, int y) {
    // Reads the modifiers already stored for this slot, so a note that is re-added after a resize
    // keeps its octave and step settings.
    int octaveModifier = LoopEditorManager.singleton.loadedLevel.data.GetOctaveModifier(x, y);
    int stepModifier = LoopEditorManager.singleton.loadedLevel.data.GetStepModifier(x, y);

    // The new note is kept in goalNote, so a later hold or release in the same touch acts on it.
    goalNote = ChipSpawner.singleton.GetGoalNote(length, octaveModifier, stepModifier);
    Grid.singleton.AddGoalNoteToSlot(goalNote, x, y);
    LoopEditorManager.singleton.loadedLevel.data.SetGoalData(x, y, length);
    LevelChanged();

    LoopEditorManager.singleton.RefreshChipRow();

    CheckBlackMIDIAchievement();
  }

  /// <summary>
  /// Grants the achievement only when every row of the goal data is covered with no gaps. It walks
  /// each row left to right, jumping over the slots each stored note spans, and stops at the first
  /// slot whose stored value is 0.
  /// </summary>
  void CheckBlackMIDIAchievement() {
    bool goalIsComplete = true;
    for (int y = 0; y < Grid.verticalSlots; y++) {
      for (int x = 0; x < Grid.horizontalSlots; ) {
        int value = LoopEditorManager.singleton.loadedLevel.data.GetGoalData(x, y);
        if (value == 0) {
          goalIsComplete = false;
          break;
        }

        // A stored 1 or 16 advances one slot, and any other value advances by that value. For
        // example, a row holding 2 at x=0 and 4 at x=2 steps x through 0, 2 and 6.
        if (value == 16 || value == 1) {
          x += 1;
        } else {
          x+= value;
        }
      }

      if (!goalIsComplete) { break; }
    }

    if (goalIsComplete) {
      AchievementManager.CompleteAchievement("blackMIDI");
    }
  }

  void AddPreplacedChip(int length, int x, int y) {
    // Converts a width to a chip type through Chip.ChipLengthToType, which is how drag-resizing
    // turns a width into a chip.
    AddPreplacedChip(Chip.ChipLengthToType(length), x, y);
  }

  void AddPreplacedChip(ChipTypes type, int x, int y) {
    AddPreplacedChip(type, x, y, null);
  }

  void AddPreplacedChip(ChipTypes type, int x, int y, Membrane m) {
    // Refuses a slot holding the grid's unconnectable marker. touchBegin treats that marker as a
    // cell covered by a chip that starts further left.
    if (Grid.singleton.chips[x, y] != null && Grid.singleton.chips[x, y] == Grid.singleton.unconnectable) {
      return;
    } else {
      // The type is stored in the level data before the grid builds the chip from the same data
      // object.
      LoopEditorManager.singleton.loadedLevel.data.SetPrePlacedChip(x, y, type);
      this.chip = Grid.singleton.AddPreplacedChip(x, y, LoopEditorManager.singleton.loadedLevel.data);
      chip.UpdateThreshold();
      // The level is reported as changed when the chip plays notes and is at its threshold.
      // Otherwise it is reported only when no goal data is stored at the chip's slot.
      if (chip.playsNotes && chip.atThreshold) {
        LevelChanged();
      } else {
        if (LoopEditorManager.singleton.loadedLevel.data.GetGoalData(chip.X, chip.Y) == 0)
          LevelChanged();
      }

      // Edge chips created on a membrane are tied to it, so RemoveMembrane can find and delete
      // them.
      if (m != null) {
        chip.membrane = m;
      }

      LoopEditorManager.singleton.RefreshChipRow();
    }
  }

  /// <summary>
  /// Registers the membrane with the grid and the level data without calling LevelChanged.
  /// HoldOrReleaseMembrane calls this on every hold step while a membrane is being dragged.
  /// </summary>
  void AddMembrane(Membrane m) {
    Grid.singleton.AddMembrane(m);

    LoopEditorManager.singleton.loadedLevel.data.SetMembrane(m);
  }

  void RemoveMembrane(Membrane m) {
    if (m == null) { return; }

    // First deletes every grid chip tied to this membrane, which are the HR and VR edge chips from
    // touchBegin, and only then removes the membrane itself.
    for (int i = 0; i < Grid.horizontalSlots; i++) {
      for (int j = 0; j < Grid.verticalSlots; j++) {
        Chip preplacedChip = Grid.singleton.chips[i, j];
        if (preplacedChip != null && preplacedChip.membrane == m) {
          RemoveSingelWidePPChip(preplacedChip);
        }
      }
    }

    Grid.singleton.RemoveMembrane(m);

    if (LoopEditorManager.singleton.loadedLevel.data.HasMembrane && LoopEditorManager.singleton.loadedLevel.data.membranes.Contains(m)) {
      LoopEditorManager.singleton.loadedLevel.data.membranes.Remove(m);
    }
  }

  /// <summary>
  /// Clears the stored type at the chip's origin, removes it from the grid and pools it. Unlike
  /// ReturnCurrentChip, this neither calls LevelChanged nor clears the chip field.
  /// </summary>
  void RemoveSingelWidePPChip(Chip c) {
    LoopEditorManager.singleton.loadedLevel.data.SetPrePlacedChip(c.X, c.Y, ChipTypes.None);
    c.RemoveFromGrid();
    ChipSpawner.singleton.ReturnChipToItsPool(c);
  }

  void ReturnGoalNote() {
    // With no current note this does nothing, and lastNoteWidth keeps its earlier value.
    if (goalNote == null) {
      return;
    }

    // The width is saved before removal, because the grid needs it to clear every slot the note
    // covers and DoubleClick reads it afterwards.
    lastNoteWidth = goalNote.width;
    Grid.singleton.RemoveGoalNoteFromSlot(lastNoteWidth
                                                , goalNote.X
                                                , goalNote.Y);

    // A stored 0 marks the slot empty, which is what CheckBlackMIDIAchievement and HasGoalData
    // test for.
    LoopEditorManager.singleton.loadedLevel.data.SetGoalData(goalNote.X, goalNote.Y, 0);
    LevelChanged();

    ChipSpawner.singleton.goalNotePool.ReturnObjectToPool(goalNote.gameObject);
    goalNote = null;

    LoopEditorManager.singleton.RefreshChipRow();
  }

  void ReturnCurrentChip() {
    if (chip == null) {
      return;
    }

    // Clears every cell the chip spans on its row. For a 4-wide chip at X=2, that is cells 2 to 5,
    // including any unconnectable markers.
    for (int i = chip.X; i < chip.X + chip.width; ++i) {
      Grid.singleton.chips[i, chip.Y] = null;
    }

    LoopEditorManager.singleton.loadedLevel.data.SetPrePlacedChip(chip.X, chip.Y, ChipTypes.None);
    LevelChanged();

    chip.RemoveFromGrid();
    ChipSpawner.singleton.ReturnChipToItsPool(chip);

    chip = null;
  }

  /// <summary>
  /// In goalNotes mode, removes the note under the touch and, if that note was one slot wide, puts
  /// a length-16 note at the start slot. In preplacedChips mode, replaces the chip with a D chip
  /// unless the slot is on a membrane edge. In membrane mode, deletes the membrane whose edge was
  /// hit.
  /// </summary>
  private void DoubleClick(TouchableObject sender)
  {
    if (this.enabled)
    {
      if (LoopEditorManager.singleton.currentEditMode == LoopEditorManager.EditMode.goalNotes)
      {
        LoopEditorManager.singleton.OverwriteLoop();
        ReturnGoalNote();

        // lastNoteWidth comes from the ReturnGoalNote call just above. When goalNote was null it
        // still holds the width from an earlier removal.
        if (lastNoteWidth == 1) {
          AddGoalNote(16, (int)beginSlot.x, (int)beginSlot.y);
        }
      }

      if (LoopEditorManager.singleton.currentEditMode == LoopEditorManager.EditMode.preplacedChips)
      {
        ReturnCurrentChip();
        if(!OnMembraneEdge(beginSlot.x, beginSlot.y, out currentMembrane))
            AddPreplacedChip(ChipTypes.D, (int)beginSlot.x, (int)beginSlot.y);
      }

      if (LoopEditorManager.singleton.currentEditMode == LoopEditorManager.EditMode.membrane) {
        if (OnMembraneEdge(beginSlot.x, beginSlot.y, out currentMembrane)) {
          RemoveMembrane(currentMembrane);
        }
      }

      if (LoopEditorManager.singleton.loadedLevel.data.HasGoalData()) {
        LoopEditorManager.singleton.OverwriteLoop();
      }
    }
  }

  /// <summary>
  /// In the two signal modes, cycles the touched chip's shape Circle to Diamond to Square to
  /// Sqiamond and back to Circle. A shape outside that cycle becomes Circle through the default.
  /// </summary>
  private void Click(TouchableObject sender)
  {
      if (this.enabled)
      {
        if (LoopEditorManager.singleton.currentEditMode == LoopEditorManager.EditMode.outputSignalType && chip != null)
        {
          int x = chip.X;
          int y = chip.Y;

          SignalShapes current = chip.GetSignalTypeSentTo(null);
          SignalShapes next = SignalShapes.Circle;
          switch (current)
          {
            case SignalShapes.Circle:
              next = SignalShapes.Diamond;
              break;
            case SignalShapes.Diamond:
              next = SignalShapes.Square;
              break;
            case SignalShapes.Square:
              next = SignalShapes.Sqiamond;
              break;
            case SignalShapes.Sqiamond:
              next = SignalShapes.Circle;
              break;
          }

          chip.signalTypeSent = next;
          // Both the required and the sent shape are written together, so the stored pair matches
          // the chip after either one changes.
          LoopEditorManager.singleton.loadedLevel.data.SetSignalType(x, y, chip.GetSignalTypeRequiredBy(null), chip.GetSignalTypeSentTo(null));
        }

        if (LoopEditorManager.singleton.currentEditMode == LoopEditorManager.EditMode.inputSignalType && chip != null)
        {
          int x = chip.X;
          int y = chip.Y;

          SignalShapes current = chip.GetSignalTypeRequiredBy(null);
          SignalShapes next = SignalShapes.Circle;
          switch (current)
          {
            case SignalShapes.Circle:
              next = SignalShapes.Diamond;
              break;
            case SignalShapes.Diamond:
              next = SignalShapes.Square;
              break;
            case SignalShapes.Square:
              next = SignalShapes.Sqiamond;
              break;
            case SignalShapes.Sqiamond:
              next = SignalShapes.Circle;
              break;
          }

          chip.signalTypeRequired = next;
          LoopEditorManager.singleton.loadedLevel.data.SetSignalType(x, y, chip.GetSignalTypeRequiredBy(null), chip.GetSignalTypeSentTo(null));
        }

        if (LoopEditorManager.singleton.loadedLevel.data.HasGoalData()) {
          LoopEditorManager.singleton.OverwriteLoop();
        }
      }
  }

  /// <summary>
  /// Returns the first membrane in the level list whose edge contains the point. It sets the out
  /// value to null and returns false when none matches, including when the level has no membranes.
  /// </summary>
  private bool OnMembraneEdge(float x, float y, out Membrane membrane) {
    if (LoopEditorManager.singleton.loadedLevel.data.HasMembrane) {
      for (int i = 0; i < LoopEditorManager.singleton.loadedLevel.data.membranes.Count; i++) {
        if (LoopEditorManager.singleton.loadedLevel.data.membranes[i].IsOnMembrane(new Vector2(x, y))) {
          membrane = LoopEditorManager.singleton.loadedLevel.data.membranes[i];
          return true;
        }
      }
    }
    membrane = null;
    return false;
  }

  /// <summary>
  /// Same search as OnMembraneEdge, but tests the membranes' interiors instead of their edges.
  /// </summary>
  private bool InsideMembrane(float x, float y, out Membrane membrane) {
    if (LoopEditorManager.singleton.loadedLevel.data.HasMembrane) {
      for (int i = 0; i < LoopEditorManager.singleton.loadedLevel.data.membranes.Count; i++) {
        if (LoopEditorManager.singleton.loadedLevel.data.membranes[i].IsInsideMembrane(new Vector2(x, y))) {
          membrane = LoopEditorManager.singleton.loadedLevel.data.membranes[i];
          return true;
        }
      }
    }
    membrane = null;
    return false;
  }

  /// <summary>
  /// Cycles 0, 1, -1, -5 and back to 0. Any other value is returned unchanged.
  /// </summary>
  int toggleOctaveModifiers(int modifier) {
    switch (modifier) {
      case 0:
        modifier = 1;
        break;
      case 1:
        modifier = -1;
        break;
      case -1:
        modifier = -5;
        break;
      case -5:
        modifier = 0;
        break;
    }

    return modifier;
  }

  /// <summary>
  /// Cycles 0, 1, -1 and back to 0. Any other value, such as -5, is returned unchanged.
  /// </summary>
  int toggleStepModifiers(int modifier) {
    switch (modifier) {
      case 0:
        modifier = 1;
        break;
      case 1:
        modifier = -1;
        break;
      case -1:
        modifier = 0;
        break;
    }

    return modifier;
  }

  public override TouchableObject touchBegin(Vector2 inputPos)
  {
    if (this.enabled) {

        // Raycasting on both canvases stays off until touchRelease switches it back on.
        twoDRaycaster.enabled = threeDRaycaster.enabled = false;

        // On the empty placeholder level only goal-note mode continues, after rewriting the loop.
        // Other modes end the touch here without calling the base handler.
        if (LoopEditorManager.singleton.loadedLevel.name == GameManager.empty) {
          if (LoopEditorManager.singleton.currentEditMode == LoopEditorManager.EditMode.goalNotes) {
            LoopEditorManager.singleton.OverwriteLoop();
          } else {
            return null;
          }
        }
        // The depth passed is the camera-to-grid distance along z, so the screen point lands on
        // the grid's plane.
        beginWorld = cam.ScreenToWorldPoint(new Vector3(inputPos.x, inputPos.y, Mathf.Abs(cam.transform.position.z - Grid.singleton.transform.position.z)));
        beginSlot = Grid.singleton.FindNearestSlot(beginWorld);
        if(Grid.singleton.chips[(int)beginSlot.x,(int)beginSlot.y] != null)
        {
            if(LoopEditorManager.singleton.currentEditMode == LoopEditorManager.EditMode.preplacedChips)
            {
                slotIsEmpty = false;
            }
            chip = Grid.singleton.chips[(int)beginSlot.x, (int)beginSlot.y];

            // Walks left past unconnectable markers to the chip that owns them. For example,
            // touching x=4 when cells 3 and 4 hold the marker and a chip starts at x=2 gives
            // offset 2 and chips[2, y].
            int offset = 0;
            while(chip == Grid.singleton.unconnectable) {
                offset++;
                chip = Grid.singleton.chips[(int)beginSlot.x - offset, (int)beginSlot.y];
            }
        }
        else
        {
            chip = null;
            // On an empty slot in preplacedChips mode, a membrane's left or right side gets an HR
            // chip and its top or bottom side gets a VR chip. A corner only plays the Nope sound.
            // A slot off every edge gets a one-wide chip that the following hold can stretch.
            if(LoopEditorManager.singleton.currentEditMode == LoopEditorManager.EditMode.preplacedChips)
            {
                slotIsEmpty = true;
                Membrane membrane;
                if (LoopEditorManager.singleton.loadedLevel.data.HasMembrane && OnMembraneEdge(beginSlot.x, beginSlot.y, out membrane)) {
                  if (membrane != null && (membrane.topLeft.x == beginSlot.x || membrane.bottomRight.x == beginSlot.x)) {
                    if (membrane.topLeft.y == beginSlot.y || membrane.bottomRight.y == beginSlot.y) {
                      SFXManager.singleton.PlaySFX(SFXManager.SFX.Nope);
                    } else {
                      AddPreplacedChip(ChipTypes.HR, (int)beginSlot.x, (int)beginSlot.y, membrane);
                    }
                  } else if (membrane != null && (membrane.topLeft.y == beginSlot.y || membrane.bottomRight.y == beginSlot.y)) {
                    AddPreplacedChip(ChipTypes.VR, (int)beginSlot.x, (int)beginSlot.y, membrane);
                  }
                } else {
                  int threshold = 0;
                  goalNote = Grid.singleton.goalNotes[(int)beginSlot.x, (int)beginSlot.y];
                  if (goalNote != null) {
                    threshold = goalNote.octaveModifier;
                  }
                  AddPreplacedChip(1, (int)beginSlot.x, (int)beginSlot.y);
                }
            }
        }

        // This runs in every mode, so goalNote always ends up as the note under the start slot, or
        // null.
        if (Grid.singleton.goalNotes[(int)beginSlot.x, (int)beginSlot.y] != null)
        {
            if(LoopEditorManager.singleton.currentEditMode == LoopEditorManager.EditMode.goalNotes)
            {
                slotIsEmpty = false;
            }
            goalNote = Grid.singleton.goalNotes[(int)beginSlot.x, (int)beginSlot.y];
        }
        else
        {
            goalNote = null;
            if(LoopEditorManager.singleton.currentEditMode == LoopEditorManager.EditMode.goalNotes)
            {
                slotIsEmpty = true;
                // On a membrane edge a one-wide note is added anywhere except a corner. The first
                // branch covers the left and right sides minus the corners, and the else-if branch
                // covers the top and bottom sides.
                Membrane membrane;
                if (LoopEditorManager.singleton.loadedLevel.data.HasMembrane && OnMembraneEdge((int)beginSlot.x, (int)beginSlot.y, out membrane)) {
                  if (membrane != null && (membrane.topLeft.x == beginSlot.x || membrane.bottomRight.x == beginSlot.x)) {
                    if (membrane.topLeft.y != beginSlot.y && membrane.bottomRight.y != beginSlot.y) {
                      AddGoalNote(1, (int)beginSlot.x, (int)beginSlot.y);
                    }
                  } else if (membrane != null) {
                    AddGoalNote(1, (int)beginSlot.x, (int)beginSlot.y);
                  }
                } else {
                  AddGoalNote(1, (int)beginSlot.x, (int)beginSlot.y);
                }
            }
        }

        // Grabbing a corner makes the opposite corner the fixed start and the touched corner the
        // moving end. For example, touching topLeft sets start to bottomRight. An edge slot that
        // is not a corner sets currentMembrane to null, and a slot off every edge begins a new
        // membrane.
        if (LoopEditorManager.singleton.currentEditMode == LoopEditorManager.EditMode.membrane) {
          if (OnMembraneEdge(beginSlot.x, beginSlot.y, out currentMembrane)) {

            if (beginSlot == currentMembrane.topLeft) {
              currentMembrane.start = currentMembrane.bottomRight;
              currentMembrane.end = beginSlot;
            } else if (beginSlot == currentMembrane.bottomRight) {
              currentMembrane.start = currentMembrane.topLeft;
              currentMembrane.end = beginSlot;
            } else if (beginSlot == currentMembrane.topRight) {
              currentMembrane.start = currentMembrane.bottomLeft;
              currentMembrane.end = beginSlot;
            } else if (beginSlot == currentMembrane.bottomLeft) {
              currentMembrane.start = currentMembrane.topRight;
              currentMembrane.end = beginSlot;
            } else {

              currentMembrane = null;
            }
          } else {
            currentMembrane = new Membrane();
          }
        }

        return base.touchBegin(inputPos);
    }
    return null;
  }

  public override TouchableObject touchHold(Vector2 inputPos)
  {
    // Holding does nothing on the empty placeholder level.
    if (LoopEditorManager.singleton.loadedLevel.name == GameManager.empty) {
      return null;
    }

    if (this.enabled)
    {
      if (LoopEditorManager.singleton.currentEditMode == LoopEditorManager.EditMode.goalNotes)
      {
        // Only an item created at the start of this touch is stretched while dragging. Existing
        // notes and chips keep their size.
        if(slotIsEmpty)
        {
            HoldOrReleaseGoalNote(inputPos);
        }
        return base.touchHold(inputPos);
      }
      else if(LoopEditorManager.singleton.currentEditMode == LoopEditorManager.EditMode.preplacedChips)
      {
          if(slotIsEmpty)
          {
              HoldOrReleasePPNoteChip(inputPos);
          }
          return base.touchHold(inputPos);
      }
      else if (LoopEditorManager.singleton.currentEditMode == LoopEditorManager.EditMode.membrane) {
          // Membranes are redrawn on every hold step, whether they are new or being resized.
          HoldOrReleaseMembrane(inputPos);
        return base.touchHold(inputPos);
      }
    }
    return null;
  }

  public override TouchableObject touchRelease(Vector2 inputPos)
  {
    if (this.enabled && LoopEditorManager.singleton.loadedLevel.name != GameManager.empty)
    {
        // The slot under the release point is used by the modifier changes and by the
        // remove-on-same-slot checks below.
        holdWorld = cam.ScreenToWorldPoint(new Vector3(inputPos.x, inputPos.y, Mathf.Abs(cam.transform.position.z - Grid.singleton.transform.position.z)));
        holdSlot = Grid.singleton.FindNearestSlot(holdWorld);

      if (LoopEditorManager.singleton.currentEditMode == LoopEditorManager.EditMode.membrane) {
        HoldOrReleaseMembrane(inputPos, true);
      } else if (LoopEditorManager.singleton.currentEditMode == LoopEditorManager.EditMode.octaveModifiers) {
        ChangeOctaveModfiers();
      } else if (LoopEditorManager.singleton.currentEditMode == LoopEditorManager.EditMode.stepModifiers) {
        ChangeStepModifiers();
      } else {
        // An item created in this touch gets a last resize to the release position. An existing
        // item is acted on only if the finger is released over it.
        if (slotIsEmpty) {
          if (LoopEditorManager.singleton.currentEditMode == LoopEditorManager.EditMode.goalNotes) {
            HoldOrReleaseGoalNote(inputPos);
          }

          if (LoopEditorManager.singleton.currentEditMode == LoopEditorManager.EditMode.preplacedChips) {
            HoldOrReleasePPNoteChip(inputPos);
          }
        } else {
          if (LoopEditorManager.singleton.currentEditMode == LoopEditorManager.EditMode.goalNotes) {
            if (goalNote.IsOnGridPosition(holdSlot)) {
              ReturnGoalNote();
            }
          }

          if (LoopEditorManager.singleton.currentEditMode == LoopEditorManager.EditMode.preplacedChips) {

            // Wider chips are removed. A one-wide chip is removed and re-added as the next type in
            // the chain E, S, R, X, I, G. G, D and any type not handled by the switch stay
            // removed.
            if(chip.IsOnGridPosition(holdSlot)) {
              if (chip != null && chip.width > 1) {
                ReturnCurrentChip();
              } else if (chip != null && chip.width == 1 && !slotIsEmpty) {
                ChipTypes type = chip.chipType;
                int x = chip.X;
                int y = chip.Y;

                ReturnCurrentChip();

                switch (type) {
                  case ChipTypes.E:
                    AddPreplacedChip(ChipTypes.S, x, y);
                    break;
                  case ChipTypes.S:
                    AddPreplacedChip(ChipTypes.R, x, y);
                    break;
                  case ChipTypes.R:
                    AddPreplacedChip(ChipTypes.X, x, y);
                    break;
                  case ChipTypes.X:
                    AddPreplacedChip(ChipTypes.I, x, y);
                    break;
                  case ChipTypes.I:
                    AddPreplacedChip(ChipTypes.G, x, y);
                    break;
                  case ChipTypes.G:
                    break;
                  case ChipTypes.D:
                    break;
                }
              }
            }
          }
        }
      }

      // Restores UI raycasting that touchBegin switched off.
      twoDRaycaster.enabled = threeDRaycaster.enabled = true;

      if (LoopEditorManager.singleton.loadedLevel.data.HasGoalData()) {
        LoopEditorManager.singleton.OverwriteLoop();
      }

      // Called after every accepted release, so a level whose last goal note was just removed is
      // dropped at once.
      CheckIfEmpty();

      return base.touchRelease(inputPos);
    }

    // Raycasting is restored even when the release is ignored, so it is not left off after a touch
    // on the empty level or while disabled.
    twoDRaycaster.enabled = threeDRaycaster.enabled = true;

    return null;
  }

  /// <summary>
  /// When the release slot is on the touched chip, the chip's stored octave modifier at its origin
  /// is cycled. A goal note on the release slot then takes the same value if it shares the chip's
  /// slot, and keeps its own value if it does not. With no chip hit, the note cycles its own stored
  /// value.
  /// </summary>
  void ChangeOctaveModfiers() {
    int value = 0;
    int x = (int)holdSlot.x;
    int y = (int)holdSlot.y;
    bool changed = false;

    if (chip != null && chip.IsOnGridPosition(holdSlot)) {
      x = chip.X;
      y = chip.Y;
      value = toggleOctaveModifiers(LoopEditorManager.singleton.loadedLevel.data.GetOctaveModifier(x, y));
      chip.modifiers.SetOctaveModifier(value);
      changed = true;
    }

    if (goalNote != null && goalNote.IsOnGridPosition(holdSlot)) {
      bool stackOnChip = false;

      if (!changed) {
        x = goalNote.X;
        y = goalNote.Y;
        value = toggleOctaveModifiers(LoopEditorManager.singleton.loadedLevel.data.GetOctaveModifier(x, y));
      } else if (chip.slot != goalNote.slot) {
        stackOnChip = true;
      }

      if (!stackOnChip) {
        goalNote.modifiers.SetOctaveModifier(value);
        changed = true;
      }
    }

    if (changed) {
      // There is a single data write, at the chip's origin when the chip changed and otherwise at
      // the note's slot. This works because a chip and a note share the same per-slot modifier
      // entry.
      LoopEditorManager.singleton.loadedLevel.data.SetOctaveModifier(x, y, value);
      LevelChanged();
    }
  }

  /// <summary>
  /// Same flow as ChangeOctaveModfiers, using the step modifier cycle of 0, 1, -1.
  /// </summary>
  void ChangeStepModifiers() {
    int value = 0;
    int x = (int)holdSlot.x;
    int y = (int)holdSlot.y;
    bool changed = false;

    if (chip != null && chip.IsOnGridPosition(holdSlot)) {
      x = chip.X;
      y = chip.Y;
      value = toggleStepModifiers(LoopEditorManager.singleton.loadedLevel.data.GetStepModifier(chip.X, chip.Y));
      chip.modifiers.SetStepModifier(value);
      changed = true;
    }

    if (goalNote != null && goalNote.IsOnGridPosition(holdSlot)) {
      bool stackOnChip = false;

      if (!changed) {
        x = goalNote.X;
        y = goalNote.Y;
        value = toggleStepModifiers(LoopEditorManager.singleton.loadedLevel.data.GetStepModifier(goalNote.X, goalNote.Y));
      } else if (chip.slot != goalNote.slot) {
        stackOnChip = true;
      }

      if (!stackOnChip) {
        goalNote.modifiers.SetStepModifier(value);
        changed = true;
      }
    }

    if (changed) {
      LoopEditorManager.singleton.loadedLevel.data.SetStepModifier(x, y, value);
      LevelChanged();
    }
  }

  /// <summary>
  /// Deletes a named, non-placeholder level once it has no goal data left. It removes the level
  /// from the brain's levels, loads the empty placeholder and resets the sequence entry for the
  /// selected brain. The UI is refreshed either way.
  /// </summary>
  void CheckIfEmpty() {
    GameLevelData level = LoopEditorManager.singleton.loadedLevel;
    if (
      !string.IsNullOrEmpty(level.name)
      && level.name != GameManager.empty
      && !level.data.HasGoalData()
    ) {
      GameManager.singleton.brainGD.levels.Remove(level.data.name);
      LoopEditorManager.singleton.loadedLevel = GameManager.singleton.brainGD.levels[GameManager.empty];
      GameManager.singleton.brainGD.levelSequence[GameManager.singleton.brainSelectedIndex] = GameManager.empty;
    }

    LoopEditorManager.singleton.UpdateUI();
  }

  /// <summary>
  /// Turns a drag span into a chip or note width. It rounds down to even, clamps to 1 through 8,
  /// and replaces 6 with the current width, so only 1, 2, 4 and 8 are reachable. For example, 5
  /// gives 4, 1 gives 0 and then 1, 7 gives 6 and then the current width, and 12 gives 8. Negative
  /// spans also end at 1.
  /// </summary>
  int DiffChipLength(int diff, int current) {
    int value = diff - (diff % 2);
    if (value < 1) { value = 1; }
    if (value > 8) { value = 8; }
    if (value == 6) { value = current; }
    return value;
  }

  void HoldOrReleaseGoalNote(Vector2 inputPos) {
    if (goalNote == null) { return; }

    holdWorld = cam.ScreenToWorldPoint(new Vector3(inputPos.x, inputPos.y, Mathf.Abs(cam.transform.position.z - Grid.singleton.transform.position.z)));
    holdSlot = Grid.singleton.FindNearestSlot(holdWorld);

    // The span counts slots inclusively from the start slot. For example, a start at x=3 and a
    // hold at x=6 gives 4, and dragging left gives 1 or less.
    int diff = (int)(holdSlot.x - beginSlot.x) + 1;
    diff = DiffChipLength(diff, goalNote.width);

    if (diff != goalNote.width)
    {
      Membrane membrane;
      // Checks each cell of the new span and aborts the resize if another goal note or a membrane
      // edge is in the way, leaving the current note as it is.
      for (int i = (int)(beginSlot.x); i < beginSlot.x + diff; ++i)
      {
        if(Grid.singleton.goalNotes[i, (int)beginSlot.y] != null
         && Grid.singleton.goalNotes[i, (int)beginSlot.y] != goalNote
         || (LoopEditorManager.singleton.loadedLevel.data.HasMembrane && OnMembraneEdge(i, (int)beginSlot.y, out membrane)))
        {
          return;
        }
      }

      // A resize removes the note and adds a new one of the new width at the start slot. Its
      // modifiers carry over through the level data read in AddGoalNote.
      ReturnGoalNote();
      AddGoalNote(diff, (int)beginSlot.x, (int)beginSlot.y);
    }
  }

  void HoldOrReleasePPNoteChip(Vector2 inputPos) {
    // HR and VR edge chips keep a fixed size.
    if (chip == null || chip.chipType == ChipTypes.HR || chip.chipType == ChipTypes.VR) { return; }

    holdWorld = cam.ScreenToWorldPoint(new Vector3(inputPos.x, inputPos.y, Mathf.Abs(cam.transform.position.z - Grid.singleton.transform.position.z)));
    holdSlot = Grid.singleton.FindNearestSlot(holdWorld);

    int diff = (int)(holdSlot.x - beginSlot.x) + 1;
    diff = DiffChipLength(diff, chip.width);

    if (diff != chip.width)
    {
      Membrane membrane;
      for (int i = (int)(beginSlot.x); i < beginSlot.x + diff; ++i)
      {
        // Because && binds tighter than ||, a cell blocks the resize if it holds another real chip
        // that is not an unconnectable marker, or if it lies on a membrane edge.
        if (Grid.singleton.chips[i, (int)beginSlot.y] != null
         && Grid.singleton.chips[i, (int)beginSlot.y] != chip
         && Grid.singleton.chips[i, (int)beginSlot.y] != Grid.singleton.unconnectable || (LoopEditorManager.singleton.loadedLevel.data.HasMembrane && OnMembraneEdge(i, (int)beginSlot.y, out membrane)))
        {
          return;
        }
      }

      ReturnCurrentChip();
      int octaveModifier = 0;
      if (goalNote != null && goalNote.width == diff) {
        octaveModifier = goalNote.octaveModifier;
      }

      AddPreplacedChip(diff, (int)beginSlot.x, (int)beginSlot.y);
    }
  }

  void HoldOrReleaseMembrane(Vector2 inputPos, bool release = false) {
    if (currentMembrane == null) { return; }

    holdWorld = cam.ScreenToWorldPoint(new Vector3(inputPos.x, inputPos.y, Mathf.Abs(cam.transform.position.z - Grid.singleton.transform.position.z)));
    holdSlot = Grid.singleton.FindNearestSlot(holdWorld);

    // When the pointer is outside the grid's world bounds on a side, holdSlot is moved one slot
    // past the nearest slot on that side, so a membrane corner can lie beyond the grid.
    if (holdWorld.x < (Grid.singleton.transform.position.x - Grid.singleton.gridWidth/2)) {
      holdSlot = new Vector2(holdSlot.x-1, holdSlot.y);
    }
    if (holdWorld.x > (Grid.singleton.transform.position.x + Grid.singleton.gridWidth/2)) {
      holdSlot = new Vector2((holdSlot.x+1), holdSlot.y);
    }
    if (holdWorld.y < (Grid.singleton.transform.position.y - Grid.singleton.gridHeight/2)) {
      holdSlot = new Vector2(holdSlot.x, holdSlot.y-1);
    }
    if (holdWorld.y > (Grid.singleton.transform.position.y + Grid.singleton.gridHeight/2)) {
      holdSlot = new Vector2(holdSlot.x, holdSlot.y+1);
    }

    Membrane scaled = new Membrane();

    // While the pointer stays on the stored end, the start is kept and beginSlot is reset to it.
    // After a corner grab this makes the opposite corner the anchor for later steps. Otherwise the
    // start is pinned to beginSlot and the end follows the pointer.
    if (currentMembrane.end == holdSlot) {
      // scaling it
      scaled.start = currentMembrane.start;
      scaled.end = currentMembrane.end;
      beginSlot = currentMembrane.start;
    } else {
      // creating a new one
      scaled.start = currentMembrane.start = beginSlot;
      scaled.end = holdSlot;
    }

    if (release) {

      // On release the membrane is discarded with the Nope sound if it intersects something or is
      // narrower or shorter than 3.
      if (MembraneIntersects(scaled) || currentMembrane.width < 3 || currentMembrane.height < 3) {

        RemoveMembrane(currentMembrane);
        SFXManager.singleton.PlaySFX(SFXManager.SFX.Nope);
      } else {
        currentMembrane.end = holdSlot;
        AddMembrane(currentMembrane);

        // After a membrane is accepted, HR and VR chips left off every membrane edge, or sitting
        // on a corner, are removed.
        for (int i = 0; i < Grid.horizontalSlots; i++) {
          for (int j = 0; j < Grid.verticalSlots; j++) {
            Chip preplacedChip = Grid.singleton.chips[i, j];
            if (preplacedChip != null && (preplacedChip.chipType == ChipTypes.VR || preplacedChip.chipType == ChipTypes.HR)) {
              if (!preplacedChip.OnMembrane || preplacedChip.OnMembraneCorner) {
                RemoveSingelWidePPChip(preplacedChip);
              }
            }
          }
        }
      }

    } else {

      // During a hold, the end follows the pointer and the membrane is registered again so the
      // grid shows it live.
      currentMembrane.end = holdSlot;
      AddMembrane(currentMembrane);
    }


  }

  /// <summary>
  /// Rejects a candidate membrane in this order: all four corners are off the grid; its end is more
  /// than one slot from the current end while the current start differs from the candidate end; it
  /// overlaps another stored membrane; or a non-edge chip or any goal note lies on its edge.
  /// </summary>
  bool MembraneIntersects(Membrane m) {
    if (m.CornersOffGrid() == 4) {
      GlobalUtils.DebugLog("all corners off grid");
      return true;
    }

    if (currentMembrane.start != m.end) {
      float x = Mathf.Abs(currentMembrane.end.x - m.end.x);
      float y = Mathf.Abs(currentMembrane.end.y - m.end.y);
      if (x > 1 || y > 1) {
        GlobalUtils.DebugLog("membrane mismatch");
        return true;
      }
    }

    if (LoopEditorManager.singleton.loadedLevel.data.HasMembrane && LoopEditorManager.singleton.loadedLevel.data.membranes.Count >= 1) {
      for (int i = 0; i < LoopEditorManager.singleton.loadedLevel.data.membranes.Count; i++) {
        if (LoopEditorManager.singleton.loadedLevel.data.membranes[i] != currentMembrane) {
          // Rect.Overlaps with allowInverse true also compares rects with negative width or
          // height, such as one dragged up or to the left.
          if (m.membraneRect.Overlaps(LoopEditorManager.singleton.loadedLevel.data.membranes[i].membraneRect, true)) {
              GlobalUtils.DebugLog("two membranes overlap");
            return true;
          }
        }
      }
    }

    if (LoopEditorManager.singleton.loadedLevel.data.HasPreplacedChips || LoopEditorManager.singleton.loadedLevel.data.HasGoalData()) {
      for (int i = 0; i < Grid.horizontalSlots; i++) {
        for (int j = 0; j < Grid.verticalSlots; j++) {
          Chip preplacedChip = Grid.singleton.chips[i, j];
          if (preplacedChip != null && preplacedChip.chipType != ChipTypes.VR && preplacedChip.chipType != ChipTypes.HR && m.IsOnMembrane(i, j)) {
            GlobalUtils.DebugLog("chip intersects membrane edge");
            return true;
          }

          GoalNote restingGoal = Grid.singleton.goalNotes[i, j];
          if (restingGoal != null && m.IsOnMembrane(i, j)) {
            GlobalUtils.DebugLog("goal intersects membrane edge");
            return true;
          }
        }
      }
    }

    return false;
  }

  void Update() {
    // Re-evaluated every frame, so input comes back as soon as every popup and the tutorial panel
    // are closed.
    bool modePopupIsActive = this.modePopup.activeInHierarchy || this.compositionPopup.activeInHierarchy || this.puzzleDesignPopup.activeInHierarchy || LoopEditorManager.singleton.tutorialPanelIsOpen;
    if (modePopupIsActive) {
      InputScript.StopInput = true;
    } else {
      InputScript.StopInput = false;
    }
  }
}
