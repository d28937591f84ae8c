/*
 * Edits a multiple-choice question as a list of option rows. The first row in the list serves as
 * the template that new rows are cloned from. Loading rebuilds rows from saved answers, and
 * validation needs every option filled and one marked. Saving turns each row into an answer whose
 * validity is its selected state. Add, delete and select events arrive through callbacks that each
 * row receives from this window.
 */
using CommonLib;
using Messages;
using System.Collections.Generic;
using UnityEngine;

public class MultipleChoiceQuestionWindow : BaseQuestionWindow
{
    [SerializeField] List<MultiChoiceAnswerOption> answerInput;

    void Awake()
    {
        answerInput[0].OnAddNewOption(0);
        answerInput[0].SetCallback(onAddClick, onDeleteClick, deselectAllOptions);
    }

    public override void LoadQuestionData(PGNLinkData questionData, bool setupBoard)
    {
        base.LoadQuestionData(questionData, setupBoard);

        // Row 0 already exists, so one row is added for each further answer. Only the last row
        // keeps its add button.
        int initialAnswers = questionData.CourseAnswers.Count;
        for(int i = 0;i < initialAnswers; i++)
        {
            if(i > 0)
                onAddClick();

            answerInput[i].OptionSelected = questionData.CourseAnswers[i].isValid;
            answerInput[i].OptionValue = questionData.CourseAnswers[i].moveNames;
            answerInput[i].ActivateAddButton(i == (initialAnswers - 1));
        }
    }

    public override string ValidateInputs()
    {
        int length = answerInput.Count;
        for (int i = 0; i < length; i++)
        {
            if(answerInput[i].OptionValue.Length == 0)
            {
                return "Please input an option for '" + answerInput[i].OptionName + "'.";
            }
        }

        // Text is checked for every row before selection is checked, so an empty option is
        // reported even when an answer is marked.
        for (int i = 0; i < length; i++)
        {
            if (answerInput[i].OptionSelected)
            {
                return "";
            }
        }

        return "Please select the right answer.";
    }

    public override void AddPGNData(PGNLinkData pgnData)
    {
        base.AddPGNData(pgnData);
        List<BasePuzzleVariation> pgnAnswers = new List<BasePuzzleVariation>();
        int length = answerInput.Count;
        for (int i = 0; i < length; i++)
        {
            CourseAnswerVariation answer = new CourseAnswerVariation
            {
                moveNames = answerInput[i].OptionValue,
                variationName = answerInput[i].OptionName,
                isValid = answerInput[i].OptionSelected
            };
            pgnAnswers.Add(answer);
        }
        pgnData.SetCourseAnswers(pgnAnswers);
    }

    void onAddClick()
    {
        // Cloning copies the row's current text and selection, so OnAddNewOption resets them.
        // Passing Count before the Add numbers the new row last.
        MultiChoiceAnswerOption newOption = Instantiate(answerInput[0]);
        newOption.transform.SetParent(answerInput[0].transform.parent, false);
        newOption.SetCallback(onAddClick, onDeleteClick, deselectAllOptions);
        newOption.OnAddNewOption(answerInput.Count);

        answerInput.Add(newOption);
    }

    void onDeleteClick(object deleteObject)
    {
        int length = answerInput.Count;
        MultiChoiceAnswerOption option = (MultiChoiceAnswerOption)deleteObject;
        for (int i = 0; i < length; i++)
        {
            // After a removal, i and length step back so the next row, which shifted into slot i,
            // is not skipped. Every remaining row is renumbered: deleting the middle of three rows
            // makes the third "Option 2 - ".
            if (answerInput[i].Equals(option))
            {
                Destroy(answerInput[i].gameObject);
                answerInput.RemoveAt(i);
                i--;
                length--;
            }
            else
            {
                answerInput[i].SetIndex(i);
            }
        }
    }

    void deselectAllOptions()
    {
        int length = answerInput.Count;
        for (int i = 0; i < length; i++)
        {
            answerInput[i].OptionSelected = false;
        }
    }

    public override void ClearQuestion()
    {
        base.ClearQuestion();
        // Each pass removes the front row and lowers i, leaving only the last row. With 3 rows:
        // i=3 removes, i=2 removes, then i=1 stops.
        for (int i = answerInput.Count, j = 0; j < i-1; i--)
        {
            Destroy(answerInput[j].gameObject);
            answerInput.RemoveAt(j);
        }
        answerInput[0].SetIndex(0);
        answerInput[0].OptionSelected = false;
        answerInput[0].OptionValue = "";
        answerInput[0].ActivateAddButton(true);
    }
}
