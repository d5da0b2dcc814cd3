/*
 * Drives a login panel that reads the email and password fields, starts authentication on the
 * shared connection, polls its status every frame and swaps between the login and logout control
 * groups. LoginButtonSelected sets attemptingAuth and sends the request. Update then animates a
 * dot ticker until the status leaves ATTEMPT_AUTH. On success it fills in the course section and
 * rubric version IDs and requests the data store list, setting waitingForDataStoreCallback.
 * DataStoreLoaded clears that flag and opens the main menu unless passed false, as logout and
 * failures do. Both tickers share tickerTimer.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Utils;
using Castle;

public class NewSableUIMenu : MonoBehaviorSingleton<NewSableUIMenu>
{
	#region Public Declarations

	public InputField email;
	public InputField password;

	public Text retryStatusText;
	public Text statusText;

	/// <summary>
	/// Seconds between dots added to the ticker text.
	/// </summary>
	private float tickerLength = 0.75f;

	public GameObject loginControlsParent;
	public GameObject logoutControlsParent;

	public GameObject backButton;
	#endregion Public Declarations

	#region Private Declarations

	private float tickerTimer;
	private bool waitingForDataStoreCallback;

	private bool attemptingAuth;
	private EventSystem system;

	public bool inMobileKeyboardPosition = false;
	private float keyboardOffset = 0.226379f;

	#endregion Private Declarations

	#region Public Methods

	void OnEnable()
	{
		// Registers this object as the singleton instance before the panel state is set up.
		base.OnEnable();

        retryStatusText.text = string.Empty;

        // The null check comes first because the singleton getter returns null, after logging an
        // error, when no helper is in the scene.
        if ((MonoBehaviorSingleton<SableHelper>.singleton != null) && MonoBehaviorSingleton<SableHelper>.singleton.LoggedInToSable())
		{
			loginControlsParent.SetActive(false);
			logoutControlsParent.SetActive(true);
            statusText.text = "logged in as\n" + MonoBehaviorSingleton<SableHelper>.singleton.sessionEmail;
            backButton.SetActive(true);
        }
		else
		{
			loginControlsParent.SetActive(true);
			logoutControlsParent.SetActive(false);
            statusText.text = string.Empty;
            backButton.SetActive(true);
        }

		// Cached for the Tab and Return handling in Update.
		system = EventSystem.current;

		if (Application.platform != RuntimePlatform.tvOS && Application.platform != RuntimePlatform.IPhonePlayer)
		{
			email.Select();
		}
	}

	public void LoginButtonSelected()
	{
		// Trimmed, so whitespace-only input counts as empty and fails at once without contacting
		// the server.
		if (email.text.Trim() == string.Empty || password.text.Trim() == string.Empty)
		{
            retryStatusText.text = "login failed\n Please check your username and password";
            return;
		}

        // Prevents a second request while one is pending, since the Return key in Update can also
        // call this method.
        if (!attemptingAuth)
        {
			// This is where the authentication begins
			
			retryStatusText.text = string.Empty;
			attemptingAuth = true;
			loginControlsParent.SetActive(false);

			if (CastleSetup.get().castleConnection == null)
			{
                Utils.GlobalUtils.DebugLogWarning("null connection on start authentication");
			}

			MonoBehaviorSingleton<SableHelper>.singleton.CreateMetricManager();

			// make the game try to connect with the login in values
                CastleSetup.get().castleConnection.startAuthenication(email.text.Trim(), password.text.Trim());
        }
    }

    public void LogoutButtonSelected()
    {
        // Passing false clears the loading state without jumping to the main menu.
        DataStoreLoaded(false);
        CastleSetup.get().ResetConnection();

        MonoBehaviorSingleton<SableHelper>.singleton.sessionEmail = string.Empty;

        logoutControlsParent.SetActive(false);
        loginControlsParent.SetActive(true);

        statusText.text = string.Empty;
        email.text = string.Empty;
        password.text = string.Empty;
        
        // ClearGameData is a delegate that may have no subscribers, so it is only invoked when
        // set.
        if(MonoBehaviorSingleton<SableHelper>.singleton.ClearGameData != null)
        {
			// once logged out clear the game data
			// this will allow the player to immediately start playing (fresh) as someone else
            MonoBehaviorSingleton<SableHelper>.singleton.ClearGameData();
        }
    }

    public void ForgotPasswordSelected()
    {
		// open the forgot password webpage
        Application.OpenURL(CastleSetup.get().castleConnection.ForgotPasswordURL);
    }

    void Update()
    {
        // Tab in the email field moves focus to the password field by simulating a click and
        // selecting it.
        if( email.isFocused && Input.GetKeyDown( KeyCode.Tab ) )
        {
			password.OnPointerClick( new PointerEventData( system ) );
			system.SetSelectedGameObject( password.gameObject );
		}

		// Pressing Return while the password field is selected submits the login.
		if( system.currentSelectedGameObject == password.gameObject && Input.GetKeyDown( KeyCode.Return ) )
		{
            LoginButtonSelected();
        }

		if (waitingForDataStoreCallback)
		{
			tickerTimer += Time.deltaTime;
			if (tickerTimer > tickerLength)
			{
				tickerTimer = 0;
				retryStatusText.text += ".";
                // The text starts as "loading data", which is 12 characters, so it grows to six
                // dots (18 characters) and then resets.
                if (retryStatusText.text.Length >= 18)
                {
                    retryStatusText.text = "loading data";
                }
            }
		}

        if (attemptingAuth)
        {
            cmWebConnectionInterface connection = CastleSetup.get().castleConnection;

            if (connection == null)
			{
                GlobalUtils.DebugLogWarning( "null connection" );
                return;
			}

            if (connection.AuthenticationStatus == Castle.cmWebConnectionState.ATTEMPT_AUTH)
            {
				// there is still authetication going on
				tickerTimer += Time.deltaTime;
				if (tickerTimer > tickerLength)
				{
					tickerTimer = 0;
					retryStatusText.text += ".";
                    // The auth ticker starts empty and resets on reaching five dots; at one dot
                    // per 0.75 s it loops roughly every 3.75 seconds.
                    if (retryStatusText.text.Length >= 5)
                    {
                        retryStatusText.text = string.Empty;
                    }
                }

                // Skips the result handling below until authentication has finished.
                return;
            }

            // Cleared before the switch so the final status is handled only once per attempt.
            attemptingAuth = false;

            switch (connection.AuthenticationStatus)
			{
				case Castle.cmWebConnectionState.AUTH_SUCCESS:

                statusText.text = "logged in as\n" + email.text;
                    MonoBehaviorSingleton<SableHelper>.singleton.sessionEmail = email.text.Trim();

					// The result fields used below exist only on the v2 connection type.
					Castle.cmWebConnection_SableAPI_v2 connection_v2 = ((Castle.cmWebConnection_SableAPI_v2)connection);

					// Takes the first course section in the reply, so the reply must list at least
					// one.
					connection_v2.CourseSectionID = connection_v2.AuthenticationReply.available_course_sections[0].id.ToString();

                    // The rubric version comes from the helper, which holds one value for the
                    // production site and another for every other site.
                    if (CastleSetup.get().site == CastleSetup.cogentSite.PRODUCTION)
					{
                        connection_v2.RubricVersionID = MonoBehaviorSingleton<SableHelper>.singleton.song1ProductionRubricVersionID;
                    }
					else
					{
                        connection_v2.RubricVersionID = MonoBehaviorSingleton<SableHelper>.singleton.song1StagingRubricVersionID;
                    }

					retryStatusText.text = "loading data";
					waitingForDataStoreCallback = true;

					// Clears the previous player's data before the new account's data store list
					// is requested.
					if ( MonoBehaviorSingleton<SableHelper>.singleton.ClearGameData != null )
					{
						MonoBehaviorSingleton<SableHelper>.singleton.ClearGameData();
					}

                    connection_v2.requestDataStoreList(MonoBehaviorSingleton<SableHelper>.singleton.HandleDataStoreList);

                    loginControlsParent.SetActive(false);
                    logoutControlsParent.SetActive(true);

                    break;
                case Castle.cmWebConnectionState.AUTH_FAILED:
                    DataStoreLoaded(false);
                    retryStatusText.text = "login failed\n Please check your username and password";
                    statusText.text = string.Empty;
                    loginControlsParent.SetActive(true);
                    logoutControlsParent.SetActive(false);
                    break;
                case Castle.cmWebConnectionState.CANNOT_FIND_SERVER:
                    DataStoreLoaded(false);
					 
					// A proxy name-resolution failure is detected by substring in LastError and
					// reported with the configured proxy server.
					if (connection.LastError.Contains("ProxyNameResolution"))
						retryStatusText.text = "Error: Could not connect to server\n Check Proxy Configuration " + connection.ProxyServer;
					else
						retryStatusText.text = "Error: Could not connect to server\n Check Internet Connection.";

                    statusText.text = string.Empty;
                    loginControlsParent.SetActive(true);
                    logoutControlsParent.SetActive(false);
                    break;
            }
        }
    }

	// Called after data is loaded.
	public void DataStoreLoaded(bool goToMainMenu = true)
	{
		// Stops the "loading data" ticker in Update.
		waitingForDataStoreCallback = false;
		backButton.SetActive(true);
		retryStatusText.text = string.Empty;

		if (goToMainMenu)
		{
			NewMenuManager.singleton.ShowMenu(NewMenuManager.Menu.MainMenu);
		}
	}

	#endregion Public Methods

}
