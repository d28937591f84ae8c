/*
 * Fills the arrow-deletion popup with one button per board arrow, cloning or hiding buttons as
 * needed, and resizes the popup to fit. It also offers clearing every arrow or only the arrows of
 * one colour.
 */
using System.Collections.Generic;
using UnityEngine;

public class DeleteArrowPopup : BasePopup
{
    [SerializeField]
    private List<DeleteArrowButton> deleteButtonList;

    private const int MIN_HEIGHT = 123;
    /// <summary>
    /// Height added for each row of three buttons.
    /// </summary>
    private const int INCREMENT_HEIGHT = 42 + 21;

    public void SetData(List<BoardArrow> arrowList)
    {
        int buttonCount = deleteButtonList.Count;
        int arrowCount = arrowList.Count;
        // The first min(buttons, arrows) existing buttons are reused.
        int loopCount = buttonCount < arrowCount ? buttonCount : arrowCount;
        for (int i = 0; i < loopCount; i++)
        {
            deleteButtonList[i].SetData(arrowList[i]);
        }

        for (int i = buttonCount; i < arrowCount; i++)
        {
            // Extra buttons are clones of the first one, placed under the same parent. The list
            // therefore needs at least one entry whenever arrows outnumber buttons.
            DeleteArrowButton deleteButtons = Instantiate(deleteButtonList[0], deleteButtonList[0].transform.parent, false);
            deleteButtons.SetData(arrowList[i]);
            deleteButtonList.Add(deleteButtons);
        }

        for (int i = arrowCount; i < buttonCount; i++)
        {
            // Uses the count taken before cloning, so only surplus pre-existing buttons are
            // hidden.
            deleteButtonList[i].gameObject.SetActive(false);
        }


        // Three buttons per row. For example, 7 arrows give (6/3+1)=3 rows, so the height is
        // 123+3*63=312; with no arrows it stays at the 123 minimum.
        popupSize.y = MIN_HEIGHT + (arrowList.Count > 0 ? ((arrowList.Count-1) / 3 + 1 ) : 0) * INCREMENT_HEIGHT;
        updateView();
    }

    public void OnDeleteAllClick()
    {
        AudioObject.Instance.PlayButtonClick();
        // Called with no colour, unlike the handlers below, each of which passes one
        // ValueConstants colour.
        Board.Instance.ClearAllArrows();
    }

    public void OnDeleteGreen()
    {
        AudioObject.Instance.PlayButtonClick();
        Board.Instance.ClearAllArrows(ValueConstants.COLOR_GREEN);
    }

    public void OnDeleteBlue()
    {
        AudioObject.Instance.PlayButtonClick();
        Board.Instance.ClearAllArrows(ValueConstants.COLOR_BLUE);
    }

    public void OnDeleteYellow()
    {
        AudioObject.Instance.PlayButtonClick();
        Board.Instance.ClearAllArrows(ValueConstants.COLOR_YELLOW);
    }

    public void OnDeleteRed()
    {
        AudioObject.Instance.PlayButtonClick();
        Board.Instance.ClearAllArrows(ValueConstants.COLOR_RED);
    }

    public void OnDeleteWhite()
    {
        AudioObject.Instance.PlayButtonClick();
        Board.Instance.ClearAllArrows(ValueConstants.COLOR_WHITE);
    }
}
