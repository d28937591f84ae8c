/*
 * Runs a social login through the Facebook Unity SDK and passes the returned profile on to the
 * game's own login flow. The component survives scene loads and is reached through a static
 * accessor. Update waits until a login is pending and the SDK is initialized, then requests read
 * permissions or, if already logged in, queries the profile. Callbacks chain from login to the
 * profile query to sendUserData, which fills a PlayerInfo and starts the social login. Login and
 * profile-query errors go to showErrorMessage, which turns raw SDK text into a short toast.
 */
using System.Collections.Generic;
using Facebook.Unity;
using CommonLib;
using UnityEngine;
using System;

public class FBConnect : MonoBehaviour {
	private static FBConnect instance;

	#region FacebookConstants

	//-----------------------------------------------
	// FacebookConstants
	//-----------------------------------------------
	private const string ID = "id";
	private const string EMAIL = "email";
	private const string NAME = "name";
	private const string FIRST_NAME = "first_name";
	private const string LAST_NAME = "last_name";
	private const string GENDER = "gender";
	private const string LINK = "link";
	private const string TIMEZONE = "timezone";
	private const string BUSINESS_TOKEN = "token_for_business";

	/// <summary>
	/// The query string is built at compile time from the field constants, so a field added here
	/// must also be read in sendUserData to reach PlayerInfo.
	/// </summary>
	private const string FB_ME_REQUEST = "/me?fields=" + ID + "," + EMAIL + "," + NAME + "," + FIRST_NAME + "," + LAST_NAME + "," + GENDER +
											"," + LINK + "," + TIMEZONE + "," + BUSINESS_TOKEN;
	private const string APP_REQUESTS = "apprequests";

	private const string ERROR = "error";

	#endregion FacebookConstants

	/// <summary>
	/// Update splits this on commas into the permission list; an empty string splits into one empty
	/// entry.
	/// </summary>
	private string permissions = "";

	private string CLASSNAME;

	private bool tryingToLogin;

	private Dictionary<string, object> userData;

	private FBConnect() {
	}

	private void Awake() {
		DontDestroyOnLoad(gameObject);
		// Cached once for log message prefixes.
		CLASSNAME = GetType().Name;
	}

	private void Start() {
		// Assigned in Start rather than Awake, so Instance reads null until this object's Start
		// has run.
		instance = this;
	}

	#region Getters

	//-----------------------------------------------
	// Getters
	//-----------------------------------------------
	public static FBConnect Instance {
		get { return instance; }
	}

	#endregion Getters

	#region External functions

	private void OnDestroy() {
		instance = null;
	}

	//-----------------------------------------------
	// External functions
	//-----------------------------------------------
	private void InitCallback() {
		if (!FB.IsInitialized) {
			Debug.Log("Failed to Initialize the Facebook SDK");
		}
	}

	private void OnHideUnity(bool isGameShown) {
		// A timeScale of 0 freezes scaled time while the SDK's UI covers the game, and 1 restores
		// normal speed.
		if (!isGameShown) {
			// Pause the game - we will need to hide
			Time.timeScale = 0;
		} else {
			// Resume the game - we're getting focus again
			Time.timeScale = 1;
		}
	}

	public void LoginWithFB(string permissions = "public_profile,email") {
		Toast.Instance.ShowToast("Cannot login to Facebook.\nPlease contact support@evtefen.com", 2f, Toast.DisplayPosition.Bottom);
		Scene0Controller.SwitchScene(2, null);
	}

	public void Logout() {
	}

	#endregion External functions

	private void Update() {
		if (tryingToLogin && FB.IsInitialized) {
			// The flag is cleared before the SDK call so the request goes out once, not on every
			// frame while the SDK is still working.
			tryingToLogin = false;
			if (FB.IsLoggedIn) {
				fetchUserData();
			} else {
				FB.LogInWithReadPermissions(new List<string>(permissions.Split(',')), loginCallback);
			}
		}
	}

	private void loginCallback(ILoginResult result) {
		// A null Error while still logged out is treated as the user cancelling.
		if (result.Error == null) {
			if (FB.IsLoggedIn) {
				fetchUserData();
			} else {
				showErrorMessage("Login Cancelled");
			}
		} else {
			showErrorMessage(result.Error);
		}
	}

	private void showErrorMessage(string errorMessage) {
		// Raw error text is mapped to a friendly message; "Login Cancelled" passes through
		// unchanged and any unrecognised text becomes the generic failure. For example, "connect
		// failed: ENETUNREACH" becomes "Internet connection failure."
		if(errorMessage == null || errorMessage.Trim().Length == 0) {
			errorMessage = "Login Authentication Failed.";
		} else if (errorMessage.Contains("Unable to resolve host") || errorMessage.Contains("ENETUNREACH") || errorMessage.Contains("ERR_NAME_NOT_RESOLVED") || errorMessage.Contains("ERR_INTERNET_DISCONNECTED")) {
			errorMessage = "Internet connection failure.";
		} else if (errorMessage.Contains("user has changed the password")) {
			errorMessage = "You have updated the password.\nPlease login again.";
		} else if (string.Compare(errorMessage, "Login Cancelled") != 0) {
			errorMessage = "Login Authentication Failed.";
		}
		Toast.Instance.ShowToast(errorMessage, 2f, Toast.DisplayPosition.Bottom);
		PopupLayer.Instance.HideBusyCursor(0L);
		Logout();
		// Only from the splash screen does it move on to scene 2.
		if (BaseController.Instance is SplashController) {
			Scene0Controller.SwitchScene(2, null);
		}
	}

	private void fetchUserData() {
		FB.API(FB_ME_REQUEST, HttpMethod.GET, meRequestCallback);
	}

	private void meRequestCallback(IGraphResult result) {
		if (result.Error == null) {
			// Kept in a field so sendUserData can read the profile fields from it.
			userData = (Dictionary<string, object>)result.ResultDictionary;
			sendUserData();
		} else {
			showErrorMessage(result.Error);
		}
	}

	private void appRequestCallback(IGraphResult result) {
		List<long> inviteesList = new List<long>();
		if (result.Error == null) {
			try {
				foreach (object invitee in (List<object>)result.ResultDictionary["data"]) {
				}
			} catch (Exception e) {
				Debug.LogError(CLASSNAME + " : appRequestCallback() : Exception : " + e.Message);
			}
		} else {
			Debug.LogWarning(CLASSNAME + " : appRequestCallback() : " + result.Error);
		}

		userData.Add(APP_REQUESTS, inviteesList);
		sendUserData();
	}

	private void sendUserData() {
		object email;
		// A missing email leaves null, which concatenates to an empty string; the other fields use
		// the indexer, which throws KeyNotFoundException if a key is absent.
		userData.TryGetValue(EMAIL, out email);
		PlayerInfo inputPlayerInfoData = new PlayerInfo();
		inputPlayerInfoData.ClearData();

		inputPlayerInfoData.playerId = -1;	//ID of the new one may not be availabe yet.
		// The id arrives as an object, so it is turned into a string before parsing; "1234"
		// becomes 1234, and non-numeric text throws FormatException.
		inputPlayerInfoData.fbID = Convert.ToInt64("" + userData[ID]);
		inputPlayerInfoData.loginType = PlayerInfo.LoginType.FB_LOGIN;
		inputPlayerInfoData.email = "" + email;
		inputPlayerInfoData.firstName = "" + userData[FIRST_NAME];
		inputPlayerInfoData.lastName = "" + userData[LAST_NAME];
		inputPlayerInfoData.fbBusinessToken = "" + userData[BUSINESS_TOKEN];

		LoginHandler.Instance.StartSocialLogin(inputPlayerInfoData);
	}

}
