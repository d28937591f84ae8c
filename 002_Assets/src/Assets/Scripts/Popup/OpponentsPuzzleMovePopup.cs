/*
 * Lets the player choose the opponent's reply in a puzzle: SetData draws the board from a FEN
 * string and lists one OpponentsMoveView per move. A click highlights that view, runs the callback
 * and closes the popup 0.1 s later, after which SelectedMove returns the chosen move's name.
 */
using CommonLib;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class OpponentsPuzzleMovePopup : BasePopup
{
    [SerializeField] private List<Image> pawnList;
    [SerializeField] private List<Text> notationList;
    [SerializeField] private OpponentsMoveView moveView;

    private OpponentsMoveView selectedMoveView;
    private CommonUtils.GenericCallback selectCallback;

    public void SetData(string fen, bool isWhiteToPlay, string[] moveNames, string[] moveNotations, CommonUtils.GenericCallback onSelectCallback)
    {
        selectCallback = onSelectCallback;

        // The scene's view is both the first entry and the template for the clones, so moveNames
        // needs at least one item and moveNotations at least as many.
        moveView.SetData(moveNames[0], moveNotations[0], onMoveSelect);
        moveView.Selected = false;
        int moveCount = moveNames.Length;

        for (int i=1;i<moveCount; i++)
        {
            OpponentsMoveView moveViewTemp = Instantiate(moveView);
            moveViewTemp.transform.SetParent(moveView.transform.parent, false);
            moveViewTemp.SetData(moveNames[i], moveNotations[i], onMoveSelect);
        }

        ViewUtils.PrepareBoard(pawnList, fen, null, null, isWhiteToPlay, notationList);

        // Three entries fit per row: 7 moves give 3 rows and 710 + 2 * 85 = 880; from 7 rows on,
        // the 1200 cap applies.
        int rows = (moveCount-1) / 3 + 1;
        int popupHeight = 710 + (rows - 1) * 85;
        popupHeight = popupHeight > 1200 ? 1200 : popupHeight;
        popupSize.y = popupHeight;
        updateView();
    }

    private void onMoveSelect(object selected)
    {
        Transform parent = moveView.transform.parent;
        for (int i=0,size=parent.childCount; i<size;i++)
        {
            parent.GetChild(i).GetComponent<OpponentsMoveView>().Selected = false;
        }

        selectedMoveView = (OpponentsMoveView)selected;
        selectedMoveView.Selected = true;
        selectCallback?.Invoke();

        Scene0Controller.Instance.CallAfterDelay(0.1f, () =>
        {
            hidePopup();
        });
    }

    public string SelectedMove
    {
        get
        {
            return selectedMoveView.MoveName;
        }
    }
}
