/*
 * Shows one player's row on a course dashboard: either one answer to a question, with pick time,
 * time taken, score and move lists, or a student's overall progress percentage. A SetData overload
 * first resets the row and stores the player data and question type. SetDashboardView is then
 * called to decide which elements are visible and where they sit for the chosen dashboard view.
 * Scores for submitted answers are split into bonus parts using threshold tables, and
 * MoveSuggestion views are pooled and cloned as needed.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

using CommonLib;
using Messages;

public class DashboardAnswerView : MonoBehaviour
{
    /// <summary>
    /// Background shown only when the row's playerId matches the local player's id.
    /// </summary>
    [SerializeField]
    private GameObject isMyBG;
    [SerializeField]
    private TextMeshProUGUI pickTimeText, timeTakenText, totalScoreText;
    [SerializeField]
    private GameObject wrongAttemptsHolder;
    [SerializeField]
    private TextMeshProUGUI wrongAttemptsHeader;
    /// <summary>
    /// Pooled views for wrong attempts; setMoveSuggestion appends clones to this list, so it can
    /// grow beyond the count set in the Inspector.
    /// </summary>
    [SerializeField]
    private System.Collections.Generic.List<MoveSuggestion> wrongAttempts;
    [SerializeField]
    private TextMeshProUGUI wrongAttemptsCountText;
    [SerializeField]
    private GameObject submittedVariationsHolder;
    [SerializeField]
    private TextMeshProUGUI submittedVariationsHeader;
    /// <summary>
    /// Pooled views for submitted variations, grown the same way as wrongAttempts.
    /// </summary>
    [SerializeField]
    private System.Collections.Generic.List<MoveSuggestion> submittedVariations;
    [SerializeField]
    private TextMeshProUGUI submittedCountText;

    //Course progress
    [SerializeField]
    private GameObject progressHolder;
    [SerializeField]
    private TextMeshProUGUI percentCoveredText;
    [SerializeField]
    private Image percentCoveredImage;
    
    [SerializeField]
    private TextMeshProUGUI errorText;

    /// <summary>
    /// Data for the current row. Null means there is nothing to show, and SetDashboardView then
    /// hides the whole object; a publishTime of zero or less is read as not assigned.
    /// </summary>
    private PlayerCourse answerData = null;
    /// <summary>
    /// Reset to None by ClearAll; None and Video skip the move lists and the score breakdown.
    /// </summary>
    private MessageDataConstants.CourseQuestionType questionType = MessageDataConstants.CourseQuestionType.None;

    /// <summary>
    /// Fills the row for one answer. The holders activated here are hidden again by clearPartial in
    /// SetDashboardView, which must follow to pick what is seen. Texts and move lists are filled
    /// only when the answer is published and its status is Submitted or later; for earlier statuses
    /// they are left untouched.
    /// </summary>
    public void SetData(PlayerCourse answerData, PuzzleRatingCalculation ratingCalculation,
        bool isWhiteToMove, MessageDataConstants.CourseQuestionType questionType)
    {
        // ClearAll resets questionType to None, so it has to run before the new type is stored
        // below.
        ClearAll();
        isMyBG.SetActive(answerData.playerId == PlayerInfo.Instance.playerId);
        this.answerData = answerData;
        this.questionType = questionType;
        gameObject.SetActive(true);
        wrongAttemptsHolder.SetActive(true);
        submittedVariationsHolder.SetActive(true);

        if (this.answerData.publishTime > 0 && this.answerData.status >= (int)MessageDataConstants.PlayerPuzzleStatus.Submitted)
        {
            fillTimeAndScoreData(ratingCalculation);
            setMoveSuggestion(wrongAttempts, answerData.wrongAttempts, isWhiteToMove);
            setMoveSuggestion(submittedVariations, answerData.submittedVariations, isWhiteToMove);
        }
    }

    /// <summary>
    /// Fills the row for the student-wise progress view. It builds a PlayerCourse from the
    /// dashboard fields with publishTime set to 1, so the publishTime check in SetDashboardView
    /// passes. Status is not set here, and questionType stays None from ClearAll.
    /// </summary>
    public void SetData(DashboardPlayerCourse playerCourse, int questionsAssigned)
    {
        ClearAll();
        gameObject.SetActive(true);
        isMyBG.SetActive(playerCourse.playerId == PlayerInfo.Instance.playerId);
        answerData = new PlayerCourse()
        {
            playerId = playerCourse.playerId,
            appNo = playerCourse.appNo,
            fbId = playerCourse.fbId,
            institutionIdList = playerCourse.institutionIdList,
            isCoach = playerCourse.isCoach,
            myScore = playerCourse.myScore,
            name = playerCourse.name,
            packageType = playerCourse.packageType,
            profilePicType = playerCourse.profilePicType,
            publishTime = 1
        };

        // A zero assignment count would divide by zero, so the row is instead marked with
        // publishTime -1 and SetDashboardView shows Not Assigned. Negative counts take the same
        // path.
        if (questionsAssigned > 0)
        {
            // Example: 3 solved of 8 assigned gives 0.375, a fill of 0.375 and the text 37%, since
            // the int cast truncates instead of rounding.
            float fillAmount = (playerCourse.questionsSolved * 1.0f) / (questionsAssigned);
            percentCoveredImage.fillAmount = fillAmount;
            percentCoveredText.text = ((int)(fillAmount * 100)) + "%";
            
            // Kept hidden here; the StudentWiseProgress branch of SetDashboardView turns it on.
            totalScoreText.gameObject.SetActive(false);
            totalScoreText.text = "Total Score\n" + playerCourse.myScore;
        }
        else
            answerData.publishTime = -1;
    }

    /// <summary>
    /// Writes the pick-time, time-taken and total-score texts. For question types other than None
    /// and Video it also rebuilds the split of the score into time bonus, pick-time bonus, wrong
    /// attempts and variations.
    /// </summary>
    private void fillTimeAndScoreData(PuzzleRatingCalculation ratingCalculation)
    {
        totalScoreText.text = "Total Score\n" + answerData.myScore;

        int timeBonus = 0;
        //time taken score
        string timeTakenDisplay;
        // Durations up to one hour use GetTimeDisplay and longer ones use GetLeftOverTimeDisplay;
        // the same rule is applied to publishTime below.
        if (answerData.timeTaken <= ValueConstants.ONE_HOUR_MILLI)
            timeTakenDisplay = Utilities.GetTimeDisplay(answerData.timeTaken, true, true, true);
        else
            timeTakenDisplay = Utilities.GetLeftOverTimeDisplay(answerData.timeTaken, true, false);

        int count = ratingCalculation.timeList.Count;
        int i = 0;
        // The first threshold not below timeTaken gives the bonus. The last entry of timeList is
        // never checked, so a time past every other threshold keeps a bonus of 0. Example:
        // timeList 60000, 120000, 300000 with bonuses 10, 5, 0 and timeTaken 90000 stops at index
        // 1 and gives 5.
        for (; i < count - 1; i++)
        {
            if (answerData.timeTaken <= ratingCalculation.timeList[i])
            {
                timeBonus = ratingCalculation.timeBonusList[i];
                break;
            }
        }

        //pick time score
        int pickTimeBonus = 0;
        // Pick-time thresholds come from a CourseScoreCalculation message stored in GlobalData,
        // not from ratingCalculation.
        CourseScoreCalculation courseScoreCalculation = GlobalData.Instance.GetStoredSocketMessage<CourseScoreCalculation>();
        string pickTimeDisplay;
        if (answerData.publishTime <= ValueConstants.ONE_HOUR_MILLI)
            pickTimeDisplay = Utilities.GetTimeDisplay(answerData.publishTime, true, true, true);
        else
            pickTimeDisplay = Utilities.GetLeftOverTimeDisplay(answerData.publishTime, true, false);

        int count2 = courseScoreCalculation.pickTimeList.Count;
        // publishTime is the value compared here. An exact match with the last pick-time entry
        // takes the last bonus. Otherwise, as with the time bonus, only the entries before the
        // last are scanned for the first one not below publishTime, and no match leaves 0.
        if (answerData.publishTime == courseScoreCalculation.pickTimeList[count2 - 1])
            pickTimeBonus = courseScoreCalculation.pickTimeBonusList[count2 - 1];
        else
        {
            for (int j = 0; j < count2 - 1; j++)
            {
                if (answerData.publishTime <= courseScoreCalculation.pickTimeList[j])
                {
                    pickTimeBonus = courseScoreCalculation.pickTimeBonusList[j];
                    break;
                }
            }
        }

        // For None and Video only the plain PT and TT lines are written, with no signed bonuses or
        // counts.
        bool isVariationAutoCalculated = 
            questionType == MessageDataConstants.CourseQuestionType.None ||
            questionType == MessageDataConstants.CourseQuestionType.Video;
        pickTimeText.text = "PT : " + pickTimeDisplay;
        timeTakenText.text = "TT : " + timeTakenDisplay;

        if (!isVariationAutoCalculated)//we can still calculate this for other question type by subtracting the score share from pickTime and timeTaken
        {
            int wrongAttemptsCount = Utilities.GetTotalWrongAttempts(answerData.wrongAttempts,
                answerData.submittedVariations, questionType);
            int wrongAttemptsScore = wrongAttemptsCount * ratingCalculation.wrontAttempt;
            // The sign is written by hand and Mathf.Abs drops the minus, so -3 shows as (-3) and 4
            // as (+4).
            pickTimeText.text = pickTimeText.text + " (" + (pickTimeBonus < 0 ? "-" : "+") + Mathf.Abs(pickTimeBonus) + ")";
            timeTakenText.text = timeTakenText.text + " (" + (timeBonus < 0 ? "-" : "+") + Mathf.Abs(timeBonus) + ")";

            //variations submitted
            int variationCount = (answerData.myScore - timeBonus - pickTimeBonus - wrongAttemptsScore) /
                ratingCalculation.correctVariation;
            // variationCount is recovered from what is left of myScore after the other parts,
            // using integer division. Example: myScore 50, timeBonus 5, pickTimeBonus 10 and 2
            // wrong attempts with wrontAttempt -5 leave 50 - 5 - 10 + 10 = 45. With
            // correctVariation 15 that is 3 variations worth 45, and any remainder is dropped.
            int variationScore = variationCount * ratingCalculation.correctVariation;
            // The same text goes to the detailed header and to the compact count text, so either
            // view shows it.
            submittedVariationsHeader.text = submittedCountText.text = "UV : " + variationCount + " (" + variationScore + ")";
            wrongAttemptsHeader.text = wrongAttemptsCountText.text = "WA : " + wrongAttemptsCount + " (" + wrongAttemptsScore + ")";
        }
    }
    
    //using T thinking that some questions may add suggestions with different types
    private void setMoveSuggestion<T>(System.Collections.Generic.List<MoveSuggestion> variationViews, System.Collections.Generic.List<T> variationData,
        bool isWhiteMove) where T : BasePuzzleVariation
    {
        // Fills pooled MoveSuggestion views from variationData; None and Video questions have no
        // moves and are skipped.
        if (questionType == MessageDataConstants.CourseQuestionType.None ||
            questionType == MessageDataConstants.CourseQuestionType.Video)
            return;

        int dataCount = variationData.Count;
        int viewCount = variationViews.Count;
        int availableCount = dataCount < viewCount ? dataCount : viewCount;

        // Example: with 3 views and 5 entries, views 0 to 2 are filled and 2 clones are made; with
        // 3 views and 1 entry, view 0 is filled and views 1 and 2 are hidden.
        for (int i = 0; i < availableCount; i++)
        {
            variationViews[i].gameObject.SetActive(true);
            variationViews[i].SetVariationData(variationData[i], isWhiteMove, false, questionType, 10);
        }

        for (int i = viewCount; i < dataCount; i++)//more views needed
        {
            // Clones copy the first view and go under the same parent without keeping world
            // position. They are added to the list, so later calls reuse them and ClearAll hides
            // them.
            MoveSuggestion newMoveSuggestion = Instantiate(variationViews[0]);
            newMoveSuggestion.transform.SetParent(variationViews[0].transform.parent, false);
            newMoveSuggestion.gameObject.SetActive(true);
            newMoveSuggestion.SetVariationData(variationData[i], isWhiteMove, false, questionType, 10);
            variationViews.Add(newMoveSuggestion);
        }

        // viewCount is the count taken before cloning, so newly added clones are not hidden here.
        for (int i = availableCount; i < viewCount; i++)
            variationViews[i].gameObject.SetActive(false);
    }

    /// <summary>
    /// Decides visibility and layout for the chosen view from the stored data. It starts from
    /// clearPartial, so every element not turned on below stays hidden. Only the error text is left
    /// active, holding a status label or staying empty.
    /// </summary>
    public void SetDashboardView(CourseDashboardPopup.DashboardView view)
    {
        clearPartial();
        if (answerData == null)
        {
            gameObject.SetActive(false);
            return;
        }
        else
            gameObject.SetActive(true);
        
        // Reached by rows built with questionsAssigned of 0 and by answers not yet published.
        if (answerData.publishTime <= 0)
        {
            errorText.text = "Not Assigned";
            return;
        }
        
        // Progress rows show only the score and the progress bar and skip the status switch.
        if(view == CourseDashboardPopup.DashboardView.StudentWiseProgress)
        {
            totalScoreText.gameObject.SetActive(true);
            progressHolder.SetActive(true);
            
            ViewUtils.SetXPos(totalScoreText.transform, 0);
            return;
        }
        
        // The stored int status is cast to the enum; any status without a case leaves just the
        // empty error text.
        switch ((MessageDataConstants.PlayerPuzzleStatus)answerData.status)
        {
            case MessageDataConstants.PlayerPuzzleStatus.NotPicked:
                {
                    errorText.text = "Not Picked";
                    break;
                }
            case MessageDataConstants.PlayerPuzzleStatus.Picked:
                {
                    // The label follows what the question asks the player to do: reading for None,
                    // watching for Video, solving otherwise.
                    if(questionType == MessageDataConstants.CourseQuestionType.None)
                        errorText.text = "Reading";
                    else if(questionType == MessageDataConstants.CourseQuestionType.Video)
                        errorText.text = "Watching";
                    else
                        errorText.text = "Solving";

                    break;
                }
            case MessageDataConstants.PlayerPuzzleStatus.Submitted:
                {
                    pickTimeText.gameObject.SetActive(true);
                    timeTakenText.gameObject.SetActive(true);
                    
                    // Without variations, only the pick and time lines are turned on, at the
                    // compact positions.
                    if(questionType == MessageDataConstants.CourseQuestionType.Video ||  //no variations
                        questionType == MessageDataConstants.CourseQuestionType.None)
                    {
                        ViewUtils.SetYPos(pickTimeText.transform, 15);
                        ViewUtils.SetYPos(timeTakenText.transform, -20);
                        
                        ViewUtils.SetXPos(totalScoreText.transform, 0);
                    }
                    else//puzzle with variations
                    {
                        totalScoreText.gameObject.SetActive(true);
                        // The detailed dashboard shows the full move lists, pushes the time lines
                        // down and moves the score to the side; other views show only the UV and
                        // WA count texts.
                        if (view == CourseDashboardPopup.DashboardView.FileDetailedDashboard)
                        {
                            wrongAttemptsHolder.SetActive(true);
                            submittedVariationsHolder.SetActive(true);

                            ViewUtils.SetYPos(pickTimeText.transform, -110);
                            ViewUtils.SetYPos(timeTakenText.transform, -145);
                            
                            ViewUtils.SetXPos(totalScoreText.transform, 190);
                        }
                        else
                        {
                            wrongAttemptsCountText.gameObject.SetActive(true);
                            submittedCountText.gameObject.SetActive(true);
                            
                            ViewUtils.SetYPos(pickTimeText.transform, 15);
                            ViewUtils.SetYPos(timeTakenText.transform, -20);
                            
                            ViewUtils.SetXPos(totalScoreText.transform, 0);
                        }
                    }
                    
                    break;
                }
        }
    }

    /// <summary>
    /// Resets the row for reuse. It hides every element via clearPartial, drops the stored data and
    /// type, and hides every pooled move view, clones included.
    /// </summary>
    public void ClearAll()
    {
        clearPartial();
        answerData = null;
        questionType = MessageDataConstants.CourseQuestionType.None;
        foreach (MoveSuggestion moveSuggestion in submittedVariations)
            moveSuggestion.gameObject.SetActive(false);
        foreach (MoveSuggestion moveSuggestion in wrongAttempts)
            moveSuggestion.gameObject.SetActive(false);
    }

    /// <summary>
    /// Hides all parts without touching the data, so SetDashboardView can rebuild the layout on
    /// each call; the error text stays active and is emptied.
    /// </summary>
    private void clearPartial()
    {
        wrongAttemptsHolder.SetActive(false);
        wrongAttemptsCountText.gameObject.SetActive(false);
        submittedVariationsHolder.SetActive(false);
        submittedCountText.gameObject.SetActive(false);

        pickTimeText.gameObject.SetActive(false);
        timeTakenText.gameObject.SetActive(false);
        totalScoreText.gameObject.SetActive(false);

        progressHolder.SetActive(false);
        
        errorText.gameObject.SetActive(true);
        errorText.text = "";
    }
}
