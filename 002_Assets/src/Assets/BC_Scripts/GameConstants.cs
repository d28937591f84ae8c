/*
 * Holds shared values for a chess app: scene ids, screen and layout positions for one-on-one and
 * team tables, piece letters, square names, the starting position text and move offsets. Constants
 * are fixed at compile time, while the static constructor fills the readonly tables and the screen
 * bounds once, before the class is first used. Some fields are derived from others inside that
 * constructor, so the order of its assignments matters.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameConstants : object
{
	public const int APP_NUMBER = 1;

	public const short SCENE_0 = 0;

	public const short SPLASH_SCENE = 1;

	public const short LOGIN_SCENE = 2;

	public const short LOBBY_SCENE = 3;

	public const short CHAT_SCENE = 4;

	public const short GAME_TABLE_SCENE = 5;

	public const short TOURNAMENT_LOBBY_SCENE = 6;

	/// <summary>
	/// These screen fields are plain public statics, not readonly. The static constructor seeds
	/// them from a 720 by 1280 canvas, but changing the width or height later does not recompute
	/// the four END values.
	/// </summary>
	public static int TOTAL_SCREEN_WIDTH;

	public static int TOTAL_SCREEN_HEIGHT;

	public static int LEFT_END;

	public static int RIGHT_END;

	public static int TOP_END;

	public static int BOTTOM_END;

	public const int PORTRAIT_TOP_BG_HEIGHT = 825;

	public const int LANDSCAPE_BOTTOM_BG_WIDTH = 720;

	public const int LANDSCAPE_TOP_BG_WIDTH = 1550;

	public const string ROOK_WHITE = "R";

	public const string KNIGHT_WHITE = "N";

	public const string BISHOP_WHITE = "B";

	public const string QUEEN_WHITE = "Q";

	public const string KING_WHITE = "K";

	public const string PAWN_WHITE = "P";

	public const string ROOK_BLACK = "r";

	public const string KNIGHT_BLACK = "n";

	public const string BISHOP_BLACK = "b";

	public const string QUEEN_BLACK = "q";

	public const string KING_BLACK = "k";

	public const string PAWN_BLACK = "p";

	/// <summary>
	/// Shares the string "b" with BISHOP_BLACK, so a lone "b" only means a colour or a piece by the
	/// context it is read in.
	/// </summary>
	public const string BLACK = "b";

	public const string WHITE = "w";

	public const string CASTLE_KING_SIDE = "0-0";

	public const string CASTLE_KING_SIDE_OH = "O-O";

	public const string CASTLE_QUEEN_SIDE = "0-0-0";

	public const string CASTLE_QUEEN_SIDE_OH = "O-O-O";

	/// <summary>
	/// Uppercase (white) keys map to positive values and lowercase (black) keys to negative ones.
	/// Summing values over the pieces on a board therefore gives white material minus black
	/// material. Kings count as 0.
	/// </summary>
	public static readonly Dictionary<string, int> PIECE_VALUE;

	public static readonly List<string> WHITE_PIECE_LIST;

	public static readonly List<string> BLACK_PIECE_LIST;

	public static readonly Vector2 SQUARE_START;

	public const int TOTAL_SQUARES = 64;

	public static readonly string[] ROW_NAMES;

	public static readonly string[] COLUMN_NAMES;

	public static readonly int TOTAL_ROWS;

	public static readonly int TOTAL_COLUMNS;

	/// <summary>
	/// Zero-based indexes into COLUMN_NAMES, so 6 is the g file and 2 is the c file.
	/// </summary>
	public const int KING_SIDE_CASTLE_COL_INDEX = 6;

	public const int QUEEN_SIDE_CASTLE_COL_INDEX = 2;

	/// <summary>
	/// Row numbers are one-based, matching the text in ROW_NAMES: white's home row is 1, and
	/// BLACK_ROW ends up as 8.
	/// </summary>
	public const int WHITE_ROW = 1;

	public static readonly int BLACK_ROW;

	public const int MAX_PLAYERS_IN_A_TEAM = 4;

	public const string NO_EN_PASSANT = "No En Passant";

	/// <summary>
	/// Holds nine space-separated fields that match the _INDEX constants below. Index 0 is the
	/// piece layout, 1 is "w", 2 is "KQkq", 3 is "-", 4 is "0" and 5 is "1". Indexes 6 to 8 are "-"
	/// placeholders for move notation, value and annotation.
	/// </summary>
	public const string INITIAL_BOARD = "rnbqkbnr/pppppppp/8/8/8/8/PPPPPPPP/RNBQKBNR w KQkq - 0 1 - - -";

	public const int BOARD_SETUP_INDEX = 0;

	public const int MOVE_COLOR_INDEX = 1;

	public const int CASTLING_INDEX = 2;

	public const int EN_PASSANT_INDEX = 3;

	public const int HALF_MOVE_INDEX = 4;

	public const int MOVE_COUNT_INDEX = 5;

	public const int MOVE_NOTATION_INDEX = 6;

	public const int MOVE_VALUE_INDEX = 7;

	public const int MOVE_ANNOTATION_INDEX = 8;

	public const int TOTAL_POSSIBLE_KNIGHT_SQUARES = 8;

	public static readonly int[,] POSSIBLE_KNIGHT_SQUARES;

	public const int TOTAL_POSSIBLE_KING_SQUARES = 8;

	public static readonly int[,] POSSIBLE_KING_SQUARES;

	public const int TEAM_GAME_TIMER_TOP_Y = 362;

	public const int TEAM_GAME_TIMER_BOTTOM_Y = -355;

	public const int TEAM_GAME_CAPTURED_PIECES_TOP_X = -300;

	public const int TEAM_GAME_CAPTURED_PIECES_TOP_Y = 362;

	public const int TEAM_GAME_CAPTURED_PIECES_BOTTOM_X = -300;

	public const int TEAM_GAME_CAPTURED_PIECES_BOTTOM_Y = -355;

	public const int TEAM_GAME_BOARD_PORTRAIT_Y = 410;

	public const int TEAM_GAME_MOVE_NOTATION_Y = 825;

	public const int TEAM_GAME_PLAYER_VIEW_TOP = 48;

	public const int TEAM_GAME_PLAYER_VIEW_BOTTOM = 765;

	public const int TEAM_GAME_BOARD_LANDSCAPE_Y = 90;

	public const int TEAM_GAME_PLAYER_VIEW_TOP_LANDSCAPE = 580;

	public const int TEAM_GAME_PLAYER_VIEW_BOTTOM_LANDSCAPE = -420;

	public const int MOVE_NOTATION_Y_LANDSCAPE = -530;

	public const int ONE_ON_ONE_TIMER_TOP_Y = 385;

	public const int ONE_ON_ONE_TIMER_BOTTOM_Y = -380;

	public const int ONE_ON_ONE_CAPTURED_PIECES_TOP_X = -300;

	public const int ONE_ON_ONE_CAPTURED_PIECES_TOP_Y = 385;

	public const int ONE_ON_ONE_CAPTURED_PIECES_BOTTOM_X = -300;

	public const int ONE_ON_ONE_CAPTURED_PIECES_BOTTOM_Y = -380;

	public const int ONE_ON_ONE_GAME_BOARD_Y = 100;

	public const int ONE_ON_ONE_MOVE_NOTATION_Y = -400;

	public const int ONE_ON_ONE_PLAYER_VIEW_TOP = 485;

	public const int ONE_ON_ONE_PLAYER_VIEW_BOTTOM = -280;

	public const int ONE_ON_ONE_PLAYER_VIEW_TOP_LANDSCAPE = 588;

	public const int ONE_ON_ONE_PLAYER_VIEW_BOTTOM_LANDSCAPE = -413;

	public const int COACHING_BOARD_LANDSCAPE_Y = 50;

	public const int SINGLE_PLAYER_XPOS = 150;

	public const int SINGLE_PLAYER_XPOS_LANDSCAPE = 250;

	public const int RANDOM_TEAM_ID = -100;

	public const int RANDOM_SINGLE_ID = -101;

	public const int MY_GROUP_ID = 0;

	static GameConstants()
	{
		TOTAL_SCREEN_WIDTH = 720;
		TOTAL_SCREEN_HEIGHT = 1280;
		// The unary minus applies before the division, so -720 / 2 gives -360. The bounds come out
		// as -360 and 360 horizontally and 640 and -640 vertically.
		LEFT_END = -TOTAL_SCREEN_WIDTH / 2;
		RIGHT_END = TOTAL_SCREEN_WIDTH / 2;
		TOP_END = TOTAL_SCREEN_HEIGHT / 2;
		BOTTOM_END = -TOTAL_SCREEN_HEIGHT / 2;
		Dictionary<string, int> dictionary = new Dictionary<string, int>();
		// Add throws on a repeated key, so a duplicated letter here would make the static
		// constructor fail.
		dictionary.Add("K", 0);

		dictionary.Add("k", 0);
		dictionary.Add("P", 1);
		dictionary.Add("p", -1);
		dictionary.Add("N", 3);
		dictionary.Add("n", -3);
		dictionary.Add("B", 3);
		dictionary.Add("b", -3);
		dictionary.Add("R", 5);
		dictionary.Add("r", -5);
		dictionary.Add("Q", 9);
		dictionary.Add("q", -9);
		PIECE_VALUE = dictionary;
		// Holds the back rank from the a file to the h file, then eight pawns, for 16 entries;
		// BLACK_PIECE_LIST mirrors it in lowercase.
		WHITE_PIECE_LIST = new List<string>
		{
			"R",
			"N",
			"B",
			"Q",
			"K",
			"B",
			"N",
			"R",
			"P",
			"P",
			"P",
			"P",
			"P",
			"P",
			"P",
			"P"
		};
		BLACK_PIECE_LIST = new List<string>
		{
			"r",
			"n",
			"b",
			"q",
			"k",
			"b",
			"n",
			"r",
			"p",
			"p",
			"p",
			"p",
			"p",
			"p",
			"p",
			"p"
		};
		SQUARE_START = new Vector2(269.5f, 269.5f);
		ROW_NAMES = new string[]
		{
			"1",
			"2",
			"3",
			"4",
			"5",
			"6",
			"7",
			"8"
		};
		COLUMN_NAMES = new string[]
		{
			"a",
			"b",
			"c",
			"d",
			"e",
			"f",
			"g",
			"h"
		};
		// Must follow the ROW_NAMES and COLUMN_NAMES assignments, and BLACK_ROW must follow
		// TOTAL_ROWS. If they were moved earlier, they would read null or 0.
		TOTAL_ROWS = GameConstants.ROW_NAMES.Length;
		TOTAL_COLUMNS = GameConstants.COLUMN_NAMES.Length;
		BLACK_ROW = GameConstants.TOTAL_ROWS;
		// Holds eight offset pairs, each mixing a step of 2 on one axis with a step of 1 on the
		// other, in every sign combination.
		POSSIBLE_KNIGHT_SQUARES = new int[,]
		{
			{
				2,
				1
			},
			{
				2,
				-1
			},
			{
				1,
				2
			},
			{
				1,
				-2
			},
			{
				-2,
				1
			},
			{
				-2,
				-1
			},
			{
				-1,
				2
			},
			{
				-1,
				-2
			}
		};
		// Holds the eight neighbouring offsets, walked once around the ring of squares.
		POSSIBLE_KING_SQUARES = new int[,]
		{
			{
				1,
				1
			},
			{
				1,
				0
			},
			{
				1,
				-1
			},
			{
				0,
				-1
			},
			{
				-1,
				-1
			},
			{
				-1,
				0
			},
			{
				-1,
				1
			},
			{
				0,
				1
			}
		};
	}
}
