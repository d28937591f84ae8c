using UnityEngine;
using Messages;

public class UploadGamesMenuPopup : BasePopup {

	[SerializeField]
	GameObject fullBoardButton;
	[SerializeField]
	GameObject emptyBoardButton;
	[SerializeField]
	GameObject myDatabaseButton;

	const int BASE_PANEL_HEIGHT = 105;
	const int INCREMENT_HEIGHT = 90;

	/// <summary>
	/// Sets if the popup is called for online coaching or not.
	/// </summary>
	/// <value><c>true</c> if this instance is online coaching; otherwise, <c>false</c>.</value>
	public bool IsOnlineCoaching {
		set {
			int buttonCount = 2; // one pgn and one fen upload
			if(value) {
				myDatabaseButton.SetActive(true);
				buttonCount++;

				fullBoardButton.SetActive(false);
				emptyBoardButton.SetActive(false);
			} else {
				myDatabaseButton.SetActive(false);

				fullBoardButton.SetActive(true);
				emptyBoardButton.SetActive(true);
				buttonCount += 2;
			}
			popupSize.y = BASE_PANEL_HEIGHT + buttonCount * INCREMENT_HEIGHT;
			updateView();
		}
	}

	/// <summary>
	/// Raise the my database click event.
	/// This is only for coaching online
	/// </summary>
	public void OnMyDatabaseClick() {
		// playing the button click sound
		AudioObject.Instance.PlayButtonClick();
		BaseController.Instance.RequestMyDBStructure(Messages.MessageDataConstants.DBFileType.CourseQuestion);
		hidePopup();
	}

	/// <summary>
	/// Raises the upload FEN click event.
	/// </summary>
	public void OnUploadFENClick() {
		// playing the button click sound
		AudioObject.Instance.PlayButtonClick();
		GameTableController.Instance.OnUploadFENClick();
	}

	/// <summary>
	/// Raises the upload PGN click event.
	/// </summary>
	public void OnUploadPGNClick() {
		// playing the button click sound
		AudioObject.Instance.PlayButtonClick();
		GameTableController.Instance.OnUploadPGNClick();
		hidePopup();
	}

	/// <summary>
	/// Raised when my wars click.
	/// </summary>
	public void OnMyWarsClick() {
		// playing the button click sound
		AudioObject.Instance.PlayButtonClick();
		GameTableController.Instance.OnMyWarsClick();
		hidePopup();
	}

	/// <summary>
	/// Raised when take a pic is clicked.
	/// </summary>
	public void OnTakeAPicClick() {
		// playing the button click sound
		AudioObject.Instance.PlayButtonClick();
		GameTableController.Instance.OnTakeAPicClick();
		hidePopup();
	}

	/// <summary>
	/// Raises the full board click event.
	/// </summary>
	public void OnFullBoardClick() {
		// playing the button click sound
		AudioObject.Instance.PlayButtonClick();
		GameTableController.Instance.OnFullBoardClick();
		hidePopup();
	}

	/// <summary>
	/// Raises the empty board click event.
	/// </summary>
	public void OnEmptyBoardClick() {
		// playing the button click sound
		AudioObject.Instance.PlayButtonClick();
		GameTableController.Instance.OnEmptyBoardClick();
		hidePopup();
	}

}
