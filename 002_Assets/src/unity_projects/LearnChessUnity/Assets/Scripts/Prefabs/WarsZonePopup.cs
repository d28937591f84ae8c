/*
 * Tabbed lobby popup that shows wars in four scroll panels: the player's running wars, war
 * requests, other players' running wars and the player's war history. Awake builds the panels and
 * an academy/global switch, and the switch's callbacks apply the same filter to all four panels.
 * Each Selected method highlights one tab, slides its panel into view and asks that panel to send
 * its list request. PreselectTheTab runs the same path quietly and then refreshes the request
 * badge from a local database count.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Messages;
using CommonLib;

public class WarZonePopup : BasePopup, AcademyGlobalSwitch.SwitchChanged
{
    [SerializeField]
    private Button myWarsButton, warRequestButton, watchWarButton,
    completedWarsButton;

    /// <summary>
    /// The four panel transforms that ViewUtils.SlidePanels chooses between; filled in Awake.
    /// </summary>
    private List<Transform> panelList = new List<Transform>();

    [SerializeField]
    private Image myWarsSelectedImage, warRequestSelectedImage, watchWarSelectedImage,
    completedWarSelectedImage;

    [SerializeField]
    private GameObject myWarsNotifIcon;

    [SerializeField]
    private Text myWarsNotifText;

    [SerializeField]
    private GameObject warRequestsNotifIcon;

    [SerializeField]
    private Text warRequestsNotifText;

    [SerializeField]
    private GameObject watchWarNotifIcon;

    [SerializeField]
    private Text watchWarNotifText;

    [SerializeField]
    private GameObject warsListHolder, createWarButton;

    [SerializeField]
    private Transform switchHolder;

    /// <summary>
    /// The tab now shown; overwritten by PreselectTheTab and by each Selected method.
    /// </summary>
    private MessageDataConstants.WarsListType currentTabType = MessageDataConstants.WarsListType.MyRunningWars;
    private WarsScrollPanel myWarsList, warRequestsList, watchWarsList, completedWarsList;
    private AcademyGlobalSwitch academyGlobalSwitch;
    /// <summary>
    /// True only while PreselectTheTab runs. The Selected methods then skip the click sound and
    /// tracking, pass false as the third SlidePanels argument, and re-request an already selected
    /// tab.
    /// </summary>
    private bool isPreselecting;

    protected override void Awake()
    {
        // All four panels share one holder; each is bound to one list type next, so its own
        // request fetches the matching list.
        myWarsList = PrefabHandler.Instance.getNewPrefab<WarsScrollPanel>(warsListHolder.transform, true);
        warRequestsList = PrefabHandler.Instance.getNewPrefab<WarsScrollPanel>(warsListHolder.transform, true);
        watchWarsList = PrefabHandler.Instance.getNewPrefab<WarsScrollPanel>(warsListHolder.transform, true);
        completedWarsList = PrefabHandler.Instance.getNewPrefab<WarsScrollPanel>(warsListHolder.transform, true);

        myWarsList.SetPanelType(MessageDataConstants.WarsListType.MyRunningWars);
        warRequestsList.SetPanelType(MessageDataConstants.WarsListType.WarRequests);
        watchWarsList.SetPanelType(MessageDataConstants.WarsListType.OtherRunningWars);
        completedWarsList.SetPanelType(MessageDataConstants.WarsListType.MyWarsHistory);

        panelList.Add(myWarsList.transform);
        panelList.Add(completedWarsList.transform);
        panelList.Add(warRequestsList.transform);
        panelList.Add(watchWarsList.transform);

        // SetCallback(this) registers this popup as the switch's SwitchChanged listener, which is
        // how the filter methods below are reached.
        academyGlobalSwitch = PrefabHandler.Instance.getNewPrefab<AcademyGlobalSwitch>(switchHolder, true);
        academyGlobalSwitch.SetCallback(this);

        base.Awake();
    }

    public void PreselectTheTab(MessageDataConstants.WarsListType tabType)
    {
        // Stored before the switch, so an enum value not listed below still updates the field and
        // the badge but selects no tab.
        currentTabType = tabType;

        isPreselecting = true;
        switch (currentTabType)
        {
            case MessageDataConstants.WarsListType.MyRunningWars:
                SelectedMyWars();
                break;
            case MessageDataConstants.WarsListType.WarRequests:
                SelectedWarRequest();
                break;
            case MessageDataConstants.WarsListType.MyWarsHistory:
                SelectedCompletedWar();
                break;
            case MessageDataConstants.WarsListType.OtherRunningWars:
                SelectedWatchWar();
                break;
        }
        // Cleared right after the synchronous switch so that later user clicks behave normally
        // again.
        isPreselecting = false;
        UpdateWarRequestNotifIcon();
    }

    public void UpdateWarRequestNotifIcon()
    {
        // For a count of 3 the badge shows "3"; zero or a negative count hides it and blanks its
        // text.
        int count = SQLConnection.Instance.GetGameRequestCount();

        if (count > 0)
        {
            warRequestsNotifIcon.SetActive(true);
            warRequestsNotifText.text = "" + count;
        }
        else
        {
            warRequestsNotifIcon.SetActive(false);
            warRequestsNotifText.text = "";
        }
    }

    public void ReceivedMyWarsList(MyWarsResponse warsResponse)
    {
        // Only the running-wars panel is fed from this response; the other panels are not touched
        // here.
        myWarsList.SetWarsList(warsResponse.warsList);
    }

    public void UpdatePresentGameLink(BaseGameLink gameLink)
    {
        // Offers the link to each panel in turn and stops at the first one that returns true, in
        // the order requests, running, history, watch; if none accepts it, nothing happens.
        if (warRequestsList.UpdatePresentGameLink(gameLink))
        {
            return;
        }
        
        if (myWarsList.UpdatePresentGameLink(gameLink))
        {            
            return;
        }
        
        if (completedWarsList.UpdatePresentGameLink(gameLink))
        {
            return;
        }
        
        if (watchWarsList.UpdatePresentGameLink(gameLink))
        {            
            return;
        }
    }

    public void SelectedMyWars()
    {
        // The same pattern is repeated in all four Selected methods; only SelectedWarRequest also
        // logs a tracking event.
        if (!isPreselecting)
        {
            AudioObject.Instance.PlayButtonClick();
        }
        // The highlight image serves as the "tab active" flag: clicking the active tab again does
        // nothing, except during a preselect, when the list is requested again to refresh it.
        if (!myWarsSelectedImage.gameObject.activeSelf)
        {
            // Clears all four highlights first so that only one tab stays marked.
            clearAllSelection();
            currentTabType = MessageDataConstants.WarsListType.MyRunningWars;

            ViewUtils.SlidePanels(panelList, myWarsList.transform, !isPreselecting);
            myWarsSelectedImage.gameObject.SetActive(true);
            // As the last sibling, this button is drawn above the other tab buttons.
            myWarsButton.transform.SetAsLastSibling();
            myWarsList.SendWarRequest();
        }
        else
        {
            if (isPreselecting)
            {
                myWarsList.SendWarRequest();
            }
        }
    }

    public void SelectedWarRequest()
    {
        if (!isPreselecting)
        {
            AudioObject.Instance.PlayButtonClick();

            // A userType above 1 is logged as academy membership; for example, userType 2 logs
            // "True" and userType 1 logs "False".
            bool isAcademyMember = (PlayerInfo.Instance.userType > 1);

            TrackingUtility.Instance.LogEvent("ClickedRequestsTab", "Lobby", "", "", isAcademyMember.ToString(), "");
        }
        if (!warRequestSelectedImage.gameObject.activeSelf)
        {
            clearAllSelection();
            currentTabType = MessageDataConstants.WarsListType.WarRequests;

            ViewUtils.SlidePanels(panelList, warRequestsList.transform, !isPreselecting);
            warRequestSelectedImage.gameObject.SetActive(true);
            warRequestButton.transform.SetAsLastSibling();
            warRequestsList.SendWarRequest();
        }
        else
        {
            if (isPreselecting)
            {
                warRequestsList.SendWarRequest();
            }
        }
    }

    public void SelectedWatchWar()
    {
        if (!isPreselecting)
        {
            AudioObject.Instance.PlayButtonClick();
        }
        if (!watchWarSelectedImage.gameObject.activeSelf)
        {
            clearAllSelection();
            currentTabType = MessageDataConstants.WarsListType.OtherRunningWars;

            ViewUtils.SlidePanels(panelList, watchWarsList.transform, !isPreselecting);
            watchWarSelectedImage.gameObject.SetActive(true);
            watchWarButton.transform.SetAsLastSibling();
            watchWarsList.SendWarRequest();
        }
        else
        {
            if (isPreselecting)
            {
                watchWarsList.SendWarRequest();
            }
        }
    }

    public void SelectedCompletedWar()
    {
        if (!isPreselecting)
        {
            AudioObject.Instance.PlayButtonClick();
        }
        if (!completedWarSelectedImage.gameObject.activeSelf)
        {
            clearAllSelection();
            currentTabType = MessageDataConstants.WarsListType.MyWarsHistory;

            ViewUtils.SlidePanels(panelList, completedWarsList.transform, !isPreselecting);
            completedWarSelectedImage.gameObject.SetActive(true);
            completedWarsButton.transform.SetAsLastSibling();
            completedWarsList.SendWarRequest();
        }
        else
        {
            if (isPreselecting)
            {
                completedWarsList.SendWarRequest();
            }
        }
    }

    /// <summary>
    /// Only hides the highlight images; panel positions and currentTabType are left for the caller
    /// to set.
    /// </summary>
    private void clearAllSelection()
    {
        myWarsSelectedImage.gameObject.SetActive(false);
        warRequestSelectedImage.gameObject.SetActive(false);
        watchWarSelectedImage.gameObject.SetActive(false);
        completedWarSelectedImage.gameObject.SetActive(false);
    }

    public void onClickCreateWar()
    {
        AudioObject.Instance.PlayButtonClick();
        BaseController.Instance.ShowCreateWarPopup(createWarButton, null);

        // Same membership test as in SelectedWarRequest, logged after the create popup has been
        // requested.
        bool isAcademyMember = (PlayerInfo.Instance.userType > 1);

        TrackingUtility.Instance.LogEvent("ClickedCreateWar", "Lobby", "WarZonePopup", "", isAcademyMember.ToString(), "");
    }

    public void AcademySelected()
    {
        // The filter is applied to every panel, including hidden ones, so switching tabs keeps the
        // chosen filter.
        myWarsList.ShowOnlyAcademyWars();
        completedWarsList.ShowOnlyAcademyWars();
        watchWarsList.ShowOnlyAcademyWars();
        warRequestsList.ShowOnlyAcademyWars();
    }

    public void GlobalSelected()
    {
        // Mirrors AcademySelected for the global-only filter.
        myWarsList.ShowOnlyGlobalWars();
        completedWarsList.ShowOnlyGlobalWars();
        watchWarsList.ShowOnlyGlobalWars();
        warRequestsList.ShowOnlyGlobalWars();
    }

    public void BothSelected()
    {
        // Removes either filter from all four panels.
        myWarsList.ShowAllWars();
        completedWarsList.ShowAllWars();
        watchWarsList.ShowAllWars();
        warRequestsList.ShowAllWars();
    }

    public override void hidePopup()
    {
        base.hidePopup();
        // The close event is logged after the base hide has run.
        TrackingUtility.Instance.LogEvent("WarZoneClosed", "LobbyView", "", "", "0");
    }
}
