/*
 * Returns to a chosen menu: releasing the pointer on this object asks MenuManager to show
 * whichever menu is set in backMenu.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public class BackMenuButton : MonoBehaviour, IPointerUpHandler
{
    public MenuManager.Menu backMenu;    

    public void OnPointerUp(PointerEventData eventData)
    {
        OnClick() ;
    }

    void OnClick()
    {
        MonoBehaviorSingleton<MenuManager>.singleton.ShowMenu(backMenu);
    }
}
