using CommonLib;
using UnityEngine;
using UnityEngine.UI;

public class UpdatePasswordPopup : BasePopup {

	// current password
	[SerializeField]
	InputField currentPassword;
	[SerializeField]
	InputField newPassword;
	[SerializeField]
	InputField confirmPassword;

	void Start() {
		// disabling the current password field
		currentPassword.gameObject.SetActive(false);
		newPassword.transform.SetYPos(50);
		confirmPassword.transform.SetYPos(-50);
		// storing the current password
		currentPassword.text = PlayerInfo.Instance.password;
	}

	/// <summary>
	/// Raises the update click event.
	/// </summary>
	public void OnUpdateClick() {
		// checking if current password is valid
		string error = "";
		if(!currentPassword.gameObject.activeSelf || currentPassword.text.Length >= 6) {
			// checking if the new password follows the rule
			bool passwordValidation = Utilities.ValidatePassword(newPassword.text);
			bool passwordCheck = newPassword.text.Length < 6;
			if(!passwordCheck && passwordValidation) {
				// checking if new and confirm password are same
				if(newPassword.text.Equals(confirmPassword.text)) {
					// creating new request
					Messages.UpdatePasswordRequest request = new Messages.UpdatePasswordRequest();
					request.currPassword = currentPassword.text;
					request.newPassword = newPassword.text;
					// sending the request
					Messages.MessageHandler.Instance.SendMessage(request);
					// storing the new password
					PlayerInfo.Instance.password = newPassword.text;
					return;
				} else {
					error = "Password Mismatch";
				}
			} else if(passwordCheck) {
				error = UserMessageConstants.MINIMUM_PASSWORD_LENGTH_ERROR;
			} else {
				error = UserMessageConstants.PASSWORD_RULES;
			}
		} else {
			error = "Please enter a proper password.";
		}
		// creating the popup
		var popup = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup>(PopupLayer.Instance.Layer1);
		popup.ShowCloseButton = false;
		popup.SetMessage("Error", error, "Okay");
		popup.SetCallback(popup.hidePopup, () => ClearAllFields());
		popup.showPopup();
	}

	/// <summary>
	/// Raised when every fields need to be cleared
	/// </summary>
	public void ClearAllFields() {
		if(currentPassword.gameObject.activeSelf) {
			currentPassword.text = "";
		}
		newPassword.text = "";
		confirmPassword.text = "";
	}

	/// <summary>
	/// Gets or sets if this is a mandatory update.
	/// </summary>
	/// <value><c>true</c> if this instance is mandatory update; otherwise, <c>false</c>.</value>
	public bool IsMandatoryUpdate {
		set {
			ShowCloseButton = !value;
			CloseWithBackButton = !value;
			CloseWithOutsideClick = !value;
		}
	}

}
