/*
 * Applies chess moves to the shared Board singleton and works out which squares a selected piece
 * may reach without leaving its own king attacked. movePawn reads a move string made of origin and
 * destination square names, with an optional promotion letter as a fifth character, and moves the
 * piece. It then updates the FEN-like fields in the caller's currentBoardSetup array (side to
 * move, castling rights, en passant target, half-move clock and move number), builds the algebraic
 * text, and appends the serialized position to moveList. Highlighting runs from
 * highlightPossibleSquares through the per-piece check methods into validateSquareAndHighlight,
 * which asks HasCheck whether the king would be attacked and records the squares that pass in
 * highlightedSquareList. OpponentHasMove reuses that highlighting to find whether any reply
 * exists, so it depends on clearAllHighlights emptying highlightedSquareList between passes.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Holds no board of its own: every lookup goes through Board.Instance.SquaresList and
/// Board.Instance.ActivePawnsList, and its only field is the list of squares accepted by the last
/// highlighting pass.
/// </summary>
public class BoardUtils {

    /// <summary>
    /// Uses currentBoardSetup as follows: 1 is the side that is moving, 2 the castling rights, 3
    /// the en passant target, 4 the half-move clock, 5 the move number, 6 receives the notation, 7
    /// the raw move, and 8 is reset to "-". Index 0 is never read, because the placement is rebuilt
    /// from the squares. Returns the notation, or an empty string with nothing changed when the
    /// origin square holds no piece.
    /// </summary>
    public String movePawn(String moveName, String[] currentBoardSetup, List<string[]> moveList, Boolean animate, Boolean playSound, Boolean addToMoveNotation = true) {
        String squareName = moveName.Substring(0, 2);
        String moveSquareName = moveName.Substring(2, 2);
        // The promotion letter is kept as given for black and upper-cased for white below, so a
        // black promotion must arrive in lower case to name a black piece.
        String promotePawn = moveName.Length > 4 ? moveName.Substring(4, 1) : "";

        SinglePawn pawn = GetSquareByName(squareName).CurrentPawn;
        if (pawn == null) return "";
        // Old check highlights are cleared first, so only the check test at the end of this move
        // can mark a king.
        HighlightMove(moveName);
        ClearCheckHighlights(Board.Instance.SquaresList);
        Board.Instance.SelectedPawn = pawn;
        Square moveSquare = GetSquareByName(moveSquareName);
        if (pawn.IsWhitePawn) promotePawn = promotePawn.ToUpper();

        // move starts as the piece letter; pawn moves and castling later replace it.
        String move = pawn.PawnName.ToUpper();
        String squareMoveText = moveSquare.SquareName.ToLower();
        String squareNotation = "";
        // Any occupied destination except a king counts as a capture; the occupant's colour is not
        // tested here.
        Boolean isKillMove = (moveSquare.CurrentPawn != null) && !moveSquare.CurrentPawn.PawnName.ToUpper().Equals("K");
        /// on any valid move, set board for next move
        Square currentSquare = pawn.MySquare;
        int currentRow = int.Parse(currentSquare.SquareName.Substring(1));
        String currentCol = currentSquare.SquareName.Substring(0, 1);
        int currentColIndex = Utilities.GetColumnIndex(currentCol);
        int moveRow = int.Parse(moveSquare.SquareName.Substring(1));
        String moveCol = moveSquare.SquareName.Substring(0, 1);
        int moveColIndex = Utilities.GetColumnIndex(moveCol);
        // The previous target is saved and the field is reset at once, so an en passant right
        // lasts only for the reply to a double step.
        String enPassantSquare = currentBoardSetup[3];
        currentBoardSetup[3] = "-";

        // The clock resets on a capture and otherwise adds one (e.g. "7" becomes 8 for a quiet
        // knight move); pawn moves reset it again below.
        int halfMoveClock = isKillMove ? 0 : int.Parse(currentBoardSetup[4]) + 1;

        // The piece moves before the special cases are handled, so later scans see it on its
        // destination. This is why the castling rook search has to skip the king's new square, and
        // why disambiguation passes the origin square as a blocker.
        pawn.moveTo(moveSquare, animate);

        /// check for en passant
        if (pawn.PawnName.ToUpper().Equals("P")) {
            // Pawn moves have no piece letter; a capture is prefixed with the lower-case origin
            // column instead.
            halfMoveClock = 0;
            if (isKillMove) {
                move = currentCol.ToLower();
            } else {
                move = "";
            }

            ///**promotions**/
            if (promotePawn.Length > 0) {
                // Promotion renames the pawn in place and appends "=" and the upper-case letter to
                // the destination text; en passant handling is skipped for a promoting move.
                pawn.PawnName = promotePawn;
                squareMoveText = squareMoveText + "=" + promotePawn.ToUpper();
            }
            ///**update en passant**/
            else {
                ///update en passant
                if (!enPassantSquare.Equals("-") && moveSquare.SquareName.Equals(enPassantSquare)) {
                    isKillMove = true;
                    GetSquareByName(moveCol + currentRow).CurrentPawn.remove();
                    move = currentCol.ToLower();
                }
                else if (Math.Abs(currentRow - moveRow) == 2) {

                    //check for en passant enabling moves
                    int checkNextMoveEnablingRow = moveRow - 1;
                    // A double step sets the target to the skipped square, but only when an enemy
                    // pawn stands beside the landing square. For white the skipped row is one
                    // below the landing row and the enemy pawn is "p"; black mirrors both.
                    // Example: a white pawn going from row 2 to row 4 with a "p" beside it sets
                    // the target to its column plus "3"; with no such pawn the field stays "-".
                    String enablingPawn = "p";

                    if (!pawn.IsWhitePawn) {
                        checkNextMoveEnablingRow = moveRow + 1;
                        enablingPawn = "P";

                    }

                    // Neighbours are looked up on the landing row, and the bounds tests skip a
                    // neighbour that would fall off the first or last column.
                    Square prevSquare = null;
                    if (currentColIndex > 0)
                        prevSquare = GetSquareByName(GameConstants.COLUMN_NAMES[currentColIndex - 1] + moveRow);

                    Square nextSquare = null;
                    if (currentColIndex < GameConstants.TOTAL_COLUMNS - 1)
                        nextSquare = GetSquareByName(GameConstants.COLUMN_NAMES[currentColIndex + 1] + moveRow);


                    if ((prevSquare != null && prevSquare.CurrentPawn != null && prevSquare.CurrentPawn.PawnName.Equals(enablingPawn)) || (nextSquare != null && nextSquare.CurrentPawn != null && nextSquare.CurrentPawn.PawnName.Equals(enablingPawn))) {
                        currentBoardSetup[3] = currentCol.ToLower() + checkNextMoveEnablingRow;
                    }
                }
            }
        }
        /// check for castling and update castle availability
        else if (pawn.PawnName.ToUpper().Equals("K")) {
            // A king move to column index 6 or 2 on its home row, with the matching right still
            // held, is treated as castling. The rook is found by scanning the row rather than
            // assumed to be in a corner.
            String castleAvailablity = currentBoardSetup[2];
            String kingChar = "K", qChar = "Q";
            Boolean canCastleK = castleAvailablity.Contains("K"), canCastleQ = castleAvailablity.Contains("Q");
            String roomChar = "R", twinKingChar = "K";
            // White's home row is 1; black's comes from GameConstants.BLACK_ROW.
            int castlingRow = 1;
            if (!pawn.IsWhitePawn) {
                kingChar = "k"; qChar = "q";
                canCastleK = castleAvailablity.Contains("k"); canCastleQ = castleAvailablity.Contains("q");
                roomChar = "r"; twinKingChar = "k";
                castlingRow = GameConstants.BLACK_ROW;
            }

            if (castlingRow == moveRow) {
                List<Square> cSquares = Board.Instance.SquaresList;

                // The scan starts at the last column and moves left, taking the first occupied
                // square that holds the mover's rook. An occupied non-rook square at column 5 or
                // lower ends the search, and the king, already on column 6, is passed over because
                // 6 is above that limit.
                if (moveColIndex == 6 && canCastleK) {
                    Square cRook = null;
                    int minSearchCol = 5;
                    for (int i = GameConstants.TOTAL_COLUMNS - 1; i > 0; i--) {
                        // SquaresList is laid out row by row from row 1, so (row - 1) *
                        // TOTAL_COLUMNS + column is a square's index; currentRow here is the
                        // king's starting row.
                        Square cSquare = cSquares[(currentRow - 1) * GameConstants.TOTAL_COLUMNS + i];
                        if (cSquare.CurrentPawn != null) {
                            if (roomChar.Equals(cSquare.CurrentPawn.PawnName)) {
                                cRook = cSquare;
                                break;
                            } else if (i <= minSearchCol) {
                                break;
                            }
                        }
                    }

                    if (cRook != null) {
                        // The rook's path to column 5 is checked next. For a rook right of column
                        // 5 the scan starts at column 5 and stops before the rook, so a corner
                        // rook at 7 checks only column 5. For a rook at or left of column 5 the
                        // scan covers the columns strictly between the rook and column 5.
                        int rookColIndex = Utilities.GetColumnIndex(cRook.SquareName[0] + ""), endCol = 5;
                        if (rookColIndex > endCol) {
                            rookColIndex = 4;
                            endCol = Utilities.GetColumnIndex(cRook.SquareName[0] + "") - 1;
                        }

                        Boolean cCanCastle = true;
                        for (int i = rookColIndex + 1; i < endCol; i++) {
                            SinglePawn cPawn = cSquares[(currentRow - 1) * GameConstants.TOTAL_COLUMNS + i].CurrentPawn;
                            // A square holding the mover's king or the rook itself does not block.
                            if (cPawn != null && !cPawn.PawnName.Equals(twinKingChar) && !cPawn.MySquare.Equals(cRook)) {
                                cCanCastle = false;
                                break;
                            }
                        }

                        if (cCanCastle) {
                            // Castling notation replaces both the piece letter and the destination
                            // text, and the rook goes to column index 5 on the king's starting
                            // row.
                            move = "";
                            squareMoveText = "O-O";
                            cRook.CurrentPawn.moveTo(GetSquareByName(GameConstants.COLUMN_NAMES[5] + currentRow), animate);
                        }
                    }
                } else if (moveColIndex == 2 && canCastleQ) {

                    // This mirrors the kingside case: the scan runs from column 0 to the right and
                    // stops at an occupied non-rook square from column 3 on. The king, already on
                    // column 2, lies below that limit and is passed over.
                    Square cRook = null;
                    int maxSearchCol = 3;
                    for (int i = 0; i < GameConstants.TOTAL_COLUMNS; i++) {
                        Square cSquare = cSquares[(currentRow - 1) * GameConstants.TOTAL_COLUMNS + i];
                        if (cSquare.CurrentPawn != null) {
                            if (roomChar.Equals(cSquare.CurrentPawn.PawnName)) {
                                cRook = cSquare;
                                break;
                            } else if (i >= maxSearchCol) {
                                break;
                            }
                        }
                    }

                    if (cRook != null) {
                        // A corner rook at 0 checks columns 1 to 3 inclusive; a rook right of
                        // column 3 checks from column 3 up to the column just before it.
                        int rookColIndex = Utilities.GetColumnIndex(cRook.SquareName[0] + ""), endCol = 3;
                        if (rookColIndex > endCol) {
                            rookColIndex = 2;
                            endCol = Utilities.GetColumnIndex(cRook.SquareName[0] + "") - 1;
                        }

                        Boolean cCanCastle = true;
                        for (int i = rookColIndex + 1; i <= endCol; i++) {
                            SinglePawn cPawn = cSquares[(currentRow - 1) * GameConstants.TOTAL_COLUMNS + i].CurrentPawn;
                            if (cPawn != null && !cPawn.PawnName.Equals(twinKingChar) && !cPawn.MySquare.Equals(cRook)) {
                                cCanCastle = false;
                                break;
                            }
                        }

                        if (cCanCastle) {
                            move = "";
                            squareMoveText = "O-O-O";
                            // The rook goes to column index 3 on the king's starting row.
                            cRook.CurrentPawn.moveTo(GetSquareByName(GameConstants.COLUMN_NAMES[3] + currentRow), animate);
                        }
                    }
                }
            }

            // Every king move, castling or not, removes both of the mover's castling letters, and
            // an empty result is stored as "-".
            int kingIndex = castleAvailablity.IndexOf(kingChar, StringComparison.Ordinal);
            if (kingIndex > -1) {
                castleAvailablity = castleAvailablity.Remove(kingIndex, 1);
            }

            int qIndex = castleAvailablity.IndexOf(qChar, StringComparison.Ordinal);
            if (qIndex > -1) {
                castleAvailablity = castleAvailablity.Remove(qIndex, 1);
            }

            if (castleAvailablity.Length == 0) castleAvailablity = "-";

            currentBoardSetup[2] = castleAvailablity;
        } else {
            // Other pieces with exactly the same name, and so the same kind and colour, feed the
            // disambiguation below.
            List<SinglePawn> twinPawnsList = GetAllTwinPawns(pawn);

            /// if 2 or more pawns of type and different starting positions can access movement square, 
            /// add unique col/row prefix to the move string (conflict resolver)         
            /// check for castling abilities 

            if (pawn.PawnName.ToUpper().Equals("R")) {
                // Every rook move removes one castling right of its colour. It removes the
                // queenside letter when the rook started on a lower column index than its king,
                // and the kingside letter otherwise. Nothing changes when that king is not on the
                // board.
                String castleAvailablity = currentBoardSetup[2];
                String kChar = "K", qChar = "Q";
                if (!pawn.IsWhitePawn) {
                    kChar = "k"; qChar = "q";
                }

                /// check castling abilities
                SinglePawn king = GetPawnByName(kChar);

                if (king != null) {
                    int kingColIndex = Utilities.GetColumnIndex((king.MySquare.SquareName)[0] + "");
                    if (currentColIndex < kingColIndex) {
                        int qIndex = castleAvailablity.IndexOf(qChar, StringComparison.Ordinal);
                        if (qIndex > -1) {
                            castleAvailablity = castleAvailablity.Remove(qIndex, 1);
                        }
                    } else {
                        int kIndex = castleAvailablity.IndexOf(kChar, StringComparison.Ordinal);
                        if (kIndex > -1) {
                            castleAvailablity = castleAvailablity.Remove(kIndex, 1);
                        }
                    }
                }
                if (castleAvailablity.Length == 0) castleAvailablity = "-";

                currentBoardSetup[2] = castleAvailablity;

                /// check conflict-resolver prefix
                for (int i = 0; i < twinPawnsList.Count; i++) {
                    // The first other rook that can also reach the destination makes
                    // getNotationConflictResolver add the mover's column, or its row when both
                    // share a column. A second such rook switches to column plus row and ends the
                    // loop. The origin square is passed as a blocker, so lines through it count as
                    // blocked, as they were before the move.
                    if (canRookAttackSquare(twinPawnsList[i], moveSquare, currentSquare, null, null)) {
                        // check for 3 or more pawns that can move to squares
                        if (squareNotation.Length > 0) {
                            squareNotation = currentCol.ToLower() + currentRow;
                            break;  // no need to continue
                        } else {
                            squareNotation = getNotationConflictResolver(squareNotation, currentCol, currentRow, twinPawnsList[i].MySquare.SquareName.Substring(0, 1));
                        }
                    }
                }
            } else if (pawn.PawnName.ToUpper().Equals("B")) {
                for (int i = 0; i < twinPawnsList.Count; i++) {
                    // Bishops are disambiguated by the same column, row, then both rule.
                    if (canBishopAttackSquare(twinPawnsList[i], moveSquare, currentSquare, null, null)) {
                        // check for 3 or more pawns that can move to squares
                        if (squareNotation.Length > 0) {
                            squareNotation = currentCol.ToLower() + currentRow;
                            break;  // no need to continue
                        } else {
                            squareNotation = getNotationConflictResolver(squareNotation, currentCol, currentRow, twinPawnsList[i].MySquare.SquareName.Substring(0, 1));
                        }
                    }
                }
            } else if (pawn.PawnName.ToUpper().Equals("N")) {
                for (int i = 0; i < twinPawnsList.Count; i++) {
                    // Knight reach ignores pieces in between, so every other knight a knight's
                    // jump away from the destination counts.
                    if (canKnightAttackSquare(twinPawnsList[i], moveSquare)) {
                        // check for 3 or more pawns that can move to squares
                        if (squareNotation.Length > 0) {
                            squareNotation = currentCol.ToLower() + currentRow;
                            break;  // no need to continue
                        } else {
                            squareNotation = getNotationConflictResolver(squareNotation, currentCol, currentRow, twinPawnsList[i].MySquare.SquareName.Substring(0, 1));
                        }
                    }
                }
            } else if (pawn.PawnName.ToUpper().Equals("Q")) {
                for (int i = 0; i < twinPawnsList.Count; i++) {
                    // Queens combine rook and bishop reach under the same rule.
                    if (canQueenAttackSquare(twinPawnsList[i], moveSquare, currentSquare, null, null)) {
                        // check for 3 or more pawns that can move to squares
                        if (squareNotation.Length > 0) {
                            squareNotation = currentCol.ToLower() + currentRow;
                            break;  // no need to continue
                        } else {
                            squareNotation = getNotationConflictResolver(squareNotation, currentCol, currentRow, twinPawnsList[i].MySquare.SquareName.Substring(0, 1));
                        }
                    }
                }
            }
        }

        pawn = null;

        // The clock is written before serialization so the stored position carries it.
        currentBoardSetup[4] = halfMoveClock + "";

        // Index 1 still names the side that just moved, so this tests the other side. It runs
        // highlighting passes and leaves the board's highlights cleared.
        Boolean opponentHasMove = OpponentHasMove(currentBoardSetup);

        // HasCheck takes the attacking colour, so passing the mover's colour lists the mover's
        // pieces that attack the opponent king, whose square is then highlighted.
        List<SinglePawn> checkPawnsList = HasCheck(currentBoardSetup[1]);
        if (checkPawnsList.Count > 0) {
            String checkPawn = (currentBoardSetup[1].Equals("w") ? "k" : "K");
            SinglePawn pawnInCheck = GetPawnByName(checkPawn);
            pawnInCheck.MySquare.HighlightCheck();
        }

        // A check with at least one reply gives "+" and a check with none gives "#". There is no
        // mark without check, whether or not the opponent can move.
        String checkStr = (checkPawnsList.Count > 0) ? (opponentHasMove ? "+" : "#") : "";

        if (playSound) AudioObject.Instance.PlaySound((isKillMove ? AudioObject.Instance.PAWN_KILL : AudioObject.Instance.PAWN_MOVE));

        // The text is built as the piece letter, the disambiguator, "x" on capture, the
        // destination or castling text, and the check mark. For example, "N", an empty
        // disambiguator and a capture with check give "N" + "x" + destination + "+".
        String moveText = move + squareNotation + (isKillMove ? "x" : "") + squareMoveText + checkStr;

        currentBoardSetup[6] = moveText;
        currentBoardSetup[7] = moveName;
        currentBoardSetup[8] = "-";
        // The stored position is the rebuilt placement followed by fields 1 onward, with field 1
        // still naming the side that just moved.
        String boardSetup = GetCurrentBoardSetup();
        // When only one side moves, the move number rises after each black move and the position
        // starts a new entry or completes the open one. Index 1 keeps its value, so the same
        // colour moves again.
        if (Board.Instance.MoveSingleSideChessmen) {
            if (currentBoardSetup[1].Equals("b")) {
                int moveNumber = int.Parse(currentBoardSetup[5]);
                currentBoardSetup[5] = (moveNumber + 1) + "";
            }
            for (int s = 1; s < currentBoardSetup.Length; s++) {
                boardSetup += (" " + currentBoardSetup[s]);
            }
            // moveList entries are two-slot arrays, and a null second slot marks an entry still
            // waiting for its second position.
            if (moveList.Count == 0 || moveList[moveList.Count - 1][1] != null) {
                moveList.Add(new string[2] { boardSetup, null });
            } else {
                moveList[moveList.Count - 1][1] = boardSetup;
            }
            currentBoardSetup[1] = currentBoardSetup[1].Equals("w") ? "w" : "b";
        } else if (currentBoardSetup[1].Equals("b")) {
            for (int s = 1; s < currentBoardSetup.Length; s++) {
                boardSetup += (" " + currentBoardSetup[s]);
            }

            // A black move on an empty list gets a "..." first slot so that its position goes in
            // the second slot; otherwise the black move completes the last entry. The turn then
            // passes to white.
            if (moveList.Count == 0) moveList.Add(new String[2] { "...", null });
            moveList[moveList.Count - 1][1] = boardSetup;
            currentBoardSetup[1] = "w";
        } else {
            // The move number rises before every white move except the first. Outside analysis
            // this needs more than one entry or one complete entry. After one white and one black
            // move the next white move turns "1" into "2", while the first white move on an empty
            // list keeps "1". In analysis the choice comes from TeamGameChat's selection state or
            // a black first move.
            if ((Board.Instance.IsAnalysis && TeamGameChat.Instance != null && (TeamGameChat.Instance.HasSelectedAboveFirstMove || "b".Equals(Board.Instance.FirstMoveColor)))
                || (!Board.Instance.IsAnalysis && (moveList.Count > 1 || moveList.Count == 1 && moveList[0][1] != null))) {
                int moveNumber = int.Parse(currentBoardSetup[5]);
                currentBoardSetup[5] = (moveNumber + 1) + "";
            }

            for (int s = 1; s < currentBoardSetup.Length; s++) {
                boardSetup += (" " + currentBoardSetup[s]);
            }
            // A white move opens a new entry with an empty second slot, and the turn passes to
            // black.
            moveList.Add(new string[2] { boardSetup, null });

            currentBoardSetup[1] = "b";

        }

        if (isKillMove) {
            // The captured-pieces display is rebuilt only after a capture.
            Board.Instance.CreateCapturedPieces();
        }

        if (addToMoveNotation) {
            Board.Instance.UpdateMoveNotation(moveList);
        }

        // playSound is passed on as the vibrate flag for the timer update.
        setForNextMove(currentBoardSetup, playSound);

        return moveText;
    }

    /// <summary>
    /// Gives the board the side to move unless setMoveColor is false, re-enables input and clears
    /// selection highlights. The timer is updated only in live play: not while recording, replaying
    /// a move or in analysis.
    /// </summary>
    public void setForNextMove(String[] currentBoardSetup, Boolean vibrate = true, Boolean setMoveColor = true) {
        if (setMoveColor) Board.Instance.MoveColor = currentBoardSetup[1];
        Board.Instance.EnableBoardAccess = true;
        clearAllHighlights(Board.Instance.SquaresList);
        if (!Board.Instance.IsRecording && !Board.Instance.IsPlayingMove && !Board.Instance.IsAnalysis) Board.Instance.UpdateTimer(vibrate);
    }

    /// <summary>
    /// Builds the piece-placement part of a FEN-style string. Rows run from the highest down to row
    /// 1, each row left to right, with runs of empty squares written as a count and rows separated
    /// by "/". A row with "r" at column 0, three empty squares, "k", then three empty squares gives
    /// "r3k3".
    /// </summary>
    public String GetCurrentBoardSetup() {
        string boardString = "";
        List<Square> squaresList = Board.Instance.SquaresList;
        int i = GameConstants.TOTAL_ROWS - 1;
        while (i >= 0) {
            int numEmptySquaresInRow = 0;
            int k = 0;
            while (k < GameConstants.TOTAL_COLUMNS) {
                SinglePawn currentPawn = squaresList[i * GameConstants.TOTAL_COLUMNS + k].CurrentPawn;

                if (currentPawn == null) {
                    numEmptySquaresInRow++;
                } else {
                    // A pending run of empty squares is flushed before the next piece letter, and
                    // the run restarts at zero.
                    if (numEmptySquaresInRow > 0) boardString += (numEmptySquaresInRow + "");

                    numEmptySquaresInRow = 0;
                    boardString += currentPawn.PawnName;
                }

                k++;
            }

            // This flushes a run that reaches the last column, so an empty row becomes the column
            // count.
            if (numEmptySquaresInRow > 0) boardString += (numEmptySquaresInRow + "");

            if (i > 0) boardString += "/";
            i--;
        }
        return boardString;
    }

    /// <summary>
    /// Removes each pawn in the list, and a null list does nothing. The count is read once before
    /// the loop, so the list has to keep its length while remove runs.
    /// </summary>
    public void clearAllPawns(List<SinglePawn> pawnsList) {
        if (pawnsList != null) {
            int pawnsCount = pawnsList.Count;
            for (int i = 0; i < pawnsCount; i++) {
                pawnsList[i].remove();
            }
        }
    }

    /// <summary>
    /// Removes only the pawns that currently stand on a square and leaves those with no square.
    /// </summary>
    public void ClearAllNonPuzzlePawns(List<SinglePawn> pawnsList) {
        if (pawnsList != null) {
            int pawnsCount = pawnsList.Count;
            for (int i = 0; i < pawnsCount; i++) {
                if (pawnsList[i].MySquare != null)
                    pawnsList[i].remove();
            }
        }
    }

    /// <summary>
    /// The opposite filter removes only the pawns whose MySquare is null.
    /// </summary>
    public void ClearAllPuzzlePawns(List<SinglePawn> pawnsList) {
        if (pawnsList != null) {
            int pawnsCount = pawnsList.Count;
            for (int i = 0; i < pawnsCount; i++) {
                if (pawnsList[i].MySquare == null)
                    pawnsList[i].remove();
            }
        }
    }

    /// <summary>
    /// Clears earlier move highlights through Board, then marks the two squares named by the first
    /// four characters of moveName.
    /// </summary>
    public void HighlightMove(String moveName) {
        Board.Instance.ClearAllMoveHighlights();
        String squareName = moveName.Substring(0, 2);
        String moveSquareName = moveName.Substring(2, 2);

        Square square = GetSquareByName(squareName);
        Square moveSquare = GetSquareByName(moveSquareName);

        square.HighlightMove();
        moveSquare.HighlightMove();
    }

    /// <summary>
    /// Removes the move highlight from every square, and a null list does nothing.
    /// </summary>
    public void ClearAllMoveHighlights(List<Square> squaresList) {
        if (squaresList != null) {
            int squaresCount = squaresList.Count;
            for (int i = 0; i < squaresCount; i++) {
                squaresList[i].RemoveMoveHighlight();
            }
        }
    }

    /// <summary>
    /// Removes the drag highlight from every square, and a null list does nothing.
    /// </summary>
    public void ClearAllDragHighlights(List<Square> squaresList) {
        if (squaresList != null) {
            int squaresCount = squaresList.Count;
            for (int i = 0; i < squaresCount; i++) {
                squaresList[i].RemoveDragHighlight();
            }
        }
    }

    /// <summary>
    /// Removes each square's highlight and also empties highlightedSquareList, which
    /// OpponentHasMove relies on so each piece's count starts from zero. With a null list neither
    /// step happens.
    /// </summary>
    public void clearAllHighlights(List<Square> squaresList) {
        if (squaresList != null) {
            int squaresCount = squaresList.Count;
            for (int i = 0; i < squaresCount; i++) {
                squaresList[i].RemoveHighlight();
            }
            highlightedSquareList.Clear();
        }
    }

    /// <summary>
    /// Removes the check highlight from every square, so only the latest check test leaves a king
    /// marked.
    /// </summary>
    public void ClearCheckHighlights(List<Square> squaresList) {
        if (squaresList != null) {
            int squaresCount = squaresList.Count;
            for (int i = 0; i < squaresCount; i++) {
                squaresList[i].RemoveCheckHighlight();
            }
        }
    }

    /// <summary>
    /// Removes the premove highlight from every square, and a null list does nothing.
    /// </summary>
    public void ClearPreMoveHighlights(List<Square> squaresList) {
        if (squaresList != null) {
            int squaresCount = squaresList.Count;
            for (int i = 0; i < squaresCount; i++) {
                squaresList[i].RemovePremoveHighlight();
            }
        }
    }

    /// Puzzle Methods
    public void HighlightBoardSetup() {
        // Applies the board-setup highlight to every square on the board.
        List<Square> squaresList = Board.Instance.SquaresList;
        int squaresCount = squaresList.Count;
        for (int i = 0; i < squaresCount; i++) {
            squaresList[i].HighlightBoardSetup();
        }
    }
    /// Puzzle Methods

    public void highlightPossibleSquares(SinglePawn selectedPawn, String[] boardSetup, String moveColor) {
        // Every call starts from a clean board and an empty highlightedSquareList, so the list
        // afterwards holds only this piece's targets. A null piece leaves nothing highlighted.
        clearAllHighlights(Board.Instance.SquaresList);
        if (selectedPawn == null) return;
        selectedPawn.MySquare.SelectionHighlight();
        // moveColor picks whose king must stay safe, and a missing king passes null, which
        // HasCheck then resolves by looking the king up itself.
        SinglePawn kingPawn = GetPawnByName(moveColor.Equals("w") ? "K" : "k");
        Square kingSquare = kingPawn != null ? kingPawn.MySquare : null;
        string pawnName = selectedPawn.PawnName;
        switch (pawnName) {
            case "p":
            case "P":
                checkPawnMove(selectedPawn, boardSetup, moveColor, kingSquare);
                break;
            case "r":
            case "R":
                checkRookMove(selectedPawn, boardSetup, moveColor, kingSquare);
                break;
            case "n":
            case "N":
                checkKnightMove(selectedPawn, boardSetup, moveColor, kingSquare);
                break;
            case "b":
            case "B":
                checkBishopMove(selectedPawn, boardSetup, moveColor, kingSquare);
                break;
            case "q":
            case "Q":
                checkQueenMove(selectedPawn, boardSetup, moveColor, kingSquare);
                break;
            case "k":
            case "K":
                // The king gets no king square, because each square it moves to becomes the square
                // tested for attack.
                checkKingMove(selectedPawn, boardSetup, moveColor);
                break;
        }
    }

    private void checkPawnMove(SinglePawn selectedPawn, String[] boardSetup, String moveColor, Square kingSquare) {
        // White advances +1 with its double step from row 2; black advances -1 from row TOTAL_ROWS
        // - 1.
        int move = 1, startingRow = 2;
        if (moveColor.Equals("b")) {
            move = -1;
            startingRow = GameConstants.TOTAL_ROWS - 1;
        }

        int currentRow = int.Parse(selectedPawn.MySquare.SquareName.Substring(1));
        String currentCol = selectedPawn.MySquare.SquareName.Substring(0, 1);
        int currentColIndex = Utilities.GetColumnIndex(currentCol);


        Square oneAheadSquare = GetSquareByName(currentCol + (currentRow + move));
        // The double step is tried only when the square directly ahead is empty. From the starting
        // row, startingRow + move * 2 is two rows ahead, e.g. row 2 to row 4.
        if (oneAheadSquare.CurrentPawn == null) {
            validateSquareAndHighlight(oneAheadSquare, moveColor, kingSquare, selectedPawn.MySquare);

            if (currentRow == startingRow) {
                Square twoAheadSquare = GetSquareByName(currentCol + (startingRow + move * 2));
                if (twoAheadSquare.CurrentPawn == null) {
                    validateSquareAndHighlight(twoAheadSquare, moveColor, kingSquare, selectedPawn.MySquare);
                }
            }
        }

        // en Passant
        String enPassantSquare = boardSetup[3];

        if (currentColIndex > 0) {
            // When an en passant target exists, so the field is longer than "-", the square beside
            // the pawn on its own row is passed as the possible victim, and HasCheck treats that
            // square as empty.
            Square enPassantPawnSquare = enPassantSquare.Length > 1 ? GetSquareByName(GameConstants.COLUMN_NAMES[currentColIndex - 1] + currentRow) : null;
            Square prevSquare = GetSquareByName(GameConstants.COLUMN_NAMES[currentColIndex - 1] + (currentRow + move));
            // A diagonal is offered if it is the en passant target or is occupied; own-colour
            // occupants are dropped later in validateSquareAndHighlight.
            if (prevSquare != null && (prevSquare.SquareName.Equals(enPassantSquare) || prevSquare.CurrentPawn != null)) {
                validateSquareAndHighlight(prevSquare, moveColor, kingSquare, selectedPawn.MySquare, enPassantPawnSquare);
            }
        }

        if (currentColIndex < GameConstants.TOTAL_COLUMNS - 1) {
            Square enPassantPawnSquare = enPassantSquare.Length > 1 ? GetSquareByName(GameConstants.COLUMN_NAMES[currentColIndex + 1] + currentRow) : null;
            Square nextSquare = GetSquareByName(GameConstants.COLUMN_NAMES[currentColIndex + 1] + (currentRow + move));
            if (nextSquare != null && (nextSquare.SquareName.Equals(enPassantSquare) || nextSquare.CurrentPawn != null)) {
                validateSquareAndHighlight(nextSquare, moveColor, kingSquare, selectedPawn.MySquare, enPassantPawnSquare);
            }
        }
    }

    private void checkRookMove(SinglePawn selectedPawn, String[] boardSetup, String moveColor, Square kingSquare) {
        int currentRow = int.Parse(selectedPawn.MySquare.SquareName.Substring(1));
        String currentCol = selectedPawn.MySquare.SquareName.Substring(0, 1);
        int currentColIndex = Utilities.GetColumnIndex(currentCol);

        // Each line of squares is validated up to and including the first occupied square, so an
        // enemy piece there can be taken, and nothing beyond it is tried. Rows run from 1 to
        // TOTAL_ROWS and columns from 0 to TOTAL_COLUMNS - 1.
        for (int i = currentRow + 1; i <= GameConstants.TOTAL_ROWS; i++) {
            Square nextSquare = GetSquareByName(currentCol + i);
            validateSquareAndHighlight(nextSquare, moveColor, kingSquare, selectedPawn.MySquare);
            if (nextSquare.CurrentPawn != null)
                break;
        }

        for (int i = currentRow - 1; i > 0; i--) {
            Square prevSquare = GetSquareByName(currentCol + i);
            validateSquareAndHighlight(prevSquare, moveColor, kingSquare, selectedPawn.MySquare);
            if (prevSquare.CurrentPawn != null)
                break;
        }

        for (int i = currentColIndex + 1; i < GameConstants.TOTAL_COLUMNS; i++) {
            Square nextSquare = GetSquareByName(GameConstants.COLUMN_NAMES[i] + currentRow);
            validateSquareAndHighlight(nextSquare, moveColor, kingSquare, selectedPawn.MySquare);
            if (nextSquare.CurrentPawn != null)
                break;
        }

        for (int i = currentColIndex - 1; i >= 0; i--) {
            Square prevSquare = GetSquareByName(GameConstants.COLUMN_NAMES[i] + currentRow);
            validateSquareAndHighlight(prevSquare, moveColor, kingSquare, selectedPawn.MySquare);
            if (prevSquare.CurrentPawn != null)
                break;
        }
    }

    private void checkKnightMove(SinglePawn selectedPawn, String[] boardSetup, String moveColor, Square kingSquare) {
        int currentRow = int.Parse(selectedPawn.MySquare.SquareName.Substring(1));
        int currentColIndex = Utilities.GetColumnIndex(selectedPawn.MySquare.SquareName.Substring(0, 1));

        // The knight offset table and its entry count of 8 go to highlightWithPositionArray, which
        // drops targets off the board.
        highlightWithPositionArray(moveColor, currentColIndex, currentRow, GameConstants.POSSIBLE_KNIGHT_SQUARES, 8, kingSquare, selectedPawn.MySquare);
    }

    private void checkBishopMove(SinglePawn selectedPawn, String[] boardSetup, String moveColor, Square kingSquare) {
        int currentRow = int.Parse(selectedPawn.MySquare.SquareName.Substring(1));
        int currentColIndex = Utilities.GetColumnIndex(selectedPawn.MySquare.SquareName.Substring(0, 1));

        // The four diagonal directions are scanned, each stopping at the board edge or after its
        // first occupied square.
        for (int i = currentColIndex + 1, j = currentRow + 1; i < GameConstants.TOTAL_COLUMNS && j <= GameConstants.TOTAL_ROWS; i++, j++) {
            Square nextSquare = GetSquareByName(GameConstants.COLUMN_NAMES[i] + j);
            validateSquareAndHighlight(nextSquare, moveColor, kingSquare, selectedPawn.MySquare);
            if (nextSquare.CurrentPawn != null)
                break;
        }

        for (int i = currentColIndex + 1, j = currentRow - 1; i < GameConstants.TOTAL_COLUMNS && j > 0; i++, j--) {
            Square nextSquare = GetSquareByName(GameConstants.COLUMN_NAMES[i] + j);
            validateSquareAndHighlight(nextSquare, moveColor, kingSquare, selectedPawn.MySquare);
            if (nextSquare.CurrentPawn != null)
                break;
        }

        for (int i = currentColIndex - 1, j = currentRow - 1; i >= 0 && j > 0; i--, j--) {
            Square prevSquare = GetSquareByName(GameConstants.COLUMN_NAMES[i] + j);
            validateSquareAndHighlight(prevSquare, moveColor, kingSquare, selectedPawn.MySquare);
            if (prevSquare.CurrentPawn != null)
                break;
        }

        for (int i = currentColIndex - 1, j = currentRow + 1; i >= 0 && j <= GameConstants.TOTAL_ROWS; i--, j++) {
            Square prevSquare = GetSquareByName(GameConstants.COLUMN_NAMES[i] + j);
            validateSquareAndHighlight(prevSquare, moveColor, kingSquare, selectedPawn.MySquare);
            if (prevSquare.CurrentPawn != null)
                break;
        }
    }

    private void checkQueenMove(SinglePawn selectedPawn, String[] boardSetup, String moveColor, Square kingSquare) {
        // Queen targets are the union of the rook and bishop scans, with both passes adding to the
        // same highlightedSquareList.
        checkRookMove(selectedPawn, boardSetup, moveColor, kingSquare);
        checkBishopMove(selectedPawn, boardSetup, moveColor, kingSquare);
    }

    private void checkKingMove(SinglePawn selectedPawn, String[] boardSetup, String moveColor) {
        int currentRow = int.Parse(selectedPawn.MySquare.SquareName.Substring(1));
        int currentColIndex = Utilities.GetColumnIndex(selectedPawn.MySquare.SquareName.Substring(0, 1));

        // The king's own square is passed as kingSquare, but highlightWithPositionArray replaces
        // it with each target square because the piece is a king.
        highlightWithPositionArray(moveColor, currentColIndex, currentRow, GameConstants.POSSIBLE_KING_SQUARES, 8, selectedPawn.MySquare, selectedPawn.MySquare);

        String checkTestColor = moveColor.Equals("w") ? "b" : "w";
        // Castling is offered only when the opponent does not attack the king's current square.
        if (HasCheck(checkTestColor, selectedPawn.MySquare).Count == 0) {
            String castleAvailability = boardSetup[2];
            Boolean canCastleK = castleAvailability.Contains("K"), canCastleQ = castleAvailability.Contains("Q");
            String cRoomChar = "R", cKingChar = "K";
            if (moveColor.Equals("b")) {
                canCastleK = castleAvailability.Contains("k"); canCastleQ = castleAvailability.Contains("q");
                cRoomChar = "r"; cKingChar = "k";
            }

            List<Square> cSquares = Board.Instance.SquaresList;

            if (canCastleK) {
                Square kingSquare2 = GetSquareByName(GameConstants.COLUMN_NAMES[6] + currentRow);

                // minSearchCol works out to the index of column 5, taken from that square's name.
                int minSearchCol = Utilities.GetColumnIndex(GetSquareByName(GameConstants.COLUMN_NAMES[5] + (currentRow)).SquareName[0] + "");
                Square cRook = null;
                // Here the king is still on its start square. A king at column 5 or lower ends the
                // leftward scan, so the rook must lie to its right; a king at column 6 or 7 is
                // passed over.
                for (int i = GameConstants.TOTAL_COLUMNS - 1; i >= 0; i--) {
                    Square cSquare = cSquares[(currentRow - 1) * GameConstants.TOTAL_COLUMNS + i];
                    if (cSquare.CurrentPawn != null) {
                        if (cRoomChar.Equals(cSquare.CurrentPawn.PawnName)) {
                            cRook = cSquare;
                            break;
                        } else if (i <= minSearchCol) {
                            break;
                        }
                    }
                }

                if (cRook != null) {
                    int rookColIndex = Utilities.GetColumnIndex(cRook.SquareName[0] + ""), endCol = 5;
                    if (rookColIndex > endCol) {
                        rookColIndex = 4;
                        endCol = Utilities.GetColumnIndex(cRook.SquareName[0] + "") - 1;
                    }

                    Boolean cCanCastle = true;
                    // The rook's path is checked with the same column ranges as in movePawn. Only
                    // the mover's king is allowed on those squares.
                    for (int i = rookColIndex + 1; i < endCol; i++) {
                        SinglePawn cPawn = cSquares[(currentRow - 1) * GameConstants.TOTAL_COLUMNS + i].CurrentPawn;
                        if (cPawn != null && !cPawn.PawnName.Equals(cKingChar)) {
                            cCanCastle = false;
                            break;
                        }
                    }

                    // The king crosses the columns after its start up to column 6; a king starting
                    // right of 6 crosses columns 6 up to the one before its start. A king at 4
                    // checks columns 5 and 6.
                    int kingStartCol = currentColIndex;
                    int kingEndCol = 6;
                    if (kingStartCol > kingEndCol) {
                        kingStartCol = 5;
                        kingEndCol = currentColIndex - 1;
                    }

                    if (cCanCastle) {
                        // check king path for check
                        for (int i = kingStartCol + 1; i <= kingEndCol; i++) {
                            Square pathSquare = GetSquareByName(GameConstants.COLUMN_NAMES[i] + (currentRow));

                            // Each crossed square must be empty or hold the own rook or king, and
                            // it must not be attacked by the opponent.
                            if ((pathSquare.CurrentPawn != null && !pathSquare.CurrentPawn.PawnName.Equals(cRoomChar) && !pathSquare.CurrentPawn.PawnName.Equals(cKingChar))
                                || HasCheck(checkTestColor, pathSquare, pathSquare).Count > 0) {
                                cCanCastle = false;
                                break;
                            }
                        }
                    }

                    if (cCanCastle) {
                        // The castling target is recorded and highlighted directly, without going
                        // through validateSquareAndHighlight.
                        highlightedSquareList.Add(kingSquare2);
                        kingSquare2.HighlightSquare();
                    }
                }
            }

            if (canCastleQ) {
                Square kingSquare2 = GetSquareByName(GameConstants.COLUMN_NAMES[2] + currentRow);

                // maxSearchCol works out to column 3. A king at column 2 or lower is passed over
                // by the rightward scan, while a king from column 3 on ends it.
                int maxSearchCol = Utilities.GetColumnIndex(GetSquareByName(GameConstants.COLUMN_NAMES[3] + (currentRow)).SquareName[0] + "");
                Square cRook = null;
                for (int i = 0; i < GameConstants.TOTAL_COLUMNS; i++) {
                    Square cSquare = cSquares[(currentRow - 1) * GameConstants.TOTAL_COLUMNS + i];
                    if (cSquare.CurrentPawn != null) {
                        if (cRoomChar.Equals(cSquare.CurrentPawn.PawnName)) {
                            cRook = cSquare;
                            break;
                        } else if (i >= maxSearchCol) {
                            break;
                        }
                    }
                }

                if (cRook != null) {
                    int rookColIndex = Utilities.GetColumnIndex(cRook.SquareName[0] + ""), endCol = 3;
                    if (rookColIndex > endCol) {
                        rookColIndex = 2;
                        endCol = Utilities.GetColumnIndex(cRook.SquareName[0] + "") - 1;
                    }

                    Boolean cCanCastle = true;
                    // The rook's path uses the queenside ranges from movePawn, with only the
                    // mover's king allowed on it.
                    for (int i = rookColIndex + 1; i <= endCol; i++) {
                        SinglePawn cPawn = cSquares[(currentRow - 1) * GameConstants.TOTAL_COLUMNS + i].CurrentPawn;
                        if (cPawn != null && !cPawn.PawnName.Equals(cKingChar)) {
                            cCanCastle = false;
                            break;
                        }
                    }

                    // A king right of column 2 crosses columns 2 up to the one before its start,
                    // so a king at 4 checks 2 and 3. A king at column 1 checks only column 2, and
                    // a king already on column 2 checks nothing.
                    int kingStartCol = currentColIndex;
                    int kingEndCol = 2;
                    if (kingStartCol > kingEndCol) {
                        kingStartCol = 1;
                        kingEndCol = currentColIndex - 1;
                    }

                    if (cCanCastle) {
                        // check king path for check
                        for (int i = kingStartCol + 1; i <= kingEndCol; i++) {
                            Square pathSquare = GetSquareByName(GameConstants.COLUMN_NAMES[i] + (currentRow));

                            // Each crossed square must be empty or hold the own rook, and it must
                            // not be attacked.
                            if ((pathSquare.CurrentPawn != null && !pathSquare.CurrentPawn.PawnName.Equals(cRoomChar))
                              || HasCheck(checkTestColor, pathSquare, pathSquare).Count > 0) {
                                cCanCastle = false;
                                break;
                            }
                        }
                    }

                    if (cCanCastle) {
                        highlightedSquareList.Add(kingSquare2);
                        kingSquare2.HighlightSquare();
                    }
                }
            }
        }
    }

    /// <summary>
    /// positionArray holds a column offset and a row offset per entry, and only the first
    /// totalPossibleSquares entries are read.
    /// </summary>
    private void highlightWithPositionArray(String moveColor, int currentColIndex, int currentRow, int[,] positionArray, int totalPossibleSquares, Square kingSquare, Square currentPawnSquare) {
        Boolean isKing = currentPawnSquare.CurrentPawn.PawnName.ToUpper().Equals("K");

        for (int i = 0; i < totalPossibleSquares; i++) {
            int column = currentColIndex + positionArray[i, 0];
            int row = currentRow + positionArray[i, 1];

            // Targets are kept only when the column is from 0 to TOTAL_COLUMNS - 1 and the row
            // from 1 to TOTAL_ROWS.
            if (column >= 0 && column < GameConstants.TOTAL_COLUMNS && row > 0 && row <= GameConstants.TOTAL_ROWS) {
                Square moveSquare = GetSquareByName(GameConstants.COLUMN_NAMES[column] + row);
                // For a king the target square itself is tested for attack, since the king would
                // stand there.
                validateSquareAndHighlight(moveSquare, moveColor, isKing ? moveSquare : kingSquare, currentPawnSquare);
            }
        }
    }

    private void validateSquareAndHighlight(Square moveSquare, String moveColor, Square kingSquare, Square currentPawnSquare, Square enPassantPawnSquare = null) {
        String checkTestColor = moveColor.Equals("w") ? "b" : "w";
        // Null squares and squares holding a piece of moveColor are never highlighted.
        if (moveSquare != null && (moveSquare.CurrentPawn == null || !moveSquare.CurrentPawn.PawnColor.Equals(moveColor))) {
            // This simulates the move without changing the board. moveSquare becomes a blocker,
            // the origin square and any en passant victim square count as empty, and kingSquare is
            // the square tested for attack.
            List<SinglePawn> moveCheckList = HasCheck(checkTestColor, kingSquare, moveSquare, currentPawnSquare, enPassantPawnSquare);
            // An attacker on moveSquare would be taken by this move, so it is dropped; i-- keeps
            // the index on the element that moved into the removed slot.
            for (int i = 0; i < moveCheckList.Count; i++) {
                if (moveSquare.Equals(moveCheckList[i].MySquare)) {
                    moveCheckList.Remove(moveCheckList[i]);
                    i--;
                }
            }
            if (moveCheckList.Count == 0) {
                highlightedSquareList.Add(moveSquare);
                moveSquare.HighlightSquare();
            }
        }
    }

    /// <summary>
    /// Linear search by exact name. Returns null when no square matches, which the pawn diagonal
    /// code uses as an off-board test.
    /// </summary>
    public Square GetSquareByName(String squareName) {
        List<Square> squares = Board.Instance.SquaresList;
        int squareCount = squares.Count;
        for (int i = 0; i < squareCount; i++) {
            if (squares[i].SquareName.Equals(squareName)) {
                return squares[i];
            }
        }

        return null;
    }

    /// <summary>
    /// Returns the first active pawn whose name matches exactly, with case marking colour ("K"
    /// white king, "k" black king), or null when none matches.
    /// </summary>
    public SinglePawn GetPawnByName(string pawnName) {
        List<SinglePawn> pawns = Board.Instance.ActivePawnsList;
        int pawnCount = pawns.Count;
        for (int i = 0; i < pawnCount; i++) {
            if (pawns[i].PawnName.Equals(pawnName)) {
                return pawns[i];
            }
        }
        return null;
    }

    /// <summary>
    /// The piece itself is excluded by reference, so a piece with no twin gives an empty list.
    /// </summary>
    public List<SinglePawn> GetAllTwinPawns(SinglePawn pawn) {
        List<SinglePawn> twinPawnsList = new List<SinglePawn>();
        List<SinglePawn> pawns = Board.Instance.ActivePawnsList;
        int pawnCount = pawns.Count;
        for (int i = 0; i < pawnCount; i++) {
            if (pawns[i].PawnName.Equals(pawn.PawnName) && pawns[i] != pawn) {
                twinPawnsList.Add(pawns[i]);
            }
        }
        return twinPawnsList;
    }

    /// <summary>
    /// Tries each piece of the side not named in index 1 through highlightPossibleSquares and stops
    /// at the first piece that gets any square. A piece with no moves has its selection highlight
    /// removed before the next try. Returns false when that side has no pieces or none can move.
    /// </summary>
    public Boolean OpponentHasMove(String[] currentBoardSetup) {
        Boolean opponentHasMove = false;
        String opponent = "w".Equals(currentBoardSetup[1]) ? "b" : "w";

        List<SinglePawn> pawns = Board.Instance.ActivePawnsList;
        int pawnCount = pawns.Count;
        for (int i = 0; i < pawnCount; i++) {
            SinglePawn pawn = pawns[i];
            if (pawn.PawnColor.Equals(opponent)) {
                highlightPossibleSquares(pawn, currentBoardSetup, opponent);
                if (highlightedSquareList.Count > 0) {
                    opponentHasMove = true;
                    break;
                } else {
                    pawn.MySquare.RemoveHighlight();
                }
            }
        }

        clearAllHighlights(Board.Instance.SquaresList);

        return opponentHasMove;
    }

    /// <summary>
    /// Lists the pieces of colour moveColor that attack attackSquare, or the opposite king's square
    /// when attackSquare is null. For sliding pieces hurdleSquare counts as occupied, and
    /// ignoreSquare and enPassantSquare count as empty. Returns an empty list when no pieces are
    /// active.
    /// </summary>
    public List<SinglePawn> HasCheck(String moveColor, Square attackSquare = null, Square hurdleSquare = null, Square ignoreSquare = null, Square enPassantSquare = null) {
        List<SinglePawn> checkList = new List<SinglePawn>();
        List<SinglePawn> pawns = Board.Instance.ActivePawnsList;
        int pawnCount = pawns.Count;
        if (pawnCount > 0) {
            String kingChar = "k", pawnChar = "P",
                rookChar = "R", knightChar = "N",
                bishopChar = "B", queenChar = "Q",
                checkKingChar = "K";


            // For black attackers every piece letter becomes lower case and the target king
            // becomes "K".
            if (moveColor.Equals("b")) {
                kingChar = "K"; pawnChar = "p";
                rookChar = "r"; knightChar = "n";
                bishopChar = "b"; queenChar = "q";
                checkKingChar = "k";
            }

            // Any exception, such as a missing king, is swallowed, and the attackers found before
            // it are returned.
            try {
                Square kingSquare = attackSquare == null ? GetPawnByName(kingChar).MySquare : attackSquare;

                for (int i = 0; i < pawnCount; i++) {
                    SinglePawn pawn = pawns[i];
                    // Knights and kings ignore blockers. A rook, bishop, queen or king standing on
                    // the target square also counts, because their range tests accept a zero
                    // distance.
                    if ((pawn.PawnName.Equals(pawnChar) && canPawnAttackSquare(pawn, kingSquare, enPassantSquare)) ||
                        (pawn.PawnName.Equals(rookChar) && canRookAttackSquare(pawn, kingSquare, hurdleSquare, ignoreSquare, enPassantSquare)) ||
                        (pawn.PawnName.Equals(knightChar) && canKnightAttackSquare(pawns[i], kingSquare)) ||
                        (pawn.PawnName.Equals(bishopChar) && canBishopAttackSquare(pawns[i], kingSquare, hurdleSquare, ignoreSquare, enPassantSquare)) ||
                        (pawn.PawnName.Equals(queenChar) && canQueenAttackSquare(pawns[i], kingSquare, hurdleSquare, ignoreSquare, enPassantSquare)) ||
                        (pawn.PawnName.Equals(checkKingChar) && canKingAttackSquare(pawns[i], kingSquare))) {

                        checkList.Add(pawn);
                    }
                }
            } catch (Exception) { }
        }

        return checkList;
    }

    /// <summary>
    /// The incoming value is ignored. Different columns give the mover's lower-case column and a
    /// shared column gives the mover's row number.
    /// </summary>
    private String getNotationConflictResolver(String notationConflictResolver, String currentCol, int currentRow, String conflictCol) {
        if (!currentCol.Equals(conflictCol)) {
            notationConflictResolver = currentCol.ToLower();
        } else {
            notationConflictResolver = currentRow + "";
        }
        return notationConflictResolver;
    }

    /// <summary>
    /// A pawn standing on enPassantSquare counts as captured and attacks nothing.
    /// </summary>
    private bool canPawnAttackSquare(SinglePawn pawn, Square attackSquare, Square enPassantSquare = null) {
        if (pawn.MySquare.Equals(enPassantSquare)) return false;
        int myColIndex = Utilities.GetColumnIndex(pawn.MySquare.SquareName.Substring(0, 1));
        int myRow = int.Parse(pawn.MySquare.SquareName.Substring(1));

        int attackColIndex = Utilities.GetColumnIndex(attackSquare.SquareName.Substring(0, 1));
        int attackRow = int.Parse(attackSquare.SquareName.Substring(1));

        // A pawn attacks one row forward for its own colour and one column either side: a white
        // pawn on row 4 attacks row 5 and a black one attacks row 3.
        return ((myRow + (pawn.IsWhitePawn ? 1 : -1)) == attackRow) &&
            ((attackColIndex == myColIndex + 1) || (attackColIndex == myColIndex - 1));
    }

    /// <summary>
    /// True when the piece shares a column or row with attackSquare and every square strictly
    /// between them is clear. A square blocks if it is hurdleSquare, or if it is occupied and is
    /// neither ignore square. The two end squares are never tested.
    /// </summary>
    private bool canRookAttackSquare(SinglePawn pawn, Square attackSquare, Square hurdleSquare, Square ignoreSquare1 = null, Square ignoreSquare2 = null) {
        bool result = true;
        String myCol = pawn.MySquare.SquareName.Substring(0, 1);
        int myRow = int.Parse(pawn.MySquare.SquareName.Substring(1));

        String attackCol = attackSquare.SquareName.Substring(0, 1);
        int attackRow = int.Parse(attackSquare.SquareName.Substring(1));

        if (myCol.Equals(attackCol)) {
            int minRow = myRow, maxRow = attackRow;
            if (minRow > maxRow) {
                minRow = attackRow;
                maxRow = myRow;
            }

            for (int i = minRow + 1; i < maxRow; i++) {
                Square searchSquare = GetSquareByName(myCol + i);
                if (searchSquare.Equals(hurdleSquare) || ((!searchSquare.Equals(ignoreSquare1)) && (!searchSquare.Equals(ignoreSquare2)) && searchSquare.CurrentPawn != null)) {
                    result = false;
                    break;
                }
            }
        } else if (myRow == attackRow) {
            int minColIndex = Utilities.GetColumnIndex(myCol), maxColIndex = Utilities.GetColumnIndex(attackCol);
            if (minColIndex > maxColIndex) {
                int temp = minColIndex;
                minColIndex = maxColIndex;
                maxColIndex = temp;
            }

            for (int i = minColIndex + 1; i < maxColIndex; i++) {
                Square searchSquare = GetSquareByName(GameConstants.COLUMN_NAMES[i] + myRow);
                if (searchSquare.Equals(hurdleSquare) || ((!searchSquare.Equals(ignoreSquare1)) && (!searchSquare.Equals(ignoreSquare2)) && searchSquare.CurrentPawn != null)) {
                    result = false;
                }
            }
        } else {
            result = false;
        }

        return result;
    }

    /// <summary>
    /// Runs the same blocking test along a diagonal and returns false when the piece is not on one.
    /// </summary>
    private bool canBishopAttackSquare(SinglePawn pawn, Square attackSquare, Square hurdleSquare, Square ignoreSquare1 = null, Square ignoreSquare2 = null) {
        bool result = true;

        int myColIndex = Utilities.GetColumnIndex(pawn.MySquare.SquareName.Substring(0, 1));
        int myRow = int.Parse(pawn.MySquare.SquareName.Substring(1));

        int attackColIndex = Utilities.GetColumnIndex(attackSquare.SquareName.Substring(0, 1));
        int attackRow = int.Parse(attackSquare.SquareName.Substring(1));

        int colDiff = attackColIndex - myColIndex;
        int colDir = colDiff < 0 ? -1 : 1;

        int rowDiff = attackRow - myRow;
        int rowDir = rowDiff < 0 ? -1 : 1;

        // The target is on a diagonal when the absolute column and row distances match. From
        // column 2, row 1 to column 5, row 4 both are 3, so the squares at steps 1 and 2 are
        // tested.
        if (colDiff * colDir == rowDiff * rowDir) {
            for (int i = 1; i < colDiff * colDir; i++) {
                Square searchSquare = GetSquareByName(GameConstants.COLUMN_NAMES[myColIndex + (i * colDir)] + (myRow + (i * rowDir)));
                if (searchSquare.Equals(hurdleSquare) || ((!searchSquare.Equals(ignoreSquare1)) && (!searchSquare.Equals(ignoreSquare2)) && searchSquare.CurrentPawn != null)) {
                    result = false;
                }
            }
        } else {
            result = false;
        }

        return result;
    }

    /// <summary>
    /// True for an L-shaped jump of two and one in either order, ignoring pieces in between.
    /// </summary>
    private bool canKnightAttackSquare(SinglePawn pawn, Square attackSquare) {
        int myColIndex = Utilities.GetColumnIndex(pawn.MySquare.SquareName.Substring(0, 1));
        int myRow = int.Parse(pawn.MySquare.SquareName.Substring(1));

        int attackColIndex = Utilities.GetColumnIndex(attackSquare.SquareName.Substring(0, 1));
        int attackRow = int.Parse(attackSquare.SquareName.Substring(1));

        int colDiff = Math.Abs((attackColIndex - myColIndex));
        int rowDiff = Math.Abs((attackRow - myRow));

        return ((colDiff == 2 && rowDiff == 1) || (colDiff == 1 && rowDiff == 2));
    }

    /// <summary>
    /// Rook reach or bishop reach with the same blocker and ignore squares.
    /// </summary>
    private bool canQueenAttackSquare(SinglePawn pawn, Square attackSquare, Square hurdleSquare, Square ignoreSquare1 = null, Square ignoreSquare2 = null) {
        return canRookAttackSquare(pawn, attackSquare, hurdleSquare, ignoreSquare1, ignoreSquare2) || canBishopAttackSquare(pawn, attackSquare, hurdleSquare, ignoreSquare1, ignoreSquare2);
    }

    /// <summary>
    /// True for a distance of at most one in each direction, including zero.
    /// </summary>
    private Boolean canKingAttackSquare(SinglePawn pawn, Square attackSquare) {
        int myColIndex = Utilities.GetColumnIndex(pawn.MySquare.SquareName.Substring(0, 1));
        int myRow = int.Parse(pawn.MySquare.SquareName.Substring(1));

        int attackColIndex = Utilities.GetColumnIndex(attackSquare.SquareName.Substring(0, 1));
        int attackRow = int.Parse(attackSquare.SquareName.Substring(1));

        int colDiff = Math.Abs((attackColIndex - myColIndex));
        int rowDiff = Math.Abs((attackRow - myRow));

        return ((colDiff == 0 || colDiff == 1) && (rowDiff == 0 || rowDiff == 1));
    }

    /// <summary>
    /// Squares accepted by the last highlighting pass. validateSquareAndHighlight and the castling
    /// checks fill it, clearAllHighlights empties it, and OpponentHasMove reads its count.
    /// </summary>
    private List<Square> highlightedSquareList = new List<Square>();
}
