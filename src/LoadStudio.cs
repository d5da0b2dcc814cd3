/*
 * A click hook that asks GameManager to load the studio.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class LoadStudio : MonoBehaviour
{
    public void OnClickLoadStudio()
    {
        MonoBehaviorSingleton<GameManager>.singleton.LoadStudio();
    }
}
