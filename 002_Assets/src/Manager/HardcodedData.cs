/*
 * Builds fixed sample data and pushes it into the app as if the server had sent it. Most public
 * methods fill a message object, serialize it with toJSON and pass the text to
 * SocketMessageParser.Instance.messageReceiver, so the normal parsing path handles it. SetMe
 * instead writes straight into PlayerInfo and GlobalData. The three roster helpers return the same
 * eight players, with ids 1450 to 1457, as three message types; StartGame and the chat methods
 * share them. The Get methods return built objects to the caller without sending them.
 * GetHomeworkStatisticsResponse reads an ABFeatures message that GlobalData must already hold.
 */
using System.Collections.Generic;
using Messages;
using CommonLib;

public class HardcodedData
{
	/// <summary>
	/// ClearData runs before the assignments so that fields from an earlier player do not survive;
	/// moving it later would wipe the values set here. The player id 1450 is the id of the first
	/// entry in every roster helper, so the local player appears in game and chat lists as roster
	/// index 0. CurrentInstitution is replaced with a new object rather than edited in place.
	/// </summary>
	public static void SetMe()
	{
		PlayerInfo playerInfo = PlayerInfo.Instance;
		playerInfo.ClearData();
		playerInfo.playerId = 1450;
		playerInfo.firstName = "Arlo";
		playerInfo.name = "Arlo";
		Institution institution = new Institution();
		institution.defaultGroupId = 6;
		institution.institutionId = 1;
		institution.institutionName = "Bright Pawn Academy";
		GlobalData.Instance.CurrentInstitution = institution;
	}

	/// <summary>
	/// Returns eight new PlayerGameLobby objects typed as BasePlayer, in fixed order with
	/// consecutive ids from 1450. Every call builds fresh objects, so callers may change them
	/// without affecting each other.
	/// </summary>
	private static List<BasePlayer> getLobbyPlayers()
	{
		BasePlayer player1 = new PlayerGameLobby();
		player1.name = "Arlo";    player1.rating = 1450;       player1.playerId = 1450;     player1.profilePicType = -1;

		BasePlayer player2 = new PlayerGameLobby();
		player2.name = "Brena";    player2.rating = 1230;       player2.playerId = 1451;     player2.profilePicType = -1;

		BasePlayer player3 = new PlayerGameLobby();
		player3.name = "Corwin";  player3.rating = 1134;       player3.playerId = 1452;     player3.profilePicType = -1;

		BasePlayer player4 = new PlayerGameLobby();
		player4.name = "Dessa";     player4.rating = 1671;       player4.playerId = 1453;     player4.profilePicType = -1;

		BasePlayer player5 = new PlayerGameLobby();
		player5.name = "Evan Marlow"; player5.rating = 1610;    player5.playerId = 1454;     player5.profilePicType = -1;

		BasePlayer player6 = new PlayerGameLobby();
		player6.name = "Fira";  player6.rating = 1023;       player6.playerId = 1455;     player6.profilePicType = -1;

		BasePlayer player7 = new PlayerGameLobby();
		player7.name = "Gideon";    player7.rating = 1254;       player7.playerId = 1456;     player7.profilePicType = -1;

		BasePlayer player8 = new PlayerGameLobby();
		player8.name = "Halden";   player8.rating = 1282;       player8.playerId = 1457;     player8.profilePicType = -1;
		
		return new List<BasePlayer>{player1,player2,player3,player4,player5,player6,player7,player8};
	}

	/// <summary>
	/// Builds the same roster as PlayerGame entries tagged with the given board id. StartGame
	/// depends on the order: indices 0 to 3 become the white team and indices 4 to 7 the black
	/// team.
	/// </summary>
	private static List<PlayerGame> getGamePlayers(long boardId)
	{
		PlayerGame player1 = new PlayerGame();
		player1.boardId = boardId;
		player1.name = "Arlo";    player1.rating = 1450;       player1.playerId = 1450;     player1.profilePicType = -1;

		PlayerGame player2 = new PlayerGame();
		player2.boardId = boardId;
		player2.name = "Brena";    player2.rating = 1230;       player2.playerId = 1451;     player2.profilePicType = -1;

		PlayerGame player3 = new PlayerGame();
		player3.boardId = boardId;
		player3.name = "Corwin";  player3.rating = 1134;       player3.playerId = 1452;     player3.profilePicType = -1;

		PlayerGame player4 = new PlayerGame();
		player4.boardId = boardId;
		player4.name = "Dessa";     player4.rating = 1671;       player4.playerId = 1453;     player4.profilePicType = -1;

		PlayerGame player5 = new PlayerGame();
		player5.boardId = boardId;
		player5.name = "Evan Marlow"; player5.rating = 1610;    player5.playerId = 1454;     player5.profilePicType = -1;

		PlayerGame player6 = new PlayerGame();
		player6.boardId = boardId;
		player6.name = "Fira";  player6.rating = 1023;       player6.playerId = 1455;     player6.profilePicType = -1;

		PlayerGame player7 = new PlayerGame();
		player7.boardId = boardId;
		player7.name = "Gideon";    player7.rating = 1254;       player7.playerId = 1456;     player7.profilePicType = -1;

		PlayerGame player8 = new PlayerGame();
		player8.boardId = boardId;
		player8.name = "Halden";   player8.rating = 1282;       player8.playerId = 1457;     player8.profilePicType = -1;

		return new List<PlayerGame>{player1,player2,player3,player4,player5,player6,player7,player8};
	}

	/// <summary>
	/// Builds the same roster as PlayerChat entries. Index 0 is the local player with id 1450.
	/// SetChatData skips it when it makes direct-message groups, and setSingleChats uses it as the
	/// owner of inbox messages.
	/// </summary>
	private static List<PlayerChat> getChatPlayers()
	{
		PlayerChat player1 = new PlayerChat();
		player1.name = "Arlo";    player1.rating = 1450;       player1.playerId = 1450;     player1.profilePicType = -1;

		PlayerChat player2 = new PlayerChat();
		player2.name = "Brena";    player2.rating = 1230;       player2.playerId = 1451;     player2.profilePicType = -1;

		PlayerChat player3 = new PlayerChat();
		player3.name = "Corwin";  player3.rating = 1134;       player3.playerId = 1452;     player3.profilePicType = -1;

		PlayerChat player4 = new PlayerChat();
		player4.name = "Dessa";     player4.rating = 1671;       player4.playerId = 1453;     player4.profilePicType = -1;

		PlayerChat player5 = new PlayerChat();
		player5.name = "Evan Marlow"; player5.rating = 1610;   player5.playerId = 1454;     player5.profilePicType = -1;

		PlayerChat player6 = new PlayerChat();
		player6.name = "Fira";  player6.rating = 1023;       player6.playerId = 1455;     player6.profilePicType = -1;

		PlayerChat player7 = new PlayerChat();
		player7.name = "Gideon";    player7.rating = 1254;       player7.playerId = 1456;     player7.profilePicType = -1;

		PlayerChat player8 = new PlayerChat();
		player8.name = "Halden";   player8.rating = 1282;       player8.playerId = 1457;     player8.profilePicType = -1;
		
		return new List<PlayerChat>{player1,player2,player3,player4,player5,player6,player7,player8};
	}

	/// <summary>
	/// Sends a list of count puzzles. A count of zero or less skips the loop, and an empty list is
	/// still sent. Puzzle ids start at 1000 and owner ids at 999, so puzzle i has id 1000+i and
	/// owner id 999+i.
	/// </summary>
	public static void SendPuzzleListResponse(int count)
	{
		PuzzleListResponse puzzleListResponse = new PuzzleListResponse();
		puzzleListResponse.puzzleList = new List<PuzzleLink>();
		for (int i = 0; i < count; i++)
		{
			Puzzle puzzle = new Puzzle();
			puzzle.puzzleId = 1000+i;
			puzzle.owner = new PlayerPuzzle();	puzzle.owner.playerId = 999+i;	puzzle.owner.name = "Arlo-"+puzzle.owner.playerId;
			puzzle.institutionId = 1;
			// Difficulty cycles through 1 to 5. For example, i=7 gives 7%5+1 = 3.
			puzzle.difficulty = i%5+1; puzzle.isWhiteToPlay = true; puzzle.result = 2; puzzle.moveCount = 1;
			puzzle.description = "";
			puzzle.fen = "1k6/ppp4r/8/8/8/8/P7/1K2R3 w - - 0 1";
			PuzzleLink puzzleLink = new PuzzleLink();
			// Status rises by one every five puzzles and wraps after twenty-five. Puzzles 0 to 4
			// get 1, puzzles 5 to 9 get 2, and i=27 gives (27/5)%5+1 = 5%5+1 = 1. Every link
			// reports one hour elapsed out of a two-hour expiry.
			puzzleLink.puzzle = puzzle; puzzleLink.status = (i/5)%5+1;	puzzleLink.timeElapsed = ValueConstants.ONE_HOUR_MILLI; puzzleLink.expiryTime = 2*ValueConstants.ONE_HOUR_MILLI;
			puzzleListResponse.puzzleList.Add(puzzleLink);
		}

		SocketMessageParser.Instance.messageReceiver(puzzleListResponse.toJSON());
	}

	/// <summary>
	/// Only puzzleId is set, so every other field of the response keeps its default value.
	/// </summary>
	public static void SendSolvePuzzleResponse(long puzzleId)
	{
		SolvePuzzleResponse solvePuzzleResponse = new SolvePuzzleResponse();
		solvePuzzleResponse.puzzleId = puzzleId;

		SocketMessageParser.Instance.messageReceiver(solvePuzzleResponse.toJSON());
	}

    /// <summary>
    /// The ABFeatures message is sent first, and then CreateAvailableGameTypesResponse sends its
    /// own message, so the two arrive in that order. homeworkItemList is not filled here, which is
    /// the list GetHomeworkStatisticsResponse reads.
    /// </summary>
    public static void setABFeature()
    {
		ABFeatures abFeatures = new ABFeatures();
		abFeatures.menuList = new List<int>{1,2,3,4,5,6,7,8,9,10,11,12};
		abFeatures.puzzleDifficultyLevel = new List<string>{"Beginner","Easy","Normal","Hard","Master"};
		abFeatures.puzzleResult = new List<string>{"Win","Mate","Draw","Lose"};
		abFeatures.ratingRange = new List<int>{-1,25,50,100,150,200,300,400,500};

		SocketMessageParser.Instance.messageReceiver(abFeatures.toJSON());

		CreateAvailableGameTypesResponse();
	}

	/// <summary>
	/// Sends GameStart at once. The remaining board messages are sent from a callback that
	/// Scene0Controller.Instance runs 0.5 seconds later, so that controller must exist. Every
	/// message carries BOARD_ID 10001 so the receiver ties them to one board. Inside the callback
	/// the order is board setup, tournament info, player list and then current board state.
	/// </summary>
	public static void StartGame(MessageDataConstants.GameType gameType, int maxPlayersInMyTeam)
	{
		long BOARD_ID = 10001;
		long WHITE_TEAM_ID = 1000;
		long BLACK_TEAM_ID = 1001;
		GameStart gameStart = new GameStart();
		gameStart.boardId = BOARD_ID; gameStart.gameType = (int)gameType; gameStart.maxPlayersInMyTeam = maxPlayersInMyTeam;
		gameStart.name = "Dummy Team Game";
		SocketMessageParser.Instance.messageReceiver(gameStart.toJSON());

		Scene0Controller.Instance.CallAfterDelay(0.5f, delegate()
		{
			// Three hours in milliseconds: 3*60*60*1000 = 10,800,000.
			long gameTime = 3 * 60 * 60 * 1000;
			BoardSetup boardSetup = new BoardSetup();
			boardSetup.boardId = BOARD_ID; boardSetup.initialFen = "rnbqkbnr/pppppppp/8/8/8/8/PPPPPPPP/RNBQKBNR w KQkq - 0 1 - - -"; 
			boardSetup.gameSubVariation = 2; boardSetup.gameVariation = 1;
			boardSetup.gameTime = gameTime; boardSetup.incrementTime = 0; boardSetup.isMyColorWhite = true; boardSetup.amIActive = true;
			boardSetup.isMoveTimeConsidered = true;
			SocketMessageParser.Instance.messageReceiver(boardSetup.toJSON());

			TournamentGameInfo tournamentGameInfo = new TournamentGameInfo();
			tournamentGameInfo.tID = 1; tournamentGameInfo.name = "Rowan's Birthday Celebration"; tournamentGameInfo.roundNo = 3; tournamentGameInfo.tableNo = 2;
			SocketMessageParser.Instance.messageReceiver(tournamentGameInfo.toJSON());

			List<PlayerGame> gamePlayers = getGamePlayers(BOARD_ID);
			PlayerList playerList = new PlayerList();
			playerList.boardId = BOARD_ID; playerList.whiteTeamId = WHITE_TEAM_ID;
			// The split follows roster order. Index 0 is the local player with id 1450, so that
			// player sits on the white team, which agrees with isMyColorWhite being true in the
			// board setup.
			playerList.whiteTeamPlayers = new List<PlayerGame>{gamePlayers[0],gamePlayers[1],gamePlayers[2],gamePlayers[3]};
			playerList.blackTeamId = BLACK_TEAM_ID;
			playerList.blackTeamPlayers = new List<PlayerGame>{gamePlayers[4],gamePlayers[5],gamePlayers[6],gamePlayers[7]};
			SocketMessageParser.Instance.messageReceiver(playerList.toJSON());

			CurrentBoardState currentBoardState = new CurrentBoardState();
			currentBoardState.boardId = BOARD_ID;
			// Moves are written as space-separated from-square and to-square pairs in coordinate
			// notation.
			currentBoardState.moveList = "e2e4 e7e5 d1h5 h7h6 h5h6 e8e7 h6h8 e7e8 h8g7 e8e7 g7f7 e7d6 f7d7 d6c5 d7d8 c5b4 d8c7 b4a4 c7b7 a7a6 b7a8 a4b4 a8a6 b4c5 a6c6 c5c6 d2d3 c8f5 e1e2 f5e4 e2e1 e4d3 e1d2 d3c2 d2e1 c2b3 e1d2 b3a2 d2e1 a2d5 a1a3 d5g2 h2h3 g2h1 f2f3 h1f3 h3h4 f8a3 h4h5 f3h5 e1d2 a3b2 g1f3 c6c5 f3e5 g8f6 d2e1 b2c3 b1d2 b8d7 c1b2 c5b6 f1e2";
			// The remaining times come from the three-hour total. White has 10,800,000 − 270,000 =
			// 10,530,000 ms and black has 10,800,000 − 150,000 = 10,650,000 ms. The subtraction
			// happens in float, which still holds whole numbers of this size exactly.
			currentBoardState.whiteTimeRemaining = (int)(gameTime - 4.5f*60*1000); currentBoardState.blackTimeRemaining = (int)(gameTime - 2.5f*60*1000);
			SocketMessageParser.Instance.messageReceiver(currentBoardState.toJSON());

			Scene0Controller.Instance.CallAfterDelay(2, delegate()
			{
			});
		});
	}


	/// <summary>
	/// Builds thirty group chats, then one direct chat for each roster player except the local one,
	/// and sends them all as one list. It then calls setSingleChats with the same group count,
	/// because that method derives its group ids from the count and must match the ids made here.
	/// </summary>
	public static void SetChatData()
	{
		ChatGroupList chatGroupList = new ChatGroupList();
		chatGroupList.chatGroupList = new List<ChatGroup>();
		int totalGroups = 30;
		List<PlayerChat> playerChats = getChatPlayers();
		for (int i = 0; i < totalGroups; i++)
		{
			ChatGroup chatGroup = new ChatGroup();
			// Group ids run from 1 to 30, and institutionId alternates 0, 1, 0, and so on by
			// parity.
			chatGroup.groupId = i+1; chatGroup.institutionId = (i%2); chatGroup.groupName = "Group - "+(i+1);
			chatGroup.isSingleUser = false;
			// Membership takes the first i%8+1 roster players. Group 1 (i=0) has one member, group
			// 8 has all eight, and group 9 starts again at one. GetRange gives each group its own
			// list, but the player objects are shared across groups.
			chatGroup.membersList = playerChats.GetRange(0,i%8+1);
			List<long> adminList = new List<long>();
			// Every second member, starting at index 0, becomes an admin. For example, five
			// members give admins at indices 0, 2 and 4.
			for (int j = 0; j < chatGroup.membersList.Count; j+=2)
			{
				adminList.Add(chatGroup.membersList[j].playerId);
			}
			chatGroup.adminList = adminList;
			chatGroup.groupImage = "image link";
			chatGroupList.chatGroupList.Add(chatGroup);
		}

		// The loop starts at 1 so the local player gets no chat with itself. Each direct group
		// takes the other player's id (1451 to 1457) as its groupId, so these ids do not collide
		// with group ids 1 to 30.
		for (int i = 1; i < playerChats.Count; i++)
		{
			ChatGroup chatGroup = new ChatGroup();
			chatGroup.groupId = playerChats[i].playerId; chatGroup.institutionId = (i%2); chatGroup.groupName = playerChats[i].name;
			chatGroup.isSingleUser = true;
			chatGroup.membersList = new List<PlayerChat>{playerChats[i]};
			chatGroup.groupImage = "image link";
			chatGroupList.chatGroupList.Add(chatGroup);
		}

		SocketMessageParser.Instance.messageReceiver(chatGroupList.toJSON());
		setSingleChats(totalGroups);
	}
	
	private static void setSingleChats(int totalGroups)
	{
		List<SingleChat> singleChats = new List<SingleChat>();
		List<PlayerChat> players = getChatPlayers();
		// One row per group from SetChatData: 30 group chats plus 7 direct chats gives nextBatch =
		// 37. This yields 37*20 = 740 messages, which is twenty per group.
		int nextBatch = totalGroups+players.Count-1;
		int totalChats = nextBatch*20;
		bool isInboxChat = true;
		System.DateTime date = new System.DateTime(2014,5,3);
		for (int i = 0; i < totalChats; i++)
		{
			// Row cycles from 0 to 36, and each wrap to 0 flips isInboxChat. Because the flag
			// starts true and flips at i=0, the first pass of 37 messages is outgoing, the second
			// is inbox, and so on.
			int row = (i%nextBatch);
			if (row == 0) isInboxChat = !isInboxChat;
			// Rows 0 to 29 map to groups 1 to 30. Their owner rotates through the roster by i%8.
			long groupId = row+1; PlayerChat chatOwner = players[i%8];
			// Rows 30 to 36 give groupId 31 to 37, which point to roster indices 1 to 7. The group
			// id is then replaced with that player's id. For example, i=30 picks players[1], so
			// groupId becomes 1451, and its owner in the first (outgoing) pass is players[1]
			// itself.
			if (groupId > totalGroups)
			{
				PlayerChat sentToPlayer = players[(int)(groupId-totalGroups)];
				chatOwner = isInboxChat ? players[0] : sentToPlayer; groupId = sentToPlayer.playerId;
			}
			SingleChat singleChat = new SingleChat();
			singleChat.chatId = i+1; singleChat.groupId = groupId; singleChat.chatOwner = chatOwner; singleChat.chatType = 1;
			singleChat.message = "Hey Wassup - "+singleChat.chatId; 
			// Ticks count 100-nanosecond steps, so dividing by 10000 gives milliseconds. These are
			// counted from the start of DateTime's year 1, not from the Unix epoch. Each message
			// is one day later than the one before it.
			singleChat.sentTime = date.AddDays(i).Ticks/10000;
			singleChats.Add(singleChat);
		}

		ChatList chatList = new ChatList();
		chatList.chatList = singleChats;
		SocketMessageParser.Instance.messageReceiver(chatList.toJSON());
	}
	
	/// <summary>
	/// Sends five GameTime entries and four GameTypeData entries in one response. Within each
	/// GameTime, durationList and incrementList pair up by index, so the two lists must stay the
	/// same length.
	/// </summary>
	public static void CreateAvailableGameTypesResponse()
    {
		long MILLI_IN_HOUR = ValueConstants.ONE_HOUR_MILLI;
		long MILLI_IN_MIN = 60*1000;
		long MILLI_IN_SECOND = 1000;

		int FIRST_VARIATION_ID = 1;
		int SECOND_VARIATION_ID = 2;

		int REGULAR_GAME = 1;
		int RAPID_GAME = 2;
		int CLASSIC_GAME = 3;
		int BLIND_GAME = 4;
		int BLITZ_GAME = 5;
	
		int FIGHT_FRIEND_ID = 1;
		int WAR_WITHIN_ID = 2;
		int WAR_BETWEEN_ID = 3;
		int OPEN_WAR_ID = 4;

		long THREE_DAYS = 3*MILLI_IN_HOUR*24;
		long TWO_DAYS = 2*MILLI_IN_HOUR*24;
		long ONE_DAY = MILLI_IN_HOUR*24;

		long DUR_2_HOUR = 120*MILLI_IN_MIN;
		long DUR_1_5_HOUR = 90*MILLI_IN_MIN;
		long DUR_1_HOUR = 60*MILLI_IN_MIN;
		long DUR_45_MIN = 45*MILLI_IN_MIN;
		long DUR_30_MIN = 30*MILLI_IN_MIN;
		long DUR_15_MIN = 15*MILLI_IN_MIN;
		long DUR_10_MIN = 10*MILLI_IN_MIN;
		long DUR_5_MIN = 5*MILLI_IN_MIN;
		long DUR_3_MIN = 3*MILLI_IN_MIN;
		long DUR_2_MIN = 2*MILLI_IN_MIN;
		long DUR_30_SECOND = 30*MILLI_IN_SECOND;
		long DUR_10_SECOND = 10*MILLI_IN_SECOND;
		long DUR_5_SECOND = 5*MILLI_IN_SECOND;
		long DUR_2_SECOND = 2*MILLI_IN_SECOND;

		// The pairs here are 5 min with 5 s, 5 min with 0, 3 min with 2 s, 3 min with 0, 2 min
		// with 2 s, and 1 min with 0.
		GameTime gameTime1 = new GameTime();	gameTime1.gameSubVariation = REGULAR_GAME;	gameTime1.durationList = new List<long>{DUR_5_MIN,DUR_5_MIN,DUR_3_MIN,DUR_3_MIN,DUR_2_MIN,MILLI_IN_MIN};		gameTime1.incrementList = new List<long>{DUR_5_SECOND,0,DUR_2_SECOND,0,DUR_2_SECOND,0};
		GameTime gameTime2 = new GameTime();	gameTime2.gameSubVariation = RAPID_GAME;	gameTime2.durationList = new List<long>{DUR_10_MIN,DUR_10_MIN};		gameTime2.incrementList = new List<long>{DUR_10_SECOND,0};
		GameTime gameTime3 = new GameTime();	gameTime3.gameSubVariation = CLASSIC_GAME;	gameTime3.durationList = new List<long>{DUR_45_MIN,DUR_30_MIN,DUR_15_MIN};	gameTime3.incrementList = new List<long>{DUR_10_SECOND,DUR_10_SECOND,DUR_10_SECOND};
		GameTime gameTime4 = new GameTime();	gameTime4.gameSubVariation = BLIND_GAME;	gameTime4.durationList = new List<long>{DUR_2_HOUR,DUR_1_5_HOUR,DUR_1_HOUR};		gameTime4.incrementList = new List<long>{DUR_2_MIN,MILLI_IN_MIN,DUR_30_SECOND};
		// The sub-variation with value 5 uses durations of one to three days and no increment.
		GameTime gameTime5 = new GameTime();	gameTime5.gameSubVariation = BLITZ_GAME;	gameTime5.durationList = new List<long>{ONE_DAY,TWO_DAYS,THREE_DAYS};		gameTime5.incrementList = new List<long>{0,0,0};

		// Each opponent label ends with an underscore and a number. Only the first game type lists
		// the sub-variations with values 1 and 2.
		GameTypeData gameType1 = new GameTypeData(); 	gameType1.gameType = FIGHT_FRIEND_ID; gameType1.gameVariationList = new List<int>{FIRST_VARIATION_ID,SECOND_VARIATION_ID}; gameType1.gameSubVariationList = new List<int>{CLASSIC_GAME,RAPID_GAME,REGULAR_GAME,BLITZ_GAME}; gameType1.opponentsType = new List<string>{"Fight a Friend_1","Fight a Coach_2","Open Fight_3","Fight a Computer_4"};
		GameTypeData gameType2 = new GameTypeData(); 	gameType2.gameType = WAR_WITHIN_ID; gameType2.gameVariationList = new List<int>{FIRST_VARIATION_ID,SECOND_VARIATION_ID}; gameType2.gameSubVariationList = new List<int>{BLIND_GAME,CLASSIC_GAME,BLITZ_GAME}; gameType2.opponentsType = new List<string>{"War Within a Group_1","Group vs Group_2","Team up with Friends_3","Open War_4","Challenge Another Institution_5"};
		GameTypeData gameType3 = new GameTypeData(); 	gameType3.gameType = WAR_BETWEEN_ID; gameType3.gameVariationList = new List<int>{FIRST_VARIATION_ID,SECOND_VARIATION_ID}; gameType3.gameSubVariationList = new List<int>{BLIND_GAME,CLASSIC_GAME,BLITZ_GAME}; gameType3.opponentsType = new List<string>{"Among Known Group_1","Open Request_2"};
		GameTypeData gameType4 = new GameTypeData(); 	gameType4.gameType = OPEN_WAR_ID; gameType4.gameVariationList = new List<int>{FIRST_VARIATION_ID,SECOND_VARIATION_ID}; gameType4.gameSubVariationList = new List<int>{BLIND_GAME,CLASSIC_GAME,BLITZ_GAME}; gameType4.opponentsType = new List<string>{"Among Known Group_1","Open Request_2"};

		AvailableGameTypesResponse availableGameTypesResponse = new AvailableGameTypesResponse();
		availableGameTypesResponse.currentVersion = 1;
		availableGameTypesResponse.availableGameTime = new List<GameTime>{gameTime1,gameTime2,gameTime3,gameTime4,gameTime5};
		availableGameTypesResponse.availableGameTypeData = new List<GameTypeData>{gameType1,gameType2,gameType3,gameType4};
		SocketMessageParser.Instance.messageReceiver(availableGameTypesResponse.toJSON());
    }

	/// <summary>
	/// Copies the arguments into a new template. isMoveTimeConsidered is true only when
	/// gameSubVariation equals 5, the value CreateAvailableGameTypesResponse gives BLITZ_GAME. A
	/// value of 2, for example, gives false.
	/// </summary>
	public static GameTemplate GetGameTemplate(int gameType, int gameVariation, int gameSubVariation, long duration, long incrementTime)
	{
		GameTemplate template = new GameTemplate();
		template.gameType = gameType; template.gameVariation = gameVariation; template.gameSubVariation = gameSubVariation; template.duration = duration; template.incrementTime = incrementTime; template.isMoveTimeConsidered = (gameSubVariation == 5);
		return template;
	}

	/// <summary>
	/// Applies the same rule as GetGameTemplate to the tournament template type.
	/// </summary>
	public static TournamentGameTemplate GetTournamentGameTemplate(int gameType, int gameVariation, int gameSubVariation, long duration, long incrementTime)
	{
		TournamentGameTemplate template = new TournamentGameTemplate();
		template.gameType = gameType; template.gameVariation = gameVariation; template.gameSubVariation = gameSubVariation; template.duration = duration; template.incrementTime = incrementTime; template.isMoveTimeConsidered = (gameSubVariation == 5);
		return template;
	}

	/// <summary>
	/// Builds a ten-player result table and returns it without sending. Standings follow index
	/// order, points fall by half a point per place from totalRounds, and cash prizes fall by 1000
	/// per place.
	/// </summary>
	public static TournamentResultResponse GetTournamentResultResponse()
	{
		PrizeCategory category1 = new PrizeCategory();
		category1.prizeList = new List<PrizeItem>();
		int size = 10;
		int totalRounds = 9;
		for (int i = 0; i < size; i++)
		{
			TournamentPlayer player = new TournamentPlayer();
			player.name = "Arlo - "+(i+1);	player.playerId = i+1;	player.profilePicType = -1;
			player.currentStanding = i+1; player.initialStanding = i+1;
			// For example, the first player gets 9 points and the tenth gets 9 − 4.5 = 4.5.
			player.points = totalRounds - i*0.5f;
			PrizeItem item = new PrizeItem();
			// Prizes run from (10−0)*1000 = 10,000 for position 1 down to 1,000 for position 10.
			item.cashPrize = (size - i)*1000; item.position = (i+1); item.player = player;
			category1.prizeList.Add(item);
		}
		TournamentItem tournamentItem = new TournamentItem();
		tournamentItem.totalRounds = totalRounds; tournamentItem.name = "Rowan's Birthday Celebration"; tournamentItem.maxReg = 200; tournamentItem.regCount = 198;
		tournamentItem.startDate = "2019-01-22 HH:MM:SS.0"; tournamentItem.endDate = "2019-01-30 HH:MM:SS.0";
		// Gives game type 1, variation 1 and sub-variation 2, with 300,000 ms of playing time and
		// a 10,000 ms increment. Because the sub-variation is not 5, isMoveTimeConsidered is
		// false.
		tournamentItem.template = GetTournamentGameTemplate(1, 1, 2, 5*60*1000L, 10*1000L);
		List<PrizeCategory> categoryList = new List<PrizeCategory>(); categoryList.Add(category1);
		
		TournamentResultResponse response = new TournamentResultResponse();
		response.tournamentInfo = tournamentItem;	response.prizeCategoryList = categoryList;
		return response;
	}

	/// <summary>
	/// Combines the fixed profile and the store package into one response and sends it through the
	/// socket parser.
	/// </summary>
	public static void CallProfileResponse()
	{
		ProfileInfoResponse profileInfoResponse = new ProfileInfoResponse();
		profileInfoResponse.myProfile = getUserDetails();
		profileInfoResponse.myStorePackage = getPackageInfo();
		SocketMessageParser.Instance.messageReceiver(profileInfoResponse.toJSON());
	}

	private static MyProfile getUserDetails()
	{
		MyProfile myProfile = new MyProfile();		myProfile.email = "fira.marsh@mail.example";		myProfile.mobile1 = "5550100100";		myProfile.dob = "28 Jan";
		myProfile.language = "English"; myProfile.fideRating = 232; myProfile.name = "Fira"; myProfile.gender = "Female"; myProfile.fatherName = "Marsh"; myProfile.city = "Bangalore"; myProfile.country = "India";	myProfile.description = "Chess Enthusiast"; myProfile.profileImageType = -1;
		return myProfile;
	}

	/// <summary>
	/// Copies the id, name and default group id into a new Institution. The joined date is fixed
	/// text.
	/// </summary>
	private static Institution getInstitutionInfo(int institutionId, string name, long defaultGroupId)
	{
		Institution myInstitution = new Institution();
		myInstitution.institutionId = institutionId; myInstitution.institutionName = name; myInstitution.institutionImageURL = ""; myInstitution.joinedDate = "12/01/2018"; myInstitution.defaultGroupId = defaultGroupId;
		return myInstitution;
	}

	private static WinRatioStatistics getInstitutionStats(int wonWithB, int wonWithW, int lostWithB, int lostWithW, int drawWithB, int drawWithW, int gameVariation)
	{
		WinRatioStatistics stats = new WinRatioStatistics();
		stats.wb = 10; stats.ww = 20; stats.lb = 10; stats.lw = 11; stats.db = 12; stats.dw = 13; stats.gameFormat = 19;
		return stats;
	}

	private static MyStorePackage getPackageInfo()
	{
		MyStorePackage packageInfo = new MyStorePackage();
		packageInfo.packageId = 1; packageInfo.packageName = "Bronze"; packageInfo.packagePeriod = "Ends on 12 January 2019"; packageInfo.packageExpiryTime = 12344555555;
		packageInfo.packageItenaries = new List<string>{"abc","xyz"};
		return packageInfo;
	}

	/// <summary>
	/// Builds twelve windows of one month each, stepping back from today, and fills each with one
	/// randomly valued item per homework item type. It keeps six of the windows and returns them
	/// oldest first.
	/// </summary>
	public static HomeworkStatisticsResponse GetHomeworkStatisticsResponse()
	{
		List<HomeworkDataRange> dataList = new List<HomeworkDataRange>();
		// This needs a stored ABFeatures message with a non-null homeworkItemList. The number of
		// entries in that list sets how many items each window holds.
		ABFeatures abFeatures = GlobalData.Instance.GetStoredSocketMessage<ABFeatures>();
		int count = abFeatures.homeworkItemList.Count;
		System.DateTime todayDate = System.DateTime.Today;
		System.DateTime nextDate = System.DateTime.Today;
		for (int i = 0; i < 12; i++)
		{
			// The window ends the day before its upper bound. On the first pass that bound is
			// today, so the window runs from one month ago to yesterday.
			System.DateTime endDate = nextDate.AddDays(-1);
			List<HomeworkStatisticsItem> sampleItem = new List<HomeworkStatisticsItem>();
			for (int j = 0; j < count; j++)
			{
				HomeworkStatisticsItem statisticsItem = new HomeworkStatisticsItem();
				statisticsItem.type = abFeatures.homeworkItemList[j].type;
				statisticsItem.remarks = "Sample:"+i+"-"+j;
				// The integer form of Random.Range excludes its maximum. Time spent is therefore
				// 30 to 99 hours in milliseconds, rating is 800 to 2499, and count is 50 to 299.
				statisticsItem.timeSpent = UnityEngine.Random.Range(30,100)*ValueConstants.ONE_HOUR_MILLI;
				statisticsItem.rating = UnityEngine.Random.Range(800,2500);
				statisticsItem.count = UnityEngine.Random.Range(50,300);
				sampleItem.Add(statisticsItem);
			}
			nextDate = nextDate.AddMonths(-1);
			HomeworkDataRange range = new HomeworkDataRange();
			range.startDate = Utilities.ConvertDateToJavaDate(nextDate);
			// Both offsets are whole days back from today. On the first pass endDateDiff is 1, and
			// startDateDiff is the length of the previous month.
			range.startDateDiff = (int)todayDate.Subtract(nextDate).TotalDays;
			range.endDate = Utilities.ConvertDateToJavaDate(endDate);
			range.endDateDiff = (int)todayDate.Subtract(endDate).TotalDays;
			range.dataList = sampleItem;
			// Only windows 2, 3, 5, 6, 9 and 10 are kept, so the returned months have gaps between
			// them.
			if (i != 0 && i != 1 && i != 4 && i != 7 && i != 8 && i != 11) 
			{	dataList.Add(range);
			}
		}
		// The loop walks backward in time, so reversing the list puts the oldest window first.
		dataList.Reverse();
		HomeworkStatisticsResponse response = new HomeworkStatisticsResponse();
		response.dataList = dataList;
		
		return response;
	}

	/// <summary>
	/// Returns a response whose file list is empty but not null.
	/// </summary>
	public static MyDBStructureResponse GetMyDBStructureResponse()
	{
		MyDBStructureResponse response = new MyDBStructureResponse();
		response.fileList = new List<FileStructureNode>();
		return response;
	}
}
