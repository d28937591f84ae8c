/*
 * Builds a fixed table from component types to prefab paths under a Resources folder, then hands
 * out instances of those prefabs by type. Each asset is loaded by Resources.Load on first request
 * and cached in loadedPrefabs, so later requests only instantiate it. getNewPrefab and
 * getPrefabList create fresh copies on each call. getSingleTonPrefabs instead keeps one live
 * instance per type in singletonPrefabs and reuses it until it is destroyed. IsOpen and
 * HasInstantiatedPrefab read that singleton table, and ClearAllSingletons destroys its instances.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PrefabHandler
{
    private PrefabHandler()
    {
        // The path constants used here are compile-time constants, so they are already set even
        // though they are declared after this constructor. Each value is a path relative to a
        // Resources folder, without a file extension; for example, typeof(SinglePawn) gives
        // "Prefabs/Game/Board/SinglePawn". File names need not match type names: Settings maps to
        // "SettingsPrefab" and MenuBar to "menu_icon". Board and CoachingBoard share the "Board"
        // prefab, each fetched by its own component type. The initializer calls Add, so listing a
        // type twice would throw while the static instance is built.
        AVAILABLE_PREFABS = new Dictionary<Type, string>{

            //Game
            {typeof(SinglePawn),                BOARD_PATH+"SinglePawn"},
            {typeof(Square),                    BOARD_PATH+"Square"},
            {typeof(PawnSprites),               BOARD_PATH+"PawnSprites"},
            {typeof(Board),                     BOARD_PATH+"Board"},
            {typeof(CoachingBoard),             BOARD_PATH+"Board"},
            {typeof(TeamGameChat),              BOARD_PATH+"TeamGameChat"},
            {typeof(MovesNotation),             BOARD_PATH+"MovesNotation"},
            {typeof(Timer),                     BOARD_PATH+"Timer"},
            {typeof(TeamPlayersView),           BOARD_PATH+"TeamPlayersView"},
            {typeof(PlayerViewGame),            BOARD_PATH+"PlayerViewGame"},
            {typeof(ComputerViewGame),          BOARD_PATH+"ComputerViewGame"},
            {typeof(TeamPlayersPopup),          BOARD_PATH+"TeamPlayersPopup"},
            {typeof(GameMenuPopup),             BOARD_PATH+"GameMenuPopup"},
            {typeof(DeleteArrowPopup),          BOARD_PATH+"DeleteArrowPopup"},
            {typeof(DeleteMarkBoardPopup),      BOARD_PATH+"DeleteMarkBoardPopup"},
            
            {typeof(WinnerPopup),               GAME_END_POPUPS_PATH+"WinnerPopup"},
            {typeof(LosePopup),                 GAME_END_POPUPS_PATH+"LosePopup"},
            {typeof(DrawPopup),                 GAME_END_POPUPS_PATH+"DrawPopup"},
            
            {typeof(GameMenuButton),            GAME_OTHERS+"GameMenuButton"},
            {typeof(GameBottomBar),             GAME_OTHERS+"GameBottomBar"},
            {typeof(GameMasker),                GAME_OTHERS+"GameMasker"},
            {typeof(GameChattingPanel),         GAME_OTHERS+"GameChattingPanel"},
            {typeof(PredefinedChatListPopup),   GAME_OTHERS+"PredefinedChatListPopup"},
            {typeof(TopRightMenuButton),        GAME_OTHERS+"TopRightMenuButton"},
            {typeof(CastlingOptionsPopup),      GAME_OTHERS+"CastlingOptionsPopup"},
            {typeof(EnPassantOptionsPopup),     GAME_OTHERS+"EnPassantOptionsPopup"},
            
            {typeof(PGNListPopup),              PGN_PATH+"PGNListPopup"},
            {typeof(PGNLinkPrefab),             PGN_PATH+"PGNLinkPrefab"},
            {typeof(AnnotationPopup),           PGN_PATH+"AnnotationPopup"},
            {typeof(PGNAddTextPopup),           PGN_PATH+"PGNAddTextPopup"},

            {typeof(PuzzleCreator),             GAME_PUZZLE_PATH+"PuzzleCreator"},
            {typeof(SnapScroller),              GAME_PUZZLE_PATH+"SnapScroller"},
            {typeof(PuzzleSolver),              GAME_PUZZLE_PATH+"PuzzleSolver"},
            {typeof(PuzzleVariationPanel),      GAME_PUZZLE_PATH+"PuzzleVariationPanel"},
            {typeof(ParticipantsButton),        GAME_PUZZLE_PATH+"ParticipantsButton"},
            
            //Common
            {typeof(PuzzleParticipantsSelectionPopup),  POPUPS_PATH+"PuzzleParticipantsSelectionPopup"},
            {typeof(PuzzleParticipantsPopup),           POPUPS_PATH+"PuzzleParticipantsPopup"},
            {typeof(PuzzleRatingDetailsPopup),          POPUPS_PATH+"PuzzleRatingDetailsPopup"},
            {typeof(ScoreCalculationDetailsPopup),      POPUPS_PATH+"ScoreCalculationDetailsPopup"},
            {typeof(PuzzlePopup),                       POPUPS_PATH+"PuzzlePopup"},
            {typeof(PuzzleScrollPanel),                 COMMON_PATH+"PuzzleScrollPanel"},
            {typeof(PuzzleLinkPrefab),                  COMMON_PATH+"PuzzleLinkPrefab"},
            {typeof(BasePopupPrefab),                   POPUPS_PATH+"BasePopupPrefab"},
            {typeof(AppUpdatePopup),                    POPUPS_PATH+"AppUpdatePopup"},
            {typeof(PawnPromotionPopup),                POPUPS_PATH+"PawnPromotionPopup"},
            {typeof(MenuPopUp),                         POPUPS_PATH+"MenuPopUp"},
            {typeof(MyAcademyListPopup),                POPUPS_PATH+"MyAcademyListPopup"},
            {typeof(WarZonePopup),                      POPUPS_PATH+"WarZonePopup"},
            {typeof(MyWarsPopup),                       POPUPS_PATH+"MyWarsPopup"},
            {typeof(ShiningTrophy),                     COMMON_PATH+"ShiningTrophy"},
            {typeof(WarsScrollPanel),                   COMMON_PATH+"WarsScrollPanel"},
            {typeof(UsersScrollPanel),                  COMMON_PATH+"UsersScrollPanel"},
            {typeof(GroupSelectionRow),                 COMMON_PATH+"GroupSelectionRow"},
            
            {typeof(CreateWarPopUp),                    CREATE_WAR_PREFABS+"CreateWarPopUp"},
            {typeof(WarTimeSelectionPrefab),            CREATE_WAR_PREFABS+"WarTimeSelectionPrefab"},
            {typeof(OpponentsSelectionPopup),           CREATE_WAR_PREFABS+"OpponentsSelectionPopup"},
            {typeof(OpponentsSelectionRow),             CREATE_WAR_PREFABS+"OpponentsSelectionRow"},
            {typeof(OpponentsSelectionPanel),           CREATE_WAR_PREFABS+"OpponentsSelectionPanel"},
            {typeof(TeamSelectionPanel),                CREATE_WAR_PREFABS+"TeamSelectionPanel"},
            {typeof(TeamOpponentSelectionPanel),        CREATE_WAR_PREFABS+"TeamOpponentSelectionPanel"},
            {typeof(TimeSelectionPanel),                CREATE_WAR_PREFABS+"TimeSelectionPanel"},
            {typeof(OpponentsSearchPopup),              CREATE_WAR_PREFABS+"OpponentsSearchPopup"},
            
           
            {typeof(RangeSelectionPopup),                POPUPS_PATH+"RangeSelectionPopup"},
            {typeof(PlayerViewNonGame),                  COMMON_PATH+"PlayerViewNonGame"},
            {typeof(GameLinkPrefab),                     COMMON_PATH+"GameLinkPrefab"},
            {typeof(AcademyGlobalSwitch),                COMMON_PATH+"AcademyGlobalSwitch"},
            {typeof(Settings),                          COMMON_PATH+"SettingsPrefab"},
            {typeof(OnOffSwitch),                       COMMON_PATH+"onoff_switch"},
            {typeof(InputPopup),                POPUPS_PATH+"InputPopup"},
            {typeof(InformationPopup),          POPUPS_PATH+"InformationPopup"},
            {typeof(ConfirmationPopup),         POPUPS_PATH+"ConfirmationPopup"},
            {typeof(UpdatePasswordPopup),       POPUPS_PATH+"UpdatePasswordPopup"},
            {typeof(ToLobbyConfirmationPopup),  POPUPS_PATH+"ToLobbyConfirmationPopup"},
            {typeof(UserListPopup),             POPUPS_PATH+"UserListPopup"},
            {typeof(UserLinkPrefab),            COMMON_PATH+"UserLinkPrefab"},
            {typeof(FetchUserDetailsPopup),     POPUPS_PATH + "FetchUserDetailsPopup"},

            {typeof(StatisticsTable),           STATISTICS_PREFABS+"StatisticsTable"},
            {typeof(ProgressViewPopup),         STATISTICS_PREFABS+"ProgressViewPopup"},
            {typeof(ChartsScrollPanel),         STATISTICS_PREFABS+"ChartsScrollPanel"},
            {typeof(AddProgressPopup),          STATISTICS_PREFABS+"AddProgressPopup"},
            {typeof(LeaderboardPopup),          POPUPS_PATH+"LeaderboardPopup"},

            {typeof(ImageCropper),              COMMON_PATH+"ImageCropper"},
            {typeof(WishingVideoPopup),         POPUPS_PATH+"WishingVideoPopup"},
            {typeof(SupportPopup),              POPUPS_PATH+"SupportPopup"},
            {typeof(FenUploadPopup),            POPUPS_PATH+"FenUploadPopup"},
            {typeof(RatingPopup),               POPUPS_PATH+"RatingPopup"},
            {typeof(UploadGamesMenuPopup),      POPUPS_PATH+"UploadGamesMenuPopup"},

            {typeof(BarChart),                  CHARTS_PREFABS+"BarChart"},
            {typeof(LineChart),                 CHARTS_PREFABS+"LineChart"},
            {typeof(TimeSelectionPopup),        POPUPS_PATH+"TimeSelectionPopup"},
            
            {typeof(CallApp),                   COMMON_PATH+"VideoCallApp"},
            {typeof(VideoCallLayer),            COMMON_PATH+"VideoCallLayer"},
            {typeof(CustomVideoPlayer),         COMMON_PATH+"CustomVideoPlayer"},

            //AcademyCommon

            {typeof(ListSelectionPopup),             POPUPS_PATH+"ListSelectionPopup"},
            {typeof(OpponentsPuzzleMovePopup),       POPUPS_PATH+"OpponentsPuzzleMovePopup"},
            {typeof(MarksCardPopup),                 POPUPS_PATH+"MarksCardPopup"},

            //Login
            {typeof(LoginView),                 LOGIN_PATH+"LoginView"},
            {typeof(RegistrationView),          LOGIN_PATH+"RegistrationView"},
            {typeof(ForgotPasswordView),        LOGIN_PATH+"ForgotPasswordView"},

            //Course
            {typeof(CourseFile),                COURSE_PATH+"CourseFile"},
            {typeof(CourseFolder),              COURSE_PATH+"CourseFolder"},
            {typeof(CourseListPopup),           COURSE_PATH+"CourseListPopup"},
            {typeof(MoveCourseListNodePopup),   COURSE_PATH+"MoveCourseListNodePopup"},
            
            //Course
            {typeof(NewFileMenuPopup),                  COURSE_PATH+"NewFileMenuPopup"},
            {typeof(CourseQuestionTypePopup),           COURSE_PATH+"CourseQuestionTypePopup"},
            {typeof(CourseFolderSettingsPanel),         COURSE_PATH+"CourseFolderSettingsPanel"},
            {typeof(CourseAssignPopup),                 COURSE_PATH+"CourseAssignPopup"},

            {typeof(NotationAnswerHolder),              COURSE_QUESTION_CREATION_WINDOW+"NotationAnswerHolder"},
            {typeof(NotationButtonHolder),              COURSE_QUESTION_CREATION_WINDOW+"NotationButtonHolder"},
            
            {typeof(CourseQuestionCreationWindow),      COURSE_QUESTION_CREATION_WINDOW+"CourseQuestionCreationWindow"},
            {typeof(TheoryQuestionWindow),              COURSE_QUESTION_CREATION_WINDOW+"TheoryQuestionWindow"},
            {typeof(VideoQuestionWindow),               COURSE_QUESTION_CREATION_WINDOW+"VideoQuestionWindow"},
            {typeof(YesNoQuestionWindow),               COURSE_QUESTION_CREATION_WINDOW+"YesNoQuestionWindow"},
            {typeof(MultipleChoiceQuestionWindow),      COURSE_QUESTION_CREATION_WINDOW+"MultipleChoiceQuestionWindow"},
            {typeof(WriteBoardNotationWindow),          COURSE_QUESTION_CREATION_WINDOW+"WriteBoardNotationWindow"},
            {typeof(MarkOnTheBoardWindow),              COURSE_QUESTION_CREATION_WINDOW+"MarkOnTheBoardWindow"},
            {typeof(PuzzleQuestionWindow),              COURSE_QUESTION_CREATION_WINDOW+"PuzzleQuestionWindow"},
            {typeof(IdentifyChessmenWindow),            COURSE_QUESTION_CREATION_WINDOW+"IdentifyChessmenWindow"},
            {typeof(RelativeValueQuestionWindow),       COURSE_QUESTION_CREATION_WINDOW+"RelativeValueQuestionWindow"},

            {typeof(TheoryAnswerWindow),                COURSE_ANSWER_WINDOW+"TheoryAnswerWindow"},
            {typeof(VideoAnswerWindow),                 COURSE_ANSWER_WINDOW+"VideoAnswerWindow"},
            {typeof(YesNoAnswerWindow),                 COURSE_ANSWER_WINDOW+"YesNoAnswerWindow"},
            {typeof(MultipleChoiceAnswerWindow),        COURSE_ANSWER_WINDOW+"MultipleChoiceAnswerWindow"},
            {typeof(WriteBoardNotationAnswerWindow),    COURSE_ANSWER_WINDOW+"WriteBoardNotationAnswerWindow"},
            {typeof(MarkOnTheBoardAnswerWindow),        COURSE_ANSWER_WINDOW+"MarkOnTheBoardAnswerWindow"},
            {typeof(IdentifyChessmenAnswerWindow),      COURSE_ANSWER_WINDOW+"IdentifyChessmenAnswerWindow"},
            {typeof(PuzzleAnswerWindow),                COURSE_ANSWER_WINDOW+"PuzzleAnswerWindow"},
            {typeof(RelativeValueAnswerWindow),         COURSE_ANSWER_WINDOW+"RelativeValueAnswerWindow"},

            {typeof(HomeWorkPopup),                     COURSE_ANSWER_WINDOW+"HomeWorkPopup"},

            

            {typeof(CourseDashboardPopup),              COURSE_DASHBOARD+"CourseDashboardPopup"},
            

            {typeof(CoachingListPopup),                      PREFABS_PATH+"Coaching/"+"CoachingListPopup"},
            {typeof(CreateCoachingPopup),                    PREFABS_PATH+"Coaching/"+"CreateCoachingPopup"},
            {typeof(CoachingViewPopup),                      PREFABS_PATH+"Coaching/"+"CoachingViewPopup"},
            {typeof(CourseCertificatePopup),                    PREFABS_PATH+"Coaching/"+"CourseCertificatePopup"},
           

            //Chat
            {typeof(ChatHeaderGroups),          CHATS_PATH+"ChatHeaderGroups"},
            {typeof(ChatHeaderSingleChat),      CHATS_PATH+"ChatHeaderSingleChat"},
            {typeof(ChatHeaderGroupInfo),       CHATS_PATH+"ChatHeaderGroupInfo"},
            {typeof(ChatGroupRow),              CHATS_PATH+"ChatGroupRow"},
            {typeof(ChatGroupListWindow),       CHATS_PATH+"ChatGroupListWindow"},
            {typeof(SingleChatListWindow),      CHATS_PATH+"SingleChatListWindow"}, 
            {typeof(ChatGroupInfoView),         CHATS_PATH+"ChatGroupInfoView"},
            {typeof(ChatMenuPopup),             CHATS_PATH+"ChatMenuPopup"}, 
            {typeof(ChatUserMenuPopup),         CHATS_PATH+"ChatUserMenuPopup"}, 
            {typeof(CreateGroupPopup),          CHATS_PATH+"CreateGroupPopup"},
            {typeof(AddParticipantsPopup),      CHATS_PATH+"AddParticipantsPopup"},

            //Lobby
            {typeof(LobbyBottomButtons),        LOBBY_PATH+"LobbyBottomButtons"},
            {typeof(MenuBar),                   LOBBY_PATH+"menu_icon"},
            {typeof(CloseButtons),              LOBBY_PATH+"CloseButtons"},
            {typeof(SettingsIcon),              LOBBY_PATH+"settings_icon"},
            {typeof(InfoIcon),                  LOBBY_PATH+"InfoIcon"},
            {typeof(PlayerButtons),             LOBBY_PATH+"Player_buttons"},
            {typeof(ThoughtPannel),             LOBBY_PATH+"thought_pannel"},
            {typeof(LogoAndName),               LOBBY_PATH+"LogoAndName"},
            
            //Tournament
            {typeof(PairingPopup),                  TOURNAMENT_PATH+"PairingPopup"},
            {typeof(TournamentPairing),             TOURNAMENT_PATH+"TournamentPairing"},
            {typeof(TournamentInfoView),            TOURNAMENT_PATH+"TournamentInfoView"},
            {typeof(TournamentItemView),            TOURNAMENT_PATH+"TournamentItemView"},
            {typeof(TournamentListPopup),           TOURNAMENT_PATH+"TournamentListPopup"},
            {typeof(TournamentBottomBar),           TOURNAMENT_PATH+"TournamentBottomBar"},
            {typeof(TournamentRulesPopup),          TOURNAMENT_PATH+"TournamentRulesPopup"},
            {typeof(TournamentLeaderboard),         TOURNAMENT_PATH+"TournamentLeaderboard"},
            {typeof(TournamentResultPopup),         TOURNAMENT_PATH+"TournamentResultPopup"},
            {typeof(TournamentGameInfoView),        TOURNAMENT_PATH+"TournamentGameInfoView"},
            {typeof(TournamentPrizeInfoView),       TOURNAMENT_PATH+"TournamentPrizeInfoView"},
            {typeof(TournamentWinnersDisplay),      TOURNAMENT_PATH+"TournamentWinnersDisplay"},
            {typeof(TournamentCertificatePopup),    TOURNAMENT_PATH+"TournamentCertificatePopup"},
            {typeof(TimeslotChangeRequestPopup),    TOURNAMENT_PATH+"TimeslotChangeRequestPopup"},
            {typeof(TimeslotChangeResponsePopup),   TOURNAMENT_PATH+"TimeslotChangeResponsePopup"},
            {typeof(RequestedTimeSlotDisplayPopup), TOURNAMENT_PATH+"RequestedTimeSlotDisplayPopup"},
            {typeof(TournamentWatchAllPlayersPopup), TOURNAMENT_PATH+"TournamentWatchAllPlayersPopup"},
            {typeof(CreateTournamentPopup),     TOURNAMENT_PATH+"CreateTournamentPopup"},
            {typeof(CategoriesPopup),           TOURNAMENT_PATH+"CategoriesPopup"},
            {typeof(SwissKnockoutRoundRobinPrefab), TOURNAMENT_PATH+"SwissKnockoutRoundRobinPrefab"},
            {typeof(RatingRange),               TOURNAMENT_PATH+"RatingRange"},
            //Profile

            {typeof(ProfileViewPopUp),          PROFILE_PREFABS+"ProfileViewPopUp"},
            {typeof(Polygon),                   PROFILE_PREFABS+"Polygon"},
            {typeof(GlobalOrAcademyPanel),      PROFILE_PREFABS+"GlobalOrAcademyPanel"},
            {typeof(UserSubscriptionInfo),      PROFILE_PREFABS+"UserSubscriptionInfo"},
            {typeof(PlayerProfilePopup),        PROFILE_PREFABS+"PlayerProfilePopup"},
            {typeof(UploadImagePopUp),          PROFILE_PREFABS+"UploadImagePopUpNew"},
            {typeof(DateSelectionPanel),        PROFILE_PREFABS+"DateSelectionPanel"},
        };
        // Both caches start empty and are filled on demand by the lookup methods.
        loadedPrefabs = new Dictionary<Type, UnityEngine.Object>();
        singletonPrefabs = new Dictionary<Type, MonoBehaviour>();
    }
    /// <summary>
    /// Built when the class is first used; every caller shares this one instance and its caches.
    /// </summary>
    static readonly PrefabHandler instance = new PrefabHandler();

    public static PrefabHandler Instance
    {
        get
        {
            return instance;
        }
    }
    /// <summary>
    /// Folders nest by prefix, and each ends with a slash so a file name can be appended directly;
    /// for example, POPUPS_PATH is "Prefabs/Common/Popups/".
    /// </summary>
    private const string PREFABS_PATH = "Prefabs/";
    private const string GAME_PATH = PREFABS_PATH + "Game/";
        private const string BOARD_PATH = GAME_PATH + "Board/";
        private const string GAME_PUZZLE_PATH = GAME_PATH + "Puzzle/";
        private const string PGN_PATH = GAME_PATH + "PGN/";
        private const string GAME_END_POPUPS_PATH = GAME_PATH + "GameEndPopups/";
        private const string GAME_OTHERS = GAME_PATH + "Others/";
    private const string COMMON_PATH = PREFABS_PATH + "Common/";
        private const string POPUPS_PATH = COMMON_PATH + "Popups/";
        private const string CREATE_WAR_PREFABS = COMMON_PATH + "CreateWarPrefabs/";
        private const string PROFILE_PREFABS = COMMON_PATH + "Profile/";
        private const string STATISTICS_PREFABS = COMMON_PATH + "Statistics/";
        private const string CHARTS_PREFABS = COMMON_PATH + "Charts/";
    private const string LOBBY_PATH = PREFABS_PATH + "Lobby/";
    private const string LOGIN_PATH = PREFABS_PATH + "Login/";
    private const string CHATS_PATH = PREFABS_PATH + "Chats/";
    private const string TOURNAMENT_PATH = PREFABS_PATH + "Tournament/";
    /// <summary>
    /// Equal to PREFABS_PATH + "Coaching/", which the Coaching entries in the table spell out
    /// inline.
    /// </summary>
    private const string COACHING_PATH = PREFABS_PATH + "Coaching/";
    private const string COURSE_PATH = PREFABS_PATH + "Course/";
        /// <summary>
        /// Course subfolders; for example, COURSE_ANSWER_WINDOW is "Prefabs/Course/Answers/".
        /// </summary>
        private const string COURSE_QUESTION_CREATION_WINDOW = COURSE_PATH + "QuestionCreator/";
        private const string COURSE_ANSWER_WINDOW = COURSE_PATH + "Answers/";
        private const string COURSE_DASHBOARD = COURSE_PATH + "Dashboard/";
        


    /// <summary>
    /// Loaded prefab assets keyed by component type. An entry may hold null when Resources.Load
    /// found nothing at the path, and such an entry is tried again on the next request because the
    /// checks treat it as false.
    /// </summary>
    readonly Dictionary<Type, UnityEngine.Object> loadedPrefabs;
    /// <summary>
    /// One instance per type, filled only by getSingleTonPrefabs. Entries stay after their objects
    /// are destroyed, and Unity's null comparison then reports them as absent.
    /// </summary>
    readonly Dictionary<Type, MonoBehaviour> singletonPrefabs;
    /// <summary>
    /// Type-to-path table, set once in the constructor and only read afterwards.
    /// </summary>
    readonly Dictionary<Type, string> AVAILABLE_PREFABS;
    /// <summary>
    /// Creates count separate copies of T's prefab and returns them in creation order; a count of
    /// zero or less gives an empty list. It does not go through SetParentAndActive, so popups are
    /// not forced inactive here: when a parent is given, copies take isActive as passed.
    /// </summary>
    public List<T> getPrefabList<T>(int count, Transform parentObj = null, bool isActive = true)
        where T : MonoBehaviour
    {
        Type key = typeof(T);
        List<T> prefabList = new List<T>();
        // Checked before any loading, so an undeclared type logs an error and returns the empty
        // list without touching Resources.
        if (!AVAILABLE_PREFABS.ContainsKey(key))
        {
            Debug.LogError("Prefab " + key.Name + " is not declared in PrefabHandler.AVAILABLE_PREFABS");
            return prefabList;
        }

        // Same lazy load-and-cache step as getLoadedPrefabResource.
        UnityEngine.Object loaded = loadedPrefabs.ContainsKey(key) ? loadedPrefabs[key] : null;
        if (!loaded)
        {
            loaded = Resources.Load(AVAILABLE_PREFABS[key]);
            loadedPrefabs[key] = loaded;
        }

        // Each pass instantiates from the same cached asset, so a count of 3 gives three
        // independent GameObjects.
        for (int i = 0; i < count; i++)
        {
            // GetComponent<T> looks only at the copy's root and returns null when the root has no
            // T. That null is still added, so the list keeps one entry per copy.
            MonoBehaviour prefabScript = (UnityEngine.Object.Instantiate(loaded) as GameObject).GetComponent<T>();
            prefabList.Add((T)prefabScript);
            // Without a parent, copies stay at the scene root with the prefab's own active state.
            if (parentObj != null && prefabScript != null)
            {
                prefabScript.transform.SetParent(parentObj, false);
                prefabScript.gameObject.SetActive(isActive);
            }
        }

        return prefabList;
    }
    /// <summary>
    /// Returns the shared instance of T, creating it on first use or after the stored one has been
    /// destroyed. A reused instance is re-parented and has its active state reset only when
    /// parentObj is given; with no parent it comes back as it was left.
    /// </summary>
    public T getSingleTonPrefabs<T>(Transform parentObj = null, bool isActive = true)
       where T : MonoBehaviour
    {
        Type key = typeof(T);
        MonoBehaviour prefabScript;
        // HasInstantiatedPrefab also rejects a stored instance that has been destroyed, which
        // sends control to the else branch and replaces the entry.
        if (HasInstantiatedPrefab<T>() )
        {
            prefabScript = singletonPrefabs[key];
            SetParentAndActive(prefabScript, parentObj, isActive);
        }
        else
        {
            // The new instance is stored so later calls and IsOpen can find it; copies from
            // getNewPrefab or getPrefabList are never recorded here.
            prefabScript = getNewPrefab<T>(parentObj, isActive);
            singletonPrefabs[key] = prefabScript;
        }
        return (T)prefabScript;
    }

    /// <summary>
    /// Makes a fresh, untracked copy of T's prefab on each call, using the cached asset from
    /// getLoadedPrefabResource.
    /// </summary>
    public T getNewPrefab<T> (Transform parentObj = null, bool isActive = true)
        where T : MonoBehaviour
    {
        // The cast expects the Resources asset to be a prefab GameObject, and GetComponent<T>
        // looks only at its root object.
        MonoBehaviour prefabScript = (UnityEngine.Object.Instantiate(getLoadedPrefabResource<T>()) as GameObject).GetComponent<T>();
        SetParentAndActive(prefabScript, parentObj, isActive);
        return (T)prefabScript;
    }
    /// <summary>
    /// The != null test uses Unity's overloaded comparison, so an instance counts as missing once
    /// Unity has actually destroyed it.
    /// </summary>
    public bool HasInstantiatedPrefab<T>()
    {
        Type key = typeof(T);
        return singletonPrefabs.ContainsKey(key) && singletonPrefabs[key] != null;
    }
    /// <summary>
    /// True only for a live singleton that is a BasePopup and reports IsOpen. A non-popup
    /// singleton, or a popup made by getNewPrefab, gives false.
    /// </summary>
    public bool IsOpen<T>() where T : MonoBehaviour
    {
        Type key = typeof(T);
        return singletonPrefabs.ContainsKey(key) && singletonPrefabs[key] != null &&
            singletonPrefabs[key] is BasePopup && ((BasePopup)singletonPrefabs[key]).IsOpen;
    }

    /// <summary>
    /// Applies parent and active state only when both a parent and a component are present. A
    /// BasePopup is left inactive whatever isActive says, while any other component takes isActive.
    /// SetParent with false keeps the object's local position, rotation and scale rather than its
    /// world values.
    /// </summary>
    private void SetParentAndActive(MonoBehaviour prefabScript, Transform parentObj, bool isActive)
    {
        if (parentObj != null && prefabScript != null)
        {
            prefabScript.transform.SetParent(parentObj, false);
            if (prefabScript is BasePopup)
            {
                prefabScript.gameObject.SetActive(false);
            }
            else
            {
                prefabScript.gameObject.SetActive(isActive);
            }
            
        }
    }

    /// <summary>
    /// Returns T's prefab asset, loading it from Resources once and serving it from loadedPrefabs
    /// afterwards. Undeclared types log an error and return null.
    /// </summary>
    public UnityEngine.Object getLoadedPrefabResource<T>()
        where T : MonoBehaviour
    {
        Type key = typeof(T);
        if (!AVAILABLE_PREFABS.ContainsKey(key))
        {
            Debug.LogError("The Prefab " + key.Name + " is not declared in PrefabHandler.AVAILABLE_PREFABS");
            return null;
        }

        UnityEngine.Object loaded = loadedPrefabs.ContainsKey(key) ? loadedPrefabs[key] : null;
        // Unity objects convert to false when null or destroyed. So a missing cache entry, a null
        // from a failed load, or a destroyed asset each lead to a new Resources.Load.
        if ( !loaded)
        {
            loaded = Resources.Load(AVAILABLE_PREFABS[key]);
            loadedPrefabs[key] = loaded;
        }
        return loaded;
    }

    /// <summary>
    /// Destroys the GameObject of each stored singleton but keeps the dictionary entries. Destroy
    /// takes effect at the end of the current frame, and within that frame the old instances still
    /// count as present. After that, HasInstantiatedPrefab reports false and getSingleTonPrefabs
    /// creates new instances.
    /// </summary>
    public void ClearAllSingletons()
    {
        foreach (KeyValuePair<Type, MonoBehaviour> kvp in singletonPrefabs)
        {
            // Skips entries whose objects are already gone.
            if (kvp.Value != null)
            {
                UnityEngine.Object.Destroy(kvp.Value.gameObject);
            }
        }
    }
}
