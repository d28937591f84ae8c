/*
 * Shows one course question on the dashboard: its title, the starting board, the accepted answers
 * as move suggestions, and for some question types a piece pair or a video thumbnail. SetData
 * clears the view, stores the question and builds the content from the question type.
 * SetDashboardView reads the stored question, then sizes the view and chooses which parts are
 * shown. clearAll undoes the position and enabled changes made for Video and None questions, so a
 * view can be reused for another question.
 */
using System.Collections.Generic;

using UnityEngine;
using TMPro;
using UnityEngine.UI;

using CommonLib;
using Messages;
using YoutubeExplode;

public class DashboardQuestionView : MonoBehaviour
{
    [SerializeField]
    private TextMeshProUGUI questionText;
    [SerializeField]
    private Image questionBoard;
    [SerializeField]
    private List<Image> questionPawnList;
    [SerializeField]
    private List<Image> questionMarkSquareList;
    [SerializeField]
    private List<MoveSuggestion> givenAnswers;
    [SerializeField]
    private GameObject answersHolder;
    [SerializeField]
    private GameObject identifyChessmen;
    [SerializeField]
    private Image whiteIdentifyPiece, blackIdentifyPiece;
    [SerializeField]
    private Image videoThumbnail;
    /// <summary>
    /// Set by SetData; SetDashboardView reads it, so it must run after SetData.
    /// </summary>
    private CourseQuestion question;
    private MessageDataConstants.CourseQuestionType questionType = MessageDataConstants.CourseQuestionType.None;

    public void SetData(DashboardQuestion question, bool isWhiteToPlay)
    {
        gameObject.SetActive(true);
        clearAll();

        this.question = question.question;
        questionText.text = this.question.title;
        setQuestionView(isWhiteToPlay);
    }
    private void setQuestionView(bool isWhiteToPlay)
    {
        // The type is taken from the question's item and also decides how answers are filtered.
        questionType = (MessageDataConstants.CourseQuestionType)question.questionItem.type;
        List<CourseAnswerVariation> filteredAnswer = new List<CourseAnswerVariation>();
        foreach (CourseAnswerVariation courseAnswerVariation in question.answerList)
        {
            // An answer is kept when it is valid, when the type is Puzzle or MoveSingleSide (every
            // answer kept), or when the type is IdentifyBoardAfterMoves and its moveNames has no
            // slash.
            bool checkIdentifyBoard = questionType == MessageDataConstants.CourseQuestionType.IdentifyBoardAfterMoves &&
                (courseAnswerVariation.isValid || !courseAnswerVariation.moveNames.Contains("/"));
            bool prepuzzleOrLearnSingleSide = questionType == MessageDataConstants.CourseQuestionType.Puzzle ||
                                questionType == MessageDataConstants.CourseQuestionType.MoveSingleSide ||
                                courseAnswerVariation.isValid;
                
            if (checkIdentifyBoard || prepuzzleOrLearnSingleSide)
                filteredAnswer.Add(courseAnswerVariation);
        }
        // Runs before the type branches; for None and Video it returns at once.
        setMoveSuggestion(givenAnswers, filteredAnswer, isWhiteToPlay, questionType);

        // The board is prepared for every type, even where it is later hidden.
        ViewUtils.PrepareBoard(questionPawnList, question.fen, questionMarkSquareList, question.courseSelectedSquare, true, null);
        if (questionType == MessageDataConstants.CourseQuestionType.IdentifyChessmen)
        {
            // IdentifyChessmen reads its notation from the first answer, so the answer list must
            // not be empty for this type; Video and None also read the first answer.
            string notation = question.answerList[0].moveNotations;
            identifyChessmen.SetActive(true);
            ViewUtils.SetIdentifyChessmenView(notation, whiteIdentifyPiece, blackIdentifyPiece);
        }
        else if(questionType == MessageDataConstants.CourseQuestionType.Video)
        {
            // For Video, the first answer's moveNames holds the video reference, which
            // TryParseVideoId turns into an id.
            var videoId = question.answerList[0].moveNames;
            string videoID;
            YoutubeClient.TryParseVideoId(videoId, out videoID);
            
            // The board's Image is disabled but its object stays; clearAll re-enables it and
            // restores its X position.
            questionBoard.enabled = false;
            ViewUtils.SetXPos(questionBoard.transform, 0);
            // The download runs as a coroutine on BaseController, so it keeps going even if this
            // view is deactivated before it finishes.
            BaseController.Instance.StartCoroutine(ImageHandler.Instance
                .DownloadImage(@"https://img.youtube.com/vi/" + videoID + "/default.jpg",
                sprite =>
                {
                    Vector2 spriteSize = new Vector2(sprite.rect.width, sprite.rect.height);
                    float aspectRation = spriteSize.x / spriteSize.y;

                    // The thumbnail is scaled to the board's height, keeping its aspect ratio.
                    // Example: a 120 by 90 sprite with a board height of 300 gives a ratio of
                    // about 1.33 and a size of 400 by 300.
                    spriteSize.y = questionBoard.rectTransform.sizeDelta.y;
                    spriteSize.x = spriteSize.y * aspectRation;

                    videoThumbnail.sprite = sprite;
                    videoThumbnail.gameObject.SetActive(true);
                    videoThumbnail.rectTransform.sizeDelta = spriteSize;
                }));
        }
        else if(questionType == MessageDataConstants.CourseQuestionType.None)//LERoom Content
        {
            // None questions have no answers. The board is shown only when the first answer is
            // valid: the text bottom offset grows to 190 to leave room for it, or shrinks to 10
            // without it.
            answersHolder.SetActive(false);
    
            ViewUtils.SetXPos(questionBoard.transform, 0);
            if (question.answerList[0].isValid)
            {
                questionBoard.gameObject.SetActive(true);
                questionText.rectTransform.offsetMin = new Vector2(questionText.rectTransform.offsetMin.x, 190);
            }
            else
            {
                questionBoard.gameObject.SetActive(false);
                questionText.rectTransform.offsetMin = new Vector2(questionText.rectTransform.offsetMin.x, 10);
            }
        }
    }

    //using T thinking that some questions may add suggestions with different types
    private void setMoveSuggestion<T>(List<MoveSuggestion> variationViews, List<T> variationData,
        bool isWhiteMove, MessageDataConstants.CourseQuestionType questionType) where T : BasePuzzleVariation
    {
        // Same pooling as in the answer view: fills existing views, clones the first view for
        // extra entries and hides the rest. The first view must exist whenever cloning is needed.
        if (questionType == MessageDataConstants.CourseQuestionType.None ||
            questionType == MessageDataConstants.CourseQuestionType.Video)
            return;

        int dataCount = variationData.Count;
        int viewCount = variationViews.Count;
        int availableCount = dataCount < viewCount ? dataCount : viewCount;

        for (int i = 0; i < availableCount; i++)
        {
            variationViews[i].gameObject.SetActive(true);
            variationViews[i].SetVariationData(variationData[i], isWhiteMove, false, questionType, 10);
        }

        for (int i = viewCount; i < dataCount; i++)//more views needed
        {
            MoveSuggestion newMoveSuggestion = Instantiate(variationViews[0]);
            newMoveSuggestion.transform.SetParent(variationViews[0].transform.parent, false);
            newMoveSuggestion.gameObject.SetActive(true);
            newMoveSuggestion.SetVariationData(variationData[i], isWhiteMove, false, questionType, 10);
            variationViews.Add(newMoveSuggestion);
        }

        for (int i = availableCount; i < viewCount; i++)
            variationViews[i].gameObject.SetActive(false);
    }

    /// <summary>
    /// Only the detailed view shows the board and answers. The size is set on each call, so the
    /// same view can switch between the detailed and compact layouts.
    /// </summary>
    public void SetDashboardView(CourseDashboardPopup.DashboardView view)
    {
        if(view == CourseDashboardPopup.DashboardView.FileDetailedDashboard)
        {
            ViewUtils.SetSize(transform, 450, 350);
            // Repeats the None layout from setQuestionView, since the compact branch may have
            // hidden the board.
            if (questionType == MessageDataConstants.CourseQuestionType.None)//LERoom Content
            {
                answersHolder.SetActive(false);
                if (question.answerList[0].isValid)
                {
                    questionBoard.gameObject.SetActive(true);
                    questionText.rectTransform.offsetMin = new Vector2(questionText.rectTransform.offsetMin.x, 190);
                }
                else
                {
                    questionBoard.gameObject.SetActive(false);
                    questionText.rectTransform.offsetMin = new Vector2(questionText.rectTransform.offsetMin.x, 10);
                }
            }
            else if (questionType == MessageDataConstants.CourseQuestionType.Video)
            {
                // Video shows the board object, whose Image stays disabled from setQuestionView,
                // but no answers.
                answersHolder.SetActive(false);
                questionBoard.gameObject.SetActive(true);
                questionText.rectTransform.offsetMin = new Vector2(questionText.rectTransform.offsetMin.x, 190);
            }
            else
            {
                answersHolder.SetActive(true);
                questionBoard.gameObject.SetActive(true);
                questionText.rectTransform.offsetMin = new Vector2(questionText.rectTransform.offsetMin.x, 190);
            }
        }
        else
        {
            // The compact layout keeps only the title, with the text extended down to the small
            // bottom offset.
            ViewUtils.SetSize(transform, 255, 270);
            questionBoard.gameObject.SetActive(false);
            answersHolder.SetActive(false);
            
            questionText.rectTransform.offsetMin = new Vector2(questionText.rectTransform.offsetMin.x, 10);
        }
    }

    /// <summary>
    /// Hides the board, pieces, marks, answers, piece pair and thumbnail. It also restores the
    /// board's enabled flag and its X position of -127, which Video and None questions change.
    /// </summary>
    private void clearAll()
    {
        questionText.text = "";
        questionBoard.gameObject.SetActive(false);
        questionBoard.enabled = true;
        ViewUtils.SetXPos(questionBoard.transform, -127);

        answersHolder.SetActive(false);
        foreach (Image image in questionPawnList)
            image.gameObject.SetActive(false);
        foreach (Image image in questionMarkSquareList)
            image.gameObject.SetActive(false);
        foreach (MoveSuggestion suggestion in givenAnswers)
            suggestion.gameObject.SetActive(false);
        identifyChessmen.SetActive(false);
        videoThumbnail.gameObject.SetActive(false);
    }
}
