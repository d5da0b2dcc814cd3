// The SABLE sign-in menu on the menu scene's SableMenu canvas: NewSableUIMenu with its fields and the
// log in, log out and forgot password buttons; the sign-in state label on the options menu's Sable button; the
// scene's event system, which the sign-in menu reads for the selected field.
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static partial class GameStart {
	static partial void BuildSableMenu(MenuCanvas canvas) {
		Add<EventSystem>("EventSystem");
		var sable = canvas.gameObject.AddComponent<NewSableUIMenu>();
		var login = sable.loginControlsParent = Blank("LoginControls", canvas.transform);
		sable.email = Add<InputField>("Email", login.transform);
		sable.password = Add<InputField>("Password", login.transform);
		Button(Blank("Login", login.transform), sable.LoginButtonSelected);
		Button(Blank("ForgotPassword", login.transform), sable.ForgotPasswordSelected);
		sable.logoutControlsParent = Blank("LogoutControls", canvas.transform);
		Button(Blank("Logout", sable.logoutControlsParent.transform), sable.LogoutButtonSelected);
		sable.statusText = Add<Text>("Status", canvas.transform);
		sable.retryStatusText = Add<Text>("RetryStatus", canvas.transform);
		sable.backButton = Nav(canvas, "Back", NewMenuManager.Menu.OptionsMenu).gameObject;

		var options = canvas.transform.parent.GetComponent<NewMenuManager>().optionsMenu;
		var state = Add<SableLoginStateUILabel>("SignInState", options.transform.Find("Sable"));
		state.text = state.gameObject.AddComponent<Text>();
		state.button = state.transform.parent.gameObject;
	}
}
