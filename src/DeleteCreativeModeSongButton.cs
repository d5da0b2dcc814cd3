/*
 * Opens the options menu, then asks it to confirm deleting a song.
 */
using UnityEngine;

public class DeleteCreativeModeSongButton : MonoBehaviour
{
    public void Clicked()
    {
        MonoBehaviorSingleton<MenuManager>.singleton.ShowMenu(MenuManager.Menu.OptionsMenu);
        MonoBehaviorSingleton<OptionsMenu>.singleton.ShowConfirmDelete(DataToClear.Song);
    }
}
