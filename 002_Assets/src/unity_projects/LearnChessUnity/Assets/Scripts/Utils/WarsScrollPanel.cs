/*
 * Fills a scroll list with chess war entries of one list type, chosen through SetPanelType, which
 * must be called first because SendWarRequest, canShowLink and addGameLink all switch on that
 * type. Game link views are pooled in warList, and usedLinks marks the ones currently bound to
 * data, so later loads rebind idle views before creating new ones. PGN entries are pooled in
 * pgnWarList in a similar way. Coroutines spread the binding over several frames. Each load or
 * update ends by toggling the empty-list placeholder in setEmptyMessage and scrolling back to the
 * top.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Messages;
using CommonLib;

public class WarsScrollPanel : MonoBehaviour
{
    [SerializeField]
    private Transform listHolder;

    [SerializeField]
    private ScrollRect scroll;

    [SerializeField]
    private Text emptyMessage;

    [SerializeField]
    private GameObject emptyListHolder;

    [SerializeField]
    private Image arrow;
    
    /// <summary>
    /// warList holds every game link view ever created, including idle ones, while usedLinks holds
    /// only those bound to current data.
    /// </summary>
    private List<GameLinkPrefab> warList = new List<GameLinkPrefab>();
    private List<PGNLinkPrefab> pgnWarList = new List<PGNLinkPrefab>();
    private HashSet<GameLinkPrefab> usedLinks = new HashSet<GameLinkPrefab>();
    /// <summary>
    /// The two filters are read when a link is added and are set by the Show methods.
    /// </summary>
    private bool showAcademyWars = true, showGlobalWars = true;
    private MessageDataConstants.WarsListType warsListType;

    public void SetPanelType(MessageDataConstants.WarsListType warType)
    {
        warsListType = warType;
    }

    /// <summary>
    /// For MyRunningWars this method only sends MyWarsRequest and sets the message, and for
    /// UploadedWars it only sets the message. The other three types load their rows from the local
    /// database and pass them straight to SetWarsList.
    /// </summary>
    public void SendWarRequest()
    {
        arrow.gameObject.SetActive(true);

        switch (warsListType)
        {
            case MessageDataConstants.WarsListType.MyRunningWars:
                MessageHandler.Instance.SendMessage(new MyWarsRequest(), true);
                emptyMessage.text = "No Running Wars.\nTry creating a war.";
                break;
            case MessageDataConstants.WarsListType.MyWarsHistory:
                SetWarsList(SQLConnection.Instance.GetCompletedGames());
                emptyMessage.text = "You did not complete any wars.\nTry creating a war.";
                break;
            case MessageDataConstants.WarsListType.OtherRunningWars:
                SetWarsList(SQLConnection.Instance.GetRunningWars());
                emptyMessage.text = "No wars running in your group.\nTry creating a war.";
                break;
            case MessageDataConstants.WarsListType.WarRequests:
                SetWarsList(SQLConnection.Instance.GetGameRequests());
                emptyMessage.text = "You do not have any war requests.\nTry creating a war.";
                break;
            case MessageDataConstants.WarsListType.UploadedWars:
                emptyMessage.text = "You have not uploaded any wars.\nTry uploading from PGN.";
                break;
        }
    }

    public void RefreshListView(bool isCourseList)
    {
        for (int i = 0; i < pgnWarList.Count; i++)
        {
            pgnWarList[i].RefreshView(isCourseList);
        }
    }

    public void FlipArrow()
    {
        // The Y scale is set to -1 each time, so a second call leaves the holder flipped rather
        // than flipping it back.
        emptyListHolder.transform.localScale = new Vector3(1, -1, 1);
    }

    public void SetUploadedGameData(List<PGNLinkData> gameDataList, CommonUtils.GenericCallback selectCallback, bool showEmptyListHolder, bool isCourseQuestionList, CommonUtils.GenericCallbackWithData assignClickCallback)
    {
        // This only shows the placeholder early. setEmptyMessage at the end of the coroutine shows
        // it again whenever no view is active, even if showEmptyListHolder was false.
        emptyListHolder.gameObject.SetActive(showEmptyListHolder && (gameDataList.Count <= 0));

        StartCoroutine(preparePGNWarsList(gameDataList, selectCallback, isCourseQuestionList, assignClickCallback));
    }

    private IEnumerator preparePGNWarsList(List<PGNLinkData> gameDataList, CommonUtils.GenericCallback selectCallback, bool isCourseQuestionList, CommonUtils.GenericCallbackWithData assignClickCallback)
    {
        int totalLinks = pgnWarList.Count;
        int totalGameData = gameDataList.Count;

        // Existing views are rebound first. With 30 views and 45 entries, 30 views are reused and
        // 15 are created. With 30 views and 10 entries, 10 are rebound and 20 stay hidden.
        int min = (totalLinks < totalGameData) ? totalLinks : totalGameData;

        for (int i = 0; i < totalLinks; i++)
        {
            pgnWarList[i].gameObject.SetActive(false);
        }

        for (int i = 0; i < min; i++)
        {
            // The coroutine yields once every 25 items. Because this includes i = 0, even the
            // first item is bound a frame later.
            if (i % 25 == 0)
            {
                yield return null;
            }

            PGNLinkPrefab pgnLink = pgnWarList[i];
            pgnLink.SetPGNLink(gameDataList[i], selectCallback, isCourseQuestionList, assignClickCallback);
            pgnLink.gameObject.SetActive(true);
        }

        // new list
        List<PGNLinkPrefab> newLinkPrefabs = PrefabHandler.Instance.getPrefabList<PGNLinkPrefab>(totalGameData - totalLinks, listHolder, true);

        // i keeps the absolute entry index, so the 25-item yield continues across both loops. When
        // there are no more entries than views, this loop runs zero times.
        for (int i = totalLinks, j = 0; i < totalGameData; i++, j++)
        {
            if (i % 25 == 0)
            {
                yield return null;
            }

            PGNLinkPrefab pgnLink = newLinkPrefabs[j];
            pgnLink.SetPGNLink(gameDataList[i], selectCallback, isCourseQuestionList, assignClickCallback);
            pgnLink.gameObject.SetActive(true);

            pgnWarList.Add(pgnLink);
        }

        setEmptyMessage();
        scrollToTop();
    }

    /// <summary>
    /// Each pooled PGN view is selected or deselected, including hidden ones.
    /// </summary>
    public void SelectAll(bool select)
    {
        int length = pgnWarList.Count;

        if (select)
        {
            for (int i = 0; i < length; i++)
            {
                pgnWarList[i].SelectPGN();
            }
        }
        else
        {
            for (int i = 0; i < length; i++)
            {
                pgnWarList[i].DeselectPGN();
            }
        }
    }

    /// <summary>
    /// The loop has no break, so every view carrying this ID is updated. A view stays in usedLinks
    /// only while it is expanded. An unseen but showable link is added at the top. The return value
    /// is canShowLink's answer, narrowed by addGameLink only on that add path.
    /// </summary>
    public bool UpdatePresentGameLink(BaseGameLink gameLink)
    {
        bool foundMatch = false, isShowable = canShowLink(gameLink), isMatch;

        int length = warList.Count;
        for (int i = 0; i < length; i++)
        {
            isMatch = (warList[i].GameLinkID == gameLink.gameLinkId);

            if (isMatch)
            {
                if (isShowable)
                {
                    int joinType = warList[i].JoinType;
                    // If the stored join type and the incoming status are 1 and 2 in either order,
                    // the status is rewritten to 3. For example, join type 1 with status 2 becomes
                    // 3 before SetGameLink sees it.
                    if ((joinType == 1 && gameLink.joinStatus == 2) || (joinType == 2 && gameLink.joinStatus == 1))
                    {
                        gameLink.joinStatus = 3;
                    }

                    // Outside WarRequests a link is expanded whatever SetGameLink returns. In
                    // WarRequests, a false result shrinks the view and frees it.
                    if (warList[i].SetGameLink(gameLink) || warsListType != MessageDataConstants.WarsListType.WarRequests)
                    {
                        warList[i].ExpandMe(true);
                        warList[i].transform.SetAsFirstSibling();
                        usedLinks.Add(warList[i]);
                    }
                    else
                    {
                        warList[i].ShrinkMe(true);
                        usedLinks.Remove(warList[i]);
                    }
                }
                else
                {
                    warList[i].ShrinkMe(true);
                    usedLinks.Remove(warList[i]);
                }

                foundMatch = true;
            }
        }

        if (!foundMatch && isShowable)
        {
            isShowable = isShowable && addGameLink(gameLink, true);
        }

        setEmptyMessage();
        scrollToTop();

        return isShowable;
    }

    /// <summary>
    /// The items are copied into a new list because a List&lt;GameLink&gt; cannot be passed where a
    /// List&lt;BaseGameLink&gt; is expected.
    /// </summary>
    public void SetWarsList(List<Messages.GameLink> warDataList)
    {
        List<BaseGameLink> baseLinks = new List<BaseGameLink>();
        for (int i = 0; i < warDataList.Count; i++)
        {
            baseLinks.Add(warDataList[i]);
        }

        SetWarsList(baseLinks);
    }

    public void SetWarsList(List<BaseGameLink> warDataList)
    {
        PopupLayer.Instance.HideBusyCursor();
        int totalWars = warDataList.Count;

        // All views are hidden and usedLinks is cleared, so every pooled view becomes free for
        // rebinding.
        for (int i = 0; i < warList.Count; i++)
        {
            warList[i].gameObject.SetActive(false);
        }

        usedLinks.Clear();
        emptyListHolder.gameObject.SetActive(warDataList.Count <= 0);
        
        StartCoroutine(prepareWarsList(totalWars, warDataList));
    }

    private IEnumerator prepareWarsList(int totalWars, List<BaseGameLink> warDataList)
    {
        // One link is added per frame, walking the data from last to first.
        for (int i = totalWars - 1; i >= 0; i--)
        {
            yield return null;
            addGameLink(warDataList[i]);
        }

        setEmptyMessage();
        scrollToTop();
    }

    private bool addGameLink(BaseGameLink baseGameLink, bool setAsFirstSibling = false)
    {
        bool isShowable = canShowLink(baseGameLink);

        if (isShowable)
        {
            // Institution ID 0 marks a global war, and one equal to the current institution marks
            // an academy war. Links from any other institution are bound and marked used but kept
            // inactive.
            bool setActive = (showGlobalWars && baseGameLink.institutionId == 0) || ((showAcademyWars) && (baseGameLink.institutionId == GlobalData.Instance.CurrentInstitutionID));

            int length = warList.Count;
            GameLinkPrefab gameLink = null;

            // The first free view is remembered while scanning. A used view with the same game
            // link ID overrides it and stops the scan, so an existing binding is updated in place
            // instead of being duplicated.
            for (int i = 0; i < length; i++)
            {
                if (!usedLinks.Contains(warList[i]))
                {
                    if (gameLink == null)
                    {
                        gameLink = warList[i];
                    }
                    continue;
                }

                if (warList[i].GameLinkID == baseGameLink.gameLinkId)
                {
                    gameLink = warList[i];
                    
                    int joinType = warList[i].JoinType;
                    
                    if ((joinType == 1 && baseGameLink.joinStatus == 2) || (joinType == 2 && baseGameLink.joinStatus == 1))
                    {
                        baseGameLink.joinStatus = 3;
                    }

                    break;
                }
            }

            // A new prefab is created only when no view is free and none matches.
            if (gameLink == null)
            {
                gameLink = PrefabHandler.Instance.getNewPrefab<GameLinkPrefab>(listHolder, true);
                warList.Add(gameLink);
            }

            usedLinks.Add(gameLink);
            gameLink.gameObject.SetActive(setActive);

            if (setAsFirstSibling)
            {
                gameLink.transform.SetAsFirstSibling();
            }

            // In WarRequests a rejected SetGameLink shrinks the view without animation, frees it
            // and reports the link as not shown.
            if (!gameLink.SetGameLink(baseGameLink) && warsListType == MessageDataConstants.WarsListType.WarRequests)
            {
                gameLink.ShrinkMe(false);
                usedLinks.Remove(gameLink);
                isShowable = false;
            }
        }
        
        return isShowable;
    }
    
    private void setEmptyMessage()
    {
        // The placeholder is hidden as soon as any game link or PGN view is active, and shown only
        // when none is.
        int length = warList.Count;

        for (int i = 0; i < length; i++)
        {
            if (warList[i].gameObject.activeSelf)
            {
                emptyListHolder.gameObject.SetActive(false);
                return;
            }
        }

        length = pgnWarList.Count;
        for (int i = 0; i < length; i++)
        {
            if (pgnWarList[i].gameObject.activeSelf)
            {
                emptyListHolder.gameObject.SetActive(false);
                return;
            }
        }
        emptyListHolder.gameObject.SetActive(true);
    }

    public void ShowAllWars()
    {
        showGlobalWars = true;
        showAcademyWars = true;
        int length = warList.Count;
        for (int i = 0; i < length; i++)
        {
            appearanceChangeEffect(warList[i], true, usedLinks.Contains(warList[i]));
        }
    }

    public void ShowOnlyGlobalWars()
    {
        showGlobalWars = true;
        showAcademyWars = false;
        int length = warList.Count;
        for (int i = 0; i < length; i++)
        {
            // This filter relies on each view's isAcademicWar flag, while addGameLink decides
            // visibility from institution IDs.
            appearanceChangeEffect(warList[i], true, usedLinks.Contains(warList[i]) && !warList[i].isAcademicWar);
        }
    }

    public void ShowOnlyAcademyWars()
    {
        showGlobalWars = false;
        showAcademyWars = true;
        int length = warList.Count;
        for (int i = 0; i < length; i++)
        {
            appearanceChangeEffect(warList[i], true, usedLinks.Contains(warList[i]) && warList[i].isAcademicWar);
        }
    }

    private void appearanceChangeEffect(GameLinkPrefab view, bool animate, bool show)
    {
        // Views already in the wanted state are skipped, so setEmptyMessage and scrollToTop run
        // only for views that change.
        if (view.gameObject.activeSelf == show)
        {
            return;
        }

        if (show)
        {
            view.ExpandMe(animate);
        }
        else
        {
            view.ShrinkMe(animate);
        }

        setEmptyMessage();
        scrollToTop(true);
    }

    private void scrollToTop(bool force = false)
    {
        // The scroll reset runs 0.1 seconds later through Scene0Controller. Any exception it
        // throws is logged rather than propagated.
        Scene0Controller.Instance.CallAfterDelay(0.1f, delegate
        {
            try
            {
                scroll.verticalNormalizedPosition = 1;
            }
            catch (System.Exception e)
            {
                Debug.LogError(e.Message + "\n" + e.StackTrace);
            }

        });
    }

    private bool canShowLink(BaseGameLink gameLink)
    {
        // Any status above Completed is rejected before the player check.
        if(gameLink.linkStatus > (int)MessageDataConstants.GameLinkStatus.Completed){
            return false;
        }
        bool isShowable = false;
        bool isCreatedByMe = false;

        // isCreatedByMe becomes true when the current player is on either team, not only when they
        // created the link.
        int length = gameLink.teamAPlayers.Count;
        for (int i = 0; i < length; i++)
        {
            if (gameLink.teamAPlayers[i].playerId == PlayerInfo.Instance.playerId)
            {
                isCreatedByMe = true;
                break;
            }
        }

        if (!isCreatedByMe)
        {
            length = gameLink.teamBPlayers.Count;
            for (int i = 0; i < length; i++)
            {
                if (gameLink.teamBPlayers[i].playerId == PlayerInfo.Instance.playerId)
                {
                    isCreatedByMe = true;
                    break;
                }
            }
        }

        switch (warsListType)
        {
            case MessageDataConstants.WarsListType.MyRunningWars:
                // Here the player must be on a team and the war must be in RegClosed or
                // GameStarted. OtherRunningWars needs the same statuses but requires the player to
                // be on neither team.
                isShowable = (isCreatedByMe && (gameLink.linkStatus == (int)MessageDataConstants.GameLinkStatus.RegClosed || gameLink.linkStatus == (int)MessageDataConstants.GameLinkStatus.GameStarted));
                break;
            case MessageDataConstants.WarsListType.MyWarsHistory:
                isShowable = (isCreatedByMe && gameLink.linkStatus == (int)MessageDataConstants.GameLinkStatus.Completed);
                break;
            case MessageDataConstants.WarsListType.OtherRunningWars:
                isShowable = (!isCreatedByMe && (gameLink.linkStatus == (int)MessageDataConstants.GameLinkStatus.RegClosed || gameLink.linkStatus == (int)MessageDataConstants.GameLinkStatus.GameStarted));
                break;
            case MessageDataConstants.WarsListType.WarRequests:
                // War requests accept any status below GameStarted, whatever the player's team
                // membership.
                isShowable = gameLink.linkStatus < (int)MessageDataConstants.GameLinkStatus.GameStarted;
                break;
            case MessageDataConstants.WarsListType.UploadedWars:
                isShowable = true;
                break;
        }

        return isShowable;
    }
}
