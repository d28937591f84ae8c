/*
 * Builds a chess-piece identification question: the board is hidden, and each saved question is
 * given the next piece's letter, name and value as its answer. The piece order wraps, so
 * successive saves cycle through the six pieces.
 */
using CommonLib;
using System;
using UnityEngine;

public class IdentifyChessmenWindow : BaseQuestionWindow
{
    /// <summary>
    /// Each entry holds letter, name and piece value separated by commas. AddPGNData splits an
    /// entry into those three fields.
    /// </summary>
    string[] chessmenAnswer = new string[] {
        "P,Pawn,"+GameConstants.PIECE_VALUE["P"],
        "N,Knight,"+GameConstants.PIECE_VALUE["N"],
        "B,Bishop,"+GameConstants.PIECE_VALUE["B"],
        "R,Rook,"+GameConstants.PIECE_VALUE["R"],
        "Q,Queen,"+GameConstants.PIECE_VALUE["Q"],
        "K,King,"+GameConstants.PIECE_VALUE["K"]
    };

    int questionIndex = 0;

    public override void SetBoard()
    {
        base.SetBoard();
        Board.Instance.gameObject.SetActive(false);
    }

    public override void AddPGNData(PGNLinkData pgnData)
    {
        base.AddPGNData(pgnData);
        // The index advances on every save and wraps modulo 6. For example, the seventh call
        // (index 6) maps to 6 % 6 = 0, so it gets the Pawn entry again.
        string[] answer = chessmenAnswer[questionIndex++ % chessmenAnswer.Length].Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
        pgnData.FirstAnswer = new Messages.CourseAnswerVariation { 
            moveNotations = answer[0], 
            moveNames = answer[1], 
            variationName = answer[2],
            isValid = true
        };
    }
}
