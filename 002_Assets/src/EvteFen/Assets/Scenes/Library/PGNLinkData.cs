/*
 * Parses PGN text, stored course questions and finished-game data into one in-memory game record,
 * and writes that record back out as PGN text, a rich-text move list or question objects. Header
 * tags fill the metadata properties. Movetext is first kept as a raw string, and SetupMoves turns
 * it into MovesList: a tree of three parallel lists (node tag, node value, visit state), in which
 * each subvariation is a nested tree of the same shape. GenerateMoveFenList then replaces each run
 * of move text with one node per move. The value of each such node is a nine-field string: the six
 * FEN fields, followed by the move notation, the move name and an annotation suffix. Each SetData
 * and CreatePGNLinkData overload starts with clearAll, which removes the lists from MovesList, so
 * the loaders re-add the three lists before filling them.
 */
using CommonLib;
using Messages;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;
using static Messages.MessageDataConstants;

/// <summary>
/// Class to parse and store the PGN data, and related operations. 
/// Minimum PGN data are "Event", "Site", "Date", "White", "Black", "Result" and "FEN". 
/// Optional tags recognized are "WhiteElo", "BlackElo", "WhiteID", "BlackID", "TimeControl", "WhiteResultElo", "BlackResultElo", "ResultReason", "EventID", "EventDate", "EventType", "TableNumber", "EventRounds", "EventCountry", "RoundList"
/// </summary>
public class PGNLinkData 
{
    #region Constant variables
    /// <summary>
    /// Board identifier read from the BoardID tag or from the game setup; GetPGNString writes it
    /// back only when it is above zero.
    /// </summary>
    private long boardID = 0;
    /// <summary>
    /// Positions of the three parallel lists inside MovesList and inside every nested subvariation:
    /// the node tag, the node value and the node's visit state.
    /// </summary>
    public const int TAG_INDEX = 0;
    public const int VALUE_INDEX = 1;
    public const int VISITED_INDEX = 2;

    /// <summary>
    /// Move number taken from the first movetext chunk that has a dot after its first character;
    /// zero means none has been read yet, which is what stops later chunks from overwriting it.
    /// </summary>
    private int moveStartNumber = 0;
    /// <summary>
    /// True when MovesList was built from CourseAnswers by GenerateMovesListFromCourse; SetupMoves
    /// then keeps CourseAnswers as they are instead of rebuilding them from the tree.
    /// </summary>
    private bool createdFromCourseQuestion = false;

    /// <summary>
    /// PGN header tag names. SetData matches the text between the opening bracket and the first
    /// quote against these, and GetPGNString writes them back.
    /// </summary>
    public const string EVENT = "Event";
    public const string SITE = "Site";
    public const string DATE = "Date";
    public const string ROUND = "Round";
    public const string WHITE_PLAYER_NAME = "White";
    public const string BLACK_PLAYER_NAME = "Black";
    public const string RESULT = "Result";
    public const string ANNOTATOR = "Annotator";
    public const string FEN_NAME = "FEN";
    public const string BOARD_ID = "BoardID";
    public const string VARIANT = "Variant";
    public const string CATEGORY = "Category";
    public const string WHITE_ELO = "WhiteElo";
    public const string BLACK_ELO = "BlackElo";
    public const string WHITE_PLAYER_ID = "WhiteID";
    public const string BLACK_PLAYER_ID = "BlackID";
    public const string TIME_CONTROL = "TimeControl";
    public const string WHITE_RESULT_ELO = "WhiteResultElo";
    public const string BLACK_RESULT_ELO = "BlackResultElo";
    public const string RESULT_REASON = "ResultReason";
    public const string EVENT_ID = "EventID";
    public const string EVENT_DATE = "EventDate";
    public const string EVENT_TYPE = "EventType";
    public const string TABLE_NUMBER = "TableNumber";
    public const string EVENT_ROUNDS = "EventRounds";
    public const string EVENT_COUNTRY = "EventCountry";

    //Custom Question Format
    public const string Q_TITLE = "QTitle";
    /// <summary>
    /// These tags carry course-question fields inside an ordinary PGN header and are read and
    /// written alongside the standard ones.
    /// </summary>
    public const string Q_TYPE = "QType";
    public const string Q_DIFFICULTY = "QDifficulty";
    public const string Q_ID = "QID";
    public const string INDEX = "Index";
    public const string ROTATE_BOARD = "RotateBoard";
    public const string Q_HINT = "QHint";
    public const string SELECTED_SQUARES = "SelectedSquares";
    public const string ARROWS = "Arrows";

    /// <summary>
    /// Node tags stored in the first list of a move tree: text from braces, nested lines from
    /// parentheses, and move nodes.
    /// </summary>
    public const string TAG_ANNOTATION = "Annotation";
    public const string TAG_SUBVARIATION = "SubVariation";
    public const string TAG_MOVES = "Moves";

    /// <summary>
    /// Rich-text color tags placed around moves that students have visited, when the HTML move list
    /// is built for an online coach; COLOR_END_TAG closes them.
    /// </summary>
    public const string MOVE_VISITED_COLOR = "<color=#00FF00>";
    public const string ANNOTATION_VISITED_COLOR = "<color=#00FF00>";
    public const string COLOR_END_TAG = "</color>";

    
    #endregion

    #region Properties

    /// <summary>
    /// Base time in milliseconds: the TimeControl tag is given in seconds and multiplied by 1000,
    /// and GetPGNString divides by 1000 when it writes the tag back.
    /// </summary>
    public long Duration { get; private set; } = 0;
    public long IncrementTime { get; private set; } = 0;
    public int WhiteResultRating { get; private set; } = 0;
    public int BlackResultRating { get; private set; } = 0;
    public WinType ResultReason { get; private set; } = WinType.None;
    public long EventID { get; private set; } = 0;
    public int TableNumber { get; private set; } = 0;
    public int EventRounds { get; private set; } = 0;
    public long QuestionID { get; set; } = 0;
    public int Index { get; set; } = 0;
    public bool RotateBoard { get; set; } = false;
    public BaseSelectedSquares SelectedSquares { get; set; } = null;
    public long FileID { get; set; } = 0;
    public int TotalMovesMade { get; private set; } = 0;
    public bool IsMate { get; private set; } = false;

    public string EventName { get; private set; } = "";
    public string Site { get; private set; } = "";
    public string Date { get; private set; } = "";
    /// <summary>
    /// Round numbers split on dots, so a Round tag of "3.2" gives [3, 2]; a part that fails to
    /// parse is stored as 0.
    /// </summary>
    public List<int> RoundList { get; private set; } = new List<int>();
    /// <summary>
    /// One entry per player, in team order. The White and Black tags, and their Elo and ID tags,
    /// hold colon-separated values in this same order.
    /// </summary>
    public List<PlayerGameLobby> WhiteTeamPlayers { get; private set; } = new List<PlayerGameLobby>();
    public List<PlayerGameLobby> BlackTeamPlayers { get; private set; } = new List<PlayerGameLobby>();
    public WinTeam Result { get; private set; } = WinTeam.Draw;
    public string Annotator { get; private set; } = "";
    /// <summary>
    /// Starting position. The default is the standard start position plus three dash fields, which
    /// gives the nine space-separated fields that move nodes use. Assign it through the FEN
    /// property so that IsWhiteToPlay stays in step; clearAll and Clone write it directly and set
    /// that flag themselves.
    /// </summary>
    private string fen = "rnbqkbnr/pppppppp/8/8/8/8/PPPPPPPP/RNBQKBNR w KQkq - 0 1 - - -";
    public GameVariation GameVariant { get; private set; } = GameVariation.Standard;
    /// <summary>
    /// Time category that setSubVariation derives from Duration; it stays Rapid when no time
    /// control was read.
    /// </summary>
    public GameSubVariation SubVariation { get; private set; } = GameSubVariation.Rapid;
    private string category = "";
    public string EventDate { get; private set; } = "";
    public string EventType { get; private set; } = "";
    public string EventCountry { get; private set; } = "";
    public GameType GameType { get; private set; } = GameType.OneVsOne;

    public string QuestionTitle { get; set; } = "";
    public CourseQuestionType QuestionType { get; set; } = CourseQuestionType.None;
    /// <summary>
    /// Also used as an index into the stored difficulty names by DifficultyText.
    /// </summary>
    public int QuestionDifficulty { get; set; } = 1;
    public string QuestionHint { get; set; } = "";
    /// <summary>
    /// Arrows as a square-names string plus a color name, read from the Arrows tag or from a stored
    /// question.
    /// </summary>
    public List<BaseArrow> ArrowList { get; set; } = new List<BaseArrow>();
    /// <summary>
    /// Answer lines of a course question. Each one holds space-separated moveNotations and
    /// moveNames and a generated name such as V-1.
    /// </summary>
    public List<BasePuzzleVariation> CourseAnswers { get; } = new List<BasePuzzleVariation>();
    public List<long> SharedGroups { get; set; } = new List<long>();
    /// <summary>
    /// Move tree. Element 0 holds the node tags, element 1 the values and element 2 the
    /// NodeVisitState of each node, and the three are kept at equal length. A value is a string for
    /// moves and comments, or another tree of the same shape for a subvariation.
    /// </summary>
    public List<List<object>> MovesList { get; private set; } = new List<List<object>>(); //tag, value, isvisited

    /// <summary>
    /// Movetext gathered by SetData: each kept source line, followed by a space. SetupMoves parses
    /// it into MovesList and then empties it.
    /// </summary>
    private string rawMovesData = "";

    public LoadedDataTypeEnum LoadedDataType { get; private set; } = LoadedDataTypeEnum.LoadingRawPGN;

    /// <summary>
    /// Side to move in the starting FEN. Puzzle results, titles and puzzleResult codes are all read
    /// relative to this side.
    /// </summary>
    public bool IsWhiteToPlay { get; private set; } = true;
    public bool IsSelected { get; set; } = true;
    #endregion

    #region Constructor

    /// <summary>
    /// Starts with the three empty lists, so MovesList can be indexed before any data is loaded.
    /// </summary>
    public PGNLinkData()
    {
        MovesList.Add(new List<object>()); //Tag
        MovesList.Add(new List<object>()); //Value
        MovesList.Add(new List<object>()); //Is Visited
    }

    /// <summary>
    /// Replaces the answers with the given items. The same list instance is kept, since
    /// CourseAnswers has no setter.
    /// </summary>
    public void SetCourseAnswers<T>(List<T> courseAnswers) where T : BasePuzzleVariation
    {
        CourseAnswers.Clear();
        foreach (T answer in courseAnswers)
            CourseAnswers.Add(answer);
    }

    #endregion

    #region Create PGN
    /// <summary>
    /// Loads a stored course question. A question of type None holds a plain PGN and is handed to
    /// the string overload; that overload clears everything again, so on that path LoadedDataType
    /// ends as LoadingRawPGN. Other types copy their fields directly and keep the answers as
    /// CourseAnswers, without building any move nodes.
    /// </summary>
    public void SetData(CoachCourseQuestion question)
    {
        clearAll();
        QuestionType = (CourseQuestionType)question.type;
        LoadedDataType = LoadedDataTypeEnum.CourseQuestion;

        if (QuestionType == CourseQuestionType.None)
        {
            SetData(question.pgn, question.qID, question.fileID);
            return;
        }
        FileID = question.fileID;
        QuestionID = question.qID;
        Index = question.indexValue;
        QuestionDifficulty = question.difficulty;
        QuestionTitle = question.title;
        QuestionHint = question.hint;
        RotateBoard = question.rotateBoard;
        SelectedSquares = question.courseSelectedSquare;

        if (question.sharedGroups != null)
            SharedGroups = question.sharedGroups;
        if (question.arrowList != null)
        {
            ArrowList.Clear();
            foreach (CourseArrow courseArrow in question.arrowList)
                ArrowList.Add(courseArrow);
        }

        // Set through the property before the result switch, so that IsWhiteToPlay reflects this
        // position.
        FEN = question.fen;
        CourseAnswers.Clear();
        foreach (CourseAnswerVariation answerVariation in question.answerList)
            CourseAnswers.Add(answerVariation);

        // clearAll left MovesList with no lists; these restore the three-list shape that the rest
        // of the class indexes into.
        MovesList.Add(new List<object>()); //Tag
        MovesList.Add(new List<object>()); //Value
        MovesList.Add(new List<object>()); //Is Visited

        // puzzleResult is stored relative to the side to move: 1 and 2 mean that side wins (2 also
        // marks mate), 3 is a draw and 4 is a loss. With black to move, code 1 gives TeamB. Any
        // other code leaves Result at the Draw set by clearAll.
        switch (question.puzzleResult)
        {
            case 1: Result = IsWhiteToPlay ? WinTeam.TeamA : WinTeam.TeamB; break;//Won
            case 2: Result = IsWhiteToPlay ? WinTeam.TeamA : WinTeam.TeamB; IsMate = true; break;//Mate
            case 3: Result = WinTeam.Draw; break;//Draw
            case 4: Result = IsWhiteToPlay ? WinTeam.TeamB : WinTeam.TeamA; break;//Lost
        }
    }

    /// <summary>
    /// Parses PGN text. Lines are split on newlines, and each blank line flips between header mode
    /// and movetext mode, so the text is read as headers, a blank line, then movetext. Header lines
    /// set properties by tag, and movetext lines are gathered in rawMovesData for SetupMoves. qID
    /// and fileID are set first, but a QID tag read later overwrites QuestionID.
    /// </summary>
    public void SetData(string gameData, long qID, long fileID)
    {
        clearAll();
        MovesList.Add(new List<object>()); //Tag
        MovesList.Add(new List<object>()); //Value
        MovesList.Add(new List<object>()); //Is Visited

        createdFromCourseQuestion = false;
        FileID = fileID;
        QuestionID = qID;

        char[] separator = { '\n' };
        string[] pgnLines = gameData.Split(separator);
        int pgnLinesCount = pgnLines.Length;
        rawMovesData = "";
        // Starts in header mode. Every blank line flips the mode, so two blank lines in a row
        // cancel out, and a blank line after the movetext makes any following lines be read as
        // tags again.
        bool metaDataArea = true;

        for (int i = 0; i < pgnLinesCount; i++)
        {
            if (pgnLines[i].Trim().Length == 0)
            {
                metaDataArea = !metaDataArea;
                continue;
            }
            if (!metaDataArea)
            {
                // Movetext lines of three characters or fewer after trimming are dropped. The
                // added space keeps the last token of this line apart from the first token of the
                // next.
                if (pgnLines[i].Trim().Length > 3)
                    rawMovesData += pgnLines[i] + " ";
                continue;
            }
            // A header line such as [Event "Spring Open"] splits on quotes into "[Event ", "Spring
            // Open" and "]". Lines with no quote give fewer than two parts and are skipped.
            string[] pgnTag = pgnLines[i].Split('"');
            if (pgnTag.Length < 2)
                continue;
            // Drops the opening bracket and the last character, which is the space before the
            // quote; in the example this leaves "Event".
            string propertyName = pgnTag[0].Substring(1, pgnTag[0].Length - 2);
            string propertyValue = pgnTag[1].Trim();
            // A lone dash marks an unknown value and is stored as empty.
            if (propertyValue.Equals("-"))
                propertyValue = "";
            switch (propertyName)
            {
                case EVENT:
                    EventName = propertyValue;
                    break;
                case SITE:
                    Site = propertyValue;
                    break;
                case DATE:
                    Date = propertyValue;
                    break;
                // "3.2" adds 3 and then 2. A part that is not a number is logged and stored as 0,
                // so the positions of the later parts are kept.
                case ROUND:
                    string[] roundVal = propertyValue.Split('.');
                    int roundValLength = roundVal.Length;
                    for (int j = 0; j < roundValLength; j++)
                    {
                        try
                        {
                            RoundList.Add(int.Parse(roundVal[j]));
                        }
                        catch (Exception e)
                        {
                            RoundList.Add(0);
                            Debug.Log(e.Message);
                        }
                    }
                    break;
                // Team games list players separated by colons. getPlayer creates the player at
                // each position, so the Elo and ID tags that follow fill the same players by
                // position.
                case WHITE_PLAYER_NAME:
                    string[] whitePlayerName = propertyValue.Split(':');
                    int whitePlayerLength = whitePlayerName.Length;
                    for (int j = 0; j < whitePlayerLength; j++)
                        getPlayer(WhiteTeamPlayers, j).name = whitePlayerName[j];
                    break;
                case BLACK_PLAYER_NAME:
                    string[] blackPlayerName = propertyValue.Split(':');
                    int blackPlayerLength = blackPlayerName.Length;
                    for (int j = 0; j < blackPlayerLength; j++)
                        getPlayer(BlackTeamPlayers, j).name = blackPlayerName[j];
                    break;
                // Only "1-0" and "0-1" name a winner; any other value, including "*", counts as a
                // draw.
                case RESULT:
                    Result = propertyValue.Equals("1-0") ? WinTeam.TeamA : propertyValue.Equals("0-1") ? WinTeam.TeamB : WinTeam.Draw;
                    break;
                case WHITE_ELO:
                    string[] whiteElo = propertyValue.Split(':');
                    int whiteEloLength = whiteElo.Length;
                    for (int j = 0; j < whiteEloLength; j++)
                    {
                        try
                        {
                            // An empty part keeps its slot with rating 0, so "1500::1620" gives
                            // the second player a rating of 0.
                            getPlayer(WhiteTeamPlayers, j).rating = whiteElo[j].Length > 0 ? int.Parse(whiteElo[j]) : 0;
                        }
                        catch (Exception e)
                        {
                            Debug.LogError(e.Message + "\n" + e.StackTrace);
                        }
                    }
                    break;
                case BLACK_ELO:
                    string[] blackElo = propertyValue.Split(':');
                    int blackEloLength = blackElo.Length;
                    for (int j = 0; j < blackEloLength; j++)
                    {
                        try
                        {
                            getPlayer(BlackTeamPlayers, j).rating = blackElo[j].Length > 0 ? int.Parse(blackElo[j]) : 0;
                        }
                        catch (Exception e)
                        {
                            Debug.LogError(e.Message + "\n" + e.StackTrace);
                        }
                    }
                    break;
                // Same per-position filling as the names; an empty ID part becomes -1.
                case WHITE_PLAYER_ID:
                    string[] whitePlayerId = propertyValue.Split(':');
                    int whitePlayerIdLength = whitePlayerId.Length;
                    for (int j = 0; j < whitePlayerIdLength; j++)
                        getPlayer(WhiteTeamPlayers, j).playerId = whitePlayerId[j].Length > 0 ? long.Parse(whitePlayerId[j]) : -1;
                    break;
                case BLACK_PLAYER_ID:
                    string[] blackPlayerId = propertyValue.Split(':');
                    int blackPlayerIdLength = blackPlayerId.Length;
                    for (int j = 0; j < blackPlayerIdLength; j++)
                        getPlayer(BlackTeamPlayers, j).playerId = blackPlayerId[j].Length > 0 ? long.Parse(blackPlayerId[j]) : -1;
                    break;
                case ANNOTATOR:
                    Annotator = propertyValue;
                    break;
                case FEN_NAME:
                    FEN = propertyValue;
                    break;
                case BOARD_ID:
                    boardID = long.Parse(propertyValue);
                    break;
                // Only Chess960 is recognized; any other value leaves the standard variant.
                case VARIANT:
                    if (propertyValue.Equals(GameVariation.Chess960.ToString()))
                        GameVariant = GameVariation.Chess960;
                    break;
                case CATEGORY:
                    category = propertyValue;
                    break;
                // For "40/5400+30", the base part splits on the slash and its second piece is
                // used, so Duration is 5,400,000 ms and IncrementTime is 30,000 ms. For "300+2",
                // the single piece gives 300,000 ms and 2,000 ms. Anything after a colon in the
                // base part is ignored.
                case TIME_CONTROL:
                    if (propertyValue.Length > 0)
                    {
                        string[] timeSplitArray = propertyValue.Split('+');
                        string[] durationArray = timeSplitArray[0].Split(':')[0].Split('/');
                        long duration = 1000 * long.Parse(durationArray[durationArray.Length > 1 ? 1 : 0]);
                        Duration = duration;
                        if (timeSplitArray.Length > 1)
                        {
                            long incrementTime = 1000 * long.Parse(timeSplitArray[1]);
                            IncrementTime = incrementTime;
                        }
                        // Recomputed only when a non-empty TimeControl is present; otherwise
                        // SubVariation keeps its reset value.
                        setSubVariation();
                    }
                    break;
                case WHITE_RESULT_ELO:
                    WhiteResultRating = int.Parse(propertyValue);
                    break;
                case BLACK_RESULT_ELO:
                    BlackResultRating = int.Parse(propertyValue);
                    break;
                // The text must match an enum name exactly; unknown text leaves ResultReason at
                // None.
                case RESULT_REASON:
                    if (propertyValue.Equals(WinType.Agreed.ToString()))
                        ResultReason = WinType.Agreed;
                    else if (propertyValue.Equals(WinType.Checkmate.ToString()))
                        ResultReason = WinType.Checkmate;
                    else if (propertyValue.Equals(WinType.InsufficientPiece.ToString()))
                        ResultReason = WinType.InsufficientPiece;
                    else if (propertyValue.Equals(WinType.Resign.ToString()))
                        ResultReason = WinType.Resign;
                    else if (propertyValue.Equals(WinType.Stalemate.ToString()))
                        ResultReason = WinType.Stalemate;
                    else if (propertyValue.Equals(WinType.ThreefoldRepetition.ToString()))
                        ResultReason = WinType.ThreefoldRepetition;
                    else if (propertyValue.Equals(WinType.Timeout.ToString()))
                        ResultReason = WinType.Timeout;
                    else if (propertyValue.Equals(WinType.FiftyMoveRule.ToString()))
                        ResultReason = WinType.FiftyMoveRule;
                    break;
                case EVENT_ID:
                    EventID = long.Parse(propertyValue);
                    break;
                case EVENT_DATE:
                    EventDate = propertyValue;
                    break;
                case EVENT_TYPE:
                    EventType = propertyValue;
                    break;
                case TABLE_NUMBER:
                    TableNumber = int.Parse(propertyValue);
                    break;
                case EVENT_ROUNDS:
                    EventRounds = int.Parse(propertyValue);
                    break;
                case EVENT_COUNTRY:
                    EventCountry = propertyValue;
                    break;
                case Q_TITLE:
                    QuestionTitle = propertyValue;
                    break;
                case Q_TYPE:
                    QuestionType = (CourseQuestionType)int.Parse(propertyValue);
                    break;
                case Q_DIFFICULTY:
                    QuestionDifficulty = int.Parse(propertyValue);
                    break;
                case Q_ID:
                    QuestionID = long.Parse(propertyValue);
                    break;
                case INDEX:
                    Index = int.Parse(propertyValue);
                    break;
                case ROTATE_BOARD:
                    // "Y" in any case turns rotation on; GetPGNString writes "Y" only when
                    // RotateBoard is true.
                    RotateBoard = propertyValue.Equals("Y", StringComparison.OrdinalIgnoreCase);
                    break;
                case Q_HINT:
                    QuestionHint = propertyValue;
                    break;
                // The value is a list of square,color pairs separated by spaces, such as "e4,Red
                // d5,Blue". Color names are matched ignoring case and then stored in a fixed
                // spelling; "White" is matched through the WHITE_PLAYER_NAME constant, and any
                // other name becomes Green. Each pair needs its part after the comma.
                case SELECTED_SQUARES:
                    string[] selectedSquares = propertyValue.Split(ValueConstants.SPACE_SPLIT_OPTION, StringSplitOptions.RemoveEmptyEntries);
                    int selectedSquaresCount = selectedSquares.Length;
                    List<string> squareNameList = new List<string>();
                    List<string> markColorList = new List<string>();
                    for (int j = 0; j < selectedSquaresCount; j++)
                    {
                        string[] keyValue = selectedSquares[j].Split(ValueConstants.COMMA_SPLIT_OPTION, StringSplitOptions.RemoveEmptyEntries);
                        string color = "Green";
                        if (WHITE_PLAYER_NAME.Equals(keyValue[1], StringComparison.CurrentCultureIgnoreCase))
                            color = WHITE_PLAYER_NAME;
                        else if ("Blue".Equals(keyValue[1], StringComparison.CurrentCultureIgnoreCase))
                            color = "Blue";
                        else if ("Yellow".Equals(keyValue[1], StringComparison.CurrentCultureIgnoreCase))
                            color = "Yellow";
                        else if ("Red".Equals(keyValue[1], StringComparison.CurrentCultureIgnoreCase))
                            color = "Red";
                        squareNameList.Add(keyValue[0]);
                        markColorList.Add(color);
                    }
                    // Replaces any squares set earlier, whereas the Arrows case below adds to
                    // ArrowList.
                    SelectedSquares = new CourseSelectedSquares() { squareNameList = squareNameList, markColorList = markColorList };
                    break;
                // Uses the same pair format as SelectedSquares; the first part of each pair is
                // kept as the arrow's square names in one string.
                case ARROWS:
                    string[] arrows = propertyValue.Split(ValueConstants.SPACE_SPLIT_OPTION, StringSplitOptions.RemoveEmptyEntries);
                    int arrowsCount = arrows.Length;
                    for (int j = 0; j < arrowsCount; j++)
                    {
                        string[] keyValue = arrows[j].Split(ValueConstants.COMMA_SPLIT_OPTION, StringSplitOptions.RemoveEmptyEntries);
                        string color = "Green";
                        if (WHITE_PLAYER_NAME.Equals(keyValue[1], StringComparison.CurrentCultureIgnoreCase))
                            color = WHITE_PLAYER_NAME;
                        else if ("Blue".Equals(keyValue[1], StringComparison.CurrentCultureIgnoreCase))
                            color = "Blue";
                        else if ("Yellow".Equals(keyValue[1], StringComparison.CurrentCultureIgnoreCase))
                            color = "Yellow";
                        else if ("Red".Equals(keyValue[1], StringComparison.CurrentCultureIgnoreCase))
                            color = "Red";
                        ArrowList.Add(new CourseArrow() { squareNames = keyValue[0], arrowColor = color });
                    }
                    break;
            }
        }

        // Regex.Match reports index 0 both when there is no match and when the match is at the
        // start, so spacing is added only when a dot comes directly before a letter later in the
        // text. "1.e4 e5 2.Nf3" becomes "1. e4 e5 2. Nf3"; "1...e5" first becomes "1. . . e5" and
        // the second replace turns it back into "1... e5".
        if (Regex.Match(rawMovesData, @"\.[A-Za-z]").Index > 0)
            rawMovesData = rawMovesData.Replace(".", ". ").Replace(". . .", "...");
        // A FEN shorter than ten characters, including a missing or empty tag, falls back to the
        // start position.
        if (fen.Length < 10)
            FEN = "rnbqkbnr/pppppppp/8/8/8/8/PPPPPPPP/RNBQKBNR w KQkq - 0 1 - - -";
        // Works from the player counts gathered from the White and Black tags.
        setGameType();
    }
    /// <summary>
    /// Sorts Duration into buckets by upper bound in milliseconds: up to 5 minutes is Bullet, up to
    /// 10 is Blitz, up to 30 is Rapid, up to 120 is Classic, and anything longer is DailyChess. The
    /// bounds are inclusive, so 300,000 ms is Bullet and 300,001 ms is Blitz; a Duration of zero is
    /// Bullet.
    /// </summary>
    private void setSubVariation()
    {
        if (Duration <= (5 * 60 * 1000))
        {
            SubVariation = GameSubVariation.Bullet;
            return;
        }
        if (Duration <= (10 * 60 * 1000))
        {
            SubVariation = GameSubVariation.Blitz;
            return;
        }
        if (Duration <= (30 * 60 * 1000))
        {
            SubVariation = GameSubVariation.Rapid;
            return;
        }
        if (Duration <= (120 * 60 * 1000))
        {
            SubVariation = GameSubVariation.Classic;
            return;
        }
        SubVariation = GameSubVariation.DailyChess;
    }
    /// <summary>
    /// Builds MovesList from the raw movetext. It acts only when raw text is present and the
    /// question type is 10 or higher, MoveSingleSide, or negative. The raw text is emptied after
    /// parsing, so a second call without movesPGN leaves MovesList untouched. For puzzle,
    /// single-side and analysis data it then expands the moves into FEN nodes; unless the tree came
    /// from course answers, it also rebuilds CourseAnswers and may retitle the record as a puzzle.
    /// </summary>
    public void SetupMoves(LoadedDataTypeEnum loadedDataType, string movesPGN = null, NodeVisitState initialVisitState = NodeVisitState.NotVisited)
    {
        LoadedDataType = loadedDataType;
        if (movesPGN != null)
            rawMovesData = movesPGN;

        TotalMovesMade = 0;
        if (rawMovesData.Length > 0 && ((int)QuestionType >= 10 || QuestionType == CourseQuestionType.MoveSingleSide || ((int)QuestionType) <= -1))
        {
            // Line breaks become spaces, so the bracket scan in generateRawMoveList sees one
            // continuous string.
            rawMovesData = rawMovesData.Replace("\r", " ").Replace("\n", " ");
            MovesList.Clear();
            generateRawMoveList(0, MovesList, true, initialVisitState);
            rawMovesData = "";

            // IsPuzzle is read here while TotalMovesMade is still 0 from the reset above, so it is
            // true for the Puzzle type or whenever fen differs from the default start string.
            if (IsPuzzle || QuestionType == CourseQuestionType.MoveSingleSide || QuestionType == CourseQuestionType.Analysis)
            {
                GenerateMoveFenList(initialVisitState);
                if (!createdFromCourseQuestion)
                {
                    CourseAnswers.Clear();
                    // generateCourseAnswerList raises TotalMovesMade to the length of the longest
                    // line it finds; the check below uses that value.
                    generateCourseAnswerList(MovesList, new CourseAnswerVariation());
                    // Seven full moves or fewer turns the record into a Puzzle and gives it a
                    // title built from ResultText, TotalMovesMade and DifficultyText. For example,
                    // white to move with a mate in 3 gives "White to Play and Mate in 3 Moves
                    // with", then the stored difficulty name, then " Difficulty.".
                    if (TotalMovesMade <= 7)
                    {
                        QuestionType = CourseQuestionType.Puzzle;
                        QuestionTitle = (IsWhiteToPlay ? WHITE_PLAYER_NAME : BLACK_PLAYER_NAME) + " to Play and " + ResultText + " in " + TotalMovesMade + " Moves with " + DifficultyText + " Difficulty.";
                    }
                }
            }
        }
    }
    /// <summary>
    /// Rebuilds MovesList from CourseAnswers for type 10 and above and for MoveSingleSide. Each
    /// answer is merged into the tree, so shared leading moves appear once and diverging moves
    /// become subvariations. The flag set here stops SetupMoves from rebuilding the answers
    /// afterwards.
    /// </summary>
    public void GenerateMovesListFromCourse(NodeVisitState initialVisitState)
    {
        if ((int)QuestionType >= 10 || QuestionType == CourseQuestionType.MoveSingleSide)
        {
            MovesList.Clear();
            MovesList.Add(new List<object>()); //Tag
            MovesList.Add(new List<object>()); //Value
            MovesList.Add(new List<object>()); //Is Visited

            createdFromCourseQuestion = true;
            rawMovesData = "";

            int courseAnswerCount = CourseAnswers.Count;
            for (int i = 0; i < courseAnswerCount; i++)
                generateMovesListRecursivelyFromCourse((CourseAnswerVariation)CourseAnswers[i], 0, FEN, true, MovesList, initialVisitState);

            // Flips the side field of every move node that GetMoveFEN produced. The PGN and HTML
            // writers read "b" in that field as a move that takes the "N..." numbering.
            reverseMoveColor(MovesList);
        }
    }

    /// <summary>
    /// Merges one answer into moveList, starting at notation moveIndex from position moveFen. Each
    /// notation is compared with field 6 of the next move node, and a match moves on through the
    /// list. At the first mismatch it looks through the subvariations that follow that move for one
    /// whose first move matches, and recurses into it. If none matches, the remaining notations
    /// become a new subvariation. On an empty list the whole answer is appended as plain move
    /// nodes.
    /// </summary>
    private void generateMovesListRecursivelyFromCourse(CourseAnswerVariation answerVariation, int moveIndex, string moveFen, bool isMainVariationFirstMove, List<List<object>> moveList, NodeVisitState initialVisitState)
    {
        string[] moveNotations = answerVariation.moveNotations.Split(ValueConstants.SPACE_SPLIT_OPTION, StringSplitOptions.RemoveEmptyEntries);
        int moveNotationsCount = moveNotations.Length;
        bool isSingleSideMove = QuestionType == CourseQuestionType.MoveSingleSide;

        // moveListIndex only moves forward, so each notation is compared with the move node after
        // the previous match. latestMatchingIndex keeps the last matched node, whose FEN is the
        // position that new moves start from.
        int moveListIndex = 0;
        int moveListCount = moveList[0].Count;
        int latestMatchingIndex = -1;

        for (; moveIndex < moveNotationsCount; moveIndex++)
        {
            bool hasFoundMatchingNode = false;
            for (; moveListIndex < moveListCount; moveListIndex++)
            {
                if (TAG_MOVES.Equals(moveList[0][moveListIndex]))
                {
                    // Field 6 of a move node holds the notation, the same value that
                    // generateCourseAnswerList copies into moveNotations.
                    hasFoundMatchingNode = moveList[1][moveListIndex].ToString().Split(ValueConstants.SPACE_SPLIT_OPTION, StringSplitOptions.RemoveEmptyEntries)[6].Equals(moveNotations[moveIndex]);
                    if (hasFoundMatchingNode)
                    {
                        latestMatchingIndex = moveListIndex;
                        // Steps past the matched node, so the next notation is compared with the
                        // move that follows it.
                        moveListIndex++;
                        break;
                    }

                    //check if it has sub variaiton
                    moveListIndex++;
                    // Looks only at the nodes between the mismatched move and the next move, which
                    // is where alternatives to that move are stored.
                    for (; moveListIndex < moveListCount; moveListIndex++)
                    {
                        if (TAG_MOVES.Equals(moveList[0][moveListIndex]))
                            break;

                        if (TAG_SUBVARIATION.Equals(moveList[0][moveListIndex]))
                        {
                            List<List<object>> subMoveList = (List<List<object>>)moveList[1][moveListIndex];
                            int subCount = subMoveList[0].Count;
                            for (int j = 0; j < subCount; j++)
                            {
                                if (TAG_MOVES.Equals(subMoveList[0][j]))
                                {
                                    // Only the first move node of each subvariation is compared;
                                    // the loop leaves after it either way.
                                    if (!subMoveList[1][j].ToString().Split(ValueConstants.SPACE_SPLIT_OPTION, StringSplitOptions.RemoveEmptyEntries)[6].Equals(moveNotations[moveIndex]))
                                        break;
                                    else
                                    {
                                        // The subvariation replaces the mismatched move, so it
                                        // starts from the position after the last matched move, or
                                        // from this list's starting position when nothing here has
                                        // matched yet. isMainVariationFirstMove is passed as false
                                        // inside it.
                                        generateMovesListRecursivelyFromCourse(answerVariation, moveIndex, latestMatchingIndex >= 0 ? (string)moveList[1][latestMatchingIndex] : moveFen, false, subMoveList, initialVisitState);
                                        return;
                                    }
                                }
                            }
                        }
                    }
                    // The scan stops at the first move node whether or not it matched, leaving
                    // moveListIndex on the next move node or at the end of the list.
                    break;
                }
            }

            // Example: with the main line "e4 e5 Nf3" stored, the answer "e4 c5" matches e4 and
            // then fails on e5. No subvariation matches, so a subvariation holding c5 is inserted
            // right after the e5 node, starting from the position after e4.
            if (!hasFoundMatchingNode && moveListCount > 0)
            {
                if (latestMatchingIndex >= 0)
                    moveFen = (string)moveList[1][latestMatchingIndex];

                var boardMatrix = Utilities.GetBoardMatrix(moveFen);
                List<object> tmpMoveList = new List<object>();
                List<object> tmpMoveFenList = new List<object>();
                List<object> tmpIsVisitedList = new List<object>();

                // Uses up all remaining notations, which also ends the outer loop.
                for (; moveIndex < moveNotationsCount; moveIndex++)
                {
                    // GetMoveFEN is given the previous FEN, the notation, the board matrix shared
                    // for this call, "-" as the annotation suffix and the single-side flag.
                    // isMainVariationFirstMove is passed as true for the first move built here if
                    // the caller passed true, and false after that.
                    moveFen = Utilities.GetMoveFEN(moveFen, moveNotations[moveIndex], isMainVariationFirstMove, boardMatrix, "-", isSingleSideMove);
                    tmpMoveList.Add(TAG_MOVES);
                    tmpMoveFenList.Add(moveFen);
                    tmpIsVisitedList.Add(initialVisitState);
                    isMainVariationFirstMove = false;
                }

                List<List<object>> newMoveList = new List<List<object>>();
                newMoveList.Add(tmpMoveList);
                newMoveList.Add(tmpMoveFenList);
                newMoveList.Add(tmpIsVisitedList);

                // Inserting before the next move node keeps the alternative next to the move it
                // replaces; at the end of the list it is appended instead.
                if (moveListIndex < moveListCount)
                {
                    moveList[0].Insert(moveListIndex, TAG_SUBVARIATION);
                    moveList[1].Insert(moveListIndex, newMoveList);
                    moveList[2].Insert(moveListIndex, initialVisitState);
                }
                else
                {
                    moveList[0].Add(TAG_SUBVARIATION);
                    moveList[1].Add(newMoveList);
                    moveList[2].Add(initialVisitState);
                }
            }
            else if (moveListIndex >= moveListCount)
            {
                // Reached when the scan has run past the end of the list, for example on the empty
                // list of the first answer; the remaining moves are appended as ordinary move
                // nodes that continue this line.
                if (latestMatchingIndex >= 0)
                    moveFen = (string)moveList[1][latestMatchingIndex];

                var boardMatrix = Utilities.GetBoardMatrix(moveFen);

                for (; moveIndex < moveNotationsCount; moveIndex++)
                {
                    moveFen = Utilities.GetMoveFEN(moveFen, moveNotations[moveIndex], isMainVariationFirstMove, boardMatrix, "-", isSingleSideMove);
                    moveList[0].Add(TAG_MOVES);
                    moveList[1].Add(moveFen);
                    moveList[2].Add(initialVisitState);
                    isMainVariationFirstMove = false;
                }
            }
        }
    }
    /// <summary>
    /// Writes to the Unity log when the flag is set.
    /// </summary>
    void printLog(string log, bool printLog = true)
    {
        if (printLog)
            Debug.Log(log);
    }
    /// <summary>
    /// Walks a move tree and adds one answer per line. Each move node adds field 7 to moveNames and
    /// field 6 to moveNotations. A subvariation is an alternative to the last move, so its answer
    /// starts with the current line minus that move. A line is added only after its own loop ends,
    /// so nested lines are added first: a main line with one subvariation gives the subvariation
    /// V-1 and the main line V-2.
    /// </summary>
    private void generateCourseAnswerList(List<List<object>> currentVariation, CourseAnswerVariation answerVariation)
    {
        answerVariation.isValid = true;
        bool isLastMove = false;
        int variationCount = currentVariation[0].Count;
        for (int i = 0; i < variationCount; i++)
        {
            if (TAG_SUBVARIATION.Equals(currentVariation[0][i]))
            {
                CourseAnswerVariation subCourseAnswerVariation = new CourseAnswerVariation();
                // With only one move so far there is no space, so the subvariation starts with no
                // moves carried over.
                if (answerVariation.moveNames.Contains(" "))
                {
                    subCourseAnswerVariation.moveNames = answerVariation.moveNames.Substring(0, answerVariation.moveNames.LastIndexOf(' '));
                    subCourseAnswerVariation.moveNotations = answerVariation.moveNotations.Substring(0, answerVariation.moveNotations.LastIndexOf(' '));
                }
                generateCourseAnswerList((List<List<object>>)currentVariation[1][i], subCourseAnswerVariation);
            }
            else if (TAG_MOVES.Equals(currentVariation[0][i]))
            {
                isLastMove = true;
                string[] moveData = currentVariation[1][i].ToString().Split(ValueConstants.SPACE_SPLIT_OPTION, StringSplitOptions.RemoveEmptyEntries);
                // Moves are joined with single spaces, so both strings split back into the same
                // number of items.
                if (answerVariation.moveNames != null && answerVariation.moveNames.Length > 0) { answerVariation.moveNames += " "; answerVariation.moveNotations += " "; }
                answerVariation.moveNames += moveData[7];
                answerVariation.moveNotations += moveData[6];
            }
        }

        // A level that contains no move nodes adds no answer.
        if (isLastMove)
        {
            string[] movesStr = answerVariation.moveNames.Split(ValueConstants.SPACE_SPLIT_OPTION, StringSplitOptions.RemoveEmptyEntries);
            // Half-moves are rounded up to full moves: 5 half-moves give 2 + 1 = 3, and 4 give 2.
            int totalMoves = movesStr.Length / 2 + (movesStr.Length % 2);
            if (TotalMovesMade < totalMoves)
                TotalMovesMade = totalMoves;
            // Numbered from the current count, so names run V-1, V-2 and so on in the order lines
            // are completed.
            answerVariation.variationName = "V-" + (CourseAnswers.Count + 1);
            CourseAnswers.Add(answerVariation);
        }
    }
    /// <summary>
    /// Recursive parser for the raw movetext, starting at startIndex. Text between brackets becomes
    /// move nodes, text in braces becomes an Annotation node, and text in parentheses becomes a
    /// SubVariation node. Each subvariation is parsed by a recursive call with isMainVariation
    /// false, which returns at its closing parenthesis. The return value is the index just past
    /// what was consumed, and the caller resumes from there. Found nodes are inserted as the first
    /// three lists of rawMoveList, so the caller passes an empty tree.
    /// </summary>
    private int generateRawMoveList(int startIndex, List<List<object>> rawMoveList, bool isMainVariation, NodeVisitState initialVisitState)
    {
        int length = rawMovesData.Length;
        if (length <= 0)
            return 0;

        List<object> tmpRawMoveList = new List<object>();
        List<object> tmpRawMoveTypeList = new List<object>();
        List<object> tmpVisitList = new List<object>();

        int i = startIndex;
        // failCount limits the passes to the text length, so a pass that makes no progress cannot
        // loop forever.
        int failCount = 0;
        while (i < length)
        {
            failCount++;
            if (failCount > length) break;
            int bracketStartIndex = rawMovesData.IndexOf("{", i);
            int bracketEndIndex = rawMovesData.IndexOf("(", i);
            // Inside a subvariation, a closing parenthesis that comes before any further brace or
            // opening parenthesis ends it; the text up to that point becomes its last move node.
            if (!isMainVariation)
            {
                int subVariationCloseBracket = rawMovesData.IndexOf(")", i);
                if (subVariationCloseBracket >= 0 && (subVariationCloseBracket < bracketStartIndex || bracketStartIndex < 0) && (subVariationCloseBracket < bracketEndIndex || bracketEndIndex < 0))
                {
                    addMovesData(rawMovesData.Substring(i, subVariationCloseBracket - i), tmpRawMoveList, tmpRawMoveTypeList, tmpVisitList, isMainVariation, initialVisitState);
                    i = subVariationCloseBracket + 1;
                    break;
                }
            }

            // A comment comes first. The text before it becomes a move node, the text inside the
            // braces becomes an Annotation node, and scanning resumes after the closing brace. In
            // "1. e4 {best} e5", "1. e4" and "best" become nodes and "e5" is read on the next
            // pass.
            if (bracketStartIndex >= 0 && ((bracketStartIndex < bracketEndIndex) || bracketEndIndex < 0))
            {
                int bracketEndIndex_ = rawMovesData.IndexOf("}", bracketStartIndex);
                addMovesData(rawMovesData.Substring(i, bracketStartIndex - i), tmpRawMoveList, tmpRawMoveTypeList, tmpVisitList, isMainVariation, initialVisitState);
                i = bracketEndIndex_ + 1;
                tmpRawMoveList.Add(rawMovesData.Substring(bracketStartIndex + 1, bracketEndIndex_ - bracketStartIndex - 1));
                tmpRawMoveTypeList.Add(TAG_ANNOTATION);
                tmpVisitList.Add(initialVisitState);
                continue;
            }
            else if (bracketEndIndex >= 0)
            {
                addMovesData(rawMovesData.Substring(i, bracketEndIndex - i), tmpRawMoveList, tmpRawMoveTypeList, tmpVisitList, isMainVariation, initialVisitState);

                List<List<object>> sublist = new List<List<object>>();
                // The nested call parses up to its matching closing parenthesis and returns the
                // index after it, so nested parentheses pair up through the recursion.
                i = generateRawMoveList(bracketEndIndex + 1, sublist, false, initialVisitState);
                // The subvariation is added only if the nested call moved past the opening
                // parenthesis.
                if (i > bracketEndIndex + 1)
                {
                    tmpRawMoveList.Add(sublist);
                    tmpRawMoveTypeList.Add(TAG_SUBVARIATION);
                    tmpVisitList.Add(initialVisitState);
                }
            }
            else
            {
                // No brackets remain, so the rest of the text becomes one move node.
                addMovesData(rawMovesData.Substring(i), tmpRawMoveList, tmpRawMoveTypeList, tmpVisitList, isMainVariation, initialVisitState);
                break;
            }
        }

        // With no nodes, rawMoveList is left unchanged, so empty main movetext leaves MovesList
        // with no lists at all.
        if (tmpRawMoveList.Count > 0)
        {
            rawMoveList.Insert(0, tmpRawMoveTypeList);
            rawMoveList.Insert(1, tmpRawMoveList);
            rawMoveList.Insert(2, tmpVisitList);
        }

        return i;
    }

    /// <summary>
    /// Adds one Moves node holding a whole run of move text, such as "1. e4 e5 2. Nf3", not a
    /// single move; recreateMovesToFenList splits it later. Chunks of one character or less after
    /// trimming are dropped. Along the way it replaces NAG codes, records the first move number
    /// and, on the main line, detects mate and sets Result.
    /// </summary>
    private void addMovesData(string movesData, List<object> moveList, List<object> moveTypeList, List<object> visitedList, bool isMainVariation, NodeVisitState initialVisitState)
    {
        movesData = movesData.Trim();
        if (movesData.Length > 1)
        {
            //To convert NAGs into a medium we can read and edit easily
            for (int i = NameConstants.NAG.Length - 1; i >= 0; i--)
            {
                // Each NAG entry is "code:replacement"; the entries are applied from the last to
                // the first.
                string[] nag = NameConstants.NAG[i].Split(':');
                movesData = movesData.Replace(nag[0], nag[1]);
            }
            // From "12. e4" the number before the first dot, 12, is stored, and this happens only
            // once.
            int indexOfDot = movesData.IndexOf('.');
            if (moveStartNumber == 0 && indexOfDot > 0)
            {
                moveStartNumber = int.Parse(movesData.Substring(0, indexOfDot));
            }

            //Add mate symbol for puzzle/course question and sub variation node if it is not added (just to be safe)
            if (isMainVariation && !IsMate)
            {
                // Works out which side gave mate by reading the tokens from the end. Tokens that
                // don't start with a letter or digit are skipped, and so are result tokens.
                if (movesData.Contains("#") || movesData.Contains("++"))
                {
                    IsMate = true;
                    string[] datas = movesData.Split(ValueConstants.SPACE_SPLIT_OPTION, StringSplitOptions.RemoveEmptyEntries);
                    int dataLen = datas.Length;
                    int moveLoop = 0;
                    for (int i = dataLen - 1; i >= 0; i--)
                    {
                        //to confirm it is move starting with [a-zA-Z0-9] and not a result move
                        if (Regex.IsMatch(datas[i], "^[A-Za-z0-9]") && !datas[i].Contains("0-1") && !datas[i].Contains("O-1") && !datas[i].Contains("1-0") && !datas[i].Contains("1-O"))
                        {
                            if (moveLoop == 0)
                            {
                                string[] mateKey = { "#", "++" };
                                // This is the mating move itself. If the part before the mate mark
                                // carries a number with "...", as in "3...Qh4#", black gave mate
                                // and Result is TeamB; with a single dot, as in "3.Qxf7#", it is
                                // TeamA. A bare move such as "Qxf7#" sends the search on to the
                                // earlier tokens.
                                string[] moveSplit = datas[i].Split(mateKey, StringSplitOptions.RemoveEmptyEntries);
                                if (moveSplit.Length != 0)
                                {
                                    if (moveSplit[0].Contains("..."))
                                    {
                                        Result = WinTeam.TeamB;
                                        break;
                                    }
                                    else if (moveSplit[0].Contains("."))
                                    {
                                        Result = WinTeam.TeamA;
                                        break;
                                    }
                                    moveLoop++;
                                }
                            }
                            else
                            {
                                // For earlier tokens, "..." means black made the mating move. A
                                // token with a dot counts as white's move number unless the number
                                // is joined to a move (for example "2.g4", which splits into two
                                // parts) or a move has already been passed before it (moveLoop
                                // above 1). So "3. Qxf7#" gives TeamA, and "2. g4 Qh4#" reaches
                                // "2." after two moves and gives TeamB.
                                if (datas[i].Contains("..."))
                                {
                                    Result = WinTeam.TeamB;
                                    break;
                                }
                                else if (datas[i].Contains("."))
                                {
                                    if (datas[i].Split(new char[] { '.' }, StringSplitOptions.RemoveEmptyEntries).Length > 1
                                        || moveLoop > 1)
                                    {
                                        Result = WinTeam.TeamB;
                                        break;
                                    }
                                    Result = WinTeam.TeamA;
                                    break;
                                }
                                moveLoop++;
                            }
                        }
                    }
                }
            }

            moveList.Add(movesData);
            moveTypeList.Add(TAG_MOVES);
            visitedList.Add(initialVisitState);
        }
    }

    /// <summary>
    /// Returns the player at index, creating one if the list is shorter. Only one player is ever
    /// appended, so callers walk indexes upward from 0, as SetData does; skipping an index would
    /// put the new player at the next free position instead.
    /// </summary>
    private PlayerGameLobby getPlayer(List<PlayerGameLobby> playerList, int index)
    {
        PlayerGameLobby player;
        if (playerList.Count > index)
            player = playerList[index];
        else
        {
            player = new PlayerGameLobby();
            playerList.Add(player);
        }
        return player;
    }
    /// <summary>
    /// One white player and several black is OneVsTeam, the reverse is TeamVsOne, and several on
    /// both sides is TeamVsTeam. Every other count, including no players at all, is OneVsOne.
    /// </summary>
    private void setGameType()
    {
        int whitePlayersCount = WhiteTeamPlayers.Count;
        int blackPlayersCount = BlackTeamPlayers.Count;

        if (whitePlayersCount == 1 && blackPlayersCount > 1)
            GameType = GameType.OneVsTeam;
        else if (whitePlayersCount > 1 && blackPlayersCount == 1)
            GameType = GameType.TeamVsOne;
        else if (whitePlayersCount > 1 && blackPlayersCount > 1)
            GameType = GameType.TeamVsTeam;
        else
            GameType = GameType.OneVsOne;
    }

    /// <summary>
    /// Expands move-text nodes into one FEN node per move, for the None, Analysis, Puzzle and
    /// MoveSingleSide types only. The first move node decides: if it already holds a FEN string the
    /// tree is left as it is, so repeated calls don't expand it twice. Otherwise every level is
    /// rebuilt from the starting fen and the side fields are flipped.
    /// </summary>
    public void GenerateMoveFenList(NodeVisitState initialVisitState = NodeVisitState.NotVisited)
    {
        if (QuestionType == CourseQuestionType.None || QuestionType == CourseQuestionType.Analysis
            || QuestionType == CourseQuestionType.Puzzle || QuestionType == CourseQuestionType.MoveSingleSide)
        {
            int dataCount = MovesList[0].Count;
            for (int i = 0; i < dataCount; i++)
            {
                if (TAG_MOVES.Equals(MovesList[0][i]))
                {
                    if (!isFENString((string)MovesList[1][i]))
                        break;
                    else
                        return;//FEN field are already created so we don't need to create it again
                }
            }

            recreateMovesToFenList(MovesList, fen, QuestionType == CourseQuestionType.MoveSingleSide, true, initialVisitState);
            reverseMoveColor(MovesList);
        }
    }

    //Expects MovesList to be in simple PGN format
    private void recreateMovesToFenList(List<List<object>> moveList, string moveFen, bool isSingleSideMove, bool isMainVariationFirstMove, NodeVisitState initialVisitState)
    {
        // Walks each level in order, so the move nodes before a subvariation are already expanded
        // when it is reached. The subvariation then starts from the FEN of the second move node
        // found walking back from it, which is the position before the move it replaces. If fewer
        // than two move nodes are found, it starts from this level's starting FEN, and only in
        // that case is its first move treated as a first move.
        string prevMoveFen = moveFen;
        var boardMatrix = Utilities.GetBoardMatrix(moveFen);
        int moveListCount = moveList[0].Count;
        for (int i = 0; i < moveListCount; i++)
        {
            if (TAG_SUBVARIATION.Equals(moveList[0][i]))
            {
                string newMoveFen = prevMoveFen;
                List<List<object>> subList = (List<List<object>>)moveList[1][i];
                bool isFound = false;
                for (int j = i; j >= 0; j--)
                {
                    if (TAG_MOVES.Equals(moveList[0][j]))
                    {
                        if (isFound)
                        {
                            newMoveFen = string.Concat(moveList[1][j]);
                            break;
                        }
                        isFound = true;
                    }
                }

                recreateMovesToFenList(subList, newMoveFen, isSingleSideMove, newMoveFen.Equals(prevMoveFen), initialVisitState);
            }
            else if (TAG_MOVES.Equals(moveList[0][i]))
            {
                // The node's text is split into tokens and the node is removed; each real move
                // token is then inserted back at i as its own FEN node.
                string[] moves_data = moveList[1][i].ToString().Split(ValueConstants.SPACE_SPLIT_OPTION, StringSplitOptions.RemoveEmptyEntries);
                int moves_data_count = moves_data.Length;
                moveList[0].RemoveAt(i);
                moveList[1].RemoveAt(i);
                moveList[2].RemoveAt(i);

                List<string> annotationSymbols = NameConstants.AnnotationSymbols;
                string suffixNotation = "-";
                // Move numbers such as "2." start with a digit other than 0 and are skipped, as
                // are "1-0" and "1/2-1/2". Castling written with zeros or letters passes, and
                // "0-1" and "O-1" are excluded as results.
                for (int j = 0; j < moves_data_count; j++)
                {
                    //to confirm it is move starting with [A-Za-z0] and not a result move
                    if (Regex.IsMatch(moves_data[j], "^[A-Za-z0]") && !moves_data[j].Contains("0-1") && !moves_data[j].Contains("O-1"))
                    {
                        // A token from AnnotationSymbols that follows a move, such as "!" in "Nf3
                        // !", is passed as that move's suffix; otherwise the suffix is "-".
                        if (j + 1 < moves_data_count && annotationSymbols.Contains(moves_data[j + 1]))
                            suffixNotation = moves_data[j + 1];

                        moveFen = Utilities.GetMoveFEN(moveFen, moves_data[j], isMainVariationFirstMove, boardMatrix, suffixNotation, isSingleSideMove);
                        moveList[0].Insert(i, TAG_MOVES);
                        moveList[1].Insert(i, moveFen);
                        moveList[2].Insert(i, initialVisitState);
                        i++;
                        isMainVariationFirstMove = false;
                        suffixNotation = "-";
                    }
                }
                // Steps back one because the loop adds one, which leaves i on the first node after
                // the inserted moves. The count is refreshed because the list changed size.
                i--;
                moveListCount = moveList[0].Count;
            }
        }
    }

    /// <summary>
    /// True when the value starts with three slash-terminated runs of letters and digits, as a FEN
    /// board field does; move text such as "1. e4" fails because of its dot and space.
    /// </summary>
    private bool isFENString(string value)
    {
       return Regex.IsMatch(value, "^[A-Za-z0-9]*/[A-Za-z0-9]*/[A-Za-z0-9]*/");
    }

    /// <summary>
    /// In the whole tree, sets field 1 of each move node to "b" if it was "w" and to "w" otherwise,
    /// then rejoins the fields with single spaces.
    /// </summary>
    private void reverseMoveColor(List<List<object>> moveList)
    {
        int moveListCount = moveList[0].Count;

        for (int i = 0; i < moveListCount; i++)
        {
            if (TAG_SUBVARIATION.Equals(moveList[0][i]))
            {
                reverseMoveColor((List<List<object>>)moveList[1][i]);
            }
            else if (TAG_MOVES.Equals(moveList[0][i]))
            {
                string[] moves_data = string.Concat(moveList[1][i]).Split(ValueConstants.SPACE_SPLIT_OPTION, StringSplitOptions.RemoveEmptyEntries);
                moves_data[1] = "w".Equals(moves_data[1]) ? "b" : "w";
                int moves_data_count = moves_data.Length;
                string movesStr = moves_data[0];
                for (int j = 1; j < moves_data_count; j++)
                {
                    movesStr += " " + moves_data[j];
                }
                moveList[1][i] = movesStr;
            }
        }
    }

    /// <summary>
    /// Logs the tree for debugging: one node per line, with each subvariation between a start line
    /// and an end line.
    /// </summary>
    public void DisplayParsedMoveList(List<List<object>> moveList, string prevString = "")
    {
        Debug.Log(prevString + getParsedMoveListString(moveList));
    }
    private string getParsedMoveListString(List<List<object>> moveList)
    {
        string toPrint = "";
        if (moveList.Count > 0)
        {
            int moveIndex = moveList[0].Count;
            for (int i = 0; i < moveIndex; i++)
            {
                if (TAG_SUBVARIATION.Equals(moveList[0][i]))
                {
                    toPrint += "Sub Variation : " + (moveList.Count > 2 ? moveList[2][i] : "") + "\n";
                    toPrint += getParsedMoveListString((List<List<object>>)moveList[1][i]);
                    toPrint += "Sub Variation END\n";
                }
                else
                {
                    toPrint += moveList[0][i] + " :: " + moveList[1][i] + " :: Visited = " + moveList[2][i] + "\n";
                }
            }
        }
        return toPrint;
    }

    /// <summary>
    /// Renders a move tree as PGN movetext. With getStudentsPGN false everything is written. With
    /// it true, only subvariations and annotations marked VisitedForStudents are written, and the
    /// line stops at the first move that is not so marked. An empty tree gives empty text.
    /// </summary>
    public string GetPGNMoveListString(List<List<object>> moveList, bool getStudentsPGN)
    {
        if (moveList.Count <= 0)
            return "";

        string tmpRawMovesData = "";

        int moveCount = moveList[0].Count;
        for (int i = 0; i < moveCount; i++)
        {
            if (TAG_SUBVARIATION.Equals(moveList[0][i]))
            {
                if (!getStudentsPGN || ((NodeVisitState)moveList[2][i]) == NodeVisitState.VisitedForStudents)
                {
                    tmpRawMovesData += "(";
                    tmpRawMovesData += GetPGNMoveListString((List<List<object>>)moveList[1][i], getStudentsPGN);
                    tmpRawMovesData += ") ";
                }
            }
            else if (TAG_ANNOTATION.Equals(moveList[0][i]))
            {
                if (!getStudentsPGN || ((NodeVisitState)moveList[2][i]) == NodeVisitState.VisitedForStudents)
                    tmpRawMovesData += "{" + moveList[1][i] + "} ";
            }
            else if (TAG_MOVES.Equals(moveList[0][i]))
            {
                //Only add big chunk of variation, when it was not visited by student who has access to full pgn 
                if(getStudentsPGN && ((NodeVisitState)moveList[2][i]) != NodeVisitState.VisitedForStudents)
                {
                    // Before the line stops, visited subvariations attached to this unvisited move
                    // are written inline, without parentheses, as the continuation of this line.
                    for (int j = i + 1; j < moveCount; j++)
                    {
                        if (TAG_MOVES.Equals(moveList[0][j]))
                            break;

                        if (TAG_SUBVARIATION.Equals(moveList[0][j]) &&
                            ((NodeVisitState)moveList[2][j]) == NodeVisitState.VisitedForStudents)
                            tmpRawMovesData += " " + GetPGNMoveListString((List<List<object>>)moveList[1][j], getStudentsPGN);
                    }
                    break;
                }


                string[] move_data = moveList[1][i].ToString().Split(ValueConstants.SPACE_SPLIT_OPTION, StringSplitOptions.RemoveEmptyEntries);
                // A "b" move gets "5... " only when the node before it is not a move, such as at
                // the start of a subvariation or after a comment; directly after the other side's
                // move no number is written, giving "5. e4 e5".
                if ("b".Equals(move_data[1]))
                {
                    if (i <= 0 || !TAG_MOVES.Equals(moveList[0][i - 1]))
                        tmpRawMovesData += move_data[5] + "... ";
                }
                else
                    tmpRawMovesData += move_data[5] + ". ";
                tmpRawMovesData += move_data[6] + " ";
                // Field 8 holds the suffix, and "-" means there is none. Otherwise the first NAG
                // entry that contains the suffix after position 0 is found, and its part before
                // the colon is written, which undoes the replacement made in addMovesData.
                string suffix = move_data[8];
                if (!"-".Equals(suffix))
                {
                    int annotationLength = NameConstants.NAG.Length;
                    for (int j = 0; j < annotationLength; j++)
                    {
                        if (NameConstants.NAG[j].IndexOf(suffix, StringComparison.OrdinalIgnoreCase) > 0)
                        {
                            tmpRawMovesData += NameConstants.NAG[j].Split(':')[0] + " ";
                            break;
                        }
                    }
                }
            }
        }
        
        return tmpRawMovesData;
    }

    /// <summary>
    /// Wraps the tree's rich-text rendering in an outer color tag.
    /// </summary>
    public string GetHtmlMoveListString()
    {
        return "<color=#BBBBBB>" + parseIntoHtmlMoveList(MovesList) + COLOR_END_TAG;
    }
    /// <summary>
    /// Builds rich text. Comments and subvariations get their own color tags, and each subvariation
    /// is shown in italic brackets on a new line. Every move sits inside a link tag whose ID is the
    /// node's full FEN string. Visited moves are highlighted only when GameTableController reports
    /// an online coach.
    /// </summary>
    private string parseIntoHtmlMoveList(List<List<object>> moveList)
    {
        bool colorVisitedMoves = GameTableController.Instance.AmIOnlineCoach;
        var htmlString = "";

        if (moveList.Count > 0)
        {
            int moveIndex = moveList[0].Count;
            for (int i = 0; i < moveIndex; i++)
            {
                string moveType = string.Concat(moveList[0][i]);
                if (TAG_ANNOTATION.Equals(moveType))
                    htmlString += "  <color=#777777>" + moveList[1][i] + "</color>  ";
                else if (TAG_SUBVARIATION.Equals(moveType))
                {
                    htmlString += "\n<color=#999999>[<i>" + parseIntoHtmlMoveList((List<List<object>>)moveList[1][i]) + "</i>]</color>";
                    // Adds a line break after a subvariation unless another subvariation follows,
                    // which starts its own line.
                    htmlString += i < moveIndex - 1 && moveList[0][i + 1].Equals(TAG_SUBVARIATION) ? "" : "\n"; //ends with new line
                }
                else if (TAG_MOVES.Equals(moveType))
                {
                    string moveData = string.Concat(moveList[1][i]);
                    string[] movesMiniList = moveData.Split(ValueConstants.SPACE_SPLIT_OPTION, StringSplitOptions.RemoveEmptyEntries);

                    string moveStr = movesMiniList[6];
                    string moveNumber = movesMiniList[5];
                    string suffix = movesMiniList[8];
                    if ("b".Equals(movesMiniList[1]))
                    {
                        if (i <= 0 || !TAG_MOVES.Equals(moveList[0][i - 1]))
                            moveStr = moveNumber + "... " + moveStr;
                    }
                    else
                        moveStr = moveNumber + ". " + moveStr;

                    // Only suffixes listed in AnnotationSymbols are shown, so "-" is dropped.
                    if (NameConstants.AnnotationSymbols.Contains(suffix))
                        moveStr += " " + suffix;

                    bool isVisited = ((NodeVisitState)moveList[2][i]) == NodeVisitState.VisitedForStudents && colorVisitedMoves;
                    htmlString += "  " + (isVisited ? MOVE_VISITED_COLOR : "") + "<link=\"" + moveData + "\">" + moveStr + "</link>" + (isVisited ? COLOR_END_TAG : "") + "  ";
                }
            }
        }

        return htmlString;
    }
    #endregion

    #region Properties
    /// <summary>
    /// First round number, or 0 when there are none.
    /// </summary>
    public int RoundFirstValue
    {
        get
        {
            if (RoundList.Count > 0)
                return RoundList[0];
            return 0;
        }
    }
    /// <summary>
    /// Result seen from the side to move: mate is checked first, then draw, then Win if the team of
    /// the side to move won. Setting "Mate" or "Win" gives the win to the side to move, "Lose"
    /// gives it to the other side, and anything else makes a draw. Only "Mate" changes IsMate, so
    /// other values leave it set if it already was.
    /// </summary>
    public string ResultText
    {
        get
        {
            if (IsMate) return "Mate"; else if (Result == WinTeam.Draw) return "Draw";
            else if ((Result == WinTeam.TeamA && IsWhiteToPlay) || (Result == WinTeam.TeamB && !IsWhiteToPlay)) return "Win";
            return "Lose";
        }
        set
        {
            switch (value)
            {
                case "Mate":
                    IsMate = true;
                    Result = IsWhiteToPlay ? WinTeam.TeamA : WinTeam.TeamB;
                    break;
                case "Win":
                    Result = IsWhiteToPlay ? WinTeam.TeamA : WinTeam.TeamB;
                    break;
                case "Lose":
                    Result = !IsWhiteToPlay ? WinTeam.TeamA : WinTeam.TeamB;
                    break;
                default:
                    Result = WinTeam.Draw;
                    break;
            }
        }
    }
    /// <summary>
    /// Reads the stored ABFeatures message and indexes its difficulty names with
    /// QuestionDifficulty, so that value must lie within the list's range.
    /// </summary>
    public string DifficultyText
    {
        get
        {
            return GlobalData.Instance.GetStoredSocketMessage<ABFeatures>().puzzleDifficultyLevel[QuestionDifficulty];
        }
    }
    /// <summary>
    /// Setting a FEN also reads its second field into IsWhiteToPlay. If the text has fewer than two
    /// fields, the exception is swallowed and the flag keeps its previous value.
    /// </summary>
    public string FEN
    {
        get { return fen; }
        set
        {
            fen = value;
            try
            {
                IsWhiteToPlay = fen.Split(ValueConstants.SPACE_SPLIT_OPTION, StringSplitOptions.RemoveEmptyEntries)[1].Equals("w");
            }
            catch (Exception) { }
        }
    }
    /// <summary>
    /// True if any white player's id equals the local player's id.
    /// </summary>
    public bool IsMyColorWhite
    {
        get
        {
            int whitePlayerCount = WhiteTeamPlayers.Count;
            for (int i = 0; i < whitePlayerCount; i++)
            {
                if (WhiteTeamPlayers[i].playerId == PlayerInfo.Instance.playerId)
                    return true;
            }
            return false;
        }
    }
    /// <summary>
    /// Counts as a puzzle when marked as one, or when the FEN is not exactly the default start
    /// string and TotalMovesMade is seven or fewer.
    /// </summary>
    public bool IsPuzzle
    {
        get
        {
            return QuestionType == CourseQuestionType.Puzzle || (!"rnbqkbnr/pppppppp/8/8/8/8/PPPPPPPP/RNBQKBNR w KQkq - 0 1 - - -".Equals(fen) && TotalMovesMade <= 7);
        }
    }
    /// <summary>
    /// The setter appends to CourseAnswers rather than replacing the first entry.
    /// </summary>
    public BasePuzzleVariation FirstAnswer
    {
        get
        {
            if (CourseAnswers.Count > 0) return CourseAnswers[0];
            return null;
        }
        set
        {
            CourseAnswers.Add(value);
        }
    }
    /// <summary>
    /// True for course questions (type above -1), for raw movetext longer than five characters, or
    /// for a tree whose value list holds at least one node.
    /// </summary>
    public bool HasData
    {
        get { return (int)QuestionType > -1 || (rawMovesData.Length > 5 || (MovesList.Count > 0 && MovesList[1].Count > 0)); }
    }
    public bool IsCourseQuestion
    {
        get { return (int)QuestionType > -1; }
    }
    #endregion

    #region Completed Game
    /// <summary>
    /// Builds the record from a game that was just played. currentMoveList holds one row per full
    /// move, with the two sides' FEN strings. Each non-empty one becomes a move node numbered i + 1
    /// and is followed by its clock comment. Move nodes are added only when moveTimeList is not
    /// null.
    /// </summary>
    public void CreatePGNLinkData(GameType gameType, BoardSetup boardSetup, TournamentGameInfo tournamentGame, PlayerList playerList, GameEnd gameEnd,
        List<string[]> currentMoveList, List<long> moveTimeList, NodeVisitState initialVisitState)
    {
        clearAll();
        LoadedDataType = LoadedDataTypeEnum.CompletedGame;
        //............Save PGN..........
        if (tournamentGame != null && tournamentGame.tID > 0)
        {
            //event details
            EventName = tournamentGame.name;
            EventID = tournamentGame.tID;
            // Takes the first space-separated part of the start date and turns dashes into dots,
            // so "YYYY-MM-DD hh:mm" becomes "YYYY.MM.DD", the form PGN dates use.
            EventDate = tournamentGame.startDate.Split(ValueConstants.SPACE_SPLIT_OPTION, StringSplitOptions.RemoveEmptyEntries)[0].Replace('-', '.');
            EventType = "Online Tournament";
            TableNumber = tournamentGame.tableNo;
            RoundList = new List<int>() { tournamentGame.roundNo };
            EventRounds = tournamentGame.totalRounds;
            EventCountry = "India";
            category = tournamentGame.categoryName;
        }
        else
        {
            EventName = "Practice";
            RoundList = new List<int>();//This can't be null
            category = "";
        }
        Site = "EvteFen";
        if (gameEnd.gameEndDate.Length == 0)
            Date = "";
        else
            Date = gameEnd.gameEndDate.Split(ValueConstants.SPACE_SPLIT_OPTION, StringSplitOptions.RemoveEmptyEntries)[0].Replace('-', '.');

        int whiteTeamCount = playerList.whiteTeamPlayers.Count;
        int blackTeamCount = playerList.blackTeamPlayers.Count;
        for (int i = 0; i < whiteTeamCount; i++)
            WhiteTeamPlayers.Add(Utilities.ConvertPlayer(playerList.whiteTeamPlayers[i]));
        for (int i = 0; i < blackTeamCount; i++)
            BlackTeamPlayers.Add(Utilities.ConvertPlayer(playerList.blackTeamPlayers[i]));

        // winState 2 is a draw. Otherwise the white team wins if its id equals winnerId, and any
        // other winner id counts as a win for black.
        Result = gameEnd.winState == 2 ? WinTeam.Draw : (gameEnd.winnerId == playerList.whiteTeamId ? WinTeam.TeamA : WinTeam.TeamB);
        Annotator = PlayerInfo.Instance.name;
        FEN = boardSetup.initialFen;
        boardID = boardSetup.boardId;
        Duration = boardSetup.gameTime;
        IncrementTime = boardSetup.incrementTime;
        setSubVariation();
        // Each side gets the winner's rating if its team id equals the winner id, and the loser's
        // rating otherwise.
        WhiteResultRating = gameEnd.winnerId == playerList.whiteTeamId ? gameEnd.winnerTeamRating : gameEnd.loserTeamRating;
        BlackResultRating = gameEnd.winnerId == playerList.blackTeamId ? gameEnd.winnerTeamRating : gameEnd.loserTeamRating;
        ResultReason = (WinType)gameEnd.winType;
        GameVariant = (GameVariation)boardSetup.gameVariation;
        GameType = gameType;

        MovesList.Add(new List<object>()); //Tag
        MovesList.Add(new List<object>()); //Value
        MovesList.Add(new List<object>()); //Is Visited

        if (moveTimeList != null)
        {
            int roundMovesDataCount = currentMoveList.Count;
            int totalMoveTime = moveTimeList.Count;
            // k counts half-moves across both columns, so each move takes the next entry in
            // moveTimeList.
            int k = 0;
            for (int i = 0; i < roundMovesDataCount; i++)
            {
                if (currentMoveList[i][0] != null && currentMoveList[i][0].Length > 0)
                {
                    MovesList[0].Add(TAG_MOVES);
                    MovesList[1].Add(addMoveNumberIndex(currentMoveList[i][0], i + 1));
                    MovesList[2].Add(initialVisitState);
                    addMoveTime(k++, moveTimeList, totalMoveTime, initialVisitState);
                }

                if (currentMoveList[i][1] != null && currentMoveList[i][1].Length > 0)
                {
                    MovesList[0].Add(TAG_MOVES);
                    MovesList[1].Add(addMoveNumberIndex(currentMoveList[i][1], i + 1));
                    MovesList[2].Add(initialVisitState);
                    addMoveTime(k++, moveTimeList, totalMoveTime, initialVisitState);
                }
            }
        }
    }

    /// <summary>
    /// Adds a clock comment for move j, but only for institution 1 and only if a time exists for
    /// that index. 388,000 ms gives 0 h, 6 min, 28 s and 0 tenths, written as "[%clk 0:06:28.0]";
    /// the digit after the dot is tenths of a second.
    /// </summary>
    private void addMoveTime(int j, List<long> moveTimeList, int totalMoveTime, NodeVisitState initialVisitState)
    {
        if (GlobalData.Instance.CurrentInstitutionID == 1 && j < totalMoveTime)
        {
            long timeInMillis = moveTimeList[j];
            long millis = (timeInMillis % 1000) / 100;
            long hours = (timeInMillis / (1000 * 60 * 60)) % 86400;
            long minutes = (timeInMillis / (1000 * 60)) % 60;
            long seconds = (timeInMillis / 1000) % 60;
            string timeStr = hours + ":" + (minutes > 9 ? "" : "0") + minutes+ ":" + (seconds > 9 ? "" : "0") + seconds + "." + millis;
            MovesList[0].Add(TAG_ANNOTATION);
            MovesList[1].Add("[%clk "+ timeStr +"]");//[%clk 0:06:28.0]
            MovesList[2].Add(initialVisitState);
        }
    }

    /// <summary>
    /// Builds the same record from a completed-game response. Moves arrive as a FEN list from
    /// ChessMoveUtils.GetFenList, each followed by its clock comment. The player lists are assigned
    /// directly, so this instance shares those list objects with the response.
    /// </summary>
    public void CreatePGNLinkData(CompletedGameInfoResponse completedGame, NodeVisitState initialVisitState)
    {
        clearAll();
        LoadedDataType = LoadedDataTypeEnum.CompletedGame;
        //............Save PGN..........
        if (completedGame.tID > 0)
        {
            //event details
            EventName = completedGame.tName;
            EventID = completedGame.tID;
            // If the date is malformed, the error is logged and the field keeps the empty value
            // set by clearAll.
            try { EventDate = completedGame.tStartDate.Split(ValueConstants.SPACE_SPLIT_OPTION, StringSplitOptions.RemoveEmptyEntries)[0].Replace('-', '.'); } catch(Exception) { Debug.LogError("Error while creating event date."); }
            EventType = "Online Tournament";
            TableNumber = completedGame.tTableNo;
            EventRounds = completedGame.tTotalRounds;
            EventCountry = "India";
            RoundList = new List<int>() { completedGame.tRoundNo };
        }
        else
        {
            EventName = "Practice";
            RoundList = new List<int>();//This can't be null
        }
        Site = "EvteFen";
        try{ Date = completedGame.gameEndDate.Split(ValueConstants.SPACE_SPLIT_OPTION, StringSplitOptions.RemoveEmptyEntries)[0].Replace('-', '.'); } catch (Exception) { Debug.LogError("Error while setting Completed Date."); }

        WhiteTeamPlayers = completedGame.whiteTeamPlayers;
        BlackTeamPlayers = completedGame.blackTeamPlayers;
        Result = completedGame.winState == 2 ? WinTeam.Draw : (completedGame.winnerId == completedGame.whiteTeamId ? WinTeam.TeamA : WinTeam.TeamB);
        Annotator = PlayerInfo.Instance.name;
        FEN = completedGame.initialFen != null ? completedGame.initialFen : "rnbqkbnr/pppppppp/8/8/8/8/PPPPPPPP/RNBQKBNR w KQkq - 0 1 - - -";
        boardID = completedGame.boardId;
        Duration = completedGame.gameTime;
        IncrementTime = completedGame.incrementTime;
        setSubVariation();
        WhiteResultRating = completedGame.winnerId == completedGame.whiteTeamId ? completedGame.winnerTeamRating : completedGame.loserTeamRating;
        BlackResultRating = completedGame.winnerId == completedGame.blackTeamId ? completedGame.winnerTeamRating : completedGame.loserTeamRating;
        ResultReason = (WinType)completedGame.winType;
        GameVariant = (GameVariation)completedGame.gameVariation;
        GameType = (GameType)completedGame.gameType;
        category = completedGame.tCategoryName;

        MovesList.Add(new List<object>()); //Tag
        MovesList.Add(new List<object>()); //Value
        MovesList.Add(new List<object>()); //Is Visited

        List<string> moveFenList = ChessMoveUtils.GetFenList(FEN, completedGame.moveList, false);
        int moveCount = moveFenList.Count;
        int movTimeListCount = completedGame.moveTimeList.Count;
        for (int i = 0; i < moveCount; i++)
        {
            MovesList[0].Add(TAG_MOVES);
            MovesList[1].Add(moveFenList[i]);
            MovesList[2].Add(initialVisitState);
            addMoveTime(i, completedGame.moveTimeList, movTimeListCount, initialVisitState);
        }
    }

    /// <summary>
    /// Pads a FEN to the nine fields that move nodes use, taking any missing fields from the
    /// default start string, then writes moveCount into field 5, the full-move number. A six-field
    /// FEN gains "- - -", and fields past the ninth are dropped.
    /// </summary>
    private string addMoveNumberIndex(string fenString, int moveCount)
    {
        string[] fenSplit = fenString.Split(ValueConstants.SPACE_SPLIT_OPTION, StringSplitOptions.RemoveEmptyEntries);
        int fenSplitLen = fenSplit.Length;
        int fenLen = "rnbqkbnr/pppppppp/8/8/8/8/PPPPPPPP/RNBQKBNR w KQkq - 0 1 - - -".Split(ValueConstants.SPACE_SPLIT_OPTION, StringSplitOptions.RemoveEmptyEntries).Length;
        if (fenSplitLen < fenLen)
        {
            string[] newFenSplit = "rnbqkbnr/pppppppp/8/8/8/8/PPPPPPPP/RNBQKBNR w KQkq - 0 1 - - -".Split(ValueConstants.SPACE_SPLIT_OPTION, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < fenSplitLen; i++) { newFenSplit[i] = fenSplit[i]; }
            fenSplit = newFenSplit;
        }
        fenSplit[5] = "" + moveCount;
        fenString = fenSplit[0];
        for (int i = 1; i < fenLen; i++)
        {
            fenString += (" " + fenSplit[i]);
        }
        return fenString;
    }
    #endregion

    #region Course Question
    /// <summary>
    /// Exports the record as a question of type T with an item of type U; the casts through object
    /// let one generic method fill either the course or the coaching variant. Questions of type
    /// None carry only the PGN text. Other types carry their fields, copied arrows and answers, the
    /// selected squares and a puzzleResult code that is the reverse of the one SetData reads.
    /// </summary>
    public T GetQuestion<T, U>() where T : BaseQuestion, new() where U : BaseQuestionListItem, new()
    {
        T question = new T();
        U answerList = new U();
        if (question is CourseQuestion)
            ((CourseQuestion)(object)question).questionItem = (CourseQuestionListItem)(object)answerList;
        else if (question is OnlineCoachingQuestion)
            ((OnlineCoachingQuestion)(object)question).questionItem = (CoachingQuestionListItem)(object)answerList;

        answerList.qID = QuestionID;
        answerList.fileID = FileID;
        answerList.indexValue = Index;
        answerList.type = (int)QuestionType;
        if (QuestionType == CourseQuestionType.None)
            question.pgn = GetPGNString();
        else
        {
            answerList.difficulty = QuestionDifficulty;
            question.title = QuestionTitle;
            question.hint = QuestionHint;
            question.rotateBoard = RotateBoard;
            question.fen = FEN;
            if(question is CourseQuestion)
            {
                ((CourseQuestion)(object)question).arrowList = getArrowList<CourseArrow>();
                ((CourseQuestion)(object)question).answerList = getAnswerList<CourseAnswerVariation>();
                ((CourseQuestion)(object)question).courseSelectedSquare = SelectedSquares == null ? null : new CourseSelectedSquares { squareNameList = SelectedSquares.squareNameList, markColorList = SelectedSquares.markColorList };
            }
            else if (question is OnlineCoachingQuestion)
            {
                ((OnlineCoachingQuestion)(object)question).arrowList = getArrowList<CoachingArrow>();
                ((OnlineCoachingQuestion)(object)question).answerList = getAnswerList<CoachingAnswerVariation>();
                ((OnlineCoachingQuestion)(object)question).coachingSelectedSquare = SelectedSquares == null ? null : new CoachingSelectedSquares { squareNameList = SelectedSquares.squareNameList, markColorList = SelectedSquares.markColorList };
            }

            // For example, white to move with Result TeamB and no mate gives 4.
            if (IsMate) question.puzzleResult = 2;// 1->Won, 2->Mate, 3->Draw, 4-> Lost
            else if (Result == WinTeam.Draw)
                question.puzzleResult = 3;
            else if ((IsWhiteToPlay && Result == WinTeam.TeamA) || (!IsWhiteToPlay && Result == WinTeam.TeamB))
                question.puzzleResult = 1;
            else
                question.puzzleResult = 4;
        }
        return question;
    }
    private List<T> getArrowList<T>() where T : BaseArrow, new()
    {
        List<T> arrowList = new List<T>();
        foreach (var arrow in ArrowList)
            arrowList.Add(new T { arrowColor = arrow.arrowColor, squareNames = arrow.squareNames });
        return arrowList;
    }
    private List<T> getAnswerList<T>() where T : BasePuzzleVariation, new()
    {
        List<T> answerList = new List<T>();
        foreach (var answer in CourseAnswers)
            answerList.Add(new T { isValid = answer.isValid, moveNames = answer.moveNames, moveNotations = answer.moveNotations, variationName = answer.variationName });
        return answerList;
    }
    /// <summary>
    /// Same export for a CoachCourseQuestion. The answers are added as the same objects, while the
    /// arrows are copied.
    /// </summary>
    public CoachCourseQuestion GetCoachCourseQuestion()
    {
        CoachCourseQuestion question = new CoachCourseQuestion();
        question.qID = QuestionID;
        question.fileID = FileID;
        question.indexValue = Index;
        question.type = (int)QuestionType;
        if (QuestionType == CourseQuestionType.None)
            question.pgn = GetPGNString();
        else
        {
            question.difficulty = QuestionDifficulty;
            question.title = QuestionTitle;
            question.hint = QuestionHint;
            question.rotateBoard = RotateBoard;
            question.courseSelectedSquare = (CourseSelectedSquares)SelectedSquares;
            question.fen = FEN;
            question.answerList = new List<CourseAnswerVariation>();
            foreach (CourseAnswerVariation answer in CourseAnswers)
                question.answerList.Add(answer);
            question.arrowList = new List<CourseArrow>();
            foreach (var arrow in ArrowList)
                question.arrowList.Add(new CourseArrow { arrowColor = arrow.arrowColor, squareNames = arrow.squareNames });
            if (IsMate) question.puzzleResult = 2;// 1->Won, 2->Mate, 3->Draw, 4-> Lost
            else if (Result == WinTeam.Draw)
                question.puzzleResult = 3;
            else if ((IsWhiteToPlay && Result == WinTeam.TeamA) || (!IsWhiteToPlay && Result == WinTeam.TeamB))
                question.puzzleResult = 1;
            else
                question.puzzleResult = 4;
        }
        return question;
    }
    #endregion

    /// <summary>
    /// Writes the record as PGN text: the header tags, then the custom question tags, then the
    /// movetext. SetupMoves runs first so that any pending raw movetext is parsed. Course types 0
    /// to 9 write the stored raw movetext; all others expand the tree to FEN nodes if needed and
    /// render it followed by the result token.
    /// </summary>
    public string GetPGNString()
    {
        SetupMoves(LoadedDataType);

        //PGN Format
        //Event
        string pgnString = "";
        pgnString += ("[" + EVENT + " \"" + EventName + "\"]\n");
        //Site
        pgnString += ("[" + SITE + " \"" + Site + "\"]\n");
        //Date
        pgnString += ("[" + DATE + " \"" + Date + "\"]\n");

        //Rounds - 6.1.4
        int roundsCount = RoundList.Count;
        if (roundsCount > 0)
        {
            pgnString += ("[" + ROUND + " \"" + RoundList[0]);
            for (int i = 1; i < roundsCount; i++) pgnString += ("." + RoundList[i]);
            pgnString += ("\"]\n");
        }

        //White Players
        int whitePlayerCount = WhiteTeamPlayers.Count;
        if (whitePlayerCount > 0)
        {
            pgnString += ("[" + WHITE_PLAYER_NAME + " \"" + WhiteTeamPlayers[0].name);
            for (int i = 1; i < whitePlayerCount; i++) pgnString += (":" + WhiteTeamPlayers[i].name);
            pgnString += ("\"]\n");
        }
        //Black Players
        int blackPlayerCount = BlackTeamPlayers.Count;
        if (blackPlayerCount > 0)
        {
            pgnString += ("[" + BLACK_PLAYER_NAME + " \"" + BlackTeamPlayers[0].name);
            for (int i = 1; i < blackPlayerCount; i++) pgnString += (":" + BlackTeamPlayers[i].name);
            pgnString += ("\"]\n");
        }
        //Result
        string results = Result == WinTeam.TeamA ? "1-0" : (Result == WinTeam.TeamB ? "0-1" : "1/2 - 1/2");
        // Any value other than a win for either team is written as the draw string.
        pgnString += ("[" + RESULT + " \"" + results + "\"]\n");

        //White ELO
        if (whitePlayerCount > 0)
        {
            pgnString += ("[" + WHITE_ELO + " \"" + WhiteTeamPlayers[0].rating);
            for (int i = 1; i < whitePlayerCount; i++) pgnString += (":" + WhiteTeamPlayers[i].rating);
            pgnString += ("\"]\n");
        }

        //Black ELO
        if (blackPlayerCount > 0)
        {
            pgnString += ("[" + BLACK_ELO + " \"" + BlackTeamPlayers[0].rating);
            for (int i = 1; i < blackPlayerCount; i++) pgnString += (":" + BlackTeamPlayers[i].rating);
            pgnString += ("\"]\n");
        }

        //White ID
        if (whitePlayerCount > 0)
        {
            pgnString += ("[" + WHITE_PLAYER_ID + " \"" + WhiteTeamPlayers[0].playerId);
            for (int i = 1; i < whitePlayerCount; i++) pgnString += (":" + WhiteTeamPlayers[i].playerId);
            pgnString += ("\"]\n");
        }
        //Black ID
        if (blackPlayerCount > 0)
        {
            pgnString += ("[" + BLACK_PLAYER_ID + " \"" + BlackTeamPlayers[0].playerId);
            for (int i = 1; i < blackPlayerCount; i++) pgnString += (":" + BlackTeamPlayers[i].playerId);
            pgnString += ("\"]\n");
        }
        //Annontator
        if (Annotator != null && Annotator.Length > 0)
            pgnString += ("[" + ANNOTATOR + " \"" + Annotator + "\"]\n");

        //Fen
        pgnString += ("[SetUp \"");
        // SetUp is 1, and a FEN tag is written, only when the board field differs from the start
        // position's board field. A start position with other fields changed is still written as
        // SetUp 0.
        if (fen != null && fen.Length > 0 && (!fen.Split(ValueConstants.SPACE_SPLIT_OPTION, StringSplitOptions.RemoveEmptyEntries)[0].Equals("rnbqkbnr/pppppppp/8/8/8/8/PPPPPPPP/RNBQKBNR w KQkq - 0 1 - - -".Split(ValueConstants.SPACE_SPLIT_OPTION, StringSplitOptions.RemoveEmptyEntries)[0])))
        {
            pgnString += ("1\"]\n");
            pgnString += ("[" + FEN_NAME + " \"" + fen + "\"]\n");
        }
        else
            pgnString += ("0\"]\n");
        if (boardID > 0)
            pgnString += ("[" + BOARD_ID + " \"" + boardID + "\"]\n");
        if (GameVariant != GameVariation.Standard)
            pgnString += ("[" + VARIANT + " \"" + GameVariant + "\"]\n");
        //category
        if (category != null && category.Length > 0)
            pgnString += ("[" + CATEGORY + " \"" + category + "\"]\n");
        // Written in seconds, so 300,000 ms and 2,000 ms give "300+2"; the increment is left out
        // when it is zero.
        pgnString += ("[" + TIME_CONTROL + " \"" + Duration / 1000 + ((IncrementTime > 0) ? "+" + (IncrementTime / 1000) : "") + "\"]\n");

        pgnString += ("[" + WHITE_RESULT_ELO + " \"" + WhiteResultRating + "\"]\n");
        pgnString += ("[" + BLACK_RESULT_ELO + " \"" + BlackResultRating + "\"]\n");
        if (ResultReason != WinType.None)
            pgnString += ("[" + RESULT_REASON + " \"" + ResultReason + "\"]\n");

        //If tournament game
        if (EventID > 0)
        {
            pgnString += ("[" + EVENT_ID + " \"" + EventID + "\"]\n");
            pgnString += ("[" + EVENT_DATE + " \"" + EventDate + "\"]\n");
            pgnString += ("[" + EVENT_TYPE + " \"" + EventType + "\"]\n");
            pgnString += ("[" + TABLE_NUMBER + " \"" + TableNumber + "\"]\n");
            pgnString += ("[" + EVENT_ROUNDS + " \"" + EventRounds + "\"]\n");
            pgnString += ("[" + EVENT_COUNTRY + " \"" + EventCountry + "\"]\n");
        }

        //Custom Question Format
        if (QuestionTitle.Length > 0)
            pgnString += ("[" + Q_TITLE + " \"" + QuestionTitle + "\"]\n");
        if ((int)QuestionType > -1)
            pgnString += ("[" + Q_TYPE + " \"" + (int)QuestionType + "\"]\n");
        if (QuestionDifficulty > 0)
            pgnString += ("[" + Q_DIFFICULTY + " \"" + QuestionDifficulty + "\"]\n");
        if (QuestionID > 0)
            pgnString += ("[" + Q_ID + " \"" + QuestionID + "\"]\n");
        if (Index > 0)
            pgnString += ("[" + INDEX + " \"" + Index + "\"]\n");
        if (RotateBoard)
            pgnString += ("[" + ROTATE_BOARD + " \"Y\"]\n");
        if (QuestionHint.Length > 0)
            pgnString += ("[" + Q_HINT + " \"" + QuestionHint + "\"]\n");
        // A square with no matching color entry falls back to Green; the final space is cut off
        // before the tag is closed.
        if (SelectedSquares != null && SelectedSquares.squareNameList.Count > 0)
        {
            pgnString += ("[" + SELECTED_SQUARES + " \"");
            int moveCount = SelectedSquares.squareNameList.Count;
            for (int i = 0; i < moveCount; i++)
                pgnString += SelectedSquares.squareNameList[i] + "," + (i < SelectedSquares.markColorList.Count ? SelectedSquares.markColorList[i] : "Green") + " ";
            pgnString = pgnString.Substring(0, pgnString.Length - 1) + "\"]\n";
        }
        if (ArrowList.Count > 0)
        {
            pgnString += ("[" + ARROWS + " \"");
            foreach (BaseArrow arrow in ArrowList)
                pgnString += arrow.squareNames + "," + arrow.arrowColor + " ";
            pgnString = pgnString.Substring(0, pgnString.Length - 1) + "\"]\n";
        }

        System.DateTime date = System.DateTime.Now;
        pgnString += ("[Source \"EvteFen\"]\n");
        // Today's date in year.month.day form, with the month and day padded to two digits.
        pgnString += ("[SourceDate \"" + date.Year + "." + ((date.Month < 10) ? "0" : "") + date.Month + "." + ((date.Day < 10) ? "0" : "") + date.Day + "\"]");

        if ((int)QuestionType > -1 && (int)QuestionType < 10)
            pgnString += "\n\n" + rawMovesData + "\n\n";
        else
        {
            GenerateMoveFenList();
            pgnString += "\n\n" + GetPGNMoveListString(MovesList, false) + " " + results + "\n\n";
        }

        return pgnString;
    }

    /// <summary>
    /// Deep copy. Players, and selected squares when there are any, go through a JSON round trip;
    /// arrows and answers are rebuilt as course types; the move tree is copied node by node. fen is
    /// copied directly, bypassing the property, and IsWhiteToPlay is copied alongside it.
    /// </summary>
    public PGNLinkData Clone()
    {
        PGNLinkData pgnLinkData = new PGNLinkData();
        pgnLinkData.EventName = EventName;
        pgnLinkData.Site = Site;
        pgnLinkData.Date = Date;
        foreach (int round in RoundList)
            pgnLinkData.RoundList.Add(round);
        foreach (var player in WhiteTeamPlayers)
            pgnLinkData.WhiteTeamPlayers.Add(Messages.SocketMessageParser.GetMessage<PlayerGameLobby>(player.toJSON()));
        foreach (var player in BlackTeamPlayers)
            pgnLinkData.BlackTeamPlayers.Add(Messages.SocketMessageParser.GetMessage<PlayerGameLobby>(player.toJSON()));
        pgnLinkData.Result = Result;
        pgnLinkData.Annotator = Annotator;
        pgnLinkData.fen = fen;
        pgnLinkData.boardID = boardID;
        pgnLinkData.Duration = Duration;
        pgnLinkData.IncrementTime= IncrementTime;
        pgnLinkData.WhiteResultRating = WhiteResultRating;
        pgnLinkData.BlackResultRating = BlackResultRating;
        pgnLinkData.ResultReason = ResultReason;
        pgnLinkData.SubVariation = SubVariation;
        pgnLinkData.EventID = EventID;
        pgnLinkData.EventDate = EventDate;
        pgnLinkData.EventType = EventType;
        pgnLinkData.TableNumber = TableNumber;
        pgnLinkData.EventRounds = EventRounds;
        pgnLinkData.EventCountry = EventCountry;
        pgnLinkData.category = category;
        pgnLinkData.GameVariant = GameVariant;
        pgnLinkData.GameType = GameType;
        pgnLinkData.QuestionTitle = QuestionTitle;
        pgnLinkData.QuestionType = QuestionType;
        pgnLinkData.QuestionDifficulty = QuestionDifficulty;
        pgnLinkData.QuestionID = QuestionID;
        pgnLinkData.Index = Index;
        pgnLinkData.RotateBoard = RotateBoard;
        pgnLinkData.QuestionHint = QuestionHint;
        if (SelectedSquares != null && SelectedSquares.squareNameList.Count > 0)
        {
            if (SelectedSquares is CoachingSelectedSquares)
                pgnLinkData.SelectedSquares = Messages.SocketMessageParser.GetMessage<CoachingSelectedSquares>(SelectedSquares.toJSON());
            else
                pgnLinkData.SelectedSquares = Messages.SocketMessageParser.GetMessage<CourseSelectedSquares>(SelectedSquares.toJSON());
        }
        foreach (var arrow in ArrowList)
            pgnLinkData.ArrowList.Add(new CourseArrow() { arrowColor = arrow.arrowColor, squareNames = arrow.squareNames });
        pgnLinkData.FileID = FileID;
        foreach (var answer in CourseAnswers)
            pgnLinkData.CourseAnswers.Add(new CourseAnswerVariation { isValid = answer.isValid, moveNames = answer.moveNames, moveNotations = answer.moveNotations, variationName = answer.variationName });
        pgnLinkData.MovesList = cloneMoveList(MovesList);
        pgnLinkData.rawMovesData = rawMovesData;
        pgnLinkData.moveStartNumber = moveStartNumber;
        pgnLinkData.TotalMovesMade = TotalMovesMade;
        pgnLinkData.IsMate = IsMate;
        pgnLinkData.IsWhiteToPlay = IsWhiteToPlay;
        pgnLinkData.IsSelected = IsSelected;
        pgnLinkData.createdFromCourseQuestion = createdFromCourseQuestion;
        pgnLinkData.LoadedDataType = LoadedDataType;

        return pgnLinkData;
    }
    /// <summary>
    /// Copies a tree: it makes as many lists as the source has, copies the tags and visit states,
    /// clones subvariations recursively and copies other values by reference. An empty source gives
    /// an empty tree.
    /// </summary>
    private List<List<object>> cloneMoveList(List<List<object>> moveList)
    {
        List<List<object>> clonedMoveList = new List<List<object>>();

        int moveListCount = moveList.Count;
        if (moveListCount > 0)
        {
            int moveIndex;
            for (int i = 0; i < moveListCount; i++)
                clonedMoveList.Add(new List<object>());
            {
                moveIndex = moveList[0].Count;
                for (int i = 0; i < moveIndex; i++)
                {
                    clonedMoveList[0].Add(moveList[0][i]);
                    clonedMoveList[2].Add(moveList[2][i]);
                    if (TAG_SUBVARIATION.Equals(moveList[0][i]))
                        clonedMoveList[1].Add(cloneMoveList((List<List<object>>)moveList[1][i]));
                    else
                        clonedMoveList[1].Add(moveList[1][i]);
                }
            }
        }

        return clonedMoveList;
    }

    /// <summary>
    /// Resets every field to its default. MovesList ends up with no lists at all, so callers re-add
    /// the three lists before indexing it. fen is set directly, and IsWhiteToPlay is reset to match
    /// the default position.
    /// </summary>
    private void clearAll()
    {
        EventName = "";
        Site = "";
        Date = "";
        RoundList.Clear();
        WhiteTeamPlayers.Clear();
        BlackTeamPlayers.Clear();
        Result = WinTeam.Draw;
        Annotator = "";
        fen = "rnbqkbnr/pppppppp/8/8/8/8/PPPPPPPP/RNBQKBNR w KQkq - 0 1 - - -";
        boardID = 0;
        Duration = 0;
        IncrementTime = 0;
        WhiteResultRating = 0;
        BlackResultRating = 0;
        ResultReason = WinType.None;
        SubVariation = GameSubVariation.Rapid;
        EventID = 0;
        EventDate = "";
        EventType = "";
        TableNumber = 0;
        EventRounds = 0;
        EventCountry = "";
        category = "";
        GameVariant = GameVariation.Standard;
        GameType = GameType.OneVsOne;
        QuestionTitle = "";
        QuestionType = CourseQuestionType.None;
        QuestionDifficulty = 1;
        QuestionID = 0;
        Index = 0;
        RotateBoard = false;
        QuestionHint = "";
        SelectedSquares = null;
        ArrowList.Clear();
        FileID = 0;
        CourseAnswers.Clear();
        SharedGroups.Clear();
        MovesList.Clear();
        rawMovesData = "";
        moveStartNumber = 0;
        TotalMovesMade = 0;
        IsMate = false;
        IsWhiteToPlay = true;
        IsSelected = true;
        createdFromCourseQuestion = false;
        LoadedDataType = LoadedDataTypeEnum.LoadingRawPGN;
    }

    /// <summary>
    /// Visit state stored for each node; GetPGNMoveListString and the HTML move list act on
    /// VisitedForStudents only.
    /// </summary>
    public enum NodeVisitState
    {
        NotVisited,
        VisitedForCoaches,//this may be for both student/coaches
        VisitedForStudents
    }
    /// <summary>
    /// Where the loaded data came from; the loaders set it, and SetupMoves takes it as an argument.
    /// </summary>
    public enum LoadedDataTypeEnum
    {
        CourseQuestion,
        CompletedGame,
        Puzzle,
        LoadingRawPGN
    }
}
