/*
 * OnClick only writes a Load Game message to the debug log.
 */
using UnityEngine;

public class LoadGameButton : MonoBehaviour
{
    void OnClick()
    {
        Utils.GlobalUtils.DebugLog("Load Game");
    }
}
