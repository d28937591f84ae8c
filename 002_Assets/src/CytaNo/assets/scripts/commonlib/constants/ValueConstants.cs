/*
 * Gathers fixed values shared across the app: time units in seconds and milliseconds, numeric ids,
 * piece and color names, menu orders, canned chat lines, split delimiters, storage path prefixes,
 * UI colors, dashboard layout sizes and two enums. Literal numbers and strings are const and get
 * inlined where they are used. Lists, arrays and Colors are static readonly, created once when the
 * class is first touched. UserMessageConstants builds some of its messages from the password
 * values and the support address defined here.
 */
using System.Collections.Generic;
using UnityEngine;
using Messages;

class ValueConstants
{
	/// <summary>
	/// Names without MILLI are seconds and names with MILLI are milliseconds. For example,
	/// ONE_DAY_MILLI = 86400 × 1000 = 86,400,000.
	/// </summary>
	public const long ONE_SEC_MILLI = 1000L;
	public const long ONE_MIN = 60L;
	public const long ONE_HOUR = 3600L;
	public const long ONE_DAY = 86400L;
	public const long ONE_MIN_MILLI = ONE_MIN * ONE_SEC_MILLI;
	public const long ONE_HOUR_MILLI = ONE_HOUR * ONE_SEC_MILLI;
	public const long ONE_DAY_MILLI = ONE_DAY * ONE_SEC_MILLI;
	/// <summary>
	/// An int copy of ONE_MIN, equal to 60 seconds.
	/// </summary>
	public const int MINUTE_IN_SECS = (int)ONE_MIN;

	public const int EVTEFEN_ORGANISER_ID = 0;
	public const int GLOBAL_INSTITUTION_ID = 0;
	public const int EVTEFEN_INSTITUTION_ID = 1;
	public const int NCA_INSTITUTION_ID = 2;
	public const int CYSAFEN_INSTITUTION_ID = 26;
	public const int EVTEFEN_COACHING_ID = 35;

	/// <summary>
	/// A plain move-count limit of 7.
	/// </summary>
	public const int MAX_MOVES_FOR_PUZZLE_CONSIDERATION = 7;

	public const string ROOK_NAME = "Rook";
	public const string KNIGHT_NAME = "Knight";
	public const string BISHOP_NAME = "Bishop";
	public const string QUEEN_NAME = "Queen";
	public const string KING_NAME = "King";
	public const string PAWN_NAME = "Pawn";

	public const string WHITE_TEXT = "White";
	public const string BLACK_TEXT = "Black";
	public const string WHITE_COLOR = "w";
	
	/// <summary>
	/// STANDARD_GAME and CHESS_960 are declared further down, but they are consts, so this list
	/// already holds their values when it is built.
	/// </summary>
	public static readonly List<string> GAME_VARIATIONS_LIST = new List<string>() { STANDARD_GAME, CHESS_960 };

	/// <summary>
	/// Zero-based: index 0 is "Jan" and index 11 is "Dec".
	/// </summary>
	public static readonly List<string> MONTH_LIST = new List<string>() { "Jan", "Feb", "Mar", "Apr", "May", "Jun", "Jul", "Aug", "Sep", "Oct", "Nov", "Dec" };
	
	/// <summary>
	/// The item order in each menu list is the order given here; the game menu keeps only Settings,
	/// Support and Logout.
	/// </summary>
	public static readonly List<MessageDataConstants.MenuList> LOBBY_MENU_LIST = new List<MessageDataConstants.MenuList> {
		MessageDataConstants.MenuList.Profile, MessageDataConstants.MenuList.Academies, MessageDataConstants.MenuList.Members, MessageDataConstants.MenuList.Settings,
		MessageDataConstants.MenuList.RateUs, MessageDataConstants.MenuList.Support, MessageDataConstants.MenuList.Logout
	};
	public static readonly List<MessageDataConstants.MenuList> TOURNAMENT_LOBBY_MENU_LIST = new List<MessageDataConstants.MenuList> {
		MessageDataConstants.MenuList.MyWars, MessageDataConstants.MenuList.Leaderboard, MessageDataConstants.MenuList.Friends, MessageDataConstants.MenuList.Settings,
		 MessageDataConstants.MenuList.Support, MessageDataConstants.MenuList.Logout
	};
	public static readonly List<MessageDataConstants.MenuList> GAME_MENU_LIST = new List<MessageDataConstants.MenuList> {
		MessageDataConstants.MenuList.Settings,
		MessageDataConstants.MenuList.Support, MessageDataConstants.MenuList.Logout
	};

	/// <summary>
	/// Two lines contain REPLACE_0 and need a value substituted before display; the others are used
	/// as is.
	/// </summary>
	public static readonly List<string> PREDEFINED_CHAT_LIST = new List<string>() {
		"I Love Chess Era", "Blunder!!", UserMessageConstants.REPLACE_0 + " will crush you", UserMessageConstants.REPLACE_0 + " made a mistake",
		"You made a mistake", "Oops!! Gone Game.", "Well played!", "Better luck next time!"
	};

	public const string THREE_DOTS = "..." ;
	public const string PASSWORD_SPECIAL_CHARACTERS = " @ $ ! % * ? & # - + . < > [ ] { } ( ) ~ ^_ = ; : ,";

	public const int MINIMUM_PASSWORD_LENGTH = 6;

	/// <summary>
	/// String.Split takes a string[] for multi-character or brace separators and a char[] for
	/// single characters, so both kinds are kept ready here.
	/// </summary>
	public static readonly string[] BRACE_SPLIT_OPTION = new string[] { "{", "}" };
	public static readonly char[] SPACE_SPLIT_OPTION = new char[] { ' ' };
	public static readonly char[] COMMA_SPLIT_OPTION = new char[] { ',' };
	public const string UNLIMITED = "Unlimited";
	public const string YOU_TEXT = "You";
	public const int DEFAULT_RATING_RANGE = 200;
	public static string COUNTRY_INDIA = "IN";
    public const string STANDARD_GAME = "Standard";
    public const string CHESS_960 = "Chess 960";
    public const string EXIT_APP = "Exit Chess Era";
    public const string GAME_TO_LOBBY = "Back to Lobby";
    public const string END_COACHING_SESSION = "End Session";
    public const string START_DISCUSSION = "Start Discussion";
    public const string END_DISCUSSION = "End Discussion";
    public const string MY_WARS = "My Wars";
    public const string PREVIOUS_ROUNDS = "Previous Rounds";
    public const string LEADERBOARD = "Leaderboard";
	public const string TOURNAMENT_LIST = "Tournaments";
	public const string FRIENDS = "Friends";
	public const string WATCH_ALL = "Watch All";
	public const string NOTATION = "Notation";
	public const string SQUARE = "Square";
	public const string HH_MM_TT = "hh:mm tt";
	public const string SUPPORT_EMAIL = "support@helpdesk.example";
    /// <summary>
    /// The path prefixes all end with a slash, so a file name can be appended directly.
    /// </summary>
    public const char PATH_SEPERATOR = '/';
	public const string ACADEMY_LOGO_PATH = "AcademyLogo/";
	private const string PROFILE_PICS_PATH = "ProfilePics/";
	public const string UPLOADED_PROFILE_PICS_PATH = "ProfilePics/Uploaded/";
	public const string VALIDATED_PROFILE_PICS_PATH = "ProfilePics/Validated/";
	public const string GROUP_IMAGES_PATH = "GroupImages/";
	public const string AVATAR_IMAGES_PATH = "Avatars/";
	public const string ORGANISER_PATH = "Organisers/";
	public const string COACHES_PATH = "Coaches/";
	public const string FB_IMAGES_PATH = "";
    public const int MAX_COMPUTER_LEVEL = 10;
    public const int YEAR_DISPLAY_DIFFERENCE = 360;
    /// <summary>
    /// Holds 64 characters: digits, uppercase letters, lowercase letters, then # and $.
    /// </summary>
    public const string FOLDER_PATH_VALUES = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz#$";
    public const string GREEN_NAME = "Green";
    public const string BLUE_NAME = "Blue";
    public const string YELLOW_NAME = "Yellow";
    public const string RED_NAME = "Red";
    public const string WHITE_NAME = "White";
    public const string MAGENTA_NAME = "Magenta";
    public const int SCROLL_LOAD_BATCH_VALUE = 25;

	/// <summary>
	/// Unity Color takes red, green, blue and alpha in the range 0 to 1. Color is a struct, so it
	/// cannot be const and uses static readonly instead.
	/// </summary>
	public static readonly Color COLOR_GREEN = Color.green;
	public static readonly Color COLOR_BLUE = new Color(0f, 1f, 1f, 1f);
	public static readonly Color COLOR_YELLOW = new Color(1f, 1f, 0f, 1f);
	public static readonly Color COLOR_RED = Color.red;
	public static readonly Color COLOR_WHITE = Color.white;
	public static readonly Color COLOR_MAGENTA = new Color(1f, 0f, 1f, 1f);

	/// <summary>
	/// Dashboard sizes come in detailed and short pairs, one pair per element.
	/// </summary>
	public const int DASHBOARD_CONTENT_DETAILED_WIDTH = 580;
	public const int DASHBOARD_CONTENT_SHORT_WIDTH = 300;

	public const int DASHBOARD_CONTENT_DETAILED_HEIGHT = 350;
	public const int DASHBOARD_CONTENT_SHORT_HEIGHT = 270;

	public const int DASHBOARD_QUESTION_DETAILED_WIDTH = 450;
	public const int DASHBOARD_QUESTION_SHORT_WIDTH = 255;

	public const int DASHBOARD_VERTICAL_DETAILED_WIDTH = 480;
	public const int DASHBOARD_VERTICAL_SHORT_WIDTH = 295;

	public const int DASHBOARD_RIGHT_PANEL_GAP = 10;

	public const int DASHBOARD_QUESTION_DETAILED_BOTTOM = 190;
	public const int DASHBOARD_QUESTION_SHORT_BOTTOM = 10;

	public const int DASHBOARD_QUESTION_BOARD_LEFT_POSITION = -127;

	/// <summary>
	/// The positions for pick time, time taken and total score are given for the detailed layout
	/// here and for the short layout below.
	/// </summary>
	public const int DASHBOARD_PICK_TIME_DETAILED_Y = -110;
	public const int DASHBOARD_TIME_TAKEN_DETAILED_Y = -145;
	public const int DASHBOARD_TOTAL_SCORE_DETAILED_X = 190;

	public const int DASHBOARD_PICK_TIME_SHORT_Y = 15;
	public const int DASHBOARD_TIME_TAKEN_SHORT_Y = -20;
	public const int DASHBOARD_TOTAL_SCORE_SHORT_X = 0;

	/// <summary>
	/// Open is 1 and Close is -1, with None at 0, so the values carry a direction sign.
	/// </summary>
	public enum AnimationDirection
	{
		None = 0, Open = 1, Close = -1
	}

    /// <summary>
    /// No values are given explicitly, so None is 0 and SimpleChat is 9. Reordering or inserting
    /// members changes the number behind every later name.
    /// </summary>
    public enum LaunchLinkType
    {
        None, WarRequest, CompletedGame, RunningWar, PuzzlePosted, PuzzleDiscussionStarted, TournamentLobby, TournamentGameTable, AddedToChatGroup, SimpleChat
    }
}
