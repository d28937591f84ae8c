/*
 * Lets the author build a notation answer by tapping piece, file, rank and symbol buttons, each
 * appended to a NotationAnswerHolder. checkForErrors requires at least one entry and, while the
 * answer is still valid, compares the entries with the space-separated moves of the question's
 * first stored answer. collectAnswer then either keeps the stored answers or joins the entries
 * into one new answer.
 */
using CommonLib;
using Messages;
using System.Collections.Generic;
using UnityEngine;

public class WriteBoardNotationAnswerWindow : CourseBaseAnswerWindow
{
    [SerializeField]
    private NotationButtonHolder piecesButtonHolder;

    [SerializeField]
    private NotationButtonHolder filesButtonHolder;

    [SerializeField]
    private NotationButtonHolder ranksButtonHolder;

    [SerializeField]
    private NotationButtonHolder symbolsButtonHolder;

    [SerializeField]
    private NotationAnswerHolder notationAnswerHolder;

    private void Awake()
    {
        // Each time the holder adds or removes an entry, the window runs the same
        // InactivateAndActivate call it uses after setWindowSize.
        notationAnswerHolder.AnswerAddDeleteCallback = delegate ()
        {
            InactivateAndActivate(0.01f);
        };

        var piecesList = new string[] { "R", "N", "B", "Q", "K" };
        var symbolsList = new string[] { "O", "-", "+", "=", "#", "x" };

        piecesButtonHolder.SetNotationList(piecesList, onButtonSelect, false);
        filesButtonHolder.SetNotationList(GameConstants.COLUMN_NAMES, onButtonSelect, false);
        ranksButtonHolder.SetNotationList(GameConstants.ROW_NAMES, onButtonSelect, false);
        symbolsButtonHolder.SetNotationList(symbolsList, onButtonSelect, false);
    }

    protected override void setWindowSize()
    {
        base.setWindowSize();
        InactivateAndActivate(0.01f);
    }

    private void onButtonSelect(object notationText)
    {
        // The tapped label is appended as text, and validation runs again after every tap.
        notationAnswerHolder.AppendAnswer("" + notationText);
        validateAnswerInput();
    }

    protected override string checkForErrors()
    {
        if (notationAnswerHolder.AnswerList.Count == 0)
        {
            return "Please Add Notation Answers";
        }
        else
        {
            if (isValidAnswer)
            {
                // For example, stored "e4 e5 Nf3" needs exactly three entries, and each stored
                // move must appear somewhere among them. Order is not compared, and a repeated
                // stored move only needs one matching entry.
                var moveNamesList = currentQuestion.answerList[0].moveNames.Split(ValueConstants.SPACE_SPLIT_OPTION, System.StringSplitOptions.RemoveEmptyEntries);
                if (notationAnswerHolder.AnswerList.Count != moveNamesList.Length)
                {
                    isValidAnswer = false;
                }
                else
                {
                    // The whole entry list is copied before matching.
                    var currentAnswer = notationAnswerHolder.AnswerList.GetRange(0, notationAnswerHolder.AnswerList.Count);
                    foreach (var move in moveNamesList)
                    {
                        bool foundItem = false;
                        foreach (var answer in currentAnswer)
                        {
                            if (answer.Equals(move))
                            {
                                foundItem = true;
                                break;
                            }
                        }

                        if (!foundItem)
                        {
                            isValidAnswer = false;
                            break;
                        }
                    }
                }
            }
        }

        return "";
    }

    protected override Messages.CourseAnswerVariation currentAnswerToValidate()
    {
        return new Messages.CourseAnswerVariation() { moveNames = notationAnswerHolder.CurrentAnswer };
    }

    protected override List<Messages.CourseAnswerVariation> collectAnswer()
    {
        // Entries are joined with spaces, so ["e4", "e5"] gives "e4 e5". Reading index 0 relies on
        // checkForErrors having required at least one entry.
        if (!isValidAnswer)
        {
            var answersList = notationAnswerHolder.AnswerList;
            int listCount = answersList.Count;
            string moveName = answersList[0];
            for (int i = 1; i < listCount; i++)
            {
                moveName += " " + answersList[i];
            }
            return new List<Messages.CourseAnswerVariation>() { new Messages.CourseAnswerVariation() { moveNames = moveName.Trim() } };
        }
        else
        {
            // While the answer is still valid, the stored answer list is returned unchanged.
            return currentQuestion.answerList;
        }
    }
}
