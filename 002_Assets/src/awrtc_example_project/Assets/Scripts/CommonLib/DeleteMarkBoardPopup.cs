/*
 * Button handlers for the marked-square deletion popup. Each plays the click sound and asks Board
 * to clear marked squares, either all of them or only those of one colour constant.
 */
using UnityEngine;

public class DeleteMarkBoardPopup : BasePopup
{
    public void OnDeleteAllClick()
    {
        AudioObject.Instance.PlayButtonClick();
        // Called with no colour, unlike the handlers below, each of which passes one
        // ValueConstants colour.
        Board.Instance.ClearAllMarkedSquares();
    }

    public void OnDeleteGreen()
    {
        AudioObject.Instance.PlayButtonClick();
        Board.Instance.ClearAllMarkedSquares(ValueConstants.COLOR_GREEN);
    }

    public void OnDeleteBlue()
    {
        AudioObject.Instance.PlayButtonClick();
        Board.Instance.ClearAllMarkedSquares(ValueConstants.COLOR_BLUE);
    }

    public void OnDeleteYellow()
    {
        AudioObject.Instance.PlayButtonClick();
        Board.Instance.ClearAllMarkedSquares(ValueConstants.COLOR_YELLOW);
    }

    public void OnDeleteRed()
    {
        AudioObject.Instance.PlayButtonClick();
        Board.Instance.ClearAllMarkedSquares(ValueConstants.COLOR_RED);
    }

    public void OnDeleteMagenta()
    {
        AudioObject.Instance.PlayButtonClick();
        Board.Instance.ClearAllMarkedSquares(ValueConstants.COLOR_MAGENTA);
    }
}
