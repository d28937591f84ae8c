/*
 * Text panel that shows the first answer's moveNames as theory text. When that answer's isValid is
 * false, it hides the board and grows to nearly full screen, with the question title as its
 * header. In every case, the text area is pushed below the header once the header's height is
 * measured.
 */
using Messages;
using CommonLib;
using UnityEngine;
using UnityEngine.UI;
using TMPro;


public class TheoryAnswerWindow : CourseBaseAnswerWindow
{
    [SerializeField]
    private Text headerText;
    [SerializeField]
    private TextMeshProUGUI theoryText;
    [SerializeField]
    private RectTransform textHolderTransform;

    public override void SetCourseQuestion(CourseQuestion question)
    {
        base.SetCourseQuestion(question);
        headerText.text = "";
        Board.Instance.HideTimeElapsed();
        
        theoryText.text = question.answerList[0].moveNames;
        setWindowSize();
    }

    protected override void setWindowSize()
    {
        base.setWindowSize();
        if (!currentQuestion.answerList[0].isValid)
        {
            Board.Instance.gameObject.SetActive(false);
            GameTableController.Instance.SetSingleFullScreenBG();
            // Width is 80% of the screen in landscape and 95% in portrait; height is 90%.
            float wd = GameConstants.TOTAL_SCREEN_WIDTH * (GlobalData.Instance.IsLandscape ? 0.8f : 0.95f);
            float hg = GameConstants.TOTAL_SCREEN_HEIGHT * 0.9f;

            ((RectTransform)transform).sizeDelta = new Vector2(wd, hg);
            float y = GlobalData.Instance.IsLandscape ? 0 : GameConstants.BOTTOM_END + hg * 0.52f;
            transform.localPosition = new Vector3(0, y, 0);
            headerText.text = currentQuestion.title;
        }
        Scene0Controller.Instance.CallAfterDelay(0.1f, delegate ()
        {
            int offset = 0;
            if(headerText.text.Length > 0)
            {
                // Example: a preferred height of 42.7 gives (int)42.7 + 10 = 52, so the text
                // holder's top edge moves down 52 units; with no header it stays at 0.
                offset = (int)headerText.preferredHeight + 10;
            }

            textHolderTransform.offsetMax = new Vector2(textHolderTransform.offsetMax.x, -offset);
        });
    }
}
