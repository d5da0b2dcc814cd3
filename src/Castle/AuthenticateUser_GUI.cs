/*
 * Builds a small sign-in form inside the window manager's top window and follows the connection's
 * authentication to its end. start must run first: it makes the controls, wires the button to
 * onLoginClick and hooks poll into the manager's update. A click trims both boxes, sets waiting
 * and hands them to the connection. poll then reads the connection's status on each update until
 * it leaves ATTEMPT_AUTH, writes the outcome and raises OnAuthentication.
 */
using Castle.Units;

namespace Castle {
	/// <summary>
	/// The Castle sign-in window: email and password boxes and a button that runs the connection's
	/// authentication. OnAuthentication tells the result; the window closes on success and shows the
	/// reason on failure.
	/// </summary>
	public class AuthenticateUser_GUI {
		public delegate void AuthenticateDelegate(bool success);
		public event AuthenticateDelegate OnAuthentication;

		protected cuiWindowManager_Unity windowManager;
		protected cmWebConnectionInterface connection;
		protected cuiWindow window = null;
		protected cuiTextArea email;
		protected cuiTextArea password;
		protected cuiLabel status;
		protected cuiButton loginButton;
		/// <summary>
		/// Set by a click that starts authentication and cleared by poll once it sees a result;
		/// while it is set, further clicks are ignored.
		/// </summary>
		private bool waiting = false;

		public AuthenticateUser_GUI(cuiWindowManager_Unity windowManager, cmWebConnectionInterface connection) {
			this.windowManager = windowManager;
			this.connection = connection;
		}

		/// <summary>
		/// Opens the window in the middle of the manager's top window, making a full-screen top window if
		/// there is none.
		/// </summary>
		public void start() {
			cuiWindow top = windowManager.getTopWindow();
			if (top == null) {
				top = cuiWindow.makeWindow(null);
				top.Name = "CastleTop";
				top.RelativeSize = new Vector2f(1f, 1f);
				windowManager.setTopWindow(top);
			}
			window = cuiWindow.makeWindow(top);
			window.Name = "Login";
			window.Size = new Vector2i(320, 130);
			// The form's top-left corner sits at 30% of the top window's width and height. The
			// fixed 320 by 130 pixels hold the rows at y 10, 40 and 70 and the button ending at y
			// 120.
			window.RelativePos = new Vector2f(0.3f, 0.3f);
			window.DebugBorder = true;

			cuiLabel label = cuiLabel.makeLabel(window, "Email", "EmailLabel");
			label.Pos = new Vector2i(10, 10);
			label.Size = new Vector2i(80, 20);
			email = cuiTextArea.makeTextArea(window);
			email.Name = "Email";
			email.Pos = new Vector2i(100, 10);
			email.Size = new Vector2i(210, 20);
			label = cuiLabel.makeLabel(window, "Password", "PasswordLabel");
			label.Pos = new Vector2i(10, 40);
			label.Size = new Vector2i(80, 20);
			password = cuiTextArea.makeTextArea(window);
			password.Name = "Password";
			password.Pos = new Vector2i(100, 40);
			password.Size = new Vector2i(210, 20);
			status = cuiLabel.makeLabel(window, string.Empty, "Status");
			status.Pos = new Vector2i(10, 70);
			status.Size = new Vector2i(300, 20);
			loginButton = cuiButton_Unity.makeButton_Unity(window, "Log in", "LoginButton");
			loginButton.Pos = new Vector2i(210, 100);
			loginButton.Size = new Vector2i(100, 20);
			loginButton.OnClickDelegate += onLoginClick;

			windowManager.OnUpdate += poll;
		}

		private void onLoginClick(cuiButton sender) {
			if (waiting) return;
			if (connection == null) {
				status.Value = "No server connection";
				return;
			}
			status.Value = "Signing in";
			waiting = true;
			connection.startAuthenication(email.Text.RawValue.Trim(), password.Text.RawValue.Trim());
		}

		private void poll() {
			// connection is never null here: waiting is only set after onLoginClick has checked
			// it.
			if (!waiting || connection.AuthenticationStatus == cmWebConnectionState.ATTEMPT_AUTH) return;
			waiting = false;
			bool success = connection.AuthenticationStatus == cmWebConnectionState.AUTH_SUCCESS;
			if (success) {
				// Only success unhooks poll and closes the form; after a failure both stay, so the
				// next click is followed the same way.
				windowManager.OnUpdate -= poll;
				window.destroy();
			} else if (connection.AuthenticationStatus == cmWebConnectionState.CANNOT_FIND_SERVER) {
				status.Value = "Cannot reach the server";
			} else {
				status.Value = "Sign-in failed: check your email and password";
			}
			if (OnAuthentication != null) OnAuthentication(success);
		}
	}
}
