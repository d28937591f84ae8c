/*
 * Shows a scrollable list of tournament table pairings, reusing a pool of row views cloned from
 * one template row. Each of the three public entry points (SetPairingList, SetWatchAllList,
 * SetPairingData) resets the shared state: the pairing data, a round list matched to it by index,
 * the tournament and display flags. It then fills rows either over several frames in the
 * DisplayPairingList coroutine or at once in FilterPairing when the object is inactive. Both fill
 * paths end by scrolling to the player's own row and invoking the completion callback. Live
 * results later move or update single rows through OnResultUpdate and AddCompletedGameAndSort.
 */
using CommonLib;
using Messages;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Empty data shows either a "wait for pairing" text or a countdown to the round start.
/// </summary>
public class TournamentPairing : MonoBehaviour
{
    /// <summary>
    /// Template row; Awake also makes it the first element of the view pool, and clones are
    /// parented next to it.
    /// </summary>
    [SerializeField]
    private PairingLink pairingLink;
    [SerializeField]
    private CountDownTimer nextRoundStartsIn;
    [SerializeField]
    private Text roundYetToStart;
    [SerializeField]
    private ScrollRect scrollRect;
    [SerializeField]
    private RectTransform contentPanel;

    /// <summary>
    /// Pool of row views; it only grows, and rows past the current data count are cleared by
    /// hideAll rather than destroyed.
    /// </summary>
    private List<PairingLink> pairingViewList = new List<PairingLink>();
    private List<PairingItem> pairingDataList = new List<PairingItem>();
    /// <summary>
    /// Round numbers read by index modulo its count: one entry means every row uses that round, and
    /// one entry per item pairs each row with its own round.
    /// </summary>
    private List<int> currentRoundList = new List<int>();
    private PairingListResponse pairingListResponse;
    private TournamentItem tournamentItem;
    private bool isCurrentRound = false;
    private bool isVideoWatch = false;
    private bool showCategory = false;
    private DateTime startTime;
    /// <summary>
    /// Last row in fill order whose AmIPartOfGame is true; SnapToMyPosition scrolls to it.
    /// </summary>
    private PairingLink myPairing;
    private CommonUtils.GenericCallback pairingDisplayCompleteCallback;

    private void Awake()
    {
        pairingViewList.Add(pairingLink);

        hideAll();
    }

    public void SetSizeAndPosition(float topPadding, float bottomPadding, float scaleValue = 1.0f)
    {
        transform.localScale = new Vector3(scaleValue, scaleValue);

        // Dividing by the scale makes the scaled height exactly fill the screen minus both
        // paddings. With scale 1, the centre sits at TOP_END minus topPadding minus half the
        // height; the last term corrects for the shrink when scale is below 1.
        float actualHeight = (GameConstants.TOTAL_SCREEN_HEIGHT - (topPadding + bottomPadding)) / scaleValue;
        ViewUtils.SetHeight(transform, actualHeight);
        ViewUtils.SetYPos(transform, GameConstants.TOP_END - (topPadding + (actualHeight * 0.5f)) + (actualHeight * (1 - scaleValue) * 0.5f));
    }

    public void SetPairingList(PairingListResponse pairingListResponse, TournamentItem tournamentItem, TournamentCategory selectedCategory, bool isCurrentRound, CommonUtils.GenericCallback pairingDisplayCompleteCallback = null, string searchString = "")
    {
        this.pairingListResponse = pairingListResponse;
        this.tournamentItem = tournamentItem;
        isVideoWatch = false;
        showCategory = false;
        this.isCurrentRound = isCurrentRound;
        this.pairingDisplayCompleteCallback = pairingDisplayCompleteCallback;

        currentRoundList.Clear();
        // A category list covers one round, so this single entry gives every row the response's
        // current round.
        currentRoundList.Add(this.pairingListResponse.currentRound);

        int totalCategories = this.pairingListResponse.categoryList.Count;
        for (int i = 0; i < totalCategories; i++)
        {
            // Sorted in place by table number, so each category's rows show in table order.
            this.pairingListResponse.categoryList[i].pairingList.Sort(sortTableList);
        }

        // The tournament start time is packed as HHMM, e.g. 1430 gives hour 14, minute 30; the
        // date parts are fixed constants and only the time of day varies.
        startTime = new DateTime(1986, 02, 15, this.tournamentItem.startTime / 100, this.tournamentItem.startTime % 100, 0);
        RefreshView(selectedCategory, searchString);
    }

    public void RefreshView(TournamentCategory selectedCategory, string searchString)
    {
        int totalCategories = pairingListResponse.categoryList.Count;
        for (int i = 0; i < totalCategories; i++)
        {
            // If no category matches, pairingDataList keeps whatever list it held before.
            if (pairingListResponse.categoryList[i].categoryID == selectedCategory.categoryID)
            {
                pairingDataList = pairingListResponse.categoryList[i].pairingList;
                break;
            }
        }

        if (pairingDataList.Count > 0)
        {
            // Unity cannot start a coroutine on an inactive object, so an inactive view is filled
            // synchronously.
            if (gameObject.activeSelf)
            {
                StartCoroutine(DisplayPairingList(pairingListResponse.messageId, pairingDataList, searchString, 0, 25));
            }
            else
            {                
                FilterPairing(searchString);
            }
        }
        else
        {
            hideAll();
            showMessages();
        }
    }

    public void SetWatchAllList(int busyCursorID, TournamentItem tournamentItem, List<PairingItem> pairingList, bool withVideo, float loadDelay, int refreshRate)
    {
        pairingDataList = pairingList;
        currentRoundList.Clear();
        this.tournamentItem = tournamentItem;
        isVideoWatch = withVideo;
        showCategory = true;
        isCurrentRound = false;
        pairingDisplayCompleteCallback = null;

        // Shows the waiting message without clearing the rows first.
        if (pairingList == null || pairingList.Count <= 0)
        {
            showMessages();
        }
        else
        {
            // Passing an empty search string shows every row unfiltered.
            startTime = new DateTime(1986, 02, 15, this.tournamentItem.startTime / 100, this.tournamentItem.startTime % 100, 0);
            currentRoundList.Add(tournamentItem.currentRound);
            if (gameObject.activeSelf)
            {
                StartCoroutine(DisplayPairingList(busyCursorID, pairingDataList, "", loadDelay, refreshRate));
            }
            else
            {
                FilterPairing("");
            }
        }
    }

    public void SetPairingData(int busyCursorID, TournamentItem tournamentItem, List<TournamentRoundPairing> roundPairingList, string searchString)
    {
        pairingDataList.Clear();
        currentRoundList.Clear();
        this.tournamentItem = tournamentItem;
        isVideoWatch = false;
        showCategory = false;
        isCurrentRound = false;
        pairingDisplayCompleteCallback = null;

        if (roundPairingList == null || roundPairingList.Count <= 0)
        {
            showMessages();
        }
        else
        {
            startTime = new DateTime(1986, 02, 15, this.tournamentItem.startTime / 100, this.tournamentItem.startTime % 100, 0);
            // Sorting by round before flattening keeps rows grouped by ascending round, and each
            // item's round is added at the same index as the item.
            roundPairingList.Sort((TournamentRoundPairing item1, TournamentRoundPairing item2) =>
            {
                return item1.round.CompareTo(item2.round);
            });

            int totalPairingList = roundPairingList.Count;
            for (int i = 0; i < totalPairingList; i++)
            {
                TournamentRoundPairing roundPairing = roundPairingList[i];
                currentRoundList.Add(roundPairing.round);

                pairingDataList.Add(roundPairing.pairingItem);
            }

            if (gameObject.activeSelf)
            {
                StartCoroutine(DisplayPairingList(busyCursorID, pairingDataList, searchString, 0, 25));
            }
            else
            {
                FilterPairing(searchString);
            }
        }
    }

    public void FilterPairing(string searchString)
    {
        hideAll();
        int totalPairingItems = pairingDataList.Count;
        int totalViewItems = pairingViewList.Count;

        myPairing = null;
        // Clones just enough extra rows that the pool matches the data count; an existing larger
        // pool is reused.
        for (int i = totalViewItems; i < totalPairingItems; i++)
        {
            PairingLink pairing = Instantiate<PairingLink>(pairingLink);
            pairing.transform.SetParent(pairingLink.transform.parent, false);
            pairing.ClearData();
            pairingViewList.Add(pairing);
        }

        int totalCurrentRounds = currentRoundList.Count;
        // The increment and the j = i + 1 line together keep j equal to i modulo the round count,
        // the same index the coroutine computes.
        for (int i = 0, j = 0; i < totalPairingItems; i++, j %= totalCurrentRounds)
        {
            pairingViewList[i].SetData(this, pairingDataList[i], tournamentItem, currentRoundList[j], startTime, isCurrentRound, isVideoWatch, showCategory, searchString);
            pairingViewList[i].transform.SetSiblingIndex(i);
            if (pairingViewList[i].AmIPartOfGame)
            {
                myPairing = pairingViewList[i];
            }
            j = i + 1;
        }
        SnapToMyPosition();

        if (isVideoWatch)
        {
            // In video mode only the first row keeps sound.
            MuteAll(pairingViewList[0]);
        }

        pairingDisplayCompleteCallback?.Invoke();
    }

    public void OnSearchInput(string searchString)
    {
        // Each row applies the new search itself, without rebuilding the list.
        foreach (PairingLink pairing in pairingViewList)
        {
            pairing.OnSearchInput(searchString);
        }
    }

    IEnumerator DisplayPairingList(int busyCursorID, List<PairingItem> pairingList, string searchString, float waitSeconds, int refreshRate)
    {
        // The frame yield lets the busy cursor render before the heavy row setup starts.
        PopupLayer.Instance.ShowBusyCursor(0, busyCursorID);

        yield return null;

        hideAll();

        int totalPairingItems = pairingList.Count;
        int totalViewItems = pairingViewList.Count;

        myPairing = null;
        for (int i = totalViewItems; i < totalPairingItems; i++)
        {
            PairingLink pairing = Instantiate<PairingLink>(pairingLink);
            pairing.transform.SetParent(pairingLink.transform.parent, false);
            pairing.ClearData();
            pairingViewList.Add(pairing);

            // Pauses for waitSeconds whenever the index is a multiple of refreshRate, e.g. with 25
            // after items 0, 25, 50, so a long list is spread over frames.
            if (i % refreshRate == 0)
            {
                yield return new WaitForSeconds(waitSeconds);
            }
        }

        int totalCurrentRounds = currentRoundList.Count;
        for (int i = 0, j = 0; i < totalPairingItems; i++, j = (i % totalCurrentRounds))
        {
            pairingViewList[i].SetData(this, pairingList[i], tournamentItem, currentRoundList[j], startTime, isCurrentRound, isVideoWatch, showCategory, searchString);
            pairingViewList[i].transform.SetSiblingIndex(i);
            if (pairingViewList[i].AmIPartOfGame)
            {
                myPairing = pairingViewList[i];
            }
            if (i % refreshRate == 0)
            {
                yield return new WaitForSeconds(waitSeconds);
            }
        }
        SnapToMyPosition();

        if (isVideoWatch)
        {
            MuteAll(pairingViewList[0]);
        }

        // The busy cursor is hidden only after the callback runs, once the coroutine has walked
        // every row.
        pairingDisplayCompleteCallback?.Invoke();
        PopupLayer.Instance.HideBusyCursor(busyCursorID);
    }

    public PairingLink OnResultUpdate(TournamentResultUpdate resultUpdate, string searchString, bool removeView = false)
    {
        // Only handles updates for the category currently shown, judged by the first row's data.
        if (pairingViewList.Count > 0 && pairingViewList[0].PairingData?.categoryID == resultUpdate.pairing.pairingItem.categoryID)
        {
            foreach (PairingLink pairing in pairingViewList)
            {
                try
                {
                    // A row matches on table number and round; inactive rows are skipped.
                    if (pairing.gameObject.activeSelf && pairing.PairingData.tableNumber == resultUpdate.pairing.pairingItem.tableNumber && pairing.CurrentRound == resultUpdate.pairing.round)
                    {
                        if (removeView)
                        {
                            // Removing during the foreach is allowed only because the method
                            // returns straight after, before the enumerator advances. The detached
                            // row is still updated and returned so a caller can hand it to
                            // AddCompletedGameAndSort on another list.
                            pairingDataList.Remove(pairing.PairingData);
                            pairingViewList.Remove(pairing);
                            pairing.gameObject.SetActive(false);
                        }

                        pairing.SetData(this, resultUpdate.pairing.pairingItem, tournamentItem, resultUpdate.pairing.round, startTime, isCurrentRound, isVideoWatch, showCategory, searchString);
                        return pairing;
                    }
                }
                catch (Exception e)
                {
                    // A failure on one row is logged and the search moves on to the next row.
                    Debug.LogError(e.Message + "\n" + e.StackTrace);
                }
            }
        }
        return null;
    }

    public void AddCompletedGameAndSort(PairingLink pairingLink)
    {
        // Reparents the row into this list's content next to the template and reactivates it,
        // since OnResultUpdate may have deactivated it.
        pairingLink.transform.SetParent(this.pairingLink.transform.parent, false);
        pairingLink.gameObject.SetActive(true);

        pairingViewList.Add(pairingLink);
        pairingViewList.Sort(sortPairingLink);

        // The count is one more than before to cover the newly added row. The data list is rebuilt
        // from active rows in sorted order, and their sibling order follows the sort.
        int totalPairingItems = pairingDataList.Count + 1;
        pairingDataList.Clear();
        for (int i = 0; i < totalPairingItems; i++)
        {
            if (pairingViewList[i].gameObject.activeSelf)
            {
                pairingDataList.Add(pairingViewList[i].PairingData);
                pairingViewList[i].transform.SetSiblingIndex(i);
            }
        }
    }

    private int sortPairingLink(PairingLink pairing1, PairingLink pairing2)
    {
        // Rows with no data sort after all rows that have data.
        if (pairing1.PairingData == null)
        {
            return 1;
        }
        if (pairing2.PairingData == null)
        {
            return -1;
        }

        if (pairing1.CurrentRound != pairing2.CurrentRound)
        {
            return pairing1.CurrentRound.CompareTo(pairing2.CurrentRound);            
        }
        if (!pairing1.CategoryName.Equals(pairing2.CategoryName))
        {
            // The category order ignores case.
            return string.Compare(pairing1.CategoryName, pairing2.CategoryName, StringComparison.OrdinalIgnoreCase);
        }
        return pairing1.PairingData.tableNumber.CompareTo(pairing2.PairingData.tableNumber);
    }

    private void showMessages()
    {
        // Joined players, or tournaments closed to registration, get the waiting text. Others see
        // a countdown to the round start; round 0 is shown as the trial round.
        if (tournamentItem.joined || !tournamentItem.canRegister)
        {
            roundYetToStart.gameObject.SetActive(true);
            if (tournamentItem.currentRound > 0)
            {
                roundYetToStart.text = "Please wait for the Round " + tournamentItem.currentRound + " Pairing.";
            }
            else
            {
                roundYetToStart.text = "Please wait for the Trial Round Pairing.";
            }
        }
        else
        {
            nextRoundStartsIn.gameObject.SetActive(true);
            if (tournamentItem.currentRound > 0)
            {
                nextRoundStartsIn.Prefix = "Round " + tournamentItem.currentRound + " starts in ";
            }
            else
            {
                nextRoundStartsIn.Prefix = "Trial Round starts in ";
            }            
            nextRoundStartsIn.CountdownTimeInMilli = tournamentItem.startsIn;
            nextRoundStartsIn.StartCountdown();
        }
    }

    private int sortTableList(PairingItem item1, PairingItem item2)
    {
        return item1.tableNumber.CompareTo(item2.tableNumber);
    }

    private void hideAll()
    {
        int totalPairingItems = pairingViewList.Count;
        for (int i = 0; i < totalPairingItems; i++)
        {
            // Clears every pooled row, including ones beyond the data about to be shown, and hides
            // both empty-state messages.
            pairingViewList[i].ClearData();
        }
        
        nextRoundStartsIn.KillTimer(false);
        nextRoundStartsIn.gameObject.SetActive(false);
        roundYetToStart.gameObject.SetActive(false);
    }

    public void SnapToMyPosition()
    {
        if (myPairing != null)
        {
            RectTransform target = myPairing.transform as RectTransform;

            // Forces layout first so the target's world position reflects the rows just filled.
            Canvas.ForceUpdateCanvases();
            Vector2 temp = scrollRect.transform.InverseTransformPoint(target.position);
            // The target's position is read in scroll-view space and offset by one and a half row
            // heights. The content is then shifted by the difference between its own position and
            // that point, which brings the player's row into view.
            temp.y += target.sizeDelta.y * 1.5f;
            contentPanel.anchoredPosition = (Vector2)scrollRect.transform.InverseTransformPoint(contentPanel.position) - temp;
        }
    }

    public void MuteAll(PairingLink exceptMe)
    {
        int totalPairingItems = pairingViewList.Count;

        for (int i = 0; i < totalPairingItems; i++)
        {
            // Silences every row, then restores full volume on the given row.
            pairingViewList[i].SetVolume(0);
        }
        exceptMe.SetVolume(1);
    }
}
