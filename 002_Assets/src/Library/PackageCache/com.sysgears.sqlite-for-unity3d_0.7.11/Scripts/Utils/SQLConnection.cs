/*
 * Keeps a per-player SQLite store of completed games, chat groups, chat messages and completed
 * puzzles, reached through a static instance set in Awake. OpenConnection must run first: it
 * closes any earlier connection, wipes the player's file when its stored schema version is old,
 * seeds the file from a bundled template if it is missing, opens it and creates the four tables.
 * Most other methods return early, or return an empty, null or zero result, while the connection
 * is null. Chats and puzzles are stored as Base64 of UTF-8 JSON while games and groups are stored
 * as plain JSON, and each reader decodes to match. Many queries limit rows to the current
 * institution plus the global institution id, and a cached group-to-institution map supplies that
 * id when chats are written.
 */
using System.Collections;
using System.Collections.Generic;
using SQLite4Unity3d;
using Messages;
using CommonLib;
using System;
using System.Linq;
using System.Text;
using UnityEngine;
using static PuzzlesController;

/// <summary>
/// Unity component used as a single access point; the static instance is whichever component ran
/// Awake last, and it is null until then.
/// </summary>
public class SQLConnection : MonoBehaviour {

    private static SQLConnection instance;
    public static SQLConnection Instance {
        get {
            return instance;
        }
    }

    /// <summary>
    /// Compared with the per-player value in local storage; raising it makes checkDBVersion delete
    /// each player's database file on the next open, so the file is recreated from the bundled
    /// copy.
    /// </summary>
    const int DB_VERSION = 5;
    const string DB_VERSION_NAME = "DBVersion";

    /// <summary>
    /// Null whenever no database is open; most public methods test it and return early.
    /// </summary>
    private SQLiteConnection connection;

    void Awake () {
        instance = this;
    }

    /// <summary>
    /// Releases the SQLite file when the component is destroyed.
    /// </summary>
    private void OnDestroy () {
        CloseConnection ();
    }

    /// <summary>
    /// Order matters: the version check may delete the file, so it runs before getDBPath seeds a
    /// fresh copy and before the connection holds the file open. Each player id gets its own file,
    /// e.g. player 42 uses ChessEra42.db.
    /// </summary>
    public void OpenConnection (long playerID) {
        CloseConnection ();
        checkDBVersion (playerID);
        connection = new SQLiteConnection (getDBPath ("ChessEra" + playerID + ".db"), SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create, false);
        CreateSchema ();
    }

    /// <summary>
    /// Returns the per-player path under persistentDataPath; when that file is missing it is first
    /// seeded by copying the bundled ChessEra.db, so a new database starts from the template's
    /// contents rather than empty.
    /// </summary>
    private string getDBPath (string finalDBName) {
        var dbName = "ChessEra.db";
        var filepath = string.Format ("{0}/{1}", Application.persistentDataPath, finalDBName);
        if (!System.IO.File.Exists (filepath)) {
            Debug.Log ("Database not in Persistent path");
            // if it doesn't ->
            // copy the bundled db into the persistent path
            System.IO.File.Copy (Application.dataPath + "/Resources/Data/StreamingAssets/" + dbName, filepath);
            Debug.Log ("Database written");
        }
        return filepath;
    }

    /// <summary>
    /// When the stored version for this player is below DB_VERSION, deletes the player's database
    /// file and records the current version, so the wipe happens once per version bump. Example:
    /// stored 4 and DB_VERSION 5 deletes the file and stores 5, and the next open skips this block.
    /// </summary>
    private void checkDBVersion(long playerID) {
        if (LocalStorageUtils.getIntValue (DB_VERSION_NAME + playerID) < DB_VERSION) {
            string filepath = Application.persistentDataPath + "/ChessEra" + playerID + ".db";
            if (System.IO.File.Exists (filepath)) {
                System.IO.File.Delete (filepath);
            }
            LocalStorageUtils.storeLocally (DB_VERSION_NAME + playerID, DB_VERSION);
        }
    }

    public void CloseConnection () {
        if (connection != null) {
            connection.Close ();
            connection = null;
        }
    }

    /// <summary>
    /// sqlite-net CreateTable creates a table only when it does not exist yet, so running this on
    /// every open keeps existing rows.
    /// </summary>
    private void CreateSchema () {
        connection.CreateTable<CompletedGamesTable> ();
        connection.CreateTable<ChatGroupsTable> ();
        connection.CreateTable<SingleChatsTable> ();
        connection.CreateTable<CompletedPuzzlesTable> ();
    }

    
    
      /// <summary>
      /// No connection check here; each InsertCompletedGame call performs its own.
      /// </summary>
      public void InsertCompletedGameList (List<GameLink> wars) {
           int totalWar = wars.Count;
            for (int i = 0; i < totalWar; i++) {
           		InsertCompletedGame(wars[i]);
            }
        }

    /// <summary>
    /// Maps group id to institution id and is filled by GetInstitutionId; entries are never
    /// removed, so a cached value is reused for the lifetime of this component even if the group
    /// row changes.
    /// </summary>
    private Dictionary<long, int> groupVsInstitutionID = new Dictionary<long, int> ();
    /// <summary>
    /// Stores a finished game only when the current player is on team A or team B; games between
    /// other players are ignored. InsertOrReplace keyed by gameLinkId makes a repeated game
    /// overwrite its earlier row. The game is stored as plain JSON, not Base64, which
    /// GetCompletedGames relies on when parsing.
    /// </summary>
    public void InsertCompletedGame (BaseGameLink completedWar) {
        if (connection == null) {
            return;
        }
        try {
            bool userWar = false;
            int totalTeamAMembers = completedWar.teamAPlayers.Count;
            for (int i = 0; i < totalTeamAMembers; i++) {
                if (PlayerInfo.Instance.playerId == completedWar.teamAPlayers [i].playerId) {
                    userWar = true;
                    break;
                }
            }
            // Team B is scanned only when the player was not found on team A.
            if (!userWar) {
                int totalTeamBMembers = completedWar.teamBPlayers.Count;
                for (int i = 0; i < totalTeamBMembers; i++) {
                    if (PlayerInfo.Instance.playerId == completedWar.teamBPlayers [i].playerId) {
                        userWar = true;
                        break;
                    }
                }
            }
            if (userWar) {
                connection.InsertOrReplace (new CompletedGamesTable () {
                    id = completedWar.gameLinkId,
                        completedTime = completedWar.completedTime,
                        message = completedWar.toJSON (),
                        InstitutionId = completedWar.institutionId
                });
                   
            }
        } catch (Exception ex) {
            // Exceptions, including a null team list, are logged and swallowed so the caller
            // continues.
            Debug.LogError (ex.Message);
        }
    }

    /// <summary>
    /// Unlike the other readers, this returns null rather than an empty list when no connection is
    /// open, so callers must handle null.
    /// </summary>
    public List<BaseGameLink> GetCompletedGames () {
        List<BaseGameLink> completedWarList = new List<BaseGameLink> ();
        if (connection == null) {
            return null;
        }

        // The inner query keeps the 30 most recent games of the current or global institution; the
        // outer query re-sorts those 30 oldest first. Example: with 50 stored games, the 30 newest
        // are returned, the oldest of them first.
        string subQuery = "(SELECT * FROM CompletedGamesTable WHERE InstitutionId IN (" + GlobalData.Instance.CurrentInstitutionID + ", "+ValueConstants.GLOBAL_INSTITUTION_ID+") ORDER BY completedTime DESC LIMIT 30)";

        string query = "SELECT message FROM " + subQuery + " ORDER BY completedTime ASC;";

        List<CompletedGamesTable> warMessageTable = connection.Query<CompletedGamesTable> (query);
        try {
            // A parse failure ends the loop, so games parsed before it are still returned and the
            // rest are dropped.
            foreach (CompletedGamesTable messageTable in warMessageTable) {
                completedWarList.Add (SocketMessageParser.GetMessage<BaseGameLink> (messageTable.message));
            }
        } catch (Exception ex) {
            Debug.LogError (ex.Message);
        }
        return completedWarList;
    }

    /// <summary>
    /// Normalises a group before storing it: a single-user group records the other member as
    /// RecepientId, which is how GetChatGroupList and GetUserProfilesList tell single-user groups
    /// from the rest (RecepientId greater than 0).
    /// </summary>
    public void InsertChatGroup (ChatGroup chatGroup) {
        if (connection == null) {
            return;
        }
        // Stays 0 if a single-user group has no member other than the current player, so such a
        // row is later grouped with the non-single groups.
        long recepientId = 0;

        if (chatGroup.isSingleUser) {
            int totalMembers = chatGroup.membersList.Count;
            for (int i = 0; i < totalMembers; i++) {
                if (chatGroup.membersList [i].playerId != PlayerInfo.Instance.playerId) {
                    recepientId = chatGroup.membersList [i].playerId;
                    break;
                }
            }
        } else {
            // For multi-member groups the current player must be a member; otherwise the group and
            // all of its chats are removed locally instead of stored.
            bool includesMe = false;
            int totalMembers = chatGroup.membersList.Count;
            for (int i = 0; i < totalMembers; i++) {
                if (chatGroup.membersList [i].playerId == PlayerInfo.Instance.playerId) {
                    includesMe = true;
                    break;
                }
            }
            if (!includesMe) {
                DeleteChatGroup (chatGroup);
                return;
            }
        }

        // Single-user groups are filed under the global institution so they appear in every
        // institution's queries.
        int institutionId = chatGroup.isSingleUser ? ValueConstants.GLOBAL_INSTITUTION_ID : chatGroup.institutionId;

        ChatGroupsTable groupMessageTable = new ChatGroupsTable () {
            id = chatGroup.groupId,
                RecepientId = recepientId,
                InstitutionId = institutionId,
                message = chatGroup.toJSON ()

        };
        // An existing group only has its row updated. A new group is inserted, then the chats
        // already stored under its id are reloaded in full (-1, -1 means no limit), restamped with
        // the group's institution id and passed to the active controller.
        if (HasPrimaryKey<ChatGroupsTable> (chatGroup.groupId)) { // if group id already exists -> replace
            connection.Update (groupMessageTable);
        } else {
            connection.Insert (groupMessageTable);
            
            List<SingleChat> archivedSingleChats = GetSingleChatList (chatGroup.groupId, -1, -1);
            // Uses chatGroup.institutionId directly, not the global id chosen above for
            // single-user groups.
            UpdateSingleChatInstitutionID(archivedSingleChats, chatGroup.institutionId);
            ChatList chatList = new ChatList ();
            chatList.chatList = archivedSingleChats;
            BaseController.Instance.OnChatList (chatList, false);
        }
    }

    public void DeleteChatGroup (ChatGroup chatGroup) {
        if (connection == null) {
            return;
        }
        try {
            connection.Execute ("DELETE FROM ChatGroupsTable WHERE id=" + chatGroup.groupId + ";");
        } catch (Exception ex) {
            Debug.LogError (ex.Message);
        }
        // Runs even when deleting the group row failed.
        DeleteSingleChat (chatGroup);
    }

    /// <summary>
    /// Collects members from stored groups, filtered by role and by whether the current player is
    /// included. A positive institutionId only selects the branch: the row read is the current
    /// institution's default group, not a group of the given id. When institutionId equals the
    /// global id, members of all single-user groups are gathered. A player in several matching
    /// groups is added once per group.
    /// </summary>
    public List<BasePlayer> GetUserProfilesList (int institutionId = -1, bool includeStudents = true, bool includeCoaches = true, bool includeMe = false) {
        List<BasePlayer> coachList = new List<BasePlayer> ();
        if (connection == null) {
            return coachList;
        }
        string query = "SELECT message FROM ChatGroupsTable WHERE ";

        if (institutionId > 0) {
            query += "id="+GlobalData.Instance.CurrentInstitution.defaultGroupId;
        }
        else if (institutionId == ValueConstants.GLOBAL_INSTITUTION_ID){
            query += "RecepientId > 0 ";
        }

        query += ";";

        List<ChatGroupsTable> coachGroupList = connection.Query<ChatGroupsTable> (query);
        try {
            foreach (ChatGroupsTable groupMessageTable in coachGroupList) {
                ChatGroup chatGroup = SocketMessageParser.GetMessage<ChatGroup> (groupMessageTable.message);
                int totalMembers = chatGroup.membersList.Count;
                for (int i = 0; i < totalMembers; i++) {
                    PlayerChat player = chatGroup.membersList [i];
                    // With includeMe false the current player is skipped; a member then passes
                    // when its role matches a requested flag, e.g. includeStudents false and
                    // includeCoaches true keeps only coaches.
                    if (includeMe || player.playerId != PlayerInfo.Instance.playerId) {
                        if ((includeStudents && !player.isCoach) || (includeCoaches && player.isCoach)) {
                            coachList.Add (player);
                        }
                    }
                }
            }
        } catch (Exception ex) {
            Debug.LogError (ex.Message);
        }
        return coachList;
    }

    /// <summary>
    /// Searches only the current institution's default group; returns null when that group cannot
    /// be loaded or the id is not among its members.
    /// </summary>
    public BasePlayer GetPlayer (long playerID) {
        foreach (var player in GetDefaultChatGroup()?.membersList ?? new List<PlayerChat>())
        {
            if (player.playerId == playerID)
            {
                return player;
            }
        }
        return null;
    }

    /// <summary>
    /// userGroupType picks RecepientId greater than 0 for single-user groups and 0 or less for the
    /// rest; an institutionId of 0 or more adds that institution plus the global one.
    /// </summary>
    public List<ChatGroup> GetChatGroupList (SQLiteConstants.UserGroupType userGroupType, int institutionId = -1, int minMembers = -1,bool includeDefaultChatGroup = true) {
        List<ChatGroup> chatGroupList = new List<ChatGroup> ();
        if (connection == null) {
            return chatGroupList;
        }
        string query = "SELECT message FROM ChatGroupsTable";
        bool whereFound = false;
        if (userGroupType != SQLiteConstants.UserGroupType.AllGroups) {
            query += " WHERE RecepientId" + ((userGroupType == SQLiteConstants.UserGroupType.OnlySingleUserGroup) ? ">" : "<=") + " 0 ";
            whereFound = true;
        }
        if (institutionId > -1) {
            query += (whereFound ? " AND " : " WHERE ") + "InstitutionId IN (" + institutionId + "," + ValueConstants.GLOBAL_INSTITUTION_ID + ");";
        } else {
            query += ";";
        }

        List<ChatGroupsTable> groupMessageList = connection.Query<ChatGroupsTable> (query);
        try {
            // -1 disables the exclusion when the default group is wanted or there is no current
            // institution; otherwise the default group's id is filtered out below.
            long defaultGroupId = includeDefaultChatGroup || GlobalData.Instance.CurrentInstitution == null ? -1 : GlobalData.Instance.CurrentInstitution.defaultGroupId;
            foreach (ChatGroupsTable groupMessageTable in groupMessageList) {
                ChatGroup chatGroup = SocketMessageParser.GetMessage<ChatGroup> (groupMessageTable.message);
                // minMembers applies only when asking for non-single groups; e.g. minMembers 3
                // drops a two-member group, while a negative value keeps every group.
                if (userGroupType != SQLiteConstants.UserGroupType.OnlyNonSingleUserGroup || minMembers < 0 || chatGroup.membersList.Count >= minMembers) {
                    if (defaultGroupId != chatGroup.groupId) {
                        chatGroupList.Add (chatGroup);
                    }
                }
            }
        } catch (Exception ex) {
            Debug.LogError (ex.Message);
        }
        return chatGroupList;
    }

    /// <summary>
    /// Returns the first matching row parsed, or null when there is no connection, no row, or
    /// parsing fails.
    /// </summary>
    public ChatGroup GetChatGroup (long groupId) {
        if (connection != null) {
            string query = "SELECT message FROM ChatGroupsTable WHERE id=" + groupId + ";";
            List<ChatGroupsTable> groupMessageList = connection.Query<ChatGroupsTable> (query);
            try {
                foreach (ChatGroupsTable groupMessageTable in groupMessageList) {
                    return SocketMessageParser.GetMessage<ChatGroup> (groupMessageTable.message);
                }
            } catch (Exception ex) {
                Debug.LogError (ex.Message);
            }
        }
        return null;
    }

    /// <summary>
    /// Same lookup as GetChatGroup, keyed by the current institution's default group id; returns
    /// null without a current institution.
    /// </summary>
    public ChatGroup GetDefaultChatGroup()
    {
        if (connection != null && GlobalData.Instance.CurrentInstitution != null)
        {
            string query = "SELECT message FROM ChatGroupsTable WHERE id=" + GlobalData.Instance.CurrentInstitution.defaultGroupId + ";";
            List<ChatGroupsTable> groupMessageList = connection.Query<ChatGroupsTable>(query);
            try
            {
                foreach (ChatGroupsTable groupMessageTable in groupMessageList)
                {
                    return SocketMessageParser.GetMessage<ChatGroup>(groupMessageTable.message);
                }
            }
            catch (Exception ex)
            {
                Debug.LogError(ex.Message);
            }
        }
        return null;
    }

    /// <summary>
    /// Membership test against the default group; false when that group cannot be loaded.
    /// </summary>
    public bool IsPlayerPartOfMyAcademy(long playerID)
    {
        ChatGroup academyGroup = GetDefaultChatGroup();
        if (academyGroup != null)
        {
            int totalMembers = academyGroup.membersList.Count;
            for (int i = 0; i < totalMembers; i++)
            {
                if (academyGroup.membersList[i].playerId == playerID)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Finds the group whose RecepientId is the given player, i.e. the stored single-user group
    /// with that player; returns the first match or null.
    /// </summary>
    public ChatGroup GetSingleUserChatGroup (long recepientId) {
        if (connection != null) {
            string query = "SELECT message FROM ChatGroupsTable WHERE RecepientId=" + recepientId + ";";
            List<ChatGroupsTable> groupMessageList = connection.Query<ChatGroupsTable> (query);
            try {
                foreach (ChatGroupsTable groupMessageTable in groupMessageList) {
                    return SocketMessageParser.GetMessage<ChatGroup> (groupMessageTable.message);
                }
            } catch (Exception ex) {
                Debug.LogError (ex.Message);
            }
        }
        return null;
    }

    /// <summary>
    /// Bulk path: non-game-link chats whose id is already stored are skipped, not updated, and the
    /// rest are written with one InsertAll. Game-link chats go one at a time through
    /// InsertSingleChat, spread over frames by the coroutine. This method does not test the
    /// connection itself.
    /// </summary>
    public void InsertSingleChatList (List<SingleChat> singleChats) {
        List<SingleChat> gameLinkChats = new List<SingleChat>();
        int size = singleChats.Count;
        if(size > 0) {
            // One query finds which incoming ids already exist. Example: ids 5, 8 and 9 build "...
            // IN (5,8,9," and the trailing comma is then replaced by ");".
            string trackQuery = "SELECT id FROM SingleChatsTable WHERE id IN (";
            bool queryBuilt = false;
            List<long> addedIDsList = new List<long> ();
            
            for(int i =0;i < size;i++) {
                if(singleChats[i].chatType != MessageDataConstants.ChatType.GameLink) {
                    queryBuilt = true;
                    trackQuery += singleChats[i].chatId +",";
                }
            }

            if(queryBuilt) {
                trackQuery = trackQuery.Substring(0,trackQuery.Length - 1) + ");";
                List<SingleChatsTable> chatsList = connection.Query<SingleChatsTable> (trackQuery);
                foreach (SingleChatsTable messageTable in chatsList) {
                    addedIDsList.Add(messageTable.id);
                }
            }
            List<SingleChatsTable> insertedList = new List<SingleChatsTable>();
            for(int i =0;i < size;i++) {
                if(singleChats[i].chatType == MessageDataConstants.ChatType.GameLink) {
                    gameLinkChats.Add(singleChats[i]);
                } else {
                    if (!addedIDsList.Contains(singleChats[i].chatId)) {
                        string messageValue = Convert.ToBase64String(Encoding.UTF8.GetBytes(singleChats[i].toJSON()));
                        // A chat counts as read when the chat controller is the active controller
                        // and its open group is this chat's group; otherwise it starts unread.
                        int hasRead = (singleChats[i].chatType == MessageDataConstants.ChatType.GameLink || ((BaseController.Instance is ChatController) && ChatController.Instance.CurrentChatGroup != null && ChatController.Instance.CurrentChatGroup.groupId == singleChats[i].groupId)) ? 1 : 0;
                        insertedList.Add (new SingleChatsTable () {
                            id = singleChats[i].chatId,
                                GroupID = singleChats[i].groupId,
                                UpdateTime = singleChats[i].sentTime,
                                ChatType = singleChats[i].chatType,
                                message = messageValue,
                                InstitutionId = GetInstitutionId(singleChats[i].groupId),
                                HasRead = hasRead
                        });
                    }
                }
            }
            if(insertedList.Count > 0) {
                connection.InsertAll(insertedList);
            }
        }
        // Started even for an empty list, in which case the coroutine finishes at once.
        StartCoroutine(InsertSingleChatCoroutine(gameLinkChats));
    }

    /// <summary>
    /// Yields after the items at indices 0, 20, 40 and so on, so the first frame handles one chat
    /// and later frames up to twenty. Example: 45 chats are handled as 1, 20, 20 and 4 per frame.
    /// </summary>
    IEnumerator InsertSingleChatCoroutine (List<SingleChat> gameLinkChats) {
        int totalGameLink = gameLinkChats.Count;
        for (int i = 0; i < totalGameLink; i++) {
            InsertSingleChat(gameLinkChats[i]);
            if(i%20==0) yield return null;
        }
    }

    /// <summary>
    /// Game-link chats are filtered by linkStatus before storage: at 4 or higher
    /// LocalStorageUtils.clearData is called with the board id; at 5 or higher the chat row is
    /// deleted instead of stored, and at exactly 5 the game is also recorded through
    /// InsertCompletedGame. A game-link chat with no game link is deleted. Other chats are written
    /// with InsertOrReplace.
    /// </summary>
    public void InsertSingleChat (SingleChat singleChat) {
        if (connection == null) {
            return;
        }
        if (singleChat.chatType == MessageDataConstants.ChatType.GameLink) {
            if(singleChat.gameLink != null) {
            if(singleChat.gameLink.runningBoardId == 38162) Debug.Log("Printing "+singleChat.toJSON());
                    if(singleChat.gameLink.linkStatus >=4) {
                            LocalStorageUtils.clearData(""+ singleChat.gameLink.runningBoardId);
                        if(singleChat.gameLink.linkStatus >=5) {
                            DeleteSingleChat(singleChat);
                            if(singleChat.gameLink.linkStatus == 5) InsertCompletedGame(singleChat.gameLink);
                            return;
                        }
                    }
            } else {
                DeleteSingleChat(singleChat);
                return;
            } 
        }

        try {
            // Chat JSON is stored as Base64 of its UTF-8 bytes; every chat reader reverses this
            // before parsing.
            string messageValue = Convert.ToBase64String (Encoding.UTF8.GetBytes (singleChat.toJSON ()));
            int hasRead = (singleChat.chatType == MessageDataConstants.ChatType.GameLink || ((BaseController.Instance is ChatController) && ChatController.Instance.CurrentChatGroup != null && ChatController.Instance.CurrentChatGroup.groupId == singleChat.groupId)) ? 1 : 0;
            connection.InsertOrReplace (new SingleChatsTable () {
                id = singleChat.chatId,
                    GroupID = singleChat.groupId,
                    UpdateTime = singleChat.sentTime,
                    ChatType = singleChat.chatType,
                    message = messageValue,
                    InstitutionId = GetInstitutionId (singleChat.groupId),
                    HasRead = hasRead
            });

        } catch (Exception exp) {
            // If the insert throws, falls back to UpdateSingleChat, which changes only message and
            // UpdateTime on a row matching both id and group; a failure there is logged too.
            Debug.LogError (exp.Message);
            try {
                UpdateSingleChat (singleChat);
            } catch (Exception ex) {
                Debug.LogError (ex.Message);
            }
        }
    }


    /// <summary>
    /// Removes every chat of the group.
    /// </summary>
    public void DeleteSingleChat (ChatGroup chatGroup) {
        if (connection == null) {
            return;
        }
        try {
            connection.Execute ("DELETE FROM SingleChatsTable WHERE GroupID=" + chatGroup.groupId + ";");
        } catch (Exception ex) {
            Debug.LogError (ex.Message);
        }
    }

    /// <summary>
    /// Removes one chat by id, whatever group it is in.
    /// </summary>
    public void DeleteSingleChat (SingleChat singleChat) {
        if (connection == null) {
            return;
        }
        try {
            connection.Execute ("DELETE FROM SingleChatsTable WHERE id=" + singleChat.chatId + ";");
        } catch (Exception ex) {
            Debug.LogError (ex.Message);
        }
    }

    /// <summary>
    /// The message is bound as a parameter while sentTime and the ids are written into the SQL
    /// text; a row matching no id and group pair leaves the table unchanged.
    /// </summary>
    public void UpdateSingleChat (SingleChat singleChat) {
        if (connection == null) {
            return;
        }
        string messageValue = Convert.ToBase64String (Encoding.UTF8.GetBytes (singleChat.toJSON ()));
        connection.Execute ("UPDATE SingleChatsTable SET message=? , UpdateTime=" + singleChat.sentTime + " WHERE id=" + singleChat.chatId + " AND GroupID=" + singleChat.groupId + ";", messageValue);
    }

    /// <summary>
    /// Builds a comma-separated id list, e.g. chats 7 and 9 give "7,9", and sets the institution of
    /// all of them in one statement; an empty list runs nothing.
    /// </summary>
    private void UpdateSingleChatInstitutionID(List<SingleChat> singleChatList, int institutionID) {
        if (connection == null) {
            return;
        }
        string idList = "";
        int size = singleChatList.Count;
        if(size >0) {
            idList = ""+singleChatList[0].chatId;
            for(int i =1; i < size; i++) {
                idList += ","+ singleChatList[i].chatId;
            }

            connection.Execute ("UPDATE SingleChatsTable SET InstitutionId="+institutionID+" WHERE id IN (" + idList + ");");
        }
        
    }

    /// <summary>
    /// Flags the group's unread chats as read; rows already read are not touched.
    /// </summary>
    public void MarkSingleChatAsRead (long groupId) {
        if (connection == null) {
            return;
        }
        connection.Execute ("UPDATE SingleChatsTable SET HasRead=1 WHERE HasRead=0 AND GroupID=" + groupId + ";");
    }

    /// <summary>
    /// Counts unread chats in the current and global institutions, limited to one group when
    /// groupId is positive. Rows are loaded and counted in memory, and the count is capped, e.g.
    /// 1200 unread returns 999.
    /// </summary>
    public int GetUnreadChatCount (long groupId) {
        if (connection == null) {
            return 0;
        }
        string query = "SELECT HasRead FROM SingleChatsTable WHERE HasRead=0  AND InstitutionId IN (" + GlobalData.Instance.CurrentInstitutionID + ", " + ValueConstants.GLOBAL_INSTITUTION_ID + ")";
        if (groupId > 0) {
            query += " AND GroupID=" + groupId;
        }
        query += ";";

        int count = connection.Query<SingleChatsTable> (query).Count ();

        return count > 999 ? 999 : count;
    }

    /// <summary>
    /// One row per group: in SQLite a bare column next to a single MAX aggregate takes its value
    /// from the row holding the maximum, so message is each group's newest chat. Groups are then
    /// ordered newest first, with no institution filter.
    /// </summary>
    public List<SingleChat> GetLatestSingleChatList () {
        List<SingleChat> chatList = new List<SingleChat> ();
        if (connection == null) {
            return chatList;
        }

        string query = " SELECT message, MAX(UpdateTime) FROM " +
            " ( SELECT * FROM SingleChatsTable ORDER BY UpdateTime ) as new_Table GROUP BY GroupID ORDER BY UpdateTime DESC ;";

        List<SingleChatsTable> messageTableList = connection.Query<SingleChatsTable> (query);
        try {
            foreach (SingleChatsTable messageTable in messageTableList) {
                string value = Encoding.UTF8.GetString (Convert.FromBase64String (messageTable.message));
                chatList.Add (SocketMessageParser.GetMessage<SingleChat> (value));
            }
        } catch (Exception ex) {
            Debug.LogError (ex.Message);
        }

        return chatList;
    }

    /// <summary>
    /// Rows are read newest first so LIMIT picks a page counted from the newest; each kept chat is
    /// inserted at the front, so the returned page runs oldest to newest. Example: rowFrom 20 and
    /// numberOfRows 10 skip the 20 newest and return the next 10 in ascending time. numberOfRows of
    /// 0 or less returns all rows; rowFrom of 0 or less starts at the newest.
    /// </summary>
    public List<SingleChat> GetSingleChatList (long groupId, int rowFrom, int numberOfRows) {
        List<SingleChat> chatList = new List<SingleChat> ();
        if (connection == null) {
            return chatList;
        }

        string query = "SELECT message FROM SingleChatsTable WHERE GroupID=" + groupId + " ORDER BY UpdateTime DESC ";
        if (numberOfRows > 0) {
            if (rowFrom > 0) {
                query += " LIMIT " + rowFrom + "," + numberOfRows;
            } else {
                query += " LIMIT " + numberOfRows;
            }
        }
        query += ";";
        List<SingleChatsTable> messageTableList = connection.Query<SingleChatsTable> (query);
        try {
            foreach (SingleChatsTable messageTable in messageTableList) {
                SingleChat singleChat = SocketMessageParser.GetMessage<SingleChat> (Encoding.UTF8.GetString (Convert.FromBase64String (messageTable.message)));
                // Game-link chats are kept only when they carry a game link whose linkStatus is
                // below 4.
                if(singleChat.chatType != MessageDataConstants.ChatType.GameLink || (singleChat.gameLink != null && singleChat.gameLink.linkStatus < 4)) {
                    chatList.Insert (0, singleChat);
                }
            }
        } catch (Exception ex) {

            Debug.LogError (ex.Message);
        }
        return chatList;
    }


    /// <summary>
    /// Scans every game-link chat across all institutions and returns those for the given game
    /// link, deleting rows that have no game link. Deleting inside the loop works because Query has
    /// already returned a full list.
    /// </summary>
    public List<SingleChat> GetGameLinkSingleChat (long gameLinkId) {
        List<SingleChat> returnValue = new List<SingleChat> ();
        if (connection == null) {
            return returnValue;
        }
        string query = "SELECT message FROM SingleChatsTable WHERE ChatType="+MessageDataConstants.ChatType.GameLink+";";
        
        List<SingleChatsTable> messageTableList = connection.Query<SingleChatsTable> (query);
        try {
            foreach (SingleChatsTable messageTable in messageTableList) {
                SingleChat singleChat = SocketMessageParser.GetMessage<SingleChat> (Encoding.UTF8.GetString (Convert.FromBase64String (messageTable.message)));
                
                if(singleChat.gameLink == null) {
                    DeleteSingleChat(singleChat);
                } else if(singleChat.gameLink.gameLinkId == gameLinkId){
                    returnValue.Add(singleChat);
                }
            }
        } catch (Exception ex) {

            Debug.LogError (ex.Message+"\n"+ex.StackTrace);
        }
        return returnValue;
    }   

    /// <summary>
    /// Returns game links with linkStatus exactly 4 in the current and global institutions,
    /// deleting game-link rows that carry no game link.
    /// </summary>
    public List<BaseGameLink> GetRunningWars () {
        List<BaseGameLink> chatList = new List<BaseGameLink> ();
        if (connection == null) {
            return chatList;
        }
        string query = "SELECT message FROM SingleChatsTable WHERE ChatType="+MessageDataConstants.ChatType.GameLink+" AND InstitutionId IN ("+GlobalData.Instance.CurrentInstitutionID+","+ ValueConstants.GLOBAL_INSTITUTION_ID + ");";
        
        List<SingleChatsTable> messageTableList = connection.Query<SingleChatsTable> (query);
        try {
            foreach (SingleChatsTable messageTable in messageTableList) {
                SingleChat singleChat = SocketMessageParser.GetMessage<SingleChat> (Encoding.UTF8.GetString (Convert.FromBase64String (messageTable.message)));
                
                if(singleChat.gameLink == null) {
                    DeleteSingleChat(singleChat);
                } else if(singleChat.gameLink.linkStatus == 4){
                    chatList.Add(singleChat.gameLink);
                }
            }
        } catch (Exception ex) {

            Debug.LogError (ex.Message+"\n"+ex.StackTrace);
        }
        return chatList;
    }

    /// <summary>
    /// Same scan as GetRunningWars but keeps game links whose linkStatus is below 4.
    /// </summary>
    public List<BaseGameLink> GetGameRequests () {
        List<BaseGameLink> chatList = new List<BaseGameLink> ();
        if (connection == null) {
            return chatList;
        }
        string query = "SELECT message FROM SingleChatsTable WHERE ChatType="+MessageDataConstants.ChatType.GameLink+" AND InstitutionId IN ("+GlobalData.Instance.CurrentInstitutionID+","+ ValueConstants.GLOBAL_INSTITUTION_ID + ");";
        
        List<SingleChatsTable> messageTableList = connection.Query<SingleChatsTable> (query);
        try {
            foreach (SingleChatsTable messageTable in messageTableList) {
                SingleChat singleChat = SocketMessageParser.GetMessage<SingleChat> (Encoding.UTF8.GetString (Convert.FromBase64String (messageTable.message)));
                
                if(singleChat.gameLink == null) {
                    DeleteSingleChat(singleChat);
                } else if(singleChat.gameLink.linkStatus < 4){
                    chatList.Add(singleChat.gameLink);
                }
            }
        } catch (Exception ex) {

            Debug.LogError (ex.Message+"\n"+ex.StackTrace);
        }
        return chatList;
    }

    /// <summary>
    /// Counts requests with linkStatus below 3, plus those at 3 where the current player is on
    /// neither team. Example: statuses 1, 3 with the player on team A, and 3 without the player
    /// give 2.
    /// </summary>
    public int GetGameRequestCount () {
        List<BaseGameLink> chatList = GetGameRequests();
        int returnValue = 0;
        int size = chatList.Count;
        for(int i =0;i <size;i++) {
            if(chatList[i].linkStatus < 3) {
                returnValue++;
            } else if(chatList[i].linkStatus == 3) {
                    bool userWar = false;
                    int totalTeamAMembers = chatList[i].teamAPlayers.Count;
                    for (int j = 0; j < totalTeamAMembers; j++) {
                        if (PlayerInfo.Instance.playerId == chatList[i].teamAPlayers [j].playerId) {
                            userWar = true;
                            break;
                        }
                    }
                    if (!userWar) {
                        int totalTeamBMembers = chatList[i].teamBPlayers.Count;
                        for (int j = 0; j < totalTeamBMembers; j++) {
                            if (PlayerInfo.Instance.playerId == chatList[i].teamBPlayers [j].playerId) {
                                userWar = true;
                                break;
                            }
                        }
                    }
                    if(!userWar) {
                        returnValue++;
                    }
            }
        }
        return returnValue;
    }

    /// <summary>
    /// Newest UpdateTime among chats of the current institution only, with global rows left out, or
    /// 0 when there are none or no connection.
    /// </summary>
    public long GetLatestSingleChatTime () {
        if (connection == null) {
            return 0;
        }
        string query = "SELECT UpdateTime FROM SingleChatsTable WHERE InstitutionId="+GlobalData.Instance.CurrentInstitutionID+" ORDER BY UpdateTime DESC LIMIT 1;";
        List<SingleChatsTable> messageTableList = connection.Query<SingleChatsTable> (query);
        try {
            foreach (SingleChatsTable messageTable in messageTableList) {
                return messageTable.UpdateTime;
            }
        } catch (Exception ex) {
            Debug.LogError (ex.Message);
        }
        return 0;
    }

    /// <summary>
    /// Works for any table type deriving from TableClass by comparing its id; unlike most methods
    /// it does not test for a null connection.
    /// </summary>
    public bool HasPrimaryKey<T> (long key) where T : TableClass, new() {
    
        return connection.Table<T> ().Where (x => x.id == key).Count () > 0;
    }

    /// <summary>
    /// Looks up a group's institution id and caches hits; a missing group or missing connection
    /// returns -1 and is not cached, so it is looked up again next time. Chats stored before their
    /// group get -1, and InsertChatGroup restamps them when the group is first inserted.
    /// </summary>
    public int GetInstitutionId (long groupID) {
        if(groupVsInstitutionID.ContainsKey(groupID)) {
            return groupVsInstitutionID[groupID];
        }
        if (connection != null) {
             var table = connection.Table<ChatGroupsTable>().Where(x => x.id== groupID);
             foreach (ChatGroupsTable messageTable in table)
             {
                int returnValue = messageTable.InstitutionId;
                if(groupVsInstitutionID.ContainsKey(groupID)) {
                    groupVsInstitutionID[groupID] = returnValue;
                } else {
                    groupVsInstitutionID.Add(groupID,returnValue);
                }
                return returnValue;
             }
        }
        return -1;
    }

    /// <summary>
    /// Keeps only entries whose status equals PUZZLE_STATUS_COMPLETED, stores each as Base64 of
    /// UTF-8 JSON keyed by puzzle id, and writes them in one InsertAll; any exception is logged.
    /// </summary>
    public void InsertCompletedPuzzleList (List<PuzzleLink> completedPuzzleList) {
        int totalPuzzles = completedPuzzleList.Count;
        if (connection == null || totalPuzzles <= 0) {
            return;
        }
        try {
            List<CompletedPuzzlesTable> completedPuzzleTable = new List<CompletedPuzzlesTable>();
            bool isInserted = false;
           for (int i = 0; i < totalPuzzles; i++) {
                if(completedPuzzleList[i].status == PUZZLE_STATUS_COMPLETED) {
                    isInserted = true;
                    string value = Convert.ToBase64String (Encoding.UTF8.GetBytes (completedPuzzleList [i].toJSON ()));
                    completedPuzzleTable.Add(new CompletedPuzzlesTable () {
                        id = completedPuzzleList[i].puzzle.puzzleId, 
                        message = value});
                }
            }
            // isInserted is true exactly when completedPuzzleTable has entries, so an empty batch
            // skips the write.
            if(isInserted) {
                connection.InsertAll (completedPuzzleTable);
            }
            
        } catch (Exception ex) {
            Debug.LogError (ex.Message);
        }
    }

    /// <summary>
    /// Inserts one puzzle per frame.
    /// </summary>
    IEnumerator InsertCompletedPuzzleCoroutine (List<PuzzleLink> completedPuzzleList) {
        int totalPuzzles = completedPuzzleList.Count;
        for (int i = 0; i < totalPuzzles; i++) {
           InsertCompletedPuzzle(completedPuzzleList[i]);
           yield return null;
        }
    }

    /// <summary>
    /// Unlike the list method, accepts any status at or above completed. The puzzle id goes into
    /// the SQL text and the encoded message is bound as a parameter.
    /// </summary>
    public void InsertCompletedPuzzle (PuzzleLink completedPuzzle) {
        if (connection == null || completedPuzzle.status < PuzzlesController.PUZZLE_STATUS_COMPLETED) {
            return;
        }
        try {
            string value = Convert.ToBase64String (Encoding.UTF8.GetBytes (completedPuzzle.toJSON ()));
            connection.Execute ("INSERT INTO CompletedPuzzlesTable(id,message) VALUES (" + completedPuzzle.puzzle.puzzleId + ",?);", value);
        } catch (Exception ex) {
            Debug.LogError (ex.Message);
        }
    }

   

    /// <summary>
    /// Returns the puzzles with the 30 highest ids, highest first, decoding each Base64 message
    /// before parsing; a decode or parse error ends the loop with what was read so far.
    /// </summary>
    public List<PuzzleLink> GetCompletedPuzzles () {
        List<PuzzleLink> completedPuzzleList = new List<PuzzleLink> ();
        if (connection == null) {
            return completedPuzzleList;
        }
        string query = "SELECT message FROM CompletedPuzzlesTable ORDER BY id DESC LIMIT 30;";

        List<CompletedPuzzlesTable> warMessageTable = connection.Query<CompletedPuzzlesTable> (query);
        try {
            foreach (CompletedPuzzlesTable messageTable in warMessageTable) {
                 string completedPuzzleMessage = Encoding.UTF8.GetString (Convert.FromBase64String (messageTable.message));
                completedPuzzleList.Add (SocketMessageParser.GetMessage<PuzzleLink> (completedPuzzleMessage));
            }
        } catch (Exception ex) {
            Debug.LogError (ex.Message);
        }
        return completedPuzzleList;
    }

    /// <summary>
    /// Highest stored puzzle id, or 0 when the table is empty or no connection is open.
    /// </summary>
    public long GetLatestCompletedPuzzleID() {
        if (connection == null) {
            return 0;
        }
        string query = "SELECT id FROM CompletedPuzzlesTable ORDER BY id DESC LIMIT 1;";

        List<CompletedPuzzlesTable> warMessageTable = connection.Query<CompletedPuzzlesTable> (query);
        try {
            foreach (CompletedPuzzlesTable messageTable in warMessageTable) {
                return messageTable.id;
            }
        } catch (Exception ex) {
            Debug.LogError (ex.Message);
        }
        return 0;
    }

}
