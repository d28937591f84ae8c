/*
 * Builds the slide-out menu from the stored ABFeatures message, whose menuList names the allowed
 * entries in display order. Awake reorders the entry objects once to match that order. On each
 * opening, SlidePopup hides everything and picks the entry list and labels for the current
 * controller (lobby, game table or tournament lobby). It then shows each entry that both lists
 * allow and that passes its own user or institution check, and sizes the popup to the visible
 * count. Each click handler plays the button sound and forwards to a controller. Most handlers
 * close the popup first, which also logs a close event through the hidePopup override.
 */
using CommonLib;
using Messages;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MenuPopUp : BasePopup
{
    [SerializeField] private GameObject profile;
    [SerializeField] private GameObject goPremium;
    [SerializeField] private GameObject myWars;
    [SerializeField] private GameObject leaderboard;
    [SerializeField] private GameObject statistics;
    [SerializeField] private GameObject academies;
    [SerializeField] private GameObject members;
    [SerializeField] private GameObject friends;
    [SerializeField] private GameObject tutorial;
    [SerializeField] private GameObject settings;
    [SerializeField] private GameObject rateUs;
    [SerializeField] private GameObject appInfo;
    [SerializeField] private GameObject support;
    [SerializeField] private GameObject logout;

    [SerializeField] private Text profileText;
    [SerializeField] private Image profilePic;
    [SerializeField] private Text myWarsText;
    [SerializeField] private Text leaderboardText;
    [SerializeField] private Text logoutText;
    [SerializeField] private Text friendsText;
    [SerializeField] private Text infoText;

    /// <summary>
    /// Popup height is MIN_HEIGHT plus INCREMENT_HEIGHT per visible entry, capped at MAX_HEIGHT.
    /// </summary>
    private const int MAX_HEIGHT = 1206;
    private const int MIN_HEIGHT = 76;
    private const int INCREMENT_HEIGHT = 110;

    protected override void Awake()
    {
        // Needs the ABFeatures message to be stored already; its menuList holds the integer values
        // of MenuList.
        ABFeatures message = GlobalData.Instance.GetStoredSocketMessage<ABFeatures>();

        // Entries are placed in increasing index, so each lands at position i after the earlier
        // ones are in place, and the listed entries end up as the first children in list order;
        // values with no case are skipped and leave their objects where they are.
        for (int i = 0, size = message.menuList.Count; i < size; i++)
        {
            switch ((MessageDataConstants.MenuList)message.menuList[i])
            {
                case MessageDataConstants.MenuList.Profile:
                    profile.transform.SetSiblingIndex(i);
                    break;
                case MessageDataConstants.MenuList.GoPremium:
                    goPremium.transform.SetSiblingIndex(i);
                    break;
                case MessageDataConstants.MenuList.MyWars:
                    myWars.transform.SetSiblingIndex(i);
                    break;
                case MessageDataConstants.MenuList.Leaderboard:
                    leaderboard.transform.SetSiblingIndex(i);
                    break;
                case MessageDataConstants.MenuList.Statistics:
                    statistics.transform.SetSiblingIndex(i);
                    break;
                case MessageDataConstants.MenuList.Academies:
                    academies.transform.SetSiblingIndex(i);
                    break;
                case MessageDataConstants.MenuList.Members:
                    members.transform.SetSiblingIndex(i);
                    break;
                case MessageDataConstants.MenuList.Friends:
                    friends.transform.SetSiblingIndex(i);
                    break;
                case MessageDataConstants.MenuList.Tutorial:
                    tutorial.transform.SetSiblingIndex(i);
                    break;
                case MessageDataConstants.MenuList.Settings:
                    settings.transform.SetSiblingIndex(i);
                    break;
                case MessageDataConstants.MenuList.RateUs:
                    rateUs.transform.SetSiblingIndex(i);
                    break;
                case MessageDataConstants.MenuList.AppInfo:
                    appInfo.transform.SetSiblingIndex(i);
                    break;
                case MessageDataConstants.MenuList.Support:
                    support.transform.SetSiblingIndex(i);
                    break;
                case MessageDataConstants.MenuList.Logout:
                    logout.transform.SetSiblingIndex(i);
                    break;
            }
        }
        base.Awake();
    }

    public override void SlidePopup(int slidePlace)
    {
        // Every entry starts hidden and the four relabelled texts are reset, so an entry or label
        // from an earlier context does not carry over.
        clearAll();
        ABFeatures message = GlobalData.Instance.GetStoredSocketMessage<ABFeatures>();

        myWarsText.text = "My Wars";
        leaderboardText.text = "Leaderboard";
        logoutText.text = "Exit Chess Era";
        friendsText.text = "Friends";

        // The context list decides which entries may appear at all and ABFeatures.menuList filters
        // it further; the visual order still comes from Awake, not from this list.
        List<MessageDataConstants.MenuList> menuList = ValueConstants.LOBBY_MENU_LIST;

        if (BaseController.Instance is GameTableController)
        {
            // In a game, the exit entry ends an online coaching session or otherwise returns to
            // the lobby.
            logoutText.text = GameTableController.Instance.IsOnlineCoaching? "End Session" : "Back to Lobby";
            menuList = ValueConstants.GAME_MENU_LIST;
        }
        else if (BaseController.Instance is TournamentLobbyController)
        {
            myWarsText.text = "Previous Rounds";
            leaderboardText.text = "Other Tournaments";
            logoutText.text = "Back to Lobby";
            friendsText.text = "Watch All";
            menuList = ValueConstants.TOURNAMENT_LOBBY_MENU_LIST;
        }

        int menuListSize = menuList.Count;

        int activeMenuCount = 0;

        for (int i = 0; i < menuListSize; i++)
        {
            // An entry is shown only when both the context list and the server list contain it.
            if (message.menuList.Contains((int)menuList[i]))
            {
                MessageDataConstants.MenuList menu = menuList[i];

                switch (menu)
                {
                    case MessageDataConstants.MenuList.Profile:
                        profile.SetActive(true);
                        activeMenuCount++;
                        profileText.text = PlayerInfo.Instance.name;
                        ImageHandler.Instance.DownloadProfilePic(PlayerInfo.Instance.playerId, PlayerInfo.Instance.fbID, PlayerInfo.Instance.profileImageType, profilePic);
                        break;
                    case MessageDataConstants.MenuList.GoPremium:
                        goPremium.SetActive(true);
                        activeMenuCount++;
                        break;
                    case MessageDataConstants.MenuList.MyWars:
                        if(BaseController.Instance is TournamentLobbyController && TournamentLobbyController.Instance.TournamentItem.currentRound <= 1)
                        {
                            // continue here skips the rest of this loop iteration, so a rejected
                            // entry stays hidden and is not counted; previous rounds exist only
                            // from round 2 on.
                            continue;
                        }
                        myWars.SetActive(true);
                        activeMenuCount++;
                        break;
                    case MessageDataConstants.MenuList.Leaderboard:
                        // In the tournament lobby this entry lists other tournaments and is always
                        // shown; elsewhere it needs a positive CurrentInstitutionID.
                        if (!(BaseController.Instance is TournamentLobbyController) && GlobalData.Instance.CurrentInstitutionID <= 0)
                        {
                            continue;
                        }
                        else
                        {
                            leaderboard.SetActive(true);
                            activeMenuCount++;
                        }
                        break;
                    case MessageDataConstants.MenuList.Statistics:
                        // Only userType 3 sees statistics.
                        if(PlayerInfo.Instance.userType != 3)
                        {
                            continue;
                        }
                        statistics.SetActive(true);
                        activeMenuCount++;
                        break;
                    case MessageDataConstants.MenuList.Academies:
                        MyInstitutionsResponse institutions = GlobalData.Instance.GetStoredSocketMessage<MyInstitutionsResponse>();
                        // Switching academies is offered only when the stored institutions reply
                        // exists and lists more than one institution.
                        if (institutions == null || institutions.institutionList.Count <= 1)
                        {
                            continue;
                        }
                        academies.SetActive(true);
                        activeMenuCount++;
                        break;
                    case MessageDataConstants.MenuList.Members:
                        // Members needs a userType above 1 and a positive institution ID.
                        if (PlayerInfo.Instance.userType <= 1 || GlobalData.Instance.CurrentInstitutionID <= 0)
                        {
                            continue;
                        }
                        members.SetActive(true);
                        activeMenuCount++;
                        break;
                    case MessageDataConstants.MenuList.Friends:
                        // Friends is shown when userType is above 1 or the institution ID is
                        // exactly 1.
                        if (PlayerInfo.Instance.userType <= 1 && GlobalData.Instance.CurrentInstitutionID != 1)
                        {
                            continue;
                        }
                        friends.SetActive(true);
                        activeMenuCount++;
                        break;
                    case MessageDataConstants.MenuList.Tutorial:
                        tutorial.SetActive(true);
                        activeMenuCount++;
                        break;
                    case MessageDataConstants.MenuList.Settings:
                        settings.SetActive(true);
                        activeMenuCount++;
                        break;
                    case MessageDataConstants.MenuList.RateUs:
                        rateUs.SetActive(true);
                        activeMenuCount++;
                        break;
                    case MessageDataConstants.MenuList.AppInfo:
                        appInfo.SetActive(true);
                        activeMenuCount++;
                        break;
                    case MessageDataConstants.MenuList.Support:
                        support.SetActive(true);
                        activeMenuCount++;
                        break;
                    case MessageDataConstants.MenuList.Logout:
                        logout.SetActive(true);
                        activeMenuCount++;
                        break;
                }
            }
        }

        // E.g. 5 visible entries give 76 + 5 * 110 = 626; 11 would give 1286, which is capped to
        // 1206.
        int newHeight = MIN_HEIGHT + activeMenuCount * INCREMENT_HEIGHT;
        if(newHeight > MAX_HEIGHT)
        {
            newHeight = MAX_HEIGHT;
        }
        // The new height is applied before the base slide, so the popup opens at its final size.
        popupSize.y = newHeight;
        updateView();
        base.SlidePopup(slidePlace);
    }

    private void clearAll()
    {
        profile.SetActive(false);
        goPremium.SetActive(false);
        myWars.SetActive(false);
        leaderboard.SetActive(false);
        statistics.SetActive(false);
        academies.SetActive(false);
        members.SetActive(false);
        friends.SetActive(false);
        tutorial.SetActive(false);
        settings.SetActive(false);
        rateUs.SetActive(false);
        appInfo.SetActive(false);
        support.SetActive(false);
        logout.SetActive(false);
    }

    /// <summary>
    /// Closes first, then asks the controller for profile data and logs the click; the close logs
    /// its own event as well.
    /// </summary>
    public void OnProfileClick()
    {
        hidePopup();
        AudioObject.Instance.PlayButtonClick();
        BaseController.Instance.requestProfileInfo();
        TrackingUtility.Instance.LogEvent("ClickedProfileButton", "MenuView", "", "", "");
    }

    public void OnGoPremiumClick()
    {
        AudioObject.Instance.PlayButtonClick();
        Debug.Log("Go Premium");
    }

    /// <summary>
    /// In the tournament lobby this entry reads "Previous Rounds" and requests the earlier round's
    /// pairings; elsewhere it opens the running wars list.
    /// </summary>
    public void OnMyWarsClick()
    {
        hidePopup();
        AudioObject.Instance.PlayButtonClick();

        if (BaseController.Instance is TournamentLobbyController)
        {
            TournamentLobbyController.Instance.RequestPreviousRoundPairingList();
        }
        else
        {
            BaseController.Instance.ShowWarZonePopup(MessageDataConstants.WarsListType.MyRunningWars);
        }
    }

    /// <summary>
    /// Mirrors the relabelling in SlidePopup: other tournaments in the tournament lobby, otherwise
    /// the leaderboard for this player and institution.
    /// </summary>
    public void OnLeaderboardClick()
    {
        hidePopup();
        AudioObject.Instance.PlayButtonClick();

        if (BaseController.Instance is TournamentLobbyController)
        {
            BaseController.Instance.ShowTournamentListPopup(GlobalData.Instance.GetStoredSocketMessage<TournamentListResponse>(), TournamentLobbyController.Instance.TournamentItem);
        }
        else
        {
            BaseController.Instance.RequestLeaderboard(PlayerInfo.Instance.playerId, GlobalData.Instance.CurrentInstitutionID);
        }
    }

    /// <summary>
    /// Opens the finished-wars history list.
    /// </summary>
    public void onCompletedGamesClick()
    {
        hidePopup();
        AudioObject.Instance.PlayButtonClick();
        BaseController.Instance.ShowWarZonePopup(MessageDataConstants.WarsListType.MyWarsHistory);
    }

    /// <summary>
    /// Unlike most handlers, this one leaves the menu open while the progress items popup is shown.
    /// </summary>
    public void OnStatisticsClick()
    {
        AudioObject.Instance.PlayButtonClick();
        LobbyController.Instance.ShowEditProgressItemsPopup();
    }

    public void OnAcademiesClick()
    {
        hidePopup();
        AudioObject.Instance.PlayButtonClick();
        LobbyController.Instance.ShowMyAcademyListPopup();
    }

    public void OnMembersClick()
    {
        hidePopup();
        AudioObject.Instance.PlayButtonClick();
        LobbyController.Instance.RequestForMembersListWindow();
    }

    /// <summary>
    /// Only the tournament lobby acts on this entry, labelled "Watch All" there; in other contexts
    /// the click just closes the menu.
    /// </summary>
    public void OnFriendsClick()
    {
        hidePopup();
        AudioObject.Instance.PlayButtonClick();

        if (BaseController.Instance is TournamentLobbyController)
        {
            TournamentLobbyController.Instance.ShowWatchAllTournamentPlayersPopup();
        }
    }

    public void OnTutorialClick()
    {
        AudioObject.Instance.PlayButtonClick();
        Debug.Log("Tutorial");
    }

    public void OnSettingsClick()
    {
        hidePopup();
        AudioObject.Instance.PlayButtonClick();
        BaseController.Instance.ShowSettingsPopUp();
        TrackingUtility.Instance.LogEvent("SettingWindow", "SettingPopUp", "", "", "0");
    }

    public void OnRateUs()
    {
        hidePopup();
        AudioObject.Instance.PlayButtonClick();
        LobbyController.Instance.RequestRateUs();
    }

    public void OnAppInfoClick()
    {
        hidePopup();
        AudioObject.Instance.PlayButtonClick();
        Debug.Log("AppInfo");
    }

    public void OnSupportClick()
    {
        hidePopup();
        AudioObject.Instance.PlayButtonClick();
        // Opens a support mail, passing an empty string, and logs the click.
        Utilities.SendSupportMail("");
        TrackingUtility.Instance.LogEvent("ClickedSupport", "LobbyMenuView", "", "", "");
    }

    /// <summary>
    /// Delegates to the controller's exit handling, which SlidePopup labels as exit, end session or
    /// back to lobby depending on context.
    /// </summary>
    public void OnLogoutClick()
    {
        hidePopup();
        AudioObject.Instance.PlayButtonClick();
        BaseController.Instance.OnExitClick();
    }

    /// <summary>
    /// Every close, whether from a handler or from elsewhere, logs the close tracking event after
    /// the base popup hides.
    /// </summary>
    public override void hidePopup()
    {
        base.hidePopup();
        TrackingUtility.Instance.LogEvent("ClosedProfilePopup", "MenuView", "", "", "0");
    }
}
