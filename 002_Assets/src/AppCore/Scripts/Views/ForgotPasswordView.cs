using Messages;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Forgot Password screen of the Login scene: asks a temporary password for an Email Address.
/// Created by LoginController, which switches it with LoginView and RegistrationView.
/// </summary>
public class ForgotPasswordView : MonoBehaviour
{
    [SerializeField]
    private InputField email;

    #region Button Clicks

    /// <summary>
    /// Raised when the Submit button is clicked: validates the email and sends the forgot password request.
    /// </summary>
    public void OnSubmitButton()
    {
        AudioObject.Instance.PlayButtonClick();
        // generally error starts with "Error"
        string emailResult = Utilities.ValidateEmail(email.text);
        if (emailResult.Length == 0 || emailResult.StartsWith("Error"))
        {
            LoginView.ShowError(UserMessageConstants.ERROR, UserMessageConstants.INVALID_EMAIL);
            return;
        }
        email.text = emailResult;
        // sending the request
        ForgotPasswordRequest request = new ForgotPasswordRequest();
        request.email = emailResult;
        MessageHandler.Instance.SendMessage(request);
    }

    /// <summary>
    /// Raised when the Back button is clicked: back to the login screen.
    /// </summary>
    public void OnBackButton()
    {
        AudioObject.Instance.PlayButtonClick();
        LoginController.Instance.ShowLoginView();
    }

    #endregion Button Clicks

    /// <summary>
    /// Shows the server's answer: the temporary password was sent, or the email does not exist.
    /// </summary>
    public void OnForgotPasswordResponse(ForgotPasswordResponse response)
    {
        string message = response.success ? UserMessageConstants.FORGOT_PASSWORD_SUCCESS : UserMessageConstants.FORGOT_PASSWORD_ERROR;
        InformationPopup popup = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup>(PopupLayer.Instance.Layer1);
        popup.SetMessage(response.success ? "" : UserMessageConstants.ERROR, message.Replace("<0>", email.text), "Okay");
        popup.SetCallback(popup.hidePopup, null);
        popup.showPopup();
        if (response.success)
        {
            LoginController.Instance.ShowLoginView();
        }
    }
}
