/*
 * Drives the coaching toolbar. It shows or hides buttons depending on whether the local user is
 * the controlling coach, another online coach or a student, and it turns clicks and keyboard
 * shortcuts into calls on GameTableController, Board and MessageHandler. Toggles for the members,
 * coaches and task panels are stored locally under keys suffixed with the coaching ID, and their
 * selection markers are read back from those keys. Taking control and raising a hand are sent as
 * messages and then applied locally through GameTableController. Awake reads GameTableController
 * and GlobalData, so both must be ready first; SetPanelButtons and SetLiveIcon are public and can
 * be re-run to refresh the panel.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Messages;
using CommonLib;
using DG.Tweening;
public class CoachingPanel : MonoBehaviour
{
    [SerializeField]
    private GameObject controlButton;

    [SerializeField]
    private GameObject liveButton;

    [SerializeField]
    private GameObject coachButton;

    [SerializeField]
    private GameObject membersButton;

    [SerializeField]
    private GameObject flipButton;

    [SerializeField]
    private GameObject uploadButton;

    [SerializeField]
    private GameObject taskButton;

    [SerializeField]
    private GameObject freeMoveButton;

    [SerializeField]
    private GameObject raiseHandButton;

    [SerializeField]
    private GameObject enlargeButton;

    [SerializeField]
    private GameObject playIcon;

    [SerializeField]
    private GameObject stopIcon;

    [SerializeField]
    private Text liveText;

    [SerializeField]
    private GameObject coachesSelected;

    [SerializeField]
    private GameObject membersSelected;

    [SerializeField]
    private GameObject assignTaskSelected;

    [SerializeField]
    private GameObject freeMoveRightMark;

    [SerializeField]
    private GameObject raiseHandSelected;

    [SerializeField]
    private GameObject handRaiseNotifIcon;

    [SerializeField]
    private Text handRaiseNotifText;

    [SerializeField]
    private Text enlargeText;

    [SerializeField]
    private Image enlargeArrow1;

    [SerializeField]
    private Image enlargeArrow2;

    [SerializeField]
    private RectTransform myTransform;

    /// <summary>
    /// Invoked after the members flag has been flipped and its marker updated. A null callback is
    /// skipped.
    /// </summary>
    public CommonUtils.GenericCallback MembersPanelToggleCallback { get; set; }

    public CommonUtils.GenericCallback CoachesPanelToggleCallback { get; set; }

    public CommonUtils.GenericCallback AssignTaskPanelToggleCallback { get; set; }

    private void Awake()
    {
        setPanelLayoutForLandscape();

        freeMoveRightMark.SetActive(true);
        handRaiseNotifIcon.SetActive(false);
        handRaiseNotifText.text = "0";
        // Forces the members flag on for this coaching session every time the panel wakes, so the
        // members marker read below always starts selected.
        LocalStorageUtils.storeLocally("OpenMembersPanel"+ GameTableController.Instance.CoachingID, true);
        SetPanelButtons();
        SetLiveIcon();

        bool isLandscape = GlobalData.Instance.IsLandscape;
        // The coach and members buttons exist only in portrait.
        coachButton.SetActive(!isLandscape);
        membersButton.SetActive(!isLandscape);

        membersSelected.SetActive(LocalStorageUtils.getBooleanValue("OpenMembersPanel" + GameTableController.Instance.CoachingID));
        coachesSelected.SetActive(LocalStorageUtils.getBooleanValue("OpenCoachesPanel" + GameTableController.Instance.CoachingID));
        assignTaskSelected.SetActive(LocalStorageUtils.getBooleanValue("AssigningTaskPanel" + GameTableController.Instance.CoachingID));
    }

    private void setPanelLayoutForLandscape()
    {
        if (GlobalData.Instance.IsLandscape)
        {
            // Landscape turns the panel into a vertical strip, 115 by 650, placed at x 425.
            ViewUtils.SetSize(myTransform, 115, 650);
            ViewUtils.SetPosition(myTransform, 425, 0);

            // Destroy takes effect only at the end of the frame, and a second layout group cannot
            // be added while the first is still attached. For that reason the vertical group is
            // added after a 0.1 delay.
            Destroy(GetComponent<HorizontalLayoutGroup>());

            Scene0Controller.Instance.CallAfterDelay(0.1f, () =>
            {
                VerticalLayoutGroup layout = gameObject.AddComponent(typeof(VerticalLayoutGroup)) as VerticalLayoutGroup;
                layout.childForceExpandHeight = true;
                layout.childForceExpandWidth = true;
                layout.childAlignment = TextAnchor.MiddleCenter;
                // Children keep their own sizes, while the forced expansion spreads them along the
                // strip.
                layout.childControlWidth = false;
                layout.childControlHeight = false;
            });
        }

    }

    public void SetPanelButtons()
    {
        bool amIControlling = GameTableController.Instance.AmIControllingCoach;
        bool amIOnlineCoach = GameTableController.Instance.AmIOnlineCoach;

        // Take Control appears only for an online coach who does not already hold control. Flip,
        // upload and free move appear only for the controller, and raise hand only for
        // non-coaches.
        controlButton.SetActive(amIOnlineCoach && !amIControlling);
        flipButton.SetActive(amIControlling);
        uploadButton.SetActive(amIControlling);
        // The task button is hidden in every role.
        taskButton.SetActive(false);
        freeMoveButton.SetActive(amIControlling);
        raiseHandButton.SetActive(!amIOnlineCoach);
        enlargeButton.SetActive(amIControlling && GlobalData.Instance.IsLandscape);

        // Shortcuts follow the role, so losing control unregisters them.
        if (amIControlling)
        {
            addShortcuts();
        }
        else {
            removeShortcuts();
        }

    }

    private void addShortcuts()
    {
        // Each entry binds a key chord to an action. removeShortcuts must list exactly the same
        // chords for them to be unregistered.
        List<ShortcutsLayer.ShortcutCallback> callbackList = new List<ShortcutsLayer.ShortcutCallback>()
        {
            new ShortcutsLayer.ShortcutCallback{ callback = OnLiveClick,keyCombinations = new List<KeyCode>{KeyCode.LeftControl,KeyCode.L},description = "Go Live / Offline"},
            new ShortcutsLayer.ShortcutCallback{ callback = OnFlipClick,keyCombinations = new List<KeyCode>{KeyCode.LeftControl,KeyCode.F},description = "Flip Board"},
            new ShortcutsLayer.ShortcutCallback{ callback = OnUploadClick,keyCombinations = new List<KeyCode>{KeyCode.LeftControl,KeyCode.O},description = "Upload Options"},
            new ShortcutsLayer.ShortcutCallback{ callback = OnFreeMoveClick,keyCombinations = new List<KeyCode>{KeyCode.LeftControl,KeyCode.LeftShift,KeyCode.F},description = "Enable / Disable Free Move"},
            new ShortcutsLayer.ShortcutCallback{ callback = OnEnlargeClick,keyCombinations = new List<KeyCode>{KeyCode.LeftControl,KeyCode.E},description = "Enlarge / Shrink the Board"},
            new ShortcutsLayer.ShortcutCallback{ callback = () => { GameTableController.Instance.OnUploadPGNClick(false, false); },keyCombinations = new List<KeyCode>{KeyCode.LeftControl,KeyCode.UpArrow},description = "Upload an external PGN File"},
            new ShortcutsLayer.ShortcutCallback{ callback = () => { GameTableController.Instance.OnUploadFENClick(false); },keyCombinations = new List<KeyCode>{KeyCode.LeftControl,KeyCode.DownArrow},description = "Enter a FEN Setup"},
            new ShortcutsLayer.ShortcutCallback{ callback = () => { BaseController.Instance.RequestMyDBStructure(MessageDataConstants.DBFileType.CourseQuestion); },keyCombinations = new List<KeyCode>{KeyCode.LeftControl,KeyCode.RightArrow},description = "Upload from My Database"},
            new ShortcutsLayer.ShortcutCallback{ callback = GameTableController.Instance.OnMyWarsClick,keyCombinations = new List<KeyCode>{KeyCode.LeftControl,KeyCode.LeftArrow},description = "Open My Wars"},
            new ShortcutsLayer.ShortcutCallback{ callback = () => { if (TeamGameChat.Instance != null) { TeamGameChat.Instance.DeleteAllMoves(); }
                                                                      // Ctrl+N empties the chat's move list when a
                                                                      // TeamGameChat exists, loads the standard
                                                                      // starting-position FEN, and then turns free
                                                                      // movement off.
                                                                      Board.Instance.SetupInitialBoard("rnbqkbnr/pppppppp/8/8/8/8/PPPPPPPP/RNBQKBNR w KQkq - 0 1 - - -", true, 0, true, false);
                                                                      Board.Instance.FreeMovement = false; },keyCombinations = new List<KeyCode>{KeyCode.LeftControl,KeyCode.N},description = "Clear Everything and set Initial Board"},
        };

        ShortcutsLayer.Instance.AddShortcutCallback(callbackList);
    }

    private void removeShortcuts()
    {
        // Mirrors the ten chords registered in addShortcuts. A chord added there but not listed
        // here would not be passed for removal.
        List<List<KeyCode>> keyCombinations = new List<List<KeyCode>>()
        {
            new List<KeyCode>{KeyCode.LeftControl,KeyCode.L},
            new List<KeyCode>{KeyCode.LeftControl,KeyCode.F},
            new List<KeyCode>{KeyCode.LeftControl,KeyCode.O},
            new List<KeyCode>{KeyCode.LeftControl,KeyCode.LeftShift,KeyCode.F},
            new List<KeyCode> {KeyCode.LeftControl,KeyCode.E},
            new List<KeyCode>{KeyCode.LeftControl,KeyCode.UpArrow},
            new List<KeyCode>{KeyCode.LeftControl,KeyCode.DownArrow},
            new List<KeyCode>{KeyCode.LeftControl,KeyCode.RightArrow},
            new List<KeyCode> {KeyCode.LeftControl,KeyCode.LeftArrow},
            new List<KeyCode>{KeyCode.LeftControl,KeyCode.N}
        };

        ShortcutsLayer.Instance.RemoveShortcutCallback(keyCombinations);

    }

    

    public void OnLiveClick()
    {
        // Only the controller can toggle live mode. A non-controlling online coach gets a toast,
        // and anyone else gets no response.
        if (GameTableController.Instance.AmIControllingCoach)
        {
            AudioObject.Instance.PlayButtonClick();
            GameTableController.Instance.SetLiveCoaching(!GameTableController.Instance.IsLiveCoaching, true,false);
        }
        else if(GameTableController.Instance.AmIOnlineCoach)
        {
            Toast.Instance.ShowToast("Take Control to change Live option.", 3, Toast.DisplayPosition.Bottom);
        }
    }

    public void OnTakeControlClick()
    {
        AudioObject.Instance.PlayButtonClick();
        // A positive ControllingCoachID means someone already holds control, so the user must
        // confirm before taking it from that coach. Otherwise control is taken at once.
        if (GameTableController.Instance.ControllingCoachID > 0)
        {
            BasePlayer coach = SQLConnection.Instance.GetPlayer(GameTableController.Instance.ControllingCoachID);
            ConfirmationPopup confirmation = PrefabHandler.Instance.getSingleTonPrefabs<ConfirmationPopup>(PopupLayer.Instance.Layer2);
            confirmation.SetMessage("Are you Sure?", "Do you want to take control from " + coach.name + "?");
            confirmation.SetYesNoButtonText("Take Control","Cancel",35);
            confirmation.SetCallback(() =>
            {
                onTakeControlConfirm();
                // Both Yes and No close the popup.
                confirmation.hidePopup();

            }, confirmation.hidePopup);
            confirmation.showPopup();
        }
        else
        {

            onTakeControlConfirm();
        }
    }

    private void onTakeControlConfirm()
    {
        // Sends TakeControl naming this player as the controller, then passes the same object to
        // OnTakeControl to apply it locally.
        TakeControl takeCntrl = new TakeControl() { coachindID = GameTableController.Instance.CoachingID, controllingCoachID = PlayerInfo.Instance.playerId };
        MessageHandler.Instance.SendMessage(takeCntrl);

        GameTableController.Instance.OnTakeControl(takeCntrl);
    }

    public void SetLiveIcon()
    {
        if (GameTableController.Instance.IsLiveCoaching)
        {
            playIcon.SetActive(false);
            stopIcon.SetActive(true);
            liveText.text = "LIVE";
        }
        else
        {
            playIcon.SetActive(true);
            stopIcon.SetActive(false);
            // When offline, the controller sees an invitation to go live and everyone else sees
            // OFFLINE.
            liveText.text = GameTableController.Instance.AmIControllingCoach ? "Go Live" : "OFFLINE";
        }
    }

    public void OnFlipClick()
    {
        AudioObject.Instance.PlayButtonClick();
        GameTableController.Instance.OnFlipBoardClick();
    }

    public void OnMembersClick()
    {
        AudioObject.Instance.PlayButtonClick();
        string strKey = "OpenMembersPanel" + GameTableController.Instance.CoachingID;
        // Flips the stored per-session flag. toggleMembersPanel then reads it back to set the
        // marker.
        LocalStorageUtils.storeLocally(strKey, !LocalStorageUtils.getBooleanValue(strKey));

        toggleMembersPanel();
    }

    public void OnRaiseHandClick()
    {
        AudioObject.Instance.PlayButtonClick();
        // Lowering a raised hand needs no confirmation; raising one asks first.
        if (raiseHandSelected.activeSelf)
        {
            continueRaiseHand();
        }
        else
        {
            ConfirmationPopup confirmation = PrefabHandler.Instance.getSingleTonPrefabs<ConfirmationPopup>(PopupLayer.Instance.Layer2);
            confirmation.SetMessage("Have a doubt?", "Do you want to ask a question with the Coach?");
            confirmation.SetCallback(() =>
            {
                continueRaiseHand();
                confirmation.hidePopup();

            }, confirmation.hidePopup);
            confirmation.showPopup();
        }
    }

    /// <summary>
    /// Only clears the marker locally; no message is sent.
    /// </summary>
    public void CancelRaiseHand()
    {
        raiseHandSelected.SetActive(false);
    }

    private void continueRaiseHand()
    {
        // The marker is flipped first, and its new state is what gets sent as raiseStatus.
        raiseHandSelected.SetActive(!raiseHandSelected.activeSelf);
        RaiseHand raiseHandReq = new RaiseHand();
        raiseHandReq.coachingID = GameTableController.Instance.CoachingID;
        raiseHandReq.raiseStatus = raiseHandSelected.activeSelf;
        raiseHandReq.raisedHandUser = PlayerInfo.Instance.playerId;

        MessageHandler.Instance.SendMessage(raiseHandReq);

        // Applies the same request locally after sending it.
        GameTableController.Instance.OnRaiseHand(raiseHandReq, false);
    }

    public void OnRaiseHandRequest(int count)
    {
        // Only online coaches keep a count of raised hands.
        if (GameTableController.Instance.AmIOnlineCoach)
        {
            // The label text doubles as the counter, and count is a delta added to its current
            // number. "2" with -1 gives 1 and keeps the icon; "1" with -1 gives 0 and hides it.
            // Awake seeds the label with "0".
            int raisedCount = int.Parse(handRaiseNotifText.text) + count;
            handRaiseNotifText.text = "" + raisedCount;
            handRaiseNotifIcon.SetActive(raisedCount > 0);
        }
    }

    private void toggleMembersPanel()
    {
        membersSelected.SetActive(LocalStorageUtils.getBooleanValue("OpenMembersPanel" + GameTableController.Instance.CoachingID));
        MembersPanelToggleCallback?.Invoke();
    }

    public void OnCoachesClick()
    {
        AudioObject.Instance.PlayButtonClick();
        string strKey = "OpenCoachesPanel" + GameTableController.Instance.CoachingID;
        // Same flip-and-read-back pattern as the members toggle, keyed by coaching ID.
        LocalStorageUtils.storeLocally(strKey, !LocalStorageUtils.getBooleanValue(strKey));
        coachesSelected.SetActive(LocalStorageUtils.getBooleanValue(strKey));

        CoachesPanelToggleCallback?.Invoke();
    }

    public void OnUploadClick()
    {
        AudioObject.Instance.PlayButtonClick();
        GameTableController.Instance.ShowUploadGamesMenuPopup(true);
    }

    public void OnAssignClick()
    {
        AudioObject.Instance.PlayButtonClick();
        string strKey = "AssigningTaskPanel" + GameTableController.Instance.CoachingID;
        // Same flip-and-read-back pattern, stored under the task-panel key for this coaching ID.
        LocalStorageUtils.storeLocally(strKey, !LocalStorageUtils.getBooleanValue(strKey));
        assignTaskSelected.SetActive(LocalStorageUtils.getBooleanValue(strKey));

        AssignTaskPanelToggleCallback?.Invoke();
    }

    public void OnFreeMoveClick()
    {
        AudioObject.Instance.PlayButtonClick();

        // The right mark's visibility is the panel's record of whether free move is on.
        bool isFreeMoveActivated = freeMoveRightMark.activeSelf;
        // Turning free move off, or turning it on when there are no analysis moves, happens at
        // once. Turning it on while analysis moves exist asks for confirmation first.
        if (isFreeMoveActivated || !TeamGameChat.Instance.HasAnalysisMove)
        {
            Board.Instance.FreeMovement = !isFreeMoveActivated;
        }
        else
        {
            ConfirmationPopup confirmation = PrefabHandler.Instance.getSingleTonPrefabs<ConfirmationPopup>(PopupLayer.Instance.Layer2);
            confirmation.SetMessage("Clear Moves Data?", "Choosing Board Edit mode will clear all the moves you have made so far.\nDo you want to continue?");
            confirmation.SetYesNoButtonText("Clear Moves", "Cancel", 35);
            confirmation.SetCallback(() =>
            {
                Board.Instance.FreeMovement = true;
                confirmation.hidePopup();

            }, confirmation.hidePopup);
            confirmation.showPopup();
        }
    }

    public void OnEnlargeClick()
    {
        AudioObject.Instance.PlayButtonClick();
        // Toggles against the board's own flag, not the panel's icons.
        EnlargeBoard(!Board.Instance.EnlargedView);
    }

    public void EnlargeBoard(bool enlarge)
    {
        Board.Instance.EnlargedView = enlarge;
        // Recomputes the board dimensions from the new flag. The icons are updated separately
        // through SetEnlargeIcons.
        Board.Instance.SetLandscapeBoardDimension();
    }

    public void SetEnlargeIcons()
    {
        // Enlarged puts arrow1 at -135 and arrow2 at 45 degrees. Not enlarged swaps the two
        // angles, so the arrows point the other way.
        if (Board.Instance.EnlargedView)
        {
            enlargeText.text = "Shrink";
            enlargeArrow1.transform.localRotation = Quaternion.Euler(0, 0, -135);
            enlargeArrow2.transform.localRotation = Quaternion.Euler(0, 0, 45);
        }
        else
        {
            enlargeText.text = "Enlarge";
            enlargeArrow1.transform.localRotation = Quaternion.Euler(0, 0, 45);
            enlargeArrow2.transform.localRotation = Quaternion.Euler(0, 0, -135);
        }
    }

    public void SetFreeMovement(bool freeMove)
    {
        // Updates only the marker; the Board flag is not changed here.
        freeMoveRightMark.SetActive(freeMove);
    }

}
