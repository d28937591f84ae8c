using System;
using System.Collections.Generic;
using CommonLib;
using Messages;
using UnityEngine;

/// <summary>
/// The login flow: sends the player's login (or registration) request, takes the server's answers from
/// SocketMessageParser.parseLoginMessage while the login runs, fills PlayerInfo (saved as "loggedInUser")
/// and switches to the lobby; logs the player out to the login scene.
/// </summary>
public class LoginHandler {
    /// <summary>
    /// The instance is created eagerly and the class is not a MonoBehaviour, so its state survives
    /// scene switches.
    /// </summary>
    private static readonly LoginHandler instance = new LoginHandler ();

    /// <summary>
    /// True from StartLogin until the login ends (finishLogin, OnValidateSession, a forced update
    /// or a logout). SocketMessageParser sends messages to parseLoginMessage only while it is true.
    /// </summary>
    private bool isLoginRunning;
    /// <summary>
    /// Set by OnLoginResponse and read by OnCurrentGameInfo, so the login response must arrive
    /// before the current game info.
    /// </summary>
    private bool isTemporaryPassword;
    /// <summary>
    /// Kept from OnCurrentGameInfo until finishLogin, which may run later, after the temporary
    /// password is changed.
    /// </summary>
    private CurrentGameInfo currentGameInfo;
    private readonly string CLASSNAME;

    private LoginHandler () {
        CLASSNAME = GetType ().Name;
    }

    public static LoginHandler Instance {
        get {
            return instance;
        }
    }

    public bool IsLoginRunning {
        get {
            return isLoginRunning;
        }
    }

    #region Login Requests
    /// <summary>
    /// Sends the login of PlayerInfo (e-mail or mobile and password, a registration for LoginType.REGISTER,
    /// the social login for LoginType.FB_LOGIN).
    /// </summary>
    public void StartLogin (bool showBusyCursor) {
        // Reset before sending, so nothing from an earlier login carries into this one.
        isLoginRunning = true;
        isTemporaryPassword = false;
        currentGameInfo = null;

        if (showBusyCursor && PopupLayer.Instance != null) {
            PopupLayer.Instance.ShowBusyCursor ();
        }

        PlayerInfo playerInfo = PlayerInfo.Instance;
        // Set before the branch, because getSocialLogin also reads loginChannel from PlayerInfo.
        playerInfo.loginChannel = (int) getLoginChannel ();
        Debug.Log (CLASSNAME + " : StartLogin : " + playerInfo.loginType);

        if (playerInfo.loginType == PlayerInfo.LoginType.FB_LOGIN) {
            MessageHandler.Instance.SendMessage (getSocialLogin (), false);
            return;
        }

        LoginRequest request = new LoginRequest ();
        request.email = playerInfo.email;
        request.mobile = playerInfo.mobile1;
        request.password = playerInfo.password;
        // A registration sends isLogin false; every other type logs in.
        request.isLogin = playerInfo.loginType != PlayerInfo.LoginType.REGISTER;
        request.appVersion = Application.version;
        request.deviceDetails = getDeviceDetails ();
        request.loginInstitutionID = GlobalData.Instance.CurrentInstitutionID;
        request.loginChannel = playerInfo.loginChannel;
        // Gives 0 when no ABFeatures message has been stored yet.
        request.abFeatureVersion = getABFeatureVersion ();
        request.is64Bit = Environment.Is64BitProcess;

        MessageHandler.Instance.SendMessage (request, false);
    }

    /// <summary>
    /// Starts the login of a player coming from a social network (Facebook).
    /// </summary>
    public void StartSocialLogin (PlayerInfo socialPlayerInfo) {
        // loginType is set after FromJSON, so StartLogin reads FB_LOGIN whatever the copied data
        // held.
        PlayerInfo.FromJSON (socialPlayerInfo.toJSON ());
        PlayerInfo.Instance.loginType = PlayerInfo.LoginType.FB_LOGIN;

        StartLogin (true);
    }
    #endregion

    #region Login Responses
    /// <summary>
    /// A newer version of the app: shows the update popup; a forced update stops the login, an optional one
    /// holds the login's further messages until the popup continues (Later, or Update Now).
    /// </summary>
    public void OnAppUpgrade (AppUpgrade appUpgrade) {
        AppUpdatePopup appUpdatePopup = PrefabHandler.Instance.getSingleTonPrefabs<AppUpdatePopup> (PopupLayer.Instance.Layer2);
        appUpdatePopup.SetData (appUpgrade, () => { appUpdatePopup.hidePopup (); SocketMessageParser.Instance.SceneChangeUnderProcess = false; }, false);
        appUpdatePopup.showPopup ();
        // An optional update holds SocketMessageParser's queue until the popup's continue callback
        // releases it. A forced update leaves the queue running.
        SocketMessageParser.Instance.SceneChangeUnderProcess = !appUpgrade.forcedUpdate;
        PopupLayer.Instance.HideBusyCursor ();

        if (appUpgrade.forcedUpdate) {
            // With the login ended, later messages go to parseCommonMessage.
            isLoginRunning = false;
        }
    }

    /// <summary>
    /// The player is logged in: fills PlayerInfo, the session and the institution, and saves the player as
    /// "loggedInUser". The login ends with CurrentGameInfo.
    /// </summary>
    public void OnLoginResponse (LoginResponse response) {
        // Any non-zero status logs out with a generic message, and the status value itself is not
        // shown.
        if (response.status != 0) {
            MultipleLogin loginFailed = new MultipleLogin ();
            loginFailed.header = "Login Error";
            loginFailed.message = "Login failed. Please try again.";
            LogoutUser (loginFailed);
            return;
        }

        PlayerInfo playerInfo = PlayerInfo.Instance;
        playerInfo.playerId = response.playerId;
        // The local database is opened for the player id as soon as that id is known.
        SQLConnection.Instance.OpenConnection (response.playerId);
        playerInfo.name = response.name;
        playerInfo.userType = response.userType;
        playerInfo.fbID = response.fbID;
        playerInfo.profileImageType = response.profilePicType;
        playerInfo.packageType = response.packageType;
        // A missing list becomes empty, so the field is never null after a login.
        playerInfo.myInstitutionList = response.institutionIdList ?? new List<int> ();
        // Once registered, the player is stored as an e-mail login. A later StartLogin, such as
        // the one after a reconnect, then logs in instead of registering again.
        if (playerInfo.loginType == PlayerInfo.LoginType.REGISTER) {
            playerInfo.loginType = PlayerInfo.LoginType.EMAIL_LOGIN;
        }

        GlobalData.Instance.SessionID = response.sessionId;
        GlobalData.Instance.TournamentEnabled = response.tournamentEnabled;
        GlobalData.Instance.UpdatedPlayerData = response.isProfileDataFilled;
        // Without an institution in the response, the previous CurrentInstitution and its stored
        // copy stay.
        if (response.currentInstitution != null) {
            GlobalData.Instance.CurrentInstitution = response.currentInstitution;
            LocalStorageUtils.storeLocally ("currentInstitution", response.currentInstitution.toJSON ());
        }

        LocalStorageUtils.storeLocally ("loggedInUser", playerInfo.toJSON ());

        // The login does not end here. It stays running, so the CurrentGameInfo that follows still
        // reaches OnCurrentGameInfo.
        isTemporaryPassword = response.isTemporaryPassword;
    }

    /// <summary>
    /// The player's running game or coaching, if any: ends the login (after a temporary password is changed).
    /// </summary>
    public void OnCurrentGameInfo (CurrentGameInfo gameInfo) {
        currentGameInfo = gameInfo;

        // With a temporary password the login stays running until OnUpdatePasswordResponse reports
        // success. The busy cursor is hidden for the popup.
        if (isTemporaryPassword) {
            PopupLayer.Instance.HideBusyCursor ();
            BaseController.Instance.ShowUpdatePasswordPopup (true);
        } else {
            finishLogin ();
        }
    }

    /// <summary>
    /// The temporary password has been changed: the login ends.
    /// </summary>
    public void OnUpdatePasswordResponse (UpdatePasswordResponse response) {
        // A failed change leaves the login running.
        if (response.success) {
            isTemporaryPassword = false;
            finishLogin ();
        }
    }

    /// <summary>
    /// The server still holds the player's session (login again on a new connection): the player stays where he is.
    /// </summary>
    public void OnValidateSession () {
        // Ends the login without finishLogin: nothing is joined, no MyInstitutionsRequest is sent
        // and the scene stays.
        isLoginRunning = false;

        if (PopupLayer.Instance != null) {
            PopupLayer.Instance.HideBusyCursor ();
        }
    }

    /// <summary>
    /// The server asks to confirm the e-mail or mobile of a new social login: confirms the ones it has.
    /// </summary>
    public void OnSocialRegistration (SocialRegistrationConfirm confirm) {
        SocialLogin socialLogin = getSocialLogin ();
        // Values already on PlayerInfo win. The server's values only fill the blank ones.
        if (string.IsNullOrEmpty (socialLogin.email)) {
            socialLogin.email = confirm.email;
        }
        if (string.IsNullOrEmpty (socialLogin.mobile)) {
            socialLogin.mobile = confirm.mobile;
        }

        SocialRegistrationConfirmResponse confirmResponse = new SocialRegistrationConfirmResponse ();
        confirmResponse.loginData = socialLogin;
        MessageHandler.Instance.SendMessage (confirmResponse, false);
    }
    #endregion

    #region Logout
    /// <summary>
    /// Logs the player out and goes to the login scene, showing the server's message if any
    /// (another login of the player, a wrong password).
    /// </summary>
    public void LogoutUser (MultipleLogin multipleLogin = null) {
        Debug.Log (CLASSNAME + " : LogoutUser : " + (multipleLogin != null ? multipleLogin.message : ""));

        // Cleared first, so messages still queued are routed to parseCommonMessage, not to the
        // login handlers.
        isLoginRunning = false;
        isTemporaryPassword = false;

        SocketConnection.Instance.closeSocket ();

        PlayerInfo.Instance.ClearData ();
        // SendMessage copies this value into every message until the next login.
        GlobalData.Instance.SessionID = "na";
        GlobalData.Instance.CurrentInstitution = null;
        GlobalData.Instance.ClearAllStoredSocketMessages ();
        LocalStorageUtils.clearData ("loggedInUser");
        LocalStorageUtils.clearData ("currentInstitution");

        if (FBConnect.Instance != null) {
            FBConnect.Instance.Logout ();
        }
        if (PopupLayer.Instance != null) {
            PopupLayer.Instance.HideBusyCursor ();
        }

        Dictionary<string, object> loadData = new Dictionary<string, object> ();
        // The login scene gets the MultipleLogin only when one was passed in.
        if (multipleLogin != null) {
            loadData.Add ("MultipleLogin", multipleLogin);
        }
        Scene0Controller.SwitchScene ((short) GlobalData.Scenes.SCENE_INDEX_LOGIN, loadData);
    }
    #endregion

    #region Private Methods
    private void finishLogin () {
        // Cleared before the join requests so that their responses go through parseCommonMessage.
        isLoginRunning = false;

        // A running game takes precedence over a coaching. With neither, or with no
        // CurrentGameInfo, nothing is joined.
        if (currentGameInfo != null && currentGameInfo.boardId > 0) {
            PlayerJoin playerJoin = new PlayerJoin ();
            playerJoin.boardId = currentGameInfo.boardId;
            MessageHandler.Instance.SendMessage (playerJoin, false);
        } else if (currentGameInfo != null && currentGameInfo.coachingID > 0) {
            PlayerCoachingJoin coachingJoin = new PlayerCoachingJoin ();
            coachingJoin.coachingID = currentGameInfo.coachingID;
            MessageHandler.Instance.SendMessage (coachingJoin, false);
        }

        // Sent on every finished login, before the lobby is loaded.
        MessageHandler.Instance.SendMessage (new MyInstitutionsRequest (), false);
        Scene0Controller.SwitchScene ((short) GlobalData.Scenes.SCENE_INDEX_LOBBY);
    }

    private SocialLogin getSocialLogin () {
        PlayerInfo playerInfo = PlayerInfo.Instance;

        SocialLogin socialLogin = new SocialLogin ();
        socialLogin.fbId = playerInfo.fbID;
        socialLogin.firstName = playerInfo.firstName;
        socialLogin.lastName = playerInfo.lastName;
        socialLogin.gender = playerInfo.gender;
        socialLogin.businessToken = playerInfo.fbBusinessToken;
        socialLogin.email = playerInfo.email;
        socialLogin.mobile = playerInfo.mobile1;
        socialLogin.appVersion = Application.version;
        socialLogin.deviceDetails = getDeviceDetails ();
        socialLogin.loginChannel = playerInfo.loginChannel;
        socialLogin.loginInstitutionID = GlobalData.Instance.CurrentInstitutionID;
        socialLogin.abFeatureVersion = getABFeatureVersion ();
        socialLogin.is64Bit = Environment.Is64BitProcess;
        return socialLogin;
    }

    private DeviceDetails getDeviceDetails () {
        DeviceData deviceData = DeviceData.Instance;

        DeviceDetails deviceDetails = new DeviceDetails ();
        deviceDetails.deviceId = deviceData.deviceId;
        deviceDetails.model = deviceData.model;
        deviceDetails.manufacturer = deviceData.manufacturer;
        deviceDetails.os = deviceData.os;
        deviceDetails.osVersion = deviceData.osVersion;
        deviceDetails.screenSize = deviceData.screenSize;
        return deviceDetails;
    }

    private int getABFeatureVersion () {
        ABFeatures abFeatures = GlobalData.Instance.GetStoredSocketMessage<ABFeatures> ();
        return abFeatures != null ? abFeatures.abFeatureVersion : 0;
    }

    /// <summary>
    /// Any platform not listed here reports LINUX.
    /// </summary>
    private PlayerInfo.LoginChannel getLoginChannel () {
        switch (Application.platform) {
            case RuntimePlatform.Android:
                return PlayerInfo.LoginChannel.ANDROID;
            case RuntimePlatform.IPhonePlayer:
                return PlayerInfo.LoginChannel.IOS;
            case RuntimePlatform.WindowsPlayer:
            case RuntimePlatform.WindowsEditor:
                return PlayerInfo.LoginChannel.WINDOWS;
            case RuntimePlatform.OSXPlayer:
            case RuntimePlatform.OSXEditor:
                return PlayerInfo.LoginChannel.MAC_OS;
            default:
                return PlayerInfo.LoginChannel.LINUX;
        }
    }
    #endregion
}
