/*
 * Opens the delete confirmation for one kind of save data, and on each enable greys itself out
 * when there is nothing of that kind to delete. A pointer release only counts while the button is
 * interactable.
 */
using UnityEngine;
using System.IO;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class NewClearDataButton : MonoBehaviour, IPointerUpHandler
{
	public DataToClear dataToClear;
	public Button button;

	public void OnPointerUp(PointerEventData eventData)
	{
		if(button.IsInteractable())
		{
			OnClick();
		}
	}

	public void OnClick()
	{
		MonoBehaviorSingleton<NewDataMenu>.singleton.ShowConfirmDelete(dataToClear);
	}

	void OnEnable()
	{
		if(button == null)
			button = GetComponent<Button>();

		if(dataToClear == DataToClear.Campaign)
		{
			// With a SableHelper login, campaign data counts as present once it is loaded and no
			// longer marked first-time; otherwise the local campaign save file must exist.
			if(MonoBehaviorSingleton<SableHelper>.SingletonExists() && MonoBehaviorSingleton<SableHelper>.singleton.LoggedInToSable())
			{
				button.interactable = MonoBehaviorSingleton<GameManager>.singleton.campaignGameData != null && (
					!(MonoBehaviorSingleton<GameManager>.singleton.campaignGameData as CampaignGameData).firstTimePlaying);
			}
			else
			{
				button.interactable = File.Exists(GlobalUtils.GetXMLSavePath("campaignSaveData") );
			}
		}
		else if(dataToClear == DataToClear.Creative)
		{
			button.interactable = File.Exists(GlobalUtils.GetXMLSavePath("creativeSaveData") );
		}
	}
}
