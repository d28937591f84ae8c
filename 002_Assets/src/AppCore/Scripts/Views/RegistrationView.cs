using CommonLib;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Registration screen of the Login scene: a new account with an Email Address or Mobile Number and a password.
/// Created by LoginController, which switches it with LoginView and ForgotPasswordView.
/// </summary>
public class RegistrationView : MonoBehaviour
{
    // email address or mobile number
    [SerializeField]
    private InputField loginId;
    [SerializeField]
    private InputField password;
    [SerializeField]
    private InputField confirmPassword;

    #region Button Clicks

    /// <summary>
    /// Raised when the Register button is clicked: validates the fields and sends the registration.
    /// </summary>
    public void OnRegisterButton()
    {
        AudioObject.Instance.PlayButtonClick();
        string loginIdResult = Utilities.ValidateLoginId(loginId.text);
        string error = LoginView.LoginIdError(loginIdResult);
        if (error.Length == 0 && password.text.Length < ValueConstants.MINIMUM_PASSWORD_LENGTH)
        {
            error = UserMessageConstants.MINIMUM_PASSWORD_LENGTH_ERROR;
        }
        else if (error.Length == 0 && !Utilities.ValidatePassword(password.text))
        {
            error = UserMessageConstants.PASSWORD_RULES;
        }
        else if (error.Length == 0 && !password.text.Equals(confirmPassword.text))
        {
            error = UserMessageConstants.PASSWORD_MISMATCH;
        }
        if (error.Length > 0)
        {
            LoginView.ShowError(UserMessageConstants.REGISTRATION_ERROR, error);
            return;
        }
        // sending the registration (a login request that is not a login)
        LoginView.StartLogin(loginIdResult, password.text, PlayerInfo.LoginType.REGISTER);
    }

    /// <summary>
    /// Raised when the Login button is clicked: back to the login screen.
    /// </summary>
    public void OnLoginButton()
    {
        AudioObject.Instance.PlayButtonClick();
        LoginController.Instance.ShowLoginView();
    }

    #endregion Button Clicks
}
