using Messages;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lets the author pick Yes or No with two mutually exclusive marks, stored as "Y" or "N".
/// checkForErrors requires a selection and, while the answer is valid, compares it with the first
/// stored answer marked valid.
/// </summary>
public class YesNoAnswerWindow : CourseBaseAnswerWindow
{
    [SerializeField]
    private GameObject noRightMark;

    [SerializeField]
    private GameObject yesRightMark;

    private void Awake()
    {
        noRightMark.SetActive(false);
        yesRightMark.SetActive(false);
    }

    public void OnOptionSelect(bool yesClick)
    {
        AudioObject.Instance.PlayButtonClick();
        yesRightMark.SetActive(yesClick);
        noRightMark.SetActive(!yesClick);

        validateAnswerInput();
    }

    protected override string checkForErrors()
    {
        if (!yesRightMark.activeSelf && !noRightMark.activeSelf)
        {
            return "Please select an Answer.";
        }
        else
        {
            if (isValidAnswer)
            {
                foreach (var answer in currentQuestion.answerList)
                {
                    if (answer.isValid)
                    {
                        // Any stored value other than "Y" counts as No, and only the first valid
                        // stored answer is checked.
                        if ((answer.moveNames.Equals("Y") && noRightMark.activeSelf) || (!answer.moveNames.Equals("Y") && yesRightMark.activeSelf))
                        {
                            isValidAnswer = false;
                        }
                        break;
                    }
                }
            }
        }


        return "";
    }

    protected override List<Messages.CourseAnswerVariation> collectAnswer()
    {
        return new List<Messages.CourseAnswerVariation>() { new Messages.CourseAnswerVariation() { moveNames = yesRightMark.activeSelf ? "Y" : "N" } };
    }
}
