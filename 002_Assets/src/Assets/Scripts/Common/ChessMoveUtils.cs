/*
 * Replays a series of coordinate moves from a starting FEN and, for each move, produces a FEN
 * string extended with the move's algebraic name and the move as entered. GetFenList has
 * initialSetup parse the FEN into a board array, a flag array, a counter array, two king-position
 * arrays and a placement-count map. makeMoves then feeds each token to makeIndividualMove, which
 * names and applies the move through MovePawn, records a FEN and updates turn, en passant, clocks
 * and repetition counts. All of this state is mutable and passed by reference to every helper, so
 * each step sees the changes made by the one before it. Check and mate detection rest on
 * isMySquareUnderAttack and doIHaveAnyMove, which try moves on the shared board and undo them.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

/// <summary>
/// Every member is static and the class keeps no state between calls; each call to GetFenList
/// builds fresh arrays and threads them through the helpers.
/// </summary>
public class ChessMoveUtils
{
    /// <summary>
    /// A board cell holds one of the piece codes below or -1 for an empty square; each code is also
    /// the index of that piece's letter in CHESSMEN.
    /// </summary>
    private const int EMPTY_SQUARE = -1;
    /// <summary>
    /// White pieces use codes 0 to 5 and black pieces 6 to 11 in the same order, so a black code is
    /// the matching white code plus BLACKMEN_START_INDEX.
    /// </summary>
    private const int WHITE_ROOK = 0;
    private const int WHITE_KNIGHT = 1;
    private const int WHITE_BISHOP = 2;
    private const int WHITE_QUEEN = 3;
    private const int WHITE_KING = 4;
    private const int WHITE_PAWN = 5;
    private const int BLACK_ROOK = 6;
    private const int BLACK_KNIGHT = 7;
    private const int BLACK_BISHOP = 8;
    private const int BLACK_QUEEN = 9;
    private const int BLACK_KING = 10;
    private const int BLACK_PAWN = 11;
    /// <summary>
    /// Boundary between the two colours: a code below it is white. It also serves as the exclusive
    /// end of the white range in the range tests.
    /// </summary>
    private const int BLACKMEN_START_INDEX = 6;
    /// <summary>
    /// Zero-based row of the en passant target square written when the entry shows white to move,
    /// which is the square behind a black pawn's double step; BLACK_N_PASSANT_ROW is the row used
    /// otherwise.
    /// </summary>
    private const int WHITE_N_PASSANT_ROW = 5;
    private const int BLACK_N_PASSANT_ROW = 2;
    /// <summary>
    /// Slots in boolList: the side to move, then the four castling rights in FEN order K, Q, k, q.
    /// </summary>
    private const int IS_WHITE_MOVE_INDEX = 0;
    private const int HAS_W_K_CASTLE_INDEX = 1;
    private const int HAS_W_Q_CASTLE_INDEX = 2;
    private const int HAS_B_K_CASTLE_INDEX = 3;
    private const int HAS_B_Q_CASTLE_INDEX = 4;
    /// <summary>
    /// Slots in integerList: en passant column (-1 if none), halfmove clock, fullmove number, the
    /// two rook base columns used for castling, and two per-side piece counts.
    /// </summary>
    private const int N_PASSANT_LIST_INDEX = 0;
    private const int HALF_MOVE_LIST_INDEX = 1;
    private const int MOVE_COUNT_LIST_INDEX = 2;
    private const int BASE_LEFT_ROOK_POS_INDEX = 3;
    private const int BASE_RIGHT_ROOK_POS_INDEX = 4;
    /// <summary>
    /// These two counts include every non-king piece of a side, not only pawns; getBoardSetupString
    /// rebuilds them on each call.
    /// </summary>
    private const int LEFT_OVER_WHITE_PAWNS_INDEX = 5;
    private const int LEFT_OVER_BLACK_PAWNS_INDEX = 6;

    /// <summary>
    /// FEN piece letters indexed by piece code, uppercase for white; used to parse placement, to
    /// write it back, and, upper-cased, as the piece letter in move names.
    /// </summary>
    private static readonly String[] CHESSMEN = new String[]{"R", "N", "B", "Q", "K", "P", "r", "n", "b", "q", "k", "p"};
    // 1. Piece placement data O
    // 2. Active Color - whose turn it is, 'w' or 'b' O
    // 3. Castling availability, K - Kingside castle, Q - Queenside castle, k, q - black O
    // 4. En passant target square O
    // 5. Halfmove clock, no. of half moves since last capture or pawn advance O
    // 6. Fullmove number O
    // 7. chessName (algebraic notation) of last move
    // 8. last move as entered
    public static List<String> GetFenList(String latestFen, String moveList, bool validateEachMove)
    {
        // Store Chess board data in different lists required to call methods
        List<object> parsedResultList = initialSetup (latestFen);
        // initialSetup returns its six results in a fixed order and they are unpacked here by
        // cast; from here on the same arrays and map are shared by reference and mutated by every
        // helper.
        int[,] currentBoardSetup = (int[,])parsedResultList [0];
        bool[] boolList = (bool[])parsedResultList [1];
        int[] integerList = (int[])parsedResultList [2];
        int[] whiteKingPos = (int[])parsedResultList [3];
        int[] blackKingPos = (int[])parsedResultList [4];
        Dictionary<String, int> boardSetupMap = (Dictionary<String, int>)parsedResultList [5];
        // create fenList to store all the FEN
        List<String> fenList = new List<String> ();
        // Fills fenList with one entry per move applied. The returned status is not kept, so a
        // stop on repetition shows only as a list shorter than the number of moves. A null or
        // empty moveList gives an empty list.
        makeMoves (currentBoardSetup, integerList, boolList, whiteKingPos, blackKingPos, moveList, validateEachMove, boardSetupMap, fenList);
        return fenList;
    }
    // Split the FEN and store the values.
    private static List<object> initialSetup(String latestFen)
    {
        // Rows are zero-based from White's side: row 0 is the first rank, where the white pieces
        // start, and white pawns advance to higher rows.
        int[,] currentBoardSetup = new int[GameConstants.TOTAL_ROWS, GameConstants.TOTAL_COLUMNS];
        bool[] boolList = new bool[5];
        // Defaults: no en passant, zero clocks, rook base columns at the two board edges and zero
        // piece counts. The base columns change only when the top rank holds both a black rook and
        // the black king.
        int[] integerList = new int[] { 0, 0, 0, 0, GameConstants.TOTAL_COLUMNS - 1, 0, 0 };
        int[] whiteKingPos = new int[2];
        int[] blackKingPos = new int[2];
        Dictionary<String, int> boardSetupMap = new Dictionary<String, int> ();
        List<object> parsedResultList = new List<object> ();
        parsedResultList.Add (currentBoardSetup);
        parsedResultList.Add (boolList);
        parsedResultList.Add (integerList);
        parsedResultList.Add (whiteKingPos);
        parsedResultList.Add (blackKingPos);
        parsedResultList.Add (boardSetupMap);
        // 0 = piece placement data, 1 = Active color, 2 = Castling availability, 3 = En passant target square, 4 = Half move clock
        // 5 = full move counter, 6 = last move name, 7 = last move value
        String[] infoList = latestFen.Split(' ');
        boolList[IS_WHITE_MOVE_INDEX] = "w".Equals (infoList[1]);
        // set castle availability
        String castleString = infoList [2];
        boolList [HAS_W_K_CASTLE_INDEX] = castleString.Contains ("K");
        boolList [HAS_W_Q_CASTLE_INDEX] = castleString.Contains ("Q");
        boolList [HAS_B_K_CASTLE_INDEX] = castleString.Contains ("k");
        boolList [HAS_B_Q_CASTLE_INDEX] = castleString.Contains ("q");
        // set en passant marker, halfmove counter and moveCounter
        integerList[N_PASSANT_LIST_INDEX] = EMPTY_SQUARE;
        // Only the column of the en passant square is stored; getFEN rebuilds the row from the
        // side to move shown in the entry.
        if (!"-".Equals (infoList[3])) {
            integerList [N_PASSANT_LIST_INDEX] = Utilities.GetColumnIndex (infoList [3].Substring (0, 1));
        }
        integerList [HALF_MOVE_LIST_INDEX] = int.Parse (infoList [4]);
        integerList [MOVE_COUNT_LIST_INDEX] = int.Parse(infoList[5]);
        // Seeds the repetition map with the starting placement, so that position counts as its
        // first occurrence.
        boardSetupMap [infoList [0]] = 1;
        // Set the board pieces Arrays.
        String[] setup = infoList [0].Split ('/');
        int chessMenLength = CHESSMEN.Length;
        for (int i = 0; i < GameConstants.TOTAL_ROWS; i++) {
            // FEN lists ranks from the top, so the first rank string fills the highest row:
            // setup[0] goes to row TOTAL_ROWS-1 and the last string to row 0.
            String individualRow = setup [GameConstants.TOTAL_ROWS - 1 - i];
            int individualRowLength = individualRow.Length;
            int currentColIndex = 0;
            // Example: the rank string "4P3" empties columns 0 to 3 and moves to column 4, puts
            // code 5 there, then empties columns 5 to 7.
            for(int j = 0 ; j < individualRowLength; j++){
                String tempValue = individualRow[j] + "";
                // A letter is treated as a piece; any other character is parsed as a digit giving
                // a run of empty squares.
                if (Regex.IsMatch (tempValue, "[A-Za-z]")) {
                    for (int k = 0; k < chessMenLength; k++) {
                        if (CHESSMEN [k].Equals(tempValue)) {
                            currentBoardSetup [i, currentColIndex] = k;
                            // Keep the index references of the King and Rooks to handle Castling for future moves (eg. 'O-O' or 'O-O-O')
                            if (k == WHITE_KING) {
                                // King squares are recorded so attack tests can start from them;
                                // handleCastling keeps them current as kings move.
                                whiteKingPos [0] = i;
                                whiteKingPos [1] = currentColIndex;
                            } else if (k == BLACK_KING) {
                                blackKingPos [0] = i;
                                blackKingPos [1] = currentColIndex;
                            } else if (k == BLACK_ROOK && i == GameConstants.TOTAL_ROWS - 1 && individualRow.Contains ("k")) {
                                // Both indexes are positions within the rank string, so comparing
                                // them tells whether the rook stands left or right of the king
                                // even when digits compress empty squares.
                                if(individualRow.IndexOf('k') > j){
                                    integerList[BASE_LEFT_ROOK_POS_INDEX] = currentColIndex;
                                }else{
                                    integerList[BASE_RIGHT_ROOK_POS_INDEX] = currentColIndex;
                                }
                            }
                            break;
                        }
                    }
                    currentColIndex++;
                } else {
                    int numberValue = int.Parse(tempValue);
                    currentColIndex += numberValue;
                    for (int k = 0; k < numberValue; k++) {
                        currentBoardSetup[i, currentColIndex - numberValue + k] = EMPTY_SQUARE;
                    }
                }
            }
        }
        return parsedResultList;
    }

    // iterate through all the 'allPieces' list to check
    // if any piece is remaining that are not king
    private static bool isInsufficientPieces(int[,] currentBoardSetup, int[] integerList){
        // The piece counts come from the most recent getBoardSetupString call. With more than two
        // non-king pieces on either side the result is false without scanning the board.
        if (integerList [LEFT_OVER_BLACK_PAWNS_INDEX] <= 2 && integerList [LEFT_OVER_WHITE_PAWNS_INDEX] <= 2) {
            bool foundBlackBishop = false;
            bool foundWhiteBishop = false;
            bool foundWhiteKnight = false;
            bool foundBlackKnight = false;
            for (int k = 0; k < GameConstants.TOTAL_ROWS; k++) {
                for (int l = 0; l < GameConstants.TOTAL_COLUMNS; l++) {
                    int currentValue = currentBoardSetup [k, l];
                    switch (currentValue) {
                    case WHITE_ROOK:
                    case WHITE_QUEEN:
                    case WHITE_PAWN:
                    case BLACK_ROOK:
                    case BLACK_QUEEN:
                    case BLACK_PAWN:
                        // Any rook, queen or pawn on the board ends the scan with false.
                        return false;
                    case WHITE_BISHOP:
                        foundWhiteBishop = true;
                        break;

                    case BLACK_BISHOP:
                        foundBlackBishop = true;
                        break;

                    case WHITE_KNIGHT:
                        foundWhiteKnight = true;
                        break;

                    case BLACK_KNIGHT:
                        foundBlackKnight = true;
                        break;
                    }
                }
            }
            // True when neither side holds both a bishop and a knight. For example, king and
            // bishop against king and knight gives true, while king, bishop and knight against a
            // lone king gives false.
            return (!foundWhiteBishop || !foundWhiteKnight) && (!foundBlackBishop || !foundBlackKnight);
        }
        return false;
    }
    // Perform all the moves found in the candidateMove List
    private static MoveConstants makeMoves(int[,] currentBoardSetup, int[] integerList, bool[] boolList, int[] whiteKingPos, int[] blackKingPos, String movesString, bool validateEachMove, Dictionary<String, int> boardSetupMap, List<String>fenList){
        if (movesString != null && movesString.Length > 0) {
            String[] moves = movesString.Split (' ');
            // checkForGameEnd is true only for the last token, so the full move search for mate
            // runs once per call rather than after every move.
            for (int i = 0, candidateMoveLength = moves.Length; i < candidateMoveLength; i++) {
                MoveConstants individualMoveResult = makeIndividualMove (
                    currentBoardSetup, integerList, boolList, whiteKingPos, blackKingPos, moves [i], boardSetupMap, (i == candidateMoveLength - 1), fenList
                );

                // Replay stops at the first non-VALID result, so later tokens get no FEN entry.
                if(individualMoveResult != MoveConstants.VALID){
                    return individualMoveResult;
                }
            }
        }
        return MoveConstants.VALID;
    }
    private static MoveConstants makeIndividualMove(int[,]currentBoardSetup, int[] integerList, bool[] boolList, int[] whiteKingPos, int[] blackKingPos, String currentMove, Dictionary<String, int> boardSetupMap, bool checkForGameEnd, List<String> fenList){
        // Token format is origin file, origin rank, target file, target rank and an optional
        // promotion letter. For "e7e8q" the rows are 7-1 = 6 and 8-1 = 7 and the promotion text is
        // "q". No legality check is made here.
        int fromCol = Utilities.GetColumnIndex (currentMove [0] + "");
        int fromRow = int.Parse (currentMove [1] + "") - 1;
        int toCol = Utilities.GetColumnIndex (currentMove [2] + "");
        int toRow = int.Parse (currentMove [3] + "") - 1;
        // Read before any promotion substitution, so the pawn test below sees the piece that
        // actually stands on the origin square.
        int movePawn = currentBoardSetup [fromRow, fromCol];
        // Pawn moves reset the clock and every other move adds one; MovePawn later resets it on a
        // capture, so after this move the clock is zero exactly when a pawn moved or a piece was
        // taken.
        if (movePawn == BLACK_PAWN || movePawn == WHITE_PAWN) {
            // If a Pawn has moved, reset the Half move counter.
            integerList [HALF_MOVE_LIST_INDEX] = 0;
        } else {
            integerList [HALF_MOVE_LIST_INDEX]++;
        }
        String currentName = "";
        bool hasPromoted = false;
        if (currentMove.Length > 4) {
            // Pawn promotion
            String promotedPawn = "";
            promotedPawn = currentMove.Substring (4);
            // The flag still names the mover. White's letter is upper-cased to match the white
            // entry of CHESSMEN, and black's letter is used as given.
            if (boolList [IS_WHITE_MOVE_INDEX]) {
                promotedPawn = promotedPawn.ToUpper ();
            }
            int maxChessPieces = CHESSMEN.Length;
            for (int i = 0; i < maxChessPieces; i++) {
                if (CHESSMEN [i].Equals (promotedPawn)) {
                    // From here movePawn is the promoted piece, which MovePawn places on the
                    // target square and names after "=".
                    movePawn = i;
                    hasPromoted = true;
                    break;
                }
            }
        }
        // MovePawn changes the board and may reset the halfmove clock and castling flags, so it
        // must run before the FEN is built.
        currentName = MovePawn (movePawn, fromRow, fromCol, toRow, toCol, currentBoardSetup, integerList, boolList, whiteKingPos, blackKingPos, hasPromoted, checkForGameEnd);
        // The entry is built before the en passant column is reset and before the turn flips. Its
        // active colour, en passant square and fullmove number are therefore those in force when
        // the move was made, while placement, castling and halfmove clock reflect the move.
        fenList.Add (getFEN (boolList, integerList, currentName, currentMove, currentBoardSetup));
        integerList [N_PASSANT_LIST_INDEX] = EMPTY_SQUARE;
        if (movePawn == BLACK_PAWN || movePawn == WHITE_PAWN) {
            // En passant check
            if (System.Math.Abs (fromRow - toRow) == 2) {
                int oppositePawnToCheck = BLACK_PAWN;
                // The flag has not flipped yet, so the pawn to look for belongs to the opponent of
                // the mover.
                if (!boolList [IS_WHITE_MOVE_INDEX]) {
                    oppositePawnToCheck = WHITE_PAWN;
                }
                // check if an Opposition Pawn is present to capture by en-passant
                if (((toCol < GameConstants.TOTAL_COLUMNS - 1 && currentBoardSetup [toRow, toCol + 1] == oppositePawnToCheck) || (toCol > 0 && currentBoardSetup [toRow, toCol - 1] == oppositePawnToCheck))) {
                    integerList [N_PASSANT_LIST_INDEX] = toCol;
                }
            }
        }
        // The turn flips only after the entry is recorded. The fullmove number rises when it
        // becomes white's turn, that is, after each black move.
        boolList [IS_WHITE_MOVE_INDEX] = !boolList [IS_WHITE_MOVE_INDEX];
        if (boolList [IS_WHITE_MOVE_INDEX]) {
            integerList [MOVE_COUNT_LIST_INDEX]++;
        }
        // A zero clock means a pawn move or capture has made earlier placements impossible to
        // reach again, so the repetition history restarts from this position.
        if (integerList [HALF_MOVE_LIST_INDEX] == 0) {
            // Clear the elements of board setup map if halfMoveClock is 0, since an capture/pawn forward happened.
            boardSetupMap.Clear ();
        }
        // This call also refreshes the per-side piece counts. Repetition is keyed on placement
        // alone, without side to move, castling or en passant.
        String currentBoardSetupString = getBoardSetupString (integerList, currentBoardSetup);
        if (boardSetupMap.ContainsKey(currentBoardSetupString)) {
            int boardSetupMapValue = boardSetupMap [currentBoardSetupString] + 1;
            boardSetupMap[currentBoardSetupString] = boardSetupMapValue;
            // The third occurrence of the same placement ends the replay: counts 1, 2 and 3 for
            // one placement string return THREEFOLD_REPETITION on the third.
            if(boardSetupMapValue >= 3){
                return MoveConstants.THREEFOLD_REPETITION;
            }
        } else {
            boardSetupMap [currentBoardSetupString] = 1;
        }
        return MoveConstants.VALID;
    }
    // Move the chessman and return the notation name of the move.
    private static String MovePawn(int movePawn, int fromRow, int fromCol, int toRow, int toCol, int[,] currentBoardSetup, int[] integerList, bool[] boolList, int[] whiteKingPos, int[] blackKingPos, bool pawnPromotion, bool checkForGameEnd){
        String name = "";
        // Pawn moves and promotions get no piece letter. A pawn that changes column takes its
        // origin file as a prefix, as in "exd5".
        if(pawnPromotion || movePawn == WHITE_PAWN || movePawn == BLACK_PAWN){
            if (fromCol != toCol) {
                name += GameConstants.COLUMN_NAMES [fromCol];
                // A pawn that changes column onto an empty square is capturing en passant. The
                // taken pawn stands on the origin row in the destination column and is removed
                // here. The "x" is added here because the capture test below sees an empty target.
                if (currentBoardSetup [toRow, toCol] == EMPTY_SQUARE) {
                    // En Passant
                    currentBoardSetup [fromRow, toCol] = EMPTY_SQUARE;
                    name += "x";
                }
            }
        } else if ((movePawn == WHITE_KING || movePawn == BLACK_KING) && System.Math.Abs (fromCol - toCol) > 1) {
            name += (fromCol < toCol ? "O-O" : "O-O-O");
        } else {
            // Get the name of the chessman moved
            name += CHESSMEN [movePawn].ToUpper ();
            // For moves other than Pawn and King, check if there is any ambiguity with another piece of same type and can cause the move.
            if(movePawn != WHITE_KING && movePawn != BLACK_KING ){
                name += resolveMoveAmbiguity (movePawn, fromRow, fromCol, toRow, toCol, currentBoardSetup);
            }
        }
        if (!"O-O".Equals(name) && !"O-O-O".Equals(name)) {
            // The target still holds the captured piece because naming happens before the board is
            // updated.
            if (currentBoardSetup [toRow, toCol] != EMPTY_SQUARE) {
                integerList [HALF_MOVE_LIST_INDEX] = 0;
                name += "x";
                // A rook taken on its base square takes its side's castling with it.
                if ((currentBoardSetup [toRow, toCol] == WHITE_ROOK && toRow == 0) || (currentBoardSetup [toRow, toCol] == BLACK_ROOK && toRow == GameConstants.TOTAL_ROWS - 1)) {
                    if (toCol == integerList [BASE_LEFT_ROOK_POS_INDEX]) {
                        boolList [toRow == 0 ? HAS_W_Q_CASTLE_INDEX : HAS_B_Q_CASTLE_INDEX] = false;
                    } else if (toCol == integerList [BASE_RIGHT_ROOK_POS_INDEX]) {
                        boolList [toRow == 0 ? HAS_W_K_CASTLE_INDEX : HAS_B_K_CASTLE_INDEX] = false;
                    }
                }
            }
            // Add the current square name
            name += GameConstants.COLUMN_NAMES [toCol] + GameConstants.ROW_NAMES [toRow] + (pawnPromotion ? "=" + CHESSMEN [movePawn].ToUpper() : "");
        }
        //moving chessman to new empty square
        currentBoardSetup [fromRow, fromCol] = EMPTY_SQUARE;
        currentBoardSetup [toRow, toCol] = movePawn;
        //handle castling.
        handleCastling(movePawn, fromRow, fromCol, toRow, toCol, boolList, whiteKingPos, blackKingPos, integerList, currentBoardSetup);
        // The flag still names the mover, so the king examined is the opponent's: after a white
        // move this is black's king.
        int checkMyKingRow = whiteKingPos [0];
        int checkMyKingCol = whiteKingPos [1];
        int[] checkMyKingPos = whiteKingPos;
        if (boolList [IS_WHITE_MOVE_INDEX]) {
            checkMyKingRow = blackKingPos [0];
            checkMyKingCol = blackKingPos [1];
            checkMyKingPos = blackKingPos;
        }
        //check if game is not ended
        if (checkForGameEnd && !doIHaveAnyMove (currentBoardSetup, !boolList [IS_WHITE_MOVE_INDEX], checkMyKingPos)) {
            if (isMySquareUnderAttack (currentBoardSetup, checkMyKingRow, checkMyKingCol, !boolList [IS_WHITE_MOVE_INDEX])) {
                name += "#";
            }
        } else if (isMySquareUnderAttack (currentBoardSetup, checkMyKingRow, checkMyKingCol, !boolList [IS_WHITE_MOVE_INDEX])) {
            name += "+";
        }
        return name;
    }

    /// <summary>
    /// Finds other pieces with the same code that could also reach the target along an open line,
    /// and returns the origin file, the origin rank or both to tell them apart. It runs before the
    /// board changes.
    /// </summary>
    private static String resolveMoveAmbiguity(int movePawn, int fromRow, int fromCol, int toRow, int toCol, int[,] currentBoardSetup){
        int resolveToBeColumn = EMPTY_SQUARE;
        int resolveToBeRow = EMPTY_SQUARE;
        for (int k = 0; k < GameConstants.TOTAL_ROWS; k++) {
            for (int l = 0; l < GameConstants.TOTAL_COLUMNS; l++) {
                // Check if the piece found is not the same as the piece to be moved
                if ((k != fromRow || l != fromCol) && currentBoardSetup [k, l] == movePawn) {
                    bool match = false;
                    int rowDiff = System.Math.Abs (k - toRow);
                    int colDiff = System.Math.Abs (l - toCol);
                    switch (movePawn) {
                    case WHITE_KNIGHT:
                    case BLACK_KNIGHT:
                        // Knights only need the L-shaped offset to the target, because nothing can
                        // block them.
                        match = ((rowDiff == 2 && colDiff == 1) || (rowDiff == 1 && colDiff == 2));
                        break;

                    case WHITE_BISHOP:
                    case BLACK_BISHOP:
                        // Check who is closer to the destination square for this Bishop.
                        if (rowDiff == colDiff) {
                            match = canBishopAttack (rowDiff, k, l, toRow, toCol, currentBoardSetup);
                        }
                        break;

                    case WHITE_ROOK:
                    case BLACK_ROOK:
                        // Check who is closer to the destination square for this Rook.
                        if (k == toRow || l == toCol) {
                            match = canRookAttack ((rowDiff == 0 ? colDiff : rowDiff), k, l, toRow, toCol, currentBoardSetup);
                        }
                        break;

                    case WHITE_QUEEN:
                    case BLACK_QUEEN:
                        // Check who is closer to the destination square for this Queen.
                        if (rowDiff == colDiff || k == toRow || l == toCol) {
                            match = canBishopAttack (rowDiff, k, l, toRow, toCol, currentBoardSetup) ||
                            canRookAttack ((rowDiff == 0 ? colDiff : rowDiff), k, l, toRow, toCol, currentBoardSetup);
                        }
                        break;
                    }
                    if (match) {
                        // If both pieces are same column but in opposite rows then show the row values and vice versa.
                        if (l == fromCol) {
                            resolveToBeRow = fromRow;
                        } else {
                            resolveToBeColumn = fromCol;
                        }
                    }
                }
            }
        }
        // When both parts are set, the file comes before the rank.
        return (resolveToBeColumn > EMPTY_SQUARE ? GameConstants.COLUMN_NAMES [resolveToBeColumn] : "") + (resolveToBeRow > EMPTY_SQUARE ? GameConstants.ROW_NAMES [resolveToBeRow] : "");
    }

    // Validate if a bishop can move on the direction selected and do not interrupt another piece..
    private static bool canBishopAttack(int diff, int fromRow, int fromCol, int toRow, int toCol, int[,] currentBoardSetup){
        // Only the squares strictly between origin and target are examined, steps 1 to diff-1;
        // with diff 3, two squares are checked and the target itself is not.
        int rowFactor = (fromRow < toRow) ? 1 : -1;
        int colFactor = (fromCol < toCol) ? 1 : -1;
        for (int i = 1; i < diff; i++) {
            if ((fromRow + (i * rowFactor)) < 0 || (fromRow + (i * rowFactor)) > GameConstants.TOTAL_ROWS || (fromCol + (i * colFactor)) < 0 || (fromCol + (i * colFactor)) > GameConstants.TOTAL_COLUMNS || currentBoardSetup [fromRow + (i * rowFactor), fromCol + (i * colFactor)] != EMPTY_SQUARE) {
                return false;
            }
        }
        return true;
    }
    // Validate if a rook can move on the direction selected and do not interrupt another piece.
    private static bool canRookAttack(int diff, int fromRow, int fromCol, int toRow, int toCol, int[,] currentBoardSetup){
        // When the move runs along a row, rowFactor is reused as the column step.
        int rowFactor = (fromRow < toRow) ? 1 : -1;
        if (fromRow == toRow) {
            rowFactor = (fromCol < toCol) ? 1 : -1;
            for (int i = 1; i < diff; i++) {
                if (currentBoardSetup [fromRow, fromCol + (i * rowFactor)] != EMPTY_SQUARE) {
                    return false;
                }
            }
        } else {
            for (int i = 1; i < diff; i++) {
                if (currentBoardSetup [fromRow + (i * rowFactor), fromCol] != EMPTY_SQUARE) {
                    return false;
                }
            }
        }
        return true;
    }
    // Handle the rook/king position updates if castling happened.
    private static void handleCastling(int movePawn, int fromRow, int fromCol, int toRow, int toCol, bool[] boolList, int[] whiteKingPos, int[] blackKingPos, int[] integerList, int[,] currentBoardSetup){
        if (movePawn == WHITE_KING || movePawn == BLACK_KING) {
            // The flag still names the mover here, so the rook code matches the king's colour.
            int rookToCheck = boolList [IS_WHITE_MOVE_INDEX] ? WHITE_ROOK : BLACK_ROOK;
            if (movePawn == WHITE_KING) {
                // The king arrays follow every king move, so later check tests find the king
                // without scanning the board.
                whiteKingPos [0] = toRow;
                whiteKingPos [1] = toCol;
            } else {
                blackKingPos [0] = toRow;
                blackKingPos [1] = toCol;
            }
            if(fromRow == toRow){
                // Castling is recognised by the king landing on column 2 or 6 of its own row while
                // the matching right is still held. The rook then goes from its stored base column
                // to column 3 or 5. For example, a white king going to column 6 with K held moves
                // the rook from the right base column to column 5.
                if((toCol == 2 && ((boolList[IS_WHITE_MOVE_INDEX] && boolList[HAS_W_Q_CASTLE_INDEX]) || (!boolList [IS_WHITE_MOVE_INDEX] && boolList[HAS_B_Q_CASTLE_INDEX]))) || (toCol == 6 && ((boolList[IS_WHITE_MOVE_INDEX] && boolList[HAS_W_K_CASTLE_INDEX]) || (!boolList [IS_WHITE_MOVE_INDEX] && boolList[HAS_B_K_CASTLE_INDEX])))){
                    int queenRookColToSet = 3;
                    int queenRookColToReset = integerList[BASE_LEFT_ROOK_POS_INDEX];
                    if(toCol == 6){
                        queenRookColToSet = 5;
                        queenRookColToReset = integerList[BASE_RIGHT_ROOK_POS_INDEX];
                    }
                    // The rook moves only if a rook of the mover's colour stands on the base
                    // column.
                    if(currentBoardSetup[fromRow, queenRookColToReset] == rookToCheck ){
                        currentBoardSetup [fromRow, queenRookColToReset] = EMPTY_SQUARE;
                        currentBoardSetup [fromRow, queenRookColToSet] = rookToCheck;
                    }
                }
            }
            // If the king has moved, castling is no longer possible, reset the castle status of king and rooks.
            if (boolList [IS_WHITE_MOVE_INDEX]) {
                boolList [HAS_W_K_CASTLE_INDEX] = false;
                boolList [HAS_W_Q_CASTLE_INDEX] = false;
            } else {
                boolList [HAS_B_K_CASTLE_INDEX] = false;
                boolList [HAS_B_Q_CASTLE_INDEX] = false;
            }
        } else if (movePawn == WHITE_ROOK || movePawn == BLACK_ROOK) {
            if (boolList [IS_WHITE_MOVE_INDEX]) {
                // The rook's starting column is compared with the stored base columns to decide
                // which of the mover's rights to drop.
                if (fromCol == integerList [BASE_LEFT_ROOK_POS_INDEX]) {
                    boolList [HAS_W_Q_CASTLE_INDEX] = false;
                } else if (fromCol == integerList [BASE_RIGHT_ROOK_POS_INDEX]) {
                    boolList [HAS_W_K_CASTLE_INDEX] = false;
                }
            } else {
                if (fromCol == integerList [BASE_LEFT_ROOK_POS_INDEX]) {
                    boolList [HAS_B_Q_CASTLE_INDEX] = false;
                } else if (fromCol == integerList [BASE_RIGHT_ROOK_POS_INDEX]) {
                    boolList [HAS_B_K_CASTLE_INDEX] = false;
                }
            }
        }
    }

    // Check if the square (at row/col location) passsed is under attack by an opponent chessman.
    private static bool isMySquareUnderAttack(int[,] currentBoardSetup, int row, int col, bool isWhiteMove){
        // isWhiteMove names the defending side. The range set here covers the attacker's codes,
        // which are black when the defender is white, despite the "my" in the names.
        int myPawnStartIndex = WHITE_ROOK;
        int myPawnEndIndex = BLACKMEN_START_INDEX;
        if(isWhiteMove){
            myPawnStartIndex = BLACK_ROOK;
            myPawnEndIndex = CHESSMEN.Length;
        }
        int opponentRook = myPawnStartIndex;
        int opponentKnight = myPawnStartIndex+1;
        int opponentBishop = myPawnStartIndex+2;
        int opponentQueen = myPawnStartIndex+3;
        int opponentKing = myPawnStartIndex+4;
        int opponentPawn = myPawnStartIndex+5;
        int newRow = 0;
        int newCol = 0;

        // Check the current row and look if there is a rook or queen attacking the square for how Up direction(opponent with black colour).
        for(int i = row+1; i < GameConstants.TOTAL_ROWS; i++){
            int value = currentBoardSetup [i, col];
            if (value >= myPawnStartIndex && value < myPawnEndIndex) {
                // An attacking king counts only when it stands on the adjacent square.
                if(value == opponentKing){
                    if(i == row+1){
                        return true;
                    }
                    break;
                }
                if (value == opponentQueen || value == opponentRook) {
                    return true;
                } else {
                    break;
                }
            } else if (value != EMPTY_SQUARE) {
                break;
            }
        }
        // Check the current row and look if there is a rook or queen attacking the square for how Down direction(opponent with white colour).
        for(int i = row-1; i >= 0; i--){
            int value = currentBoardSetup [i, col];
            if (value >= myPawnStartIndex && value < myPawnEndIndex) {
                if(value == opponentKing){
                    if(i == row-1){
                        return true;
                    }
                    break;
                }
                if (value == opponentQueen || value == opponentRook) {
                    return true;
                } else {
                    break;
                }
            } else if (value != EMPTY_SQUARE) {
                break;
            }
        }
        // Check the Left direction
        for(int j = col-1; j >= 0; j--){
            int value = currentBoardSetup [row, j];
            if (value >= myPawnStartIndex && value < myPawnEndIndex) {
                if(value == opponentKing){
                    if(j == col-1){
                        return true;
                    }
                    break;
                }
                if (value == opponentQueen || value == opponentRook) {
                    return true;
                } else {
                    break;
                }
            } else if (value != EMPTY_SQUARE) {
                break;
            }
        }
        // Check the Right direction
        for(int j = col+1; j < GameConstants.TOTAL_COLUMNS; j++){
            int value = currentBoardSetup [row, j];
            if (value >= myPawnStartIndex && value < myPawnEndIndex) {
                if(value == opponentKing){
                    if(j == col+1){
                        return true;
                    }
                    break;
                }
                if (value == opponentQueen || value == opponentRook) {
                    return true;
                } else {
                    break;
                }
            } else if (value != EMPTY_SQUARE) {
                break;
            }
        }
        // If no Rook or Queen were present in the four outer directions, Check the intercardinal directions

        // Check the Right Up Diagonal
        int maxValueToCheck = GameConstants.TOTAL_COLUMNS-col-1;
        if(GameConstants.TOTAL_ROWS-row-1 < maxValueToCheck){
            maxValueToCheck = GameConstants.TOTAL_ROWS-row-1;
        }
        for(int i = 1; i <= maxValueToCheck; i++){
            newRow = row+i;
            newCol = col+i;
            int value = currentBoardSetup [newRow, newCol];
            if (value >= myPawnStartIndex && value < myPawnEndIndex) {
                // Pawns attack only from one diagonal step. A black pawn one row above attacks a
                // white defender, so the upward diagonals test pawns when isWhiteMove is true.
                if(value == opponentKing || (isWhiteMove && value == opponentPawn)){
                    if(i == 1){
                        return true;
                    }
                    break;
                }
                if (value == opponentQueen || value == opponentBishop) {
                    return true;
                } else {
                    break;
                }
            } else if (value != EMPTY_SQUARE) {
                break;
            }
        }
        // Check the Left Down Diagonal
        maxValueToCheck = col>row ? row : col;
        for(int i = 1; i <= maxValueToCheck; i++){
            newRow = row-i;
            newCol = col-i;
            int value = currentBoardSetup [newRow, newCol];
            if (value >= myPawnStartIndex && value < myPawnEndIndex) {
                // The downward diagonals test white pawns one row below, which attack a black
                // defender.
                if(value == opponentKing || (!isWhiteMove && value == opponentPawn)){
                    if(i == 1){
                        return true;
                    }
                    break;
                }
                if (value == opponentQueen || value == opponentBishop) {
                    return true;
                } else {
                    break;
                }
            } else if (value != EMPTY_SQUARE) {
                break;
            }
        }
        // Check the Left Up Diagonal
        maxValueToCheck = col;
        if(GameConstants.TOTAL_ROWS-row-1 < maxValueToCheck){
            maxValueToCheck = GameConstants.TOTAL_ROWS-row-1;
        }
        for(int i = 1; i <= maxValueToCheck; i++){
            newRow = row+i;
            newCol = col-i;
            int value = currentBoardSetup [newRow, newCol];
            if (value >= myPawnStartIndex && value < myPawnEndIndex) {
                if(value == opponentKing || (isWhiteMove && value == opponentPawn)){
                    if(i == 1){
                        return true;
                    }
                    break;
                }
                if (value == opponentQueen || value == opponentBishop) {
                    return true;
                } else {
                    break;
                }
            } else if (value != EMPTY_SQUARE) {
                break;
            }
        }
        // Check the Right Down Diagonal
        maxValueToCheck = row;
        if(GameConstants.TOTAL_COLUMNS-col-1 < maxValueToCheck){
            maxValueToCheck = GameConstants.TOTAL_COLUMNS-col-1;
        }
        for(int i = 1; i <= maxValueToCheck; i++){
            newRow = row-i;
            newCol = col+i;
            int value = currentBoardSetup [newRow, newCol];
            if (value >= myPawnStartIndex && value < myPawnEndIndex) {
                if(value == opponentKing || (!isWhiteMove && value == opponentPawn)){
                    if(i == 1){
                        return true;
                    }
                    break;
                }
                if (value == opponentQueen || value == opponentBishop) {
                    return true;
                } else {
                    break;
                }
            } else if (value != EMPTY_SQUARE) {
                break;
            }
        }
        // If no opponent bishop or queen was found in the intercardinal directions, look for an opponent knight to attack in L directions.
        return isMySquareUnderKnightAttack(opponentKnight, currentBoardSetup, row, col);
    }
    // Check if square passed is in an attack path of an opponent Knight.
    private static bool isMySquareUnderKnightAttack(int opponentKnight, int[,] currentBoardSetup, int row, int col){
        // Eight L-shaped offsets are grouped by a shared row or column offset, so one bounds test
        // covers each pair.
        int checkRow = row-1;
        int checkCol = col-2;
        if(checkCol >= 0){
            if(checkRow >= 0 && currentBoardSetup[checkRow, checkCol] == opponentKnight){
                return true;
            }
            checkRow = row+1;
            if(checkRow < GameConstants.TOTAL_ROWS && currentBoardSetup[checkRow, checkCol] == opponentKnight){
                return true;
            }
        }
        checkRow = row+2;
        checkCol = col-1;
        if(checkRow < GameConstants.TOTAL_ROWS){
            if(checkCol >= 0 && currentBoardSetup[checkRow, checkCol] == opponentKnight){
                return true;
            }
            checkCol = col+1;
            if(checkCol < GameConstants.TOTAL_COLUMNS && currentBoardSetup[checkRow, checkCol] == opponentKnight){
                return true;
            }
        }
        checkCol = col+2;
        if(checkCol < GameConstants.TOTAL_COLUMNS){
            checkRow = row+1;
            if(checkRow < GameConstants.TOTAL_ROWS && currentBoardSetup[checkRow, checkCol] == opponentKnight){
                return true;
            }
            checkRow = row-1;
            if(checkRow >= 0 && currentBoardSetup[checkRow, checkCol] == opponentKnight){
                return true;
            }
        }
        checkRow = row-2;
        if(checkRow >= 0){
            checkCol = col+1;
            if(checkCol < GameConstants.TOTAL_COLUMNS && currentBoardSetup[checkRow, checkCol] == opponentKnight){
                return true;
            }
            checkCol = col-1;
            if(checkCol >= 0 && currentBoardSetup[checkRow, checkCol] == opponentKnight){
                return true;
            }
        }
        return false;
    }
    // Check if it the current players move, make sure he has any chessman pieces left to move.
    private static bool doIHaveAnyMove(int[,] currentBoardSetup, bool isWhiteMove, int[]kingPosition){
        // Here isWhiteMove names the side being tested, and the range holds its own codes; the
        // "opponent" variables refer to that side's pieces.
        int myPawnStartIndex = WHITE_ROOK;
        int myPawnEndIndex = BLACKMEN_START_INDEX;
        if(!isWhiteMove){
            myPawnStartIndex = BLACK_ROOK;
            myPawnEndIndex = CHESSMEN.Length;
        }
        // The king is tried first. The remaining pieces are then scanned, and the first legal move
        // found ends the search with true.
        if(canKingMove(currentBoardSetup, kingPosition[0], kingPosition[1], myPawnStartIndex, myPawnEndIndex, isWhiteMove)){
            return true;
        }
        int opponentRook = myPawnStartIndex;
        int opponentKnight = myPawnStartIndex+1;
        int opponentBishop = myPawnStartIndex+2;
        int opponentQueen = myPawnStartIndex+3;
        int opponentKing = myPawnStartIndex+4;
        int opponentPawn = myPawnStartIndex+5;
        for(int i = 0;i < GameConstants.TOTAL_ROWS; i++){
            for(int j = 0; j < GameConstants.TOTAL_COLUMNS; j++){
                int value = currentBoardSetup [i, j];
                // Kings are skipped in the scan because canKingMove has already tried them.
                if(value != opponentKing && value >= myPawnStartIndex && value < myPawnEndIndex){
                    if(value == opponentRook){
                        if(canRookMove(currentBoardSetup, i, j, kingPosition[0], kingPosition[1], myPawnStartIndex, myPawnEndIndex, isWhiteMove)){
                            return true;
                        }
                    }else if(value == opponentKnight){
                        if(canKnightMove(currentBoardSetup, i, j, kingPosition[0], kingPosition[1], myPawnStartIndex, myPawnEndIndex, isWhiteMove)){
                            return true;
                        }
                    }else if(value == opponentBishop){
                        if(canBishopMove(currentBoardSetup, i, j, kingPosition[0], kingPosition[1], myPawnStartIndex, myPawnEndIndex, isWhiteMove)){
                            return true;
                        }
                    }else if(value == opponentQueen){
                        if(canQueenMove(currentBoardSetup, i, j, kingPosition[0], kingPosition[1], myPawnStartIndex, myPawnEndIndex, isWhiteMove)){
                            return true;
                        }
                    }else if(value == opponentPawn){
                        if(canPawnMove(currentBoardSetup, i, j, kingPosition[0], kingPosition[1], myPawnStartIndex, myPawnEndIndex, isWhiteMove)){
                            return true;
                        }
                    }
                }
            }
        }
        return false;
    }

    // Check if current player King have a move.
    // eg. King is attacked currently, but it can move to other square which is not attacked.
    private static bool canKingMove(int[,] currentBoardSetup, int row, int col, int myPawnStartIndex, int myPawnEndIndex, bool isWhiteMove) {
        for (int i = -1; i <= 1; i++) {
            for (int j = -1; j <= 1; j++) {
                if (i != 0 || j != 0) {
                    int newRow = row + i;
                    int newCol = col + j;
                    // The destination is passed as the king square, so safety is judged where the
                    // king would stand. Off-board offsets are rejected inside canChessMenMove.
                    if (canChessMenMove (currentBoardSetup, row, col, newRow, newCol, newRow, newCol, myPawnStartIndex, myPawnEndIndex, isWhiteMove)) {
                        return true;
                    }
                }
            }
        }
        return false;
    }
    // Check if current player Rook have a move.
    // eg. King is attacked currently, but it can move to other square which is not attacked.
    // If the Rook is pinned(due to discovered check), it will be validated.
    private static bool canRookMove(int[,] currentBoardSetup, int row, int col, int myKingRow, int myKingCol, int myPawnStartIndex, int myPawnEndIndex, bool isWhiteMove) {
        int value;
        for (int i = row + 1; i < GameConstants.TOTAL_ROWS; i++) {
            value = currentBoardSetup [i, col];
            // An own piece ends the ray. An empty or enemy square is tried, and the ray stops
            // after an enemy square because the rook cannot pass it.
            if (value >= myPawnStartIndex && value < myPawnEndIndex) {
                break;
            }
            if (canChessMenMove (currentBoardSetup, row, col, i, col, myKingRow, myKingCol, myPawnStartIndex, myPawnEndIndex, isWhiteMove)) {
                return true;
            } else if (value != EMPTY_SQUARE) {
                break;
            }
        }
        for (int i = row - 1; i >= 0; i--) {
            value = currentBoardSetup [i, col];
            if (value >= myPawnStartIndex && value < myPawnEndIndex) {
                break;
            }
            if (canChessMenMove (currentBoardSetup, row, col, i, col, myKingRow, myKingCol, myPawnStartIndex, myPawnEndIndex, isWhiteMove)) {
                return true;
            } else if (value != EMPTY_SQUARE) {
                break;
            }
        }
        for (int j = col - 1; j >= 0; j--) {
            value = currentBoardSetup [row, j];
            if (value >= myPawnStartIndex && value < myPawnEndIndex) {
                break;
            }
            if (canChessMenMove (currentBoardSetup, row, col, row, j, myKingRow, myKingCol, myPawnStartIndex, myPawnEndIndex, isWhiteMove)) {
                return true;
            } else if (value != EMPTY_SQUARE) {
                break;
            }
        }
        for (int j = col + 1; j < GameConstants.TOTAL_COLUMNS; j++) {
            value = currentBoardSetup [row, j];
            if (value >= myPawnStartIndex && value < myPawnEndIndex) {
                break;
            }
            if (canChessMenMove (currentBoardSetup, row, col, row, j, myKingRow, myKingCol, myPawnStartIndex, myPawnEndIndex, isWhiteMove)) {
                return true;
            } else if (value != EMPTY_SQUARE) {
                break;
            }
        }
        return false;
    }
    // Check if current player Knight have a move.
    // eg. King is attacked currently, but it can move to other square which is not attacked.
    private static bool canKnightMove(int[,] currentBoardSetup, int row, int col, int myKingRow, int myKingCol, int myPawnStartIndex, int myPawnEndIndex, bool isWhiteMove) {
        int manValueToAdd = 2;
        int minValueToAdd = 1;
        // The sign flips produce eight offsets: (2,1), (2,-1), (-2,1) and (-2,-1) first, then
        // (1,2), (1,-2), (-1,2) and (-1,-2) after the swap at i == 2.
        for (int i = 0; i < 4; i++) {
            if (i == 2) {
                manValueToAdd = 1;
                minValueToAdd = 2;
            }
            for (int j = 0; j < 2; j++) {
                int newRow = row + manValueToAdd;
                int newCol = col + minValueToAdd;
                if (canChessMenMove (currentBoardSetup, row, col, newRow, newCol, myKingRow, myKingCol, myPawnStartIndex, myPawnEndIndex, isWhiteMove)) {
                    return true;
                }
                minValueToAdd *= -1;
            }
            manValueToAdd *= -1;
        }
        return false;
    }
    // Check if current player Bishop have a move.
    // eg. King is attacked currently, but it can move to other square which is not attacked.
    // If the Bishop is pinned(due to discovered check), it will be validated.
    private static bool canBishopMove(int[,] currentBoardSetup, int row, int col, int myKingRow, int myKingCol, int myPawnStartIndex, int myPawnEndIndex, bool isWhiteMove) {
        int value, newRow, newCol;
        // The diagonal rays are bounded the same way as in isMySquareUnderAttack, by the distance
        // to the nearer edge.
        int maxValueToCheck = GameConstants.TOTAL_COLUMNS-col-1;
        if(GameConstants.TOTAL_ROWS-row-1 < maxValueToCheck){
            maxValueToCheck = GameConstants.TOTAL_ROWS-row-1;
        }
        for(int i = 1; i <= maxValueToCheck; i++){
            newRow = row+i;
            newCol = col+i;
            value = currentBoardSetup [newRow, newCol];
            if (value >= myPawnStartIndex && value < myPawnEndIndex) {
                break;
            }
            if (canChessMenMove (currentBoardSetup, row, col, newRow, newCol, myKingRow, myKingCol, myPawnStartIndex, myPawnEndIndex, isWhiteMove)) {
                return true;
            } else if (value != EMPTY_SQUARE) {
                break;
            }
        }
        maxValueToCheck = col>row ? row : col;
        for (int i = 1; i <= maxValueToCheck; i++) {
            newRow = row - i;
            newCol = col - i;
            value = currentBoardSetup [newRow, newCol];
            if (value >= myPawnStartIndex && value < myPawnEndIndex) {
                break;
            }
            if (canChessMenMove (currentBoardSetup, row, col, newRow, newCol, myKingRow, myKingCol, myPawnStartIndex, myPawnEndIndex, isWhiteMove)) {
                return true;
            } else if (value != EMPTY_SQUARE) {
                break;
            }
        }
        maxValueToCheck = col;
        if(GameConstants.TOTAL_ROWS-row-1 < maxValueToCheck){
            maxValueToCheck = GameConstants.TOTAL_ROWS-row-1;
        }
        for(int i = 1; i <= maxValueToCheck; i++){
            newRow = row+i;
            newCol = col-i;
            value = currentBoardSetup [newRow, newCol];
            if (value >= myPawnStartIndex && value < myPawnEndIndex) {
                break;
            }
            if (canChessMenMove (currentBoardSetup, row, col, newRow, newCol, myKingRow, myKingCol, myPawnStartIndex, myPawnEndIndex, isWhiteMove)) {
                return true;
            } else if (value != EMPTY_SQUARE) {
                break;
            }
        }
        maxValueToCheck = row;
        if(GameConstants.TOTAL_COLUMNS-col-1 < maxValueToCheck){
            maxValueToCheck = GameConstants.TOTAL_COLUMNS-col-1;
        }
        for (int i = 1; i <= maxValueToCheck; i++) {
            newRow = row - i;
            newCol = col + i;
            value = currentBoardSetup [newRow, newCol];
            if (value >= myPawnStartIndex && value < myPawnEndIndex) {
                break;
            }
            if (canChessMenMove (currentBoardSetup, row, col, newRow, newCol, myKingRow, myKingCol, myPawnStartIndex, myPawnEndIndex, isWhiteMove)) {
                return true;
            } else if (value != EMPTY_SQUARE) {
                break;
            }
        }
        return false;
    }
    // Check if current player Queen have a move.
    // eg. King is attacked currently, but it can move to other square which is not attacked.
    // If the Queen is pinned(due to discovered check), it will be validated.
    private static bool canQueenMove(int[,] currentBoardSetup, int row, int col, int myKingRow, int myKingCol, int myPawnStartIndex, int myPawnEndIndex, bool isWhiteMove) {
        // A queen has a move if either its straight-line or its diagonal moves yield one.
        if (canRookMove (currentBoardSetup, row, col, myKingRow, myKingCol, myPawnStartIndex, myPawnEndIndex, isWhiteMove)) {
            return true;
        } else if (canBishopMove (currentBoardSetup, row, col, myKingRow, myKingCol, myPawnStartIndex, myPawnEndIndex, isWhiteMove)) {
            return true;
        }
        return false;
    }
    // Check if current player Pawn have a move.
    // eg. King is attacked currently, but it can move to other square which is not attacked.
    // If the Pawn is pinned(due to discovered check), it will be validated.
    private static bool canPawnMove(int[,] currentBoardSetup, int row, int col, int myKingRow, int myKingCol, int myPawnStartIndex, int myPawnEndIndex, bool isWhiteMove) {
        // White pawns advance to higher rows and may step twice from row 1. Black pawns advance
        // downward and may step twice from the second-highest row.
        int forwardRow = row + 1;
        int doubleForwardRow = row + 2;
        bool canMoveDoubleForward = row == 1;
        if (!isWhiteMove) {
            forwardRow = row - 1;
            doubleForwardRow = row - 2;
            canMoveDoubleForward = row == GameConstants.TOTAL_ROWS-2;
        }
        //piece infront is null
        if (currentBoardSetup [forwardRow, col] == EMPTY_SQUARE) {
            if (canChessMenMove (currentBoardSetup, row, col, forwardRow, col, myKingRow, myKingCol, myPawnStartIndex, myPawnEndIndex, isWhiteMove)) {
                return true;
            }else if (canMoveDoubleForward && currentBoardSetup [doubleForwardRow, col] == EMPTY_SQUARE) {
                if (canChessMenMove (currentBoardSetup, row, col, doubleForwardRow, col, myKingRow, myKingCol, myPawnStartIndex, myPawnEndIndex, isWhiteMove)) {
                    return true;
                }
            }
        }
        int colToCheck = 1;
        //capture logic.. etc
        for (int i = 0; i < 2; i++) {
            int tempCol = col + colToCheck;
            if (tempCol > -1 && tempCol < GameConstants.TOTAL_COLUMNS && currentBoardSetup [forwardRow, tempCol] != EMPTY_SQUARE) {
                if (canChessMenMove (currentBoardSetup, row, col, forwardRow, tempCol, myKingRow, myKingCol, myPawnStartIndex, myPawnEndIndex, isWhiteMove)) {
                    return true;
                }
            }
            colToCheck *= -1;
        }
        return false;
    }
    // Common method for validating if a player can move the selected piece to the selected square.
    // King's safety is also validated - if the move will uncover the King to be under attack.
    private static bool canChessMenMove(int[,] currentBoardSetup, int fromRow, int fromCol, int toRow, int toCol, int kingRow, int kingCol, int myPawnStartIndex, int myPawnEndIndex, bool isWhiteMove) {
        // Off-board targets simply fail, so callers can pass raw offsets without their own bounds
        // checks.
        if (toRow < GameConstants.TOTAL_ROWS && toRow > -1 && toCol < GameConstants.TOTAL_COLUMNS && toCol > -1) {
            int value = currentBoardSetup [toRow, toCol];
            // Own pieces block the target; empty and enemy squares remain candidates.
            if (value < myPawnStartIndex || value >= myPawnEndIndex) {
                int newMoveValues = currentBoardSetup [fromRow, fromCol];
                // The move is played on the shared board, the king square is tested, and both
                // cells are restored before returning, so callers see the board unchanged.
                currentBoardSetup [toRow, toCol] = newMoveValues;
                currentBoardSetup [fromRow, fromCol] = EMPTY_SQUARE;
                //check if our king is safe
                bool isKingSafe = !isMySquareUnderAttack (currentBoardSetup, kingRow, kingCol, isWhiteMove);
                //revert back to original
                currentBoardSetup [toRow, toCol] = value;
                currentBoardSetup [fromRow, fromCol] = newMoveValues;
                if (isKingSafe) {
                    return true;
                }
            }
        }
        return false;
    }

    // Returns the FEN string for the given chess board state
    private static String getFEN(bool[] boolList,int[] integerList, String moveNotation, String moveValue, int[,] currentBoardSetup) {
        // Castling letters are written in the order K, Q, k, q, or "-" when none remain.
        String castleAvailability = "";
        if (boolList [HAS_W_K_CASTLE_INDEX]) {
            castleAvailability = "K";
        }
        if (boolList [HAS_W_Q_CASTLE_INDEX]) {
            castleAvailability += "Q";
        }
        if (boolList [HAS_B_K_CASTLE_INDEX]) {
            castleAvailability += "k";
        }
        if (boolList [HAS_B_Q_CASTLE_INDEX]) {
            castleAvailability += "q";
        }
        if (castleAvailability.Length == 0) {
            castleAvailability = "-";
        }
        String nextMovePassantSquareName = "-";
        // The target row follows the side to move shown in the entry: row 5, the sixth rank, when
        // white; row 2, the third rank, otherwise.
        if (integerList [N_PASSANT_LIST_INDEX] > EMPTY_SQUARE) {
            int row = BLACK_N_PASSANT_ROW;
            if (boolList [IS_WHITE_MOVE_INDEX]) {
                row = WHITE_N_PASSANT_ROW;
            }
            nextMovePassantSquareName = GameConstants.COLUMN_NAMES [integerList [N_PASSANT_LIST_INDEX]] + GameConstants.ROW_NAMES [row];
        }
        // The template only supplies slots. Of its nine space-separated fields, all but the last
        // are overwritten below, so every entry ends with a trailing "-".
        String[] fen = "rnbqkbnr/pppppppp/8/8/8/8/PPPPPPPP/RNBQKBNR w KQkq - 0 1 - - -".Split (' ');
        //from
        fen [0] = getBoardSetupString(integerList, currentBoardSetup);
        //whose move
        fen [1] = boolList [IS_WHITE_MOVE_INDEX] ? "w" : "b";
        //castle
        fen [2] = castleAvailability;
        //En passant square
        fen [3] = nextMovePassantSquareName;
        // Half move clock
        fen [4] = "" + integerList [HALF_MOVE_LIST_INDEX];
        // move counter
        fen [5] = "" + integerList [MOVE_COUNT_LIST_INDEX];
        // chess notation of last move
        fen [6] = moveNotation;
        // last move as entered
        fen [7] = moveValue;
        //form
        String fen_string = fen [0];
        int fenLength = fen.Length;
        for (int i = 1; i < fenLength; i++) {
            fen_string = fen_string + " " + fen [i];
        }
        return fen_string;
    }

    /// <summary>
    /// Assembles a text diagram: the FEN line, then the rows from the top with "-" for empty
    /// squares, then the file names.
    /// </summary>
    private static void printBoard(bool[] boolList, int[] integerList, String notation, String moveName, int[,] currentBoardSetup) {
        String toPrint = "";
        toPrint += "--------------Current Board--------------\n";
        toPrint += getFEN (boolList, integerList, notation, moveName, currentBoardSetup)+"\n";
        for (int k = GameConstants.TOTAL_ROWS-1; k >= 0; k--) {
            String row = "      " + GameConstants.ROW_NAMES [k] + " ";
            for (int l = 0; l < GameConstants.TOTAL_COLUMNS; l++) {
                int value = currentBoardSetup [k, l];
                String print = "-";
                if (value > EMPTY_SQUARE) {
                    print = CHESSMEN [value];
                }
                row = row + "  " + print;
            }
            toPrint += row;
        }
        toPrint += "\n";
        String header = "        ";
        for (int k = 0; k < GameConstants.TOTAL_COLUMNS; k++) {
            header = header + "  " + GameConstants.COLUMN_NAMES [k];
        }
        toPrint += header;
        toPrint += "-----------------------------------------\n";
    }

    /// <summary>
    /// Encodes placement from the top row down, compressing runs of empty squares into counts; a
    /// row empty except for a white pawn in column 4 becomes "4P3".
    /// </summary>
    private static String getBoardSetupString(int[] integerList, int[,] currentBoardSetup) {
        String toFENString = "";
        //Reset number of chess pieces and re-calculate it again below
        integerList[LEFT_OVER_WHITE_PAWNS_INDEX] = 0;
        integerList[LEFT_OVER_BLACK_PAWNS_INDEX] = 0;
        for (int i = GameConstants.TOTAL_ROWS - 1; i >= 0; i--) {
            int count = 0;
            for (int j = 0; j < GameConstants.TOTAL_COLUMNS; j++) {
                int value = currentBoardSetup [i, j];
                if (value != EMPTY_SQUARE) {
                    if (count > 0) {
                        toFENString = toFENString + count;
                    }
                    count = 0;
                    toFENString += CHESSMEN [value];
                    if (value < BLACKMEN_START_INDEX) {
                        if (value != WHITE_KING) {
                            integerList[LEFT_OVER_WHITE_PAWNS_INDEX]++;
                        }
                    } else if(value != BLACK_KING){
                        integerList[LEFT_OVER_BLACK_PAWNS_INDEX]++;
                    }
                } else {
                    count += 1;
                }
            }
            if (count > 0) {
                toFENString = toFENString + count;
            }
            toFENString += "/";
        }
        // Drops the "/" left after the last row.
        return toFENString.Substring (0, toFENString.Length - 1);
    }

    /// <summary>
    /// Status of a replay. makeIndividualMove returns only VALID and THREEFOLD_REPETITION, and
    /// makeMoves passes on the first non-VALID result it meets.
    /// </summary>
    private enum MoveConstants
    {
        INVALID,
        VALID,
        CHECK_MATE,
        STALE_MATE,
        THREEFOLD_REPETITION,
        INSUFFICIENT_PIECES
    }
}
