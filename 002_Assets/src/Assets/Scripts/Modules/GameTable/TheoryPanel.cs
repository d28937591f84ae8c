/*
 * Shows one course question's theory, with previous and next buttons whose visibility and actions
 * come from the callbacks given to SetData. A null callback hides its button, so the caller
 * decides whether navigation is possible at each end of the list.
 */
using CommonLib;
using Messages;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Theory of a course question in the team chat panel (TeamGameChat.SetCourseTheoryView), with the previous and
/// next question buttons.
/// </summary>
public class TheoryPanel : MonoBehaviour
{
    [SerializeField]
    private Text headerText;
    [SerializeField]
    private TextMeshProUGUI theoryText;
    [SerializeField]
    private GameObject prevButton;
    [SerializeField]
    private GameObject nextButton;

    private CommonUtils.GenericCallback prevClickCallback;
    private CommonUtils.GenericCallback nextClickCallback;

    public void SetData(CourseQuestion courseQuestion, CommonUtils.GenericCallback prevClickCallback, CommonUtils.GenericCallback nextClickCallback)
    {
        this.prevClickCallback = prevClickCallback;
        this.nextClickCallback = nextClickCallback;

        headerText.text = courseQuestion.title;
        // The theory is read from the first answer's moveNames, so answerList must hold at least
        // one entry.
        theoryText.text = courseQuestion.answerList[0].moveNames;
        prevButton.SetActive(prevClickCallback != null);
        nextButton.SetActive(nextClickCallback != null);
    }

    public void OnPrevClick()
    {
        AudioObject.Instance.PlayButtonClick();
        // The null-conditional call leaves a click harmless when no callback has been set.
        prevClickCallback?.Invoke();
    }

    public void OnNextClick()
    {
        AudioObject.Instance.PlayButtonClick();
        nextClickCallback?.Invoke();
    }
}
