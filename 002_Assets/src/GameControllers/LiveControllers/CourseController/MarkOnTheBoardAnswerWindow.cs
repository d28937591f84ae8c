/*
 * Answer panel where the student marks squares on the board. Each newly selected square is sent
 * for a live check. On submit, the full selection must match the space-separated square list in
 * the first answer's moveNames, in any order.
 */
using System.Collections.Generic;
using Messages;

public class MarkOnTheBoardAnswerWindow : CourseBaseAnswerWindow
{
    /// <summary>
    /// Last square reported by OnSelectedSquareChange; currentAnswerToValidate uses it and then
    /// clears it.
    /// </summary>
    private Square selectedSquare;

    protected override string checkForErrors()
    {
        if(Board.Instance.GetAllSelectedSquares<CoachingSelectedSquares>().squareNameList.Count == 0)
        {
            return "Please select the answer squares.";
        }
        else if(isValidAnswer)
        {
            CourseSelectedSquares list = Board.Instance.GetAllSelectedSquares<CourseSelectedSquares>();
            int n = list.squareNameList.Count;
            // Example: expected "e4 d5" matches a selection of d5 and e4; e4 alone fails the count
            // check, and e4, e4 fails because d5 is not found.
            string[] validList = currentQuestion.answerList[0].moveNames.Split(ValueConstants.SPACE_SPLIT_OPTION, System.StringSplitOptions.RemoveEmptyEntries);
            if(n != validList.Length)
            {
                isValidAnswer = false;
                return "";
            }

            List<string> currentList = list.squareNameList.GetRange(0, list.squareNameList.Count);

            foreach (string sq in validList)
            {
                bool found = false;
                foreach(string s in currentList)
                {
                    if(s.Equals(sq))
                    {
                        found = true;
                        break;
                    }
                }
                if(!found)
                {
                    isValidAnswer = false;
                    break;
                }
            }
            return "";
        }
        return "";

    }
    protected override CourseAnswerVariation currentAnswerToValidate()
    {
        // Returns the square only while it is still selected, and clears it either way, so each
        // change is checked at most once.
        if(selectedSquare!=null && selectedSquare.IsSquareSelected)
        {
            CourseAnswerVariation answer = new CourseAnswerVariation();
            answer.moveNames = selectedSquare.SquareName;
            selectedSquare = null;
            return answer;
        }
        selectedSquare = null;
        return null;
    }
    protected override List<CourseAnswerVariation> collectAnswer()
    {
        // On Save the flag is false, so the student's squares are joined with spaces; a correct
        // Submit sends the question's own answer list.
        if (!isValidAnswer)
        {            
            CourseSelectedSquares list = Board.Instance.GetAllSelectedSquares<CourseSelectedSquares>();
            int n = list.squareNameList.Count;
            string answer = list.squareNameList[0];
            for (int i = 1; i < n; i++)
            {
                answer += " " + list.squareNameList[i];
            }

            return  new List<CourseAnswerVariation>()
            {
                new CourseAnswerVariation(){ moveNames = answer.Trim() }
            };
        }
        return currentQuestion.answerList;
    }

    public override void SetCourseQuestion(CourseQuestion question)
    {
        base.SetCourseQuestion(question);
        Board.Instance.SelectSquares(null);
        Board.Instance.ClearAllArrows();
        // Turns on square selection after earlier selections and arrows are cleared.
        Board.Instance.IsBoardSquareSelection = true;
    }

    public override void OnSelectedSquareChange(Square square)
    {
        base.OnSelectedSquareChange(square);
        selectedSquare = square;
        // Deselecting a square triggers no live check.
        if(square!=null && square.IsSquareSelected)
        {
            validateAnswerInput();
        }
    }
}
