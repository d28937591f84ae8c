using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using CommonLib;

public class SupportPopup : BasePopup {

	[SerializeField]
	InputField username;
	[SerializeField]
	InputField mobile;
	[SerializeField]
	InputField email;
	[SerializeField]
	InputField subject;
	[SerializeField]
	InputField description;
	[SerializeField]
	GameObject nameBlocker;
	[SerializeField]
	GameObject emailBlocker;
	[SerializeField]
	GameObject mobileBlocker;

	/// <summary>
	/// Sets the data.
	/// </summary>
	/// <param name="preSubject">Pre subject.</param>
	public void SetData(string preSubject) {
		subject.text = preSubject;
		username.text = PlayerInfo.Instance.name;
		email.text = PlayerInfo.Instance.email;
		mobile.text = PlayerInfo.Instance.mobile;
		blockFields();
	}

	void blockFields() {
		string name = PlayerInfo.Instance.name;
		string mobile = PlayerInfo.Instance.mobile;
		string email = PlayerInfo.Instance.email;
		emailBlocker.SetActive(email != null && email.Length > 0);
		mobileBlocker.SetActive(mobile != null && mobile.Length > 0);
		if(name != null && name.Length > 0) {
			if(mobileBlocker.activeSelf && name.Equals(mobile.Substring(0, 5)) ||
				emailBlocker.activeSelf && name.Equals(email.Substring(0, email.IndexOf("@", System.StringComparison.Ordinal)))) {
				nameBlocker.SetActive(false);
			}
		} else {
			nameBlocker.SetActive(false);
		}
	}

	/// <summary>
	/// Raises the send click event.
	/// </summary>
	public void OnSendClick() {
		// playing the button click sound
		AudioObject.Instance.PlayButtonClick();
		if(validateInputs()) {
			// creating the dict
			Dictionary<string, object> dict = new Dictionary<string, object>();
			dict.Add("playerID", PlayerInfo.Instance.playerId);
			dict.Add("name", username.text);
			dict.Add("email", email.text);
			dict.Add("mobile", mobile.text);
			dict.Add("subject", subject.text);
			dict.Add("message", description.text);
			// sending the request
			// the admin module's address: the launch data's adminServer (host:port) if set
			string adminServer = GlobalData.Instance.HasConfigValue("adminServer") ? GlobalData.Instance.GetConfigValue("adminServer") : "www.evtefen.example:9090";
			HTTPCall.Instance.MakeHTTPCall(dict, "http://" + adminServer + "/admin-module/sendSupport");
			// creating the popup for support message
			var popup = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup>(PopupLayer.Instance.Layer2);
			popup.ShowCloseButton = false;
			popup.SetMessage("Support Requested", "Your support request has been submitted successfully.\nWe will get back to you within 24hrs.", "Okay");
			popup.showPopup();
			hidePopup();
		}
	}

	/// <summary>
	/// Validates the inputs.
	/// </summary>
	/// <returns><c>true</c>, if inputs was validated, <c>false</c> otherwise.</returns>
	bool validateInputs() {
		string error = "";
		if(username.text.Length == 0) {
			error = "Please enter your name";
		} else if(mobile.text.Length == 0) {
			error = "Please enter a valid Mobile Number";
		} else if(email.text.Length == 0) {
			error = "Please enter a valid Email Address";
		} else {
			// trimming and including the country code if not added already
			string mobileResult = Utilities.ValidateLoginId(mobile.text);
			// generally error starts with "Error"
			if(!mobileBlocker.activeSelf && mobileResult.Contains("Error")) {
				error = mobileResult.Substring("Error".Length);
			} else {
				// trimming and including the country code if not added already
				string emailResult = Utilities.ValidateLoginId(email.text);
				mobile.text = mobileResult;
				email.text = emailResult;
				if(!emailBlocker.activeSelf && emailResult.Contains("Error")) {
					error = emailResult.Substring("Error".Length);
				} else if(subject.text.Length == 0) {
					error = "Please enter a Subject for the Support.";
				} else if(description.text.Length == 0) {
					error = "Please enter a Description for the Support.";
				}
			}
		}
		// checking if error is valid
		if(error.Length > 0) {
			// creating the popup for support message
			var popup = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup>(PopupLayer.Instance.Layer2);
			popup.SetMessage("Error", error, "Okay");
			popup.showPopup();
			return false;
		}
		return true;
	}
}
