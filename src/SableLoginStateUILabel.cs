/*
 * Sets a label each time the object is enabled. It shows "log in" by default, or the session email
 * once SableHelper reports a login, and hides both the label and the button when no SableHelper
 * instance exists.
 */
using UnityEngine;
using UnityEngine.UI;

public class SableLoginStateUILabel : MonoBehaviour {
    public Text text;
    public GameObject button;

    void OnEnable(){
        if(text == null){
            text = GetComponent<Text>();
        }
        text.text = "log in";

        //for some reason, this gets enabled in the editor without an instance
        if (!MonoBehaviorSingleton<SableHelper>.SingletonExists()){
            text.enabled = false;
            button.SetActive(false);
            return;
        }

        if(MonoBehaviorSingleton<SableHelper>.singleton.LoggedInToSable()){

            text.text = "logged in as\n" + MonoBehaviorSingleton<SableHelper>.singleton.sessionEmail;
        }
    }
}
