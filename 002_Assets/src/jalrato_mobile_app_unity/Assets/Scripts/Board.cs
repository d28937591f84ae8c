/*
 * Implements the chess board view as a Unity MonoBehaviour: it builds the 64 squares and their
 * coordinate labels, places pooled piece objects from FEN strings, and lays out timers, trophies,
 * captured pieces and the puzzle-creator and coaching panels around the board. Positions flow from
 * a FEN string through SetupInitialBoard into the shared currentBoardSetup array. The public
 * setupBoard then asks BoardUtils for legal moves, check and highlights, while the private
 * overload only places pieces. Moves either apply locally into recordList during recording or
 * analysis, or go to the server as a MakeMoveRequest and come back through MovePawnResponse into
 * MoveList. Awake must run before Start: Start creates the timers that positionSquares moves, and
 * the static instance is set in Awake and cleared in OnDestroy.
 */
using System.Collections.Generic;
using CommonLib;
using Messages;
using UnityEngine;
using UnityEngine.UI;
using static CommonLib.CommonUtils;
using System.Timers;
using DG.Tweening;

/**
 * This class acts like view of the chess board. It maintains all its doings, i.e the drawings of the squares,
 * the pawns, the coordinates and all. It also has a back pointer to the top most level to get the info on the state
 * of the game.
 */
public class Board : MonoBehaviour
{
    /// <summary>
    /// Names the first two fields of a space-split FEN array: index 0 is the piece placement and
    /// index 1 is the side to move.
    /// </summary>
    public enum FenIndex
    {
        BOARD,
        COLOR
    }

    /// <summary>
    /// Set in Awake and cleared in OnDestroy, so Instance returns null before the board wakes or
    /// after it is destroyed.
    /// </summary>
    protected static Board instance;
    /// <summary>
    /// Local Y of the row of spare pieces that setPuzzlePawns lays out below the board in the
    /// puzzle creator.
    /// </summary>
    private const int PUZZLE_CREATOR_Y_POS = -360;

    [SerializeField]
    private RectTransform myTransform;
    [SerializeField]
    private Image boardImage;
    [SerializeField]
    private Image boardFrame;
    [SerializeField]
    private GameObject squaresHolder;
    [SerializeField]
    private GameObject pawnsLayer;
    [SerializeField]
    private GameObject notationLayer;
    [SerializeField]
    private Text notationText;
    [SerializeField]
    private GameObject timerLayer;
    [SerializeField]
    private CapturedPieces wCapturedPieces;
    [SerializeField]
    private CapturedPieces bCapturedPieces;
    [SerializeField]
    private Image disableBoard;

    [SerializeField]
    private Image puzzleCreatorPanel;
    [SerializeField]
    private Text puzzleQuestionText;
    [SerializeField]
    private GameObject analysisWatermark;
    [SerializeField]
    private Image whiteWinTrophy;
    [SerializeField]
    private Image blackWinTrophy;
    [SerializeField]
    private Image whiteDrawTrophy;
    [SerializeField]
    private Image blackDrawTrophy;
    [SerializeField]
    private Image selectedPawnWatermark;
    [SerializeField]
    private Image selectedPawnHighlight;
    [SerializeField]
    private InputField puzzleDescriptionInput;
    [SerializeField]
    private CountDownTimer puzzleTimeTaken;
    [SerializeField]
    private Text puzzleSolveStatus;
    [SerializeField]
    private PuzzleDescriptionDisplayHolder puzzleDescriptionDisplayHolder;
    [SerializeField]
    private MarkSquaresButton markSquaresButton;
    [SerializeField]
    private ArrowDrawPanel arrowDrawPanel;

    [SerializeField]
    GameObject identifyChessmen;
    [SerializeField]
    Image whiteIdentifyPiece;
    [SerializeField]
    Image blackIdentifyPiece;

    [SerializeField]
    CoachingPanel coachingPanel;

    //puzzle creator
    [SerializeField]
    Text pickPieceText;
    [SerializeField]
    Image pickPieceImage;
    [SerializeField]
    Image castlingRook1;
    [SerializeField]
    Image castlingRook2;
    [SerializeField]
    Image castlingKing;
    [SerializeField]
    Image moveColorKnight;
    [SerializeField]
    GameObject prevButton;
    [SerializeField]
    GameObject nextButton;
    /// <summary>
    /// Manual castling choices from the castling popup. They start true and can only remove rights
    /// in GetCurrentBoardFENArray; they never add a right the piece layout does not allow.
    /// </summary>
    private bool manualWhiteCastleKingSide = true;
    private bool manualWhiteCastleQueenSide = true;
    private bool manualBlackCastleKingSide = true;
    private bool manualBlackCastleQueenSide = true;
    /// <summary>
    /// Holds either the sentinel "No En Passant" or a target square built by getEnPassantList.
    /// GetCurrentBoardFENArray writes "-" for the sentinel.
    /// </summary>
    private string choosenEnPassant = "No En Passant";
    /// <summary>
    /// Selects which half of PUZZLE_CREATOR_PAWNS the spare row shows; OnPickPawnClick and right
    /// clicks in free movement toggle it.
    /// </summary>
    private bool pickWhitePiece = true;
    /// <summary>
    /// The first six entries are uppercase and the last six lowercase. setPuzzlePawns shows Count /
    /// 2 = 6 of them and starts at offset 6 for the lowercase set.
    /// </summary>
    private readonly List<string> PUZZLE_CREATOR_PAWNS = new List<string>()
    {
        "K",
        "Q",
        "R",
        "N",
        "B",
        "P",
        "k",
        "q",
        "r",
        "n",
        "b",
        "p"
    };

    /// <summary>
    /// The full FEN string last accepted by SetupInitialBoard; setupBoard falls back to it when
    /// MoveList is empty.
    /// </summary>
    public string InitialFEN { get; private set; } = "";
    /// <summary>
    /// Pool of piece objects. Board pieces and spare creator pieces are active entries, and
    /// inactive entries are reused before new prefabs are created.
    /// </summary>
    private List<SinglePawn> pawnsList = new List<SinglePawn>();
    /// <summary>
    /// Each entry is a pair of position strings. Index 1 stays null until the second move of the
    /// pair is played, which NextMoveColor reads, and setupBoard splits the newest non-null slot to
    /// restore the board.
    /// </summary>
    public List<string[]> MoveList { get; } = new List<string[]>();
    /// <summary>
    /// Same pair layout as MoveList, used for recording and analysis moves. SetRecordList can
    /// replace it with a list owned by the caller.
    /// </summary>
    private List<string[]> recordList = new List<string[]>();
    public string MoveColor { get; set; } = "w";
    /// <summary>
    /// The live FEN split into fields. After SetupInitialBoard it has the template's nine fields:
    /// the six standard ones, then three more where field 7 holds the last move used for
    /// highlighting.
    /// </summary>
    private string[] currentBoardSetup = new string[] { };
    /// <summary>
    /// Drives positionSquares. Flipping it mirrors the squares and swaps the timers, trophies and
    /// captured-piece rows between top and bottom.
    /// </summary>
    public bool WhiteAtTheBottom { get; private set; } = true;
    /// <summary>
    /// Separate target list for movePawn during PlayMoveList, so playback never adds to MoveList or
    /// recordList.
    /// </summary>
    private List<string[]> playList = new List<string[]>();
    private System.Timers.Timer playTimer = new System.Timers.Timer();
    /// <summary>
    /// The side this player moves in a game. In the puzzle creator it also supplies the
    /// side-to-move field of GetCurrentBoardFENArray, and OnMoveColorClick toggles it.
    /// </summary>
    private bool amIWhite = true;
    private List<Text> rowText = new List<Text>();
    private List<Text> columnText = new List<Text>();
    /// <summary>
    /// The side-to-move field of the FEN given to SetupInitialBoard; NextMoveColor returns it when
    /// no move has been played.
    /// </summary>
    public string FirstMoveColor { get; private set; } = "";

    private BaseSolvePlayer solvedPlayer;
    private PuzzleRatingCalculation ratingCalculation;
    private BoardUtils boardUtils;
    private bool isRecording;
    private bool isAnalysis;
    private SinglePawn selectedPawn;
    private Timer whiteTimer;
    private Timer blackTimer;
    /// <summary>
    /// Size of the first created square, which all square, label and spare-piece spacing relies on,
    /// so all squares are assumed to share it.
    /// </summary>
    private Vector2 squareSize;

    /// <summary>
    /// Sets the static instance and creates BoardUtils before anything else, since Start and the
    /// property setters used later depend on both.
    /// </summary>
    private void Awake()
    {
        instance = this;
        boardUtils = new BoardUtils();
        RemovePuzzleCreatorView();

        // Watchdog for a move request. makeMovePawnRequest starts it, and MovePawnResponse stops
        // it if the server answers within ten seconds.
        moveResponseTimer = new System.Timers.Timer();
        //Setting the periodic event to 10 seconds
        moveResponseTimer.Interval = 10 * 1000;
        // On timeout the timer stops itself, making it one-shot. If a game board is open, the
        // player join is sent again for that board id.
        moveResponseTimer.Elapsed += delegate
        {
            moveResponseTimer.Stop();
            if (BaseController.Instance is GameTableController && GameTableController.Instance.BoardID > 0)
            {
                BaseController.Instance.SendPlayerJoin(GameTableController.Instance.BoardID);
            }
        };
        // Created stopped, so the watchdog only runs between a move request and its response.
        moveResponseTimer.Stop();
    }

    /// <summary>
    /// Drops the controlling coach, detaches the free-movement callback and stops any move
    /// playback. An exception in these steps is only logged, so instance is still cleared
    /// afterwards.
    /// </summary>
    private void OnDestroy()
    {
        try
        {
            GameTableController.Instance.ControllingCoachID = -1;
            FreeMovementBoardChangeCallback = null;
            StopMoveList();
        }
        catch (System.Exception e)
        {
            Debug.Log(e.Message);
        }
        instance = null;
    }


    //property to retrieve the reference of the Board
    public static Board Instance
    {
        get
        {
            return instance;
        }
    }

    public GenericCallback PrevClickCallback { get; set; }

    public GenericCallback NextClickCallback { get; set; }

    public List<Square> SquaresList { get; private set; }

    /// <summary>
    /// True while PlayMoveList is animating. makeMovePawnRequest ignores moves and
    /// UpdateMoveNotation skips notation while it is set.
    /// </summary>
    public bool IsPlayingMove { get; private set; }

    private SinglePawn preMovePawn;
    /// <summary>
    /// When true, NextMoveColor and NextRecordMoveColor ignore the move history and return
    /// FirstMoveColor, so one side keeps moving.
    /// </summary>
    public bool MoveSingleSideChessmen { get; set; }

    private Square preMoveEndSquare;
    public GenericCallback FreeMovementBoardChangeCallback { get; set; }
    public GenericCallback MoveColorChangedCallback { get; set; }
    public GenericCallback FreeMovementToggleCallback { private get; set; }
    public delegate void MovePawnRequestDelegate(string moveName, string moveNotation);

    // Use this for initialization
    void Start()
    {
        // The timers are created before createSquares because positionSquares moves them at its
        // end. GameTableController.BoardIsReady is called only once squares and labels exist.
        PrefabHandler.Instance.getSingleTonPrefabs<PawnPromotionPopup>(PopupLayer.Instance.Layer1);
        whiteTimer = PrefabHandler.Instance.getNewPrefab<Timer>(timerLayer.transform);
        blackTimer = PrefabHandler.Instance.getNewPrefab<Timer>(timerLayer.transform);
        IsBoardVisible = true;
        puzzleTimeTaken.gameObject.SetActive(false);
        puzzleSolveStatus.gameObject.SetActive(false);
        puzzleDescriptionDisplayHolder.gameObject.SetActive(false);
        prevButton.SetActive(false);
        nextButton.SetActive(false);
        EnableMarkSquaresButton = false;

        identifyChessmen.SetActive(false);
        coachingPanel.gameObject.SetActive(false);

        ClearAllArrows();
        createSquares();

        // Reads the spectator state from the table controller; the IsSpectator setter only
        // switches the analysis watermark and flag.
        IsSpectator = GameTableController.Instance.IsSpectator;

        //done here to set hint text
        string hintText = "Give additional information about the puzzle...";
        if (GameTableController.Instance.IsOnlineCoaching)
        {
            hintText = "Enter the Current Coaching Topic...";
        }
        else if (GameTableController.Instance.CoursePanel)
        {
            hintText = "Enter Course Question...";
        }

        if (GlobalData.Instance.IsLandscape)
        {
            ViewUtils.SetYPos(puzzleTimeTaken.transform, 340);
        }
        puzzleDescriptionInput.placeholder.GetComponent<Text>().text = hintText;

        GameTableController.Instance.BoardIsReady();
        if (GlobalData.Instance.IsLandscape)
        {
            SetLandscapeBoardDimension();
        }
    }

    /// <summary>
    /// Fits the board and every visible widget around it into TopBG in landscape. A game board
    /// (BoardID &gt; 0) just gets a fixed 1.3 scale.
    /// </summary>
    public void SetLandscapeBoardDimension()
    {
        if (GlobalData.Instance.IsLandscape)
        {
            //multiplying factor is purely added for visualization
            if (GameTableController.Instance.BoardID > 0)
            {
                SetScale(1.3f);
            }
            else
            {
                float heightToFit = GameTableController.Instance.TopBG.sizeDelta.y;
                float heightMargin = 5;
                float widthToFit = GameTableController.Instance.TopBG.sizeDelta.x;
                Vector3 fullBoardSize = FullBoardSize;
                // In enlarged view the side widgets are ignored vertically, so the span is just
                // the board itself: half its height above and below the center.
                if (EnlargedView)
                {
                    fullBoardSize.y = myTransform.sizeDelta.y * 0.5f;
                    fullBoardSize.z = -fullBoardSize.y;
                }

                // TopBG height is compared with the board's full width, and TopBG width with its
                // top-to-bottom span. The smaller ratio, reduced by 5/200 = 2.5%, becomes the
                // scale. Example: 900 / 800 = 1.125 and 1200 / 1000 = 1.2, so the scale is 1.125 ×
                // 0.975 ≈ 1.097.
                float heightScale = heightToFit / fullBoardSize.x;
                float topYDiff = fullBoardSize.y - fullBoardSize.z;
                float widthScale = widthToFit / (topYDiff);

                //taking the smaller one as scale so that the children are NOT clipped
                float scale = ((heightScale < widthScale) ? heightScale : widthScale) * (1 - heightMargin / 200);

                float scaledWidth = fullBoardSize.x * scale;
                float scaledTopYDiff = (topYDiff) * scale;

                //new Board position = TopBG left edge and TopBG(Bottom) top edge
                float xPos = GameTableController.Instance.TopBG.localPosition.x - (scaledWidth - myTransform.sizeDelta.x * scale) * 0.5f;
                // x moves left by half of how much the scaled full width exceeds the scaled board.
                // y moves by the scaled midpoint of top and bottom edges, so the whole group sits
                // centered on TopBG.
                float yPos = GameTableController.Instance.TopBG.localPosition.y - (((fullBoardSize.y * scale) + (fullBoardSize.z * scale)) * 0.5f);
                SetBoardPosition(xPos, yPos);

                SetScale(scale);
            }
        }
    }

    public void SetScale(float scale)
    {
        transform.localScale = new Vector3(scale, scale);
    }

    public void SetBoardPosition(float xPos, float yPos)
    {
        ViewUtils.SetPosition(transform, xPos, yPos);
    }

    public void SetBoardY(float yPos)
    {
        ViewUtils.SetYPos(transform, yPos);
    }

    /// <summary>
    /// Registers puzzle-creator keyboard shortcuts with ShortcutsLayer.
    /// removePuzzleCreatorShortcuts removes callbacks by key combination, so a combination changed
    /// here must also be changed in that list.
    /// </summary>
    private void addPuzzleCreatorShortcuts()
    {
        List<ShortcutsLayer.ShortcutCallback> callbacks = new List<ShortcutsLayer.ShortcutCallback>()
            {
                new ShortcutsLayer.ShortcutCallback()
                {
                    callback = delegate {
                        // Writes the current creator position as one FEN string to the system
                        // clipboard through the clipboard property.
                        clipboard = GetCurrentBoardFENString();
                    },
                    keyCombinations = new List<KeyCode>(){KeyCode.LeftControl, KeyCode.C},
                    description = "Copy Current Board to FEN"
                },
                new ShortcutsLayer.ShortcutCallback()
                {
                    callback = delegate {
                        // Hands the clipboard text to the table controller's paste handler, with
                        // false as its second argument.
                        GameTableController.Instance.OnFENPaste(clipboard, false);
                    },
                    keyCombinations = new List<KeyCode>(){KeyCode.LeftControl, KeyCode.V},
                    description = "Paste Copied FEN"
                },
                new ShortcutsLayer.ShortcutCallback()
                {
                    callback = delegate {
                        OnFullBoardClick(true);
                    },
                    keyCombinations = new List<KeyCode>(){KeyCode.LeftAlt, KeyCode.F},
                    description = "Setup Full Board"
                },
                new ShortcutsLayer.ShortcutCallback()
                {
                    callback = delegate {
                        OnClearBoardClick();
                    },
                    keyCombinations = new List<KeyCode>(){KeyCode.LeftAlt, KeyCode.Delete},
                    description = "Clear the Board"
                },
                new ShortcutsLayer.ShortcutCallback()
                {
                    callback = delegate {
                        selectPuzzlePawn("K");
                    },
                    keyCombinations = new List<KeyCode>(){KeyCode.LeftAlt, KeyCode.K},
                    description = "Select King"
                },
                new ShortcutsLayer.ShortcutCallback()
                {
                    callback = delegate {
                        selectPuzzlePawn("Q");
                    },
                    keyCombinations = new List<KeyCode>(){KeyCode.LeftAlt, KeyCode.Q},
                    description = "Select Queen"
                },
                new ShortcutsLayer.ShortcutCallback()
                {
                    callback = delegate {
                        selectPuzzlePawn("B");
                    },
                    keyCombinations = new List<KeyCode>(){KeyCode.LeftAlt, KeyCode.B},
                    description = "Select Bishop"
                },
                new ShortcutsLayer.ShortcutCallback()
                {
                    callback = delegate {
                        selectPuzzlePawn("N");
                    },
                    keyCombinations = new List<KeyCode>(){KeyCode.LeftAlt, KeyCode.N},
                    description = "Select Knight"
                },
                new ShortcutsLayer.ShortcutCallback()
                {
                    callback = delegate {
                        selectPuzzlePawn("R");
                    },
                    keyCombinations = new List<KeyCode>(){KeyCode.LeftAlt, KeyCode.R},
                    description = "Select Rook"
                },
                new ShortcutsLayer.ShortcutCallback()
                {
                    callback = delegate {
                        selectPuzzlePawn("P");
                    },
                    keyCombinations = new List<KeyCode>(){KeyCode.LeftAlt, KeyCode.P},
                    description = "Select Pawn"
                },
                new ShortcutsLayer.ShortcutCallback()
                {
                    callback = delegate {
                        OnPickPawnClick();
                    },
                    keyCombinations = new List<KeyCode>(){KeyCode.LeftAlt, KeyCode.C},
                    description = "Change Piece Color"
                },
                new ShortcutsLayer.ShortcutCallback()
                {
                    callback = delegate {
                        OnCastlingClick();
                    },
                    keyCombinations = new List<KeyCode>(){KeyCode.LeftControl, KeyCode.LeftAlt, KeyCode.C},
                    description = "Change Castling Options"
                },
                new ShortcutsLayer.ShortcutCallback()
                {
                    callback = delegate {
                        OnEnPassantClick();
                    },
                    keyCombinations = new List<KeyCode>(){KeyCode.LeftControl, KeyCode.LeftAlt, KeyCode.N},
                    description = "Change En-Passant Options"
                },
                new ShortcutsLayer.ShortcutCallback()
                {
                    callback = delegate {
                        OnMoveColorClick();
                    },
                    keyCombinations = new List<KeyCode>(){KeyCode.LeftControl, KeyCode.LeftAlt, KeyCode.M},
                    description = "Change First Move Color"
                }
            };
        ShortcutsLayer.Instance.AddShortcutCallback(callbacks);
    }

    /// <summary>
    /// Picks the first active piece that has no square, meaning a spare in the creator row, whose
    /// name matches ignoring case. The same key therefore selects whichever color the spare row
    /// currently shows; with no match the selection is unchanged.
    /// </summary>
    private void selectPuzzlePawn(string pawnName)
    {
        foreach (SinglePawn pawn in pawnsList)
        {
            if (pawn.gameObject.activeSelf && pawn.MySquare == null && pawn.PawnName.Equals(pawnName, System.StringComparison.CurrentCultureIgnoreCase))
            {
                SelectedPawn = pawn;
                break;
            }
        }
    }

    /// <summary>
    /// Removal is matched by key combination, not by callback, so each entry must equal a
    /// combination registered in addPuzzleCreatorShortcuts.
    /// </summary>
    private void removePuzzleCreatorShortcuts()
    {
        List<List<KeyCode>> keyCombinations = new List<List<KeyCode>>()
        {
            new List<KeyCode>(){KeyCode.LeftControl, KeyCode.V},
            new List<KeyCode>(){KeyCode.LeftAlt, KeyCode.F},
            new List<KeyCode>(){KeyCode.LeftAlt, KeyCode.Delete},
            new List<KeyCode>(){KeyCode.LeftAlt, KeyCode.K},
            new List<KeyCode>(){KeyCode.LeftAlt, KeyCode.Q},
            new List<KeyCode>(){KeyCode.LeftAlt, KeyCode.B},
            new List<KeyCode>(){KeyCode.LeftAlt, KeyCode.N},
            new List<KeyCode>(){KeyCode.LeftAlt, KeyCode.R},
            new List<KeyCode>(){KeyCode.LeftAlt, KeyCode.P},
            new List<KeyCode>(){KeyCode.LeftAlt, KeyCode.C},
            new List<KeyCode>(){KeyCode.LeftControl, KeyCode.LeftAlt, KeyCode.C},
            new List<KeyCode>(){KeyCode.LeftControl, KeyCode.LeftAlt, KeyCode.N},
            new List<KeyCode>(){KeyCode.LeftControl, KeyCode.LeftAlt, KeyCode.M}
        };
        ShortcutsLayer.Instance.RemoveShortcutCallback(keyCombinations);
    }

    /// <summary>
    /// Wraps GUIUtility.systemCopyBuffer, the operating system clipboard.
    /// </summary>
    private string clipboard
    {
        get
        {
            return GUIUtility.systemCopyBuffer;
        }
        set
        {
            GUIUtility.systemCopyBuffer = value;
        }
    }

    /// <summary>
    /// Stored per player id in local storage. The getter first forces the value to false for anyone
    /// who is not the controlling coach, so only that coach can read true.
    /// </summary>
    public bool EnlargedView
    {
        get
        {
            if (!GameTableController.Instance.AmIControllingCoach)
            {
                LocalStorageUtils.storeLocally("EnlargedBoard" + PlayerInfo.Instance.playerId, false);
            }
            return LocalStorageUtils.getBooleanValue("EnlargedBoard" + PlayerInfo.Instance.playerId);
        }
        set
        {
            LocalStorageUtils.storeLocally("EnlargedBoard" + PlayerInfo.Instance.playerId, value);
            // The coaching panel's enlarge icons are refreshed only while the panel is shown.
            if (coachingPanel.gameObject.activeSelf)
            {
                coachingPanel.SetEnlargeIcons();
            }
        }
    }
    /// <summary>
    /// Returns x = total width including any part of the coaching panel beyond the board, y = top
    /// edge and z = bottom edge. It starts from the board's own half height and pushes the edges
    /// out for each visible widget. Example: an 800×800 board starts at (800, 400, -400).
    /// </summary>
    public Vector3 FullBoardSize
    {
        get
        {
            float pieceHeight = myTransform.sizeDelta.y * 0.5f;
            Vector2 bottomLimit = new Vector2(pieceHeight, -pieceHeight);
            float fullWidth = myTransform.sizeDelta.x;
            if (coachingPanel.gameObject.activeSelf)
            {
                // Adds how far the panel's far edge reaches past the board edge. Example: board
                // 800 wide and panel 300 wide at x = -600 gives 150 + 600 - 400 = 350 extra, 1150
                // in total.
                fullWidth += ((RectTransform)coachingPanel.transform).sizeDelta.x * 0.5f + System.Math.Abs(coachingPanel.transform.localPosition.x) - myTransform.sizeDelta.x * 0.5f;
            }
            if (puzzleDescriptionInput.gameObject.activeSelf)
            {
                bottomLimit = getBoardEdge(bottomLimit, (RectTransform)puzzleDescriptionInput.transform);
            }
            if (puzzleSolveStatus.gameObject.activeSelf && puzzleSolveStatus.text.Length > 0)
            {
                bottomLimit = getBoardEdge(bottomLimit, (RectTransform)puzzleSolveStatus.transform);
            }
            if(puzzleQuestionText.gameObject.activeSelf && puzzleQuestionText.text.Length > 0)
            {
                bottomLimit = getBoardEdge(bottomLimit, (RectTransform)puzzleQuestionText.transform);
            }
            // The creator panel counts while it is shown or whenever this user is the controlling
            // coach. It reserves 1.5 times its height plus 5 instead of half its height.
            if (puzzleCreatorPanel.gameObject.activeSelf || GameTableController.Instance.AmIControllingCoach)
            {
                bottomLimit = getBoardEdge(bottomLimit, (RectTransform)puzzleCreatorPanel.transform, 1.5f, 5f);
            }
            if (puzzleTimeTaken.gameObject.activeSelf)
            {
                bottomLimit = getBoardEdge(bottomLimit, (RectTransform)puzzleTimeTaken.transform);
            }
            if (whiteWinTrophy.gameObject.activeSelf)
            {
                bottomLimit = getBoardEdge(bottomLimit, (RectTransform)whiteWinTrophy.transform);
            }
            else if (whiteDrawTrophy.gameObject.activeSelf)
            {
                bottomLimit = getBoardEdge(bottomLimit, (RectTransform)whiteDrawTrophy.transform);
                bottomLimit = getBoardEdge(bottomLimit, (RectTransform)blackDrawTrophy.transform);
            }
            else if(blackWinTrophy.gameObject.activeSelf)
            {
                bottomLimit = getBoardEdge(bottomLimit, (RectTransform)blackWinTrophy.transform);
            }

            // Both timers are counted whenever the white one is shown, since they are shown and
            // hidden together in this class.
            if (whiteTimer != null && whiteTimer.gameObject.activeSelf)
            {
                bottomLimit = getBoardEdge(bottomLimit, (RectTransform)whiteTimer.transform);
                bottomLimit = getBoardEdge(bottomLimit, (RectTransform)blackTimer.transform);
            }
            

            return new Vector3(fullWidth, bottomLimit.x, bottomLimit.y);
        }
    }

    /// <summary>
    /// A widget above the center (y &gt; 0) moves the top edge to max(top, widget y) plus the
    /// extension; otherwise the bottom edge moves to min(bottom, widget y) minus it. Example: top
    /// 400, widget at y 420 and 40 high with the default 0.5 gives 440.
    /// </summary>
    private Vector2 getBoardEdge(Vector2 currentEdge, RectTransform transform, float heightPercent = 0.5f, float delta = 0f)
    {
        float topY = transform.localPosition.y;
        float bottomYExtended = transform.sizeDelta.y * heightPercent + delta;
        if (topY > 0)
        {
            currentEdge.x = ((currentEdge.x > topY) ? currentEdge.x : topY) + bottomYExtended;
        }
        else
        {
            currentEdge.y = ((currentEdge.y < topY) ? currentEdge.y : topY) - bottomYExtended;
        }
        return currentEdge;
    }

    /// <summary>
    /// Creates all 64 squares and one label per column and row, cloned from the notationText
    /// template, which is then hidden. positionSquares places them.
    /// </summary>
    void createSquares()
    {
        SquaresList = PrefabHandler.Instance.getPrefabList<Square>(64, squaresHolder.transform);
        squareSize = SquaresList[0].GetComponent<RectTransform>().sizeDelta;

        for (int a = 0; a < GameConstants.TOTAL_COLUMNS; a++)
        {
            Text text = Instantiate(notationText);
            text.text = GameConstants.COLUMN_NAMES[a];
            text.transform.SetParent(notationLayer.transform, false);
            columnText.Add(text);
        }

        for (int a = 0; a < GameConstants.TOTAL_ROWS; a++)
        {
            Text text = Instantiate(notationText);
            text.text = GameConstants.ROW_NAMES[a];
            text.transform.SetParent(notationLayer.transform, false);
            rowText.Add(text);
        }
        notationText.gameObject.SetActive(false);
        positionSquares();
    }

    /// <summary>
    /// Lays out squares, labels, timers, trophies and captured-piece rows for the current
    /// orientation. sendFlipMessage is false when a received flip is applied, so the message is not
    /// sent back.
    /// </summary>
    void positionSquares(bool sendFlipMessage = true)
    {
        // Nothing to lay out before createSquares has run.
        if (SquaresList == null)
            return;

        Square currSquare = null;
        float inverse = 1.0f;
        float offset = 10.0f;
        float topYPos = 362.0f;
        float bottomYPos = -355.0f;

        Vector2 capturedPieceTop = new Vector2(-300, 362);
        Vector2 capturedPieceBottom = new Vector2(-300, -355);
        // A one-on-one game in progress uses taller top and bottom rows. The top row only moves in
        // portrait.
        if (GameTableController.Instance.IsOneOnOne && !GameTableController.Instance.IsGameComplete)
        {
            if (!GlobalData.Instance.IsLandscape)
            {
                topYPos = 385;
                capturedPieceTop.y = 385;
            }
            bottomYPos = -380;
            capturedPieceTop.x = -300;
            capturedPieceBottom.y = -300;
            capturedPieceBottom.y = -380;
        }

        float whiteTimerPos = bottomYPos;
        float blackTimerPos = topYPos;
        Vector2 wCaptureY = capturedPieceBottom;
        Vector2 bCaptureY = capturedPieceTop;
        // With black at the bottom, inverse = -1 mirrors every square through the board's center,
        // and the white and black rows swap places.
        if (!WhiteAtTheBottom)
        {
            inverse = -1;
            whiteTimerPos = topYPos;
            blackTimerPos = bottomYPos;
            wCaptureY = capturedPieceTop;
            bCaptureY = capturedPieceBottom;
        }

        // The controlling coach broadcasts every orientation change so the other participants
        // follow it.
        if(GameTableController.Instance.AmIControllingCoach && sendFlipMessage)
        {
            Messages.FlipBoard flipBoardMessage = new Messages.FlipBoard();
            flipBoardMessage.coachingID = GameTableController.Instance.CoachingID;
            flipBoardMessage.whiteAtTheBottom = WhiteAtTheBottom;
            Messages.MessageHandler.Instance.SendMessage(flipBoardMessage);
        }

        ViewUtils.SetYPos(whiteTimer.transform, whiteTimerPos);
        ViewUtils.SetYPos(blackTimer.transform, blackTimerPos);

        ViewUtils.SetYPos(whiteWinTrophy.transform, whiteTimerPos);
        ViewUtils.SetYPos(blackWinTrophy.transform, blackTimerPos);
        ViewUtils.SetYPos(whiteDrawTrophy.transform, whiteTimerPos);
        ViewUtils.SetYPos(blackDrawTrophy.transform, blackTimerPos);

        ViewUtils.SetPosition(wCapturedPieces.transform, wCaptureY);
        ViewUtils.SetPosition(bCapturedPieces.transform, bCaptureY);

        // Row 0 starts at -SQUARE_START and each further row or column steps by one square size
        // times inverse. Flipping therefore reverses the order of both axes at once.
        float START_XPOS = -GameConstants.SQUARE_START.x * inverse;
        float START_YPOS = -GameConstants.SQUARE_START.y * inverse;

        bool isWhiteSquare = false;
        Color whiteTextColor = new Color(0.95f, 0.92f, 0.89f);
        Color blackTextColor = new Color(0.53f, 0.36f, 0.235f);

        for (int a = 0; a < GameConstants.TOTAL_ROWS; a++)
        {
            // Even rows start with a dark square and odd rows with a light one, alternating along
            // the row, so index 0 (row 0, column 0) is dark.
            if (a % 2 != 0)
            {
                isWhiteSquare = true;
            }
            else
            {
                isWhiteSquare = false;
            }
            // currSquare is null only on the first row; later rows step by the height of the last
            // square placed.
            if (currSquare != null)
            {
                START_YPOS += currSquare.GetComponent<RectTransform>().sizeDelta.y * inverse;
            }
            START_XPOS = -GameConstants.SQUARE_START.x * inverse;

            for (int b = 0; b < GameConstants.TOTAL_COLUMNS; b++)
            {
                // SquaresList is row-major from row 0, so row 1 and column 4 is index 1 × 8 + 4 =
                // 12, named column name 4 plus row name 1.
                currSquare = SquaresList[a * GameConstants.TOTAL_COLUMNS + b];
                currSquare.SquareName = GameConstants.COLUMN_NAMES[b] + GameConstants.ROW_NAMES[a];

                currSquare.IsWhiteSquare = isWhiteSquare;

                ViewUtils.SetPosition(currSquare.transform, START_XPOS, START_YPOS);
                isWhiteSquare = !isWhiteSquare;

                // A piece already on the square is moved along with it, without animation.
                if (currSquare.CurrentPawn != null)
                {
                    currSquare.CurrentPawn.setPawnPosition(false);
                }

                // Column labels keep the same screen y whichever side is at the bottom. Only their
                // x follows the mirrored columns.
                if (a == 0)
                {
                    ViewUtils.SetPosition(columnText[b].transform, START_XPOS + squareSize.x * 0.5f - offset, -GameConstants.SQUARE_START.y + offset - squareSize.y * 0.5f);
                    // isWhiteSquare was already toggled, so with white at the bottom a light label
                    // goes on a dark square. When flipped, the label sits on the last row, seven
                    // rows away with the opposite color, so the test is reversed.
                    columnText[b].color = (WhiteAtTheBottom && isWhiteSquare || !WhiteAtTheBottom && !isWhiteSquare) ? whiteTextColor : blackTextColor;
                }
                if (b == 0)
                {
                    // Row labels keep a fixed screen x at the left edge and follow the y of their
                    // row; the coloring uses the same rule as the column labels.
                    ViewUtils.SetPosition(rowText[a].transform, -GameConstants.SQUARE_START.x + offset - squareSize.x * 0.5f, START_YPOS + squareSize.y * 0.5f - offset - 1);
                    rowText[a].color = (WhiteAtTheBottom && isWhiteSquare || !WhiteAtTheBottom && !isWhiteSquare) ? whiteTextColor : blackTextColor;
                }
                START_XPOS += squareSize.x * inverse;
            }
        }
        // Arrows are anchored to square positions, so they are redrawn after every layout change.
        arrowDrawPanel.RedrawArrows();
    }

    /// <summary>
    /// For game boards, starts from full copies of both piece lists and removes each piece found on
    /// the board. What is left is shown as captured. List.Remove drops one occurrence and does
    /// nothing when the name is absent, so each name is removed from both lists.
    /// </summary>
    public void CreateCapturedPieces()
    {
        if (GameTableController.Instance.BoardID > 0)
        {
            wCapturedPieces.gameObject.SetActive(true);
            bCapturedPieces.gameObject.SetActive(true);
            List<string> wPieces = GameConstants.WHITE_PIECE_LIST.GetRange(0, GameConstants.WHITE_PIECE_LIST.Count);
            List<string> bPieces = GameConstants.BLACK_PIECE_LIST.GetRange(0, GameConstants.BLACK_PIECE_LIST.Count);

            int materialDifference = 0;
            for (int a = 0; a < GameConstants.TOTAL_ROWS; a++)
            {
                for (int b = 0; b < GameConstants.TOTAL_COLUMNS; b++)
                {
                    SinglePawn pawn = SquaresList[a * GameConstants.TOTAL_COLUMNS + b].CurrentPawn;
                    if (pawn != null)
                    {
                        string pawnName = pawn.PawnName;
                        // Sums PIECE_VALUE over every piece on the board. The black row receives
                        // the negated total.
                        materialDifference += GameConstants.PIECE_VALUE[pawnName];
                        wPieces.Remove(pawnName);
                        bPieces.Remove(pawnName);
                    }
                }
            }

            wCapturedPieces.SetCapturedPieces(wPieces, materialDifference);
            bCapturedPieces.SetCapturedPieces(bPieces, -materialDifference);
        }
        else
        {
            wCapturedPieces.gameObject.SetActive(false);
            bCapturedPieces.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Validates the piece-placement field, then resets move history and layout and merges the
    /// given fields into a standard nine-field template. It returns the private setupBoard's error
    /// text, with an empty string meaning success.
    /// </summary>
    public string SetupInitialBoard(string initialFen, bool amIWhite, long gameTime = 0, bool clearBoard = true, bool sendFenSetup = false)
    {
        // An empty or blank FEN gives no fields, so the validation below is skipped and the
        // starting position from the template is used.
        string[] splitStr = initialFen.Split(ValueConstants.SPACE_SPLIT_OPTION, System.StringSplitOptions.RemoveEmptyEntries);
        if (splitStr.Length > 0)
        {
            // Requires exactly eight slash-separated groups of word characters. On failure the
            // method returns before any state changes.
            System.Text.RegularExpressions.Regex regex = new System.Text.RegularExpressions.Regex("^([\\w]*/){7}[\\w]*$");
            if (!regex.IsMatch(splitStr[0]))
            {
                return "Invalid FEN";
            }
        }

        InitialFEN = initialFen;
        AmIWhite = amIWhite;
        // The player's own color is put at the bottom.
        WhiteAtTheBottom = amIWhite;

        // initialize the board with the standard notation FEN
        if (clearBoard)
        {
            // With clearBoard false only the non-puzzle pieces stay in place until the private
            // setupBoard reassigns the pool.
            ClearBoard(false);
        }
        MoveList.Clear();
        ClearRecordList();
        GameTableController.Instance.ClearMoveNotations();

        positionSquares();

        string[] boardSetup = "rnbqkbnr/pppppppp/8/8/8/8/PPPPPPPP/RNBQKBNR w KQkq - 0 1 - - -".Split(ValueConstants.SPACE_SPLIT_OPTION, System.StringSplitOptions.RemoveEmptyEntries);
        int boardSetupLength = splitStr.Length;
        // With more than nine fields, field 9 overwrites field 8 and only nine fields are copied.
        // With nine or fewer, the missing fields keep the template's values.
        if (boardSetupLength > 9)
        {
            splitStr[8] = splitStr[9];
            boardSetupLength = boardSetup.Length;
        }

        for (int a = 0; a < boardSetupLength; a++)
        {
            boardSetup[a] = splitStr[a];
        }
        currentBoardSetup = boardSetup;

        // Both timers get empty callbacks, so their expiry triggers nothing through the board.
        whiteTimer.SetCallback(delegate
        {
        });
        blackTimer.SetCallback(delegate
        {
        });
        SetCurrentTimer(gameTime, gameTime);


        // MoveColor takes the new side to move only when the setup is sent as a free-movement FEN;
        // otherwise it stays until the public setupBoard recomputes it.
        FirstMoveColor = currentBoardSetup[1];
        if (sendFenSetup)
        {
            MoveColor = FirstMoveColor;
        }
        // With two arguments this binds to the private setupBoard(string[], bool) overload,
        // because C# prefers an applicable method that needs no default arguments. Only the pieces
        // are placed here.
        return setupBoard(currentBoardSetup, sendFenSetup);
    }

    /// <summary>
    /// result and difficulty are one-based indexes into the stored ABFeatures lists. Example: id
    /// 12, white to play, 2 moves gives "Q 12: White to Play and &lt;result&gt; in\n2 Moves with
    /// &lt;difficulty&gt; Difficulty."; id 0 drops the prefix and one move uses "Move".
    /// </summary>
    public void ShowPuzzleQuestion(Puzzle puzzle)
    {
        ABFeatures feature = GlobalData.Instance.GetStoredSocketMessage<ABFeatures>();
        string whoToPlay = puzzle.isWhiteToPlay ? "White" : "Black";
        string result = feature.puzzleResult[puzzle.result - 1];
        string difficulty = feature.puzzleDifficultyLevel[puzzle.difficulty - 1];
        string question = ((puzzle.puzzleId > 0) ? ("Q " + puzzle.puzzleId + ": ") : "") + whoToPlay + " to Play and " + result;
        if (puzzle.moveCount > 0)
        {
            question += " in\n" + puzzle.moveCount + " Move" + (puzzle.moveCount > 1 ? "s" : "");
        }
        question += " with " + difficulty + " Difficulty.";

        ShowQuestionAndHint(question, puzzle.description);
    }

    /// <summary>
    /// In landscape the question is forced above the board (positive y), the solve status goes to
    /// its mirror below, and the board is refitted. An empty or null hint hides the description
    /// holder.
    /// </summary>
    public void ShowQuestionAndHint(string question, string hint)
    {
        puzzleQuestionText.text = question;
        if (GlobalData.Instance.IsLandscape)
        {
            ViewUtils.SetYPos(puzzleQuestionText.transform, System.Math.Abs(puzzleQuestionText.transform.localPosition.y));
            ViewUtils.SetYPos(puzzleSolveStatus.transform, -puzzleQuestionText.transform.localPosition.y);
            ViewUtils.SetYPos(puzzleTimeTaken.transform, -puzzleTimeTaken.transform.localPosition.y);
            SetLandscapeBoardDimension();
        }

        if (hint == null || hint.Length == 0)
        {
            puzzleDescriptionDisplayHolder.gameObject.SetActive(false);
        }
        else
        {
            puzzleDescriptionDisplayHolder.Description = hint;
            puzzleDescriptionDisplayHolder.gameObject.SetActive(true);
        }
    }

    public void HidePuzzleQuestion()
    {
        puzzleQuestionText.text = "";
        puzzleDescriptionDisplayHolder.gameObject.SetActive(false);
    }

    /// <summary>
    /// Replaces the board with the identify-chessmen view; the board stays hidden until
    /// IsBoardVisible is set true again.
    /// </summary>
    public void SetIdentifyChessmen(string chessmen)
    {
        IsBoardVisible = false;
        identifyChessmen.SetActive(true);
        ViewUtils.SetIdentifyChessmenView(chessmen, whiteIdentifyPiece, blackIdentifyPiece);
    }

    /// <summary>
    /// Hides the board and creates the video player on first use only. Creating it turns free
    /// movement off, and it is 1.2 times the board width in landscape. Later calls reuse the player
    /// and only change the URL.
    /// </summary>
    public void SetVideoHolder(string videoURL = "", bool bringToCenter = true, bool updateQuestion = false)
    {
        IsBoardVisible = false;
        if (videoPlayer == null)
        {
            FreeMovement = false;
            videoPlayer = PrefabHandler.Instance.getNewPrefab<CustomVideoPlayer>(myTransform);
            if (GlobalData.Instance.IsLandscape)
            {
                videoPlayer.SetView((int)(myTransform.sizeDelta.x * 1.2f), false, true);
            }
            else
            {
                videoPlayer.SetView((int)(myTransform.sizeDelta.x), false, true);
                ViewUtils.SetYPos(puzzleQuestionText.transform, -puzzleQuestionText.transform.localPosition.y);
                ViewUtils.SetYPos(puzzleSolveStatus.transform, -puzzleQuestionText.transform.localPosition.y);
            }
        }

        if (videoURL != null && videoURL.Length > 0)
        {
            // With updateQuestion, the header passed to the video callback is written into the
            // description input.
            if (updateQuestion)
            {
                videoPlayer.SetOnVideoCallback(delegate (object header)
                {
                    DescriptionInput = "" + header;
                }, null);
            }
            videoPlayer.URL = videoURL;
            videoPlayer.PlayVideo(false);
        }

        if (bringToCenter)
        {
            SetBoardY(0);
        }
    }

    /// <summary>
    /// Board visibility is restored only when a player existed, so a second call does nothing.
    /// </summary>
    public void RemoveVideoHolder()
    {
        if (videoPlayer != null)
        {
            Destroy(videoPlayer.gameObject);
            videoPlayer = null;
            IsBoardVisible = true;
        }
    }

    private CustomVideoPlayer videoPlayer;

    /// <summary>
    /// Visibility is read from the board image alone. The setter also toggles the mark-squares and
    /// arrow controls, which registers or removes their shortcuts.
    /// </summary>
    public bool IsBoardVisible
    {
        get
        {
            return boardImage.gameObject.activeSelf;
        }
        set
        {
            pawnsLayer.SetActive(value);
            boardFrame.gameObject.SetActive(value);
            boardImage.gameObject.SetActive(value);
            notationLayer.SetActive(value);
            EnableMarkSquaresButton = value;
        }
    }

    public void SetCurrentTimer(long whiteRemainingTime, long blackRemainingTime)
    {
        whiteTimer.SetTime(whiteRemainingTime);
        blackTimer.SetTime(blackRemainingTime);
    }

    public void HideBothTimers()
    {
        whiteTimer.gameObject.SetActive(false);
        blackTimer.gameObject.SetActive(false);
    }

    /// <summary>
    /// positionSquares also broadcasts the new orientation when this user is the controlling coach.
    /// </summary>
    public void FlipBoard()
    {
        WhiteAtTheBottom = !WhiteAtTheBottom;
        positionSquares();
    }

    public void SetBoardWithWhite()
    {
        WhiteAtTheBottom = true;
        positionSquares();
    }

    /// <summary>
    /// Prepares BoardUtils for the first move from the current setup, passing true for both of its
    /// flags.
    /// </summary>
    public void StartTheGame()
    {
        boardUtils.setForNextMove(currentBoardSetup, true, true);
    }

    /// <summary>
    /// sentMoveRequest blocks a second MakeMoveRequest until MovePawnResponse clears it.
    /// </summary>
    private System.Timers.Timer moveResponseTimer;
    private bool sentMoveRequest;

    /// <summary>
    /// Applies a position and recomputes game state. An empty array restores the newest position:
    /// the last MoveList entry's second slot, else its first slot, else InitialFEN. Outside free
    /// movement it also computes legal moves, side to move, captured pieces and highlights.
    /// </summary>
    public string setupBoard(string[] boardSetup, bool sendFenSetup = true, bool clearBoard = true)
    {
        if (boardSetup.Length == 0)
        {
            if (MoveList.Count > 0)
            {
                string[] lastMove = MoveList[MoveList.Count - 1];
                if (lastMove[1] != null)
                {
                    currentBoardSetup = lastMove[1].Split(' ');
                }
                else
                {
                    currentBoardSetup = lastMove[0].Split(' ');
                }
            }
            else
            {
                currentBoardSetup = InitialFEN.Split(' ');
            }
        }
        else
        {
            currentBoardSetup = boardSetup;
        }

        // Also binds to the private two-argument overload, which only places the pieces.
        string returnableReturn = setupBoard(currentBoardSetup, sendFenSetup);

        if (!FreeMovement)
        {
            boardUtils.setForNextMove(currentBoardSetup);

            // The side to move comes from the history of the active mode, in the order recording,
            // then analysis, then game, and overwrites field 1 of the FEN just placed.
            MoveColor = isRecording ? NextRecordMoveColor : isAnalysis ? NextAnalysisMoveColor : NextMoveColor;
            currentBoardSetup[1] = MoveColor;

            CreateCapturedPieces();

            ClearAllMoveHighlights();
            ClearAllCheckHighlights();

            // A full setup has at least nine fields. Field 7 is highlighted as the last move when
            // longer than two characters, and check is tested for both colors.
            if (currentBoardSetup.Length > 8)
            {
                if (currentBoardSetup[7].Length > 2)
                {
                    boardUtils.HighlightMove(currentBoardSetup[7]);
                }
                string currMoveColor = currentBoardSetup[1];
                string otherMoveColor = "w".Equals(currMoveColor) ? "b" : "w";
                validateCheck(currMoveColor);
                validateCheck(otherMoveColor);
            }
            else
            {
                string[] backupBoardSetup = currentBoardSetup;
                // Otherwise the setup is padded to the template's nine fields. Example: six fields
                // leave fields 6 and 7 null and field 8 set to "-".
                int totalLength = "rnbqkbnr/pppppppp/8/8/8/8/PPPPPPPP/RNBQKBNR w KQkq - 0 1 - - -".Split(' ').Length;
                currentBoardSetup = new string[totalLength];

                int totalInitialLength = backupBoardSetup.Length;
                for (int a = 0; a < totalInitialLength; a++)
                {
                    currentBoardSetup[a] = backupBoardSetup[a];
                }
                currentBoardSetup[8] = "-";
            }
        }

        // Callers pass clearBoard false to keep existing arrows and highlights, as
        // onFreeMovementToggle does.
        if (clearBoard)
        {
            ClearAllArrows();
            clearAllHighlights();
            ClearAllDragHighlights();
            ClearAllMoveHighlights();
            ClearAllCheckHighlights();
        }
        return returnableReturn;
    }

    /// <summary>
    /// Asks BoardUtils which pieces attack for the given color and marks the opposing king: "w"
    /// looks up the lowercase king. Returns true only when that king exists and is attacked; with
    /// no such king nothing is marked.
    /// </summary>
    private bool validateCheck(string currMoveColor)
    {
        List<SinglePawn> danger = boardUtils.HasCheck(currMoveColor);
        string kingName = currMoveColor.Equals("w") ? "k" : "K";

        SinglePawn pawn = boardUtils.GetPawnByName(kingName);
        if (pawn != null)
        {
            if (danger.Count > 0)
            {
                pawn.MySquare.HighlightCheck();
                return true;
            }
            else
            {
                pawn.MySquare.RemoveCheckHighlight();
            }
        }
        return false;
    }

    /// <summary>
    /// Places pieces from field 0 onto the squares. The pool is grown to the number of letters
    /// first, and pieces are taken from its start in order.
    /// </summary>
    private string setupBoard(string[] fullFen, bool sendFenSetup)
    {
        PreMovePawn = null;
        clearAllPawns();
        string pieceSetup = fullFen[0];
        int totalPiece = System.Text.RegularExpressions.Regex.Matches(pieceSetup, "[a-zA-Z]").Count;
        string returnableError = "";
        if (pawnsList.Count == 0)
        {
            pawnsList = PrefabHandler.Instance.getPrefabList<SinglePawn>(totalPiece, pawnsLayer.transform);
        }
        else if (pawnsList.Count < totalPiece)
        {
            pawnsList.AddRange(PrefabHandler.Instance.getPrefabList<SinglePawn>(totalPiece - pawnsList.Count, pawnsLayer.transform));
        }

        string[] rows = pieceSetup.Split('/');
        // Any row count other than TOTAL_ROWS is rejected before any piece is placed, though all
        // pieces were already cleared.
        if (rows.Length != GameConstants.TOTAL_ROWS)
        {
            returnableError = "Corrupt FEN " + pieceSetup + ".\nNumber of rows is not proper.";
            Debug.LogError(returnableError);
            return returnableError;
        }

        try
        {
            int pawnPointer = 0;

            // FEN lists the last board row first, so splitA counts up through the text while row
            // counts down from TOTAL_ROWS - 1.
            for (int row = GameConstants.TOTAL_ROWS - 1, splitA = 0; row >= 0; row--, splitA++)
            {
                char[] squaresList = rows[splitA].ToCharArray();
                for (int a = 0, str = 0; a < GameConstants.TOTAL_COLUMNS; a++, str++)
                {
                    string someCharacter = "" + squaresList[str];
                    if (System.Text.RegularExpressions.Regex.IsMatch(someCharacter, "[a-zA-Z]"))
                    {
                        SinglePawn curPawn = pawnsList[pawnPointer];
                        pawnPointer++;
                        curPawn.gameObject.SetActive(true);
                        curPawn.PawnName = someCharacter;
                        curPawn.MySquare = SquaresList[row * GameConstants.TOTAL_COLUMNS + a];
                    }
                    else
                    {
                        // A digit skips empty squares: a += n - 1 plus the loop's increment.
                        // Example: in "3p4", 3 moves a from 0 to 3, p lands on column 3, and 4
                        // ends the row.
                        int charInt = int.Parse(someCharacter);
                        a += charInt - 1;
                    }
                }
            }
        }
        catch (System.Exception)
        {
            // A non-digit symbol or a row that is too short ends parsing here. The pieces placed
            // so far stay on the board.
            returnableError = "Corrupt FEN " + pieceSetup;
        }

        // Board pieces are taken from the start of the pool whatever their earlier role, so the
        // spare row is rebuilt afterwards.
        if (puzzleCreatorPanel.gameObject.activeSelf)
        {
            setPuzzlePawns();
        }

        // The SetupFen message is built only on success, by rejoining the fields with spaces;
        // sendSetupFenMessage still sends it only for the controlling coach.
        if (returnableError.Length == 0 & sendFenSetup)
        {
            int fenCount = fullFen.Length;
            string fen = fullFen[0];
            for (int a = 1; a < fenCount; a++)
            {
                fen += " " + fullFen[a];
            }
            sendSetupFenMessage(fen);
        }
        return returnableError;
    }

    /// <summary>
    /// Stores the caller's list itself, so later recorded moves are added to that same list.
    /// </summary>
    public void SetRecordList(List<string[]> newRecordList)
    {
        recordList = newRecordList;
    }

    public void ClearRecordList()
    {
        recordList.Clear();
    }

    public bool ShowPuzzleDescriptionInput
    {
        set
        {
            puzzleDescriptionInput.gameObject.SetActive(value);
        }
    }

    /// <summary>
    /// Rotates only the board image by 90 degrees; squares and pieces keep their positions.
    /// </summary>
    public bool RotateBoard
    {
        set
        {
            boardImage.transform.localRotation = Quaternion.Euler(0, 0, (value ? 90 : 0));
        }
    }

    /// <summary>
    /// Switches to coaching layout. The overlay becomes fully transparent and only the controlling
    /// coach gets free movement and mark tools. Setting FreeMovement runs onFreeMovementToggle
    /// before the SetupFen callback is attached.
    /// </summary>
    public void SetOnlineCoachingView(GenericCallback membersPanelToggleCallback, GenericCallback coachesPanelToggleCallback, GenericCallback taskPanelToggleCallback)
    {
        coachingPanel.gameObject.SetActive(true);
        if (GameTableController.Instance.AmIOnlineCoach)
        {
            SetPuzzleCreatorView();
        }
        ViewUtils.SetYPos(puzzleQuestionText.transform, System.Math.Abs(puzzleQuestionText.transform.localPosition.y));

        disableBoard.color = new Color(1, 1, 1, 0);

        //give access to controlling mentor
        FreeMovement = GameTableController.Instance.AmIControllingCoach;
        EnableMarkSquaresButton = GameTableController.Instance.AmIControllingCoach;

        //assign coaches
        coachingPanel.MembersPanelToggleCallback = membersPanelToggleCallback;
        coachingPanel.CoachesPanelToggleCallback = coachesPanelToggleCallback;
        coachingPanel.AssignTaskPanelToggleCallback = taskPanelToggleCallback;

        FreeMovementBoardChangeCallback = delegate
        {
            sendSetupFenMessage();
        };
    }

    /// <summary>
    /// The controlling coach edits the title in the description input; everyone else sees it as
    /// read-only question text.
    /// </summary>
    public string OnlineCoachingTitle
    {
        set
        {
            if (GameTableController.Instance.AmIControllingCoach)
            {
                ShowPuzzleDescriptionInput = true;
                DescriptionInput = value;
                puzzleQuestionText.text = "";
            }
            else
            {
                ShowPuzzleDescriptionInput = false;
                puzzleQuestionText.text = value;
            }
        }
    }

    /// <summary>
    /// Sends only when AmIControllingCoach holds. A null or empty FEN means the position is rebuilt
    /// from the board and the creator options.
    /// </summary>
    private void sendSetupFenMessage(string currentFen = "")
    {
        if (GameTableController.Instance.AmIControllingCoach)
        {
            SetupFen setupFenMessage = new SetupFen();
            setupFenMessage.coachingID = GameTableController.Instance.CoachingID;
            setupFenMessage.fen = (currentFen != null && currentFen.Length > 0) ? currentFen : GetCurrentBoardFENString();
            MessageHandler.Instance.SendMessage(setupFenMessage);
        }
    }

    public bool EnablePrevButton
    {
        set
        {
            prevButton.SetActive(value);
        }
    }

    public bool EnableNextButton
    {
        set
        {
            nextButton.SetActive(value);
        }
    }

    /// <summary>
    /// Plays the click sound even when no callback is set.
    /// </summary>
    public void OnPrevButtonClick()
    {
        AudioObject.Instance.PlayButtonClick();
        PrevClickCallback?.Invoke();
    }

    public void OnNextButtonClick()
    {
        AudioObject.Instance.PlayButtonClick();
        NextClickCallback?.Invoke();
    }

    private bool freeMovement;

    /// <summary>
    /// Entering free movement shows the creator tools. Leaving it turns the edited board and
    /// creator options into a FEN, re-initialises the board from it without clearing pieces, then
    /// recomputes legal moves while keeping arrows and highlights.
    /// </summary>
    private void onFreeMovementToggle()
    {
        SelectedPawn = null;
        coachingPanel.SetFreeMovement(FreeMovement);
        if (FreeMovement)
        {
            SetPuzzleCreatorView();
            if (!GlobalData.Instance.IsLandscape)
            {
                ViewUtils.SetYPos(coachingPanel.transform, -205 - 315);
            }
            ShowPuzzleDescriptionInput = GameTableController.Instance.AmIOnlineCoach || GameTableController.Instance.CoursePanel;
        }
        else
        {
            RemovePuzzleCreatorView();
            if (!GlobalData.Instance.IsLandscape)
            {
                ViewUtils.SetYPos(coachingPanel.transform, -205 - 160);
            }
            string[] boardSetupArray = GetCurrentBoardFENArray();
            string currentFen = boardSetupArray[0];
            for (int a = 1, totalLength = boardSetupArray.Length; a < totalLength; a++)
            {
                currentFen += " " + boardSetupArray[a];
            }
            // Makes the edited position the new InitialFEN and empties MoveList, the record list
            // and the notations; timers are set to 0.
            SetupInitialBoard(currentFen, AmIWhite, 0, false);
            setupBoard(boardSetupArray, true, false);
        }
    }

    public void ArrowDrawToggle(bool isArrowDraw)
    {
        if (isArrowDraw)
        {
            markSquaresButton.ShowMarkSquarePanel = false;
            SelectedPawn = null;
        }
    }

    /// <summary>
    /// amIWhite is set to true through the field while the board is set back to white at the
    /// bottom. The saved value is restored through AmIWhite, so the move-color knight sprite is
    /// refreshed.
    /// </summary>
    public void SetPuzzleCreatorView()
    {
        bool amIControllingCoach = amIWhite;
        amIWhite = true;
        puzzleCreatorPanel.gameObject.SetActive(true);
        ShowPuzzleDescriptionInput = true;
        addPuzzleCreatorShortcuts();
        if (!WhiteAtTheBottom)
        {
            GameTableController.Instance.SetBoardWithWhite();
        }
        AmIWhite = amIControllingCoach;
        clearAllHighlights();
        ClearAllDragHighlights();
        ClearAllMoveHighlights();
        ClearAllCheckHighlights();
        setPuzzlePawns();
        SetLandscapeBoardDimension();
    }

    /// <summary>
    /// Replaces the spare row with six pieces of the picked color and updates the pick button and
    /// castling icons to match.
    /// </summary>
    private void setPuzzlePawns()
    {
        ClearAllPuzzlePawns();
        int PUZZLE_CREATOR_PAWN_COUNT = PUZZLE_CREATOR_PAWNS.Count / 2;
        int creatorPawnPosition = 0;
        if (pickWhitePiece)
        {
            pickPieceImage.sprite = PawnSprites.Instance.getPawnSprite("k");
            pickPieceText.text = "Pick Black";

            castlingKing.sprite = PawnSprites.Instance.getPawnSprite("K");
            castlingRook1.sprite = PawnSprites.Instance.getPawnSprite("R");
            castlingRook2.sprite = PawnSprites.Instance.getPawnSprite("R");
        }
        else
        {
            creatorPawnPosition = 1;

            pickPieceImage.sprite = PawnSprites.Instance.getPawnSprite("K");
            pickPieceText.text = "Pick White";

            castlingKing.sprite = PawnSprites.Instance.getPawnSprite("k");
            castlingRook1.sprite = PawnSprites.Instance.getPawnSprite("r");
            castlingRook2.sprite = PawnSprites.Instance.getPawnSprite("r");
        }

        // Centers the row: the first x is -(6 × 0.5 × w - 0.5 × w) = -2.5w. Example: w = 100 gives
        // -250, -150, … 250.
        float xPos = -((PUZZLE_CREATOR_PAWN_COUNT * 0.5f * squareSize.x) - squareSize.x * 0.5f);
        creatorPawnPosition *= PUZZLE_CREATOR_PAWN_COUNT;
        for (int a = 0; a < PUZZLE_CREATOR_PAWN_COUNT; a++)
        {
            AddPuzzlePawn(PUZZLE_CREATOR_PAWNS[creatorPawnPosition + a], new Vector2(xPos, PUZZLE_CREATOR_Y_POS));
            xPos += squareSize.x;
        }
    }

    /// <summary>
    /// Assigning SelectedPawn to itself reruns its setter, refreshing the selection watermark and
    /// highlight.
    /// </summary>
    public void OnPickPawnClick()
    {
        AudioObject.Instance.PlayButtonClick();
        pickWhitePiece = !pickWhitePiece;
        setPuzzlePawns();
        SelectedPawn = SelectedPawn;
    }

    /// <summary>
    /// Castling rights the piece layout allows are found from FEN rows 7 (the uppercase back rank)
    /// and 0. The popup only lets those be changed, and on close only the enabled flags are copied
    /// back.
    /// </summary>
    public void OnCastlingClick()
    {
        AudioObject.Instance.PlayButtonClick();
        string[] backLines = boardUtils.GetCurrentBoardSetup().Split('/');

        string whiteAcceptingString = getCastlingString(backLines[7], "K", "Q", "R");
        string blackAcceptingString = getCastlingString(backLines[0], "k", "q", "r");

        bool enableWhiteKing = whiteAcceptingString.Contains("K");
        bool enableWhiteQueen = whiteAcceptingString.Contains("Q");
        bool enableBlackKing = blackAcceptingString.Contains("k");
        bool enableBlackQueen = blackAcceptingString.Contains("q");

        CastlingOptionsPopup castlingPopup = PrefabHandler.Instance.getSingleTonPrefabs<CastlingOptionsPopup>(PopupLayer.Instance.Layer2);
        castlingPopup.SetData(
            manualWhiteCastleKingSide, manualWhiteCastleQueenSide, manualBlackCastleKingSide, manualBlackCastleQueenSide,
            enableWhiteKing, enableWhiteQueen, enableBlackKing, enableBlackQueen
        );
        castlingPopup.SlidePopup(3);
        castlingPopup.showPopup();
        castlingPopup.PopupCloseCallback = delegate
        {
            if (enableWhiteKing)
            {
                manualWhiteCastleKingSide = castlingPopup.SelectedWhiteKing;
            }

            if (enableWhiteQueen)
            {
                manualWhiteCastleQueenSide = castlingPopup.SelectedWhiteQueen;
            }

            if (enableBlackKing)
            {
                manualBlackCastleKingSide = castlingPopup.SelectedBlackKing;
            }

            if (enableBlackQueen)
            {
                manualBlackCastleQueenSide = castlingPopup.SelectedBlackQueen;
            }
        };
    }

    /// <summary>
    /// In the creator this toggles the side-to-move field that GetCurrentBoardFENArray writes.
    /// </summary>
    public void OnMoveColorClick()
    {
        AudioObject.Instance.PlayButtonClick();
        AmIWhite = !AmIWhite;
        MoveColorChangedCallback?.Invoke();
    }

    /// <summary>
    /// The sentinel is always the first option. A stored choice no longer in the list falls back to
    /// it before the popup opens.
    /// </summary>
    public void OnEnPassantClick()
    {
        AudioObject.Instance.PlayButtonClick();
        List<string> enPassantList = getEnPassantList();
        enPassantList.Insert(0, "No En Passant");
        if (!enPassantList.Contains(choosenEnPassant))
        {
            choosenEnPassant = "No En Passant";
        }

        EnPassantOptionsPopup enPassantPopup = PrefabHandler.Instance.getSingleTonPrefabs<EnPassantOptionsPopup>(PopupLayer.Instance.Layer2);
        enPassantPopup.SetData(enPassantList, choosenEnPassant);
        enPassantPopup.SlidePopup(3);
        enPassantPopup.showPopup();
        enPassantPopup.PopupCloseCallback = delegate
        {
            choosenEnPassant = enPassantPopup.SelectedEnPassant;
        };
    }

    /// <summary>
    /// Counts up from the elapsed time plus the given difference until the end time.
    /// </summary>
    public void ShowTimeElapsed(long timeElapsed, long differenceTime, long endTime)
    {
        puzzleTimeTaken.gameObject.SetActive(true);
        puzzleTimeTaken.CountUpTimeInMilli = timeElapsed + differenceTime;
        puzzleTimeTaken.CountUpEndTime = endTime;
        puzzleTimeTaken.StartCountdown();
    }

    public void HideTimeElapsed()
    {
        puzzleTimeTaken.KillTimer(false);
        puzzleTimeTaken.gameObject.SetActive(false);
    }

    /// <summary>
    /// timeTaken 0 marks the owner, negative shows "Not Solved", and positive shows the time. Times
    /// up to 3,600,000 ms (one hour) use GetTimeDisplay. A score line is added only for question
    /// types other than None and Video.
    /// </summary>
    public void SetSolveStatus(BaseSolvePlayer solvePlayer, PuzzleRatingCalculation ratingCalculation, MessageDataConstants.CourseQuestionType questionType)
    {
        puzzleSolveStatus.gameObject.SetActive(true);

        if (solvePlayer.timeTaken == 0)
        {
            ShowMeAsPuzzleOwner("Question Owner");
        }
        else
        {
            // Stored only when timeTaken is non-zero, which OnPuzzleSolveStatusClick also checks
            // before showing details.
            solvedPlayer = solvePlayer;
            puzzleSolveStatus.text = "";
            //if question is of type video then dont have puzzle score
            if (questionType != MessageDataConstants.CourseQuestionType.None && questionType != MessageDataConstants.CourseQuestionType.Video)
            {
                puzzleSolveStatus.text = "Score = " + solvedPlayer.myScore + "\n";
            }
            this.ratingCalculation = ratingCalculation;
            if (solvePlayer.timeTaken > 0)
            {
                string timeDisplay = (solvePlayer.timeTaken <= 3600000) ? Utilities.GetTimeDisplay(solvePlayer.timeTaken) : Utilities.GetLeftOverTimeDisplay(solvePlayer.timeTaken, true);
                puzzleSolveStatus.text += "Time Taken = " + timeDisplay;
            }
            else
            {
                puzzleSolveStatus.text += "Not Solved";
            }
        }
    }

    public void ShowMeAsPuzzleOwner(string ownerText = "Question Owner")
    {
        puzzleSolveStatus.gameObject.SetActive(true);
        puzzleSolveStatus.text = ownerText;
    }

    public void OnPuzzleSolveStatusClick()
    {
        if (solvedPlayer != null && solvedPlayer.timeTaken != 0)
        {
            AudioObject.Instance.PlayButtonClick();
            GameTableController.Instance.ShowPuzzleScoreDetailsPopup(solvedPlayer, ratingCalculation);
        }
    }

    /// <summary>
    /// Runs the board validator on the placed pieces, then checks that the side to move can move
    /// and is not already giving check. Field 1 of the caller's array is flipped for the move test
    /// and then restored. Highlights from the check test are cleared either way.
    /// </summary>
    public string GetPuzzleError(string[] boardSetup)
    {
        string returnString = ValidateBoardSetup.ValidateBoard(ActivePawnsList);
        if (returnString.Length == 0)
        {
            string currMoveColor = boardSetup[1];
            string otherMoveColor = "w".Equals(currMoveColor) ? "b" : "w";
            boardSetup[1] = otherMoveColor;
            bool hasMove = boardUtils.OpponentHasMove(boardSetup);
            boardSetup[1] = currMoveColor;
            if (!hasMove)
            {
                return "<0> cannot move any pawn".Replace("<0>", "w".Equals(currMoveColor) ? "White" : "Black");
            }
            if (validateCheck(currMoveColor))
            {
                ClearAllMoveHighlights();
                ClearAllCheckHighlights();
                // validateCheck(current) marks the opponent's king, so the message names the other
                // color.
                return "<0> King is already under attack".Replace("<0>", "w".Equals(otherMoveColor) ? "White" : "Black");
            }
            else
            {
                ClearAllMoveHighlights();
                ClearAllCheckHighlights();
            }
        }
        return returnString;
    }

    public string DescriptionInput
    {
        get
        {
            return puzzleDescriptionInput.text;
        }
        set
        {
            puzzleDescriptionInput.text = value;
        }
    }

    /// <summary>
    /// During online coaching every change to the input is sent as the coaching topic.
    /// </summary>
    public void OnDescriptionInputChange(string topic)
    {
        if (GameTableController.Instance.IsOnlineCoaching)
        {
            MessageHandler.Instance.SendMessage(new Messages.CoachingTopicChange() { coachingID = GameTableController.Instance.CoachingID, topic = topic });
        }
    }

    public string GetCurrentBoardFENString(string[] currentFen = null)
    {
        if (currentFen == null)
        {
            currentFen = GetCurrentBoardFENArray();
        }
        string currentFenString = currentFen[0];
        for (int a = 1, totalLength = currentFen.Length; a < totalLength; a++)
        {
            currentFenString += " " + currentFen[a];
        }
        return currentFenString;
    }

    /// <summary>
    /// Builds a creator FEN. Castling comes from the back ranks minus any right turned off
    /// manually, the side comes from amIWhite, en passant from the chosen option, and the rest from
    /// the template's "0 1 - - -".
    /// </summary>
    public string[] GetCurrentBoardFENArray()
    {
        string boardSetup = boardUtils.GetCurrentBoardSetup();

        string castle = "";
        string[] splitArray = boardSetup.Split('/');
        castle += getCastlingString(splitArray[7], "K", "Q", "R");
        castle += getCastlingString(splitArray[0], "k", "q", "r");
        // Example: the layout allows "KQkq" and black queen side is turned off, giving "KQk".
        // Removing every right gives "-".
        castle = !manualWhiteCastleKingSide ? castle.Replace("K", "") : castle;
        castle = !manualWhiteCastleQueenSide ? castle.Replace("Q", "") : castle;
        castle = !manualBlackCastleKingSide ? castle.Replace("k", "") : castle;
        castle = !manualBlackCastleQueenSide ? castle.Replace("q", "") : castle;
        if (castle.Length == 0)
        {
            castle = "-";
        }

        string[] currentFen = "rnbqkbnr/pppppppp/8/8/8/8/PPPPPPPP/RNBQKBNR w KQkq - 0 1 - - -".Split(' ');
        currentFen[0] = boardSetup;
        currentFen[1] = amIWhite ? "w" : "b";
        currentFen[2] = castle;
        currentFen[3] = choosenEnPassant.Equals("No En Passant") ? "-" : choosenEnPassant;

        return currentFen;
    }

    /// <summary>
    /// Lists en passant targets for the creator. With white to move it scans row index 4 for a
    /// white and a black pawn meeting and targets row 6; otherwise it scans row 3 and targets row
    /// 3.
    /// </summary>
    private List<string> getEnPassantList()
    {
        List<string> enPassantList = new List<string>();
        int toCheck = 3;
        int toAdd = 3;
        string pawnNamer = "P";
        if (amIWhite)
        {
            toCheck = 4;
            toAdd = 6;
            pawnNamer = "p";
        }

        SinglePawn lastSeenPawn = null;
        for (int a = 0; a < GameConstants.TOTAL_COLUMNS; a++)
        {
            SinglePawn currentPawn = SquaresList[toCheck * GameConstants.TOTAL_COLUMNS + a].CurrentPawn;
            if (currentPawn != null)
            {
                if (currentPawn.PawnName.Equals("P", System.StringComparison.CurrentCultureIgnoreCase))
                {
                    // Empty squares do not reset lastSeenPawn; any other piece does. Only a change
                    // of pawn color adds an entry, and duplicates are skipped.
                    if (lastSeenPawn != null && !lastSeenPawn.PawnName.Equals(currentPawn.PawnName))
                    {
                        // The target column belongs to the opponent pawn. Example with white to
                        // move: p on column 3 then P on column 4 gives column name 3 + "6"; the
                        // reverse order gives column name 4.
                        string colToAdd = GameConstants.COLUMN_NAMES[a - (lastSeenPawn.PawnName.Equals(pawnNamer) ? 1 : 0)] + toAdd;
                        if (!enPassantList.Contains(colToAdd))
                        {
                            enPassantList.Add(colToAdd);
                        }
                    }
                    lastSeenPawn = currentPawn;
                }
                else
                {
                    lastSeenPawn = null;
                }
            }
        }
        return enPassantList;
    }

    /// <summary>
    /// Walks one FEN rank counting squares. If the given king stands on square index 4, a rook as
    /// the rank's last character allows the king-side letter and a rook as its first character the
    /// queen-side letter. Example: "R3K2R" gives "KQ"; "8" gives "".
    /// </summary>
    private string getCastlingString(string row, string king, string queen, string rook)
    {
        string returnableString = "";
        if (row.Length > 1)
        {
            int totalChar = row.Length;
            bool isKing = false;
            int squareIndex = 0;
            for (int charIndex = 0; charIndex < totalChar; charIndex++)
            {
                if (System.Text.RegularExpressions.Regex.IsMatch(row[charIndex].ToString(), "[a-zA-Z]"))
                {
                    if (squareIndex == 4)
                    {
                        if (king.Equals(row[charIndex].ToString()))
                        {
                            isKing = true;
                            break;
                        }
                    }
                    squareIndex++;
                }
                else
                {
                    squareIndex += int.Parse(row[charIndex].ToString());
                }
            }
            if (isKing)
            {
                if (rook.Equals(row[row.Length - 1].ToString()))
                {
                    returnableString += king;
                }
                if (rook.Equals(row[0].ToString()))
                {
                    returnableString += queen;
                }
            }
        }
        return returnableString;
    }

    /// <summary>
    /// The description input stays shown for course panels and online coaches; the other creator
    /// parts are hidden.
    /// </summary>
    public void RemovePuzzleCreatorView()
    {
        puzzleCreatorPanel.gameObject.SetActive(false);
        ShowPuzzleDescriptionInput = GameTableController.Instance.CoursePanel || GameTableController.Instance.AmIOnlineCoach;
        selectedPawnHighlight.gameObject.SetActive(false);
        removePuzzleCreatorShortcuts();
    }

    /// <summary>
    /// Reuses an inactive pooled piece with the same name ignoring case, then any inactive one, and
    /// only then creates and pools a new prefab. It is then shown at 0.8 scale as a spare.
    /// </summary>
    public SinglePawn AddPuzzlePawn(string pawnName, Vector2 atPosition)
    {
        int totalPawns = pawnsList.Count;
        SinglePawn puzzlePawn = null;
        foreach (SinglePawn pawn in pawnsList)
        {
            if (!pawn.gameObject.activeSelf && pawnName.Equals(pawn.PawnName, System.StringComparison.OrdinalIgnoreCase))
            {
                puzzlePawn = pawn;
                break;
            }
        }
        if (puzzlePawn == null)
        {
            for (int a = 0; a < totalPawns; a++)
            {
                if (!pawnsList[a].gameObject.activeSelf)
                {
                    puzzlePawn = pawnsList[a];
                    break;
                }
            }

            if (puzzlePawn == null)
            {
                puzzlePawn = PrefabHandler.Instance.getNewPrefab<SinglePawn>(pawnsLayer.transform);
                pawnsList.Add(puzzlePawn);
            }
        }

        puzzlePawn.gameObject.SetActive(true);
        puzzlePawn.PuzzlePawn = true;
        puzzlePawn.PawnName = pawnName;
        puzzlePawn.transform.localPosition = atPosition;
        puzzlePawn.transform.localScale = new Vector3(0.8f, 0.8f);
        arrowDrawPanel.ShowDrawArrowPanel = false;
        markSquaresButton.ShowMarkSquarePanel = false;
        return puzzlePawn;
    }

    public void OnClearBoardClick()
    {
        AudioObject.Instance.PlayButtonClick();
        ClearBoard(true);
    }

    /// <summary>
    /// ControllingCoachID is -1 during sendSetupFenMessage when sendSetupFen is false, then
    /// restored. That call sends only when AmIControllingCoach holds.
    /// </summary>
    public void ClearBoard(bool sendSetupFen)
    {
        long controllingCoachID = GameTableController.Instance.ControllingCoachID;
        if (!sendSetupFen)
        {
            GameTableController.Instance.ControllingCoachID = -1;
        }
        ClearAllArrows();
        SelectedPawn = null;
        ClearAllNonPuzzlePawns();
        ClearAllCheckHighlights();
        ClearAllMoveHighlights();
        clearAllHighlights();
        sendSetupFenMessage();
        GameTableController.Instance.ControllingCoachID = controllingCoachID;
    }

    /// <summary>
    /// One argument binds to the public setupBoard, which also sends the starting position as a
    /// SetupFen message.
    /// </summary>
    public void OnFullBoardClick(bool playSound = false)
    {
        if (playSound)
        {
            AudioObject.Instance.PlayButtonClick();
        }
        SelectedPawn = null;
        string[] boardSetup = "rnbqkbnr/pppppppp/8/8/8/8/PPPPPPPP/RNBQKBNR w KQkq - 0 1 - - -".Split(' ');
        setupBoard(boardSetup);
    }

    public int MoveCount { get { return MoveList.Count; } }

    /// <summary>
    /// With history, a null second slot in the last pair means "b" moves next, otherwise "w". With
    /// no history or MoveSingleSideChessmen, FirstMoveColor is used.
    /// </summary>
    public string NextMoveColor
    {
        get
        {
            if (!MoveSingleSideChessmen && MoveList.Count > 0)
            {
                return MoveList[MoveList.Count - 1][1] == null ? "b" : "w";
            }
            return FirstMoveColor;
        }
    }

    private string NextRecordMoveColor
    {
        get
        {
            if (!MoveSingleSideChessmen && recordList.Count > 0 && !IsPlayingMove)
            {
                return recordList[recordList.Count - 1][1] == null ? "b" : "w";
            }
            return NextMoveColor;
        }
    }

    /// <summary>
    /// The recorded analysis history wins. Otherwise, if a team chat exists with no analysis move,
    /// FirstMoveColor is used; in any other case the side opposite field 1 of the current setup.
    /// </summary>
    private string NextAnalysisMoveColor
    {
        get
        {
            if (recordList.Count > 0 && !IsPlayingMove)
            {
                return recordList[recordList.Count - 1][1] == null ? "b" : "w";
            }
            else if (TeamGameChat.Instance != null && !TeamGameChat.Instance.HasAnalysisMove)
            {
                return FirstMoveColor;
            }
            return "w".Equals(currentBoardSetup[1]) ? "b" : "w";
        }
    }

    /// <summary>
    /// Null clears the premove, highlights and selection marks. In free movement the piece's sprite
    /// and position are marked; otherwise its legal squares are highlighted, for the opposite color
    /// while a premove is pending.
    /// </summary>
    public SinglePawn SelectedPawn
    {
        get
        {
            return selectedPawn;
        }
        set
        {
            selectedPawn = value;
            if (value == null)
            {
                PreMovePawn = null;
                clearAllHighlights();
                selectedPawnWatermark.gameObject.SetActive(false);
                selectedPawnHighlight.gameObject.SetActive(false);
            }
            else
            {
                if (FreeMovement)
                {
                    selectedPawnWatermark.sprite = PawnSprites.Instance.getPawnSprite(value.PawnName);
                    selectedPawnWatermark.gameObject.SetActive(true);
                    selectedPawnHighlight.gameObject.SetActive(true);
                    selectedPawnHighlight.transform.localPosition = value.transform.localPosition;
                    boardUtils.HighlightBoardSetup();
                }
                else
                {
                    boardUtils.highlightPossibleSquares(value, currentBoardSetup, PreMovePawn == null ? MoveColor : "w".Equals(MoveColor) ? "b" : "w");
                }
                arrowDrawPanel.ShowDrawArrowPanel = false;
                markSquaresButton.ShowMarkSquarePanel = false;
            }
        }
    }

    /// <summary>
    /// Each assignment clears premove highlights and the end square first. A non-null piece must
    /// already stand on a square.
    /// </summary>
    public SinglePawn PreMovePawn
    {
        get
        {
            return preMovePawn;
        }
        set
        {
            boardUtils.ClearPreMoveHighlights(SquaresList);
            PreMoveEndSquare = null;
            if (value != null)
            {
                value.MySquare.HighlightPreMove();
            }
            preMovePawn = value;
        }
    }

    /// <summary>
    /// Setting a square clears the normal highlights and marks it; null only removes the mark from
    /// the previous square.
    /// </summary>
    public Square PreMoveEndSquare
    {
        get
        {
            return preMoveEndSquare;
        }
        set
        {
            if (value == null)
            {
                if (preMoveEndSquare != null)
                {
                    preMoveEndSquare.RemovePremoveHighlight();
                }
            }
            else
            {
                clearAllHighlights();
                value.HighlightPreMove();
            }
            preMoveEndSquare = value;
        }
    }

    /// <summary>
    /// Builds a new list on each read. Spare creator pieces are left out because they have no
    /// square.
    /// </summary>
    public List<SinglePawn> ActivePawnsList
    {
        get
        {
            List<SinglePawn> returnList = new List<SinglePawn>();
            int sizeOfList = pawnsList.Count;
            for (int a = 0; a < sizeOfList; a++)
            {
                if (pawnsList[a].gameObject.activeSelf && pawnsList[a].MySquare != null)
                {
                    returnList.Add(pawnsList[a]);
                }
            }
            return returnList;
        }
    }

    public bool AmIWhite
    {
        get
        {
            return amIWhite;
        }
        private set
        {
            amIWhite = value;
            moveColorKnight.sprite = PawnSprites.Instance.getPawnSprite(value ? "N" : "n");
        }
    }

    public bool AmIAtTheBottom
    {
        get
        {
            return (amIWhite && WhiteAtTheBottom || !amIWhite && !WhiteAtTheBottom);
        }
    }

    /// <summary>
    /// Uses the game history through NextMoveColor, not MoveColor.
    /// </summary>
    public bool IsMyMove
    {
        get
        {
            string moveColor = NextMoveColor;
            return amIWhite && "w".Equals(moveColor) || !amIWhite && "b".Equals(moveColor);
        }
    }

    public bool IsWhiteToPlay
    {
        get
        {
            return "w".Equals(MoveColor);
        }
    }

    public bool IsRecording
    {
        get
        {
            return isRecording;
        }
        set
        {
            isRecording = value;
        }
    }

    /// <summary>
    /// Selecting the last notation leaves analysis unless the viewer is a spectator or the game is
    /// over; any other notation enters analysis.
    /// </summary>
    public void OnNotationSelect(bool isEndNotation)
    {
        if (isEndNotation)
        {
            changeAnalysisView(GameTableController.Instance.IsSpectator || GameTableController.Instance.IsGameComplete);
        }
        else
        {
            IsAnalysis = true;
        }
    }

    /// <summary>
    /// Showing the tools also registers their shortcuts and makes Control key-up close both panels;
    /// hiding them removes both.
    /// </summary>
    public bool EnableMarkSquaresButton
    {
        get
        {
            return markSquaresButton.gameObject.activeSelf;
        }
        set
        {
            markSquaresButton.gameObject.SetActive(value);
            arrowDrawPanel.gameObject.SetActive(value);
            if (value)
            {
                ShortcutsLayer.Instance.ControlUpCallback = delegate
                {
                    arrowDrawPanel.ShowDrawArrowPanel = false;
                    markSquaresButton.ShowMarkSquarePanel = false;
                };
                arrowDrawPanel.AddShortcuts();
                markSquaresButton.AddShortcuts();
            }
            else
            {
                ShortcutsLayer.Instance.ControlUpCallback = null;
                arrowDrawPanel.RemoveShortcuts();
                markSquaresButton.RemoveShortcuts();
            }
        }
    }

    /// <summary>
    /// Spectators and finished games are always in analysis. Leaving analysis restores the newest
    /// game position and selects the last notation.
    /// </summary>
    public bool IsAnalysis
    {
        get
        {
            return isAnalysis;
        }
        set
        {
            if (GameTableController.Instance.IsSpectator || GameTableController.Instance.IsGameComplete)
            {
                value = true;
            }
            changeAnalysisView(value);
            if (!value)
            {
                setupBoard(new string[0]);
                MovesNotation.Instance.SelectEndNotation(false);
            }
        }
    }

    /// <summary>
    /// Only changes the flag and watermark, without the position restore done by IsAnalysis.
    /// </summary>
    public bool IsSpectator
    {
        set
        {
            changeAnalysisView(value);
        }
    }

    /// <summary>
    /// The watermark is never shown during online coaching.
    /// </summary>
    private void changeAnalysisView(bool analyze)
    {
        isAnalysis = analyze;
        analysisWatermark.SetActive(!GameTableController.Instance.IsOnlineCoaching & analyze);
        if (GameBottomBar.Instance != null)
        {
            GameBottomBar.Instance.SetAnalysisButton(analyze);
        }
    }

    /// <summary>
    /// Turning it on while coaching enlarged shrinks the board, opens board access and deletes
    /// team-chat analysis moves. The toggle handler and callback run on every assignment, even an
    /// unchanged one.
    /// </summary>
    public bool FreeMovement
    {
        get
        {
            return freeMovement;
        }
        set
        {
            if (coachingPanel.gameObject.activeSelf & value && freeMovement != value && EnlargedView)
            {//turning free movement on (always turns off enlarged board)
                coachingPanel.EnlargeBoard(false);
            }
            freeMovement = value;
            if (value)
            {
                EnableBoardAccess = true;
                if (TeamGameChat.Instance != null)
                {
                    TeamGameChat.Instance.DeleteAllMoves();
                }
            }
            onFreeMovementToggle();
            FreeMovementToggleCallback?.Invoke();
        }
    }

    public void OnSquareSelectAsSelection(Square square)
    {
        GameTableController.Instance.OnSelectedSquareChange(square);
    }

    private bool boardSquareSelection;
    /// <summary>
    /// alwaysDisableBoard is cleared before EnableBoardAccess, which would otherwise keep the
    /// overlay up.
    /// </summary>
    public bool IsBoardSquareSelection
    {
        get { return boardSquareSelection; }
        set
        {
            boardSquareSelection = value;
            if (value)
            {
                AlwaysDisableBoard = false;
                EnableBoardAccess = true;
                SelectedPawn = null;
                arrowDrawPanel.ShowDrawArrowPanel = false;
            }
        }
    }

    /// <summary>
    /// Both lists are filled in the same loop, so index i of each describes the same square.
    /// </summary>
    public T GetAllSelectedSquares<T>() where T : BaseSelectedSquares, new()
    {
        List<string> squareNameList = new List<string>();
        List<string> markColorList = new List<string>();
        int listCount = SquaresList.Count;
        for (int curr = 0; curr < listCount; curr++)
        {
            if (SquaresList[curr].IsSquareSelected)
            {
                squareNameList.Add(SquaresList[curr].SquareName);
                markColorList.Add(Utilities.GetColorName(SquaresList[curr].SelectedSquareColor));
            }
        }
        T returnSquares = new T();
        returnSquares.squareNameList = squareNameList;
        returnSquares.markColorList = markColorList;
        return returnSquares;
    }

    /// <summary>
    /// Clears all marks, then marks every square whose name appears in the list. A missing color at
    /// the same index defaults to "Green"; null marks nothing.
    /// </summary>
    public void SelectSquares(BaseSelectedSquares selectedSquares)
    {
        ClearAllMarkedSquares();
        if (selectedSquares != null)
        {

            int sizeOfSquareList = SquaresList.Count;
            int sizeOfSelectionList = selectedSquares.squareNameList.Count;
            for (int squareCount = 0; squareCount < sizeOfSquareList; squareCount++)
            {
                for (int selectionCount = 0; selectionCount < sizeOfSelectionList; selectionCount++)
                {
                    if (SquaresList[squareCount].SquareName.Equals(selectedSquares.squareNameList[selectionCount]))
                    {
                        SquaresList[squareCount].SelectSquare(true, selectionCount < selectedSquares.markColorList.Count ? selectedSquares.markColorList[selectionCount] : "Green");
                    }
                }
            }
        }
    }

    /// <summary>
    /// selectedPawn must be set. The text after the square name's first character is parsed as the
    /// row number, and a pawn reaching row 1 or TOTAL_ROWS asks for a promotion piece. Example:
    /// squares e7 and e8 with Q picked send "e7e8q".
    /// </summary>
    public void MovePawnRequest(Square newSquare)
    {
        int ySquare = int.Parse(newSquare.SquareName.Substring(1));
        if (selectedPawn.PawnName.ToUpper().Equals("P"))
        {
            if (ySquare == GameConstants.TOTAL_ROWS || ySquare == 1)
            {
                PawnPromotionPopup.Instance.ShowPawnPromotionPopup(selectedPawn.IsWhitePawn, delegate (string promotedPawn)
                {
                    string squareToMove = selectedPawn.MySquare.SquareName + newSquare.SquareName + promotedPawn.ToLower();
                    makeMovePawnRequest(squareToMove, true, true);
                });
                return;
            }
        }

        string currentMoveName = selectedPawn.MySquare.SquareName + newSquare.SquareName;
        makeMovePawnRequest(currentMoveName, true, true);
    }

    /// <summary>
    /// Ignored during playback. Recording and analysis apply the move locally into recordList.
    /// Otherwise the request is sent only when field 1 is this player's color and no request is
    /// pending.
    /// </summary>
    public void makeMovePawnRequest(string moveName, bool animate, bool playSound, bool addToMoveNotation = true)
    {
        if (!IsPlayingMove)
        {
            if (isRecording || isAnalysis)
            {
                boardUtils.movePawn(moveName, currentBoardSetup, recordList, animate, playSound, addToMoveNotation);
            }
            else if ((amIWhite && currentBoardSetup[1].Equals("w") || !amIWhite && currentBoardSetup[1].Equals("b")) && !sentMoveRequest)
            {
                sentMoveRequest = true;
                moveResponseTimer.Start();
                MakeMoveRequest MakeMoveRequestMessage = new MakeMoveRequest();
                MakeMoveRequestMessage.boardId = GameTableController.Instance.BoardID;
                MakeMoveRequestMessage.teamId = GameTableController.Instance.MyTeamID;
                MakeMoveRequestMessage.moveName = moveName;
                MessageHandler.Instance.SendMessage(MakeMoveRequestMessage);
                PopupLayer.Instance.ShowBusyCursor(7);
            }
        }
    }

    /// <summary>
    /// Clears the pending request and its watchdog, then applies the server's move into MoveList.
    /// </summary>
    public void MovePawnResponse(string moveSquare, bool animate, bool playSound)
    {
        sentMoveRequest = false;
        moveResponseTimer.Stop();
        boardUtils.movePawn(moveSquare, currentBoardSetup, MoveList, animate, playSound, true);
    }

    /// <summary>
    /// Strings of three characters or fewer are ignored. Several space-separated candidate moves
    /// open a chooser showing each one's notation; SendValidateMove stays false until a move is
    /// applied.
    /// </summary>
    public void ValidateMoveResponse(string moveSquare, bool animate, bool playSound)
    {
        if (moveSquare.Length > 3)
        {
            GameTableController.Instance.SendValidateMove = false;

            string[] moveNameList = moveSquare.Split(ValueConstants.SPACE_SPLIT_OPTION, System.StringSplitOptions.RemoveEmptyEntries);
            int totalMoves = moveNameList.Length;
            if (totalMoves > 1)
            {
                OpponentsPuzzleMovePopup puzzleMovePopup = PrefabHandler.Instance.getSingleTonPrefabs<OpponentsPuzzleMovePopup>(PopupLayer.Instance.Layer2);
                puzzleMovePopup.SetData(GetCurrentBoardFENString(), amIWhite, moveNameList, getMoveNotation(moveNameList, totalMoves), delegate
                {
                    boardUtils.movePawn(puzzleMovePopup.SelectedMove, currentBoardSetup, recordList, animate, playSound, true);
                    GameTableController.Instance.SendValidateMove = true;
                });
                puzzleMovePopup.showPopup();
            }
            else
            {
                boardUtils.movePawn(moveSquare, currentBoardSetup, recordList, animate, playSound, true);
                GameTableController.Instance.SendValidateMove = true;
            }
        }
    }

    /// <summary>
    /// Applies each candidate without animation or sound to obtain its notation, calling
    /// AutoCallRemoveLastMove after each one before the next.
    /// </summary>
    private string[] getMoveNotation(string[] moveNameList, int totalMoves)
    {
        string[] notationList = new string[totalMoves];
        for (int a = 0; a < totalMoves; a++)
        {
            notationList[a] = boardUtils.movePawn(moveNameList[a], currentBoardSetup, recordList, false, false, true);
            GameTableController.Instance.AutoCallRemoveLastMove();
        }
        return notationList;
    }

    /// <summary>
    /// Analysis takes precedence. Otherwise nothing is recorded during playback, and recording and
    /// game moves go to separate lists.
    /// </summary>
    public void UpdateMoveNotation(List<string[]> moveList)
    {
        if (IsAnalysis)
        {
            GameTableController.Instance.AddAnalysisMove(moveList);
        }
        else if (!IsPlayingMove)
        {
            if (IsRecording)
            {
                GameTableController.Instance.RecordMove(moveList);
            }
            else
            {
                GameTableController.Instance.AppendMoveNotation(moveList);
            }
        }
    }

    /// <summary>
    /// Runs the clock of the side NextMoveColor names and pauses the other. The phone vibrates for
    /// 500 ms when that side is this player.
    /// </summary>
    public void UpdateTimer(bool vibrate)
    {
        string moveColor = NextMoveColor;
        if ("w".Equals(moveColor))
        {
            blackTimer.PauseTimer();
            whiteTimer.StartTimer();
            if (amIWhite && vibrate)
            {
                BaseNativeCall.Instance.Vibrate(500);
            }
        }
        else
        {
            whiteTimer.PauseTimer();
            blackTimer.StartTimer();
            if (!amIWhite && vibrate)
            {
                BaseNativeCall.Instance.Vibrate(500);
            }
        }
    }

    public bool IsMyTimerRunning
    {
        get
        {
            return amIWhite && whiteTimer.IsTimerRunning || !amIWhite && blackTimer.IsTimerRunning;
        }
    }

    public void StopAllTimer()
    {
        blackTimer.PauseTimer();
        whiteTimer.PauseTimer();
    }

    private bool alwaysDisableBoard;
    /// <summary>
    /// Setting false does not re-enable the board; callers set EnableBoardAccess afterwards, as
    /// SetPanelButtons does.
    /// </summary>
    public bool AlwaysDisableBoard
    {
        set
        {
            alwaysDisableBoard = value;
            if (value)
            {
                EnableBoardAccess = false;
            }
        }
    }

    /// <summary>
    /// The overlay blocks input. alwaysDisableBoard takes precedence, analysis always removes it,
    /// and otherwise it shows when access is false.
    /// </summary>
    public bool EnableBoardAccess
    {
        set
        {
            if (alwaysDisableBoard)
            {
                disableBoard.gameObject.SetActive(true);
            }
            else if (isAnalysis)
            {
                disableBoard.gameObject.SetActive(false);
            }
            else
            {
                disableBoard.gameObject.SetActive(!value);
            }
        }
    }

    /// <summary>
    /// Makes the overlay black with the given alpha.
    /// </summary>
    public void DisabledBoardAlpha(float alpha)
    {
        disableBoard.color = new Color(0, 0, 0, alpha);
    }

    public void PauseMoveList()
    {
        playTimer.Enabled = false;
    }

    public void ResumeMoveList()
    {
        playTimer.Enabled = true;
    }

    /// <summary>
    /// If playback is running or has just finished, the timer stops and the newest position is
    /// restored. On a game board in analysis the bottom bar also stops play and the last notation
    /// is selected.
    /// </summary>
    public void StopMoveList()
    {
        if (callAutoStop || IsPlayingMove || playTimer.Enabled)
        {
            playTimer.Enabled = false;
            IsPlayingMove = false;
            setupBoard(new string[0]);
        }
        if (GameTableController.Instance.BoardID > 0 && IsAnalysis && GameBottomBar.Instance != null)
        {
            GameBottomBar.Instance.StopPlay();
            MovesNotation.Instance.SelectEndNotation(false);
        }
    }

    /// <summary>
    /// Sums PIECE_VALUE over every letter of the first FEN field, using the current board when the
    /// argument is empty or null.
    /// </summary>
    public int GetMaterialValue(string fenToCalculate = "")
    {
        if (fenToCalculate == null || fenToCalculate.Length == 0)
        {
            fenToCalculate = boardUtils.GetCurrentBoardSetup();
        }
        string[] pawnList = fenToCalculate.Split(ValueConstants.SPACE_SPLIT_OPTION, System.StringSplitOptions.RemoveEmptyEntries)[0].Split('/');
        int value = 0;
        for (int a = 0, aLength = pawnList.Length; a < aLength; a++)
        {
            char[] charList = pawnList[a].ToCharArray();
            for (int b = 0, bLength = charList.Length; b < bLength; b++)
            {
                if (System.Text.RegularExpressions.Regex.IsMatch("" + charList[b], "[A-Za-z]"))
                {
                    value += GameConstants.PIECE_VALUE["" + charList[b]];
                }
            }
        }
        return value;
    }

    /// <summary>
    /// Restores the newest position, then plays the moves one per timer tick. The move number comes
    /// from field 5, plus one if the game has moves or a puzzle starts with black. The first tick
    /// comes after 500 ms and later ones every 1000 ms.
    /// </summary>
    public void PlayMoveList(List<string> moveNameList, List<string> moveNotationList, PlayCallback playCallback)
    {
        StopMoveList();
        IsPlayingMove = true;
        this.moveNameList = moveNameList;
        this.moveNotationList = moveNotationList;
        this.playCallback = playCallback;
        setupBoard(new string[0]);
        playColor = ("w".Equals(MoveColor) ? 0 : 1);
        moveIndex = 0;
        numberOfMoves = int.Parse(currentBoardSetup[5]);
        if (MoveList.Count > 0 || (GameTableController.Instance.IsPuzzleView && playColor == 1))
        {
            numberOfMoves++;
        }
        playList.Clear();
        playTimer.Elapsed += playTimer_Elapsed;
        playTimer.Interval = 500;
        playTimer.Enabled = true;
    }

    private List<string> moveNameList;
    private List<string> moveNotationList;
    private int numberOfMoves;
    private int moveIndex;
    /// <summary>
    /// System.Timers.Timer raises Elapsed on a thread-pool thread, so this only sets flags and
    /// Update does the Unity work. Once every move has been played it requests the auto stop
    /// instead.
    /// </summary>
    private void playTimer_Elapsed(object source, ElapsedEventArgs e)
    {
        updateBoard = true;
        playTimer.Interval = 1000;
        if (moveIndex >= moveNameList.Count)
        {
            callAutoStop = true;
            updateBoard = false;
            playTimer.Enabled = false;
            IsPlayingMove = false;
        }
    }

    private int playColor;
    private bool updateBoard;
    private bool callAutoStop;
    private PlayCallback playCallback;

    public delegate void PlayCallback(string whiteNotation, string blackNotation);

    /// <summary>
    /// A right click in free movement switches the spare color. Each playback flag moves one piece
    /// and reports the notation pair. Example: black to start at move 10 gives "10.   ...\n" plus
    /// black's move, and white's next move is "11. &lt;move&gt;\n".
    /// </summary>
    private void Update()
    {
        if (FreeMovement)
        {
            if (Input.GetMouseButtonDown(1))
            {
                OnPickPawnClick();
            }
        }

        if (updateBoard)
        {
            updateBoard = false;

            string whiteNotation = "";
            string blackNotation = "";

            if (playColor == 1 && moveIndex == 0)
            {
                --numberOfMoves;
                whiteNotation = numberOfMoves + ".   ...\n";
            }
            boardUtils.movePawn(moveNameList[moveIndex], currentBoardSetup, playList, true, true, true);

            if (playColor == 1)
            {
                blackNotation += moveNotationList[moveIndex] + "\n";
                playColor = 0;
                ++numberOfMoves;
            }
            else
            {
                whiteNotation = numberOfMoves + ". " + moveNotationList[moveIndex] + "\n";
                playColor = 1;
            }

            playCallback?.Invoke(whiteNotation, blackNotation);
            ++moveIndex;
        }

        // The auto stop set by the timer thread is handed to the table controller here, on the
        // main thread.
        if (callAutoStop)
        {
            GameTableController.Instance.AutoStopMovePlay();
            callAutoStop = false;
        }
    }

    /// <summary>
    /// Puts every pooled piece back on its square without animation and drops any selection or
    /// highlights.
    /// </summary>
    public void OnResume()
    {
        int totalPawns = pawnsList.Count;
        for (int i = 0; i < totalPawns; i++)
        {
            pawnsList[i].setPawnPosition(false);
        }
        clearAllHighlights();
        ClearAllDragHighlights();
        SelectedPawn = null;
    }

    /// <summary>
    /// Linear search for the first square whose center lies within half a square width on both
    /// axes, so a point on a shared edge matches the earlier square in the list. Returns null
    /// outside the board.
    /// </summary>
    public Square GetSquareByPosition(Vector2 position)
    {
        int totalBlocks = SquaresList.Count;
        float squareOffset = squareSize.x * 0.5f;
        for (int a = 0; a < totalBlocks; a++)
        {
            Square currentSquare = SquaresList[a];
            Vector2 squarePosition = currentSquare.transform.localPosition;

            //since the pivot of the Square could be different, calculating the distance this way
            float distanceX = System.Math.Abs(position.x - squarePosition.x);
            float distanceY = System.Math.Abs(position.y - squarePosition.y);
            if (distanceX <= squareOffset && distanceY <= squareOffset)
            {
                return currentSquare;
            }
        }
        return null;
    }

    public Square GetSquareByName(string squareName)
    {
        return boardUtils.GetSquareByName(squareName);
    }

    public void OnDrawArrow(DrawArrow drawArrow)
    {
        arrowDrawPanel.OnDrawArrow(drawArrow.arrow);
    }

    public void DrawArrows<T>(List<T> arrows) where T : BaseArrow
    {
        arrowDrawPanel.DrawArrows(arrows);
    }

    public List<T> GetAllArrows<T>() where T : BaseArrow, new()
    {
        return arrowDrawPanel.GetAllArrows<T>();
    }

    public void OnDeleteArrow(DeleteArrow deleteArrow)
    {
        arrowDrawPanel.OnDeleteArrow(deleteArrow);
    }

    /// <summary>
    /// Applies the coach's orientation without broadcasting it again.
    /// </summary>
    public void OnFlipBoard(Messages.FlipBoard flip)
    {
        WhiteAtTheBottom = flip.whiteAtTheBottom;
        positionSquares(false);
    }

    /// <summary>
    /// Field 1 decides orientation and player color ignoring case, so the FEN needs at least two
    /// fields. The board is cleared and nothing is sent back.
    /// </summary>
    public void OnSetupFen(string setupFen)
    {
        string[] currentFen = setupFen.Split(ValueConstants.SPACE_SPLIT_OPTION, System.StringSplitOptions.RemoveEmptyEntries);
        SetupInitialBoard(setupFen, "w".Equals(currentFen[1], System.StringComparison.CurrentCultureIgnoreCase), 0, true, false);
    }

    public void clearAllPawns()
    {
        boardUtils.clearAllPawns(pawnsList);
    }

    public void ClearAllNonPuzzlePawns()
    {
        boardUtils.ClearAllNonPuzzlePawns(pawnsList);
    }

    public void ClearAllPuzzlePawns()
    {
        boardUtils.ClearAllPuzzlePawns(pawnsList);
    }

    public void ClearAllMoveHighlights()
    {
        boardUtils.ClearAllMoveHighlights(SquaresList);
    }

    public void ClearAllDragHighlights()
    {
        boardUtils.ClearAllDragHighlights(SquaresList);
    }

    public void ClearAllCheckHighlights()
    {
        boardUtils.ClearCheckHighlights(SquaresList);
    }

    public void ClearAllMarkedSquares()
    {
        markSquaresButton.ClearAllMarkedSquares(SquaresList);
    }

    public void ClearAllMarkedSquares(Color color)
    {
        markSquaresButton.ClearAllMarkedSquares(SquaresList, color);
    }

    public void clearAllHighlights()
    {
        boardUtils.clearAllHighlights(SquaresList);
    }

    public void ClearAllArrows()
    {
        arrowDrawPanel.ClearAllArrows();
    }

    public void ClearAllArrows(Color color)
    {
        arrowDrawPanel.ClearAllArrows(color);
    }

    public void ClearArrow(BoardArrow arrow)
    {
        arrowDrawPanel.ClearArrow(arrow);
    }

    public void SetLiveIcon()
    {
        coachingPanel.SetLiveIcon();
    }

    /// <summary>
    /// Losing control also ends free movement. AlwaysDisableBoard is set before EnableBoardAccess
    /// because the latter respects it.
    /// </summary>
    public void SetPanelButtons()
    {
        bool isControllingCoach = GameTableController.Instance.AmIControllingCoach;
        coachingPanel.SetPanelButtons();
        if (!isControllingCoach && FreeMovement)
        {
            FreeMovement = false;
        }

        //if mentor no longer has controls, remove board access or give it to mentor
        AlwaysDisableBoard = !isControllingCoach;
        EnableBoardAccess = isControllingCoach;
        EnableMarkSquaresButton = isControllingCoach;
    }

    public void CancelRaiseHand()
    {
        coachingPanel.CancelRaiseHand();
    }

    public void OnRaiseHandRequest(int count)
    {
        coachingPanel.OnRaiseHandRequest(count);
    }

    /// <summary>
    /// Stops both clocks, ends recording and enters analysis, which restores the newest position.
    /// winState 2 shows both draw trophies; otherwise the winner id is compared with the white team
    /// id, and any other id gives the black trophy. The final layout places the trophies where the
    /// timers were.
    /// </summary>
    public void GameComplete(GameEnd gameEndMessage)
    {
        StopAllTimer();
        IsRecording = false;
        IsAnalysis = true;
        whiteTimer.gameObject.SetActive(false);
        blackTimer.gameObject.SetActive(false);
        if (gameEndMessage.winState == 2)
        {
            whiteDrawTrophy.gameObject.SetActive(true);
            blackDrawTrophy.gameObject.SetActive(true);
        }
        else
        {
            PlayerList playerList = GlobalData.Instance.GetStoredSocketMessage<PlayerList>();
            if (playerList.whiteTeamId == gameEndMessage.winnerId)
            {
                whiteWinTrophy.gameObject.SetActive(true);
            }
            else
            {
                blackWinTrophy.gameObject.SetActive(true);
            }
        }
        positionSquares();
    }

    public void OnTrophyClick()
    {
        GameTableController.Instance.ShowGameEndPopup();
    }
}
