/*
 * Fills one leaderboard row for a player on a puzzle or course question and handles taps on it.
 * SetData copies the player's wrong and submitted variations into local lists, except for theory
 * and video questions, and chooses the view from the player's status. Submitted theory and video
 * rows show only the time taken and the pick time. Other submitted rows split the player's total
 * score into variation, wrong-attempt, time and pick-time parts, using the rating tables. A tap
 * opens either the score details popup or the player's profile.
 */
using System.Collections.Generic;
using CommonLib;
using Messages;
using UnityEngine;
using UnityEngine.UI;

public class PuzzleParticipantRow : MonoBehaviour {
	[SerializeField] private GameObject myProfileBG;
	[SerializeField] private Text rankText;
	[SerializeField] private Image profilePic;
	[SerializeField] private Text playerName;
	[SerializeField] private Text totalScore;
	[SerializeField] private Text variationCount;
	[SerializeField] private Text variationScore;
	[SerializeField] private Text wrongAttemptCount;
	[SerializeField] private Text wrongAttemptScore;
	[SerializeField] private Text timeCount;
	[SerializeField] private Text timeScore;
	[SerializeField] private Text timeTakenSign;
	[SerializeField] private Text pickTimeCount;
	[SerializeField] private Text pickTimeScore;
	[SerializeField] private Text pickTimeSign;
	[SerializeField] private GameObject scoreHolder;
	[SerializeField] private Text notSolvedText;

	/// <summary>
	/// Refilled on each SetData and left empty for theory and video questions; the wrong-attempt
	/// count and the row click check read them.
	/// </summary>
	private List<BasePuzzleVariation> wrongAttempts = new List<BasePuzzleVariation>();
	private List<BasePuzzleVariation> submittedVariations = new List<BasePuzzleVariation>();

	private long playerID;
	private BaseSolvePlayer solvePlayer;
	private PuzzleRatingCalculation ratingCalculation;
	private bool isTheoryOrVideo;

	public void SetData(int rank, BaseSolvePlayer solvePlayer, PuzzleRatingCalculation ratingCalculation, MessageDataConstants.CourseQuestionType questionType) {
		gameObject.SetActive(true);
		// Theory and video rows have no variations or scoring breakdown.
		isTheoryOrVideo = questionType == MessageDataConstants.CourseQuestionType.Theory ||
						  questionType == MessageDataConstants.CourseQuestionType.Video;
		this.solvePlayer = solvePlayer;

		// Highlights the row that belongs to the signed-in player.
		myProfileBG.SetActive(this.solvePlayer.playerId == PlayerInfo.Instance.playerId);
		playerID = solvePlayer.playerId;

		rankText.text = rank + ".";
		ImageHandler.Instance.DownloadProfilePic(playerID, solvePlayer.fbId, solvePlayer.profilePicType, profilePic, true, true);
		playerName.text = solvePlayer.name;

		this.ratingCalculation = ratingCalculation;
		wrongAttempts.Clear();
		submittedVariations.Clear();

		if (!isTheoryOrVideo) {
			if (solvePlayer is PlayerPuzzle) {
				PlayerPuzzle playerPuzzle = (PlayerPuzzle) solvePlayer;
				setList(playerPuzzle.wrongAttempts, wrongAttempts);
				setList(playerPuzzle.submittedVariations, submittedVariations);
			} else {
				// Any player that is not a PlayerPuzzle is assumed to be a PlayerCourse.
				PlayerCourse playerCourse = (PlayerCourse) solvePlayer;
				setList(playerCourse.wrongAttempts, wrongAttempts);
				setList(playerCourse.submittedVariations, submittedVariations);
			}
		}

		scoreHolder.SetActive(false);
		notSolvedText.text = "";
		// Statuses other than these three leave the score block hidden and the status text empty.
		switch ((MessageDataConstants.PlayerPuzzleStatus) solvePlayer.status) {
			case MessageDataConstants.PlayerPuzzleStatus.NotPicked:
				notSolvedText.text = "Not Picked Yet";
				break;
			case MessageDataConstants.PlayerPuzzleStatus.Picked:
				if (questionType == MessageDataConstants.CourseQuestionType.Theory) {
					notSolvedText.text = "Reading";
				} else if (questionType == MessageDataConstants.CourseQuestionType.Video) {
					notSolvedText.text = "Watching";
				} else {
					notSolvedText.text = "Solving";
				}

				break;
			case MessageDataConstants.PlayerPuzzleStatus.Submitted:
				if (isTheoryOrVideo) {
					showTheoryVideoView();
				} else {
					showNonTheoryVideoView(questionType);
				}

				break;
		}
	}

	private void showTheoryVideoView() {
		scoreHolder.SetActive(true);
		// Up to 3,600,000 ms (one hour) the time is shown with GetTimeDisplay, and above that with
		// GetLeftOverTimeDisplay.
		if (solvePlayer.timeTaken <= 3600000L) {
			timeCount.text = Utilities.GetTimeDisplay(solvePlayer.timeTaken, true, true, true);
		} else {
			timeCount.text = Utilities.GetLeftOverTimeDisplay(solvePlayer.timeTaken);
		}
		
		// Theory and video rows come from courses, so the player is cast to PlayerCourse for its
		// publish time.
		PlayerCourse playerCourse = (PlayerCourse) solvePlayer;
		if (playerCourse.publishTime <= 3600000L) {
			pickTimeCount.text = Utilities.GetTimeDisplay(playerCourse.publishTime, true, true, true);
		} else {
			pickTimeCount.text = Utilities.GetLeftOverTimeDisplay(playerCourse.publishTime);
		}
	}


	private void showNonTheoryVideoView(MessageDataConstants.CourseQuestionType questionType) {
		int countWrongAttempts = Utilities.GetTotalWrongAttempts<BasePuzzleVariation>(wrongAttempts, submittedVariations, questionType);
		int wrongAttemptTotalScore = countWrongAttempts * ratingCalculation.wrontAttempt;

		int timeTotalScore = 0;
		string timeTakenString = "-";
		int timeCount = ratingCalculation.timeList.Count;

		int totalPickTimeScore = 0;
		string totalPickTimeString = "-";

		scoreHolder.SetActive(true);

		// A time equal to the last entry in timeList gets the last bonus and is shown as "-".
		if (solvePlayer.timeTaken == ratingCalculation.timeList[timeCount - 1]) {
			timeTotalScore = ratingCalculation.timeBonusList[timeCount - 1];
		} else {
			if (solvePlayer.timeTaken <= 3600000L) {
				timeTakenString = Utilities.GetTimeDisplay(solvePlayer.timeTaken, true, true, true);
			} else {
				timeTakenString = Utilities.GetLeftOverTimeDisplay(solvePlayer.timeTaken);
			}
			
			// Otherwise the first bracket whose limit is at least the time taken sets the bonus.
			// With limits 60000 and 120000 and bonuses 10 and 5, a time of 90000 earns 5; a time
			// over every limit but the last earns 0.
			for (int i = 0; i < timeCount - 1; i++) {
				if (solvePlayer.timeTaken <= ratingCalculation.timeList[i]) {
					timeTotalScore = ratingCalculation.timeBonusList[i];
					break;
				}
			}
		}

		// Only course players have a pick-time part, worked out from CourseScoreCalculation with
		// the same bracket rule as the time bonus.
		if (solvePlayer is PlayerCourse) {
			totalScore.text = "TOTAL : " + solvePlayer.myScore;

			CourseScoreCalculation courseRatingCalculation = GlobalData.Instance.GetStoredSocketMessage<CourseScoreCalculation>();
			PlayerCourse playerCourse = (PlayerCourse) solvePlayer;

			int pickTimeCount = courseRatingCalculation.pickTimeList.Count;

			if (playerCourse.publishTime == courseRatingCalculation.pickTimeList[pickTimeCount - 1]) {
				totalPickTimeScore = courseRatingCalculation.pickTimeBonusList[pickTimeCount - 1];
			} else {
				if (playerCourse.publishTime <= 3600000L) {
					totalPickTimeString = Utilities.GetTimeDisplay(playerCourse.publishTime, true, true, true);
				} else {
					totalPickTimeString = Utilities.GetLeftOverTimeDisplay(playerCourse.publishTime);
				}
				
				for (int i = 0; i < pickTimeCount - 1; i++) {
					if (playerCourse.publishTime <= courseRatingCalculation.pickTimeList[i]) {
						totalPickTimeScore = courseRatingCalculation.pickTimeBonusList[i];
						break;
					}
				}
			}

			this.pickTimeCount.text = totalPickTimeString;
			pickTimeScore.text = Mathf.Abs(totalPickTimeScore) + "";
			pickTimeSign.text = totalPickTimeScore < 0 ? "-" : "+";
		} else {
			totalScore.text = "" + solvePlayer.myScore;
		}

		// The number of correct variations is worked back from the total score. With myScore 45,
		// time bonus 10, no pick bonus, two wrong attempts at -5 each and 15 per variation: (45 -
		// 10 - 0 + 10) / 15 = 3. Integer division drops any remainder.
		int totalVariations = (solvePlayer.myScore - timeTotalScore - totalPickTimeScore - wrongAttemptTotalScore) / ratingCalculation.correctVariation;

		variationCount.text = "( " + totalVariations + " * " + ratingCalculation.correctVariation + " )";
		variationScore.text = "" + (totalVariations * ratingCalculation.correctVariation);

		wrongAttemptCount.text = "( " + countWrongAttempts + " * " + ratingCalculation.wrontAttempt + " )";
		// Scores are shown as absolute values; the time and pick-time parts carry their sign in a
		// separate label.
		wrongAttemptScore.text = "" + Mathf.Abs(wrongAttemptTotalScore);

		this.timeCount.text = timeTakenString;
		this.timeScore.text = "" + Mathf.Abs(timeTotalScore);
		timeTakenSign.text = timeTotalScore < 0 ? "-" : "+";
	}

	/// <summary>
	/// Copies items of a derived variation type into a base-typed list, clearing the target first.
	/// </summary>
	private void setList<T>(List<T> actualList, List<BasePuzzleVariation> variations) where T : BasePuzzleVariation {
		variations.Clear();

		int total = actualList.Count;

		for (int i = 0; i < total; i++) {
			variations.Add(actualList[i]);
		}
	}

	public void OnPlayerRowClick() {
		if (isTheoryOrVideo) {
			OnPlayerProfileClicked();
			return;
		}

		// Details open for a negative time taken, or for a positive time with at least one
		// submitted variation; a time of exactly 0 does nothing.
		if (solvePlayer.timeTaken < 0 || (solvePlayer.timeTaken > 0 && submittedVariations.Count > 0)) {
			AudioObject.Instance.PlayButtonClick();
			GameTableController.Instance.ShowPuzzleScoreDetailsPopup(solvePlayer, ratingCalculation);
		}
	}

	public void OnPlayerProfileClicked() {
		AudioObject.Instance.PlayButtonClick();
		BaseController.Instance.SendViewProfileRequest(solvePlayer.playerId);
	}
}
