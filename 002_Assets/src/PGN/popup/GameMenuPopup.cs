/*
 * Game menu popup whose rows depend on the table state. Puzzle view shows flip board, plus end
 * discussion for the owner of the puzzle under discussion. An unfinished game shows offer draw and
 * resign, while spectators and finished games get no action rows. Each button handler plays the
 * click sound, hides the popup and forwards the action to GameTableController, and a badge shows
 * the unread chat count.
 */
using CommonLib;
using DG.Tweening;
using Messages;
using UnityEngine;
using UnityEngine.UI;

public class GameMenuPopup : BasePopup {

	private const int POPUP_HEIGHT = 56;
	private const int INCREMENT = 90;

	[SerializeField]
	private GameObject offerDraw, resign, flipBoard, onVacation, iAmBack, analyze, chatWithOpponents, endDiscussion, participants;
	[SerializeField]
	private GameObject chatNotifIcon;
	[SerializeField]
	private Text chatNotifText, endDiscussionText;


	/// <summary>
	/// tempHeight counts the rows switched on, and the height is 56 plus 90 for each row. An active
	/// game shows draw and resign: 56 + 2 × 90 = 236. A puzzle owner in a discussion also gets 236,
	/// and a spectator gets 56. popupSize is set before updateView and the base slide run.
	/// </summary>
	public override void SlidePopup(int slidePlace) {
		int tempHeight = 0;
		analyze.SetActive(false);
		endDiscussion.SetActive(false);
		participants.SetActive(false);

		if (GameTableController.Instance.IsPuzzleView) {
			tempHeight++;
			flipBoard.SetActive(true);
			offerDraw.SetActive(false);
			resign.SetActive(false);
			iAmBack.SetActive(false);
			onVacation.SetActive(false);
			chatWithOpponents.SetActive(false);
			if (GameTableController.Instance.IsPuzzleDiscussion && GameTableController.Instance.PuzzleQuestion.owner.playerId == PlayerInfo.Instance.playerId) {
				tempHeight++;
				endDiscussion.SetActive(true);
			}
		} else {
			flipBoard.SetActive(false);

			if (GameTableController.Instance.IsSpectator) {
				offerDraw.SetActive(false);
				resign.SetActive(false);
				onVacation.SetActive(false);
				iAmBack.SetActive(false);
				chatWithOpponents.SetActive(false);
			} else if (GameTableController.Instance.IsGameComplete) {
				offerDraw.SetActive(false);
				resign.SetActive(false);
				onVacation.SetActive(false);
				iAmBack.SetActive(false);
			} else {
				tempHeight++;
				offerDraw.SetActive(true);

				tempHeight++;
				resign.SetActive(true);

				iAmBack.SetActive(false);
				onVacation.SetActive(false);
			}


			chatWithOpponents.SetActive(false);
		}

		popupSize.y = POPUP_HEIGHT + tempHeight * INCREMENT;

		updateView();
		base.SlidePopup(slidePlace);
		UpdateGameChatNotification();
	}

	public void OnOfferDraw() {
		AudioObject.Instance.PlayButtonClick();
		hidePopup();
		// Passes true for the draw path of OnGameEndClick; OnResign passes false.
		GameTableController.Instance.OnGameEndClick(true);
	}

	public void OnResign() {
		AudioObject.Instance.PlayButtonClick();
		hidePopup();
		GameTableController.Instance.OnGameEndClick(false);
	}

	public void OnFlipBoard() {
		AudioObject.Instance.PlayButtonClick();
		hidePopup();
		GameTableController.Instance.OnFlipBoardClick();
	}

	public void OnVacation() {
		AudioObject.Instance.PlayButtonClick();
		hidePopup();
		GameTableController.Instance.OnAvailabilityChange(false);
	}

	public void OnIAmBack() {
		AudioObject.Instance.PlayButtonClick();
		hidePopup();
		GameTableController.Instance.OnAvailabilityChange(true);
	}

	public void OnAnalyze() {
		// Only closes the popup.
		AudioObject.Instance.PlayButtonClick();
		hidePopup();
	}

	public void OnChatWithOpponents() {
		AudioObject.Instance.PlayButtonClick();
		hidePopup();
		GameTableController.Instance.ShowOpponentsChatWindow();
	}

	public void OnEndDiscussion() {
		AudioObject.Instance.PlayButtonClick();
		hidePopup();
		GameTableController.Instance.RequestPuzzleDiscussionEnd();
	}

	public void OnPuzzleParticipants() {
		AudioObject.Instance.PlayButtonClick();
		hidePopup();
		GameTableController.Instance.ShowPuzzleParticipantsPopup();
	}

	/// <summary>
	/// Counts above 999 are shown as 999. A count of zero or less hides the badge and empties its
	/// text.
	/// </summary>
	public void UpdateGameChatNotification() {
		int totalCount =  GameTableController.Instance.TotalUnreadMessages;

		if (totalCount > 0) {
			if (totalCount > 999) {
				totalCount = 999;
			}
			chatNotifIcon.SetActive(true);
			chatNotifText.text = "" + totalCount;
		} else {
			chatNotifIcon.SetActive(false);
			chatNotifText.text = "";
		}
	}
}
