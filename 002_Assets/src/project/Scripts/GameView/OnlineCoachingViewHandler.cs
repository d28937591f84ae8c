/*
 * Drives the online coaching game screen. Scene load data supplies the coaching item and a first
 * board state, either from a fresh start or from a reconnection. CreateOtherPeripherals waits
 * until the default chat group is stored locally, then builds the TeamGameChat bottom panel,
 * applies that board state, and either replays the reconnection state or resets live, mute and
 * video state. Later server events are passed to the base handler and to the bottom panel, so most
 * handlers assume the panel already exists. Handlers that rebuild the board clear
 * ControllingCoachID to -1 and switch live coaching off, then restore both in delayed callbacks.
 */
using System;
using System.Collections.Generic;
using CommonLib;
using UnityEngine;

public class OnlineCoachingViewHandler : BaseGameViewHandler {
    /// <summary>
    /// Last topic received in OnCoachingTopicChange; OnTakeControl writes it back onto the board.
    /// </summary>
    string coachingTitle = "";
    /// <summary>
    /// Source of the coach list and invited players for the bottom panel and for
    /// CoachingMembersList; it is set only by the SceneLoadData setter.
    /// </summary>
    private Messages.OnlineScheduleListItem coachingMessage = null;
    /// <summary>
    /// Stays null until the delayed callback in CreateOtherPeripherals creates it.
    /// </summary>
    private TeamGameChat bottomPanel;

    /// <summary>
    /// Non-null only when the scene was loaded with the reconnection key. It is cleared at the end
    /// of the delayed replay in handleReconnection, which makes CreateOtherPeripherals pick its
    /// fresh-start branch.
    /// </summary>
    private Messages.OnCoachingReconnection reconnectionMessage = null;
    /// <summary>
    /// Used once by CreateOtherPeripherals and then set to null.
    /// </summary>
    private Messages.PresentBoardState initialBoardState = null;

    /// <summary>
    /// The fresh-start key is checked first, so it wins if both keys are present. If neither key is
    /// present, the coaching item and the board state stay null.
    /// </summary>
    public override Dictionary<string, object> SceneLoadData {
        set {
            base.SceneLoadData = value;
            if (value.ContainsKey("OnlineCourseTable")) {
                Messages.StartOnlineCoaching coaching = (Messages.StartOnlineCoaching)value["OnlineCourseTable"];
                this.coachingMessage = coaching.coachingItem;
                this.initialBoardState = coaching.boardState;
            } else if (value.ContainsKey("OnlineCourseReconTable")) {
                reconnectionMessage = (Messages.OnCoachingReconnection)value["OnlineCourseReconTable"];
                this.coachingMessage = reconnectionMessage.coachingItem;
                this.initialBoardState = reconnectionMessage.boardState;
            }
        }
    }

    public override void UpdateAllPlayersVolume(float volume) {
        base.UpdateAllPlayersVolume(volume);
        bottomPanel.UpdateAllStudentsVolume(volume);
    }

    public override void CreateNotationsView() {}

    /// <summary>
    /// Puts the board in analysis mode with no timers. Toggling free movement recomputes the panel
    /// height without forcing it, so only portrait layout changes.
    /// </summary>
    public override void BoardIsReady() {
        base.BoardIsReady();
        Board.Instance.HideBothTimers();
        Board.Instance.IsAnalysis = true;

        Board.Instance.FreeMovementToggleCallback = delegate {
            setBottomPanelSize(false);
        };
    }

    /// <summary>
    /// In landscape the board sizes itself. In portrait it sits 410 units below
    /// GameConstants.TOP_END.
    /// </summary>
    private void setBoardDimension() {
        if (GlobalData.Instance.IsLandscape) {
            Board.Instance.SetLandscapeBoardDimension();
        } else {
            Board.Instance.SetBoardY(GameConstants.TOP_END - 410);
        }
    }

    /// <summary>
    /// Replays session state saved on the server, in this order: live flag, video switch-off,
    /// mute-all, then each raised hand sent as a RaiseHand message. Unmutes, coach mute and
    /// video-off states, and chat history follow 0.2 s later. Because hands are raised first,
    /// unmuting a user whose hand is up lowers the board's raise-hand count again through
    /// OnUnmuteUser.
    /// </summary>
    private void handleReconnection() {
        if (reconnectionMessage != null) {
            GameTableController.Instance.SetLiveCoaching(reconnectionMessage.isLive, false, false);
            bottomPanel.OnSwitchOffAllVideos(reconnectionMessage.switchOffMembersVideo, false);
            OnMuteAllUsers(reconnectionMessage.muteMembers);

            foreach(long raiseHandUser in reconnectionMessage.raisedHandList) {
                Messages.RaiseHand raiseHandMessage = new Messages.RaiseHand() {
                    coachingID = reconnectionMessage.boardState.coachingID,
                    raisedHandUser = raiseHandUser,
                    raiseStatus = true
                };
                OnRaiseHand(raiseHandMessage);
            }

            Scene0Controller.Instance.CallAfterDelay(0.2f, delegate {
                foreach(long unmutedPlayer in reconnectionMessage.unmutedPlayers) {
                    Messages.UnmuteUser unmuteMessage = new Messages.UnmuteUser() {
                        coachingID = reconnectionMessage.boardState.coachingID,
                        selectedPlayerId = unmutedPlayer,
                        mute = false
                    };
                    OnUnmuteUser(unmuteMessage);
                }

                foreach(long muteCoach in reconnectionMessage.mutedCoaches) {
                    OnCoachMute(muteCoach, true);
                }

                foreach(long videoOffCoach in reconnectionMessage.videoOffCoaches) {
                    OnCoachVideoOff(videoOffCoach, true);
                }

                foreach(Messages.BaseDiscussionChat message in reconnectionMessage.chatList) {
                    bottomPanel.ReceivedDiscussionChat(message, true);
                }

                // Cleared only after the delayed replay, because the callback above still reads
                // the message.
                reconnectionMessage = null;
            });
        }
    }

    /// <summary>
    /// Only the controlling coach broadcasts square selections, tagged with the coaching ID.
    /// </summary>
    public override void OnSelectedSquareChange(Square square) {
        if (GameTableController.Instance.AmIControllingCoach) {
            Messages.CoachingSelectedSquares coachingSelectedSquares = Board.Instance.GetAllSelectedSquares<Messages.CoachingSelectedSquares>();
            coachingSelectedSquares.coachingID = GameTableController.Instance.CoachingID;
            Messages.MessageHandler.Instance.SendMessage(coachingSelectedSquares, false);
        }
    }

    /// <summary>
    /// When the default chat group arrives, the setup that requested it is retried.
    /// </summary>
    public override void HandleChatGroup(Messages.ChatGroup chatGroup) {
        base.HandleChatGroup(chatGroup);
        if (chatGroup.groupId == GlobalData.Instance.DefaultChatGroupID) {
            CreateOtherPeripherals();
        }
    }

    /// <summary>
    /// If the default chat group is not stored yet, it is requested, and HandleChatGroup calls this
    /// method again once it arrives. Otherwise the panel, board state and session state are set up
    /// after a 0.2 s delay.
    /// </summary>
    public override void CreateOtherPeripherals() {
        if (SQLConnection.Instance.GetChatGroup(GlobalData.Instance.DefaultChatGroupID) != null) {
            base.CreateOtherPeripherals();
            Scene0Controller.Instance.CallAfterDelay(0.2f, delegate {
                bottomPanel = PrefabHandler.Instance.getNewPrefab<TeamGameChat>(layer1.transform, true);
                bottomPanel.SetForOnlineCoaching(this.coachingMessage.coachList, this.coachingMessage.invitedPlayers);
                bottomPanel.SetPGNData(new PGNLinkData(), PGNHolder.SelectionType.AsItIs);
                bottomPanel.OnStartCallback = delegate {
                    setBottomPanelSize(false);
                };

                Board.Instance.SetOnlineCoachingView(
                    membersPanelToggle,
                    coachesPanelToggle,
                    taskPanelToggle
                );

                // The stored first board state is applied once and then dropped.
                GameTableController.Instance.OnPresentBoardState(initialBoardState);
                initialBoardState = null;

                if (reconnectionMessage != null) {
                    this.handleReconnection();
                } else {
                    // On a fresh start the session begins not live, with everyone unmuted and all
                    // videos on.
                    GameTableController.Instance.SetLiveCoaching(false, false, false);
                    OnMuteAllUsers(false);
                    this.bottomPanel.OnSwitchOffAllVideos(false, true);
                    this.bottomPanel.OnAllCoachUnmuteAndVideoOn();
                }
                
                handleAllPanels();
                // Forced, so the panel is sized even in landscape, where the height passed is 0.
                setBottomPanelSize(true);
            });
        } else {
            BaseController.Instance.SendChatGroupRequest(GlobalData.Instance.DefaultChatGroupID);
        }
    }

    /// <summary>
    /// In portrait, the height is TOTAL_SCREEN_HEIGHT minus the TopBG height minus 165 when free
    /// movement is on, or minus 10 when it is off. Landscape is resized only when forced, and then
    /// with height 0. The PGN holder stays usable only for the controlling coach with free movement
    /// off.
    /// </summary>
    private void setBottomPanelSize(bool forceUpdate) {
        if (bottomPanel != null) {
            if (forceUpdate || !GlobalData.Instance.IsLandscape) {
                float teamHeight = 0;
                if (!GlobalData.Instance.IsLandscape) {
                    teamHeight = GameConstants.TOTAL_SCREEN_HEIGHT - (Board.Instance.FreeMovement ? 165 : 10) - GameTableController.Instance.TopBG.sizeDelta.y;
                }
                bottomPanel.SetPanelSize(teamHeight);
            }
            bottomPanel.DisablePGNHolder = !GameTableController.Instance.AmIControllingCoach || Board.Instance.FreeMovement;
        }
    }

    private void membersPanelToggle() {
        bottomPanel.ToggleMembersPanel();
    }

    private void coachesPanelToggle() {
        bottomPanel.ToggleCoachesPanel();
    }

    private void taskPanelToggle() {
        String taskPanelKey = "AssigningTaskPanel" + GameTableController.Instance.CoachingID;
        LocalStorageUtils.getBooleanValue(taskPanelKey);
    }

    /// <summary>
    /// Saves the controlling coach ID and the live flag, then clears both while the completed game
    /// is rebuilt. After 0.1 s the board is set from the initial FEN and every move is replayed.
    /// The saved values are then restored and the panels refreshed.
    /// </summary>
    public override void OnCompletedGame(Messages.CompletedGameInfoResponse completedGame) {
        bottomPanel.DeleteAllMoves();
        long controllingCoachID = GameTableController.Instance.ControllingCoachID;
        GameTableController.Instance.ControllingCoachID = -1;
        bool isLiveCoaching = GameTableController.Instance.IsLiveCoaching;
        GameTableController.Instance.SetLiveCoaching(false, false, false);
        Scene0Controller.Instance.CallAfterDelay(0.1f, delegate {
            // The FEN's second field gives the side to move, for example "w" gives true and "b"
            // gives false.
            bool playingAsWhite = "w".Equals(completedGame.initialFen.Split(ValueConstants.SPACE_SPLIT_OPTION)[1]);
            Board.Instance.SetupInitialBoard(completedGame.initialFen, playingAsWhite);
            Board.Instance.FreeMovement = false;

            string[] moveList = completedGame.moveList.Split(ValueConstants.SPACE_SPLIT_OPTION);
            for (int i = 0, ln = moveList.Length; i < ln; i++) {
                // The last argument is true only for the final move, where i equals ln - 1.
                Board.Instance.MovePawnResponse(moveList[i], false, i == (ln - 1));
            }

            closeAllUploadGamePopups();
            // An empty link is passed to the panel's move selection once the replay is done.
            bottomPanel.SelectAMove("");

            GameTableController.Instance.ControllingCoachID = controllingCoachID;
            bool controllingCoach = GameTableController.Instance.AmIControllingCoach;
            GameTableController.Instance.SetLiveCoaching(isLiveCoaching, controllingCoach, controllingCoach);
            handleAllPanels();
            setBoardDimension();
        });


    }

    /// <summary>
    /// Loads a PGN item or course question in the same way as OnCompletedGame, with the controlling
    /// coach and live state suspended. Video questions show the first answer's moveNames in a
    /// full-screen video holder at board position 0,0. Other types set up the FEN position when
    /// there is one; with no FEN the current position stays. Squares and arrows are applied 0.2 s
    /// after the call, and control is restored at 0.3 s.
    /// </summary>
    public override void OnPGNData(PGNLinkData pgnData) {
        bottomPanel.DeleteAllMoves();
        long controllingCoachID = GameTableController.Instance.ControllingCoachID;
        GameTableController.Instance.ControllingCoachID = -1;
        bool isLiveCoaching = GameTableController.Instance.IsLiveCoaching;
        GameTableController.Instance.SetLiveCoaching(false, false, false);
        Scene0Controller.Instance.CallAfterDelay(0.1f, delegate {
            Board.Instance.FreeMovement = false;
            if (pgnData.QuestionType == Messages.MessageDataConstants.CourseQuestionType.Video) {
                GameTableController.Instance.SetSingleFullScreenBG();
                Board.Instance.SetBoardPosition(0, 0);
                Board.Instance.SetVideoHolder(pgnData.CourseAnswers[0].moveNames);
            } else {
                bool playingAsWhite = true;
                if (pgnData.FEN != null && pgnData.FEN.Length > 0) {
                    string[] fenSplit = pgnData.FEN.Split(ValueConstants.SPACE_SPLIT_OPTION);
                    // A FEN with only one field defaults to white to move.
                    playingAsWhite = (fenSplit.Length > 1) ? "w".Equals(fenSplit[1]) : true;
                    Board.Instance.SetupInitialBoard(pgnData.FEN, playingAsWhite);
                    Board.Instance.setupBoard(fenSplit, true);
                }
                if (pgnData.QuestionType != Messages.MessageDataConstants.CourseQuestionType.Video) {
                    bottomPanel.SetPGNData(pgnData, PGNHolder.SelectionType.SelectNone);
                }
                Board.Instance.RotateBoard = pgnData.RotateBoard;
                Scene0Controller.Instance.CallAfterDelay(0.1f, delegate {
                    Board.Instance.IsBoardSquareSelection = false;
                    Board.Instance.SelectSquares(pgnData.SelectedSquares);
                    Board.Instance.DrawArrows(pgnData.ArrowList);
                });

                if (pgnData.QuestionType == Messages.MessageDataConstants.CourseQuestionType.IdentifyChessmen) {
                    // For identify-chessmen questions the board receives the first answer's move
                    // notations.
                    Board.Instance.SetIdentifyChessmen(pgnData.CourseAnswers[0].moveNotations);
                }
            }

            closeAllUploadGamePopups();
            Scene0Controller.Instance.CallAfterDelay(0.2f, delegate {
                // Runs 0.2 s after the outer callback, which comes after the nested 0.1 s
                // selection callback.
                GameTableController.Instance.ControllingCoachID = controllingCoachID;
                bool controllingCoach = GameTableController.Instance.AmIControllingCoach;
                GameTableController.Instance.SetLiveCoaching(isLiveCoaching, controllingCoach, controllingCoach);
                handleAllPanels();
                setBoardDimension();
            });
        });
    }

    public override List<long> CoachingMembersList {
        get { return this.coachingMessage.invitedPlayers; }
    }

    /// <summary>
    /// Hides each of the course list, wars list and PGN list popups that is open.
    /// </summary>
    private void closeAllUploadGamePopups() {
        if (PrefabHandler.Instance.IsOpen<CourseListPopup>()) {
            CourseListPopup popup = PrefabHandler.Instance.getSingleTonPrefabs<CourseListPopup>();
            popup.hidePopup();
        }

        if (PrefabHandler.Instance.IsOpen<MyWarsPopup>()) {
            MyWarsPopup popup = PrefabHandler.Instance.getSingleTonPrefabs<MyWarsPopup>();
            popup.hidePopup();
        }

        if (PrefabHandler.Instance.IsOpen<PGNListPopup>()) {
            PGNListPopup popup = PrefabHandler.Instance.getSingleTonPrefabs<PGNListPopup>();
            popup.hidePopup();
        }
    }

    /// <summary>
    /// Records the new controlling coach, closes every popup, then refreshes the panels and layout
    /// before writing the current topic title back onto the board.
    /// </summary>
    public override void OnTakeControl(Messages.TakeControl takeControl) {
        base.OnTakeControl(takeControl);
        GameTableController.Instance.ControllingCoachID = takeControl.controllingCoachID;
        PopupUtils.Instance.CloseAllPopups();
        handleAllPanels();
        setBoardDimension();
        Board.Instance.OnlineCoachingTitle = this.coachingTitle;
    }

    public override void RecordMove(List<string[]> recordList) {}

    public override void AutoStopMovePlay() {}

    public override void OnCoachMute(long coachID, bool mute) {
        base.OnCoachMute(coachID, mute);
        bottomPanel.OnCoachMute(coachID, mute);
    }

    public override void OnCoachVideoOff(long coachID, bool videoOff) {
        base.OnCoachVideoOff(coachID, videoOff);
        bottomPanel.OnCoachVideoOff(coachID, videoOff);
    }

    public override void OnSwitchOffAllVideos(bool switchOffVideo) {
        base.OnSwitchOffAllVideos(switchOffVideo);
        bottomPanel.OnSwitchOffAllVideos(switchOffVideo, false);
    }

    /// <summary>
    /// The mute-all state is also kept on GameTableController for other readers.
    /// </summary>
    public override void OnMuteAllUsers(bool muteAll) {
        base.OnMuteAllUsers(muteAll);
        GameTableController.Instance.MuteAllUsers = muteAll;
        bottomPanel.OnMuteAllUsers(muteAll);
    }

    /// <summary>
    /// If the unmuted user had a raised hand, the board's raise-hand count goes down by one before
    /// the panel handles the message. When the local player is the one unmuted, their own
    /// raise-hand request is cancelled.
    /// </summary>
    public override void OnUnmuteUser(Messages.UnmuteUser unmuteUser) {
        base.OnUnmuteUser(unmuteUser);

        if (bottomPanel.IsHandRaisedUser(unmuteUser.selectedPlayerId)) {
            Board.Instance.OnRaiseHandRequest(-1);
        }

        bottomPanel.OnUnmuteUser(unmuteUser);

        if (!unmuteUser.mute && unmuteUser.selectedPlayerId == PlayerInfo.Instance.playerId) {
            Board.Instance.CancelRaiseHand();
        }
    }

    public override void OnRaiseHand(Messages.RaiseHand raiseHand) {
        base.OnRaiseHand(raiseHand);
        bottomPanel.OnRaiseHand(raiseHand);
        // A raised hand adds 1 to the board's raise-hand count and a lowered hand subtracts 1.
        Board.Instance.OnRaiseHandRequest(raiseHand.raiseStatus ? 1 : -1);
    }

    public override bool SelectAMove(string moveFen) {
        return bottomPanel.SelectAMove(moveFen);
    }

    public override void OnMoveNAG(Messages.MoveNAG moveNAG) {
        base.OnMoveNAG(moveNAG);
        bottomPanel.SelectAMove(moveNAG.selectedLink);
        bottomPanel.AddMoveNAG(moveNAG.notationAnnotation);
    }

    public override void OnMoveAnnotation(Messages.MoveAnnotation moveAnnotation) {
        base.OnMoveAnnotation(moveAnnotation);
        bottomPanel.OnMoveAnnotation(moveAnnotation);
    }

    public override void OnDeleteCoachMove(Messages.DeleteCoachMove deleteCoachMove) {
        base.OnDeleteCoachMove(deleteCoachMove);
        bottomPanel.OnDeleteCoachMove(deleteCoachMove);
    }

    public override void OnSendGameChat(string message, long chatTeamID) {
        // Chat type 2 is used, with both the source and the owner's coaching ID set to the current
        // coaching, so OnDiscussionChat accepts the echoed message.
        Messages.OnlineCoachingChat onlineCoachingChat = new Messages.OnlineCoachingChat() {
            chatMessage = message,
            chatOwner = new Messages.OnlineCoachingPlayer() {
                coachingID = GameTableController.Instance.CoachingID,
                playerId = PlayerInfo.Instance.playerId,
                name = PlayerInfo.Instance.name,
                profilePicType = PlayerInfo.Instance.profileImageType
            },
            sourceID = GameTableController.Instance.CoachingID,
            chatType = 2
        };
        Messages.MessageHandler.Instance.SendMessage(onlineCoachingChat, true);
    }

    public override void OnDiscussionChat(Messages.BaseDiscussionChat discussionChat) {
        // Discussion chats for any other coaching session are dropped.
        if (discussionChat.sourceID == GameTableController.Instance.CoachingID) {
            base.OnDiscussionChat(discussionChat);
            bottomPanel.ReceivedDiscussionChat(discussionChat, true);
        }
    }

    /// <summary>
    /// After 0.2 s, the board position, arrows, selected squares and move lists are rebuilt while
    /// the controlling coach ID is held at -1. An exception there is logged, so the ID is still
    /// restored and the topic and panels are still refreshed.
    /// </summary>
    public override void OnPresentBoardSetup(Messages.PresentBoardState boardState) {
        base.OnPresentBoardSetup(boardState);
        Scene0Controller.Instance.CallAfterDelay(0.2f, delegate {
            long holdControllingCoachID = GameTableController.Instance.ControllingCoachID;
            GameTableController.Instance.ControllingCoachID = -1;
            try {
                Board.Instance.SetupInitialBoard(boardState.fen, boardState.isWhiteAtTheBottom);
                Board.Instance.DrawArrows(boardState.arrowsList);
                Board.Instance.SelectSquares(boardState.selectedSquare);
                // Assigning the property to itself runs its setter again with the current value.
                Board.Instance.EnlargedView = Board.Instance.EnlargedView;
                bottomPanel.UpdateMovePGNs(boardState.fen, boardState.coachPgnSoFar, boardState.studentPgnSoFar, boardState.selectedLink);
            } catch (Exception ex) {
                Debug.LogError(ex.Message + "\n" + ex.StackTrace);
            }
            
            GameTableController.Instance.ControllingCoachID = holdControllingCoachID;
            this.OnCoachingTopicChange(boardState.topic);
            handleAllPanels();
            setBoardDimension();
        });
    }

    public override void OnStudentPgnSoFar(Messages.StudentPgnSoFar studentPgnSoFar) {
        bottomPanel.OnStudentPgnSoFar(studentPgnSoFar);
    }

    /// <summary>
    /// The title is stored so that OnTakeControl can apply it again.
    /// </summary>
    public override void OnCoachingTopicChange(string title) {
        this.coachingTitle = title;
        Board.Instance.OnlineCoachingTitle = title;
    }

    /// <summary>
    /// Anyone who is not the controlling coach gets a disabled PGN holder and a hidden bottom PGN
    /// row.
    /// </summary>
    private void handleAllPanels() {
        Board.Instance.SetLiveIcon();
        Board.Instance.SetPanelButtons();
        bottomPanel.DisablePGNHolder = !GameTableController.Instance.AmIControllingCoach;
        bottomPanel.HidePGNBottomRow = !GameTableController.Instance.AmIControllingCoach;
    }

    public override void OnSocketDisconnect() {
        base.OnSocketDisconnect();
        // The socket can drop before the panel has been created.
        if (bottomPanel != null) {
            bottomPanel.OnSocketDisconnect();
        }
    }

    /// <summary>
    /// After confirmation, sends EndCoachingSession with the local player ID as coachID and the
    /// current coaching ID. Cancelling only hides the popup.
    /// </summary>
    public override void OnExitClick() {
        ConfirmationPopup popup = PrefabHandler.Instance.getSingleTonPrefabs<ConfirmationPopup>(PopupLayer.Instance.Layer2);
        popup.SetMessage("End Session?", "Are you sure you want to end session?");

        popup.SetCallback(
            delegate {
                Messages.EndCoachingSession endCoaching = new Messages.EndCoachingSession();
                endCoaching.coachID = PlayerInfo.Instance.playerId;
                endCoaching.coachingID = GameTableController.Instance.CoachingID;
                Messages.MessageHandler.Instance.SendMessage(endCoaching, true);
            },
            popup.hidePopup
        );
        popup.showPopup();
    }
}
