/*
 * Answer panel for identifying a chess piece: the student picks a name, a value and, for pieces
 * other than the pawn, a letter from three button lists. Every pick schedules a live check. On
 * submit, checkForErrors compares the first picked entry of each list with the question's first
 * answer, whose moveNames, moveNotations and variationName hold the name, the letter and the
 * value.
 */
using System.Collections.Generic;
using Messages;
using CommonLib;
using UnityEngine;

public class IdentifyChessmenAnswerWindow : CourseBaseAnswerWindow
{
    [SerializeField]
    private NotationButtonHolder pieceNameListHolder;
    [SerializeField]
    private NotationButtonHolder pieceRepresentationListHolder;
    [SerializeField]
    private NotationButtonHolder pieceValueListHolder;

    private void Awake()
    {
        string[] pieceNameList = { "Rook", "Knight", "Bishop", "Queen", "King", "Pawn" };
        // No pawn letter is offered; pawn questions use "P" as the expected notation and skip this
        // list.
        string[] pieceRepresentationList = { "R", "N", "B", "Q", "K" };
        string[] pieceValueList = { "" + GameConstants.PIECE_VALUE["K"], "" + GameConstants.PIECE_VALUE["P"],
            "" + GameConstants.PIECE_VALUE["B"],"" + GameConstants.PIECE_VALUE["R"],"" + GameConstants.PIECE_VALUE["Q"]};

        pieceNameListHolder.SetNotationList(pieceNameList, onOptionSelect, true);
        pieceRepresentationListHolder.SetNotationList(pieceRepresentationList, onOptionSelect, true);
        pieceValueListHolder.SetNotationList(pieceValueList, onOptionSelect, true);
        InactivateAndActivate();
    }

    void onOptionSelect(object selectedText)
    {
        // Validation runs 0.1 s after the pick rather than inside the button callback.
        Scene0Controller.Instance.CallAfterDelay(0.1f, delegate
        {
            validateAnswerInput();
        });
    }

    protected override string checkForErrors()
    {
        List<string> nameList = pieceNameListHolder.SelectedButtonList;
        List<string> valueList = pieceValueListHolder.SelectedButtonList;
        List<string> reprList = pieceRepresentationListHolder.SelectedButtonList;

        if (nameList.Count == 0)
        {
            return "Please select the Chessmen Name.";
        }
        if(valueList.Count == 0)
        {
            return "Please select the Chessmen Value.";
        }

        CourseAnswerVariation answer = currentQuestion.answerList[0];
        // The letter is required and compared only when the expected notation is non-empty and not
        // "P" in any letter case.
        bool hasNotationOption = (answer.moveNotations != null && answer.moveNotations.Length > 0 && !answer.moveNotations.Equals("P", System.StringComparison.CurrentCultureIgnoreCase));        
        if (hasNotationOption && reprList.Count == 0)
        {
            return "Please select the Chessmen Representation.";
        }
        if(isValidAnswer)
        {
            // Comparisons are exact and case-sensitive, against the first selection in each list
            // only.
            if(!answer.moveNames.Equals(nameList[0]) 
                || (hasNotationOption && !answer.moveNotations.Equals(reprList[0]))
                || !answer.variationName.Equals(valueList[0])
                )
            {
                isValidAnswer = false;
            }
        }

        return "";
    }

    protected override List<CourseAnswerVariation> collectAnswer()
    {
        List<string> nameList = pieceNameListHolder.SelectedButtonList;
        List<string> reprList = pieceRepresentationListHolder.SelectedButtonList;
        List<string> valueList = pieceValueListHolder.SelectedButtonList;

        if (reprList.Count > 0 || nameList.Count > 0 || valueList.Count >0)
        {
            CourseAnswerVariation answer = new CourseAnswerVariation();
            // When no letter is picked, "P" is filled in only if the expected notation is exactly
            // "P", so a pawn answer still carries its notation; otherwise it is empty.
            answer.moveNotations = reprList.Count > 0 ? reprList[0] : "P".Equals(currentQuestion.answerList[0].moveNotations) ? "P" : "";
            answer.moveNames = nameList.Count > 0 ? nameList[0] : "";
            answer.variationName = valueList.Count > 0 ? valueList[0] : "";
            return new List<CourseAnswerVariation>() { answer };
        }
        // Null when nothing is picked, so the live check sends nothing.
        return null;
    }

    public override void SetCourseQuestion(CourseQuestion question)
    {
        base.SetCourseQuestion(question);
        // Passes the expected notation to the board.
        Board.Instance.SetIdentifyChessmen(question.answerList[0].moveNotations);
    }
}
