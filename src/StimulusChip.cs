/*
 * A stimulus chip always counts as at threshold with a value of 1, plays on each beat, and passes
 * every threshold update on to the chips it connects to. It subscribes while enabled and
 * unsubscribes when disabled.
 */
using UnityEngine;

public class StimulusChip : SingleWideChip {

    public override void UpdateThreshold() {
        _atThreshold = true;
        wasChecked = true;
        currentThresholdValue = 1;
        // Removing before adding keeps PlayNote subscribed once, whether or not OnEnable already
        // subscribed it.
        TimerBar.OnBeat -= PlayNote;
        TimerBar.OnBeat += PlayNote;
        ConnectToUnknownChip();
        // Null entries in connectedTo are skipped, and each remaining chip gets its own
        // UpdateThreshold.
        for (int i = 0; i < connectedTo.Count; i++) {
            Chip chip = connectedTo[i];
            if (chip != null) {
                chip.UpdateThreshold();
            }
        }
    }

    void OnEnable() {
        val = width = 1;
        currentThresholdValue = 1;
        chipType = ChipTypes.S;
        _playsNotes = false;
        _atThreshold = true;
        grid.GridChanged += UpdateThreshold;
        TimerBar.OnBeat += PlayNote;
    }

    #region Cleanup
    void OnDisable()
    {
        grid.GridChanged -= UpdateThreshold;
        TimerBar.OnBeat -= PlayNote;
        base.OnDisable();
    }
    #endregion
}
