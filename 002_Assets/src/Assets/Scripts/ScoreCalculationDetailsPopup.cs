/*
 * Fills a popup that explains how a player's puzzle or course-question score was made up. SetData
 * shows the player and fills the wrong-attempt and submitted-variation lists through
 * setMoveSuggestion, which also keeps the data. It then recovers the count of valid variations
 * from the final score by taking away the time bonus, the course pick-time bonus and the
 * wrong-attempt deduction. Labels go to scoreDetails and values to scoreValue as two columns
 * matched line by line, with a one-line sum in totalScore.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static Messages.MessageDataConstants;

public class ScoreCalculationDetailsPopup : BasePopup
{
    [SerializeField]
    private Text scoreDetails;
    [SerializeField]
    private Text scoreValue;
    [SerializeField]
    private Text totalScore;
    [SerializeField]
    private PlayerViewGame playerProfile;
    [SerializeField]
    private List<MoveSuggestion> wrongAttempts;
    [SerializeField]
    private List<MoveSuggestion> submittedVariations;

    /// <summary>
    /// Filled by setMoveSuggestion in view order and read to count wrong attempts.
    /// </summary>
    private List<Messages.BasePuzzleVariation> wrongAttemptsData = new List<Messages.BasePuzzleVariation>();
    private List<Messages.BasePuzzleVariation> submittedVariationsData = new List<Messages.BasePuzzleVariation>();
    
    /// <summary>
    /// -1 until SetData runs; OnMoreClick passes it on.
    /// </summary>
    private int questionType = -1;

    public void SetData(Messages.BaseSolvePlayer baseSolvePlayer, bool isWhiteMove, Messages.PuzzleRatingCalculation ratingCalculation, int questionType)
    {
        playerProfile.SetPlayerData(baseSolvePlayer);
        playerProfile.ResetProfileWidth(550);

        this.questionType = questionType;

        Messages.ABFeatures abFeatures = GlobalData.Instance.GetStoredSocketMessage<Messages.ABFeatures>();
        // PlayerPuzzle gives the puzzle layout; anything else is cast to PlayerCourse.
        bool isPuzzle = baseSolvePlayer is Messages.PlayerPuzzle;

        if (isPuzzle)
        {
            setPuzzleView((Messages.PlayerPuzzle)baseSolvePlayer, isWhiteMove);
        }
        else
        {
            setCourseView((Messages.PlayerCourse)baseSolvePlayer, isWhiteMove);
        }

        int timeBonus = 0;
        string timeDesc;
        int timeValueCount = ratingCalculation.timeList.Count;

        // A time equal to the last timeList entry shows "Unsolved" with the last bonus. Otherwise
        // the first earlier threshold not exceeded gives the bonus: thresholds 60, 120, 300 with
        // bonuses 10, 5, 0 give 5 for 90, and a time past all earlier thresholds keeps 0.
        if (baseSolvePlayer.timeTaken == ratingCalculation.timeList[timeValueCount - 1])
        {
            timeDesc = "Unsolved";
            timeBonus = ratingCalculation.timeBonusList[timeValueCount - 1];
        }
        else
        {
            timeDesc = Utilities.GetTimeDisplay(baseSolvePlayer.timeTaken);
            for (int i = 0; i < timeValueCount - 1; i++)
            {
                if (baseSolvePlayer.timeTaken <= ratingCalculation.timeList[i])
                {
                    timeBonus = ratingCalculation.timeBonusList[i];
                    break;
                }
            }
        }

        int pickTimeBonus = 0;
        string pickTimeDesc = "";
        if (!isPuzzle)
        {
            Messages.CourseScoreCalculation courseScoreCalculation = GlobalData.Instance.GetStoredSocketMessage<Messages.CourseScoreCalculation>();
            int timeValueCount2 = courseScoreCalculation.pickTimeList.Count;
            Messages.PlayerCourse playerCourse = (Messages.PlayerCourse)baseSolvePlayer;
            // Zero or less counts as not picked and gets the last pick bonus, as does a time past
            // the second-to-last threshold; otherwise the first threshold not exceeded applies.
            // pickTimeList needs at least two entries.
            if (playerCourse.publishTime <= 0)
            {
                pickTimeDesc = "Not Picked";
                pickTimeBonus = courseScoreCalculation.pickTimeBonusList[timeValueCount2 - 1];
            }
            else
            {
                pickTimeDesc = Utilities.GetTimeDisplay(playerCourse.publishTime);
                if (playerCourse.publishTime > courseScoreCalculation.pickTimeList[timeValueCount2 - 2])
                {
                    pickTimeBonus = courseScoreCalculation.pickTimeBonusList[timeValueCount2 - 1];
                }
                else
                {
                    for (int i = 0; i < timeValueCount2 - 1; i++)
                    {
                        if (playerCourse.publishTime <= courseScoreCalculation.pickTimeList[i])
                        {
                            pickTimeBonus = courseScoreCalculation.pickTimeBonusList[i];
                            break;
                        }
                    }
                }
            }
        }

        
        // Counts from the data lists filled above, so it must run after the views are set.
        int incorrectAttempts = (int)Utilities.GetTotalWrongAttempts(wrongAttemptsData, submittedVariationsData,
            (CourseQuestionType)questionType);

        int dedutcion = incorrectAttempts * ratingCalculation.wrontAttempt;
        // Integer division recovers the variation count: score 45, time bonus 5, no pick bonus and
        // deduction -10 at 10 per variation give (45 - 5 - 0 + 10) / 10 = 5 and 50 challenge
        // points.
        int multiplying_factor = (baseSolvePlayer.myScore - timeBonus - pickTimeBonus - dedutcion) / ratingCalculation.correctVariation;
        int challengePoints = multiplying_factor * ratingCalculation.correctVariation;
        string scoreDetailsAxis = "";
        string scoreDetailsValue = "";

        // Label lines here and the values below must keep the same order and blank lines; the
        // course layout adds the pick-time rows before the time rows.
        if (isPuzzle)
        {
            scoreDetailsAxis += "Puzzle Difficulty =\n\n";
            scoreDetailsAxis += "Unique Valid Variations =\n";
            scoreDetailsAxis += "Score for each Variation =\n";
            scoreDetailsAxis += "Submitted Variations Score =\n\n";
            scoreDetailsAxis += "Wrong Attempts =\n";
            scoreDetailsAxis += "Score for each Wrong Attempt =\n";
            scoreDetailsAxis += "Wrong Attempt Score =\n\n";
            scoreDetailsAxis += "Total time taken =\n";
            scoreDetailsAxis += "Time bonus =";
        }
        else
        {
            scoreDetailsAxis += "Question Difficulty =\n\n";
            scoreDetailsAxis += "Unique Valid Answers =\n";
            scoreDetailsAxis += "Score for each Answer =\n";
            scoreDetailsAxis += "Submitted Answer Score =\n\n";
            scoreDetailsAxis += "Wrong Attempts =\n";
            scoreDetailsAxis += "Score for each Wrong Attempt =\n";
            scoreDetailsAxis += "Wrong Attempt Score =\n\n";
            scoreDetailsAxis += "Question Pick Time =\n";
            scoreDetailsAxis += "Pick Time Bonus =\n\n";
            scoreDetailsAxis += "Total time taken =\n";
            scoreDetailsAxis += "Time bonus =";
        }

        // difficultyLevel is used as a 1-based index into the labels.
        scoreDetailsValue += abFeatures.puzzleDifficultyLevel[ratingCalculation.difficultyLevel - 1] + "\n";
        scoreDetailsValue += ("\n" + multiplying_factor);
        scoreDetailsValue += ("\n" + ratingCalculation.correctVariation);
        scoreDetailsValue += ("\n" + multiplying_factor + " * " + ratingCalculation.correctVariation + " = " + challengePoints + "\n");
        scoreDetailsValue += ("\n" + incorrectAttempts);
        scoreDetailsValue += ("\n" + ratingCalculation.wrontAttempt);
        scoreDetailsValue += ("\n" + incorrectAttempts + " * " + ratingCalculation.wrontAttempt + " = " + dedutcion + "\n");
        // The sum prints the deduction with a minus and its absolute value, and each bonus with
        // its own sign.
        if(isPuzzle)
        {
            totalScore.text = (challengePoints + " - " + Mathf.Abs(dedutcion) + (timeBonus >= 0 ? " + " : " - ")
                + Mathf.Abs(timeBonus) + " = " + baseSolvePlayer.myScore);
        }
        else
        {
            scoreDetailsValue += ("\n" + pickTimeDesc);
            scoreDetailsValue += ("\n" + pickTimeBonus + "\n");
            totalScore.text = (challengePoints + " - " + Mathf.Abs(dedutcion) + (timeBonus >= 0 ? " + " : " - ") + Mathf.Abs(timeBonus) + 
                (pickTimeBonus >= 0 ? " + " : " - ") + Mathf.Abs(pickTimeBonus) + " = " + baseSolvePlayer.myScore);
        }
        scoreDetailsValue += ("\n" + timeDesc);
        scoreDetailsValue += ("\n" + timeBonus);

        scoreValue.text = scoreDetailsValue;
        scoreDetails.text = scoreDetailsAxis;
    }

    private void setPuzzleView(Messages.PlayerPuzzle playerPuzzle, bool isWhiteMove)
    {
        setMoveSuggestion(wrongAttempts, playerPuzzle.wrongAttempts, isWhiteMove, wrongAttemptsData);
        setMoveSuggestion(submittedVariations, playerPuzzle.submittedVariations, isWhiteMove, submittedVariationsData);
    }

    private void setCourseView(Messages.PlayerCourse playerCourse, bool isWhiteMove)
    {
        setMoveSuggestion(wrongAttempts, playerCourse.wrongAttempts, isWhiteMove, wrongAttemptsData);
        setMoveSuggestion(submittedVariations, playerCourse.submittedVariations, isWhiteMove, submittedVariationsData);
    }

    /// <summary>
    /// Reuses existing views, clones the first view for extra items and parents each clone beside
    /// it, keeping clones for later calls; surplus views are hidden. At least one view must exist,
    /// and fillInData is rebuilt in view order.
    /// </summary>
    private void setMoveSuggestion<T>(List<MoveSuggestion> variationViews, List<T> variationData, bool isWhiteMove,
        List<Messages.BasePuzzleVariation> fillInData) where T : Messages.BasePuzzleVariation
    {
        fillInData.Clear();
        int dataCount = variationData.Count;
        int viewCount = variationViews.Count;

        int minCount = dataCount < viewCount ? dataCount : viewCount;
        for (int i = 0; i < minCount; i++)
        {
            variationViews[i].gameObject.SetActive(true);
            variationViews[i].SetVariationData(variationData[i], isWhiteMove);
            fillInData.Add(variationData[i]);
        }

        for (int i = viewCount; i < dataCount; i++)
        {
            MoveSuggestion baseItem = Instantiate(variationViews[0]);
            baseItem.transform.SetParent(variationViews[0].transform.parent, false);
            baseItem.gameObject.SetActive(true);
            baseItem.SetVariationData(variationData[i], isWhiteMove);
            variationViews.Add(baseItem);
            fillInData.Add(variationData[i]);
        }

        for (int i = minCount; i < viewCount; i++)
        {
            variationViews[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The popup is shown on the higher layer before the stored question type is passed to it.
    /// </summary>
    public void OnMoreClick()
    {
        AudioObject.Instance.PlayButtonClick();
        PuzzleRatingDetailsPopup puzzleRatingDetailsPopup = PrefabHandler.Instance.getSingleTonPrefabs<PuzzleRatingDetailsPopup>(PopupLayer.Instance.Layer2);
        puzzleRatingDetailsPopup.showPopup();
        puzzleRatingDetailsPopup.SetData(questionType);
    }
}
