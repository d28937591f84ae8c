/*
 * Lets a player set up a chess puzzle's side to move, expected result, move limit and difficulty,
 * then checks the board and fills in the outgoing puzzle message. SetData stores the message and
 * two callbacks, then builds three snap scrollers whose selections, together with the side to
 * move, rewrite the puzzle statement text. When the player picks Solve or Friends, validatePuzzle
 * reads the board's FEN, checks it for puzzle errors and copies the chosen options into the
 * message. Only after that check passes is the FEN kept in currentFen handed to the upload
 * callback.
 */
using System.Collections.Generic;
using CommonLib;
using Messages;
using UnityEngine;
using UnityEngine.UI;

public class PuzzleCreator : MonoBehaviour {
	[SerializeField] private Transform snapScrollerParent;
	[SerializeField] private Text puzzleStatement;

	/// <summary>
	/// These four texts together make the puzzle statement; the side to move starts as "White"
	/// until OnWhomToPlayChanged is called.
	/// </summary>
	private string whomToPlayText = "White";
	private string resultText = "";
	private string moveNumberText = "";
	private string difficultyText = "";

	private SnapScroller result;
	private SnapScroller moveNumber;
	private SnapScroller difficulty;

	/// <summary>
	/// Filled by validatePuzzle and passed to uploadSolutionCallback, so it holds the board as it
	/// was at the last validation.
	/// </summary>
	private string[] currentFen;

	private UploadSolutionCallback uploadSolutionCallback;
	private CommonUtils.GenericCallbackWithData onSubmitCallback;
	private PostPuzzle postPuzzle;

	private List<string> MOVE_COUNT_NAMES = new List<string>();

	/// <summary>
	/// Builds "1 Move", "2 Moves" up to "7 Moves", then "Unlimited" as the eighth entry;
	/// validatePuzzle treats that last entry as a move count of 0.
	/// </summary>
	private void Awake() {
		for (int i = 0; i < 7; i++) {
			MOVE_COUNT_NAMES.Add((i + 1) + " Move" + (i > 0 ? "s" : ""));
		}

		MOVE_COUNT_NAMES.Add("Unlimited");
	}

	private void Start() {
		Vector2 rectSize = ((RectTransform) transform).sizeDelta;
		// The panel is 20 units narrower than the bottom background.
		rectSize.x = GameTableController.Instance.BottomBG.sizeDelta.x - 20f;
		((RectTransform) transform).sizeDelta = rectSize;

		if (GlobalData.Instance.IsLandscape) {
			transform.localPosition = GameTableController.Instance.BottomBG.localPosition;
		} else {
			transform.localPosition = new Vector3(transform.localPosition.x, GameConstants.BOTTOM_END + rectSize.y * 0.5f + 10f);
		}
	}

	/// <summary>
	/// The scrollers are created here, so SetSolverData and validatePuzzle must not run before this
	/// call.
	/// </summary>
	public void SetData(PostPuzzle postPuzzleMessage, UploadSolutionCallback callback, CommonUtils.GenericCallbackWithData submitCallback) {
		postPuzzle = postPuzzleMessage;
		uploadSolutionCallback = callback;
		onSubmitCallback = submitCallback;

		addDataPoints();
	}

	private void addDataPoints() {
		result = PrefabHandler.Instance.getNewPrefab<SnapScroller>(snapScrollerParent, true);
		moveNumber = PrefabHandler.Instance.getNewPrefab<SnapScroller>(snapScrollerParent, true);
		difficulty = PrefabHandler.Instance.getNewPrefab<SnapScroller>(snapScrollerParent, true);

		ABFeatures featuresMessage = GlobalData.Instance.GetStoredSocketMessage<ABFeatures>();

		result.SetData(featuresMessage.puzzleResult, delegate(string selectedItem, int selectedIndex) {
			resultText = selectedItem;
			createDisplayText();
		});

		moveNumber.SetData(MOVE_COUNT_NAMES, delegate(string selectedItem, int selectedIndex) {
			moveNumberText = selectedItem;
			createDisplayText();
		});

		difficulty.SetData(featuresMessage.puzzleDifficultyLevel, delegate(string selectedItem, int selectedIndex) {
			difficultyText = selectedItem;
			createDisplayText();
		});
		
		float resultWidth = result.MaxWidth;
		float moveNumberWidth = moveNumber.MaxWidth;
		float difficultyWidth = difficulty.MaxWidth;

		float resultXPos, moveNumberXPos, difficultyXPos;

		// Spreads the three scrollers so that each has the same gap before it, and the third ends
		// on the right edge. With a width of 600 and scroller widths 100, 150 and 110, the gap is
		// (600 - 360) / 3 = 80, giving centres -170, 35 and 245.
		float dummyWidth = resultWidth + moveNumberWidth + difficultyWidth;
		float parentWidth = ((RectTransform)transform).sizeDelta.x;
		float leftOver = (parentWidth - dummyWidth) / 3f;

		float startXPos = -parentWidth * 0.5f + leftOver;

		resultXPos = startXPos + resultWidth * 0.5f;
		startXPos = startXPos + resultWidth + leftOver;

		moveNumberXPos = startXPos + moveNumberWidth * 0.5f;
		startXPos = startXPos + moveNumberWidth + leftOver;

		difficultyXPos = startXPos + difficultyWidth * 0.5f;

		ViewUtils.SetXPos(result.transform, resultXPos);
		ViewUtils.SetXPos(moveNumber.transform, moveNumberXPos);
		ViewUtils.SetXPos(difficulty.transform, difficultyXPos);
	}

	public void OnWhomToPlayChanged(bool isWhiteToPlay) {
		whomToPlayText = isWhiteToPlay ? "White" : "Black";
		createDisplayText();
	}

	public void SetSolverData(bool isWhiteToPlay, string puzzleResult, int moveNumber, string difficulty = "Normal") {
		OnWhomToPlayChanged(isWhiteToPlay);
		result.SelectValue(puzzleResult);
		// Counts from 1 to 10 become "N Move" or "N Moves"; zero, negative or larger counts select
		// "Unlimited".
		this.moveNumber.SelectValue(moveNumber > 0 && moveNumber <= 10 ? moveNumber + " Move" + (moveNumber == 1 ? "" : "s") : "Unlimited");
		this.difficulty.SelectValue(difficulty);
	}

	/// <summary>
	/// For example "White to Play and Mate in 3 Moves with Normal Difficulty."; the " in ..." part
	/// is left out when the count is "Unlimited".
	/// </summary>
	private void createDisplayText() {
		puzzleStatement.text = whomToPlayText + " to Play and " + resultText;
		if (!"Unlimited".Equals(moveNumberText)) {
			puzzleStatement.text += " in " + moveNumberText;
		}

		puzzleStatement.text += " with " + difficultyText + " Difficulty.";
	}

	public void OnAnalyzeClick() {
		AudioObject.Instance.PlayButtonClick();
		Toast.Instance.ShowToast("Coming Soon", 2f, Toast.DisplayPosition.Bottom);
	}

	public void OnFriendsClick() {
		AudioObject.Instance.PlayButtonClick();

		if (validatePuzzle()) {
			ConfirmationPopup confirmationPopup = PrefabHandler.Instance.getSingleTonPrefabs<ConfirmationPopup>(PopupLayer.Instance.Layer2, true);
			confirmationPopup.SetMessage("Solve it?", "Would you like to solve before challenging your friends?");
			confirmationPopup.SetYesNoButtonText("Challenge\nFriends", "Let me\nSolve First", 30);
			// The first callback submits with an empty variation list, and the second sends the
			// validated FEN to the solve flow.
			confirmationPopup.SetCallback(delegate { 
				if (onSubmitCallback != null)
					onSubmitCallback(new List<PuzzleVariation>());
				confirmationPopup.hidePopup(); 
			}, delegate { 
				if (uploadSolutionCallback != null)
					uploadSolutionCallback(currentFen);
				confirmationPopup.hidePopup();
			});
			confirmationPopup.showPopup();
		}
	}

	public void OnSolveClick() {
		AudioObject.Instance.PlayButtonClick();

		if (validatePuzzle()) {
			if (uploadSolutionCallback != null) {
				uploadSolutionCallback(currentFen);
			}
		}
	}

	private bool validatePuzzle() {
		// Clears any selected piece before the board state is read.
		Board.Instance.SelectedPawn = null;

		bool isWhiteToPlay = whomToPlayText.Equals("White");
		currentFen = Board.Instance.GetCurrentBoardFENArray();
		// The side to move comes from this panel, not from the board.
		currentFen[(int) Board.FenIndex.COLOR] = (isWhiteToPlay ? "w" : "b");

		string puzzleError = Board.Instance.GetPuzzleError(currentFen);

		if (puzzleError.Length == 0) {
			string fenString = Board.Instance.GetCurrentBoardFENString(currentFen);
			ABFeatures features = GlobalData.Instance.GetStoredSocketMessage<ABFeatures>();
			int index = MOVE_COUNT_NAMES.IndexOf(moveNumberText);

			postPuzzle.puzzle.isWhiteToPlay = isWhiteToPlay;
			// Difficulty and result are stored as 1-based positions in the server lists; a text
			// not found in its list gives -1 + 1 = 0.
			postPuzzle.puzzle.difficulty = (features.puzzleDifficultyLevel.IndexOf(difficultyText) + 1);
			postPuzzle.puzzle.result = (features.puzzleResult.IndexOf(resultText) + 1);
			postPuzzle.puzzle.fen = fenString;
			// "Unlimited" maps to 0, and any other entry to its position plus one, so "3 Moves" at
			// index 2 gives 3.
			postPuzzle.puzzle.moveCount = index == MOVE_COUNT_NAMES.Count - 1 ? 0 : (index + 1);
			postPuzzle.puzzle.description = Board.Instance.DescriptionInput;

			return true;
		} else {
			// Any non-empty error text blocks submission and is shown in a popup.
			InformationPopup informationPopup = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup>(PopupLayer.Instance.Layer1, true);
            informationPopup.SetMessage("Improper Puzzle", puzzleError, "Okay");
            informationPopup.SetCallback(delegate { informationPopup.hidePopup(); });
            informationPopup.showPopup();
		}

		return false;
	}

	public delegate void UploadSolutionCallback(string[] fen);
}
