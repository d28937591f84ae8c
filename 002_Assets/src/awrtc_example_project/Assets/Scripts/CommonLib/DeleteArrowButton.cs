/*
 * One entry in the arrow-deletion list. SetData stores an arrow and shows the button labelled with
 * its start and end squares, and a click clears that arrow from the board.
 */
using UnityEngine;
using UnityEngine.UI;

public class DeleteArrowButton : MonoBehaviour
{
    [SerializeField]
    private Text squareNameText;

    private BoardArrow arrowData;

    public void SetData(BoardArrow arrow)
    {
        arrowData = arrow;
        gameObject.SetActive(true);
        squareNameText.text = arrow.StartSquare.SquareName + "-" +arrow.EndSquare.SquareName;
    }

    public void OnClick()
    {
        AudioObject.Instance.PlayButtonClick();
        Board.Instance.ClearArrow(arrowData);
    }
}
