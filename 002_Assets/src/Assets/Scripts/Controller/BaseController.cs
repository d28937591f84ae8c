/*
 * Base Unity controller that each scene's controller extends. It turns incoming server messages
 * and user actions into popups, local database writes, outgoing requests and scene switches. Awake
 * publishes the newest controller through the static Instance and Start sizes the background for
 * the screen orientation. Three pieces of state hold a request until something else is ready:
 * messageToSend waits for state details or a tournament item, messageToSendAfterPuzzleRating waits
 * for a stored CourseScoreCalculation, and newGroupIds collects chat group IDs that are sent in a
 * delayed batch. Virtual hooks such as handleSingleChatView, getTournamentItem,
 * updateCourseNotifButton and CurrentlySolvingFileID return nothing or do nothing here and let
 * subclasses supply scene-specific behaviour.
 */
using System;
using System.Collections.Generic;
using CommonLib;
using Messages;
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;

public class BaseController : MonoBehaviour {

	#region Variable Declaration
	/// <summary>
	/// Set in Awake from the runtime type, so a subclass instance holds its own class name rather
	/// than "BaseController".
	/// </summary>
	protected string CLASSNAME;

	/// <summary>
	/// Assigned in the Unity inspector; background must be set, because Start reads it without a
	/// null check.
	/// </summary>
	[SerializeField]
	protected GameObject bgLayer, uiLayer;

	[SerializeField]
	protected GameObject layer1, layer2, layer3;

	[SerializeField]
	protected Image background;

	/// <summary>
	/// Load data handed over by whoever switched to this scene. This class itself writes keys such
	/// as "ChatGroupID", "PuzzlePopup", "CurrentTournament" and the GoToGameTable view types before
	/// calling SwitchScene.
	/// </summary>
	protected Dictionary<string, object> sceneLoadData;

	/// <summary>
	/// Holds whichever controller ran Awake last. When a new scene's controller wakes, it replaces
	/// the previous one.
	/// </summary>
	protected static BaseController instance;
	protected Settings settings;
	protected MenuPopUp menuPopUp;
	protected WarZonePopup warZonePopup;
	protected PuzzlePopup puzzlePopup;
	protected OpponentsSearchPopup opponentsSearchPopup;
	protected UpdatePasswordPopup updatePasswordPopup;
	/// <summary>
	/// Recipient of the last InitiateSingleChat call. handleChatGroup compares an arriving
	/// single-user group's members against it, and then resets it to 0 after every group it
	/// handles.
	/// </summary>
	protected long initiateSingleChatPlayerID;
	/// <summary>
	/// Set by SendAcceptGameRequest and read by handleGameLink to choose between the expired and
	/// success/failure popups. handleGameLink clears it on every call, so it only affects the next
	/// game link handled.
	/// </summary>
	private bool madeAcceptGameRequest;
	/// <summary>
	/// Remembered by RequestMyDBStructure so the course list can be given the same open type once
	/// the structure response arrives.
	/// </summary>
	private MessageDataConstants.DBFileType popupOpenType;
	/// <summary>
	/// One-slot queue for a course request that needs the score calculation first. A second request
	/// made before the response arrives replaces the first, and OnCourseScoreCalculation sends
	/// whatever is held.
	/// </summary>
	private BaseMessage messageToSendAfterPuzzleRating;
	/// <summary>
	/// One-slot queue for a request that needs state details first, and for an AllMyRoundsRequest
	/// that waits on its tournament item. OnStateListResponse and OnTournamentItem are what release
	/// it.
	/// </summary>
	protected BaseMessage messageToSend;
	private object playerId;
	/// <summary>
	/// Admin IDs of the group currently being sorted. SortPlayerChat reads only this field, so it
	/// must be assigned before the member list is sorted.
	/// </summary>
	private List<long> currentAdminList;

	/// <summary>
	/// Group IDs waiting for a RequestChatGroup. Duplicates are skipped on insert, so a burst of
	/// chats in one group produces one request per flush.
	/// </summary>
	private List<long> newGroupIds = new List<long>();

	public static BaseController Instance {
		get {
			return instance;
		}
	}
	#endregion

	#region Life Cycle Methods
	/// <summary>
	/// Registers this controller as the shared instance before any Start runs, so code in other
	/// objects' Start can already reach it.
	/// </summary>
	protected virtual void Awake () {
		instance = this;

		CLASSNAME = GetType().Name;
	}

	/// <summary>
	/// Starts from the full screen size. In landscape the image is rotated 90 degrees and the width
	/// and height are swapped: with width W and height H the sizeDelta becomes (H, W), which covers
	/// the screen once rotated.
	/// </summary>
	protected virtual void Start () {
		Vector2 size = new Vector2 (GameConstants.TOTAL_SCREEN_WIDTH, GameConstants.TOTAL_SCREEN_HEIGHT);

		if (GlobalData.Instance.IsLandscape) {
			background.transform.Rotate (0, 0, 90);

			size.x = GameConstants.TOTAL_SCREEN_HEIGHT;
			size.y = GameConstants.TOTAL_SCREEN_WIDTH;
		}

		background.rectTransform.sizeDelta = size;
	}
	#endregion

	#region Common methods implemented
	/// <summary>
	/// Entry point when a scene becomes active. It keeps the load data, clears the parser's
	/// scene-change flag and closes popups left over from the previous scene. Overrides should call
	/// this base version so those three steps still happen.
	/// </summary>
	public virtual void onSceneLoad (Dictionary<string, object> loadData) {
		sceneLoadData = loadData;

		SocketMessageParser.Instance.SceneChangeUnderProcess = false;
		PopupUtils.Instance.CloseAllPopups ();
	}

	#region EnterPause / Resume Methods
	public virtual void OnPause () {
	}

	/// <summary>
	/// On returning to the foreground it asks the native layer for launch data again, passing true.
	/// </summary>
	public virtual void OnResume () {
		BaseNativeCall.Instance.GetLaunchData (true);
	}
	#endregion

	#region Socket Message Sending Methods
	/// <summary>
	/// Opens the game table with the GameStart message stored under the "GameStart" key.
	/// </summary>
	public void GameStartMessage (GameStart gameStart) {
		GoToGameTable ("GameStart", gameStart);
	}
	#endregion

	#region Show Pop ups
	/// <summary>
	/// getSingleTonPrefabs hands back a shared popup instance placed on Layer2, so repeated calls
	/// show the same popup again.
	/// </summary>
	public void ShowCreateChatGroupPopup () {
		CreateGroupPopup createGroupPopup = PrefabHandler.Instance.getSingleTonPrefabs<CreateGroupPopup> (PopupLayer.Instance.Layer2);
		createGroupPopup.showPopup ();
	}

	/// <summary>
	/// Closes any open popup first, so the settings panel is the only one showing, and then slides
	/// it in from the top on Layer1.
	/// </summary>
	public void ShowSettingsPopUp () {
		if (!PopupUtils.Instance.HasClosedAllPopups) {
			PopupUtils.Instance.CloseAllPopups ();
		}

		settings = PrefabHandler.Instance.getSingleTonPrefabs<Settings> (PopupLayer.Instance.Layer1);
		settings.SlidePopup (BasePopup.SLIDE_FROM_TOP);
		settings.showPopup ();
	}

	public virtual void ShowInfoPopup () {

	}

	/// <summary>
	/// The menu opens on every controller except a game table in an online coaching session where
	/// this user is not the coach. A student in a live coaching table therefore gets no menu.
	/// </summary>
	public void ShowMenuPopUp () {
		if (!(this is GameTableController) || !GameTableController.Instance.IsOnlineCoaching || GameTableController.Instance.AmIOnlineCoach) {
			menuPopUp = PrefabHandler.Instance.getSingleTonPrefabs<MenuPopUp> (PopupLayer.Instance.Layer1);
			menuPopUp.SlidePopup (BasePopup.SLIDE_FROM_RIGHT);
			menuPopUp.showPopup ();
		}
	}

	/// <summary>
	/// The popup is shown before PreselectOpponent is called, so the opponent is applied to a popup
	/// that is already open. clickSource is stored as the point the popup opens from and closes to.
	/// </summary>
	public void ShowCreateWarPopup (GameObject clickSource = null, BasePlayer preselectOpponent = null) {
		CreateWarPopUp createWarPopup = PrefabHandler.Instance.getSingleTonPrefabs<CreateWarPopUp> (PopupLayer.Instance.Layer2);
		createWarPopup.OpenClosePoint = clickSource;
		createWarPopup.showPopup ();
		if (preselectOpponent != null) {
			createWarPopup.PreselectOpponent (preselectOpponent);
		}
	}

	/// <summary>
	/// Passes a null layer because the popup only needs to be looked up here. The response is
	/// forwarded only while the popup is open and is otherwise dropped.
	/// </summary>
	public void OnNewGameCreationResponse (NewGameCreationResponse response) {
		CreateWarPopUp createWarPopup = PrefabHandler.Instance.getSingleTonPrefabs<CreateWarPopUp> (null);
		if (createWarPopup.IsOpen) {
			createWarPopup.OnNewGameCreationResponse (response);
		}
	}

	/// <summary>
	/// The tab is chosen after showPopup, so the selection is applied to the popup that is already
	/// visible.
	/// </summary>
	public void ShowWarZonePopup (MessageDataConstants.WarsListType preselectTab, GameObject openPoint = null) {
		warZonePopup = PrefabHandler.Instance.getSingleTonPrefabs<WarZonePopup> (PopupLayer.Instance.Layer2);
		warZonePopup.OpenClosePoint = openPoint;
		warZonePopup.showPopup ();
		warZonePopup.PreselectTheTab (preselectTab);
	}

	/// <summary>
	/// The wars list only reaches the popup while it is open. Otherwise the response is discarded,
	/// and warZonePopup stays null until ShowWarZonePopup has run once.
	/// </summary>
	public void ReceivedMyWarsResponse (MyWarsResponse warsResponse) {
		if (warZonePopup != null && warZonePopup.IsOpen) {
			warZonePopup.ReceivedMyWarsList (warsResponse);
		}
	}

	/// <summary>
	/// Switches to scene 4 with no load data, the same scene that handleChatGroup opens with a
	/// "ChatGroupID".
	/// </summary>
	public void OpenChatWindow () {
		Scene0Controller.SwitchScene (4, null);
	}

	/// <summary>
	/// The puzzle creator opens when the user belongs to an institution (ID above 0) or has at
	/// least one stored user profile for the current institution. With ID 0 and an empty profile
	/// list, an information popup is shown instead.
	/// </summary>
	public void ShowCreatePuzzle () {
		if (GlobalData.Instance.CurrentInstitutionID > 0 || SQLConnection.Instance.GetUserProfilesList (GlobalData.Instance.CurrentInstitutionID).Count > 0) {
			GoToGameTable ("CreatePuzzle", true);
		} else {
			InformationPopup noOpponent = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup> (PopupLayer.Instance.Layer2);
			noOpponent.SetMessage ("No Friends", "You do not have any friends to share the puzzle with. Please make some friends by playing games and chatting with them.", StringConstants.BUTTON_OKAY);
			noOpponent.showPopup ();
		}
	}

	/// <summary>
	/// The integer value is logged as the last field of the tracking event, converted with
	/// ToString.
	/// </summary>
	public void ShowPuzzlePopup (MessageDataConstants.PuzzleListType preselectTab, GameObject clickSource, int value) {
		puzzlePopup = PrefabHandler.Instance.getSingleTonPrefabs<PuzzlePopup> (PopupLayer.Instance.Layer2);
		puzzlePopup.OpenClosePoint = clickSource;
		puzzlePopup.showPopup ();
		puzzlePopup.PreselectTheTab (preselectTab);

		TrackingUtility.Instance.LogEvent ("OpensPuzzlePopUp", "Lobby", "PuzzlePopup", "", "", value.ToString ());
	}

	/// <summary>
	/// Merges the server list with locally stored completed puzzles and sorts it newest ID first.
	/// The merged list goes to an open puzzle popup, and then every server puzzle whose status is
	/// Completed is written to the local database.
	/// </summary>
	public virtual void ReceivedPuzzleList (PuzzleListResponse puzzleList) {
		GameData.Instance.PuzzleLinkList = puzzleList.puzzleList;
		GameData.Instance.PuzzleLinkList.AddRange (SQLConnection.Instance.GetCompletedPuzzles ());
		GameData.Instance.PuzzleLinkList.Sort (sortPuzzleLink);

		if (puzzlePopup != null && puzzlePopup.IsOpen) {
			puzzlePopup.ReceivedPuzzlesList (GameData.Instance.PuzzleLinkList);
		}

		int size = puzzleList.puzzleList.Count;
		List<PuzzleLink> completedPuzzleList = new List<PuzzleLink> ();
		for (int i = 0; i < size; i++) {
			PuzzleLink puzzle = puzzleList.puzzleList [i];
			if (puzzle.status == (int)MessageDataConstants.PuzzleStatus.Completed) {
				completedPuzzleList.Add (puzzle);
			}
		}
		SQLConnection.Instance.InsertCompletedPuzzleList (completedPuzzleList);
	}

	/// <summary>
	/// Compares the second puzzle's ID to the first to give a descending order. With IDs 5 and 9,
	/// 9.CompareTo(5) is positive, so 9 sorts before 5.
	/// </summary>
	private int sortPuzzleLink (PuzzleLink puzzle1, PuzzleLink puzzle2) {
		return puzzle2.puzzle.puzzleId.CompareTo (puzzle1.puzzle.puzzleId);
	}

	/// <summary>
	/// Stores the link in GameData, updates an open puzzle popup and, if the status is Completed,
	/// saves it locally. The steps run in that order, so the popup never has to wait on the
	/// database write.
	/// </summary>
	public virtual void OnPuzzleLink (PuzzleLink puzzleLink) {
		GameData.Instance.StorePuzzleLink (puzzleLink);

		if (puzzlePopup != null && puzzlePopup.IsOpen) {
			puzzlePopup.OnPuzzleLink (puzzleLink);
		}

		if (puzzleLink.status == (int)MessageDataConstants.PuzzleStatus.Completed) {
			SQLConnection.Instance.InsertCompletedPuzzle (puzzleLink);
		}
	}

	/// <summary>
	/// Records the new puzzle like any other link, then switches to scene 3, the scene
	/// TakeUserToLobby uses, asking it to open the puzzle popup on the MyPuzzles tab.
	/// </summary>
	public void OnPostPuzzleResponse (PostPuzzleResponse response) {
		OnPuzzleLink (response.puzzleLink);

		Dictionary<string, object> dataToLoad = new Dictionary<string, object> ();
		dataToLoad.Add ("PuzzlePopup", MessageDataConstants.PuzzleListType.MyPuzzles);
		Scene0Controller.SwitchScene (3, dataToLoad);
	}

	/// <summary>
	/// The busy cursor is always hidden, but only the Submit type goes on to record the link and
	/// show the success popup. Closing that popup sends a discuss request for the same puzzle ID.
	/// </summary>
	public void OnPuzzleVariationSubmitResponse (PuzzleVariationSubmitResponse response) {
		PopupLayer.Instance.HideBusyCursor ();

		if (response.submitType == (int)MessageDataConstants.PuzzleVariationSubmitType.Submit) {
			OnPuzzleLink (response.puzzleLink);

			InformationPopup info = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup> (PopupLayer.Instance.Layer2);
			info.SetMessage ("Success", "Your solutions submitted successfully.\nCheck other answers and discuss over it.", StringConstants.BUTTON_OKAY);
			info.PopupCloseCallback = delegate () {
				SendPuzzleDiscussRequest (response.puzzleLink.puzzle.puzzleId);
			};
			info.showPopup ();
		}
	}

	/// <summary>
	/// The DiscussPuzzleResponse that comes back is routed through OnDiscussPuzzleResponse to the
	/// game table.
	/// </summary>
	public void SendPuzzleDiscussRequest (long puzzleId) {
		DiscussPuzzleRequest discussPuzzle = new DiscussPuzzleRequest ();
		discussPuzzle.puzzleId = puzzleId;
		MessageHandler.Instance.SendMessage (discussPuzzle);
	}

	/// <summary>
	/// Each group goes through OnChatGroup separately, so every one is written to the database and
	/// passed to handleChatGroup. handleChatGroup clears initiateSingleChatPlayerID after the first
	/// group.
	/// </summary>
	public void OnChatGroupList (ChatGroupList chatGroupList) {
		int size = chatGroupList.chatGroupList.Count;
		for (int i = 0; i < size; i++) {
			OnChatGroup (chatGroupList.chatGroupList [i]);
		}
	}

	/// <summary>
	/// A single-user group takes the name of the first member whose ID is not the local player's. A
	/// multi-user group instead has its members sorted with admins first. Either way the group is
	/// saved before handleChatGroup reacts to it.
	/// </summary>
	public void OnChatGroup (ChatGroup chatGroup) {
		if (chatGroup.isSingleUser) {
			int size = chatGroup.membersList.Count;
			for (int i = 0; i < size; i++) {
				if (chatGroup.membersList [i].playerId != PlayerInfo.Instance.playerId) {
					chatGroup.groupName = chatGroup.membersList [i].name;
					break;
				}
			}
		} else {
			currentAdminList = chatGroup.adminList;
			chatGroup.membersList.Sort (SortPlayerChat);
		}

		SQLConnection.Instance.InsertChatGroup (chatGroup);

		handleChatGroup (chatGroup);
	}

	/// <summary>
	/// Admins come before non-admins; otherwise names compare ordinally, ignoring case. Example
	/// with admins [7]: player 7 "bob" sorts before player 3 "Alice". Two non-admins "alice" and
	/// "Bob" sort as alice, then Bob.
	/// </summary>
	private int SortPlayerChat (PlayerChat player1, PlayerChat player2) {
		bool player1IsAdmin = currentAdminList.Contains (player1.playerId);
		bool player2IsAdmin = currentAdminList.Contains (player2.playerId);
		if (player1IsAdmin != player2IsAdmin) {
			if (!player1IsAdmin) {
				return 1;
			}
			return -1;
		}

		return string.Compare(player1.name, player2.name, StringComparison.OrdinalIgnoreCase);
	}

	/// <summary>
	/// Decides what an arriving group means for the UI: a reply to a single chat started from the
	/// create-war popup, a newly created group, a chat requested by player ID, or a refresh for an
	/// open coaching popup.
	/// </summary>
	protected virtual void handleChatGroup (ChatGroup chatGroup) {
		if (PrefabHandler.Instance.HasInstantiatedPrefab<CreateWarPopUp> ()) {
			CreateWarPopUp createWarPopup = PrefabHandler.Instance.getSingleTonPrefabs<CreateWarPopUp> (null);
			// Forwards only when the create-war popup is open, a single chat was requested, this
			// group is single-user and the requested player is one of its members.
			if (createWarPopup.IsOpen && initiateSingleChatPlayerID > 0 && chatGroup.isSingleUser) {
				int size = chatGroup.membersList.Count;
				for (int i = 0; i < size; i++) {
					if (initiateSingleChatPlayerID == chatGroup.membersList [i].playerId) {
						createWarPopup.OnChatGroupCreate (chatGroup);
						break;
					}
				}
			}
		} else {
			// The create-group popup having been instantiated is taken as the sign that a group
			// was just created. It is hidden and scene 4 opens on that group.
			if (PrefabHandler.Instance.HasInstantiatedPrefab<CreateGroupPopup> ()) {
				PrefabHandler.Instance.getSingleTonPrefabs<CreateGroupPopup> (null).hidePopup ();
				Dictionary<string, object> dataToLoad = new Dictionary<string, object> () {
					{ "ChatGroupID", chatGroup.groupId }
				};
				Scene0Controller.SwitchScene (4, dataToLoad);
			} else if (initiateSingleChatPlayerID > 0) {
				Dictionary<string, object> dataToLoad = new Dictionary<string, object> () {
					{ "ChatGroupID", chatGroup.groupId }
				};
				Scene0Controller.SwitchScene (4, dataToLoad);
			} else {
				// With none of the cases above, an open coaching creation popup rebuilds its batch
				// list so it includes the new group.
				if (PrefabHandler.Instance.IsOpen<CreateCoachingPopup> ()) {
					PrefabHandler.Instance.getSingleTonPrefabs<CreateCoachingPopup> (null).CreateBatchList ();
				}
			}
		}

		// Cleared after every group, matched or not, so a later unrelated group cannot trigger the
		// single-chat navigation.
		initiateSingleChatPlayerID = 0;
	}

	/// <summary>
	/// The chats are bulk-inserted first, so each one is then processed with insertIntoDB false.
	/// isFromChatList true keeps these chats out of the war tracking event. The final call with
	/// null gives subclasses a single refresh after the whole batch.
	/// </summary>
	public void OnChatList (ChatList chatList, bool requestChatGroup = true) {
		SQLConnection.Instance.InsertSingleChatList (chatList.chatList);

		int size = chatList.chatList.Count;
		for (int i = 0; i < size; i++) {
			OnSingleChat (chatList.chatList [i], false, false, requestChatGroup, true);
		}

		handleSingleChatView (null);
	}

	/// <summary>
	/// Queues group requests, persists the chat and, for chats in a stored group of this
	/// institution (or of no institution, ID 0), updates the view and handles game links.
	/// </summary>
	public void OnSingleChat (SingleChat singleChat, bool insertIntoDB = true, bool isFromAcceptGame = false, bool requestChatGroup = true, bool isFromChatList = false) {
		// Checked before the chat is inserted, so it reflects whether the group was known before
		// this message arrived.
		bool hasGroupAlreadyStored = SQLConnection.Instance.HasPrimaryKey<ChatGroupsTable> (singleChat.groupId);
		
		if(requestChatGroup) {
			// A group is requested when it is not stored yet. It is also requested for any chat
			// type other than Text or GameLink, even when the group is already stored.
			if(!hasGroupAlreadyStored || (singleChat.chatType != MessageDataConstants.ChatType.Text && singleChat.chatType != MessageDataConstants.ChatType.GameLink)) {
				if(!newGroupIds.Contains(singleChat.groupId)) {
					newGroupIds.Add(singleChat.groupId);
				}
			}
		}

		// Every call schedules a flush half a second later. The first flush to run sends all
		// collected IDs and clears the list, so later flushes find nothing unless new IDs arrived
		// in between.
		Scene0Controller.Instance.CallAfterDelay (0.5f, delegate {
			for(int i = 0, size = newGroupIds.Count; i < size ; i++) {
				SendChatGroupRequest(newGroupIds[i]);
			}
			newGroupIds.Clear();
		});

		// AcceptGame and GameLinks chats stop here, after any group request was queued. They are
		// neither stored nor shown.
		if (singleChat.chatType == MessageDataConstants.ChatType.AcceptGame || singleChat.chatType == MessageDataConstants.ChatType.GameLinks) {
			return;
		}

		if (insertIntoDB) {
			SQLConnection.Instance.InsertSingleChat (singleChat);
		}

		// Looked up after the insert above, so a chat in a group that has just been stored can
		// still resolve.
		int chatInstituteID = SQLConnection.Instance.GetInstitutionId (singleChat.groupId);
		if (hasGroupAlreadyStored) {
			if (chatInstituteID == GlobalData.Instance.CurrentInstitutionID || chatInstituteID == 0) {
				// In the lobby only chats inserted by this call update the view. Chats from
				// OnChatList skip this step and rely on the single null refresh at the end of that
				// method.
				if (!(this is LobbyController) || insertIntoDB) {
					handleSingleChatView (singleChat);
				}

				if (singleChat.chatType == MessageDataConstants.ChatType.GameLink) {
					PopupLayer.Instance.HideBusyCursor ();

					handleGameLink (singleChat, isFromAcceptGame);

					// The "StartedAWar" event is logged only for live chats in games the player is
					// part of: game type 1 when the link is Running, any other type when it is
					// ReadyToStart.
					if (!isFromChatList && Utilities.AmIPartOfTheGame (singleChat.gameLink)) {
						if ((singleChat.gameLink.gameTemplate.gameType == 1 && singleChat.gameLink.linkStatus == MessageDataConstants.GameStatus.Running)
							|| (singleChat.gameLink.gameTemplate.gameType != 1 && singleChat.gameLink.linkStatus == MessageDataConstants.GameStatus.ReadyToStart)) {
							// The logged duration is the template duration divided by 1000 with
							// integer division; for example 300000 is logged as "300".
							TrackingUtility.Instance.LogEvent ("StartedAWar", "GameTable", "", ((MessageDataConstants.GameSubVariation) singleChat.gameLink.gameTemplate.gameSubVariation).ToString (), Utilities.GetTypeOfGame (singleChat.gameLink.gameTemplate.gameType), (singleChat.gameLink.gameTemplate.duration / 1000).ToString ());
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// The ChatGroup reply comes back through OnChatGroup.
	/// </summary>
	public void SendChatGroupRequest (long groupID) {
		RequestChatGroup requestGroup = new RequestChatGroup ();
		requestGroup.groupId = groupID;
		MessageHandler.Instance.SendMessage (requestGroup);
	}

	/// <summary>
	/// Updates every stored chat that carries this game link with the new teams and status. It then
	/// replays each one through OnSingleChat with insertIntoDB true so the database is updated, and
	/// isFromAcceptGame true so handleGameLink does not open the war zone automatically.
	/// </summary>
	public void OnAcceptGameResponse (AcceptGameResponse acceptGameResponse) {
		PopupLayer.Instance.HideBusyCursor ();

		List<SingleChat> matchingSingleChats = SQLConnection.Instance.GetGameLinkSingleChat (acceptGameResponse.gameLinkId);

		int size = matchingSingleChats.Count;
		for (int i = 0; i < size; i++) {
			copyAcceptGamePlayersToGameLink (matchingSingleChats [i].gameLink.teamAPlayers, acceptGameResponse.teamAPlayers);
			copyAcceptGamePlayersToGameLink (matchingSingleChats [i].gameLink.teamBPlayers, acceptGameResponse.teamBPlayers);
			matchingSingleChats [i].gameLink.linkStatus = acceptGameResponse.linkStatus;
			OnSingleChat (matchingSingleChats [i], true, true);
		}
	}

	/// <summary>
	/// Replaces the link's team in place, so the chat object that is stored and displayed carries
	/// the accepted players.
	/// </summary>
	private void copyAcceptGamePlayersToGameLink (List<BasePlayer> linkTeamPlayers, List<PlayerGameLobby> newPlayers) {
		linkTeamPlayers.Clear ();
		int teamSize = newPlayers.Count;
		for (int j = 0; j < teamSize; j++) {
			linkTeamPlayers.Add (newPlayers [j]);
		}
	}

	/// <summary>
	/// The player ID is remembered before the request is sent, so the group that comes back can be
	/// matched in handleChatGroup.
	/// </summary>
	public void InitiateSingleChat (long playerID, int institutionId) {
		initiateSingleChatPlayerID = playerID;
		InitiateSingleChat initiateSingleChat = new InitiateSingleChat ();
		initiateSingleChat.recepientId = playerID;
		initiateSingleChat.institutionId = 0;
		MessageHandler.Instance.SendMessage (initiateSingleChat);
	}

	/// <summary>
	/// loadData may be null; it is passed through unchanged to scene 3.
	/// </summary>
	public void TakeUserToLobby(Dictionary<string, object> loadData = null) {
		Scene0Controller.SwitchScene (3, loadData);
	}

	/// <summary>
	/// The default back action asks whether to exit the app; subclasses override this for their own
	/// navigation.
	/// </summary>
	public virtual void OnBackButtonClicked () {
		ShowExitGamePopup ();
	}
	#endregion - Show Pop ups

	#region Socket Message Response Methods

	/// <summary>
	/// The discuss response is passed to the game table under the "DiscussPuzzle" key.
	/// </summary>
	public void OnDiscussPuzzleResponse (DiscussPuzzleResponse discussPuzzle) {
		GoToGameTable ("DiscussPuzzle", discussPuzzle);
	}

	/// <summary>
	/// getNewPrefab creates a fresh popup on each call. The reference is kept so
	/// OnUpdatePasswordResponse can close it or clear its fields.
	/// </summary>
	public void ShowUpdatePasswordPopup (bool isMandatory) {
		updatePasswordPopup = PrefabHandler.Instance.getNewPrefab<UpdatePasswordPopup> (PopupLayer.Instance.Layer1);
		updatePasswordPopup.IsMandatoryUpdate = isMandatory;
		updatePasswordPopup.showPopup ();
	}

	/// <summary>
	/// Goes through SendViewProfileRequest, and so through the state-details gate.
	/// </summary>
	public void requestProfileInfo () {
		SendViewProfileRequest (PlayerInfo.Instance.playerId);
	}

	/// <summary>
	/// Opens the editor when an edit was explicitly asked for, or when the profile is the player's
	/// own and player data has not been updated yet. Otherwise a read-only profile view is shown.
	/// </summary>
	public void OnProfileInfoResponse (ProfileInfoResponse profileResponse) {
		if (openEditProfile || (!GlobalData.Instance.UpdatedPlayerData && profileResponse.selectedPlayerId == PlayerInfo.Instance.playerId)) {
			OpenEditProfilePopup (profileResponse.myProfile);
		} else {
			ProfileViewPopUp profileView = PrefabHandler.Instance.getSingleTonPrefabs<ProfileViewPopUp> (PopupLayer.Instance.Layer2);
			profileView.SetData (profileResponse);
			profileView.showPopup ();
		}
	}

	/// <summary>
	/// Resets the explicit-edit flag so the next profile request opens the plain view unless it
	/// asks for editing again.
	/// </summary>
	public void OpenEditProfilePopup (MyProfile myProfile) {
		PlayerProfilePopup editPopup = PrefabHandler.Instance.getSingleTonPrefabs<PlayerProfilePopup> (PopupLayer.Instance.Layer2);
		editPopup.SetData (myProfile, PlayerProfilePopup.ProfilePopupType.EditingProfile);
		editPopup.SlidePopup (BasePopup.SLIDE_FROM_TOP);
		editPopup.showPopup ();

		openEditProfile = false;
	}

	/// <summary>
	/// Holds the rounds request in messageToSend. If a subclass already has the tournament item,
	/// processing continues at once; otherwise the item is fetched and OnTournamentItem continues
	/// when it arrives.
	/// </summary>
	public void SendTournamentProfileRequest (long selectedPlayerID, long tournamentID) {
		AllMyRoundsRequest allMyRounds = new AllMyRoundsRequest ();
		allMyRounds.selectedPlayerID = selectedPlayerID;
		allMyRounds.tID = tournamentID;

		messageToSend = allMyRounds;

		TournamentItem tournamentItem = getTournamentItem (tournamentID);
		if(tournamentItem != null) {
			OnTournamentItem(tournamentItem);
			return;
		}

		SendGetTournamentItem (tournamentID);
	}

	public void SendGetTournamentItem (long tournamentID) {
		GetTournamentItem getTournament = new GetTournamentItem ();
		getTournament.tID = tournamentID;
		MessageHandler.Instance.SendMessage (getTournament);
	}

	/// <summary>
	/// Stores the item and then releases any held request through CheckStateDetails, which may hold
	/// it again until state details are loaded.
	/// </summary>
	public void OnTournamentItem (TournamentItem tournamentItem) {
		GlobalData.Instance.StoreSocketMessage (tournamentItem);

		if(messageToSend != null) {
			CheckStateDetails (messageToSend);
		}
	}

	/// <summary>
	/// The popup is shown before SetData. A category object takes precedence, and the category name
	/// is used only when none is given.
	/// </summary>
	public void ShowTournamentInfoPopup (TournamentItem tournamentItem, TournamentCategory selectedCategory = null, string selectedCategoryName = "") {
		TournamentRulesPopup tournamentRules = PrefabHandler.Instance.getSingleTonPrefabs<TournamentRulesPopup> (PopupLayer.Instance.Layer2);
		tournamentRules.showPopup ();

		if(selectedCategory != null) {
			tournamentRules.SetData (tournamentItem, selectedCategory);
		} else {
			tournamentRules.SetData (tournamentItem, selectedCategoryName);
		}
	}

	/// <summary>
	/// The tournament comes from an open result popup if there is one, otherwise from the subclass
	/// hook with ID 0. Since the base hook returns null, no profile is shown in this class without
	/// the result popup.
	/// </summary>
	public void OnAllMyRoundsResponse (AllMyRoundsResponse allMyRounds) {
		TournamentItem tournamentItem;
		if(PrefabHandler.Instance.IsOpen<TournamentResultPopup>()) {
			tournamentItem = PrefabHandler.Instance.getSingleTonPrefabs<TournamentResultPopup> ().TournamentItem;
		} else {
			tournamentItem = getTournamentItem (0);
		}

		if (tournamentItem != null) {
			ProfileViewPopUp profileView = PrefabHandler.Instance.getSingleTonPrefabs<ProfileViewPopUp> (PopupLayer.Instance.Layer2);
			profileView.showPopup ();
			profileView.SetData (allMyRounds, tournamentItem);

			// At a video-call tournament table, closing the profile restores opponent volume from
			// the "opponentVolume" value in local storage.
			if(this is GameTableController && GameTableController.Instance.IsVideoCallTournament) {
				profileView.PopupCloseCallback = () =>  {
					GameTableController.Instance.UpdateAllPlayersVolume (CommonLib.LocalStorageUtils.getFloatValue ("opponentVolume"));
				};
			}
		}
	}

	/// <summary>
	/// Subclasses return a tournament they already hold; null here makes callers fall back to
	/// fetching or to showing nothing.
	/// </summary>
	protected virtual TournamentItem getTournamentItem (long tournamentID) {
		return null;
	}

	/// <summary>
	/// Refers to "your" games when the selected player is the local one, and otherwise to
	/// playerName followed by "'s".
	/// </summary>
	public void ExportTournamentGames (long tournamentID, long selectedPlayerID, string playerName = "") {
		string message = "Do you want to export all " + (selectedPlayerID == PlayerInfo.Instance.playerId ? "your" : playerName + "'s") + " games to PGN?";
		ConfirmationPopup confirmation = PrefabHandler.Instance.getSingleTonPrefabs<ConfirmationPopup> (PopupLayer.Instance.Layer2);
		confirmation.SetMessage ("Export Games", message);
		// Confirm hides the popup with true and then sends the export request; cancel only hides
		// it.
		confirmation.SetCallback (delegate {
			confirmation.hidePopup (true);

			AllMyTmtGamesRequest allMyTmtGames = new AllMyTmtGamesRequest ();
			allMyTmtGames.playerId = selectedPlayerID;
			allMyTmtGames.tID = tournamentID;
			MessageHandler.Instance.SendMessage (allMyTmtGames);
		}, confirmation.hidePopup);
		confirmation.showPopup ();
	}

	/// <summary>
	/// Same confirmation flow as the per-player export, but requests every game of one tournament
	/// round.
	/// </summary>
	public void ExportTournamentGames (long tournamentID, int roundNo) {
		string message = "Do you want to export all games of the Round " + roundNo + " to PGN?";
		ConfirmationPopup confirmation = PrefabHandler.Instance.getSingleTonPrefabs<ConfirmationPopup> (PopupLayer.Instance.Layer2);
		confirmation.SetMessage ("Export Games", message);
		confirmation.SetCallback (delegate {
			confirmation.hidePopup (true);
			AllTmtRoundGamesRequest allMyTmtGames = new AllTmtRoundGamesRequest ();
			allMyTmtGames.tID = tournamentID;
			allMyTmtGames.round = roundNo;
			MessageHandler.Instance.SendMessage (allMyTmtGames);
		}, confirmation.hidePopup);
		confirmation.showPopup ();
	}

	/// <summary>
	/// Only works while the result popup is open, because the category names and prize items for
	/// the certificate are read from it.
	/// </summary>
	public void DownloadCertificate (TournamentItem tournamentDetails) {
		if(PrefabHandler.Instance.IsOpen<TournamentResultPopup>()) {
			TournamentResultPopup resultPopup = PrefabHandler.Instance.getSingleTonPrefabs<TournamentResultPopup> ();
			TournamentCertificatePopup certPopup = PrefabHandler.Instance.getSingleTonPrefabs<TournamentCertificatePopup> (PopupLayer.Instance.Layer2);
			certPopup.SetData (tournamentDetails, resultPopup.MyCategoryNameList, resultPopup.MyPrizeItemList);
			certPopup.showPopup ();
		}
	}

	/// <summary>
	/// Success copies the saved profile into any open view and, for the player's own profile, into
	/// PlayerInfo and local storage; for another user it updates an open user list instead. The
	/// email, mobile and date-of-birth errors each show their own popup, and any other status is
	/// ignored.
	/// </summary>
	public void OnUpdateProfileResponse (UpdateProfileResponse updateProfileResponse) {
		switch ((MessageDataConstants.UpdateProfileResponse) updateProfileResponse.status) {
		case MessageDataConstants.UpdateProfileResponse.Success:
			GlobalData.Instance.UpdatedPlayerData = true;

			PlayerProfilePopup profilePopup = PrefabHandler.Instance.getSingleTonPrefabs<PlayerProfilePopup> ();
			if (profilePopup.IsOpen) {
				MyProfile myProfile = profilePopup.NewProfile;
				if(myProfile != null) {
					// The rating returned by the server replaces the value entered in the popup.
					myProfile.fideRating = updateProfileResponse.fideRating;

					if (PrefabHandler.Instance.IsOpen<ProfileViewPopUp> ()) {
						PrefabHandler.Instance.getSingleTonPrefabs<ProfileViewPopUp> ().SetData (myProfile);
					}

					if (myProfile.playerId == PlayerInfo.Instance.playerId) {
						PlayerInfo.Instance.name = myProfile.name;
						PlayerInfo.Instance.firstName = myProfile.name;
						PlayerInfo.Instance.email = myProfile.email;
						PlayerInfo.Instance.mobile1 = myProfile.mobile1;
						PlayerInfo.Instance.mobile2 = myProfile.mobile2;
						PlayerInfo.Instance.gender = myProfile.gender;
						PlayerInfo.Instance.profileImageType = myProfile.profileImageType;

						// Saved under the same "loggedInUser" key that OnUpdatePasswordResponse
						// writes and reloads, so the change survives a restart.
						LocalStorageUtils.storeLocally ("loggedInUser", PlayerInfo.Instance.toJSON ());	
					} else {
						UserListPopup userListPopup = PrefabHandler.Instance.getSingleTonPrefabs<UserListPopup> (); 
						if (userListPopup.IsOpen) {
							BasicPlayerProfile profile = new BasicPlayerProfile ();
							profile.playerId = myProfile.playerId;
							profile.userType = profilePopup.UserType;
							profile.email = myProfile.email;
							profile.mobile1 = myProfile.mobile1;
							profile.mobile2 = myProfile.mobile2;
							profile.name = myProfile.name;
							profile.packageName = profilePopup.StorePackageName;
							userListPopup.UpdateUserInfo (profile);
						}
					}
				}

				// Hidden only on success, so on an error status the user can correct the form.
				profilePopup.hidePopup ();
			}
			break;

		case MessageDataConstants.UpdateProfileResponse.EmailExists:
			InformationPopup emailExists = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup> (PopupLayer.Instance.Layer2);
			emailExists.SetMessage ("Error", "Email Address already exists", StringConstants.BUTTON_OKAY);
			emailExists.showPopup ();
			break;
		case MessageDataConstants.UpdateProfileResponse.MobileNumberExists:
			InformationPopup mobileExists = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup> (PopupLayer.Instance.Layer2);
			mobileExists.SetMessage ("Error", "Mobile Number already exists", StringConstants.BUTTON_OKAY);
			mobileExists.showPopup ();
			break;

		case MessageDataConstants.UpdateProfileResponse.InvalidDOB:
			InformationPopup invalidDOB = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup> (PopupLayer.Instance.Layer2);
			invalidDOB.SetMessage ("Error", "Please enter a valid Date of Birth", StringConstants.BUTTON_OKAY);
			invalidDOB.showPopup ();
			break;
		}
	}

	/// <summary>
	/// Joins a game board by ID; the server's reply is handled elsewhere.
	/// </summary>
	public void SendPlayerJoin (long boardID) {
		PlayerJoin playerJoin = new PlayerJoin ();
		playerJoin.boardId = boardID;

		MessageHandler.Instance.SendMessage (playerJoin);
	}

	public void SendPlayerCoachingJoin (long coachingID) {
		PlayerCoachingJoin coachingJoin = new PlayerCoachingJoin ();
		coachingJoin.coachingID = coachingID;
		MessageHandler.Instance.SendMessage (coachingJoin);
	}

	/// <summary>
	/// Saves the watched board and clears the completed one, so local storage holds at most one of
	/// the two board keys.
	/// </summary>
	public void SendWatchGame (long boardID) {
		LocalStorageUtils.clearData ("completedBoardID");
		LocalStorageUtils.storeLocally ("watchBoardID", boardID);

		WatchWar watchWar = new WatchWar ();
		watchWar.boardId = boardID;

		MessageHandler.Instance.SendMessage (watchWar);
	}

	/// <summary>
	/// Clears the watched board. At an online coaching table it also clears the completed board, so
	/// neither key is kept; anywhere else the completed board ID is stored.
	/// </summary>
	public void SendCompletedGameWatch (long boardID) {
		LocalStorageUtils.clearData ("watchBoardID");
		if (this is GameTableController && GameTableController.Instance.IsOnlineCoaching) {
			LocalStorageUtils.clearData ("completedBoardID");
		} else {
			LocalStorageUtils.storeLocally ("completedBoardID", boardID);
		}

		CompletedGameInfoRequest completedInfoRequest = new CompletedGameInfoRequest ();
		completedInfoRequest.boardId = boardID;

		MessageHandler.Instance.SendMessage (completedInfoRequest);
	}

	/// <summary>
	/// On success, closes the password form, saves PlayerInfo and shows a confirmation. Closing
	/// that popup hands the response to LoginHandler only while a login is running.
	/// </summary>
	public void OnUpdatePasswordResponse (UpdatePasswordResponse passwordResponse) {
		PopupLayer.Instance.HideBusyCursor ();
		if (passwordResponse.success) {
			if (updatePasswordPopup != null) {
				updatePasswordPopup.hidePopup ();
			}

			updatePasswordPopup = null;
			LocalStorageUtils.storeLocally ("loggedInUser", PlayerInfo.Instance.toJSON ());

			InformationPopup passwordInfo = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup> (PopupLayer.Instance.Layer2);
			passwordInfo.SetMessage ("Success", "Password changed successfully !!", StringConstants.BUTTON_OKAY);
			passwordInfo.ShowCloseButton = false;
			passwordInfo.SetCallback (delegate {
				passwordInfo.hidePopup ();
			}, delegate {
				if (LoginHandler.Instance.IsLoginRunning) {
					LoginHandler.Instance.OnUpdatePasswordResponse (passwordResponse);
				}
			});

			passwordInfo.showPopup ();
		} else {
			InformationPopup failure = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup> (PopupLayer.Instance.Layer2);
			failure.SetMessage ("Incorrect Password.", "Please enter a valid Current Password.", StringConstants.BUTTON_OKAY);
			failure.ShowCloseButton = false;
			failure.SetCallback (delegate {
				failure.hidePopup ();
			}, delegate {
				updatePasswordPopup.ClearAllFields ();
			});
			failure.showPopup ();

			// On failure the in-memory PlayerInfo is rebuilt from the last saved JSON, discarding
			// any unsaved change.
			PlayerInfo.FromJSON (LocalStorageUtils.getStringValue ("loggedInUser"));
		}
	}

	/// <summary>
	/// Set per request by SendViewProfileRequest and cleared when the edit popup opens.
	/// </summary>
	private bool openEditProfile;
	public void SendViewProfileRequest (long playerId, bool showEditProfile = false) {
		openEditProfile = showEditProfile;
		ProfileInfoRequest profileRequest = new ProfileInfoRequest ();
		profileRequest.selectedPlayerId = playerId;
		CheckStateDetails (profileRequest);
	}

	/// <summary>
	/// Sends the message at once if state details for the country constant are already loaded.
	/// Otherwise it holds the message and asks for the state list first. Only one message can wait:
	/// a second call before the list arrives replaces the first.
	/// </summary>
	public void CheckStateDetails (BaseMessage messageToSend) {
		if (GlobalData.Instance.HasStateDetails (ValueConstants.COUNTRY_INDIA)) {
			this.messageToSend = null;
			MessageHandler.Instance.SendMessage (messageToSend);
		} else {
			this.messageToSend = messageToSend;
			StateListRequest stateRequest = new StateListRequest ();
			stateRequest.countryID = ValueConstants.COUNTRY_INDIA;
			MessageHandler.Instance.SendMessage (stateRequest);
		}
	}

	/// <summary>
	/// Stores the states first, so later CheckStateDetails calls pass straight through, and then
	/// sends the held message once.
	/// </summary>
	public void OnStateListResponse (StateListResponse listResponse) {
		GlobalData.Instance.SetStateDetails (listResponse);
		if (messageToSend != null) {
			MessageHandler.Instance.SendMessage (messageToSend);
			messageToSend = null;
		}
	}

	/// <summary>
	/// The flag is set before sending, so handleGameLink can tell the reply comes from this
	/// request. The game type, sub-variation and duration (divided by 1000) are used only for the
	/// tracking event.
	/// </summary>
	public void SendAcceptGameRequest (long gameLinkId, bool isTeamA, int gameType, int subVariation, long duration) {
		madeAcceptGameRequest = true;

		AcceptGame acceptGameMessage = new AcceptGame ();
		acceptGameMessage.gameLinkId = gameLinkId;
		acceptGameMessage.joinTeamA = isTeamA;
		MessageHandler.Instance.SendMessage (acceptGameMessage);
		TrackingUtility.Instance.LogEvent ("JoinedWarRequest", "Lobby", "WarZonePopup", ((MessageDataConstants.GameType) gameType).ToString (), ((MessageDataConstants.GameSubVariation) subVariation).ToString (), (duration / 1000).ToString());
	}

	/// <summary>
	/// Subclass hook to refresh chat UI; a null argument means a batch of chats has just been
	/// loaded.
	/// </summary>
	protected virtual void handleSingleChatView (SingleChat singleChat) {
	}

	/// <summary>
	/// Only the lobby and chat controllers react to game links. For them it updates the war zone,
	/// detects expired links, ignores links the player is not in, and then shows creation, join or
	/// search feedback according to status.
	/// </summary>
	protected virtual void handleGameLink (SingleChat singleChat, bool isFromAcceptGame) {
		if (this is LobbyController || this is ChatController) {
			BaseGameLink baseGameLink = singleChat.gameLink;
			if (baseGameLink == null) {
				return;
			}

			if (warZonePopup != null && warZonePopup.IsOpen) {
				warZonePopup.UpdatePresentGameLink (baseGameLink);
			}

			// After an accept request, a status numerically above CANCELLED is reported as expired
			// and nothing else is done.
			if (madeAcceptGameRequest && singleChat.gameLink.linkStatus > StyleValueConstants.CANCELLED) {
				InformationPopup expirednfo = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup> (PopupLayer.Instance.Layer2);
				expirednfo.SetMessage ("War Expired", "Oops! The War has been expired.", StringConstants.BUTTON_OKAY);
				expirednfo.showPopup ();
				return;
			}

			// Searches team A and then team B for the local player ID.
			bool isMyGame = false;
			List<BasePlayer> teamAPlayers = singleChat.gameLink.teamAPlayers;
			int size = teamAPlayers.Count;
			for (int i = 0; i < size; i++) {
				if (teamAPlayers [i].playerId == PlayerInfo.Instance.playerId) {
					isMyGame = true;
					break;
				}
			}
			if (!isMyGame) {
				List<BasePlayer> teamBPlayers = singleChat.gameLink.teamBPlayers;
				size = teamBPlayers.Count;
				for (int i = 0; i < size; i++) {
					if (teamBPlayers [i].playerId == PlayerInfo.Instance.playerId) {
						isMyGame = true;
						break;
					}
				}
			}

			// For a link the player is not in, only an open search popup for that link is closed.
			if (!isMyGame) {
				if (opponentsSearchPopup != null && opponentsSearchPopup.IsOpen) {
					opponentsSearchPopup.hidePopup (baseGameLink.gameLinkId);
				}
				return;
			}

			// Status below ReadyToStart: the war is still gathering players.
			if (baseGameLink.linkStatus < MessageDataConstants.GameStatus.ReadyToStart) {
				List<long> selectedGroupIDs = null;
				// When the player owns a pending link, the create-war popup is closed and its
				// selected group IDs are kept. For a Challenge this step ends with a choice
				// between the war zone and the chat of the first selected group.
				if (singleChat.chatOwner.playerId == PlayerInfo.Instance.playerId && baseGameLink.linkStatus == MessageDataConstants.GameStatus.Pending) {
					CreateWarPopUp createWarPopup = PrefabHandler.Instance.getSingleTonPrefabs<CreateWarPopUp> (null);
					if (createWarPopup.IsOpen) {
						selectedGroupIDs = createWarPopup.GetSelectedGroupIDs;
						createWarPopup.hidePopup ();
					}

					if (baseGameLink.gameTemplate.gameSubVariation == (int)MessageDataConstants.GameSubVariation.Challenge) {
						ConfirmationPopup gameCreateResponse = PrefabHandler.Instance.getSingleTonPrefabs<ConfirmationPopup> (PopupLayer.Instance.Layer2);
						gameCreateResponse.SetMessage ("War Created", "You can check the status either in");
						gameCreateResponse.SetYesNoButtonText ("War Zone", "Chats", 40);
						gameCreateResponse.SetCallback (delegate {
							ShowWarZonePopup (MessageDataConstants.WarsListType.WarRequests, null);
							gameCreateResponse.hidePopup ();

						}, delegate {
							Dictionary<string, object> dataToLoad = new Dictionary<string, object> ();

							if (selectedGroupIDs != null && selectedGroupIDs.Count > 0) {
								dataToLoad.Add ("ChatGroupID", selectedGroupIDs [0]);
							}

							Scene0Controller.SwitchScene (4, dataToLoad);
						});
						gameCreateResponse.showPopup ();
						return;
					}
				}

				// For a Challenge the player joined through an accept request, a success popup is
				// shown. Other sub-variations open or update the opponent search popup.
				if (baseGameLink.gameTemplate.gameSubVariation == (int)MessageDataConstants.GameSubVariation.Challenge) {
					if (madeAcceptGameRequest) {
						string title = "Success";
						string message = "You will be notified when the war begins";

						if (!isMyGame) {
							title = "Failure";
							message = "Sorry!!\nYou failed to join the war.";
						}

						InformationPopup selfIsOpponent = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup> (PopupLayer.Instance.Layer2);
						selfIsOpponent.SetMessage (title, message, StringConstants.BUTTON_OKAY);
						selfIsOpponent.showPopup ();
					}
				} else {
					showOpponentsSearchPopup (baseGameLink.gameTemplate.gameType, baseGameLink.gameLinkId, selectedGroupIDs, baseGameLink.institutionId, singleChat.gameLink.teamAPlayers, singleChat.gameLink.teamBPlayers, singleChat.chatOwner.playerId == PlayerInfo.Instance.playerId, baseGameLink.gameTemplate.gameSubVariation, baseGameLink.gameTemplate.duration);
				}
			} else {
				// The running-wars tab opens only for a Challenge not reached through this
				// client's accept. The status must also lie strictly between NOT_STARTED and
				// CANCELLED and be either before Running or for game type 1.
				if (!madeAcceptGameRequest && baseGameLink.gameTemplate.gameSubVariation == (int)MessageDataConstants.GameSubVariation.Challenge) {
					if (!isFromAcceptGame && baseGameLink.linkStatus < StyleValueConstants.CANCELLED && baseGameLink.linkStatus > StyleValueConstants.NOT_STARTED 
						&& (baseGameLink.linkStatus < MessageDataConstants.GameStatus.Running || baseGameLink.gameTemplate.gameType == 1)) {
						ShowWarZonePopup (MessageDataConstants.WarsListType.MyRunningWars, null);
					}
				}

				// Once the link is ready or past it, the search popup for this link is no longer
				// needed.
				if (opponentsSearchPopup != null && opponentsSearchPopup.IsOpen) {
					opponentsSearchPopup.hidePopup (baseGameLink.gameLinkId);
				}
			}
		}

		// Reached on every call, including controllers that skip the block above, so the accept
		// flag never outlives one game link.
		madeAcceptGameRequest = false;
	}

	/// <summary>
	/// Reuses an open search popup and otherwise creates a new one on the top layer. The close
	/// callback nulls the field so the next call builds a fresh popup. The player lists are
	/// refreshed either way, and the duration is passed divided by 1000.
	/// </summary>
	protected void showOpponentsSearchPopup (int gameType, long gameLinkId, List<long> groupIDs, int institutionId, List<BasePlayer> teamAPlayers,
	                                         List<BasePlayer> teamBPlayers, bool amITheOwner, int gameSubVariation, long duration) {
		if (opponentsSearchPopup == null || !opponentsSearchPopup.IsOpen) {
			opponentsSearchPopup = PrefabHandler.Instance.getNewPrefab<OpponentsSearchPopup> (PopupLayer.Instance.TopPopupLayer);
			opponentsSearchPopup.SetData (gameType, gameLinkId, groupIDs, institutionId, amITheOwner, gameSubVariation, duration / 1000);
			opponentsSearchPopup.PopupCloseCallback = delegate {
				opponentsSearchPopup = null;
			};
			opponentsSearchPopup.showPopup ();
		}

		opponentsSearchPopup.GotPlayers (teamAPlayers, teamBPlayers);
	}

	/// <summary>
	/// The withdraw request is sent only after confirmation; the result arrives in
	/// OnWithdrawFromGameResponse.
	/// </summary>
	public void OnWithdrawClick (long gameLinkId) {
		ConfirmationPopup confirmation = PrefabHandler.Instance.getSingleTonPrefabs<ConfirmationPopup> (PopupLayer.Instance.Layer2);
		confirmation.SetMessage ("Confirm?", 
			"Do you want to withdraw from this war?");
		confirmation.SetCallback (delegate {
			WithdrawGameJoinRequest withdrawGameJoin = new WithdrawGameJoinRequest ();
			withdrawGameJoin.gameLinkId = gameLinkId;
			MessageHandler.Instance.SendMessage (withdrawGameJoin);
			confirmation.hidePopup ();

		}, confirmation.hidePopup);
		confirmation.showPopup ();
	}

	/// <summary>
	/// On success an open search popup for this link is closed; a failure always shows an error
	/// popup.
	/// </summary>
	public void OnWithdrawFromGameResponse (WithdrawGameJoinResponse withdrawGameJoin) {
		if(withdrawGameJoin.success) {
			if (opponentsSearchPopup != null && opponentsSearchPopup.IsOpen) {
				opponentsSearchPopup.hidePopup (withdrawGameJoin.gameLinkId);
				return;
			}
		} else {
			InformationPopup info = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup> (PopupLayer.Instance.Layer2);
			info.SetMessage ("Error", "Could not withdraw from the war", StringConstants.BUTTON_OKAY);
			info.showPopup ();
		}
	}

	/// <summary>
	/// Uses the top popup layer and clears earlier content so it can appear over the search popup.
	/// The tracking event logs the duration exactly as passed in.
	/// </summary>
	public void OnCancelClick (long gameLinkId, int subVariation, int gameType, long duration, string className) {
		ConfirmationPopup confirmation = PrefabHandler.Instance.getSingleTonPrefabs<ConfirmationPopup> (PopupLayer.Instance.TopPopupLayer);
		confirmation.ClearAll ();
		confirmation.SetMessage ("Confirm?", 
			"Do you want to cancel this war request?");
		confirmation.SetCallback (delegate {
			CancelNewGameRequest cancelNewGame = new CancelNewGameRequest ();
			cancelNewGame.gameLinkId = gameLinkId;
			MessageHandler.Instance.SendMessage (cancelNewGame);
			TrackingUtility.Instance.LogEvent ("CancelledWarRequest", "Lobby", className, ((MessageDataConstants.GameSubVariation) subVariation).ToString (), Utilities.GetTypeOfGame (gameType), duration.ToString ());

			confirmation.hidePopup ();

		}, confirmation.hidePopup);
		confirmation.showPopup ();
	}

	/// <summary>
	/// Mirrors the withdraw response: close the search popup on success, show an error on failure.
	/// </summary>
	public void OnCancelNewGameResponse (CancelNewGameResponse cancelNewGame) {
		if(cancelNewGame.success) {
			if (opponentsSearchPopup != null && opponentsSearchPopup.IsOpen) {
				opponentsSearchPopup.hidePopup (cancelNewGame.gameLinkId);
				return;
			}
		} else {
			InformationPopup info = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup> (PopupLayer.Instance.Layer2);
			info.SetMessage ("Error", "Could not cancel the war", StringConstants.BUTTON_OKAY);
			info.showPopup ();
		}
	}

	/// <summary>
	/// Kept in GlobalData for other components to read later.
	/// </summary>
	public void OnMyInstitutionsList (MyInstitutionsResponse myInstitutions) {
		GlobalData.Instance.StoreSocketMessage (myInstitutions);
	}

	/// <summary>
	/// The reply is shown by OnLeaderboardResponse.
	/// </summary>
	public void RequestLeaderboard (long selectedPlayer, int institutionID) {
		LeaderboardRequest leaderboard = new LeaderboardRequest ();
		leaderboard.selectedPlayerId = selectedPlayer;
		leaderboard.institutionId = institutionID;
		MessageHandler.Instance.SendMessage (leaderboard);
	}

	/// <summary>
	/// A new cropper is created on each call and opened as a camera view that reports back through
	/// captureCallback.
	/// </summary>
	public void OpenCameraForImageCapture (ImageHandler.UploadImageCallback captureCallback) {
		ImageCropper imageCropper = PrefabHandler.Instance.getNewPrefab<ImageCropper> (PopupLayer.Instance.Layer2);
		imageCropper.OpenAsCameraView (captureCallback);
		imageCropper.showPopup ();
	}

	public void OnLeaderboardResponse (LeaderboardResponse leaderboard) {
		LeaderboardPopup leaderboardPopup = PrefabHandler.Instance.getSingleTonPrefabs<LeaderboardPopup> (PopupLayer.Instance.Layer2);
		leaderboardPopup.SetLeaderboardResponse (leaderboard);
		leaderboardPopup.showPopup ();
	}

	/// <summary>
	/// Goes through the state-details gate like a profile view request.
	/// </summary>
	public void SendGetSinglePlayerProfile (long playerID) {
		GetSinglePlayerProfile getProfile = new GetSinglePlayerProfile ();
		getProfile.selectedPlayerId = playerID;

		CheckStateDetails (getProfile);
	}

	/// <summary>
	/// An open marks card takes the profile; otherwise the profile popup opens in members-profile
	/// mode.
	/// </summary>
	public void OnSinglePlayerProfile (SinglePlayerProfile playerProfile) {
		if (PrefabHandler.Instance.IsOpen<MarksCardPopup> ()) {
			PrefabHandler.Instance.getSingleTonPrefabs<MarksCardPopup> ().OnSinglePlayerProfile (playerProfile);
		} else {
			PlayerProfilePopup profilPopup = PrefabHandler.Instance.getSingleTonPrefabs<PlayerProfilePopup> (PopupLayer.Instance.Layer2);
			profilPopup.SetData (playerProfile, PlayerProfilePopup.ProfilePopupType.MembersProfile);
			profilPopup.showPopup ();
		}
	}

	/// <summary>
	/// Ignored unless the progress popup exists and is open.
	/// </summary>
	public void OnHomeworkStatisticsResponse (HomeworkStatisticsResponse statisticsResponse) {
		if (PrefabHandler.Instance.HasInstantiatedPrefab<ProgressViewPopup> ()) {
			ProgressViewPopup progressViewPopup = PrefabHandler.Instance.getSingleTonPrefabs<ProgressViewPopup> ();
			if (progressViewPopup.IsOpen) {
				progressViewPopup.SetData (statisticsResponse.dataList, statisticsResponse.daysDiffType);
			}
		}
	}

	/// <summary>
	/// Shown before the player is selected, so the selection loads into the visible popup.
	/// </summary>
	public void OnShowProgressPopup (long selectedPlayerID) {
		ProgressViewPopup progressViewPopup = PrefabHandler.Instance.getSingleTonPrefabs<ProgressViewPopup> (PopupLayer.Instance.Layer2);
		progressViewPopup.showPopup ();
		progressViewPopup.SelectedPlayer (selectedPlayerID);
	}

	#region Homework/Assignment Methods
	/// <summary>
	/// Details reach the add-progress popup only while it is open.
	/// </summary>
	public void OnMyHomeworkDetailsResponse (MyHomeworkDetailsResponse myHomeworkDetails) {
		if (PrefabHandler.Instance.HasInstantiatedPrefab<AddProgressPopup> ()) {
			AddProgressPopup addProgressPopup = PrefabHandler.Instance.getSingleTonPrefabs<AddProgressPopup> ();
			if (addProgressPopup.IsOpen) {
				addProgressPopup.SetData (myHomeworkDetails);
			}
		}
	}

	/// <summary>
	/// Status 0 means success: the add-progress popup is hidden and its game object destroyed. Any
	/// other status keeps it open. In both cases a result popup is shown.
	/// </summary>
	public void OnUpdateMyHomeworkDataResponse (UpdateMyHomeworkDataResponse response) {
		if (PrefabHandler.Instance.HasInstantiatedPrefab<AddProgressPopup> ()) {
			AddProgressPopup addProgressPopup = PrefabHandler.Instance.getSingleTonPrefabs<AddProgressPopup> ();
			if (addProgressPopup.IsOpen) {
				string title = "Error";
				string message = "Could not update your homework. Please try again.";
				if (response.status == 0) {
					title = "Success";
					message = "Your homework has been updated successfully."; 
					addProgressPopup.hidePopup ();
					UnityEngine.Object.Destroy (addProgressPopup.gameObject);
				}

				InformationPopup info = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup> (PopupLayer.Instance.Layer2);
				info.SetMessage (title, message, StringConstants.BUTTON_OKAY);
				info.showPopup ();
			}
		}
	}

	/// <summary>
	/// Opens the add-progress popup on Layer2 with no data; OnMyHomeworkDetailsResponse fills it
	/// later if it arrives while the popup is open.
	/// </summary>
	public void OnAddProgressPopup () {
		AddProgressPopup addProgressPopup = PrefabHandler.Instance.getSingleTonPrefabs<AddProgressPopup> (PopupLayer.Instance.Layer2);
		addProgressPopup.showPopup ();
	}
	#endregion

	/// <summary>
	/// The reply is handled by OnTournamentListResponse.
	/// </summary>
	public void TournamentListRequest () {
		TournamentListRequest tournamentList = new TournamentListRequest ();
		MessageHandler.Instance.SendMessage (tournamentList);
	}

	/// <summary>
	/// Among tournaments that are not completed, goes straight to the lobby if there is exactly
	/// one, or if exactly one of them has been joined; otherwise the full list is shown. Example:
	/// two open tournaments, one joined, opens that one's lobby. An empty list shows a notice.
	/// </summary>
	public void OnTournamentListResponse (TournamentListResponse tournamentList) {
		if (tournamentList.itemList.Count == 0) {
			InformationPopup info = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup> (PopupLayer.Instance.Layer2);
			info.SetMessage ("No Tournament", "Current there are no running or upcoming tournaments. Please try after a few days.", StringConstants.BUTTON_OKAY);
			info.showPopup ();
		} else {
			int size = tournamentList.itemList.Count;
			List<TournamentItem> upcomingOrRunning = new List<TournamentItem> ();
			TournamentItem joinedTournament = null;
			int joinedTournamentSize = 0;

			for (int i = 0; i < size; i++) {
				if (!tournamentList.itemList [i].isCompleted) {
					upcomingOrRunning.Add (tournamentList.itemList [i]);

					if (tournamentList.itemList [i].joined) {
						joinedTournamentSize++;
						if (joinedTournamentSize == 1) {
							joinedTournament = tournamentList.itemList [i];
						}
					}
				}
			}

			// The whole list, completed entries included, is stored before deciding where to go.
			GlobalData.Instance.StoreSocketMessage (tournamentList);

			if (upcomingOrRunning.Count == 1) {
				SendTournamentLobbyRequest (upcomingOrRunning [0].tID);
			} else if (joinedTournamentSize == 1) {
				SendTournamentLobbyRequest (joinedTournament.tID);
			} else {
				ShowTournamentListPopup (tournamentList, null);
			}
		}
	}

	/// <summary>
	/// Shown before SetData; showExcept is passed on for the popup to leave out.
	/// </summary>
	public void ShowTournamentListPopup (TournamentListResponse tournamentList, TournamentItem showExcept) {
		TournamentListPopup tournamentPopup = PrefabHandler.Instance.getSingleTonPrefabs<TournamentListPopup> (PopupLayer.Instance.Layer2);
		tournamentPopup.showPopup ();
		tournamentPopup.SetData (tournamentList, showExcept);
	}

	public void SendTournamentLobbyRequest (long tournamentID) {
		TournamentLobbyRequest tournamentLobby = new TournamentLobbyRequest ();
		tournamentLobby.tID = tournamentID;
		MessageHandler.Instance.SendMessage (tournamentLobby);
	}

	/// <summary>
	/// Opens scene 6 with the tournament under "CurrentTournament".
	/// </summary>
	public void OnTournamentLobbyResponse (TournamentLobbyResponse lobbyResponse) {
		Dictionary<string, object> dataToLoad = new Dictionary<string, object> () {
			{ "CurrentTournament", lobbyResponse.tournamentItem }
		};
		Scene0Controller.SwitchScene (6, dataToLoad);
	}

	/// <summary>
	/// The reply is handled by OnPairingListResponse, or by a subclass override of it.
	/// </summary>
	public void RequestPairingList (int roundNumber, long tournamentID) {
		PairingListRequest pairingListRequest = new PairingListRequest ();
		pairingListRequest.tournamentId = tournamentID;
		pairingListRequest.roundNumber = roundNumber;

		MessageHandler.Instance.SendMessage (pairingListRequest);
	}

	/// <summary>
	/// The base version shows pairings only while the tournament result popup is open, using that
	/// popup's tournament.
	/// </summary>
	public virtual void OnPairingListResponse (PairingListResponse pairingListResponse) {
		if (PrefabHandler.Instance.HasInstantiatedPrefab<TournamentResultPopup> () && PrefabHandler.Instance.getSingleTonPrefabs<TournamentResultPopup> ().IsOpen) {
			ShowPreviousGamesPopup (pairingListResponse, PrefabHandler.Instance.getSingleTonPrefabs<TournamentResultPopup> ().TournamentItem);
		}
	}

	/// <summary>
	/// Shows the pairing popup only if it is closed, then always refreshes its data, so repeated
	/// responses update the same popup.
	/// </summary>
	protected void ShowPreviousGamesPopup (PairingListResponse pairingListResponse, TournamentItem tournamentItem) {
		PairingPopup pairingPopup = PrefabHandler.Instance.getSingleTonPrefabs<PairingPopup> (PopupLayer.Instance.Layer2);
		if (!pairingPopup.IsOpen) {
			pairingPopup.showPopup ();
		}

		pairingPopup.SetData (pairingListResponse, tournamentItem);
	}

	/// <summary>
	/// From the game table this switches to scene 3 and feeds the result back into the parser as
	/// JSON, so it is handled again there. Elsewhere the result popup slides in from the right.
	/// </summary>
	public void OnTournamentResultResponse (TournamentResultResponse tournamentResult) {
		if(this is GameTableController) {
			Scene0Controller.SwitchScene (3, null);
			SocketMessageParser.Instance.messageReceiver (tournamentResult.toJSON ());
		} else {
			TournamentResultPopup resultPopup = PrefabHandler.Instance.getSingleTonPrefabs<TournamentResultPopup> (PopupLayer.Instance.Layer2);
			resultPopup.SlidePopup (BasePopup.SLIDE_FROM_RIGHT);
			resultPopup.showPopup ();
			resultPopup.SetData (tournamentResult);
		}
	}

	/// <summary>
	/// The first button opens the tournament's registration link and the second starts a support
	/// mail naming the tournament.
	/// </summary>
	public void OnTournamentRegisterClick (TournamentItem tournamentItem) {
		ConfirmationPopup confirmation = PrefabHandler.Instance.getSingleTonPrefabs<ConfirmationPopup> (PopupLayer.Instance.Layer2);
		confirmation.SetMessage ("Register", "Register either by Contacting Us\nor through " + tournamentItem.registerLinkName + ".");
		confirmation.SetYesNoButtonText (tournamentItem.registerLinkName, "Contact Us");
		confirmation.SetCallback (delegate {
			Application.OpenURL (tournamentItem.registerLink);
		}, delegate {
			Utilities.SendSupportMail ("Register me for '" + tournamentItem.name + "'");
		});
		confirmation.showPopup ();
	}

	/// <summary>
	/// Replays a finished game by building the messages a live game would receive and passing each
	/// to the parser as JSON. Order matters: start, board setup, optional tournament info, players,
	/// moves, chat and finally game end.
	/// </summary>
	public virtual void OnCompletedGameInfo (CompletedGameInfoResponse completedGame) {
		sendGameStartFromCompleted (completedGame);

		sendBoardSetupFromCompleted (completedGame);

		sendTournamentGameInfoFromCompleted (completedGame);

		sendPlayerListFromCompleted (completedGame);

		sendCurrentBoardStateFromCompleted (completedGame);

		sendGameChatFromCompleted (completedGame);

		sendGameEndFromCompleted (completedGame);
	}

	/// <summary>
	/// Opens the game on the table with the board ID, game type, team size and computer level of
	/// the finished game.
	/// </summary>
	protected void sendGameStartFromCompleted (CompletedGameInfoResponse completedGame) {
		GameStart gameStart = new GameStart ();
		gameStart.boardId = completedGame.boardId;
		gameStart.gameType = completedGame.gameType;
		gameStart.maxPlayersInMyTeam = completedGame.maxPlayersInMyTeam;
		gameStart.computerLevel = completedGame.computerLevel;

		SocketMessageParser.Instance.messageReceiver (gameStart.toJSON ());
	}

	protected void sendBoardSetupFromCompleted (CompletedGameInfoResponse completedGame) {
		BoardSetup boardSetup = new BoardSetup ();
		boardSetup.boardId = completedGame.boardId;
		boardSetup.initialFen = completedGame.initialFen;
		boardSetup.gameVariation = completedGame.gameVariation;
		boardSetup.gameSubVariation = completedGame.gameSubVariation;
		boardSetup.gameTime = completedGame.gameTime;
		boardSetup.incrementTime = completedGame.incrementTime;
		boardSetup.isMyColorWhite = completedGame.isMyColorWhite;
		// The replay board is always marked active for the local player.
		boardSetup.amIActive = true;
		boardSetup.isMoveTimeConsidered = completedGame.isMoveTimeConsidered;

		SocketMessageParser.Instance.messageReceiver (boardSetup.toJSON ());
	}

	protected void sendTournamentGameInfoFromCompleted (CompletedGameInfoResponse completedGame) {
		// Sent only for games that belong to a tournament (tID above 0).
		if (completedGame.tID > 0) {
			TournamentGameInfo gameInfo = new TournamentGameInfo ();
			gameInfo.tID = completedGame.tID;
			gameInfo.name = completedGame.tName;
			gameInfo.roundNo = completedGame.tRoundNo;
			gameInfo.tableNo = completedGame.tTableNo;
			gameInfo.categoryName = completedGame.tCategoryName;
			gameInfo.startDate = completedGame.tStartDate;
			gameInfo.totalRounds = completedGame.tTotalRounds;

			SocketMessageParser.Instance.messageReceiver (gameInfo.toJSON ());
		}
	}

	/// <summary>
	/// Each team's players are converted one by one into the player type the live PlayerList
	/// message uses.
	/// </summary>
	protected void sendPlayerListFromCompleted (CompletedGameInfoResponse completedGame) {
		List<PlayerGame> whitePlayers = new List<PlayerGame> ();
		List<PlayerGame> blackPlayers = new List<PlayerGame> ();

		for (int i = 0; i < completedGame.whiteTeamPlayers.Count; i++) {
			whitePlayers.Add (Utilities.ConvertPlayer (completedGame.whiteTeamPlayers [i]));
		}

		for (int i = 0; i < completedGame.blackTeamPlayers.Count; i++) {
			blackPlayers.Add (Utilities.ConvertPlayer (completedGame.blackTeamPlayers [i]));
		}

		PlayerList playerList = new PlayerList ();
		playerList.boardId = completedGame.boardId;
		playerList.whiteTeamId = completedGame.whiteTeamId;
		playerList.blackTeamId = completedGame.blackTeamId;
		playerList.whiteTeamPlayers = whitePlayers;
		playerList.blackTeamPlayers = blackPlayers;

		SocketMessageParser.Instance.messageReceiver (playerList.toJSON ());
	}

	/// <summary>
	/// Carries the whole stored move list of the finished game, so the board can be rebuilt to its
	/// final position.
	/// </summary>
	protected void sendCurrentBoardStateFromCompleted (CompletedGameInfoResponse completedGame) {
		CurrentBoardState boardState = new CurrentBoardState ();
		boardState.boardId = completedGame.boardId;
		boardState.moveList = completedGame.moveList;

		SocketMessageParser.Instance.messageReceiver (boardState.toJSON ());
	}

	protected void sendGameChatFromCompleted (CompletedGameInfoResponse completedGame) {
		// The player's team is chosen by colour and is used to hide the other team's private chat.
		long myTeamID = completedGame.isMyColorWhite ? completedGame.whiteTeamId : completedGame.blackTeamId;

		// The chat arrives as a JSON string; an empty string gives an empty list. Messages with a
		// positive team ID other than the player's are removed. Example with team 12: messages
		// with team IDs 0, 12 and 15 keep 0 and 12. The index and size are decremented after each
		// removal so no item is skipped.
		List<GameChat> gameChatList = completedGame.chatList.Length > 0 ? JsonConvert.DeserializeObject<List<GameChat>> (completedGame.chatList) : new List<GameChat> ();
		int size = gameChatList.Count;
		for (int k = 0; k < size; k++) {
			if (gameChatList [k].teamId > 0 && gameChatList [k].teamId != myTeamID) {
				gameChatList.RemoveAt (k);
				k--;
				size--;
			}
		}

		GameChatList chatList = new GameChatList ();
		chatList.boardId = completedGame.boardId;
		chatList.chatList = gameChatList;

		SocketMessageParser.Instance.messageReceiver (chatList.toJSON ());
	}

	/// <summary>
	/// Sent last, so the game ends only after the board, players, moves and chat are in place.
	/// </summary>
	protected void sendGameEndFromCompleted (CompletedGameInfoResponse completedGame) {
		GameEnd gameEnd = new GameEnd ();
		gameEnd.boardId = completedGame.boardId;
		gameEnd.winnerId = completedGame.winnerId;
		gameEnd.winState = completedGame.winState;
		gameEnd.winType = completedGame.winType;
		gameEnd.winnerTeamRating = completedGame.winnerTeamRating;
		gameEnd.loserTeamRating = completedGame.loserTeamRating;
		gameEnd.gameEndDate = completedGame.gameEndDate;
		gameEnd.moveTimeList = completedGame.moveTimeList;

		SocketMessageParser.Instance.messageReceiver (gameEnd.toJSON ());
	}

	/// <summary>
	/// Joins every game's PGN text, separated by a blank line, and hands the result to the export
	/// routine; an empty list exports an empty string.
	/// </summary>
	public void OnAllMyTmntGamesResponse (AllMyTmtGamesResponse allMyTmtGames) {
		int size = allMyTmtGames.myGamesList.Count;
		string allGames = "";
		for (int i = 0; i < size; i++) {
			PGNLinkData pgnLinkData = new PGNLinkData ();
			pgnLinkData.CreatePGNLinkData (allMyTmtGames.myGamesList [i], PGNLinkData.NodeVisitState.NotVisited);
			allGames += pgnLinkData.GetPGNString () + "\n\n";
		}

		Utilities.OnExportPGNClick (allGames);
	}

	/// <summary>
	/// Same PGN concatenation as the per-player export, applied to all games of one round.
	/// </summary>
	public void OnAllTmntRoundGamesResponse (AllTmtRoundGamesResponse roundGamesResponse) {
		int size = roundGamesResponse.gamesList.Count;
		string allGames = "";
		for (int i = 0; i < size; i++) {
			PGNLinkData pgnLinkData = new PGNLinkData ();
			pgnLinkData.CreatePGNLinkData (roundGamesResponse.gamesList [i], PGNLinkData.NodeVisitState.NotVisited);
			allGames += pgnLinkData.GetPGNString () + "\n\n";
		}

		Utilities.OnExportPGNClick (allGames);
	}

	/// <summary>
	/// Forwarded only while the coaching list popup is open.
	/// </summary>
	public void OnCreateCoachinSessionResponse (CreateCoachingSessionResponse response) {
		if (PrefabHandler.Instance.IsOpen<CoachingListPopup> ()) {
			PrefabHandler.Instance.getSingleTonPrefabs<CoachingListPopup> ().OnCreateCoachingSessionResponse (response);
		}
	}

	#region Online Coaching
	/// <summary>
	/// Asks for the full list by sending 0 as the latest saved completion time.
	/// </summary>
	public void RequestMyOnlineCoachingList () {
		MyOnlineCoachingRequest coachingList = new MyOnlineCoachingRequest ();
		coachingList.latestSavedCoachingCompleteTime = 0;
		MessageHandler.Instance.SendMessage (coachingList);
	}

	/// <summary>
	/// A General user with no sessions only gets a toast. Anyone else sees the list, and an empty
	/// list also opens the creation popup on top of it with no item.
	/// </summary>
	public void OnMyOnlineCoachingResponse (MyOnlineCoachingResponse response) {
		bool sessionExists = response.itemList != null && response.itemList.Count > 0;
		if (PlayerInfo.Instance.userType == (int)MessageDataConstants.UserType.General && !sessionExists) {
			Toast.Instance.ShowToast ("You have not been part of any Online Coaching Session.", StyleValueConstants.TOAST_SHORT, Toast.DisplayPosition.Bottom);
		} else {
			CoachingListPopup coachingListPopup = PrefabHandler.Instance.getSingleTonPrefabs<CoachingListPopup> (PopupLayer.Instance.Layer2);
			coachingListPopup.showPopup ();
			coachingListPopup.SetData (response.itemList);

			if (!sessionExists) {
				OpenCreateCoachingSessionPopup (null);
			}
		}
	}

	/// <summary>
	/// Both the update and delete responses reach the coaching list only while it is open.
	/// </summary>
	public void OnUpdateCoachingResponse (UpdateCoachingResponse response) {
		if (PrefabHandler.Instance.IsOpen<CoachingListPopup> ()) {
			PrefabHandler.Instance.getSingleTonPrefabs<CoachingListPopup> ().OnUpdateCoachingResponse (response);
		}
	}

	public void OnDeleteCoachingResponse (DeleteCoachingResponse delete) {
		if (PrefabHandler.Instance.IsOpen<CoachingListPopup> ()) {
			PrefabHandler.Instance.getSingleTonPrefabs<CoachingListPopup> ().OnDeleteCoachingResponse (delete);
		}
	}

	/// <summary>
	/// A null item is what the empty-list case passes when it opens this popup.
	/// </summary>
	public void OpenCreateCoachingSessionPopup (OnlineScheduleListItem listItem) {
		CreateCoachingPopup createCoaching = PrefabHandler.Instance.getSingleTonPrefabs<CreateCoachingPopup> (PopupLayer.Instance.Layer2);
		createCoaching.SetData (listItem);
		createCoaching.showPopup ();
	}

	public void OpenViewCoachingSessionDetailsPopup (OnlineScheduleListItem listItem) {
		CoachingViewPopup viewCoaching = PrefabHandler.Instance.getSingleTonPrefabs<CoachingViewPopup> (PopupLayer.Instance.Layer2);
		viewCoaching.SetData (listItem);
		viewCoaching.showPopup ();
	}
	#endregion

	#region Multimedia PGN methods
	/// <summary>
	/// If the course list popup already exists, it is re-shown with the new open type and no
	/// request is sent. Otherwise the structure is requested, and the remembered type is applied
	/// when OnMyDBStructureResponse arrives.
	/// </summary>
	public void RequestMyDBStructure (MessageDataConstants.DBFileType popupOpenType) {
		this.popupOpenType = popupOpenType;

		if (PrefabHandler.Instance.HasInstantiatedPrefab<CourseListPopup> ()) {
			CourseListPopup courseList = PrefabHandler.Instance.getSingleTonPrefabs<CourseListPopup> (PopupLayer.Instance.Layer2);
			courseList.PopupOpenType = this.popupOpenType;
			courseList.showPopup ();
		} else {
			MyDBStructureRequest structureRequest = new MyDBStructureRequest ();
			MessageHandler.Instance.SendMessage (structureRequest);
		}
	}

	/// <summary>
	/// A live update only refreshes a course list that already exists. A normal response opens the
	/// list with the remembered type. The notification hook runs in both cases.
	/// </summary>
	public void OnMyDBStructureResponse (MyDBStructureResponse myDBStructureResponse) {
		if (myDBStructureResponse.isLiveUpdate) {
			if (PrefabHandler.Instance.HasInstantiatedPrefab<CourseListPopup> ()) {
				CourseListPopup course = PrefabHandler.Instance.getSingleTonPrefabs<CourseListPopup> (null);
				course.SetData (myDBStructureResponse);
			}
		} else {
			CourseListPopup courseList = PrefabHandler.Instance.getSingleTonPrefabs<CourseListPopup> (PopupLayer.Instance.Layer2);
			courseList.PopupOpenType = popupOpenType;
			courseList.SetData (myDBStructureResponse);
			courseList.showPopup ();
		}

		updateCourseNotifButton ();
	}

	/// <summary>
	/// Subclass hook to refresh a course notification indicator.
	/// </summary>
	protected virtual void updateCourseNotifButton () {
	}

	/// <summary>
	/// Opens the PGN list before passing it the coach's question list.
	/// </summary>
	public void OnCoachCourseQuestionListResponse (CoachCourseQuestionListResponse listResponse) {
		PGNListPopup pgnPopup = PrefabHandler.Instance.getSingleTonPrefabs<PGNListPopup> (PopupLayer.Instance.Layer2);
		pgnPopup.showPopup ();
		pgnPopup.OnCourseQuestionListResponse (listResponse);
	}

	/// <summary>
	/// The PGN list is told about the assignment only on success; a failure shows a longer toast
	/// instead.
	/// </summary>
	public void OnAssignCourseQuestionResponse (AssignCourseQuestionResponse response) {
		if (response.success) {
			if (PrefabHandler.Instance.IsOpen<PGNListPopup> ()) {
				PrefabHandler.Instance.getSingleTonPrefabs<PGNListPopup> ().AssignUnassignResponse (response.success);
			}

			Toast.Instance.ShowToast ("Assigned Successfully", StyleValueConstants.TOAST_SHORT, Toast.DisplayPosition.Bottom);
		} else {			
			Toast.Instance.ShowToast ("Could not assign to the batch.\nPlease try again after sometime\nor contact support@learning.example.", StyleValueConstants.TOAST_LONG, Toast.DisplayPosition.Bottom);
		}
	}

	public void OnUnassignCourseQuestionResponse (UnassignCourseQuestionResponse response) {
		if (response.success) {
			if (PrefabHandler.Instance.IsOpen<PGNListPopup> ()) {
				PrefabHandler.Instance.getSingleTonPrefabs<PGNListPopup> ().AssignUnassignResponse (response.success);
			}

			Toast.Instance.ShowToast ("Unassigned from the batch", StyleValueConstants.TOAST_SHORT, Toast.DisplayPosition.Bottom);
		} else {
			Toast.Instance.ShowToast ("Could not unassign from the batch.\nPlease try again after sometime\nor contact support@learning.example.", StyleValueConstants.TOAST_LONG, Toast.DisplayPosition.Bottom);
		}
	}

	/// <summary>
	/// Students get their question list in the homework popup.
	/// </summary>
	public void OnStudentCourseQuestionListResponse (StudentCourseQuestionListResponse listResponse) {
		HomeWorkPopup homeWorkPopup = PrefabHandler.Instance.getSingleTonPrefabs<HomeWorkPopup> (PopupLayer.Instance.Layer2);
		homeWorkPopup.showPopup ();
		homeWorkPopup.SetData (listResponse);
	}

	/// <summary>
	/// Forwards to a move-node popup that exists and to a course list that is open; both may
	/// receive it.
	/// </summary>
	public virtual void OnAddNewNodeResponse (AddNewNodeResponse newNodeResponse) {
		if (PrefabHandler.Instance.HasInstantiatedPrefab<MoveCourseListNodePopup> ()) {
			PrefabHandler.Instance.getSingleTonPrefabs<MoveCourseListNodePopup> (null).OnAddNewNodeResponse (newNodeResponse);
		}

		if (PrefabHandler.Instance.IsOpen<CourseListPopup> ()) {
			PrefabHandler.Instance.getSingleTonPrefabs<CourseListPopup> (null).OnAddNewNodeResponse (newNodeResponse);
		}
	}

	/// <summary>
	/// An existing course list is updated and an open move-node popup is closed, because the node
	/// has moved.
	/// </summary>
	public void OnUpdateNodeResponse (UpdateNodeResponse updateNodeResponse) {
		if (PrefabHandler.Instance.HasInstantiatedPrefab<CourseListPopup> ()) {
			PrefabHandler.Instance.getSingleTonPrefabs<CourseListPopup> (null).OnUpdateNodeResponse (updateNodeResponse);
		}
		if (PrefabHandler.Instance.IsOpen<MoveCourseListNodePopup> ()) {
			PrefabHandler.Instance.getSingleTonPrefabs<MoveCourseListNodePopup> (null).hidePopup ();
		}
	}

	public void OnDeleteNodeResponse (DeleteNodeResponse deleteNodeResponse) {
		if (PrefabHandler.Instance.HasInstantiatedPrefab<CourseListPopup> ()) {
			PrefabHandler.Instance.getSingleTonPrefabs<CourseListPopup> (null).OnDeleteNodeResponse (deleteNodeResponse);
		}
	}

	/// <summary>
	/// On success, each course popup that might be open is closed before the confirmation is shown.
	/// </summary>
	public void OnUnlockCourseQuestionResponse (UnlockCourseQuestionResponse response) {
		if (response.success) {
			if (PrefabHandler.Instance.HasInstantiatedPrefab<CourseAssignPopup> ()) {
				PrefabHandler.Instance.getSingleTonPrefabs<CourseAssignPopup> (null).hidePopup ();
			}
			if (PrefabHandler.Instance.IsOpen<PGNListPopup> ()) {
				PrefabHandler.Instance.getSingleTonPrefabs<PGNListPopup> (null).hidePopup ();
			}
			if (PrefabHandler.Instance.IsOpen<CourseFolderSettingsPanel> ()) {
				PrefabHandler.Instance.getSingleTonPrefabs<CourseFolderSettingsPanel> (null).hidePopup ();
			}
			if (PrefabHandler.Instance.IsOpen<CourseAssignPopup> ()) {
				PrefabHandler.Instance.getSingleTonPrefabs<CourseAssignPopup> (null).hidePopup ();
			}

			InformationPopup info = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup> (PopupLayer.Instance.Layer2);
			info.SetMessage ("Success", "Questions Assigned Successfully.", StringConstants.BUTTON_OKAY);
			info.showPopup ();
		} else {
			InformationPopup info = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup> (PopupLayer.Instance.Layer2);
			info.SetMessage ("Error", "An error encountered while Sharing the Questions. Please try again after sometime or contact us at support@learning.example.", StringConstants.BUTTON_OKAY);
			info.showPopup ();
		}
	}

	/// <summary>
	/// Shows the PGN list and tells it whether this is a new file and whether it is a course
	/// question.
	/// </summary>
	public void OnUploadPGNClick (bool isForNewFile = false, bool isCourseQuestion = false) {
		PGNListPopup pgnPopup = PrefabHandler.Instance.getSingleTonPrefabs<PGNListPopup> (PopupLayer.Instance.Layer2);
		pgnPopup.showPopup ();
		pgnPopup.CheckForData (isForNewFile, isCourseQuestion);
	}

	public void OpenCourseQuestionCreator (object loadData) {
		GoToGameTable ("AddCourseQuestion", loadData);
	}

	/// <summary>
	/// IDs of 0 or less are ignored. User types above General send the coach request; everyone else
	/// sends the student request.
	/// </summary>
	public void SendCourseQuestionListRequest (long fileID) {
		if (fileID > 0) {
			if (PlayerInfo.Instance.userType > (int)MessageDataConstants.UserType.General) {
				CoachCourseQuestionListRequest courseRequest = new CoachCourseQuestionListRequest ();
				courseRequest.fileID = fileID;
				MessageHandler.Instance.SendMessage (courseRequest);
			} else {
				StudentCourseQuestionListRequest courseRequest = new StudentCourseQuestionListRequest ();
				courseRequest.fileID = fileID;
				MessageHandler.Instance.SendMessage (courseRequest);
			}
		}
	}

	public void SendSolveCourseQuestionRequest (long questionID) {
		SolveCourseQuestionRequest courseRequest = new SolveCourseQuestionRequest ();
		courseRequest.qID = questionID;
		MessageHandler.Instance.SendMessage (courseRequest);
	}

	/// <summary>
	/// Sent at once if the score calculation is already stored; otherwise held until
	/// OnCourseScoreCalculation. Only one request can wait at a time.
	/// </summary>
	public void SendFileDashboardRequest (long groupID, long fileID) {
		FileDashboardRequest fileDashboard = new FileDashboardRequest () {
			batchID = groupID,
			fileID = fileID
		};

		if (GlobalData.Instance.GetStoredSocketMessage<CourseScoreCalculation> () != null) {
			messageToSendAfterPuzzleRating = null;
			MessageHandler.Instance.SendMessage (fileDashboard);
		} else {
			messageToSendAfterPuzzleRating = fileDashboard;
			MessageHandler.Instance.SendMessage (new GetCourseScoreCalculation ());
		}
	}

	/// <summary>
	/// Same gating as the file dashboard request, sharing the same single pending slot.
	/// </summary>
	public void SendDiscussCourseAnswerRequest (long qID) {
		DiscussCourseQuestionRequest discussCourse = new DiscussCourseQuestionRequest ();
		discussCourse.qID = qID;
		if (GlobalData.Instance.GetStoredSocketMessage<CourseScoreCalculation> () != null) {
			messageToSendAfterPuzzleRating = null;
			MessageHandler.Instance.SendMessage (discussCourse);
		} else {
			messageToSendAfterPuzzleRating = discussCourse;
			MessageHandler.Instance.SendMessage (new GetCourseScoreCalculation ());
		}
	}

	/// <summary>
	/// Stores the calculation so later requests are sent straight away, then releases the held one.
	/// The slot is cleared either way.
	/// </summary>
	public void OnCourseScoreCalculation (CourseScoreCalculation scoreCalculation) {
		GlobalData.Instance.StoreSocketMessage (scoreCalculation);

		if (messageToSendAfterPuzzleRating != null) {
			MessageHandler.Instance.SendMessage (messageToSendAfterPuzzleRating);
		}

		messageToSendAfterPuzzleRating = null;
	}

	/// <summary>
	/// Marks the file as solved only when a subclass reports a positive file ID being solved and
	/// the course list exists. It then opens the discussion on the game table.
	/// </summary>
	public void OnDiscussCourseQuestionResponse (DiscussCourseQuestionResponse discussCourse) {
		long currentSolvingFile = CurrentlySolvingFileID;
		if (currentSolvingFile > 0 && PrefabHandler.Instance.HasInstantiatedPrefab<CourseListPopup> ()) {
			PrefabHandler.Instance.getSingleTonPrefabs<CourseListPopup> ().OnQuestionSolved (currentSolvingFile);
			updateCourseNotifButton ();
		}

		GoToGameTable ("DiscussCourse", discussCourse);
	}

	public void OnSolveCourseQuestionResponse (SolveCourseQuestionResponse questionData) {
		GoToGameTable ("SolveCourseQuestion", questionData);
	}

	public void OnFileDashboardResponse (FileDashboardResponse fileDashboard) {
		if (PrefabHandler.Instance.IsOpen<CourseDashboardPopup> ()) {
			PrefabHandler.Instance.getSingleTonPrefabs<CourseDashboardPopup> ().OnFileDashboardResponse (fileDashboard);
		}
	}

	public void OnFolderDashboardResponse (FolderDashboardResponse folderDashboard) {
		if (PrefabHandler.Instance.IsOpen<CourseDashboardPopup> ()) {
			PrefabHandler.Instance.getSingleTonPrefabs<CourseDashboardPopup> ().OnFolderDashboardResponse (folderDashboard);
		}
	}

	public void OnStartOnlineCoaching (StartOnlineCoaching startCoaching) {
		GoToGameTable ("OnlineCourseTable", startCoaching);
	}

	public void OnCoachingReconnection (OnCoachingReconnection coachingReconnection) {
		GoToGameTable ("OnlineCourseReconTable", coachingReconnection);
	}

	/// <summary>
	/// Opens scene 5 with a one-entry dictionary whose key names the table mode and whose value
	/// carries its data.
	/// </summary>
	public void GoToGameTable (string viewType, object loadData) {
		Dictionary<string, object> dataToLoad = new Dictionary<string, object> ();
		dataToLoad.Add (viewType, loadData);

		Scene0Controller.SwitchScene (5, dataToLoad);
	}

	public void OnUpdateCourseQuestionListResponse (UpdateCourseQuestionListResponse response) {
		if (response.success) {
			if (PrefabHandler.Instance.IsOpen<PGNListPopup> ()) {
				PrefabHandler.Instance.getSingleTonPrefabs<PGNListPopup> (null).hidePopup ();
			}
		} else {
			InformationPopup info = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup> (PopupLayer.Instance.Layer2);
			info.SetMessage ("Error", "An error encountered while saving the file. Please try again after sometime or contact us at support@learning.example.", StringConstants.BUTTON_OKAY);
			info.showPopup ();
		}
	}

	/// <summary>
	/// Subclasses return the file being solved; the base value is the invalid marker, so callers in
	/// this class skip the solved update.
	/// </summary>
	protected virtual long CurrentlySolvingFileID {
		get {
			return StyleValueConstants.INVALID_VALUE;
		}
	}

	/// <summary>
	/// For submit type 2, a success marks the file solved and then offers the next question when
	/// nextQID is positive, or a Finish popup otherwise; either path can end with the back action.
	/// A success of any other type does nothing.
	/// </summary>
	public void OnSubmitCourseAnswerResponse (SubmitCourseAnswerResponse response) {
		if (response.success) {
			if (response.submitType == 2) {//Submit
				if (PrefabHandler.Instance.HasInstantiatedPrefab<CourseListPopup> ()) {
					PrefabHandler.Instance.getSingleTonPrefabs<CourseListPopup> ().OnQuestionSolved (response.fileID);
					updateCourseNotifButton ();
				}

				string title = "Success";
				string message = "Your answer has been submitted.";

				// This confirmation cannot be dismissed by an outside click, the back button or a
				// close button, so the user must pick Solve Next or End.
				if (response.nextQID > 0) {
					ConfirmationPopup info = PrefabHandler.Instance.getSingleTonPrefabs<ConfirmationPopup> (PopupLayer.Instance.Layer2);
					info.SetMessage (title, message);
					info.SetYesNoButtonText ("Solve Next", "End");
					info.CloseWithOutsideClick = false;
					info.CloseWithBackButton = false;
					info.ShowCloseButton = false;
					info.showPopup ();
					info.SetCallback (() => {
						SendSolveCourseQuestionRequest (response.nextQID);
					}, () => {
						OnBackButtonClicked ();
					});
				} else {
					InformationPopup info = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup> (PopupLayer.Instance.Layer2);
					info.SetMessage (title, message, "Finish");
					info.showPopup ();
					info.PopupCloseCallback = delegate() {
						OnBackButtonClicked ();
					};
				}
			}
		} else {
			InformationPopup info = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup> (PopupLayer.Instance.Layer2);
			// The failure text says "submitting" for type 2 and "saving" for anything else.
			info.SetMessage ("Error", "An error encountered while " + (response.submitType == 2 ? "submitting" : "saving") + " the answer. Please try again after sometime or contact us at support@learning.example.", StringConstants.BUTTON_OKAY);
			info.showPopup ();
		}
	}

	/// <summary>
	/// An open course list is switched back to folder mode, whatever the result. On success the PGN
	/// list is cleared and hidden.
	/// </summary>
	public virtual void OnAppendCourseQuestionResponse (AppendCourseQuestionResponse response) {
		if (PrefabHandler.Instance.IsOpen<CourseListPopup> ()) {
			PrefabHandler.Instance.getSingleTonPrefabs<CourseListPopup> ().PopupOpenType = MessageDataConstants.DBFileType.Folder;
		}

		InformationPopup info = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup> (PopupLayer.Instance.Layer2);
		if (response.success) {
			info.SetMessage ("Success", "Data Saved Successfully.", StringConstants.BUTTON_OKAY);

			if (PrefabHandler.Instance.HasInstantiatedPrefab<PGNListPopup> ()) {
				PGNListPopup listPopup = PrefabHandler.Instance.getSingleTonPrefabs<PGNListPopup> ();
				listPopup.ClearData ();
				listPopup.hidePopup ();
			}
		} else {
			info.SetMessage ("Failure", "Data is not saved due to some technical issue. Please try after sometime. If the error still persists, write us to support@learning.example", StringConstants.BUTTON_OKAY);
		}
		info.showPopup ();
	}
	#endregion - Multimedia PGN methods
	#endregion - Socket Message Response Methods

	#region OnSocketDisconnect Methods
	/// <summary>
	/// Subclass hook for a lost socket connection; nothing happens in the base class.
	/// </summary>
	public virtual void OnSocketDisconnect () {
	}
	#endregion

	#region OnExitClick Methods
	public virtual void OnExitClick () {
		ShowExitGamePopup ();
	}

	/// <summary>
	/// Shown on Layer3 so it sits above popups on the lower layers. Confirming exits the app, and
	/// cancelling only hides the popup.
	/// </summary>
	public void ShowExitGamePopup () {
		ConfirmationPopup confirmation = PrefabHandler.Instance.getSingleTonPrefabs<ConfirmationPopup> (PopupLayer.Instance.Layer3);
		confirmation.SetMessage ("Exit Game", "Are you sure?");
		confirmation.SetCallback (Scene0Controller.Instance.ExitApp, confirmation.hidePopup);
		confirmation.showPopup ();
	}
	#endregion

	#endregion - Common methods implemented

}
