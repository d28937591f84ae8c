/*
 * Builds one row of a list of saved chess games or course questions: a small board preview with
 * the row's data in text and icons. SetPGNLink stores the row's data and callbacks, then calls
 * RefreshView. RefreshView resets every widget in clearAll, draws the board, then fills in either
 * the course-question layout or the completed-game layout (time control, result, player profiles).
 * Player views are pooled in playerList and reused while inactive. Pawn and mark images are
 * rebuilt on each refresh around the serialized template images. Click handlers toggle selection,
 * open statistics or the assign list, or load the game.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;
using System;
using TMPro;
using CommonLib;

public class PGNLinkPrefab : MonoBehaviour {
	[SerializeField] private Transform boardHolder = null;
	[SerializeField] private Image boardImage = null;
	[SerializeField] private Text gameTimeText = null, whomToPlayText = null, resultText = null;
	[SerializeField] private GameObject nonSelectedBG = null;
	[SerializeField] private Image rightMark = null, drawIcon = null, winIcon = null;
	[SerializeField] private Button completedGamesButton = null;
	[SerializeField] private GameObject loadButton = null, statisticsButton = null;
	[SerializeField] private RectTransform bulletIcon = null, blitzIcon = null, rapidIcon = null, classicIcon = null, dailyIcon = null;
	[SerializeField] private Transform profilesHolder = null;
	[SerializeField] private GameObject computerIcon = null;
	[SerializeField] private Text computerName = null;
	[SerializeField] private GameObject courseQuestionHolder = null;
	[SerializeField] private TextMeshProUGUI courseQuestionText = null;
	[SerializeField] private GameObject assignedHolder = null;
	[SerializeField] private TextMeshProUGUI assignedText = null;
	[SerializeField] private Text eventName = null, eventDate = null;
	[SerializeField] private Image oneVOne = null, oneVFour = null, fourVFour = null;
	[SerializeField] private Image pawnImage = null;
	[SerializeField] private GameObject pawnsLayer = null;
	[SerializeField] private Image markSquareImage = null;
	[SerializeField] private GameObject markSquareLayer = null;
	[SerializeField] private GameObject identifyChessmen = null;
	[SerializeField] private Image whiteIdentifyPiece = null, blackIdentifyPiece = null;

	private const int WIN_TROPHY_X_POS = 50, WIN_TEXT_X_POS = -20;
	/// <summary>
	/// Resting y positions of the time-control icons, cached in Awake. The time layout adds the
	/// text's y offset to these base values, so icons do not drift when a row is refreshed many
	/// times.
	/// </summary>
	private float bulletYPos, blitzYPos, rapidYPos, classicYPos, dailyYPos;
	private const int SINGLE_PROFILE_X = 195;
	private const float FOUR_PROFILE_SCALE = 0.8f;
	private const int COL_ONE_PROFILE_X = 250, COL_TWO_PROFILE_X = 140, ROW_PROFILE_Y = 65;
	private const int COURSE_QUESTION_X = 210, COURSE_QUESTION_Y = 35;
	private PGNLinkData pgnLinkData = null;
	private CommonUtils.GenericCallback selectCallback = null;
	private CommonUtils.GenericCallbackWithData assignListClickCallback;
	/// <summary>
	/// Pool of profile views under profilesHolder. A view counts as free when its GameObject is
	/// inactive.
	/// </summary>
	private List<PlayerViewNonGame> playerList = new List<PlayerViewNonGame>();
	/// <summary>
	/// Index 0 of pawnList and markSquareList always holds the serialized template image.
	/// clearAllPawns destroys only the entries after it.
	/// </summary>
	private List<Image> pawnList = new List<Image>();
	private List<Image> markSquareList = new List<Image>();
	/// <summary>
	/// Original size of the template pawn image, cached so clearAll can restore it after a video
	/// thumbnail has resized it.
	/// </summary>
	private Vector2 pawnSize;
	private bool isCourseQuestion = false, isOnlineCoaching = false;

	void Awake () {
		bulletYPos = bulletIcon.localPosition.y;
		blitzYPos = blitzIcon.localPosition.y;
		rapidYPos = rapidIcon.localPosition.y;
		classicYPos = classicIcon.localPosition.y;
		dailyYPos = dailyIcon.localPosition.y;

		// The template pawn goes into the list first, so PrepareBoard and clearAllPawns always
		// find it at index 0.
		pawnList.Add (pawnImage);
		pawnSize = new Vector2 (pawnImage.rectTransform.sizeDelta.x, pawnImage.rectTransform.sizeDelta.y);
	}

	public void SetPGNLink (PGNLinkData pgnLinkData, CommonUtils.GenericCallback selectCallback, bool isCourseList, CommonUtils.GenericCallbackWithData assignClickCallback) {
		this.pgnLinkData = pgnLinkData;
		this.selectCallback = selectCallback;
		this.assignListClickCallback = assignClickCallback;

		RefreshView (isCourseList);
	}

	/// <summary>
	/// Can be called again on an existing row. clearAll must run first, because each layout only
	/// switches on the widgets it needs and relies on everything else already being hidden or
	/// reset.
	/// </summary>
	public void RefreshView (bool isCourseList) {
		clearAll ();
		isCourseQuestion = isCourseList;
		// Online coaching only applies when the current controller is a GameTableController. This
		// flag later decides which buttons appear and where a click sends the data.
		isOnlineCoaching = BaseController.Instance is GameTableController && GameTableController.Instance.IsOnlineCoaching;

		rightMark.gameObject.SetActive (isCourseList);

		ViewUtils.PrepareBoard (pawnList, pgnLinkData.FEN, markSquareList, pgnLinkData.SelectedSquares, true);

		completedGamesButton.gameObject.SetActive (true);
		identifyChessmen.SetActive (false);
		pawnsLayer.SetActive (true);
		markSquareLayer.SetActive (true);
		boardImage.gameObject.SetActive (true);
		// completedGamesButton, pawnsLayer and the board were switched on just above. The course
		// layout may switch them off again for question types that have no board.
		if (isCourseQuestion) {
			setCourseQuestionView ();
		} else {
			setNonCourseQuestionView ();
		}

		// The selection state is stored on the data, not on the view, so a rebuilt row shows the
		// same selection as before.
		if (pgnLinkData.IsSelected) {
			SelectPGN ();
		} else {
			DeselectPGN ();
		}
	}

	private void setCourseQuestionView () {
		Messages.ABFeatures allConstants = GlobalData.Instance.GetStoredSocketMessage<Messages.ABFeatures>();

		statisticsButton.SetActive (!isOnlineCoaching);

		// QuestionType is cast to an int to index courseQuestionType. QuestionDifficulty is
		// 1-based: a difficulty of 1 reads entry 0 of puzzleDifficultyLevel.
		if (pgnLinkData.QuestionType != Messages.MessageDataConstants.CourseQuestionType.None) {
			eventName.text = allConstants.courseQuestionType [(int)pgnLinkData.QuestionType];
		}
		eventDate.text = allConstants.puzzleDifficultyLevel[pgnLinkData.QuestionDifficulty-1]+" Difficulty";

		string courseQuestionString = "<b>Question - " + pgnLinkData.Index + " :</b> " + pgnLinkData.QuestionTitle;

		ViewUtils.SetXPos(completedGamesButton.transform, COURSE_QUESTION_X);
		boardHolder.localPosition = new Vector3(COURSE_QUESTION_X, COURSE_QUESTION_Y);
		boardImage.transform.localRotation = Quaternion.Euler(0f, 0f, pgnLinkData.RotateBoard ? 90 : 0);

		// Identify-chessmen questions hide the whole board and show the two identify pieces from
		// the first answer's moveNotations. The template pawn is scaled to 9 here; clearAll resets
		// that scale on the next refresh.
		if (pgnLinkData.QuestionType == Messages.MessageDataConstants.CourseQuestionType.IdentifyChessmen) {
			pawnsLayer.SetActive (false);
			markSquareLayer.SetActive (false);
			boardImage.gameObject.SetActive (false);
			completedGamesButton.gameObject.SetActive (false);
			pawnList [0].transform.localScale = new Vector3 (9f, 9f);
			boardHolder.localPosition = new Vector3 (COURSE_QUESTION_X, 0f);

			string identifyChessmenFEN = pgnLinkData.CourseAnswers [0].moveNotations;
			identifyChessmen.SetActive (true);
			ViewUtils.SetIdentifyChessmenView (identifyChessmenFEN, whiteIdentifyPiece, blackIdentifyPiece);
		} else {
			if (pgnLinkData.QuestionType == Messages.MessageDataConstants.CourseQuestionType.Theory) {
				// A theory question shows a board only if its first answer is valid. The mark
				// layer and the board image follow the pawn layer's state.
				pawnsLayer.SetActive (pgnLinkData.CourseAnswers [0].isValid);
				markSquareLayer.SetActive (pawnsLayer.activeSelf);
				boardImage.gameObject.SetActive (pawnsLayer.activeSelf);

				courseQuestionString = "<b>Theory :</b> " + pgnLinkData.QuestionTitle;
			} else if (pgnLinkData.QuestionType == Messages.MessageDataConstants.CourseQuestionType.Video) {
				boardImage.gameObject.SetActive (false);

				string videoUrl = pgnLinkData.CourseAnswers [0].moveNames;
				string videoID = "";
				YoutubeExplode.YoutubeClient.TryParseVideoId (videoUrl, out videoID);
				courseQuestionString = "<b>Video :</b> " + pgnLinkData.QuestionTitle;
				// Uses the template pawn image to show the video's YouTube thumbnail. The board's
				// width is the target size for the longer side. For example, a 120x90 sprite
				// (ratio 1.33) with a 400-wide board becomes 400x300. A 90x120 sprite (ratio 0.75)
				// becomes 300x400.
				BaseController.Instance.StartCoroutine (ImageHandler.Instance.DownloadImage ("https://img.youtube.com/vi/" + videoID + "/default.jpg", (Sprite sprite) => {
					// The download may finish after PrepareBoard has added pawns, so the extra
					// pawns are removed before the template is reused for the thumbnail.
					clearAllPawns ();
					pawnImage.sprite = sprite;
					Vector2 spriteSize = new Vector2 (sprite.rect.width, sprite.rect.height);
					float ratio = spriteSize.x / spriteSize.y;
					bool isWidthGreater = spriteSize.x > spriteSize.y;
					if (isWidthGreater) {
						spriteSize.x = boardImage.rectTransform.sizeDelta.x;
						spriteSize.y = spriteSize.x / ratio;
					} else {
						spriteSize.y = boardImage.rectTransform.sizeDelta.x;
						spriteSize.x = spriteSize.y * ratio;
					}

					pawnImage.gameObject.SetActive (true);
					pawnImage.rectTransform.sizeDelta = spriteSize;
					ViewUtils.SetPosition (pawnImage.transform, 0f, 0f);
				}));
			}
			identifyChessmen.SetActive (false);
			loadButton.SetActive (isOnlineCoaching);
		}

		// The hint is added after the header, so it also follows the Theory and Video headers.
		if (pgnLinkData.QuestionHint.Length > 0) {
			courseQuestionString += "\n\n<b>Hint :</b> " + pgnLinkData.QuestionHint;
		}

		RefreshAssignedGroup ();
		courseQuestionHolder.SetActive (true);
		courseQuestionText.text = courseQuestionString;
	}

	/// <summary>
	/// Lists the names of the non-single-user chat groups of the current institution that appear in
	/// SharedGroups. Each name is followed by ", ". The last two characters are then cut off: this
	/// removes the final ", ", or, when no group matches, the two spaces after the label.
	/// </summary>
	public void RefreshAssignedGroup () {
		string name = "<b>Assigned to :</b>  ";
		List<Messages.ChatGroup> groupList = SQLConnection.Instance.GetChatGroupList (SQLiteConstants.UserGroupType.OnlyNonSingleUserGroup, GlobalData.Instance.CurrentInstitutionID);

		for (int x = 0; x < groupList.Count; x++) {
			
			Messages.ChatGroup cg = groupList [x];
			if (pgnLinkData.SharedGroups.Contains (cg.groupId)) {
				name += cg.groupName+", ";
			}
		}

		assignedHolder.SetActive (true);
		assignedText.text = name.Substring(0, name.Length-2);
	}

	private void setNonCourseQuestionView () {
		statisticsButton.SetActive (false);

		/** time display */
		if (pgnLinkData.Duration > 0L && !pgnLinkData.IsPuzzle) {
			RectTransform timeImage = null;
			float yPos = 0f;
			switch (pgnLinkData.SubVariation) {
			case Messages.MessageDataConstants.GameSubVariation.Bullet:
				timeImage = bulletIcon;
				yPos = bulletYPos;
				break;
			case Messages.MessageDataConstants.GameSubVariation.Blitz:
				timeImage = blitzIcon;
				yPos = blitzYPos;
				break;
			case Messages.MessageDataConstants.GameSubVariation.Rapid:
				timeImage = rapidIcon;
				yPos = rapidYPos;
				break;
			case Messages.MessageDataConstants.GameSubVariation.Classic:
				timeImage = classicIcon;
				yPos = classicYPos;
				break;
			case Messages.MessageDataConstants.GameSubVariation.DailyChess:
				timeImage = dailyIcon;
				yPos = dailyYPos;
				break;
			}
			gameTimeText.text = Utilities.GetGameTimeDisplay (pgnLinkData.Duration, pgnLinkData.IncrementTime, (int)pgnLinkData.SubVariation, true);
			timeImage.gameObject.SetActive (true);

			// Centres the icon and the text as one group around x = 0. For example, with an icon
			// width of 40 and a text width of 100, remainingX starts at -70. The icon is centred
			// at -50, and the text is placed at -30.
			yPos += gameTimeText.transform.localPosition.y;
			float remainingX = -(timeImage.sizeDelta.x + gameTimeText.preferredWidth) / 2f;
			ViewUtils.SetPosition (timeImage, remainingX + timeImage.sizeDelta.x * 0.5f, yPos);
			remainingX += timeImage.sizeDelta.x;
			ViewUtils.SetXPos (gameTimeText.transform, remainingX);
		}

		/** result display */
		if (pgnLinkData.Result == Messages.MessageDataConstants.WinTeam.Draw) {
			drawIcon.gameObject.SetActive (true);
		} else {
			winIcon.gameObject.SetActive (true);

			resultText.text = "0 - 1";
			int xPosForTrophy = WIN_TROPHY_X_POS, xPosForText = WIN_TEXT_X_POS;
			if (pgnLinkData.Result == Messages.MessageDataConstants.WinTeam.TeamA) {
				xPosForTrophy = -xPosForTrophy;
				xPosForText = -xPosForText;
				resultText.text = "1 - 0";
			}
			ViewUtils.SetXPos (winIcon.transform, xPosForTrophy);
			ViewUtils.SetXPos (resultText.transform, xPosForText);
		}

		AddProfiles ();
	}

	private void AddProfiles () {
		clearAllPlayers ();
		// Two profile columns per side: the outer column at ±250 and the inner one at ±140. A side
		// with a single player uses ±195 in its first slot instead.
		float[] leftTeamPosX = { -COL_ONE_PROFILE_X, -COL_TWO_PROFILE_X };
		float[] rightTeamPosX = { COL_TWO_PROFILE_X, COL_ONE_PROFILE_X };

		switch (pgnLinkData.GameType) {
		case Messages.MessageDataConstants.GameType.OneVsOne: /** first all one vs one */
			leftTeamPosX [0] = -SINGLE_PROFILE_X;
			rightTeamPosX [0] = SINGLE_PROFILE_X;
			oneVOne.gameObject.SetActive (true);
			break;
		case Messages.MessageDataConstants.GameType.OneVsTeam: /** second all one vs team */
			leftTeamPosX [0] = -SINGLE_PROFILE_X;
			oneVFour.gameObject.SetActive (true);
			Vector2 scaleForImage = oneVFour.transform.localScale;
			// The one-vs-team image is flipped by the sign of its x scale. It is forced positive
			// for one-vs-team and negative for team-vs-one, whatever its previous state.
			scaleForImage.x = (scaleForImage.x > 0f) ? scaleForImage.x : -scaleForImage.x;
			oneVFour.transform.localScale = scaleForImage;
			break;
		case Messages.MessageDataConstants.GameType.TeamVsOne: /** third all team vs one */
			rightTeamPosX [0] = SINGLE_PROFILE_X;
			oneVFour.gameObject.SetActive (true);
			scaleForImage = oneVFour.transform.localScale;
			scaleForImage.x = (scaleForImage.x < 0f) ? scaleForImage.x : -scaleForImage.x;
			oneVFour.transform.localScale = scaleForImage;
			break;
		case Messages.MessageDataConstants.GameType.TeamVsTeam: /** forth all team vs team */
			fourVFour.gameObject.SetActive (true);
			break;
		}
		/** details text */
		if (pgnLinkData.IsPuzzle) {
			eventName.text = "Puzzle";
			// Adds "s" only when more than one move was made. For example, 1 gives "Move" and 3
			// gives "Moves".
			eventDate.text = pgnLinkData.ResultText + " in " + pgnLinkData.TotalMovesMade + " Move" + (pgnLinkData.TotalMovesMade > 1 ? "s" : "");
			whomToPlayText.text = (pgnLinkData.IsWhiteToPlay ? "White" : "Black") + " to Play";
		} else {
			eventName.text = pgnLinkData.EventName;
			eventDate.text = pgnLinkData.Date;
		}

		InitiateTeam (pgnLinkData.WhiteTeamPlayers, leftTeamPosX);
		InitiateTeam (pgnLinkData.BlackTeamPlayers, rightTeamPosX);
	}

	/// <summary>
	/// Lays out one side's profiles. One player is 220 wide at scale 1 and sits at xPos[0] with y
	/// 0. Two players sit side by side at y 0. Four players form a 2x2 grid: the first two at y 65,
	/// then, after index 1, the last two at y -65. Three players put the first one midway between
	/// the columns at y 65 and the other two at xPos[0] and xPos[1] at y -65. Moves are DOTween
	/// tweens lasting 0.1 s.
	/// </summary>
	private void InitiateTeam (List<Messages.PlayerGameLobby> playerData, float[] xPos) {
		int numberOfPlayers = playerData.Count;
		float playerWidth = numberOfPlayers > 1 ? 130 : 220;
		float yPos = (numberOfPlayers < 3) ? 0 : ROW_PROFILE_Y;
		float playerScale = numberOfPlayers > 1 ? FOUR_PROFILE_SCALE : 1f;
		for (int x = 0; x < numberOfPlayers; x++) {
			PlayerViewNonGame player = GetPlayerView();
			player.ClearPlayer ();
			player.SetPlayerData (playerData [x], "", true);
			// Each view must be active before the next GetPlayerView call. Otherwise the pool
			// would hand out the same view again.
			player.gameObject.SetActive (true);
			player.transform.localScale = new Vector3 (playerScale, playerScale);
			if (numberOfPlayers == 3) {
				if (x == 0) {
					player.transform.DOLocalMove (new Vector3 ((xPos [0] + xPos [1]) / 2f, yPos), 0.1f);
					yPos = -yPos;
				} else {
					player.transform.DOLocalMove (new Vector3 (xPos [(x + 1) % xPos.Length], yPos), 0.1f);
				}
			} else {
				player.transform.DOLocalMove (new Vector3 (xPos [x % xPos.Length], yPos), 0.1f);
				if (x == 1) {
					yPos = -yPos;
				}
			}
			ViewUtils.SetWidth (player.transform, playerWidth);
		}
	}

	/// <summary>
	/// Returns the first inactive pooled view. If none is inactive, it creates a new one under
	/// profilesHolder and adds it to the pool.
	/// </summary>
	private PlayerViewNonGame GetPlayerView() {
		for (int x = 0, cnt = playerList.Count; x < cnt; x++) {
			if (!playerList[x].gameObject.activeSelf) {
				return playerList [x];
			}
		}
		PlayerViewNonGame player = PrefabHandler.Instance.getNewPrefab<PlayerViewNonGame> (profilesHolder);
		playerList.Add (player);
		return player;
	}

	/// <summary>
	/// Deactivating each view is what returns it to the pool for GetPlayerView.
	/// </summary>
	void clearAllPlayers () {
		for (int x = 0, cnt = playerList.Count; x < cnt; x++) {
			playerList [x].ClearPlayer ();
			playerList [x].gameObject.SetActive (false);
		}
	}

	public void ShrinkMe (bool animate) {
		animate = false;
		if (animate) {
			transform.DOScale (0f, 0.3f).OnComplete (() => {
				gameObject.SetActive (false);
			});
		} else {
			gameObject.SetActive (false);
		}
	}
	public void ExpandMe (bool animate) {
		gameObject.SetActive (true);
		animate = false;
		if (animate) {
			transform.localScale = new Vector3 (0f, 0f);
			transform.DOScale (1f, 0.3f);
		} else {
			transform.localScale = new Vector3 (1f, 1f);
		}
	}

	/// <summary>
	/// Puts every widget back into a neutral state: positions, rotation, icons, texts, layout
	/// images and the template pawn's scale, position and size. Any layout can then be applied from
	/// scratch.
	/// </summary>
	private void clearAll () {
		clearAllPlayers ();
		boardHolder.localPosition = new Vector3 (0f, 0f, 0f);
		boardImage.transform.localRotation = Quaternion.Euler(0f, 0f, 0f);
		ViewUtils.SetXPos (completedGamesButton.transform, 0f);
		bulletIcon.gameObject.SetActive (false);
		blitzIcon.gameObject.SetActive (false);
		rapidIcon.gameObject.SetActive (false);
		classicIcon.gameObject.SetActive (false);
		dailyIcon.gameObject.SetActive (false);
		gameTimeText.text = "";
		whomToPlayText.text = "";
		courseQuestionHolder.SetActive (false);
		assignedHolder.SetActive (false);
		resultText.text = "";
		winIcon.gameObject.SetActive (false);
		drawIcon.gameObject.SetActive (false);
		loadButton.SetActive (false);
		completedGamesButton.gameObject.SetActive (false);
		eventName.text = "";
		eventDate.text = "";
		computerIcon.SetActive (false);
		computerName.text = "";
		isCourseQuestion = false;
		oneVOne.gameObject.SetActive (false);
		oneVFour.gameObject.SetActive (false);
		fourVFour.gameObject.SetActive (false);
		clearAllPawns ();
		pawnImage.gameObject.SetActive (false);
		pawnImage.transform.localScale = new Vector3 (1f, 1f);
		pawnImage.transform.localPosition = new Vector3 (0f, 0f);
		pawnImage.rectTransform.sizeDelta = new Vector2 (pawnSize.x, pawnSize.y);
	}

	/// <summary>
	/// Starts at index 1, so the serialized template images are never destroyed. Each list is then
	/// rebuilt to hold only its template.
	/// </summary>
	private void clearAllPawns () {
		for (int x = 1, cnt = pawnList.Count; x < cnt; x++) {
			Destroy (pawnList [x].gameObject);
		}
		pawnList.Clear ();
		pawnList.Add (pawnImage);

		for (int x = 1, cnt = markSquareList.Count; x < cnt; x++) {
			Destroy (markSquareList [x].gameObject);
		}
		markSquareList.Clear ();
		markSquareList.Add (markSquareImage);
	}

	/// <summary>
	/// For course questions, the row toggles its selection and then tells its owner through
	/// selectCallback. Whether the selection background is visible is read as the current state.
	/// For other rows, a click opens the game.
	/// </summary>
	public void OnPGNSelect () {
		if (isCourseQuestion) {
			AudioObject.Instance.PlayButtonClick ();
			if (nonSelectedBG.activeSelf) {
				SelectPGN ();
			} else {
				DeselectPGN ();
			}
			selectCallback?.Invoke ();
		} else {
			OnCompletedGameClick ();
		}
	}

	public void SelectPGN () {
		if (pgnLinkData != null) {
			nonSelectedBG.SetActive (false);
			// A selected row shows the check mark at full alpha. A deselected row dims it to 0.3
			// instead of hiding it.
			ViewUtils.SetAlpha (rightMark, 1f);
			pgnLinkData.IsSelected = true;
		}
	}

	public void DeselectPGN () {
		if (pgnLinkData != null) {
			nonSelectedBG.SetActive (true);
			ViewUtils.SetAlpha (rightMark, 0.3f);
			pgnLinkData.IsSelected = false;
		}
	}

	public void OnStatisticsClick () {
		AudioObject.Instance.PlayButtonClick ();
		BaseController.Instance.SendDiscussCourseAnswerRequest(pgnLinkData.QuestionID);
	}

	public void OnAssignedClick () {
		AudioObject.Instance.PlayButtonClick ();
		assignListClickCallback?.Invoke (pgnLinkData);
	}

	/// <summary>
	/// Regenerates the move/FEN list before any of the routes below reads it. Course questions go
	/// to the coaching table or to the question creator. Raw PGN goes straight to the game table.
	/// Anything else is turned into a completed-game message. Each route receives the result of
	/// Clone.
	/// </summary>
	public void OnCompletedGameClick () {
		AudioObject.Instance.PlayButtonClick ();
		PopupLayer.Instance.ShowBusyCursor (1f);
		pgnLinkData.GenerateMoveFenList (PGNLinkData.NodeVisitState.NotVisited);
		if (isCourseQuestion) {
			if (isOnlineCoaching) {
				// Only the coaching route also rebuilds the moves from the course data.
				pgnLinkData.GenerateMovesListFromCourse (PGNLinkData.NodeVisitState.VisitedForCoaches);
				GameTableController.Instance.OnPGNData (pgnLinkData.Clone ());
			} else {
				BaseController.Instance.OpenCourseQuestionCreator (pgnLinkData.Clone ());
			}
		} else if (pgnLinkData.LoadedDataType == PGNLinkData.LoadedDataTypeEnum.LoadingRawPGN) {
			GameTableController.Instance.OnPGNData (pgnLinkData.Clone ());
		} else {
			sendCompleteGameResponse (pgnLinkData.Clone ());
		}
		PopupLayer.Instance.HideBusyCursor ();
	}

	/// <summary>
	/// MovesList is read as a table. Row 0 holds labels and row 1 holds values at the same index.
	/// For each "Moves" column, the eighth space-separated field of the value is collected. The
	/// fields are joined with single spaces, and the trailing space is trimmed.
	/// </summary>
	private void sendCompleteGameResponse (PGNLinkData currentPGN) {
		GameData.Instance.CurrentPGN = currentPGN;

		List<List<object>> pgnList = currentPGN.MovesList;
		int length = pgnList [0].Count;
		string moveList = "";
		for (int x = 0; x < length; x++) {
			if ("Moves".Equals (pgnList [0] [x])) {
				string val = pgnList [1] [x].ToString ();
				moveList += val.Split (new char[]{' '}) [7] + " ";
			}
		}
		if (moveList.Length > 0) {
			moveList = moveList.Substring (0, moveList.Length - 1);
		}

		Messages.CompletedGameInfoResponse cgir = new Messages.CompletedGameInfoResponse ();
		cgir.moveList = moveList;
		cgir.whiteTeamId = 10;
		cgir.whiteTeamPlayers = currentPGN.WhiteTeamPlayers;
		cgir.blackTeamId = 11;
		cgir.blackTeamPlayers = currentPGN.BlackTeamPlayers;
		cgir.gameTime = currentPGN.Duration;
		cgir.incrementTime = currentPGN.IncrementTime;
		cgir.isMoveTimeConsidered = currentPGN.SubVariation == Messages.MessageDataConstants.GameSubVariation.DailyChess;
		cgir.gameType = (int)currentPGN.GameType;
		cgir.gameVariation = (int)currentPGN.GameVariant;
		cgir.gameSubVariation = (int)currentPGN.SubVariation;
		cgir.isMyColorWhite = currentPGN.IsMyColorWhite;
		// Counts the players on the team of the user's own colour.
		cgir.maxPlayersInMyTeam = currentPGN.IsMyColorWhite ? currentPGN.WhiteTeamPlayers.Count : currentPGN.BlackTeamPlayers.Count;
		cgir.initialFen = currentPGN.FEN;
		cgir.chatList = "";
		// Any result other than TeamB, including a draw, names the white team id as winner.
		// winState is 2 for a draw and 1 otherwise.
		cgir.winnerId = (currentPGN.Result == Messages.MessageDataConstants.WinTeam.TeamB) ? cgir.blackTeamId : cgir.whiteTeamId;
		cgir.winState = (currentPGN.Result == Messages.MessageDataConstants.WinTeam.Draw) ? 2 : 1;
		cgir.winType = (int)currentPGN.ResultReason;
		// The ratings follow the same rule as winnerId: black's rating is the winner's only on a
		// TeamB result.
		if (currentPGN.Result == Messages.MessageDataConstants.WinTeam.TeamB) {
			cgir.winnerTeamRating = currentPGN.BlackResultRating;
			cgir.loserTeamRating = currentPGN.WhiteResultRating;
		} else {
			cgir.winnerTeamRating = currentPGN.WhiteResultRating;
			cgir.loserTeamRating = currentPGN.BlackResultRating;
		}
		cgir.computerLevel = 0;
		cgir.tID = currentPGN.EventID;
		cgir.tName = currentPGN.EventName;
		cgir.tRoundNo = currentPGN.RoundFirstValue;
		cgir.tTableNo = currentPGN.TableNumber;

		// The response is not opened here. Its JSON is passed to
		// SocketMessageParser.messageReceiver, which then handles it.
		Messages.SocketMessageParser.Instance.messageReceiver (cgir.toJSON ());
	}
}
