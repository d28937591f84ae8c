/*
 * Multiple-choice panel: SetCourseQuestion builds one option row per answer by cloning the first
 * row, and the student selects one option. Any option's select callback clears all selections and
 * schedules a live check. On submit, the first selected option must equal the answer flagged
 * isValid.
 */
using System.Collections.Generic;
using Messages;
using CommonLib;
using UnityEngine;
using UnityEngine.UI;

public class MultipleChoiceAnswerWindow : CourseBaseAnswerWindow
{
    [SerializeField]
    private List<MultiChoiceAnswerOption> answerInput;
    // Use this for initialization
    void Awake()
    {
        // The first row exists in the scene; further rows are clones of it made by onAddClick.
        answerInput[0].OnAddNewOption(0);
        answerInput[0].SetCallback(onAddClick, null, deselectAllOptions);
    }

    public override void SetCourseQuestion(CourseQuestion question)
    {
        base.SetCourseQuestion(question);
        int n = question.answerList.Count;

        for (int i = 0; i < n; i++)
        {
            if (i > 0)
            {
                onAddClick();
            }
            answerInput[i].OptionValue = question.answerList[i].moveNames;
            // Only the last row shows its add button.
            answerInput[i].ActivateAddButton(i == (n - 1));
            // Moves the row to the end of its parent's children so the rows keep list order.
            answerInput[i].transform.SetSiblingIndex(answerInput.Count - 1);
       }
    }

    protected override string checkForErrors()
    {
        int n = answerInput.Count;
        for (int i = 0; i < n; i++)
        {
            if (answerInput[i].OptionSelected)
            {
                if(isValidAnswer)
                {
                    foreach(CourseAnswerVariation choice in currentQuestion.answerList)
                    {
                        // Only the first answer flagged isValid is compared; if none is flagged,
                        // the choice is accepted.
                        if(choice.isValid)
                        {
                            if (!choice.moveNames.Equals(answerInput[i].OptionValue))
                            {
                                isValidAnswer = false;                                
                            }
                            break;
                        }
                    }
                }
                return "";
            }
        }
        return "Please select the right answer.";
    }

    protected override List<CourseAnswerVariation> collectAnswer()
    {
     
        // Always returns one answer, with moveNames left unset when nothing is selected.
        CourseAnswerVariation answer = new CourseAnswerVariation();
        int n = answerInput.Count;
        for (int i = 0; i < n; i++)
        {
            if (answerInput[i].OptionSelected)
            {                
                answer.moveNames = answerInput[i].OptionValue;
                break;
            }
        }
        return new List<CourseAnswerVariation>() { answer };
	}

    void onAddClick()
    {
        MultiChoiceAnswerOption newOption = Instantiate(answerInput[0]);
        newOption.transform.SetParent(answerInput[0].transform.parent, false);
        newOption.SetCallback(onAddClick, null, deselectAllOptions);
        // The new row's index is the list count before the row is appended.
        newOption.OnAddNewOption(answerInput.Count);
        answerInput.Add(newOption);
    }

    void deselectAllOptions()
    {
        foreach(MultiChoiceAnswerOption option in answerInput)
        {
            option.OptionSelected = false;
        }

        // Validation reads the options 0.1 s later, not at the moment they are cleared.
        Scene0Controller.Instance.CallAfterDelay(0.1f, delegate
        {
            validateAnswerInput();
        });
    }
}
