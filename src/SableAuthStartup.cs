/*
 * Opens the login window on the connection built by the CastleSetup reference, then loads the next
 * scene in build order after a successful login.
 */
using UnityEngine;

using Castle;

public class SableAuthStartup : MonoBehaviour
{
	protected AuthenticateUser_GUI loginGUI;
	public cuiWindowManager_Unity windowMgr;
	public CastleSetup setup;
	
	// Use this for initialization
	void Start ()
	{
		loginGUI = new AuthenticateUser_GUI(windowMgr, setup.castleConnection);
		loginGUI.OnAuthentication+=new AuthenticateUser_GUI.AuthenticateDelegate(onAuth);
		loginGUI.start();
	}
	
	void onAuth(bool success)
	{
		if (success) {
			// A failed login leaves the current scene loaded.
			Application.LoadLevel(Application.loadedLevel +1);
		}
	}
}
