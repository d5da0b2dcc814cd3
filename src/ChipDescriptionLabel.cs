using UnityEngine.UI;
using UnityEngine;

public class ChipDescriptionLabel : MonoBehaviorSingleton<ChipDescriptionLabel> {

    public Text label;

    public ChipTypes currentType;

    void Awake() {
        Find.ComponentIfNull<Text>(ref label, gameObject);
        Clear();
    }

    public void Set(ChipTypes type) {
        label.enabled = true;
        // The label text is rebuilt only when the type changes or the label was cleared. A type with
        // no case keeps the old text, but still becomes currentType.
        if (currentType != type || string.IsNullOrEmpty(label.text)) {
            switch (type) {
                case ChipTypes.S:
                    label.text = GameTextManager.singleton.GetGameText("chipClickStimulus");
                    break;
                case ChipTypes.D:
                    label.text = GameTextManager.singleton.GetGameText("chipClick16th");
                    break;
                case ChipTypes.E:
                    label.text = GameTextManager.singleton.GetGameText("chipClick8th");
                    break;
                case ChipTypes.Q:
                    label.text = GameTextManager.singleton.GetGameText("chipClickQuarter");
                    break;
                case ChipTypes.H:
                    label.text = GameTextManager.singleton.GetGameText("chipClickHalf");
                    break;
                case ChipTypes.W:
                    label.text = GameTextManager.singleton.GetGameText("chipClickWhole");
                    break;
                case ChipTypes.R:
                    label.text = GameTextManager.singleton.GetGameText("chipClickRelay");
                    break;
				case ChipTypes.X:
					label.text = GameTextManager.singleton.GetGameText("chipClickExcitatory");
					break;
				case ChipTypes.I:
					label.text = GameTextManager.singleton.GetGameText("chipClickInhibitory");
					break;
				case ChipTypes.G:
					label.text = GameTextManager.singleton.GetGameText("chipClickBroken");
					break;
				case ChipTypes.HR:
				case ChipTypes.VR:
					label.text = GameTextManager.singleton.GetGameText("chipClickReceptor");
					break;
            }
            currentType = type;
        }
    }

    /// <summary>
    /// currentType is not reset here; Set rebuilds the text because the label is left empty.
    /// </summary>
    public void Clear() {
        label.text = string.Empty;
        label.enabled = false;
    }
}
