/*
 * Fills a coaching screen with coach and student tiles, joins them to a shared video call, and
 * passes mute, video-off, raise-hand and highlight events on to those tiles. SetData sorts the
 * institution's user profiles into coaches and students. It reuses or clones pooled
 * CoachingPlayerView tiles for each group and gathers the tiles that hold data as video parents
 * for setupVideoWatch. When the local player owns a tile, a local video layer is opened first, and
 * its result decides how the shared layer joins the call. The event handlers use
 * othersVideoCallLayer, which setupVideoWatch creates only for a positive CoachingID and
 * OnSocketDisconnect releases.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Messages;
using CommonLib;
using DG.Tweening;

public class CoachingMembersPanel : MonoBehaviour
{
    [SerializeField] private RectTransform coachesPanel;
    [SerializeField] private RectTransform membersPanel;
    [SerializeField] private RectTransform membersHighlightPanel;
    [SerializeField] private RectTransform membersGridLayout;
    [SerializeField] private List<CoachingPlayerView> coachesViewList;
    [SerializeField] private List<CoachingPlayerView> membersViewList;
    [SerializeField] private GameObject muteIcon;
    [SerializeField] private GameObject videoOffIcon;

    /// <summary>
    /// Besides giving the coach column its width in SetPanelSize, this value is the size a local
    /// video texture must exceed on one side in setupVideoWatch to count as a live feed.
    /// </summary>
    public const int COACH_PANEL_WIDTH = 250;   //Make sure this is same as Width of RectTransform in CoachingMemberPanel Prefab

    /// <summary>
    /// Shared call layer for all tiles; it is created once and reused by later SetData calls.
    /// </summary>
    private VideoCallLayer othersVideoCallLayer;
    /// <summary>
    /// Local video layer; it is set to null again when its texture is too small or its second
    /// callback runs.
    /// </summary>
    private VideoCallLayer myVideoCallLayer;
    /// <summary>
    /// The tile showing the local player, if any, recorded while the video parents are collected.
    /// </summary>
    private BasePlayerView myVideoParent;

    /// <summary>
    /// The body runs only inside the callback passed to ViewUtils.CheckVideoPermissions.
    /// </summary>
    public void SetData(List<long> coachList, List<long> studentsList)
    {
        ViewUtils.CheckVideoPermissions(false, () =>
        {
            gameObject.SetActive(true);
            membersHighlightPanel.gameObject.SetActive(false);

            var usersList = SQLConnection.Instance.GetUserProfilesList(GlobalData.Instance.CurrentInstitutionID, true, true);

            List<BasePlayer> coach = new List<BasePlayer>();
            List<BasePlayer> student = new List<BasePlayer>();

            // Tiles follow the order of the profile list, not of coachList. Ids that have no
            // profile are dropped.
            foreach (var p in usersList)
            {
                // Coach membership is tested first, so a player in both lists appears only as a
                // coach.
                if (coachList.Contains(p.playerId))
                {
                    coach.Add(p);
                }
                else if (studentsList.Contains(p.playerId))
                {
                    student.Add(p);
                }
            }

            // Coach tiles get null panels, so tapping their picture never highlights them.
            setPlayerView(coachesViewList, coach, null, null, true);
            setPlayerView(membersViewList, student, membersHighlightPanel, membersGridLayout, false);

            List<BasePlayerView> videoParentList = new List<BasePlayerView>();

            // Data counts are passed instead of tile counts, so hidden spare tiles never become
            // video parents. Coaches come before students in the list.
            setVideoParentList(coachesViewList, coach.Count, videoParentList);
            setVideoParentList(membersViewList, student.Count, videoParentList);

            setupVideoWatch(videoParentList);
        });
    }

    //Adding videoParent
    private void setVideoParentList(List<CoachingPlayerView> playerViewList, int totalViews, List<BasePlayerView> parentList)
    {
        // setPlayerView has already grown the list to at least totalViews entries, so indexing is
        // in range.
        for (int i = 0; i < totalViews; i++)
        {
            playerViewList[i].StretchVideo = true;

            if (playerViewList[i].PlayerID == PlayerInfo.Instance.playerId)
            {
                myVideoParent = playerViewList[i];
            }

            parentList.Add(playerViewList[i]);
        }
    }

    /// <summary>
    /// Runs in three phases. It fills existing tiles, clones extra ones, then hides the unused
    /// ones. With 3 tiles and 5 players, it fills 3 and clones 2, giving 5. With 5 tiles and 2
    /// players, it fills 2 and clears and hides 3, which stay in the list for reuse.
    /// </summary>
    private void setPlayerView(List<CoachingPlayerView> viewList, List<BasePlayer> dataList, Transform highlightPanel, Transform nonHighlightPanel, bool isBigProfile)
    {
        int existingViewCount = viewList.Count, totalDataCount = dataList.Count;

        int setCount = existingViewCount < totalDataCount ? existingViewCount : totalDataCount;

        for (int i = 0; i < setCount; i++)
        {
            viewList[i].gameObject.SetActive(true);
            viewList[i].SetPlayerData(dataList[i], "", false, isBigProfile);
            viewList[i].SetParentPanel(highlightPanel, nonHighlightPanel);
        }

        for (int i = existingViewCount; i < totalDataCount; i++)
        {
            // Cloning uses the first tile as a template under the same parent, so the list must
            // hold at least one tile whenever there is more data than tiles.
            var newView = Instantiate(viewList[0], viewList[0].transform.parent, false);
            newView.SetPlayerData(dataList[i], "", false, isBigProfile);
            newView.SetParentPanel(highlightPanel, nonHighlightPanel);
            newView.gameObject.SetActive(true);

            viewList.Add(newView);
        }

        for (int i = totalDataCount; i < existingViewCount; i++)
        {
            viewList[i].ClearPlayer();
            viewList[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Does nothing unless CoachingID is positive.
    /// </summary>
    private void setupVideoWatch(List<BasePlayerView> videoParentList)
    {
        if (GameTableController.Instance.CoachingID > 0)
        {
            if (othersVideoCallLayer == null)
            {
                othersVideoCallLayer = PrefabHandler.Instance.getNewPrefab<VideoCallLayer>(transform);
            }

            if (myVideoParent != null)
            {
                myVideoCallLayer = PrefabHandler.Instance.getNewPrefab<VideoCallLayer>(transform);
                // Places the local layer one full screen width to the right of this panel's
                // origin.
                myVideoCallLayer.transform.localPosition = new Vector3(GameConstants.TOTAL_SCREEN_WIDTH, 0);
                // In the first callback, a texture larger than 250 on either side (for example
                // 640x480) counts as real video, and its holder is handed to the shared layer. A
                // 250x250 or smaller texture removes the local layer and joins with the spectator
                // flag instead. The second callback always takes that fallback.
                myVideoCallLayer.SetCallData(myVideoParent, 1, () =>
                {
                    Texture2D remoteTexture = myVideoCallLayer.VideoCallHolder.GetVideoTexture;
                    bool remoteVideoAvailable = remoteTexture.width > COACH_PANEL_WIDTH || remoteTexture.height > COACH_PANEL_WIDTH;
                    if (remoteVideoAvailable)
                    {
                        othersVideoCallLayer.SetCallData("Coaching-" + GameTableController.Instance.CoachingID, myVideoCallLayer.VideoCallHolder, videoParentList, 1);
                    }
                    else
                    {
                        myVideoCallLayer.RemoveCallLayer();
                        myVideoCallLayer = null;
                        othersVideoCallLayer.SetCallData("Coaching-" + GameTableController.Instance.CoachingID, GameTableController.Instance.IsSpectator, videoParentList, 1);
                    }
                },
                () =>
                {
                    myVideoCallLayer.RemoveCallLayer();
                    myVideoCallLayer = null;

                    othersVideoCallLayer.SetCallData("Coaching-" + GameTableController.Instance.CoachingID, GameTableController.Instance.IsSpectator, videoParentList, 1);
                });
            }
            else
            {
                othersVideoCallLayer.SetCallData("Coaching-" + GameTableController.Instance.CoachingID, GameTableController.Instance.IsSpectator, videoParentList, 1);
            }
        }
    }

    /// <summary>
    /// Coaches get a fixed 250 and members get the rest; for example, 1080 gives members 830.
    /// </summary>
    public void SetPanelSize(float width)
    {
        float total_members_width = width - COACH_PANEL_WIDTH;

        ViewUtils.SetWidth(coachesPanel, COACH_PANEL_WIDTH);
        ViewUtils.SetWidth(membersPanel, total_members_width);
    }

    public void ToggleMembersPanel(bool animate)
    {
        togglePanel(membersPanel, "OpenMembersPanel", 1, animate);
    }

    public void ToggleCoachesPanel(bool animate)
    {
        togglePanel(coachesPanel, "OpenCoachesPanel", -1, animate);
    }

    /// <summary>
    /// Works only in portrait. It reads a per-coaching stored flag but does not write it. With a
    /// total width of 1080, a panel of 300 and direction 1, start is 390 (panel flush with the
    /// right edge) and end is 870 (fully past it). Open slides from end to start, and closed slides
    /// the other way. Members use +1 (right), coaches use -1 (left).
    /// </summary>
    private void togglePanel(RectTransform panel, string panelName, int direction, bool animate)
    {
        if (!GlobalData.Instance.IsLandscape)
        {
            bool isOpen = LocalStorageUtils.getBooleanValue(panelName + GameTableController.Instance.CoachingID);

            float totalPanelWidth = (this.transform as RectTransform).rect.width;

            float alignOutsideScreen_Start = direction * (totalPanelWidth - panel.rect.width) * 0.5f;
            float alignOutsideScreen_End = direction * ((totalPanelWidth * 0.5f) + panel.rect.width + 30f);

            //Show Panel
            float panelCurrPosition = isOpen ? alignOutsideScreen_End : alignOutsideScreen_Start;
            float panelFinalPosition = isOpen ? alignOutsideScreen_Start : alignOutsideScreen_End;

            if (!animate)
            {
                ViewUtils.SetXPos(panel, panelFinalPosition);
            }
            else
            {
                ViewUtils.SetXPos(panel, panelCurrPosition);
                panel.DOLocalMoveX(panelFinalPosition, 0.2f);
            }
        }
    }
    #region COACH AND MEMBERS INTERACTION
    /// <summary>
    /// Only member tiles are searched, and only the first match is animated.
    /// </summary>
    public void OnRaiseHand(RaiseHand raiseHand)
    {
        foreach (var player in membersViewList)
        {
            if (player.PlayerID == raiseHand.raisedHandUser)
            {
                player.StartRaiseHandAnimation(raiseHand.raiseStatus);
                break;
            }
        }
    }
    /// <summary>
    /// The local call's audio changes only when the coach is the local player. Other coaches only
    /// update their tile.
    /// </summary>
    public void OnCoachMute(long coachID, bool mute)
    {
        foreach (var player in coachesViewList)
        {
            if (player.PlayerID == coachID)
            {
                player.MutePlayer(mute);
                if (coachID == PlayerInfo.Instance.playerId)
                {
                    othersVideoCallLayer.SetMute(mute);
                }
                break;
            }
        }
    }
    /// <summary>
    /// After the loop, HandleSwitchOffView runs even when no coach tile matched.
    /// </summary>
    public void OnCoachVideoOff(long coachID, bool videoOff)
    {
        foreach (var player in coachesViewList)
        {
            if (player.PlayerID == coachID)
            {
                player.OnCoachVideoOff(videoOff);
                if (coachID == PlayerInfo.Instance.playerId)
                {
                    if (myVideoCallLayer != null)
                    {
                        myVideoCallLayer.SwitchOffVideo = videoOff;
                    }
                    othersVideoCallLayer.SwitchOffVideo = videoOff;
                }
                break;
            }
        }

        othersVideoCallLayer.HandleSwitchOffView(videoOff, coachID);
    }

    /// <summary>
    /// The new state is the inverse of the icon. The change is applied locally with changeOnlyIcon
    /// true, so the coach's own streams stay on.
    /// </summary>
    public void ToggleVideoOff()
    {
        if (GameTableController.Instance.AmIOnlineCoach)
        {
            AudioObject.Instance.PlayButtonClick();
            bool videoOff = !videoOffIcon.activeSelf;
            var switchOffAllStudentsVideo = new SwitchOffAllStudentsVideo()
            {
                coachingID = GameTableController.Instance.CoachingID,
                isVideoOff = videoOff
            };

            MessageHandler.Instance.SendMessage(switchOffAllStudentsVideo);

            OnSwitchOffAllVideos(videoOff, true);
        }
    }

    /// <summary>
    /// A non-coach receiving this switches its own layers. Every member tile, hidden ones included,
    /// is passed to HandleSwitchOffView.
    /// </summary>
    public void OnSwitchOffAllVideos(bool switchOffVideo, bool changeOnlyIcon)
    {
        videoOffIcon.SetActive(switchOffVideo);

        if (!changeOnlyIcon && !GameTableController.Instance.AmIOnlineCoach)
        {
            if (myVideoCallLayer != null)
            {
                myVideoCallLayer.SwitchOffVideo = switchOffVideo;
            }
            othersVideoCallLayer.SwitchOffVideo = switchOffVideo;
        }

        foreach (var player in membersViewList)
        {
            othersVideoCallLayer.HandleSwitchOffView(switchOffVideo, player.PlayerID);
        }
    }

    public void OnAllCoachUnmuteAndVideoOn()
    {
        foreach (var player in coachesViewList)
        {
            player.MutePlayer(false);
            player.OnCoachVideoOff(false);
        }
    }
    public void ToggleMute()
    {
        if (GameTableController.Instance.AmIOnlineCoach)
        {
            AudioObject.Instance.PlayButtonClick();
            // setMute runs first, so the icon read below already holds the new state for both the
            // message and the stored flag.
            setMute(!muteIcon.activeSelf);

            var muteAll = new MuteAllUsers();
            muteAll.coachingID = GameTableController.Instance.CoachingID;
            muteAll.mute = muteIcon.activeSelf;

            MessageHandler.Instance.SendMessage(muteAll);

            GameTableController.Instance.MuteAllUsers = muteIcon.activeSelf;
        }
    }

    /// <summary>
    /// The coach's own call audio is left as it is. Member tiles and the icon follow for everyone.
    /// </summary>
    public void OnMuteAllUsers(bool muteAll)
    {
        if (!GameTableController.Instance.AmIOnlineCoach)
        {
            othersVideoCallLayer.SetMute(muteAll);
        }

        setMute(muteAll);
    }

    /// <summary>
    /// Changes only member tiles, never coach tiles.
    /// </summary>
    private void setMute(bool mute)
    {
        muteIcon.SetActive(mute);
        foreach (var player in membersViewList)
        {
            player.MutePlayer(mute);
        }
    }

    /// <summary>
    /// The call layer's audio changes only when the selected member is the local player.
    /// </summary>
    public void OnUnmuteUser(UnmuteUser unmuteUser)
    {
        foreach (var player in membersViewList)
        {
            if (player.PlayerID == unmuteUser.selectedPlayerId)
            {
                player.OnUnmuteUser(unmuteUser);
                if (player.PlayerID == PlayerInfo.Instance.playerId)
                {
                    othersVideoCallLayer.SetMute(unmuteUser.mute);
                }
                break;
            }
        }
    }

    public void UpdateAllStudentsVolume(float volume)
    {
        foreach (var player in membersViewList)
        {
            player.SetVolume(volume);
        }
    }

    /// <summary>
    /// Returns false for an id that has no member tile.
    /// </summary>
    public bool IsHandRaisedUser(long playerID)
    {
        foreach (var player in membersViewList)
        {
            if (player.PlayerID == playerID)
            {
                return player.IsHandRaisedUser;
            }
        }

        return false;
    }
    #endregion

    /// <summary>
    /// Afterwards, handlers that touch othersVideoCallLayer need a new SetData to recreate it.
    /// </summary>
    public void OnSocketDisconnect()
    {
        if (othersVideoCallLayer != null)
        {
            othersVideoCallLayer.RemoveCallLayer();
            othersVideoCallLayer = null;
        }
    }
}
