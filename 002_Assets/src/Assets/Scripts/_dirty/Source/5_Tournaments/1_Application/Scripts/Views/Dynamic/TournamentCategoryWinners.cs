/*
 * Builds the winner list for one prize category. The first three entries use the fixed trophy
 * rows, later entries reuse or clone a generic row, and the player's own entry uses a dedicated
 * row. SetPrizeCategory resets the rows and header, then starts a coroutine that fills rows over
 * several frames behind a busy cursor keyed by the category's message id. When filling is done,
 * the coroutine invokes the load callback. FilterResults hides rows that don't match a search, and
 * SnapToMyPosition scrolls to the player's row.
 */
using CommonLib;
using Messages;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static CommonLib.CommonUtils;

public class TournamentCategoryWinners : MonoBehaviour
{
    [SerializeField]
    Text categoryName;

    [SerializeField]
    GameObject header;

    [SerializeField]
    TournamentWinnerRow firstPrizeRow, secondPrizeRow, thirdPrizeRow, otherPrizeRow, myOtherPrizeRow;

    [SerializeField]
    ScrollRect scrollRect;

    [SerializeField]
    RectTransform contentPanel;

    [SerializeField]
    VerticalLayoutGroup layoutGroup;

    /// <summary>
    /// Holds the rows in display order. The three trophy rows are added in Awake; clones added
    /// during setup stay in the list and are reused by later setups.
    /// </summary>
    List<TournamentWinnerRow> prizeRowList = new List<TournamentWinnerRow>();
    GenericCallback viewLoadCallback;
    PrizeCategory prizeCategory;
    TournamentItem tournamentItem;

    const int BASE_HEIGHT = 600;
    const int INCREMENT_HEIGHT = 110;
    public const int TROPHY_PRIZE_COUNT = 3;


    private void Awake()
    {
        prizeRowList.Add(firstPrizeRow);
        prizeRowList.Add(secondPrizeRow);
        prizeRowList.Add(thirdPrizeRow);
    }

    public void SetPrizeCategory(PrizeCategory prizeCategory, bool showHeader, TournamentItem tournamentItem, GenericCallback loadCallback, string searchString)
    {
        viewLoadCallback = loadCallback;

        gameObject.SetActive(true);
        clearAll();
        this.prizeCategory = prizeCategory;
        this.tournamentItem = tournamentItem;
        header.SetActive(showHeader);
        categoryName.text = prizeCategory.prizeListName;

        if (showHeader)
        {
            header.SetActive(true);
            categoryName.text = prizeCategory.prizeListName;
            layoutGroup.padding.top = 0;
        }
        else
        {
            header.SetActive(false);
            layoutGroup.padding.top = 15;
        }

        StartCoroutine(setupPrizeRow(searchString, prizeCategory.messageId));
    }

    /// <summary>
    /// A row matches when its name, points or standing contains the lowercased text; for example,
    /// "12" matches standing 12 or 120 points.
    /// </summary>
    public void FilterResults(string searchString)
    {
        searchString = searchString.ToLower();
        if (prizeCategory != null)
        {
            int totalPrizes = prizeCategory.prizeList.Count;
            for (int i = 0; i < totalPrizes; i++)
            {
                var player = prizeCategory.prizeList[i].player;
                prizeRowList[i].gameObject.SetActive(
                    player.name.ToLower().Contains(searchString)
                    || player.points.ToString().ToLower().Contains(searchString)
                    || player.currentStanding.ToString().ToLower().Contains(searchString)
                );
            }
        }
    }

    private IEnumerator setupPrizeRow(string searchString, long busyLayerID)
    {
        PopupLayer.Instance.ShowBusyCursor(1f, busyLayerID);
        int totalPrizes = prizeCategory.prizeList.Count;
        int totalPrizeRows = prizeRowList.Count;
        int minValue = (totalPrizes < totalPrizeRows) ? totalPrizes : totalPrizeRows;
        // Sized for all entries: 10 prizes give 600 + 7 * 110 = 1370, and 2 prizes give 600 - 110
        // = 490.
        int itemHeight = BASE_HEIGHT + ((totalPrizes - TROPHY_PRIZE_COUNT) * INCREMENT_HEIGHT);
        ViewUtils.SetHeight(transform, itemHeight);
        // This first pass fills the rows that already exist: at first the three trophy rows, later
        // any rows kept from an earlier setup.
        for (int i = 0; i < minValue; i++)
        {
            // The player's own non-trophy entry is put into the dedicated row, inserted at index
            // i. The row count and loop bound grow by one, so the reused row that was at i moves
            // to i + 1.
            if (prizeCategory.prizeList[i].player.playerId == PlayerInfo.Instance.playerId &&
                i >= TROPHY_PRIZE_COUNT)
            {
                totalPrizeRows++;
                minValue = (totalPrizes < totalPrizeRows) ? totalPrizes : totalPrizeRows;
                prizeRowList.Insert(i, myOtherPrizeRow);
                myOtherPrizeRow.transform.SetSiblingIndex(i + 1);
            }
            prizeRowList[i].SetData(prizeCategory.prizeList[i], tournamentItem, i < TROPHY_PRIZE_COUNT, searchString);
            // Yields at i = 0, 25, 50 and so on, spreading long lists over several frames.
            if (i % 25 == 0)
                yield return null;
        }

        // Starts after the existing rows and creates rows for the remaining entries.
        for (int i = totalPrizeRows; i < totalPrizes; i++)
        {
            TournamentWinnerRow tempRow;
            if (prizeCategory.prizeList[i].player.playerId == PlayerInfo.Instance.playerId)
            {
                tempRow = myOtherPrizeRow;
                myOtherPrizeRow.transform.SetSiblingIndex(i + 1);
            }
            else
            {
                // The template row is used first while it is inactive, which clearAll ensures at
                // the start of each setup; once it is active, copies are instantiated under the
                // same parent.
                if (!otherPrizeRow.gameObject.activeSelf)
                {
                    tempRow = otherPrizeRow;
                }
                else
                    tempRow = Instantiate(otherPrizeRow, otherPrizeRow.transform.parent, false);
            }

            tempRow.SetData(prizeCategory.prizeList[i], tournamentItem, false, searchString);
            prizeRowList.Add(tempRow);
            if (i % 25 == 0)
                yield return null;
        }

        viewLoadCallback?.Invoke();
        PopupLayer.Instance.HideBusyCursor(busyLayerID);
    }


    /// <summary>
    /// Only acts when the player's dedicated row is showing.
    /// </summary>
    public void SnapToMyPosition()
    {
        if (myOtherPrizeRow.gameObject.activeSelf)
        {
            RectTransform targeted = (RectTransform)myOtherPrizeRow.transform;
            // Forces a layout pass so the row's position is current before it is measured.
            Canvas.ForceUpdateCanvases();
            Vector2 rowPosRelativeToContainer = scrollRect.transform.InverseTransformPoint(targeted.position);
            rowPosRelativeToContainer.y += targeted.sizeDelta.y;
            // Both points are converted into scroll-rect space, and the row's offset plus its
            // height is taken from the content's position to bring the row into view.
            contentPanel.anchoredPosition = (Vector2)scrollRect.transform.InverseTransformPoint(contentPanel.position) - rowPosRelativeToContainer;
        }
    }

    private void clearAll()
    {
        int prizeListCount = prizeRowList.Count;
        for (int i = 0; i < prizeListCount; i++)
        {
            prizeRowList[i].gameObject.SetActive(false);
        }
        // Takes the dedicated row out of the list so the next setup can insert it at the player's
        // position.
        prizeRowList.Remove(myOtherPrizeRow);
        otherPrizeRow.gameObject.SetActive(false);
        myOtherPrizeRow.gameObject.SetActive(false);
    }
}
