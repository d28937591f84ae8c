using CommonLib;

public class ToLobbyConfirmationPopup : BasePopup {

	CommonUtils.GenericCallback optMeOutCallback;
	CommonUtils.GenericCallback suggestResignCallback;

	/// <summary>
	/// Sets the callbacks.
	/// </summary>
	/// <param name="optMeOutCallback">Opt me out callback.</param>
	/// <param name="suggestResignCallback">Suggest resign callback.</param>
	public void SetCallback(CommonUtils.GenericCallback optMeOutCallback, CommonUtils.GenericCallback suggestResignCallback) {
		this.optMeOutCallback = optMeOutCallback;
		this.suggestResignCallback = suggestResignCallback;
	}

	/// <summary>
	/// Raise the opt me out click event.
	/// </summary>
	public void OnOptMeOutClick() {
		// playing the button click sound
		AudioObject.Instance.PlayButtonClick();
		if(optMeOutCallback != null) {
			optMeOutCallback();
		}
	}

	/// <summary>
	/// Raise the suggest resign click event.
	/// </summary>
	public void OnSuggestResignClick() {
		// playing the button click sound
		AudioObject.Instance.PlayButtonClick();
		if(suggestResignCallback != null) {
			suggestResignCallback();
		}
	}
}
