using CommonLib;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Login screen of the Login scene: the user's Email Address or Mobile Number and password.
/// Created by LoginController, which switches it with RegistrationView and ForgotPasswordView.
/// </summary>
public class LoginView : MonoBehaviour
{
    // email address or mobile number
    [SerializeField]
    private InputField loginId;
    [SerializeField]
    private InputField password;

    #region Button Clicks

    /// <summary>
    /// Raised when the Login button is clicked: validates the fields and starts the login.
    /// </summary>
    public void OnLoginButton()
    {
        AudioObject.Instance.PlayButtonClick();
        string loginIdResult = Utilities.ValidateLoginId(loginId.text);
        string error = LoginIdError(loginIdResult);
        if (error.Length == 0 && password.text.Length < ValueConstants.MINIMUM_PASSWORD_LENGTH)
        {
            error = UserMessageConstants.IMPROPER_PASSWORD;
        }
        if (error.Length > 0)
        {
            ShowError(UserMessageConstants.LOGIN_ERROR, error);
            return;
        }
        StartLogin(loginIdResult, password.text, PlayerInfo.LoginType.EMAIL_LOGIN);
    }

    /// <summary>
    /// Raised when the Register button is clicked.
    /// </summary>
    public void OnRegisterButton()
    {
        AudioObject.Instance.PlayButtonClick();
        LoginController.Instance.ShowRegistrationView();
    }

    /// <summary>
    /// Raised when the Forgot Password button is clicked.
    /// </summary>
    public void OnForgotPasswordButton()
    {
        AudioObject.Instance.PlayButtonClick();
        LoginController.Instance.ShowForgotPasswordView();
    }

    /// <summary>
    /// Raised when the Facebook button is clicked.
    /// </summary>
    public void OnFacebookButton()
    {
        AudioObject.Instance.PlayButtonClick();
        FBConnect.Instance.LoginWithFB("public_profile,email");
    }

    #endregion Button Clicks

    /// <summary>
    /// The message for an e-mail address or mobile number that Utilities.ValidateLoginId refused, else "".
    /// </summary>
    public static string LoginIdError(string loginIdResult)
    {
        if (loginIdResult.Length == 0)
        {
            return UserMessageConstants.INVALID_EMAIL_MOBILE;
        }
        // trimming the mobile number, generally error starts with "Error"
        return loginIdResult.StartsWith("Error") ? loginIdResult.Substring("Error".Length) : "";
    }

    /// <summary>
    /// Stores the login details in PlayerInfo and starts the login (or, for REGISTER, the registration).
    /// </summary>
    public static void StartLogin(string loginIdResult, string password, PlayerInfo.LoginType loginType)
    {
        PlayerInfo playerInfo = PlayerInfo.Instance;
        playerInfo.ClearData();
        if (loginIdResult.Contains("@"))
        {
            playerInfo.email = loginIdResult;
        }
        else
        {
            playerInfo.mobile1 = loginIdResult;
        }
        playerInfo.password = password;
        playerInfo.loginType = loginType;
        LoginHandler.Instance.StartLogin(true);
    }

    /// <summary>
    /// Shows the error in an information popup.
    /// </summary>
    public static void ShowError(string header, string message)
    {
        InformationPopup popup = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup>(PopupLayer.Instance.Layer1);
        popup.ShowCloseButton = false;
        popup.SetMessage(header, message, "Okay");
        popup.SetCallback(popup.hidePopup, null);
        popup.showPopup();
    }
}
