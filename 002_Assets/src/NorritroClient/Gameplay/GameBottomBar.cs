/*
 * Keeps one live instance, set in Awake and cleared in OnDestroy, and on Start shows the buttons,
 * chat icon and unread badge that fit the state of GameTableController. The isOpen flag decides
 * where slideBar puts the panel. The clicks go on to GameTableController or Board. The play toggle
 * uses isResume so that the first play starts the move list and later plays resume it, until
 * StopPlay resets it.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Sliding bar at the bottom of a one-on-one game: game menu, chat with the opponents, analysis, playing the moves,
/// flipping the board, draw and resign.
/// </summary>
public class GameBottomBar : MonoBehaviour {
	[SerializeField] private RectTransform barPanel;
	[SerializeField] private GameObject chatButton;
	[SerializeField] private GameObject chatNotifIcon;
	[SerializeField] private Text chatNotifText;
	[SerializeField] private GameObject analysisSelectedImage;
	[SerializeField] private Toggle playButton;
	[SerializeField] private Image playImage, pauseImage;
	[SerializeField] private GameObject drawButton;
	[SerializeField] private GameObject resignButton;

	private const float SLIDE_TIME = 0.3f;

	private static GameBottomBar instance;
	/// <summary>
	/// Starts true, so the bar begins shown; OnSlideClick flips it.
	/// </summary>
	private bool isOpen = true;
	/// <summary>
	/// False until a play has started the move list; while true, play resumes instead of
	/// restarting.
	/// </summary>
	private bool isResume;

	public static GameBottomBar Instance {
		get { return instance; }
	}

	void Awake () {
		instance = this;
	}

	/// <summary>
	/// GameTableController.Instance must already exist here, since all three calls read it.
	/// </summary>
	void Start () {
		UpdateButtons ();
		CheckChatIcon ();
		UpdateGameChatNotification ();
	}

	void OnDestroy () {
		instance = null;
	}

	#region Updates

	/// <summary>
	/// Shows the buttons that fit the game: no draw nor resign for a spectator or a completed game.
	/// </summary>
	public void UpdateButtons () {
		// Draw and resign are hidden when the player is a spectator or the game is over.
		bool isPlaying = !GameTableController.Instance.IsSpectator && !GameTableController.Instance.IsGameComplete;
		drawButton.SetActive (isPlaying);
		resignButton.SetActive (isPlaying);
	}

	/// <summary>
	/// Shows the chat with the opponents to the players only.
	/// </summary>
	public void CheckChatIcon () {
		chatButton.SetActive (!GameTableController.Instance.IsSpectator);
	}

	public void UpdateGameChatNotification () {
		int totalUnread = GameTableController.Instance.TotalUnreadMessages;
		if (totalUnread > 0) {
			// Caps the badge, so 1500 unread shows "999".
			if (totalUnread > 999) {
				totalUnread = 999;
			}
			chatNotifIcon.SetActive (true);
			chatNotifText.text = $"{totalUnread}";
		} else {
			chatNotifIcon.SetActive (false);
			chatNotifText.text = "";
		}
	}

	public void SetAnalysisButton (bool analyze) {
		analysisSelectedImage.SetActive (analyze);
		playButton.gameObject.SetActive (analyze);
		// Leaving analysis also calls StopPlay, so a later play starts again from the first move.
		if (!analyze) {
			StopPlay ();
		}
	}

	/// <summary>
	/// Resets the play button once the board stops playing the moves.
	/// </summary>
	public void StopPlay () {
		isResume = false;
		playButton.isOn = false;
		playImage.gameObject.SetActive (true);
		pauseImage.gameObject.SetActive (false);
	}

	#endregion

	#region Slide

	public void SlideOpen (bool animate) {
		isOpen = true;
		slideBar (animate);
	}

	public void CloseBar (bool animate) {
		isOpen = false;
		slideBar (animate);
	}

	private void slideBar (bool animate) {
		// Closed means the panel sits its full height below the open spot: a height of 120 gives y
		// = -120.
		float yPos = isOpen ? 0 : -barPanel.sizeDelta.y;
		if (animate) {
			// Tweens over SLIDE_TIME (0.3 s); otherwise the panel is placed at once.
			barPanel.DOLocalMoveY (yPos, SLIDE_TIME);
		} else {
			ViewUtils.SetYPos (barPanel, yPos);
		}
	}

	#endregion

	#region Button Clicks

	public void OnSlideClick () {
		AudioObject.Instance.PlayButtonClick ();
		if (isOpen) {
			CloseBar (true);
		} else {
			SlideOpen (true);
		}
	}

	public void OnMenuClick () {
		AudioObject.Instance.PlayButtonClick ();
		GameTableController.Instance.ShowGameMenu ();
	}

	public void OnChatClick () {
		AudioObject.Instance.PlayButtonClick ();
		GameTableController.Instance.ShowOpponentsChatWindow ();
	}

	public void OnAnalysisClick () {
		AudioObject.Instance.PlayButtonClick ();
		Board.Instance.IsAnalysis = !Board.Instance.IsAnalysis;
	}

	/// <summary>
	/// play is the toggle's new value; the pause icon shows while playing and the play icon while
	/// paused.
	/// </summary>
	public void OnPlayClick (bool play) {
		playImage.gameObject.SetActive (!play);
		pauseImage.gameObject.SetActive (play);
		if (play) {
			if (isResume) {
				Board.Instance.ResumeMoveList ();
			} else {
				// The first two lists from GetMoveNameNotations go to PlayMoveList, and isResume
				// then makes the next plays resume.
				List<List<string>> notations = Utilities.GetMoveNameNotations (Board.Instance.MoveList);
				Board.Instance.PlayMoveList (notations[0], notations[1], null);
				isResume = true;
			}
		} else {
			// Pausing leaves isResume true, so the next play resumes where it stopped.
			Board.Instance.PauseMoveList ();
		}
	}

	public void OnFlipClick () {
		AudioObject.Instance.PlayButtonClick ();
		GameTableController.Instance.OnFlipBoardClick ();
	}

	public void OnDrawClick () {
		AudioObject.Instance.PlayButtonClick ();
		// OnGameEndClick gets true for a draw offer and false (below) for resigning.
		GameTableController.Instance.OnGameEndClick (true);
	}

	public void OnResignClick () {
		AudioObject.Instance.PlayButtonClick ();
		GameTableController.Instance.OnGameEndClick (false);
	}

	#endregion
}
