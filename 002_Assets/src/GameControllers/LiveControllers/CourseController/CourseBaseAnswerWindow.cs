/*
 * Base for the course answer panels placed in the board's bottom area. Subclasses supply
 * checkForErrors, collectAnswer and currentAnswerToValidate, and this class runs two paths through
 * them. A final submit or save goes through onSubmitWithSoundOption, which checks the input, may
 * judge correctness and sends a SubmitCourseAnswerRequest. Live checks while the student works go
 * through validateAnswerInput, which sends a TryingCourseAnswerRequest. The shared isValidAnswer
 * flag tells subclass checks whether to compare against the expected answer, so it is set before
 * checkForErrors runs, and SetCourseQuestion must come before either path because both read
 * currentQuestion.
 */
using System.Collections.Generic;
using Messages;
using CommonLib;
using UnityEngine;

public class CourseBaseAnswerWindow : MonoBehaviour
{
    [SerializeField]
    private Transform listHolder;
    protected CourseQuestion currentQuestion;
    protected const string ERROR_TAG = "Error:";
    /// <summary>
    /// When false, validateAnswerInput sends nothing; it is set from outside through the write-only
    /// EvaluateAnswerInput.
    /// </summary>
    bool evaluateAnswerInput = true;
    /// <summary>
    /// Works as both input and output: true asks subclass checks to compare against the expected
    /// answer, and those checks set it false on a mismatch.
    /// </summary>
    protected bool isValidAnswer = true;
    // Use this for initialization
    void Start()
    {
        setWindowSize();
    }

    /// <summary>
    /// Matches the panel's size and local position to the table's bottom background; subclasses
    /// override this to reposition.
    /// </summary>
    protected virtual void setWindowSize()
    {
        float wd = GameTableController.Instance.BottomBG.sizeDelta.x;
        float hg = GameTableController.Instance.BottomBG.sizeDelta.y;

        ((RectTransform)transform).sizeDelta = new Vector2(wd, hg);
        transform.localPosition = GameTableController.Instance.BottomBG.localPosition;
    }

    public virtual void SetCourseQuestion(CourseQuestion question)
    {
        currentQuestion = question;
        // Locks the board and makes its disabled overlay fully transparent; subclasses that need
        // board input turn it back on after calling this.
        Board.Instance.AlwaysDisableBoard = true;
        Board.Instance.DisabledBoardAlpha(0.0f);
    }

    public bool EvaluateAnswerInput
    {
        set
        {
            evaluateAnswerInput = value;
        }
    }

    public void OnSubmitClick()
    {
        onSubmitWithSoundOption(true, MessageDataConstants.PuzzleVariationSubmitType.Submit);
    }

    protected void onSubmitWithSoundOption(bool playSound, MessageDataConstants.PuzzleVariationSubmitType submitType)
    {
        if (playSound)
        {
            AudioObject.Instance.PlayButtonClick();
        }
        // Save sets the flag false, so subclass checks only look for missing input and skip the
        // correctness comparison.
        isValidAnswer = submitType == MessageDataConstants.PuzzleVariationSubmitType.Submit;
        string errorMessage = checkForErrors();
        // A Submit that passes the input checks but was judged wrong gets the generic retry
        // message and is not sent; a Save never gets this message.
        if(errorMessage.Length == 0 && submitType == MessageDataConstants.PuzzleVariationSubmitType.Submit && !isValidAnswer)
        {
            errorMessage = "You have given a wrong answer.\n\nTry Again!!";            
        }
        if (errorMessage.Length == 0)
        {
            SubmitCourseAnswerRequest request = new SubmitCourseAnswerRequest();
            request.qID = currentQuestion.questionItem.qID;
            request.fileID = currentQuestion.questionItem.fileID;
            request.answer = collectAnswer();
            request.submitType = (int)submitType;
            // True only when a CourseScoreCalculation message has been stored earlier.
            request.hasScoreCalculation = GlobalData.Instance.GetStoredSocketMessage<CourseScoreCalculation>() != null;
            Messages.MessageHandler.Instance.SendMessage(request, true);
            return;
        }
        InformationPopup popup = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup>(PopupLayer.Instance.Layer2, true);
        popup.SetMessage("Error", errorMessage);
        popup.showPopup();
    }

    protected void validateAnswerInput()
    {
        if (evaluateAnswerInput && GameTableController.Instance.SendValidateMove)
        {
            bool prerequisiteCheck = false;
            // Cleared so that checkForErrors tests only for complete input; live checks never
            // judge correctness locally.
            isValidAnswer = false;
            MessageDataConstants.CourseQuestionType type = (MessageDataConstants.CourseQuestionType)currentQuestion.questionItem.type;
            if (type==MessageDataConstants.CourseQuestionType.IdentifyChessmen ||
                type==MessageDataConstants.CourseQuestionType.RelativeValueOfChessmen)
            {
                prerequisiteCheck = true;
            }
            // For these two question types the input check is skipped, so partial answers are also
            // sent for checking.
            if(prerequisiteCheck || checkForErrors().Length == 0)
            {
                TryingCourseAnswerRequest request = new TryingCourseAnswerRequest();
                request.qID = currentQuestion.questionItem.qID;
                request.fileID = currentQuestion.questionItem.fileID;
                request.tryingAnswer = currentAnswerToValidate();
                // Nothing is sent when the subclass has no current answer.
                if(request.tryingAnswer != null)
                {                    
                    Messages.MessageHandler.Instance.SendMessage(request, false);
                }
            }
        }
    }

    /// <summary>
    /// An empty string means no error; any other text is shown in the error popup.
    /// </summary>
    protected virtual string checkForErrors()
    {
        return "";
    }

    protected virtual CourseAnswerVariation currentAnswerToValidate()
    {
        List<CourseAnswerVariation> list = collectAnswer();
        if(list!=null && list.Count > 0)
        {
            return list[0];
        }
        return null;
    }

    protected virtual List<CourseAnswerVariation> collectAnswer()
    {
        return null;
    }

    /// <summary>
    /// Turns the list holder off and on after delay seconds, then again after a second delay, so
    /// anything that reacts to enable and disable runs twice; does nothing without a listHolder.
    /// </summary>
    protected void InactivateAndActivate(float delay = 0.01f)
    {
        if (listHolder != null)
        {
            Scene0Controller.Instance.CallAfterDelay(delay, delegate {
                listHolder.gameObject.SetActive(false);
                listHolder.gameObject.SetActive(true);

                Scene0Controller.Instance.CallAfterDelay(delay, delegate {
                    listHolder.gameObject.SetActive(false);
                    listHolder.gameObject.SetActive(true);
                });
            });
        }
    }


    /// <summary>
    /// These hooks are empty here and called from outside; PuzzleAnswerWindow and
    /// MarkOnTheBoardAnswerWindow override the ones they need.
    /// </summary>
    public virtual void RecordMove(List<string[]> moveList)
    {

    }

    public virtual void AutoCallRemoveLastMove()
    {

    }

    public virtual void AutoStopMovePlay()
    {

    }

    public virtual void OnSelectedSquareChange(Square square)
    {

    }

    public virtual void OnTryingCourseAnswerResponse(bool isValid)
    {
        
    }
}
