/*
 * Holds which kind of save data the confirm screen is about. ShowConfirmDelete stores the choice,
 * sets the question text and shows the confirm menu; ActuallyDelete later acts on the stored
 * choice, so the two must be called in that order.
 */
using UnityEngine;
using UnityEngine.UI;

public class NewDataMenu : MonoBehaviorSingleton<NewDataMenu>
{
	public GameObject dataMenu;
	public GameObject confirm;
	public Text confirmDeleteText;
	public MenuNavigationButton confirmCancelButton;

	private DataToClear dataToClear;

	public void ShowConfirmDelete(DataToClear dataToClear)
	{
		this.dataToClear = dataToClear;

		if(dataToClear == DataToClear.Campaign)
		{
			confirmDeleteText.text = "Are you sure you want to delete your campaign mode data?";
		}
		else if(dataToClear == DataToClear.Creative)
		{
			confirmDeleteText.text = "Are you sure you want to delete your creative mode data?";
		}
		// Cancel on the confirm screen is pointed back at the data menu.
		confirmCancelButton.navigateToMenu = NewMenuManager.Menu.DataMenu;
		MonoBehaviorSingleton<NewMenuManager>.singleton.ShowMenu(NewMenuManager.Menu.ConfirmDataMenu);
	}

	public void ActuallyDelete()
	{
		if(dataToClear == DataToClear.Campaign)
		{
			MonoBehaviorSingleton<GameManager>.singleton.DeleteCampainData();
			// After campaign data is deleted the story posters are evaluated again, so their
			// locked state matches the cleared data.
			MonoBehaviorSingleton<NewStoryMenu>.singleton.UnlockPosters();
			MonoBehaviorSingleton<NewMenuManager>.singleton.ShowMenu(NewMenuManager.Menu.DataMenu);
		}
		else if(dataToClear == DataToClear.Creative)
		{
			MonoBehaviorSingleton<GameManager>.singleton.DeleteCreativeData();
			// The creative poster stack is rebuilt only if its menu singleton exists.
			if(MonoBehaviorSingleton<NewCreateSongMenu>.SingletonExists())
				MonoBehaviorSingleton<NewCreateSongMenu>.singleton.GetSongs();
			MonoBehaviorSingleton<NewMenuManager>.singleton.ShowMenu(NewMenuManager.Menu.DataMenu);
		}
 	}
}
