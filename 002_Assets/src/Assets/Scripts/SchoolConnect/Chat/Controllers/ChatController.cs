/*
 * Drives the chat scene: it builds the chat headers and panels, loads chat groups and latest
 * messages from the local database, and switches between the group list, a group's message panel
 * and the group info view. In portrait, one panel fills the screen at a time and the headers are
 * swapped as the panel changes. In landscape, the group list and message panel sit side by side,
 * and the info view slides in from the right. The slide runs frame by frame in Update, driven by
 * the groupInfoSlideType flag. Incoming group and message updates arrive through handleChatGroup
 * and handleSingleChatView, which keep the lists and the open panel current.
 */
using System;
using System.Collections.Generic;
using CommonLib;
using DG.Tweening;
using Messages;
using UnityEngine;
using UnityEngine.UI;

public class ChatController : BaseController
{
    public static new ChatController Instance => (ChatController)instance;

    [SerializeField]
    private Transform divider1;
    [SerializeField]
    private Transform divider2;

    /// <summary>
    /// Must run before any screen change, because every other method uses the panels and widths it
    /// sets up. Portrait or landscape is read once here, so the layout is fixed for the scene's
    /// lifetime.
    /// </summary>
    public override void onSceneLoad(Dictionary<string, object> loadData)
    {
        base.onSceneLoad(loadData);

        // Every header and window is a new instance under layer2. Both group list windows come
        // from the same ChatGroupListWindow prefab.
        chatHeaderGroups = PrefabHandler.Instance.getNewPrefab<ChatHeaderGroups>(layer2.transform);
        chatHeaderSingleChat = PrefabHandler.Instance.getNewPrefab<ChatHeaderSingleChat>(layer2.transform);
        chatHeaderGroupInfo = PrefabHandler.Instance.getNewPrefab<ChatHeaderGroupInfo>(layer2.transform);

        globalGroupListWindow = PrefabHandler.Instance.getNewPrefab<ChatGroupListWindow>(layer2.transform);
        academyGroupListWindow = PrefabHandler.Instance.getNewPrefab<ChatGroupListWindow>(layer2.transform);
        chatListWindow = PrefabHandler.Instance.getNewPrefab<SingleChatListWindow>(layer2.transform);
        chatGroupInfoView = PrefabHandler.Instance.getNewPrefab<ChatGroupInfoView>(layer2.transform);

        chatListWindowTransform = chatListWindow.transform as RectTransform;
        chatGroupInfoTransform = chatGroupInfoView.transform as RectTransform;
        chatHeaderSingleTransform = chatHeaderSingleChat.transform as RectTransform;
        chatHeaderGroupInfoTransform = chatHeaderGroupInfo.transform as RectTransform;

        // The panel widths are derived from the prefab widths. With a 1920 screen and a 600 wide
        // group list, the message panel gets 1920 - (600 + 5) = 1315, which leaves a 5 unit gap
        // for divider1.
        float divider2Size = 5;
        groupListWindowWidth = (academyGroupListWindow.transform as RectTransform).sizeDelta.x;
        singleChatListWindowWidth = GameConstants.TOTAL_SCREEN_WIDTH - (groupListWindowWidth + divider2Size);

        chatGroupInfoViewWidth = (chatGroupInfoView.transform as RectTransform).sizeDelta.x;

        // The rate covers the whole info view width in SLIDE_DURATION seconds. For example, a 300
        // wide view gives 300 / 0.1 = 3000 units per second.
        SLIDE_RATE = chatGroupInfoViewWidth / SLIDE_DURATION;

        if (GlobalData.Instance.IsLandscape)
            {
            SetLandScapeUI();
            }
        else
            {
            // windowList is filled only in portrait. It is the set of full-screen panels handed to
            // ViewUtils.SlidePanels, together with the panel to bring into view.
            windowList.Add(academyGroupListWindow.transform);
            windowList.Add(globalGroupListWindow.transform);
            windowList.Add(chatListWindow.transform);
            windowList.Add(chatGroupInfoView.transform);

            ViewUtils.SetWidth(chatHeaderGroups.transform, GameConstants.TOTAL_SCREEN_WIDTH);
            ViewUtils.SetWidth(chatHeaderSingleChat.transform, GameConstants.TOTAL_SCREEN_WIDTH);
            ViewUtils.SetWidth(chatHeaderGroupInfo.transform, GameConstants.TOTAL_SCREEN_WIDTH);
            divider1.gameObject.SetActive(false);
            divider2.gameObject.SetActive(false);
            }

        // Group data must be loaded before a group is opened or selected below.
        loadChatGroupData();
        if (loadData.ContainsKey("ChatGroupID"))
            {
                // The unboxing cast needs the value to have been stored as a long. A boxed int
                // here would throw InvalidCastException.
                long groupID = (long)loadData["ChatGroupID"];
                ChatGroup chatGroup;
                chatGroup = SQLConnection.Instance.GetChatGroup(groupID);
                ChangeScreenToChatPanel(chatGroup, false);
            }
        else
            {
                ChangeScreenToMainScreen(true, false);
                if (GlobalData.Instance.IsLandscape)
                {
                    academyGroupListWindow.SelectFirstChatGroup();
                }
            }
    }

    /// <summary>
    /// Lays out the landscape layout. The group list is centred so that its left edge sits on
    /// LEFT_END. The message panel and its header get a left pivot so that their x is their left
    /// edge, placed just after the group list. The info view and its header start centred half
    /// their width beyond RIGHT_END, which puts them fully off screen to the right until Update
    /// slides them in.
    /// </summary>
    private void SetLandScapeUI()
    {
        float x = GameConstants.LEFT_END + groupListWindowWidth * 0.5f;
        ViewUtils.SetXPos(academyGroupListWindow.transform, x);
        ViewUtils.SetXPos(globalGroupListWindow.transform, x);
        ViewUtils.SetWidth(chatHeaderGroups.transform, groupListWindowWidth);
        ViewUtils.SetXPos(chatHeaderGroups.transform, x);

        (chatListWindow.transform as RectTransform).pivot = new Vector2(0.0f, 0.5f);
        (chatHeaderSingleChat.transform as RectTransform).pivot = new Vector2(0.0f, 1.0f);
        ViewUtils.SetWidth(chatListWindow.transform, singleChatListWindowWidth);
        ViewUtils.SetXPos(chatListWindow.transform, GameConstants.LEFT_END + groupListWindowWidth);
        ViewUtils.SetWidth(chatHeaderSingleChat.transform, singleChatListWindowWidth);
        ViewUtils.SetXPos(chatHeaderSingleChat.transform, GameConstants.LEFT_END + groupListWindowWidth);

        ViewUtils.SetXPos(chatGroupInfoView.transform, GameConstants.RIGHT_END + chatGroupInfoViewWidth * 0.5f);
        ViewUtils.SetWidth(chatHeaderGroupInfo.transform, chatGroupInfoViewWidth);
        ViewUtils.SetXPos(chatHeaderGroupInfo.transform, GameConstants.RIGHT_END + chatGroupInfoViewWidth * 0.5f);

        divider1.gameObject.SetActive(true);
        // Adding 2.5 puts divider1 in the middle of the 5 unit gap that was kept when
        // singleChatListWindowWidth was worked out.
        ViewUtils.SetXPos(divider1, GameConstants.LEFT_END + groupListWindowWidth + 2.5f);
        divider2.gameObject.SetActive(false);
        ViewUtils.SetXPos(divider2, GameConstants.RIGHT_END);
    }

    public enum CurrentScreenStates
    { AcademyGroupList, GlobalGroupList, ChatPanel, GroupInfo }

    /// <summary>
    /// Time in seconds for the landscape info view to slide fully open or closed. It sets
    /// SLIDE_RATE.
    /// </summary>
    private readonly float SLIDE_DURATION = 0.1f;

    /// <summary>
    /// While this is not None, Update moves the landscape info view one step each frame. Update
    /// puts it back to None once the view reaches its end position.
    /// </summary>
    private ValueConstants.AnimationDirection groupInfoSlideType;
    private float SLIDE_RATE;

    private List<Transform> windowList = new List<Transform>();

    private float groupListWindowWidth;
    private float singleChatListWindowWidth;
    private float chatGroupInfoViewWidth;

    private ChatHeaderGroups chatHeaderGroups;
    private ChatHeaderSingleChat chatHeaderSingleChat;
    private ChatHeaderGroupInfo chatHeaderGroupInfo;
    private ChatGroupListWindow academyGroupListWindow;
    private ChatGroupListWindow globalGroupListWindow;
    private SingleChatListWindow chatListWindow;
    private ChatGroupInfoView chatGroupInfoView;

    private RectTransform chatListWindowTransform;
    private RectTransform chatGroupInfoTransform;
    private RectTransform chatHeaderSingleTransform;
    private RectTransform chatHeaderGroupInfoTransform;

    /// <summary>
    /// Tracks which panel the user is on. OnBackButtonClicked uses it in portrait to pick where to
    /// go back to.
    /// </summary>
    private CurrentScreenStates currentScreen;
    public CurrentScreenStates CurrentScreen
        {
        get { return currentScreen; }
        }

    /// <summary>
    /// This is the group whose messages or info are open. It is null on the main list screen, so
    /// callers that read its fields need a group to be open first.
    /// </summary>
    private ChatGroup currentChatGroup;
    public ChatGroup CurrentChatGroup { get { return currentChatGroup; } set { currentChatGroup = value; } }

    /// <summary>
    /// This value is computed when a chat panel opens and reset to false on the main screen. It is
    /// not recomputed when group updates arrive.
    /// </summary>
    private bool amIGroupAdmin;
    public bool AmIGroupAdmin { get { return amIGroupAdmin; } }

    private void loadChatGroupData()
    {
        // Every group for the current institution is fetched. All of them go to the academy list
        // window, together with the latest single chats, which the windows can use to show
        // previews.
        List<ChatGroup> chatGroups = SQLConnection.Instance.GetChatGroupList(SQLiteConstants.UserGroupType.AllGroups, GlobalData.Instance.CurrentInstitutionID, -1, true);
        List<ChatGroup> academyGroups = new List<ChatGroup>();
        List<ChatGroup> globalGroups = new List<ChatGroup>();

        int length = chatGroups.Count;
        for (int i = 0; i < length; i++)
            {
                academyGroups.Add(chatGroups[i]);
            }

        List<SingleChat> singleChatObjects = SQLConnection.Instance.GetLatestSingleChatList();

        academyGroupListWindow.SetChatGroups(academyGroups, singleChatObjects);
        globalGroupListWindow.SetChatGroups(globalGroups, singleChatObjects);
    }

    /// <summary>
    /// If the local player is no longer in the updated group's member list, the group is removed.
    /// Otherwise it is added or refreshed, and an open view of it is updated. The base handler runs
    /// in every path.
    /// </summary>
    protected override void handleChatGroup(ChatGroup chatGroup)
    {
        if (initiateSingleChatPlayerID > 0)
            {
            base.handleChatGroup(chatGroup);
            return;
            }
        bool isMember = false;
        int length = chatGroup.membersList.Count;
        for (int i = 0; i < length; i++)
        {
            if (chatGroup.membersList[i].playerId == PlayerInfo.Instance.playerId)
            {
                isMember = true;
                break;
            }
        }

        if (isMember == false)
            {
            // The group just removed may be the one on screen. In that case, landscape selects the
            // first remaining group. Portrait goes back to the main list only when the chat panel
            // or info view is showing.
            academyGroupListWindow.DeleteGroup(chatGroup);
            if (currentChatGroup != null && currentChatGroup.groupId == chatGroup.groupId)
                {
                if (GlobalData.Instance.IsLandscape)
                    academyGroupListWindow.SelectFirstChatGroup();
                else
                    if (chatGroupInfoView.gameObject.activeSelf || chatListWindow.gameObject.activeSelf)
                    ChangeScreenToMainScreen(chatGroup.institutionId > 0);
                }
            }

        else
            {


            // Any open user menu popup is closed first, because the group it was opened for may
            // have changed.
            ChatUserMenuPopup chatUserMenuPopup = PrefabHandler.Instance.getSingleTonPrefabs<ChatUserMenuPopup>();
            if (chatUserMenuPopup.IsOpen)
                chatUserMenuPopup.hidePopup();

            if (initiateSingleChatPlayerID > 0)
                {
                ChangeScreenToChatPanel(chatGroup);
                }
            else
                {
                // If the create group popup exists, this update is taken as the group just
                // created. The popup is closed and the new group's chat panel opens.
                if (PrefabHandler.Instance.HasInstantiatedPrefab<CreateGroupPopup>())
                    {
                    PrefabHandler.Instance.getSingleTonPrefabs<CreateGroupPopup>().hidePopup();
                    ChangeScreenToChatPanel(chatGroup);
                    }
                }
            academyGroupListWindow.AddNewChatGroup(chatGroup);
            // The open view is refreshed only when it shows this same group, or when no group is
            // set. Whichever of the info view or message panel is active gets the new group
            // object.
            if (currentChatGroup == null || currentChatGroup.groupId == chatGroup.groupId)
                {
                if (chatGroupInfoView.gameObject.activeSelf)
                {
                    currentChatGroup = chatGroup;
                    chatGroupInfoView.SetData(chatGroup);
                }
                else if (chatListWindow.gameObject.activeSelf)
                {
                    currentChatGroup = chatGroup;
                    chatHeaderSingleChat.LoadingChatWindow(chatGroup);
                }
            }
        }

        base.handleChatGroup(chatGroup);
    }

    /// <summary>
    /// Messages whose group belongs to another institution are ignored. Group institution 0 passes
    /// the check too. Both list windows get the message as their latest chat. It is added to the
    /// message panel only when that panel shows the same group.
    /// </summary>
    protected override void handleSingleChatView(SingleChat singleChat)
    {
        base.handleSingleChatView(singleChat);
        if (singleChat != null)
            {
            int groupInstitutionId = SQLConnection.Instance.GetInstitutionId(singleChat.groupId);
            if (groupInstitutionId == GlobalData.Instance.CurrentInstitutionID 
                || groupInstitutionId == 0  )
                {
                academyGroupListWindow.SetLatestChat(singleChat);
                globalGroupListWindow.SetLatestChat(singleChat);
                if (currentChatGroup != null && currentChatGroup.groupId == singleChat.groupId)
                    {
                    chatListWindow.AddChat(singleChat, true);
                    }
                }
        }
    }

    /// <summary>
    /// In landscape, every screen is on view together, so back always leaves to the lobby. In
    /// portrait, back moves up one level: info view to chat panel, chat panel to group list, group
    /// list to lobby.
    /// </summary>
    public override void OnBackButtonClicked()
    {
        if (GlobalData.Instance.IsLandscape)
            {
            TakeUserToLobby();
            return;
            }
        switch (currentScreen)
        {
            case CurrentScreenStates.AcademyGroupList:
            case CurrentScreenStates.GlobalGroupList:
                TakeUserToLobby();
                break;
            case CurrentScreenStates.ChatPanel:
                // This path reads currentChatGroup, which ChangeScreenToChatPanel set when the
                // panel opened.
                ChangeScreenToMainScreen(currentChatGroup.institutionId > 0);
                break;
            case CurrentScreenStates.GroupInfo:
                ChangeScreenToChatPanel(currentChatGroup);
                break;
        }
    }

    /// <summary>
    /// Sets currentChatGroup first, because the header loading and admin check below read the
    /// field. The group's messages are marked as read in the database, and the group's row is
    /// highlighted in both list windows. In landscape, the panels stay put, and any open info view
    /// is told to slide closed.
    /// </summary>
    public void ChangeScreenToChatPanel(ChatGroup chatGroup, bool slideAnimate = true)
    {
        List<SingleChat> singleChatObjects = SQLConnection.Instance.GetSingleChatList(chatGroup.groupId, 0, 100);

        currentChatGroup = chatGroup;
        if (!GlobalData.Instance.IsLandscape)
            {
            chatHeaderGroups.gameObject.SetActive(false);
            chatHeaderGroupInfo.gameObject.SetActive(false);
            chatHeaderSingleChat.gameObject.SetActive(true);
            ViewUtils.SlidePanels(windowList, chatListWindow.transform, slideAnimate);
            }
        else
            CloseGroupInfoPanel();
        chatListWindow.SetChats(singleChatObjects);

        SQLConnection.Instance.MarkSingleChatAsRead(chatGroup.groupId);
        academyGroupListWindow.SelectChatRow(chatGroup);
        globalGroupListWindow.SelectChatRow(chatGroup);
        // A null adminList counts as not admin, so the group's members are not needed for this
        // check.
        amIGroupAdmin = currentChatGroup.adminList != null && currentChatGroup.adminList.Contains(PlayerInfo.Instance.playerId);
        chatHeaderSingleChat.LoadingChatWindow(currentChatGroup);

        currentScreen = CurrentScreenStates.ChatPanel;
        PopupLayer.Instance.HideBusyCursor();
    }

    /// <summary>
    /// Needs currentChatGroup to be set, so it is meant to be called from an open chat panel. In
    /// landscape, it only flags the slide, and Update does the movement over the next frames.
    /// </summary>
    public void ChangeScreenToGroupInfo(bool slideAnimate = true)
    {
        currentScreen = CurrentScreenStates.GroupInfo;
        if (GlobalData.Instance.IsLandscape)
            {
            groupInfoSlideType = ValueConstants.AnimationDirection.Open;
            }
        else
            {
            chatHeaderGroups.gameObject.SetActive(false);
            chatHeaderGroupInfo.gameObject.SetActive(true);
            chatHeaderSingleChat.gameObject.SetActive(false);

            ViewUtils.SlidePanels(windowList, chatGroupInfoView.transform, slideAnimate);
            }

        chatHeaderGroupInfo.LoadingChatGroupInfoView(currentChatGroup);
        chatGroupInfoView.SetData(currentChatGroup);
    }

    /// <summary>
    /// Clears the selection in both list windows and forgets the open group and the admin flag. It
    /// then shows the group list header, and in portrait slides the group list into view.
    /// </summary>
    public void ChangeScreenToMainScreen(bool selectAcademy, bool slideAnimate = true)
    {
        if (!GlobalData.Instance.IsLandscape)
        {
            chatHeaderGroups.gameObject.SetActive(true);
            chatHeaderGroupInfo.gameObject.SetActive(false);
            chatHeaderSingleChat.gameObject.SetActive(false);
        }

        academyGroupListWindow.ClearAllSelection();
        globalGroupListWindow.ClearAllSelection();
        currentChatGroup = null;
        amIGroupAdmin = false;
        selectAcademy = true;
        if (selectAcademy)
        {
            currentScreen = CurrentScreenStates.AcademyGroupList;
            chatHeaderGroups.SelectAcademyIcon();
            if (!GlobalData.Instance.IsLandscape)
            {
                ViewUtils.SlidePanels(windowList, academyGroupListWindow.transform, slideAnimate);
            }
        }
        else
        {
            currentScreen = CurrentScreenStates.GlobalGroupList;
            chatHeaderGroups.SelectGlobalIcon();
            if (!GlobalData.Instance.IsLandscape)
            {
                ViewUtils.SlidePanels(windowList, globalGroupListWindow.transform, slideAnimate);
            }
        }
    }

    /// <summary>
    /// Only landscape has a sliding info view. In portrait this call does nothing, and the panels
    /// are switched by ChangeScreen methods instead.
    /// </summary>
    public void CloseGroupInfoPanel()
    {
        if (GlobalData.Instance.IsLandscape)
            {
            groupInfoSlideType = ValueConstants.AnimationDirection.Close;
            }
    }

    public void OnSendChat(string message)
    {
        try
        {
            // The message is sent to the currently open group. If no group is open, reading
            // groupId throws, and the catch logs it instead of letting it escape.
            SendChat sendChat = new SendChat();
            sendChat.message = message;
            sendChat.groupId = currentChatGroup.groupId;
            MessageHandler.Instance.SendMessage(sendChat);

        }
        catch (Exception ex)
        {
            Debug.LogError(ex.Message);
        }
    }

    public void OnAddParticipants()
    {
        // A new popup instance is created on each call. It is given the open group to add
        // participants to.
        AddParticipantsPopup addParticipantsPopup = PrefabHandler.Instance.getNewPrefab<AddParticipantsPopup>(PopupLayer.Instance.Layer2);
        addParticipantsPopup.showPopup();
        addParticipantsPopup.SetData(currentChatGroup, false, "Add");
    }

    public void OnExitGroupSelect()
    {
        // Reads the open group's name outside any try block, so a group must be open when this is
        // called.
        string groupName = currentChatGroup.groupName;
        string title = "Confirm?";
        string message = "Exit from '<0>'?".Replace("<0>", groupName);

        ConfirmationPopup confirmation = PrefabHandler.Instance.getSingleTonPrefabs<ConfirmationPopup>(PopupLayer.Instance.Layer1);
        confirmation.SetMessage(title, message);
        // The confirm delegate reads currentChatGroup when the user confirms, not when the popup
        // opened. If the open group changes in between, the exit request goes to that group. The
        // cancel action just hides the popup.
        confirmation.SetCallback(
            delegate ()
            {
                ExitGroup exitGroup = new ExitGroup();
                exitGroup.groupId = currentChatGroup.groupId;
                MessageHandler.Instance.SendMessage(exitGroup);

                confirmation.hidePopup();
                ChatUserMenuPopup chatUserMenuPopup = PrefabHandler.Instance.getSingleTonPrefabs<ChatUserMenuPopup>();
                if (chatUserMenuPopup.IsOpen)
                    chatUserMenuPopup.hidePopup();
            }
            , confirmation.hidePopup);
        confirmation.showPopup();
    }

    /// <summary>
    /// Runs the landscape info view slide. Each frame, it widens or narrows the message panel and
    /// moves the info view by the same amount, so their shared edge stays together.
    /// </summary>
    void Update()
    {
        if (groupInfoSlideType != ValueConstants.AnimationDirection.None)
        {
            divider2.gameObject.SetActive(true);
            // With SLIDE_RATE 3000 and a 0.016 s frame, the step is 48 units. Opening makes the
            // step negative, so the message panel shrinks and the info view moves left.
            float deltaX = Time.deltaTime * SLIDE_RATE;
            if (groupInfoSlideType == ValueConstants.AnimationDirection.Open)
            {
                deltaX = -deltaX;
            }

            Vector2 chatListWindowSizeDelta = chatListWindowTransform.sizeDelta;
            Vector2 chatHeaderSingleSizeDelta = chatHeaderSingleTransform.sizeDelta;
            Vector2 chatGroupInfoPosition = chatGroupInfoTransform.localPosition;
            Vector2 chatHeaderGroupInfoPosition = chatHeaderGroupInfoTransform.localPosition;
            Vector2 divider2Position = divider2.localPosition;

            chatListWindowSizeDelta.x += deltaX;
            chatGroupInfoPosition.x += deltaX;

            // A frame can overshoot the end position. For opening, the panel width is clamped to
            // its reduced width and the info view is centred half its width inside RIGHT_END, and
            // then the slide stops.
            if (groupInfoSlideType == ValueConstants.AnimationDirection.Open && chatListWindowSizeDelta.x < singleChatListWindowWidth - chatGroupInfoViewWidth)
            {
                chatListWindowSizeDelta.x = singleChatListWindowWidth - chatGroupInfoViewWidth;
                chatGroupInfoPosition.x = GameConstants.RIGHT_END - chatGroupInfoViewWidth * 0.5f;
                groupInfoSlideType = ValueConstants.AnimationDirection.None;
            }
            else if (groupInfoSlideType == ValueConstants.AnimationDirection.Close && chatListWindowSizeDelta.x > singleChatListWindowWidth)
            {
                chatListWindowSizeDelta.x = singleChatListWindowWidth;
                chatGroupInfoPosition.x = GameConstants.RIGHT_END + chatGroupInfoViewWidth * 0.5f;
                divider2.gameObject.SetActive(false);
                groupInfoSlideType = ValueConstants.AnimationDirection.None;
            }

            // The headers follow their panels. divider2 is placed half of (width + 5) left of the
            // info view's centre, which is 2.5 units left of the view's left edge.
            chatHeaderSingleSizeDelta.x = chatListWindowSizeDelta.x;
            chatHeaderGroupInfoPosition.x = chatGroupInfoPosition.x;
            divider2Position.x = chatGroupInfoPosition.x - (chatGroupInfoViewWidth + 5.0f) * 0.5f;

            chatListWindowTransform.sizeDelta = chatListWindowSizeDelta;
            chatHeaderSingleTransform.sizeDelta = chatHeaderSingleSizeDelta;
            chatGroupInfoTransform.localPosition = chatGroupInfoPosition;
            chatHeaderGroupInfoTransform.localPosition = chatHeaderGroupInfoPosition;
            divider2.localPosition = divider2Position;
        }
    }
}
