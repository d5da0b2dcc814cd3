/*
 * Holds the rack channel number this mute button is assigned to.
 */
using UnityEngine;
using UnityEngine.UI;
using CSharpSynthHelpers;

public class RackMuteButton : MonoBehaviour {

    public int channel;

    public void Click() {
    }

}
