/*
 * Builds the settings popup. Start creates three on/off switch prefabs under the sound, vibration
 * and notification holders, moves them to x 150, restores each saved state from local storage,
 * then attaches change callbacks. The click handlers toggle a switch, and its callback saves the
 * new value under the key it was read from; sound also updates the audio object, and notification
 * also sends a preferences message. Other buttons close the popup before opening support mail or
 * the player's own profile, or ask for confirmation before logging out.
 */
using UnityEngine;
using CommonLib;

public class Settings : BasePopup {

	[SerializeField]
	GameObject sound;
	[SerializeField]
	GameObject vibration;
	[SerializeField]
	GameObject notification;
	[SerializeField]
	Transform subscriptionHolder;
	[SerializeField]
	UnityEngine.UI.Text appVersionText;

	OnOffSwitch soundonoff, vibrationonoff, notificationonoff;

	void Start() {
		soundonoff = PrefabHandler.Instance.getNewPrefab<OnOffSwitch>(sound.transform);
		vibrationonoff = PrefabHandler.Instance.getNewPrefab<OnOffSwitch>(vibration.transform);
		notificationonoff = PrefabHandler.Instance.getNewPrefab<OnOffSwitch>(notification.transform);

		int value = 150;
		soundonoff.transform.SetXPos(value);
		vibrationonoff.transform.SetXPos(value);
		notificationonoff.transform.SetXPos(value);

		// States are restored before the callbacks are attached below, so loading saved values
		// cannot reach the save or send handlers.
		soundonoff.SetState(LocalStorageUtils.getBooleanValue("sound on/off"));
		vibrationonoff.SetState(LocalStorageUtils.getBooleanValue("vibration on/off"));
		notificationonoff.SetState(LocalStorageUtils.getBooleanValue("notification on/off"));

		soundonoff.SetChangeCallback(soundStateChanged);
		vibrationonoff.SetChangeCallback(vibrationStateChanged);
		notificationonoff.SetChangeCallback(notificationStateChanged);

		appVersionText.text = "Version : " + Application.version;
	}

	public void SoundClicked() {
		soundonoff.OnSelectSwitch();
        TrackingUtility.Instance.LogEvent("SoundON", "SettingPopUp", "");
	}

	public void VibrationClicked() {
		vibrationonoff.OnSelectSwitch();
        TrackingUtility.Instance.LogEvent("SoundOFF", "SettingPopUp", "");
        
	}

	public void NotificationClicked() {
		notificationonoff.OnSelectSwitch();
	}

	void soundStateChanged(bool isOn) {
		// The key must match the one read in Start, or the value would not be restored next time.
		LocalStorageUtils.storeLocally("sound on/off", isOn);
		AudioObject.Instance.SoundState = isOn;
	}

	void vibrationStateChanged(bool isOn) {
		LocalStorageUtils.storeLocally("vibration on/off", isOn);
	}

	void notificationStateChanged(bool isOn) {
		LocalStorageUtils.storeLocally("notification on/off", isOn);
		Messages.UserPreferences preferences = new Messages.UserPreferences();
		preferences.notification = isOn;
		Messages.MessageHandler.Instance.SendMessage(preferences);
	}

	public void OnClickSupport() {
		hidePopup();
		Utilities.SendSupportMail();
	}

	public void OnProfileClick() {
		hidePopup();
		BaseController.Instance.SendViewProfileRequest(PlayerInfo.Instance.playerId);
	}

	public void OnLogoutClick() {
		// playing the button click sound
		AudioObject.Instance.PlayButtonClick();

		ConfirmationPopup popup = PrefabHandler.Instance.getSingleTonPrefabs<ConfirmationPopup>(PopupLayer.Instance.Layer2);
		popup.SetMessage("Logout", "Are you sure?");
		// Confirming closes settings and then logs out; the second callback, for cancel, only
		// hides the confirmation.
		popup.SetCallback(() => {
			this.hidePopup();
			LoginHandler.Instance.LogoutUser();
		}, popup.hidePopup);
		popup.showPopup();

        TrackingUtility.Instance.LogEvent("OpenLogOutPopUp", "SettingPopUp", "", "", "");
    }

    /// <summary>
    /// The support and profile handlers also go through this override, so they log the close event
    /// too.
    /// </summary>
    public override void hidePopup()
    {
        base.hidePopup();
        TrackingUtility.Instance.LogEvent("ClosedSettingPopUp", "SettingPopUp", "");
    }

}
