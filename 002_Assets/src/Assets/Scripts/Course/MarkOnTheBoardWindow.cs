/*
 * Builds a question whose answer is a set of squares the author marks on the board. Saving is
 * refused until at least one square is selected, and the selected square names become the single
 * valid answer.
 */
using Messages;

public class MarkOnTheBoardWindow : BaseQuestionWindow
{
    public override void SetBoard()
    {
        base.SetBoard();
        // Runs after the base setup, so this setting wins over anything the base class sets.
        Board.Instance.RotateBoard = false;
    }

    public override string ValidateInputs()
    {
        // An empty string means the inputs passed; any other value is the message to show.
        string error = "";
        if (Board.Instance.GetAllSelectedSquares<CourseSelectedSquares>().squareNameList.Count == 0)
        {
            error = "Please select the answer squares.";
        }
        return error;
    }

    public override void AddPGNData(PGNLinkData pgnData)
    {
        base.AddPGNData(pgnData);
        string squareList = "";
        int length = pgnData.SelectedSquares.squareNameList.Count;
        for (int i = 0; i < length; i++)
        {
            // Every name is followed by a space, trailing one included. For example, ["e4","d5"]
            // becomes "e4 d5 ".
            squareList += pgnData.SelectedSquares.squareNameList[i] + " ";
        }
        CourseAnswerVariation answer = new CourseAnswerVariation
        {
            moveNames = squareList,
            isValid = true
        };
        pgnData.FirstAnswer = answer;
    }
}
