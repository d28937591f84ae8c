/*
 * Drives a course-question editor panel: it picks a question type and difficulty, swaps in the
 * matching question sub-window, sizes and slides the panel, and sends the finished question to the
 * server. Awake reads the stored ABFeatures lists and builds the first sub-window, and every type
 * change goes through onQuestionTypeChanged, which replaces questionWindow and re-lays out the
 * panels. Board moves and square selections are forwarded to the active sub-window. On save, the
 * title and the sub-window's inputs are checked, then generateQuestion fills currentQuestion and
 * the question is sent as an edit or an append. The append response decides whether the editor is
 * reset for another question.
 */
using CommonLib;
using DG.Tweening;
using Messages;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CourseQuestionCreationWindow : MonoBehaviour
{
    [SerializeField] TextMeshProUGUI actualQTypeText;
    [SerializeField] TextMeshProUGUI shadowQTypeText;
    [SerializeField] PuzzleDescriptionDisplayHolder hintInput;
    [SerializeField] GameObject explanationRightMark;
    [SerializeField] GameObject explanationOption;
    [SerializeField] GameObject historyButton;

    [SerializeField] RectTransform topPanel;
    [SerializeField] RectTransform middlePanel;
    [SerializeField] RectTransform bottomPanel;
    [SerializeField] Transform listHolder;

    [SerializeField] Text saveButtonText;

    public string QuestionType { get; private set; }
    public string QuestionDifficulty { get; private set; }

    BaseQuestionWindow questionWindow;
    /// <summary>
    /// Null means a new question. Non-null means an existing question is being edited, or a
    /// generated question is awaiting its append response.
    /// </summary>
    PGNLinkData currentQuestion;
    /// <summary>
    /// Target file for appends, set through SavingInAFile; it also feeds CurrentFileID and the
    /// success message.
    /// </summary>
    FileStructureNode savingFile;

    /// <summary>
    /// Remembered so that SetPanelSize overloads without a state argument keep the last
    /// bottom-panel layout.
    /// </summary>
    BottomPanelState currentBottomPanelState = BottomPanelState.ShowBottomPanelWithExplanation;

    void Awake()
    {
        ABFeatures abFeatures = GlobalData.Instance.GetStoredSocketMessage<ABFeatures>();

        hintInput.Editable = true;
        // Defaults to the second entry of the difficulty list, so that list must hold at least two
        // items.
        QuestionDifficulty = abFeatures.puzzleDifficultyLevel[1];
        // QuestionType is still null here, so the equality check in onQuestionTypeChanged fails
        // and a Theory sub-window is always created; the forwarding methods below rely on
        // questionWindow being non-null.
        onQuestionTypeChanged(abFeatures.courseQuestionType[0], MessageDataConstants.CourseQuestionType.Theory);

        transform.localPosition = GameTableController.Instance.BottomBG.localPosition;
        // Zero height makes the layout fall back to the bottom background's height minus 20.
        SetPanelSize(0f);
        setQTypeText();
        saveButtonText.text = GameTableController.Instance.IsOnlineCoaching ? "Assign Task" : "Save Question";
        historyButton.SetActive(GameTableController.Instance.IsOnlineCoaching);
    }

    public void SetPanelSize(bool fullScreen)
    {
        if(!fullScreen)
        {
            if(GlobalData.Instance.IsLandscape)
            {
                SetPanelSize(0f);
            }
            else
            {
                // The height is the full screen height minus 75 when the board allows free
                // movement, or plus 75 when it does not, less the top background's height.
                float height = GameConstants.TOTAL_SCREEN_HEIGHT - (Board.Instance.FreeMovement ? 75 : -75) - GameTableController.Instance.TopBG.sizeDelta.y;
                SetPanelSize(height);
            }
        }
        else
        {
            // In landscape a full-screen request changes nothing.
            if (!GlobalData.Instance.IsLandscape)
                SetPanelSize((GameConstants.TOTAL_SCREEN_HEIGHT - 100));
        }
    }

    public void SetPanelSize(bool fullScreen, BottomPanelState panelState)
    {
        if(!GlobalData.Instance.IsLandscape)
        {
            float height;
            if (fullScreen)
            {
                height = GameConstants.TOTAL_SCREEN_HEIGHT - 100;
            }
            else
            {
                height = GameConstants.TOTAL_SCREEN_HEIGHT - (Board.Instance.FreeMovement ? 75 : -75) - GameTableController.Instance.TopBG.sizeDelta.y;
            }

            SetPanelSize(height, topPanel.gameObject.activeSelf, panelState);
        }
        else
        {
            // Landscape keeps the current height and only applies the new bottom-panel state.
            SetPanelSize(panelState);
        }
    }

    public void SetPanelSize(float height = 0)
    {
        SetPanelSize(height, topPanel.gameObject.activeSelf, currentBottomPanelState);
    }

    public void SetPanelSize(BottomPanelState panelState)
    {
        SetPanelSize(GetComponent<RectTransform>().sizeDelta.y, topPanel.gameObject.activeSelf, panelState);
    }

    /// <summary>
    /// Central layout step that every other SetPanelSize overload reaches.
    /// </summary>
    public void SetPanelSize(float height, bool showTopPanel, BottomPanelState panelState)
    {
        currentBottomPanelState = panelState;

        RectTransform bgTransform = GameTableController.Instance.BottomBG;
        // The width is 20 narrower than the bottom background. A non-positive height falls back to
        // the background height minus 20.
        Vector2 size = new Vector2(bgTransform.sizeDelta.x - 20, height > 0 ? height : bgTransform.sizeDelta.y - 20);
        Vector2 position = bgTransform.localPosition;
        position.x = transform.localPosition.x;

        if (!GlobalData.Instance.IsLandscape)
        {
            // Anchors the panel so its lower edge sits 10 units above BOTTOM_END. Portrait also
            // gives back the 20 units of width, so the panel spans the full background width.
            position.y = GameConstants.BOTTOM_END + size.y * 0.5f + 10;
            size.x += 20;
        }
        
        ViewUtils.SetSize(transform, size);
        transform.localPosition = position;

        topPanel.gameObject.SetActive(showTopPanel);
        middlePanel.gameObject.SetActive(true);
        // Relies on the enum order: both DontShowExplanation and ShowBottomPanelWithExplanation
        // rank above HideBottomPanel and so show the bottom panel.
        bottomPanel.gameObject.SetActive(currentBottomPanelState > BottomPanelState.HideBottomPanel);
        explanationOption.SetActive(false);
        

        float topHeight = showTopPanel ? topPanel.rect.height : 0;
        // Only the WithExplanation state reserves the bottom panel's height for the middle panel.
        float bottomHeight = currentBottomPanelState == BottomPanelState.ShowBottomPanelWithExplanation ? bottomPanel.rect.height : 0;

        Vector2 mySize = GetComponent<RectTransform>().sizeDelta;
        ViewUtils.SetHeight(middlePanel, mySize.y - topHeight - bottomHeight);
        // The middle panel fills the remaining space and is shifted to centre it there. For
        // example, with a height of 1000, a top of 100 and a bottom of 200, the middle panel is
        // 700 high and offset up by 50.
        ViewUtils.SetPosition(middlePanel.transform, 0, (bottomHeight - topHeight) * 0.5f);
    }

    public void ShowPanel(bool show, bool animate)
    {
        // When hidden, the panel moves to x = TOTAL_SCREEN_WIDTH. When shown, it returns to the
        // bottom background's x.
        float position = show ? GameTableController.Instance.BottomBG.localPosition.x : GameConstants.TOTAL_SCREEN_WIDTH;
        if (animate)
        {
            transform.DOLocalMoveX(position, 0.2f);
        }
        else
        {
            ViewUtils.SetXPos(transform, position);
        }
    }

    public void SavingInAFile(FileStructureNode savingFile)
    {
        this.savingFile = savingFile;
    }

    public void LoadQuestionData(PGNLinkData questionData, bool setupBoard = true)
    {
        currentQuestion = questionData;
        if(currentQuestion != null)
        {
            ABFeatures abFeatures = GlobalData.Instance.GetStoredSocketMessage<ABFeatures>();
            
            Board.Instance.DescriptionInput = currentQuestion.QuestionTitle;
            hintInput.Description = currentQuestion.QuestionHint;
            // Stored difficulty is 1-based, so it is shifted down to index the difficulty list;
            // the enum value of QuestionType indexes the type-name list directly.
            QuestionDifficulty = abFeatures.puzzleDifficultyLevel[(currentQuestion.QuestionDifficulty - 1)];
            onQuestionTypeChanged(abFeatures.courseQuestionType[(int)currentQuestion.QuestionType], currentQuestion.QuestionType);
            // The sub-window is filled 0.2 seconds later, after onQuestionTypeChanged has created
            // it. The lambda reads currentQuestion when it runs, not when it is scheduled.
            Scene0Controller.Instance.CallAfterDelay(0.2f, () => questionWindow.LoadQuestionData(currentQuestion, setupBoard));

            setQTypeText();
        }
    }

    public void OnQuestionTypeClick(bool playSound)
    {
        if (playSound)
            AudioObject.Instance.PlayButtonClick();

        CourseQuestionTypePopup questionTypePopup = PrefabHandler.Instance.getSingleTonPrefabs<CourseQuestionTypePopup>(PopupLayer.Instance.Layer2);
        // The callback applies the difficulty before the type so that the label refreshed in
        // onQuestionTypeChanged shows both new values.
        questionTypePopup.SetSelected(QuestionType, QuestionDifficulty, () =>
        {
            QuestionDifficulty = questionTypePopup.SelectedDifficulty;
            onQuestionTypeChanged(questionTypePopup.SelectedQuestionName, questionTypePopup.SelectedQuestionType);
        });
        questionTypePopup.showPopup();
    }

    void onQuestionTypeChanged(string questionTypeText, MessageDataConstants.CourseQuestionType questionType)
    {
        // Types are compared by display name. If the name is unchanged, only the label is
        // refreshed (the difficulty may have changed) and the existing sub-window and its inputs
        // are kept.
        if (questionTypeText.Equals(QuestionType))
        {
            setQTypeText();
            return;
        }

        QuestionType = questionTypeText;
        setQTypeText();

        // The old sub-window is kept until the new one is fully set up, then destroyed.
        GameObject previousQuestion = null;
        if (questionWindow != null)
            previousQuestion = questionWindow.gameObject;

        switch (questionType)
        {
            case MessageDataConstants.CourseQuestionType.Theory:
                questionWindow = PrefabHandler.Instance.getNewPrefab<TheoryQuestionWindow>(listHolder);
                break;

            case MessageDataConstants.CourseQuestionType.Video:
                questionWindow = PrefabHandler.Instance.getNewPrefab<VideoQuestionWindow>(listHolder);
                break;

            case MessageDataConstants.CourseQuestionType.YesNo:
                questionWindow = PrefabHandler.Instance.getNewPrefab<YesNoQuestionWindow>(listHolder);
                break;

            case MessageDataConstants.CourseQuestionType.MultipleChoice:
                questionWindow = PrefabHandler.Instance.getNewPrefab<MultipleChoiceQuestionWindow>(listHolder);
                break;

            case MessageDataConstants.CourseQuestionType.WriteNotation:
                questionWindow = PrefabHandler.Instance.getNewPrefab<WriteBoardNotationWindow>(listHolder);
                break;

            case MessageDataConstants.CourseQuestionType.MarkOnBoard:
                questionWindow = PrefabHandler.Instance.getNewPrefab<MarkOnTheBoardWindow>(listHolder);
                break;

            case MessageDataConstants.CourseQuestionType.IdentifyChessmen:
                questionWindow = PrefabHandler.Instance.getNewPrefab<IdentifyChessmenWindow>(listHolder);
                break;

            case MessageDataConstants.CourseQuestionType.RelativeValueOfChessmen:
                questionWindow = PrefabHandler.Instance.getNewPrefab<RelativeValueQuestionWindow>(listHolder);
                break;

            // These three types share one window class; the QuestionType assigned below is what
            // tells them apart.
            case MessageDataConstants.CourseQuestionType.MoveSingleSide:
            case MessageDataConstants.CourseQuestionType.IdentifyBoardAfterMoves:
            case MessageDataConstants.CourseQuestionType.Puzzle:
                questionWindow = PrefabHandler.Instance.getNewPrefab<PuzzleQuestionWindow>(listHolder);
                break;

            case MessageDataConstants.CourseQuestionType.Analysis:
                questionWindow = PrefabHandler.Instance.getNewPrefab<YesNoQuestionWindow>(listHolder);
                break;
            default:
                questionWindow = PrefabHandler.Instance.getNewPrefab<YesNoQuestionWindow>(listHolder);
                break;
        }
        // The back-reference and the type must be set before SetBoard, and they stay on the window
        // for validation and saving.
        questionWindow.CourseQuestionCreationWindow = this;
        questionWindow.QuestionType = questionType;
        questionWindow.SetBoard();
        questionWindow.gameObject.SetActive(true);

        if (previousQuestion != null)
        {
            Destroy(previousQuestion);
        }

        // The current bottom-panel visibility is kept, except that Theory always shows the bottom
        // panel without its explanation space. IdentifyChessmen alone requests full-screen height.
        BottomPanelState panelState = bottomPanel.gameObject.activeSelf ? BottomPanelState.ShowBottomPanelWithExplanation : BottomPanelState.HideBottomPanel;
        panelState = questionType == MessageDataConstants.CourseQuestionType.Theory ? BottomPanelState.DontShowExplanation : panelState;
        SetPanelSize(questionType == MessageDataConstants.CourseQuestionType.IdentifyChessmen, panelState);
    }

    public void RecordMove(List<string[]> moveList)
    {
        questionWindow.RecordMove(moveList);
    }

    public void AutoStopMovePlay()
    {
        questionWindow.AutoStopMovePlay();
    }

    public void OnSelectedSquareChange(Square square)
    {
        questionWindow.OnSelectedSquareChange(square);
    }

    public void OnSaveClicked()
    {
        AudioObject.Instance.PlayButtonClick();

        string message = "";

        // IdentifyChessmen needs no typed title because generateQuestion supplies a fixed one. Any
        // other type needs a non-empty board description.
        if (questionWindow.QuestionType != MessageDataConstants.CourseQuestionType.IdentifyChessmen && Board.Instance.DescriptionInput.Length <= 0)
        {
            message = "Please enter the Question Title.";
        }
        else
        {
            message = questionWindow.ValidateInputs();
        }

        // An empty message means every check passed.
        if (message.Length > 0)
        {
            InformationPopup infoPopup = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup>(PopupLayer.Instance.Layer2);
            infoPopup.SetMessage("Error", message);
            infoPopup.showPopup();
        }
        else
        {
            // In online coaching, a valid question triggers no request from this method.
            if (!GameTableController.Instance.IsOnlineCoaching)
            {
                if (currentQuestion != null)
                {
                    UpdateQuestion();
                }
                else if (savingFile != null)
                {
                    AppendCourseQuestion(savingFile.fileID);
                }
                else
                {
                    // With no question being edited and no target file chosen, the method only
                    // requests the user's course-question DB structure.
                    BaseController.Instance.RequestMyDBStructure(MessageDataConstants.DBFileType.CourseQuestion);
                }
            }
        }
    }
    public void OnHistoryClicked()
    {
        AudioObject.Instance.PlayButtonClick();
    }

    public void UpdateQuestion()
    {
        // Rewrites the edited question in place, so the request carries the same object, including
        // its existing FileID.
        generateQuestion(currentQuestion);

        EditCourseQuestionRequest request = new EditCourseQuestionRequest();
        request.courseQuestion = currentQuestion.GetCoachCourseQuestion();
        MessageHandler.Instance.SendMessage(request);
    }

    public void AppendCourseQuestion(long fileID)
    {
        // Passing no argument replaces currentQuestion with a fresh PGNLinkData.
        generateQuestion();

        List<CoachCourseQuestion> questions = getQuestionList();
        AppendCourseQuestionRequest request = new AppendCourseQuestionRequest();
        request.fileID = fileID;
        request.courseQuestionList = questions;
        // The whole question list goes in one message, so it is flagged as the last.
        request.isLastMessage = true;
        MessageHandler.Instance.SendMessage(request);
    }

    void generateQuestion(PGNLinkData questionData = null)
    {
        ABFeatures abFeatures = GlobalData.Instance.GetStoredSocketMessage<ABFeatures>();

        if (questionData == null)
        {
            currentQuestion = new PGNLinkData();
        }
        else
        {
            currentQuestion = questionData;
            // Answers are cleared before AddPGNData so that an edit does not add them on top of
            // the previously saved set.
            currentQuestion.CourseAnswers.Clear();
        }

        if(questionWindow.QuestionType == MessageDataConstants.CourseQuestionType.IdentifyChessmen)
            currentQuestion.QuestionTitle = "Identify the Chessman, it's value and the notation.";
        else
            currentQuestion.QuestionTitle = Board.Instance.DescriptionInput;

        currentQuestion.QuestionHint = hintInput.Description;
        // Stored as a 1-based index. If the name is missing from the list, IndexOf returns -1 and
        // the stored value becomes 0.
        currentQuestion.QuestionDifficulty = abFeatures.puzzleDifficultyLevel.IndexOf(QuestionDifficulty) + 1;
        currentQuestion.QuestionType = questionWindow.QuestionType;

        questionWindow.AddPGNData(currentQuestion);
    }

    List<CoachCourseQuestion> getQuestionList()
    {
        List<CoachCourseQuestion> courseQuestions = new List<CoachCourseQuestion>();
        courseQuestions.Add(currentQuestion.GetCoachCourseQuestion());

        // IdentifyChessmen uploads six questions: the main one plus five more. Each copies the
        // title, difficulty, type and hint, and takes its own data from another AddPGNData call on
        // the sub-window.
        if (currentQuestion.QuestionType == MessageDataConstants.CourseQuestionType.IdentifyChessmen)
        {
            for(int i = 0; i < 5; i++)
            {
                PGNLinkData pgnQuestion = new PGNLinkData();
                pgnQuestion.QuestionTitle = currentQuestion.QuestionTitle;
                pgnQuestion.QuestionDifficulty = currentQuestion.QuestionDifficulty;
                pgnQuestion.QuestionType = currentQuestion.QuestionType;
                pgnQuestion.QuestionHint = currentQuestion.QuestionHint;
                questionWindow.AddPGNData(pgnQuestion);
                courseQuestions.Add(pgnQuestion.GetCoachCourseQuestion());
            }
        }

        return courseQuestions;
    }

    public void OnAppendCourseQuestionResponse(AppendCourseQuestionResponse response)
    {
        // Any open course list popup is closed first, whatever the outcome.
        if (PrefabHandler.Instance.IsOpen<CourseListPopup>())
        {
            PrefabHandler.Instance.getSingleTonPrefabs<CourseListPopup>().hidePopup();
        }
        if (response.success)
        {
            string title = "Question Uploaded Successfully.";
            if (savingFile != null)
            {
                title = "Question Successfully Uploaded to\n'" + savingFile.nodeName + "'.";
            }
            ConfirmationPopup confirmationPopup = PrefabHandler.Instance.getSingleTonPrefabs<ConfirmationPopup>(PopupLayer.Instance.Layer2);
            confirmationPopup.SetMessage("Success", title);
            confirmationPopup.SetYesNoButtonText("Add Another Question", "Go Back", 35);
            // The success popup can be dismissed only through its two buttons.
            confirmationPopup.CloseWithBackButton = false;
            confirmationPopup.CloseWithOutsideClick = false;
            confirmationPopup.ShowCloseButton = false;
            confirmationPopup.SetCallback(() => {
                AudioObject.Instance.PlayButtonClick();
                // Clearing before reopening the type popup gives the user an empty form for the
                // next question; the sound is skipped because the button click already played one.
                clearQuestion();
                OnQuestionTypeClick(false);
                confirmationPopup.hidePopup();

            }, () => {
                BaseController.Instance.OnBackButtonClicked();
                confirmationPopup.hidePopup();
            });
            confirmationPopup.showPopup();
        }
        else
        {
            InformationPopup infoPopup = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup>(PopupLayer.Instance.Layer2);
            infoPopup.SetMessage("Failure", "Data is not saved due to some technical issue. Please try after sometime. If the error still persists, write us to support@helpdesk.example");
            infoPopup.showPopup();
            // Dropping the generated question means the next save appends again rather than being
            // sent as an edit of a question that was never stored.
            currentQuestion = null;
        }
    }

    void setQTypeText()
    {
        // Both labels receive the same string, in the form "<type> with <difficulty> Difficulty".
        actualQTypeText.text = shadowQTypeText.text = QuestionType + " with " + QuestionDifficulty + " Difficulty";
    }

    /// <summary>
    /// Resolution order: the current question's FileID, then the target file's ID, else -1 when
    /// neither exists.
    /// </summary>
    public long CurrentFileID
    {
        get
        {
            if (currentQuestion == null)
            {
                if (savingFile == null)
                {
                    return -1;
                }

                return savingFile.fileID;
            }

            return currentQuestion.FileID;
        }
    }

    /// <summary>
    /// QuestionType and QuestionDifficulty are left as they are. Choosing the same type again
    /// therefore keeps the existing sub-window, whose own inputs were cleared here.
    /// </summary>
    void clearQuestion()
    {
        Board.Instance.DescriptionInput = "";
        hintInput.Description = "";
        actualQTypeText.text = "";
        shadowQTypeText.text = "";

        questionWindow.ClearQuestion();
        currentQuestion = null;
    }

    /// <summary>
    /// The order is significant: SetPanelSize compares states with &gt; HideBottomPanel.
    /// </summary>
    public enum BottomPanelState { HideBottomPanel, DontShowExplanation, ShowBottomPanelWithExplanation }
}
