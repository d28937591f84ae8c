/*
 * Builds and updates the game table for a player-versus-opponent game: background, board offset,
 * move notation strip, player strips, tournament info and an optional video call. Layout depends
 * on GameTableController.IsGameComplete, landscape orientation and whether the local player sits
 * at the bottom of the board. CreatePlayers must run before PositionPlayers and OnPlayerList,
 * because both dereference the views it creates. OnPlayerList fills those views from the local
 * player's colour and then asks for camera permission. On success, a video call layer may be
 * opened, and a local webcam layer is kept only if its texture is larger than 250 pixels in width
 * or height.
 */
using System.Collections.Generic;
using Messages;
using CommonLib;
using UnityEngine;

public class IndividualGameViewHandler : BaseGameViewHandler
{
	//VIEWS
	private PlayerViewGame myView, opponentView;
	/// <summary>
	/// The opponent side is exactly one of opponentsTeam, computerView or opponentView.
	/// </summary>
	private ComputerViewGame computerView;
	private TeamPlayersView myTeam, opponentsTeam;
	
	/// <summary>
	/// videoCall is the shared call layer; videoCallInput is the local webcam layer, created only
	/// for non-spectators.
	/// </summary>
	private VideoCallLayer videoCall, videoCallInput;

	/// <summary>
	/// Null until tournament info arrives; a new view is created on each arrival.
	/// </summary>
	private TournamentGameInfoView tournamentInfoView;

    #region Override Methods
    public override void CreateBackground(GameObject teamGameBG, GameObject individualGameBG)
    {
        // A finished game falls back to the base background; a live one shows the individual
        // background.
        if (GameTableController.Instance.IsGameComplete)
        {
            base.CreateBackground(teamGameBG, individualGameBG);
            return;
        }

        teamGameBG.SetActive(false);
        individualGameBG.SetActive(true);
    }

	public override void CreateBoardView()
	{
        base.CreateBoardView();
        // The board is raised by 100 only while the game is live.
        if (!GameTableController.Instance.IsGameComplete)
            Board.Instance.SetBoardY(100f);
    }

	public override void CreateNotationsView()
	{
		base.CreateNotationsView();
        // Notation is hidden once the game is complete; otherwise it spans the full width at y
        // -530 in landscape or -400 in portrait.
        if (GameTableController.Instance.IsGameComplete)
            MovesNotation.Instance.gameObject.SetActive(false);
        else
        {
            ViewUtils.SetWidth(MovesNotation.Instance.transform, GameConstants.TOTAL_SCREEN_WIDTH);
            if (GlobalData.Instance.IsLandscape)
                ViewUtils.SetPosition(MovesNotation.Instance.transform, 0f, -530);
            else ViewUtils.SetPosition(MovesNotation.Instance.transform, 0f, -400);
        }
    }

	public override void CreatePlayers()
	{
		base.CreatePlayers();
		// Guards against creating duplicate views when CreatePlayers runs again.
		if(myTeam == null && myView == null)
		{
			// More than one player on the local side switches to a team strip.
			if (GameTableController.Instance.MyTeamStrength> 1)
			{
				myTeam = PrefabHandler.Instance.getNewPrefab<TeamPlayersView>(layer1.transform);
				myTeam.TeamName = GameTableController.Instance.IsSpectator?"Team": "My Team";
			}
			else
			{
				myView = PrefabHandler.Instance.getNewPrefab<PlayerViewGame>(layer1.transform,false);
			}

			// The opponent view is chosen in this priority: team, then computer (computerLevel >
			// 0), then a single human.
			if(oneVsTeam)
			{
				opponentsTeam = PrefabHandler.Instance.getNewPrefab<TeamPlayersView>(layer1.transform);
				opponentsTeam.TeamName = GameTableController.Instance.IsSpectator ? "Team" : "Opponents";
			}
			else if(computerLevel > 0)
			{
				computerView = PrefabHandler.Instance.getNewPrefab<ComputerViewGame>(layer1.transform, false);
			}
			else
			{
				opponentView = PrefabHandler.Instance.getNewPrefab<PlayerViewGame>(layer1.transform, false);
			}
			PositionPlayers();
		}
	}

	public override void PositionPlayers()
	{
		base.PositionPlayers();
		if(myView != null || myTeam != null)
		{
			// Defaults assume the local player is at the bottom. In a live portrait game, myStrip
			// is -280 and opponentStrip is 485; when not at the bottom the two values swap.
			float myStrip = GlobalData.Instance.IsLandscape ? -413 : -280;
			float opponentStrip = GlobalData.Instance.IsLandscape ? 588 : 485;

            if (GameTableController.Instance.IsGameComplete)
			{
				// Finished portrait games use TOP_END-relative positions, which are swapped again
				// when the local player is not at the bottom.
				myStrip = GlobalData.Instance.IsLandscape ? -420 : GameConstants.TOP_END - 765;
				opponentStrip = GlobalData.Instance.IsLandscape ? 580 : GameConstants.TOP_END - 48;
				if (!Board.Instance.AmIAtTheBottom)
				{
					myStrip = GlobalData.Instance.IsLandscape ? 580 : GameConstants.TOP_END - 48;
					opponentStrip = GlobalData.Instance.IsLandscape ? -420 : GameConstants.TOP_END - 765;
				}
			} else if (!Board.Instance.AmIAtTheBottom)
            {
				myStrip = GlobalData.Instance.IsLandscape ? 588 : 485;
				opponentStrip = GlobalData.Instance.IsLandscape ? -413 : -280;
			}

			if(myTeam != null)
			{
				ViewUtils.SetYPos(myTeam.transform,myStrip);
			}
			else if(GlobalData.Instance.IsLandscape)
				ViewUtils.SetPosition(myView.transform, 250f, myStrip);
			else ViewUtils.SetPosition(myView.transform, GameConstants.RIGHT_END - 150, myStrip);

			if(oneVsTeam)
			{
				ViewUtils.SetYPos(opponentsTeam.transform,opponentStrip);
			}
			else
			{
				// Requires computerView or opponentView to exist, matching the choice made in
				// CreatePlayers.
				Transform opponents = computerLevel > 0 ? computerView.transform : opponentView.transform;
				if(GlobalData.Instance.IsLandscape)
					ViewUtils.SetPosition(opponents, 250f, opponentStrip);
				else ViewUtils.SetPosition(opponents, GameConstants.RIGHT_END - 150, opponentStrip);
			}
		}
	}

	public override void CreateOtherPeripherals()
	{
        base.CreateOtherPeripherals();

        // The bottom bar is created once and hidden after the game ends, when the analyze view is
        // shown instead.
        if (GameBottomBar.Instance == null)
            PrefabHandler.Instance.getNewPrefab<GameBottomBar>(layer1.transform);
        if(GameTableController.Instance.IsGameComplete)
        {
            GameBottomBar.Instance.gameObject.SetActive(false);
            PrefabHandler.Instance.getNewPrefab<TeamGameChat>(layer1.transform).ShowAnalyzeView();
            // Repositions the tournament info only if it arrived earlier.
            if (tournamentInfoView != null)
                tournamentInfoView.SetYPos();
        }
    }

    public override void OnTournamentGameInfo(TournamentGameInfo tournamentGameInfo)
    {
        base.OnTournamentGameInfo(tournamentGameInfo);

        tournamentInfoView = PrefabHandler.Instance.getNewPrefab<TournamentGameInfoView>(layer1.transform);
        tournamentInfoView.SetData(tournamentGameInfo);
    }

    public override void UpdateAllPlayersVolume(float volume)
    {
        base.UpdateAllPlayersVolume(volume);

        if (myView != null)
            myView.SetVolume(volume);
        if (opponentView != null)
            opponentView.SetVolume(volume);
        if (myTeam != null)
            myTeam.UpdateAllPlayersVolume(volume);
        if (opponentsTeam != null)
            opponentsTeam.UpdateAllPlayersVolume(volume);
    }

    public override void OnPlayerList(PlayerList playerList)
	{
        // The local colour comes from the stored BoardSetup. Single views take index 0 of their
        // colour's player list, so that list must be non-empty.
        if(GlobalData.Instance.GetStoredSocketMessage<BoardSetup>().isMyColorWhite)
        {
            if (myView != null)
                myView.SetPlayerData(playerList.whiteTeamPlayers[0]);
            else myTeam.SetTeamPlayers(playerList.whiteTeamPlayers);

            if(oneVsTeam)
            {
                opponentsTeam.SetTeamPlayers(playerList.blackTeamPlayers);
            }
            else if(computerLevel > 0)
            {
                computerView.ComputerLevel = computerLevel;
                computerView.gameObject.SetActive(true);
            }
            else
            {
                opponentView.SetPlayerData(playerList.blackTeamPlayers[0]);
                opponentView.gameObject.SetActive(true);
            }
        }
        else
        {
            if (myView != null)
                myView.SetPlayerData(playerList.blackTeamPlayers[0]);
            else myTeam.SetTeamPlayers(playerList.blackTeamPlayers);

            if(oneVsTeam)
            {
                opponentsTeam.SetTeamPlayers(playerList.whiteTeamPlayers);
            }
            else if(computerLevel > 0)
            {
                computerView.ComputerLevel = computerLevel;
                computerView.gameObject.SetActive(true);
            }
            else
            {
                opponentView.SetPlayerData(playerList.whiteTeamPlayers[0]);
                opponentView.gameObject.SetActive(true);
            }
        }
		// myView is activated after its data is set; the opponent views are activated inside the
		// branches above.
		if (myView != null)
			myView.gameObject.SetActive(true);

        // Camera permission is requested before the base handler processes the list.
        openVideoCall();
        base.OnPlayerList(playerList);
	}

    private void openVideoCall()
    {
        ViewUtils.CheckVideoPermissions(false, onCameraPermissionSuccess);
    }

    private void onCameraPermissionSuccess()
    {
        // Video applies only to non-team games, either when the institution ID is 1 or for a
        // non-spectator in a live video tournament that is still running.
        if (!oneVsTeam)
        {
            if (GlobalData.Instance.CurrentInstitutionID == 1 || (!GameTableController.Instance.IsSpectator &&
               !GameTableController.Instance.IsGameComplete && GameTableController.Instance.IsLiveVideoTournament))
            {
                // Creates the call only once; OnSocketDisconnect clears it so a later permission
                // success can rebuild it.
                if (videoCall == null)
                {
                    List<BasePlayerView> videoParentList = new List<BasePlayerView>();
                    if (myView != null)
                        videoParentList.Add(myView);
                    if (opponentView != null)
                        videoParentList.Add(opponentView);
                    // With no single-player views there is no call to attach to.
                    if (videoParentList.Count > 0)
                    {
                        videoCall = PrefabHandler.Instance.getNewPrefab<VideoCallLayer>(layer1.transform);
                        float volume = LocalStorageUtils.getFloatValue("opponentVolume");
                        //If you are a player -> init another webcam, check for proper webcam resolution, then send your webcam
                        if (!GameTableController.Instance.IsSpectator)
                        {
                            // Players open a separate local webcam layer; the first callback
                            // checks its resolution, and the second removes it and joins without a
                            // local feed.
                            myView.StretchVideo = false;
                            videoCallInput = PrefabHandler.Instance.getNewPrefab<VideoCallLayer>(layer1.transform);
                            videoCallInput.SetCallData(myView, LocalStorageUtils.getFloatValue("opponentVolume"), () =>
                            {
                                Texture2D success = videoCallInput.VideoCallHolder.GetVideoTexture;
                                // A 320x240 texture passes because its width exceeds 250; a
                                // 240x180 one fails, so the input layer is removed.
                                if (success.width > 250 || success.height > 250) //Allow video if resolution is more than 250 pixels
                                    videoCall.SetCallData(GameTableController.Instance.BoardID.ToString(), videoCallInput.VideoCallHolder, videoParentList, volume);
                                else
                                {
                                    videoCallInput.RemoveCallLayer();
                                    videoCall.SetCallData(GameTableController.Instance.BoardID.ToString(), GameTableController.Instance.IsSpectator, videoParentList, volume);
                                }
                            }, () =>
                            {
                                videoCallInput.RemoveCallLayer();
                                videoCall.SetCallData(GameTableController.Instance.BoardID.ToString(), GameTableController.Instance.IsSpectator, videoParentList, volume);
                            });
                        }
                        else
                        {
                            videoCall.SetCallData(GameTableController.Instance.BoardID.ToString(), GameTableController.Instance.IsSpectator, videoParentList, volume);
                        }
                        // Applies the stored "opponentVolume" to every player view.
                        UpdateAllPlayersVolume(volume);
                    }
                }
            }
        }
    }

    public override void OnGameChat(GameChat gameChat)
	{
		base.OnGameChat(gameChat);
        // Chats of type 6 are also added to the GameChattingPanel.
        if (gameChat.chatType == 6)
        {
            PrefabHandler.Instance.getSingleTonPrefabs<GameChattingPanel>().AddChat(gameChat,true);
        }
    }

    public override void ChangeOpponentSoundVolume(float volume)
	{
		base.ChangeOpponentSoundVolume(volume);
		// Volume is forwarded only while a call layer exists.
		if(videoCall != null)
		{
			videoCall.SetVolume(volume);
		}
	}

    public override void OnSocketDisconnect()
    {
        base.OnSocketDisconnect();
        if(videoCall != null)
		{
			videoCall.RemoveCallLayer();
			// Cleared so onCameraPermissionSuccess can create a fresh call later.
			videoCall = null;
		}
    }
    #endregion

    protected override void ConfirmBeforeLogout()
    {
        base.ConfirmBeforeLogout();
        // Confirming hides the popup and sends the lobby request; the second callback is null.
        InformationPopup resignConfirm = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup>(PopupLayer.Instance.Layer2);
        resignConfirm.SetMessage("Resign", "Resign and go to Lobby.\nAre you sure?", "Resign");
        resignConfirm.SetCallback(() =>
        {
            resignConfirm.hidePopup();
            sendLobbyRequest();
        }, null);
        resignConfirm.showPopup();
    }
}
