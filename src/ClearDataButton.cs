/*
 * Opens the delete confirmation for its data type on pointer release. On each enable it turns
 * itself on or off according to whether that data exists.
 */
using System.IO;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class ClearDataButton : MonoBehaviour, IPointerUpHandler
{
    public DataToClear dataToClear;
    public Button button;

    public void OnPointerUp(PointerEventData eventData)
    {
        if (button.IsInteractable())
        {
            OnClick();
        }
    }

    public void OnClick()
    {
        MonoBehaviorSingleton<OptionsMenu>.singleton.ShowConfirmDelete(dataToClear);
    }

    void OnEnable()
    {
        if (button == null)
        {
            button = GetComponent<Button>();
        }

        // Only Campaign and Creative are checked; any other type keeps its current interactable
        // state.
        if (dataToClear == DataToClear.Campaign)
        {
            // When logged in, the campaign data is checked in memory rather than as a local save
            // file.
            if (MonoBehaviorSingleton<SableHelper>.singleton.LoggedInToSable())
            {
                button.interactable = MonoBehaviorSingleton<GameManager>.singleton.campaignGameData != null;
			}
            else
            {
                button.interactable = File.Exists(GlobalUtils.GetXMLSavePath("campaignSaveData"));
            }
        }
        else if (dataToClear == DataToClear.Creative)
        {
            button.interactable = File.Exists(GlobalUtils.GetXMLSavePath("creativeSaveData"));
        }
    }
}
