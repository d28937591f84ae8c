/*
 * One row of the student's question list, showing the number, lock state, timers or score and the
 * action button for a CourseQuestionListItem. SetData always calls ClearAll first, so every
 * element starts hidden and only the ones for the item's type and status are shown. Types 0 and 1
 * always show the assigned timer and label the button Play or Read. Other types label it Solve or
 * Continue and show a score once submitted. The solve and discuss buttons send requests keyed by
 * the item's qID.
 */
using Messages;
using CommonLib;
using UnityEngine;
using UnityEngine.UI;

public class StudentQuestionRow : MonoBehaviour
{
    [SerializeField]private Text questionNumber;
    [SerializeField]private Text scoreValue;
    [SerializeField]private CountDownTimer assignedValue;
    [SerializeField]private Text scoreHeader;
    [SerializeField]private CountDownTimer timeTakenValue;
    [SerializeField]private GameObject lockState;
    [SerializeField]private GameObject discussButton;
    [SerializeField]private GameObject solveButton;
    [SerializeField]
    private GameObject notPickedText;
    [SerializeField]private Text solveButtonText;
    [SerializeField]private GameObject rightMark;
    

    private CourseQuestionListItem dataItem;
    
    void Awake()
    {
        timeTakenValue.ShowFullCountDown = true;
        // Four times ONE_DAY_MILLI, computed as a long so the product cannot overflow an int.
        timeTakenValue.Threshold = 4L * ValueConstants.ONE_DAY_MILLI; //4 days = 96 hours
        assignedValue.ShowFullCountDown = true;
        assignedValue.Threshold = 4L * ValueConstants.ONE_DAY_MILLI; //4 days = 96 hours
    }
    
    public void SetData(CourseQuestionListItem listItem)
    {
        // ClearAll also deactivates the row, so the row has to be re-enabled after it.
        ClearAll();
        gameObject.SetActive(true);
        dataItem = listItem;            
        // Example: indexValue 3 gives "Q3:".
        questionNumber.text = "Q" + dataItem.indexValue + ":";
        lockState.SetActive(dataItem.isLocked);

        if(dataItem.type == 1
            || dataItem.type == 0)
        {
            //assigned value alone
            assignedValue.gameObject.SetActive(true);
            // The assigned timer is set from publishTime.
            assignedValue.CountUpTimeInMilli = dataItem.mySolution.publishTime;
            solveButtonText.text = dataItem.type == 1 ? "Play" : "Read";
            switch ((MessageDataConstants.PlayerPuzzleStatus)dataItem.mySolution.status)
            {
                case MessageDataConstants.PlayerPuzzleStatus.NotPicked:
                    solveButton.SetActive(true);
                    notPickedText.SetActive(true);
                    // An unlocked item that has not been picked leaves the assigned timer
                    // unpaused.
                    if(dataItem.isLocked)
                    {
                        assignedValue.PauseTimer();
                    }
                    scoreHeader.text = "Assigned";
                    break;
                        
                // Picked: the assigned time is frozen and the time-taken timer is started from
                // timeTaken.
                case MessageDataConstants.PlayerPuzzleStatus.Picked:
                    solveButton.SetActive(true);
                        assignedValue.CountUpTimeInMilli = listItem.mySolution.publishTime;
                        assignedValue.PauseTimer();
                        timeTakenValue.gameObject.SetActive(true);
                        timeTakenValue.CountUpTimeInMilli = listItem.mySolution.timeTaken;
                        timeTakenValue.StartCountdown();
                        scoreHeader.text = "Picked After";
                    break;
                // Submitted: both timers are frozen and the right mark is shown.
                case MessageDataConstants.PlayerPuzzleStatus.Submitted:
                    discussButton.SetActive(true);
                    rightMark.SetActive(true);
                    assignedValue.CountUpTimeInMilli = listItem.mySolution.publishTime;
                    assignedValue.PauseTimer();
                    timeTakenValue.gameObject.SetActive(true);
                    timeTakenValue.CountUpTimeInMilli = listItem.mySolution.timeTaken;
                    timeTakenValue.PauseTimer();
                    scoreHeader.text = "Picked After";
                    break;
                // Any other status shows only the number and the lock icon.
                default:
                    break;
                        
            }
					
        }
        else
        {
            //scoreValue used
            switch ((MessageDataConstants.PlayerPuzzleStatus)dataItem.mySolution.status)
            {
                // For these types NotPicked also turns on the assigned timer, which stays hidden
                // for Submitted.
                case MessageDataConstants.PlayerPuzzleStatus.NotPicked:
                    solveButton.SetActive(true);
                    notPickedText.SetActive(true);
                    solveButtonText.text = "Solve";
                    assignedValue.gameObject.SetActive(true);
                    assignedValue.CountUpTimeInMilli = listItem.mySolution.publishTime;
                    if(dataItem.isLocked)
                    {
                        assignedValue.PauseTimer();
                    }
                    scoreHeader.text = "Assigned";
                    break;
                        
                case MessageDataConstants.PlayerPuzzleStatus.Picked:
                    solveButton.SetActive(true);
                    solveButtonText.text = "Continue";
                    assignedValue.gameObject.SetActive(true);
                        assignedValue.CountUpTimeInMilli = listItem.mySolution.publishTime;
                        assignedValue.PauseTimer();
                        timeTakenValue.gameObject.SetActive(true);
                        timeTakenValue.CountUpTimeInMilli = listItem.mySolution.timeTaken;
                        timeTakenValue.StartCountdown();
                        scoreHeader.text = "Picked After";
                    break;
                // Submitted here shows the score in place of the assigned timer.
                case MessageDataConstants.PlayerPuzzleStatus.Submitted:
                    discussButton.SetActive(true);
                    rightMark.SetActive(true);
                    scoreHeader.text = "Score";
                    scoreValue.text = "" + listItem.mySolution.myScore;
                    timeTakenValue.gameObject.SetActive(true);
                    timeTakenValue.CountUpTimeInMilli = listItem.mySolution.timeTaken;
                    timeTakenValue.PauseTimer();
                    break;
                default:
                    break;
                        
            }
        }
        
        
    }

    public void OnSolveClick()
    {
        AudioObject.Instance.PlayButtonClick();
        BaseController.Instance.SendSolveCourseQuestionRequest(dataItem.qID);
    }

    public void OnDiscussClick()
    {
        AudioObject.Instance.PlayButtonClick();
        BaseController.Instance.SendDiscussCourseAnswerRequest(dataItem.qID);
    }

    public void ClearAll()
    {
        // Also drops the item, so a cleared row holds no qID.
        dataItem = null;
        questionNumber.text = "";
        scoreValue.text = "";
        scoreHeader.text = "";
        // KillTimer is called on both timers before they are hidden, so a reused row starts from a
        // reset timer state.
        timeTakenValue.KillTimer(false);
        timeTakenValue.gameObject.SetActive(false);
        assignedValue.KillTimer(false);
        assignedValue.gameObject.SetActive(false);
        lockState.SetActive(false);
        discussButton.SetActive(false);
        solveButton.SetActive(false);
        notPickedText.SetActive(false);
        solveButtonText.text = "";
        rightMark.SetActive(false);
        gameObject.SetActive(false);
    }

}
