/*
 * Static helpers for a chess app. The main job is turning one algebraic move into the position
 * that follows it, written as an extended FEN string. The same class also validates login ids,
 * formats times and dates, saves and loads local files, and opens popups. For a move, GetMoveFEN
 * gets a board matrix from GetBoardMatrix and works out the from-square. Pawn moves are handled
 * inline; piece moves go through GetFromSquareName and a finder for each piece type, and those
 * finders call hasCheck to skip a candidate whose move would leave its own king attacked.
 * GetFenFromTheMove then applies the move, updates castling, en passant and the counters, and
 * writes the matrix back out with the notation, the from-to name and an annotation appended as
 * extra fields. Every chess method shares one matrix convention: row 0 is the rank listed last in
 * the FEN, and an empty square holds "".
 */
using CommonLib;
using Messages;
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>
/// Holds no instance state. Every member is static or const, so methods can be called in any order,
/// and the chess helpers are linked only by the matrix and extended-FEN formats they pass to each
/// other.
/// </summary>
class Utilities
{
	/// <summary>
	/// Positions inside each moveList entry: index 0 holds the first half-move string of a row, or
	/// "..." when there is none, and index 1 holds the second, or null when there is none.
	/// </summary>
	public const int MOVE_NAME_INDEX = 0;
	public const int MOVE_NOTATION_INDEX = 1;

	/// <summary>
	/// Splits a list of move rows into two parallel lists, move names and move notations, in play
	/// order; the result's element 0 is the names and element 1 is the notations.
	/// </summary>
	public static List<List<String>> GetMoveNameNotations(List<String[]> moveList)
	{
		List<List<String>> moveNameNotationList = new List<List<string>>();
		int listLen = moveList.Count;
		List<String> moveNameList = new List<string>();
		List<String> moveNotationList = new List<string>();
		for (int i = 0; i < listLen; i++)
		{
			String moveName = moveList[i][MOVE_NAME_INDEX];
			String moveNotation = moveList[i][MOVE_NOTATION_INDEX];
			// "..." marks a row whose first half-move is absent, so nothing is added for it and
			// the two lists stay aligned.
			if (!"...".Equals(moveName))
			{
				// Each string is an extended FEN as built by GetFenFromTheMove, where field 6 is
				// the notation as written and field 7 is the from-to name such as "e2e4".
				String[] moveValues = moveName.Split(' ');
				moveNameList.Add(moveValues[7]);
				moveNotationList.Add(moveValues[6]);
			}
			if (moveNotation != null)
			{
				String[] notationValues = moveNotation.Split(' ');
				moveNameList.Add(notationValues[7]);
				moveNotationList.Add(notationValues[6]);
			}
		}
		// The names list must be added first and the notations second, because callers read them
		// back by position.
		moveNameNotationList.Add(moveNameList);
		moveNameNotationList.Add(moveNotationList);
		return moveNameNotationList;
	}

	/*
	 * To parse the FEN and update the boardMatrix
	 */
	public static string[,] GetBoardMatrix(string fen)
	{
		// Row index TOTAL_ROWS-1 receives the first FEN rank, so row 0 ends up as the rank FEN
		// lists last.
		string[,] boardMatrix = new string[GameConstants.TOTAL_ROWS, GameConstants.TOTAL_COLUMNS];
		// Only the piece-placement field, before the first space, is parsed; its ranks are
		// separated by '/'.
		string[] fenBoardData = fen.Split(' ')[0].Split('/');
		int boardMatrixRowPos = GameConstants.TOTAL_ROWS - 1;
		// i walks the FEN ranks forward while boardMatrixRowPos walks the matrix rows downward, so
		// both advance together.
		for (int i = 0, j; boardMatrixRowPos >= 0; boardMatrixRowPos--, i++)
		{
			char[] fenRowData = fenBoardData[i].ToCharArray();
			// m indexes characters of the FEN rank, separately from the column, because one digit
			// covers several columns.
			for (int boardMatrixColPos = 0, m = 0; boardMatrixColPos < GameConstants.TOTAL_COLUMNS; boardMatrixColPos++, m++)
			{
				string val = fenRowData[m] + "";
				// A letter is a piece and is stored as-is, so uppercase and lowercase stay
				// distinct in the matrix.
				if (Regex.IsMatch(val, "[a-zA-Z]"))
				{
					boardMatrix[boardMatrixRowPos, boardMatrixColPos] = val;
				}
				else
				{
					// A digit means that many empty squares; each one is filled with "" rather
					// than left null, so later Equals and Length calls on any cell work.
					int len = int.Parse(val);
					for (j = boardMatrixColPos; j < boardMatrixColPos + len; j++)
					{
						boardMatrix[boardMatrixRowPos, j] = "";
					}
					// Jumps the column past the run. For example, "3p4" fills columns 0–2 with "",
					// puts "p" in column 3, and fills columns 4–7 with ""; the loop's own
					// increment supplies the last step of each jump.
					boardMatrixColPos += len - 1;
				}
			}
		}
		return boardMatrix;
	}

	/// <summary>
	/// Prefixes the output with the FEN, then prints the parsed matrix through the overload below.
	/// </summary>
	public static string PrintBoard(string fen)
	{
		string printData = "FEN : " + fen + "\n";
		return PrintBoard(GetBoardMatrix(fen), printData);
	}

	public static string PrintBoard(string[,] boardMatrix, string printData = "")
	{
		// Prints from the top row down so the layout matches FEN order; an empty cell shows as "-"
		// and cells are tab-separated. The text is logged and also returned.
		for (int i = GameConstants.TOTAL_ROWS - 1; i >= 0; i--)
		{
			string rowData = "";
			for (int j = 0; j < GameConstants.TOTAL_COLUMNS; j++)
			{
				rowData += (boardMatrix[i, j].Length > 0 ? boardMatrix[i, j] : "-") + "\t";
			}
			printData += rowData + "\n";
		}
		Debug.Log(printData);
		return printData;
	}

	/*
	 *  Function to get the FEN from the next given move in node.
	 */
	public static string GetMoveFEN(string fen, string moveNotation, bool isFirstMove, string[,] boardMatrix = null, string moveAnnotation = "-", bool isSingleSideMove = false)
	{
		if (boardMatrix == null)
		{
			boardMatrix = GetBoardMatrix(fen);
		}
		// Convert the Notation
		int movesLen = moveNotation.Length;
		string moveName = "";
		// Field 0 of fen is the placement and field 1 the side to move; GetFenFromTheMove also
		// reads fields 2–5, so fen needs all six standard fields.
		string[] fenSplit = fen.Split(' ');
		// true -> white ; false -> black
		bool whiteSideMove = fenSplit[1].Equals("w");

		// Castling is recognised with either the digit zero or the letter O. The king's
		// from-square is found on the mover's home row and its destination is the c or g file; for
		// example, white kingside gives "e1g1" when the king stands on e1.
		if (moveNotation.Contains("0-0") || moveNotation.Contains("O-O"))
		{
			int rowIndex = 0;
			string king = "K";
			if (!whiteSideMove)
			{
				rowIndex = GameConstants.TOTAL_ROWS - 1;
				king = "k";
			}
			// Check if it's 0-0-0
			string destinationColumn = (moveNotation.Contains("0-0-0") || moveNotation.Contains("O-O-O")) ? "c" : "g";
			moveName = GameConstants.COLUMN_NAMES[GetPawnCol(rowIndex, king, boardMatrix)] + (rowIndex + 1) + destinationColumn + (rowIndex + 1);
			// The original notation is passed on so GetFenFromTheMove can tell this king move is
			// castling and move the rook too.
			return GetFenFromTheMove(boardMatrix, fenSplit, moveName, moveNotation, isFirstMove, moveAnnotation, isSingleSideMove);
		}

		//Format for destination row and column
		string notation = "";
		char[] movesCharArr = moveNotation.ToCharArray();
		// Keeps only files, the piece letters R, B, N, K, Q, digits 0–8 and nothing else, so
		// capture marks, check signs and '=' are removed. For example, "Nxf3+" becomes "Nf3" and
		// "e8=Q" becomes "e8Q".
		for (int i = 0; i < movesLen; i++)
		{
			if (Regex.IsMatch(movesCharArr[i] + "", "[a-hRBNKQ0-8]"))
			{
				notation += movesCharArr[i];
			}
		}
		movesLen = notation.Length;
		//If the first one is a letter, then it's a pawn move
		string firstChar = notation.Substring(0, 1);
		string secondChar = notation.Substring(1, 1);
		// A lowercase file as the first character means a pawn move, because pieces start with an
		// uppercase letter.
		if (Regex.IsMatch(firstChar, "[a-h]"))
		{
			int colValue = 0;
			int rowValue = 0;
			int sourceRowValue = 0;
			string destinationSquare;
			//Check if the notation says the column for the source pawn
			if (Regex.IsMatch(secondChar, "[a-h]"))
			{
				string lastChar = notation.Substring(2, 1);
				GetColumnIndex(secondChar);
				sourceRowValue = int.Parse(lastChar);
				colValue = GetColumnIndex(firstChar) + 1;
				rowValue = whiteSideMove ? (sourceRowValue - 1) : (sourceRowValue + 1);
				destinationSquare = secondChar + lastChar;
			}
			else
			{
				// For a plain pawn push, sourceRowValue actually holds the destination rank read
				// from the notation.
				int _colValue = GetColumnIndex(firstChar) + 1;
				sourceRowValue = int.Parse(secondChar);
				colValue = _colValue;
				if (whiteSideMove)
				{
					// For white, the code looks one rank below the destination for its own pawn.
					// With "e4" it checks e3: a "P" there gives "e3e4", otherwise the move is
					// taken as the double step "e2e4".
					rowValue = sourceRowValue - (("P".Equals(boardMatrix[sourceRowValue - 2, colValue - 1])) ? 1 : 2);
				}
				else
				{
					// For black, the matrix index sourceRowValue is the rank just above the
					// destination. With "e5" it checks e6 for "p", otherwise it assumes "e7e5".
					rowValue = sourceRowValue + (("p".Equals(boardMatrix[sourceRowValue, colValue - 1])) ? 1 : 2);
				}
				destinationSquare = firstChar + secondChar;
			}
			//Get the piece type the pawn was promoted to
			string lastCharStr = notation.Substring(notation.Length - 1, 1);
			// A trailing piece letter is a promotion and is appended in lowercase, so "e8Q" yields
			// "e7e8q"; GetFenFromTheMove later recases it for the mover's side.
			if (Regex.IsMatch(lastCharStr, "[RNBQ]"))
			{
				destinationSquare += lastCharStr.ToLower();
			}
			moveName = "" + GameConstants.COLUMN_NAMES[colValue - 1] + rowValue + destinationSquare;
		}
		else
		{
			// For a piece move the last two characters are the destination. The from-square is put
			// in front of it; if no piece is found the prefix is "", and moveName is then only two
			// characters long.
			string moveNotationKey = notation.Substring(notation.Length - 2);
			moveName = GetFromSquareName(notation, moveNotationKey, whiteSideMove, boardMatrix, fen) + moveNotationKey;
		}

		return GetFenFromTheMove(boardMatrix, fenSplit, moveName, moveNotation, isFirstMove, moveAnnotation, isSingleSideMove);
	}

	//This method is to get the square the piece existed before it made the move
	private static string GetFromSquareName(string moveNotation, string destinationSquare, bool isWhiteMove, string[,] boardMatrix, string currentFen)
	{
		// Five filtered characters carry the full from-square, as in "Ng1f3", so that square is
		// taken directly without checking the board.
		if (moveNotation.Length == 5)
		{
			return moveNotation.Substring(1, 2);
		}
		string movePawn = moveNotation.Substring(0, 1);
		if (!isWhiteMove)
		{
			// The matrix stores black pieces in lowercase, so the letter is lowered to match
			// black's pieces.
			movePawn = movePawn.ToLower();
		}
		//Handling the unique KING move
		if ("K".Equals(movePawn.ToUpper()))
		{
			// A king needs no disambiguation or pin test, because each side has only one king.
			return GetKingSourceSquare(movePawn, destinationSquare, boardMatrix);
		}
		//To get the square where one or more of same type of pawn existed and resulted move falls in the notation
		string conflictResolver = "";
		// Four characters, as in "Nbd2" or "R1e2", mean character 1 is a file or rank that picks
		// between two pieces that could both make the move.
		if (moveNotation.Length == 4)
		{
			conflictResolver = moveNotation.Substring(1, 1);
		}
		switch (movePawn)
		{
			case "N":
			case "n":
				return GetKnightSourceSquare(movePawn, destinationSquare, boardMatrix, currentFen, conflictResolver);
			case "B":
			case "b":
				return GetBishopSourceSquare(movePawn, destinationSquare, boardMatrix, currentFen, conflictResolver);
			case "R":
			case "r":
				return GetRookSourceSquare(movePawn, destinationSquare, boardMatrix, currentFen, conflictResolver);
			case "Q":
			case "q":
				// A queen is tried along diagonals first and then along files and ranks; the first
				// match wins.
				string bishopMoveName = GetBishopSourceSquare(movePawn, destinationSquare, boardMatrix, currentFen, conflictResolver);
				if (bishopMoveName.Length > 0)
				{
					return bishopMoveName;
				}
				return GetRookSourceSquare(movePawn, destinationSquare, boardMatrix, currentFen, conflictResolver);
		}

		// Any other leading letter gives "", which makes GetFenFromTheMove receive a two-character
		// move name.
		return "";
	}

	//Note : Castling is taken care in the above step.
	private static string GetKingSourceSquare(string movePawn, string destinationSquare, string[,] boardMatrix)
	{
		// Looks at the eight squares around the destination in this order: the left column (lower,
		// same and upper row), the right column, then the squares directly below and above. Each
		// is bounds-checked before it is read.
		string destinationColumn = destinationSquare.Substring(0, 1);
		string destinationRow = destinationSquare.Substring(1, 1);
		int colValue = GetColumnIndex(destinationColumn);
		int rowValue = int.Parse(destinationRow) - 1;
		/*
		 * Checks any neighbour rows of the destination square for the King
		 */
		//Column value of KING should be between 0 and 7 in that case only, left or right columns are checked
		if (colValue > 0)
		{
			if (rowValue > 0 && movePawn.Equals(boardMatrix[rowValue - 1, colValue - 1]))
			{
				return GameConstants.COLUMN_NAMES[colValue - 1] + GameConstants.ROW_NAMES[rowValue - 1];
			}
			if (movePawn.Equals(boardMatrix[rowValue, colValue - 1]))
			{
				// The same-row case reuses the destination's rank text, since the row does not
				// change.
				return GameConstants.COLUMN_NAMES[colValue - 1] + destinationRow;
			}
			if (rowValue < (GameConstants.TOTAL_ROWS - 1) && movePawn.Equals(boardMatrix[rowValue + 1, colValue - 1]))
			{
				return GameConstants.COLUMN_NAMES[colValue - 1] + GameConstants.ROW_NAMES[rowValue + 1];
			}
		}
		if (colValue < (GameConstants.TOTAL_COLUMNS - 1))
		{
			if (rowValue > 0 && movePawn.Equals(boardMatrix[rowValue - 1, colValue + 1]))
			{
				return GameConstants.COLUMN_NAMES[colValue + 1] + GameConstants.ROW_NAMES[rowValue - 1];
			}
			if (movePawn.Equals(boardMatrix[rowValue, colValue + 1]))
			{
				return GameConstants.COLUMN_NAMES[colValue + 1] + destinationRow;
			}
			if (rowValue < (GameConstants.TOTAL_ROWS - 1) && movePawn.Equals(boardMatrix[rowValue + 1, colValue + 1]))
			{
				return GameConstants.COLUMN_NAMES[colValue + 1] + GameConstants.ROW_NAMES[rowValue + 1];
			}
		}
		if (rowValue > 0 && movePawn.Equals(boardMatrix[rowValue - 1, colValue]))
		{
			return GameConstants.COLUMN_NAMES[colValue] + GameConstants.ROW_NAMES[rowValue - 1];
		}
		if (rowValue < (GameConstants.TOTAL_ROWS - 1) && movePawn.Equals(boardMatrix[rowValue + 1, colValue]))
		{
			return GameConstants.COLUMN_NAMES[colValue] + GameConstants.ROW_NAMES[rowValue + 1];
		}
		// "" when no king of that colour is adjacent to the destination.
		return "";
	}

	private static string GetKnightSourceSquare(string movePawn, string destinationSquare, string[,] boardMatrix, string currentFen, string conflictResolver)
	{
		string destinationColumn = destinationSquare.Substring(0, 1);
		string destinationRow = destinationSquare.Substring(1, 1);
		int colValue = GetColumnIndex(destinationColumn);
		int rowValue = int.Parse(destinationRow) - 1;
		/*
		 * Knight moves in a different way, it's combination of 2 and 1 or 1 and 2
		 */

		//Check for valid conflict resolver
		if(conflictResolver.Length > 0)
		{
			// With a rank given, a knight two rows away must be one column off, and one row away
			// must be two columns off. For "N1d2", the rank-1 row is one row from d2, so it is two
			// columns off and b1 and f1 are tested.
			if (Regex.IsMatch(conflictResolver, "[1-8]"))
			{
				int sourceRowValue = int.Parse(conflictResolver) - 1;
				int invalidMoveCol = Math.Abs(sourceRowValue - rowValue) % 2 == 0 ? 1 : 2;
				if ((colValue - invalidMoveCol) >= 0 && movePawn.Equals(boardMatrix[sourceRowValue, colValue - invalidMoveCol]))
				{
					return GameConstants.COLUMN_NAMES[colValue - invalidMoveCol] + conflictResolver;
				}
				if ((colValue + invalidMoveCol) < GameConstants.TOTAL_COLUMNS && movePawn.Equals(boardMatrix[sourceRowValue, colValue + invalidMoveCol]))
				{
					return GameConstants.COLUMN_NAMES[colValue + invalidMoveCol] + conflictResolver;
				}
			}
			else
			{
				// With a file given, the same 1-or-2 rule is applied to rows: a file one column
				// away needs a two-row offset, and two columns away needs a one-row offset.
				int sourceColValue = GetColumnIndex(conflictResolver);
				int invalidMoveRow = Math.Abs(sourceColValue - colValue) % 2 == 0 ? 1 : 2;
				if ((rowValue - invalidMoveRow) >= 0 && movePawn.Equals(boardMatrix[rowValue - invalidMoveRow, sourceColValue]))
				{
					return conflictResolver + GameConstants.ROW_NAMES[rowValue - invalidMoveRow];
				}
				if ((rowValue + invalidMoveRow) < GameConstants.TOTAL_ROWS && movePawn.Equals(boardMatrix[rowValue + invalidMoveRow, sourceColValue]))
				{
					return conflictResolver + GameConstants.ROW_NAMES[rowValue + invalidMoveRow];
				}
			}
			// When a disambiguator is present but matches nothing, the result is "" and the full
			// search below is not tried.
			return "";
		}

		// The full search tests up to eight knight squares around the destination. Each candidate
		// is also passed to hasCheck, so a pinned knight is skipped in favour of another that can
		// legally move.
		if (colValue > 0)//Check if the destination column has 1 column on left
		{
			//Left side top two rows
			if (rowValue > 1 && movePawn.Equals(boardMatrix[rowValue - 2, colValue - 1]) && !hasCheck(movePawn, currentFen, rowValue - 2, colValue - 1, rowValue, colValue))
			{
				return GameConstants.COLUMN_NAMES[colValue - 1] + GameConstants.ROW_NAMES[rowValue - 2];
			}
			//Left side bottom two rows
			if (rowValue < GameConstants.TOTAL_ROWS - 2 && movePawn.Equals(boardMatrix[rowValue + 2, colValue - 1]) && !hasCheck(movePawn, currentFen, rowValue + 2, colValue - 1, rowValue, colValue))
			{
				return GameConstants.COLUMN_NAMES[colValue - 1] + GameConstants.ROW_NAMES[rowValue + 2];
			}
			if (colValue > 1)//Check if the destination column has 2 columns on left
			{
				if (rowValue > 0 && movePawn.Equals(boardMatrix[rowValue - 1, colValue - 2]) && !hasCheck(movePawn, currentFen, rowValue - 1, colValue - 2, rowValue, colValue))
				{
					return GameConstants.COLUMN_NAMES[colValue - 2] + GameConstants.ROW_NAMES[rowValue - 1];
				}
				if (rowValue < GameConstants.TOTAL_ROWS - 1 && movePawn.Equals(boardMatrix[rowValue + 1, colValue - 2]) && !hasCheck(movePawn, currentFen, rowValue + 1, colValue - 2, rowValue, colValue))
				{
					return GameConstants.COLUMN_NAMES[colValue - 2] + GameConstants.ROW_NAMES[rowValue + 1];
				}
			}
		}

		if (colValue < GameConstants.TOTAL_COLUMNS - 1)//Check if the destination column has 1 column on right
		{
			//Right side top two rows
			if (rowValue > 1 && movePawn.Equals(boardMatrix[rowValue - 2, colValue + 1]) && !hasCheck(movePawn, currentFen, rowValue - 2, colValue + 1, rowValue, colValue))
			{
				return GameConstants.COLUMN_NAMES[colValue + 1] + GameConstants.ROW_NAMES[rowValue - 2];
			}
			//Right side bottom two rows
			if (rowValue < GameConstants.TOTAL_ROWS - 2 && movePawn.Equals(boardMatrix[rowValue + 2, colValue + 1]) && !hasCheck(movePawn, currentFen, rowValue + 2, colValue + 1, rowValue, colValue))
			{
				return GameConstants.COLUMN_NAMES[colValue + 1] + GameConstants.ROW_NAMES[rowValue + 2];
			}
			if (colValue < GameConstants.TOTAL_COLUMNS - 2)//Check if the destination column has 2 columns on right
			{
				if (rowValue > 0 && movePawn.Equals(boardMatrix[rowValue - 1, colValue + 2]) && !hasCheck(movePawn, currentFen, rowValue - 1, colValue + 2, rowValue, colValue))
				{
					return GameConstants.COLUMN_NAMES[colValue + 2] + GameConstants.ROW_NAMES[rowValue - 1];
				}
				if (rowValue < GameConstants.TOTAL_ROWS - 1 && movePawn.Equals(boardMatrix[rowValue + 1, colValue + 2]) && !hasCheck(movePawn, currentFen, rowValue + 1, colValue + 2, rowValue, colValue))
				{
					return GameConstants.COLUMN_NAMES[colValue + 2] + GameConstants.ROW_NAMES[rowValue + 1];
				}
			}
		}
		return "";
	}

	private static string GetBishopSourceSquare(string movePawn, string destinationSquare, string[,] boardMatrix, string currentFen, string conflictResolver)
	{
		string destinationColumn = destinationSquare.Substring(0, 1);
		string destinationRow = destinationSquare.Substring(1, 1);
		int destinationColIndex = GetColumnIndex(destinationColumn);
		int destinationRowIndex = int.Parse(destinationRow) - 1;

		//Check for valid conflict resolver
		if (conflictResolver.Length > 0)
		{
			// On a diagonal the column distance equals the row distance, so a given rank fixes two
			// possible source columns, left and right; a given file fixes two possible rows in the
			// same way.
			if (Regex.IsMatch(conflictResolver, "[1-8]"))
			{
				int sourceRowValue = int.Parse(conflictResolver) - 1;
				int colMoveCount = Math.Abs(sourceRowValue - destinationRowIndex);
				if ((destinationColIndex - colMoveCount) >= 0 && movePawn.Equals(boardMatrix[sourceRowValue, destinationColIndex - colMoveCount]))
				{
					return GameConstants.COLUMN_NAMES[destinationColIndex - colMoveCount] + conflictResolver;
				}
				if ((destinationColIndex + colMoveCount) < GameConstants.TOTAL_COLUMNS && movePawn.Equals(boardMatrix[sourceRowValue, destinationColIndex + colMoveCount]))
				{
					return GameConstants.COLUMN_NAMES[destinationColIndex + colMoveCount] + conflictResolver;
				}
			}
			else
			{
				int sourceColValue = GetColumnIndex(conflictResolver);
				int colMoveCount = Math.Abs(sourceColValue - destinationColIndex);
				if ((destinationRowIndex - colMoveCount) >= 0 && movePawn.Equals(boardMatrix[destinationRowIndex - colMoveCount, sourceColValue]))
				{
					return conflictResolver + GameConstants.ROW_NAMES[destinationRowIndex - colMoveCount];
				}
				if ((destinationRowIndex + colMoveCount) < GameConstants.TOTAL_ROWS && movePawn.Equals(boardMatrix[destinationRowIndex + colMoveCount, sourceColValue]))
				{
					return conflictResolver + GameConstants.ROW_NAMES[destinationRowIndex + colMoveCount];
				}
			}
			// A disambiguator that matches nothing returns "" and does not fall back to the ray
			// search.
			return "";
		}

		//Check in the bottom right till top left corner
		for (int row = destinationRowIndex - 1, col = destinationColIndex - 1; row >= 0 && col >= 0; row--, col--)
		{
			if (boardMatrix[row, col].Equals(movePawn) && !hasCheck(movePawn, currentFen, row, col, destinationRowIndex, destinationColIndex))
			{
				return GameConstants.COLUMN_NAMES[col] + GameConstants.ROW_NAMES[row];
			}
			if (boardMatrix[row, col].Length > 0)
			{
				break;
			}
		}
		//Check in the top right till bottom left corner
		for (int row = destinationRowIndex + 1, col = destinationColIndex - 1; row < GameConstants.TOTAL_ROWS && col >= 0; row++, col--)
		{
			if (boardMatrix[row, col].Equals(movePawn) && !hasCheck(movePawn, currentFen, row, col, destinationRowIndex, destinationColIndex))
			{
				return GameConstants.COLUMN_NAMES[col] + GameConstants.ROW_NAMES[row];
			}
			if (boardMatrix[row, col].Length > 0)
			{
				break;
			}
		}
		//Check in the top left corner till bottom right corner
		for (int row = destinationRowIndex + 1, col = destinationColIndex + 1; row < GameConstants.TOTAL_ROWS && col < GameConstants.TOTAL_COLUMNS; row++, col++)
		{
			if (boardMatrix[row, col].Equals(movePawn) && !hasCheck(movePawn, currentFen, row, col, destinationRowIndex, destinationColIndex))
			{
				return GameConstants.COLUMN_NAMES[col] + GameConstants.ROW_NAMES[row];
			}
			if (boardMatrix[row, col].Length > 0)
			{
				break;
			}
		}
		//Check in the bottom left corner till top right corner
		for (int row = destinationRowIndex - 1, col = destinationColIndex + 1; row >= 0 && col < GameConstants.TOTAL_COLUMNS; row--, col++)
		{
			if (boardMatrix[row, col].Equals(movePawn) && !hasCheck(movePawn, currentFen, row, col, destinationRowIndex, destinationColIndex))
			{
				return GameConstants.COLUMN_NAMES[col] + GameConstants.ROW_NAMES[row];
			}
			if (boardMatrix[row, col].Length > 0)
			{
				break;
			}
		}
		return "";
	}

	private static string GetRookSourceSquare(string movePawn, string destinationSquare, string[,] boardMatrix, string currentFen, string conflictResolver)
	{
		string destinationColumn = destinationSquare.Substring(0, 1);
		string destinationRow = destinationSquare.Substring(1, 1);
		int colValue = GetColumnIndex(destinationColumn);
		int rowValue = int.Parse(destinationRow) - 1;

		//Check for valid conflict resolver
		if (conflictResolver.Length > 0)
		{
			if (Regex.IsMatch(conflictResolver, "[1-8]"))
			{
				int sourceRowValue = int.Parse(conflictResolver) - 1;
				// A rank disambiguator is only checked in the destination's column at that rank.
				if (movePawn.Equals(boardMatrix[sourceRowValue, colValue]))
				{
					return GameConstants.COLUMN_NAMES[colValue] + conflictResolver;
				}
			}
			else
			{
				int sourceColIndex = GetColumnIndex(conflictResolver);
				// A file disambiguator is checked on the destination row first, then the
				// destination column is scanned both ways until the first blocker.
				if (movePawn.Equals(boardMatrix[rowValue, sourceColIndex]))
				{
					return conflictResolver + GameConstants.ROW_NAMES[rowValue];
				}

				for (int row = rowValue - 1; row >= 0; row--)
				{
					if (boardMatrix[row, colValue].Equals(movePawn) && !hasCheck(movePawn, currentFen, row, colValue, rowValue, colValue))
					{
						return destinationColumn + GameConstants.ROW_NAMES[row];
					}
					if (boardMatrix[row, colValue].Length > 0)
					{
						break;
					}
				}
				for (int row = rowValue + 1; row < GameConstants.TOTAL_ROWS; row++)
				{
					if (boardMatrix[row, colValue].Equals(movePawn) && !hasCheck(movePawn, currentFen, row, colValue, rowValue, colValue))
					{
						return destinationColumn + GameConstants.ROW_NAMES[row];
					}
					if (boardMatrix[row, colValue].Length > 0)
					{
						break;
					}
				}
			}

			return "";
		}

		//Check above rows
		for (int row = rowValue - 1; row >= 0; row--)
		{
			if (boardMatrix[row, colValue].Equals(movePawn) && !hasCheck(movePawn, currentFen, row, colValue, rowValue, colValue))
			{
				return destinationColumn + GameConstants.ROW_NAMES[row];
			}
			if (boardMatrix[row, colValue].Length > 0)
			{
				break;
			}
		}
		//Check Below row
		for (int row = rowValue + 1; row < GameConstants.TOTAL_ROWS; row++)
		{
			if (boardMatrix[row, colValue].Equals(movePawn) && !hasCheck(movePawn, currentFen, row, colValue, rowValue, colValue))
			{
				return destinationColumn + GameConstants.ROW_NAMES[row];
			}
			if (boardMatrix[row, colValue].Length > 0)
			{
				break;
			}
		}

		//Check right side columns
		for (int cols = colValue + 1; cols < GameConstants.TOTAL_COLUMNS; cols++)
		{
			if (boardMatrix[rowValue, cols].Equals(movePawn) && !hasCheck(movePawn, currentFen, rowValue, cols, rowValue, colValue))
			{
				return GameConstants.COLUMN_NAMES[cols] + destinationRow;
			}
			if (boardMatrix[rowValue, cols].Length > 0)
			{
				break;
			}
		}
		//Check left side columns
		for (int cols = colValue - 1; cols >= 0; cols--)
		{
			if (boardMatrix[rowValue, cols].Equals(movePawn) && !hasCheck(movePawn, currentFen, rowValue, cols, rowValue, colValue))
			{
				return GameConstants.COLUMN_NAMES[cols] + destinationRow;
			}
			if (boardMatrix[rowValue, cols].Length > 0)
			{
				break;
			}
		}
		return "";
	}

	/// <summary>
	/// Returns true when moving movePawn from the source to the destination would leave the mover's
	/// own king attacked. currentFen is reparsed so that the caller's matrix is not changed by this
	/// trial move.
	/// </summary>
	private static bool hasCheck(string movePawn, string currentFen, int sourceRow, int sourceCol, int destinationRow, int destinationCol)
	{
		string[,] boardMatrix = GetBoardMatrix(currentFen);

		boardMatrix[sourceRow, sourceCol] = "";
		// The trial move clears the source and places the piece on the destination, removing
		// anything that was captured there.
		boardMatrix[destinationRow, destinationCol] = movePawn;

		string king = "k";
		string pawn = "P";
		string rook = "R";
		string knight = "N";
		string bishop = "B";
		string queen = "Q";

		// An uppercase mover is white, so its king is "K" and the attackers are the lowercase
		// pieces; the defaults cover a black mover.
		if (Regex.IsMatch(movePawn, "[A-Z]"))
		{
			king = "K";
			pawn = "p";
			rook = "r";
			knight = "n";
			bishop = "b";
			queen = "q";
		}
		// Finds the first cell holding the mover's king; the outer break stops the scan once a
		// column has been set.
		int kingRow = -1, kingCol = -1;
		for (int row = 0; row < GameConstants.TOTAL_ROWS; row++)
		{
			for (int col = 0; col < GameConstants.TOTAL_COLUMNS; col++)
			{
				if (boardMatrix[row, col].Equals(king))
				{
					kingRow = row;
					kingCol = col;
					break;
				}
			}

			if (kingCol > -1)
			{
				break;
			}
		}

		// Tests every opposing pawn, rook, knight, bishop and queen against the king square; the
		// opposing king is not considered as an attacker.
		for (int row = 0; row < GameConstants.TOTAL_ROWS; row++)
		{
			for (int col = 0; col < GameConstants.TOTAL_COLUMNS; col++)
			{
				if (pawn.Equals(boardMatrix[row, col]))
				{
					if (isPawnGivingCheck(row, col, kingRow, kingCol, boardMatrix))
					{
						return true;
					}
				}
				else if (rook.Equals(boardMatrix[row, col]))
				{
					if (isRookGivingCheck(row, col, kingRow, kingCol, boardMatrix))
					{
						return true;
					}
				}
				else if (knight.Equals(boardMatrix[row, col]))
				{
					if (isKnightGivingCheck(row, col, kingRow, kingCol))
					{
						return true;
					}
				}
				else if (bishop.Equals(boardMatrix[row, col]))
				{
					if (isBishopGivingCheck(row, col, kingRow, kingCol, boardMatrix))
					{
						return true;
					}
				}
				else if (queen.Equals(boardMatrix[row, col]))
				{
					// A queen attacks if either the straight-line test or the diagonal test
					// succeeds.
					if (isRookGivingCheck(row, col, kingRow, kingCol, boardMatrix) ||
						isBishopGivingCheck(row, col, kingRow, kingCol, boardMatrix))
					{
						return true;
					}
				}
			}
		}
		return false;
	}

	/// <summary>
	/// A pawn attacks one square diagonally forward. "P" moves toward higher row indexes, so it
	/// must sit below the king; "p" must sit above it.
	/// </summary>
	private static bool isPawnGivingCheck(int sourceRow, int sourceCol, int destRow, int destCol, string[,] boardMatrix)
	{
		return (Math.Abs(sourceCol - destCol) == 1) && (Math.Abs(sourceRow - destRow) == 1)
			&& ((("P".Equals(boardMatrix[sourceRow, sourceCol])) && sourceRow < destRow)
			|| (("p".Equals(boardMatrix[sourceRow, sourceCol])) && sourceRow > destRow));
	}

	private static bool isRookGivingCheck(int sourceRow, int sourceCol, int destRow, int destCol, string[,] boardMatrix)
	{
		// Swaps the ends so the loop always runs upward, then requires every square strictly
		// between them to be empty; the end squares themselves are not checked.
		if (sourceCol == destCol)
		{
			if (sourceRow > destRow)
			{
				int temp = sourceRow;
				sourceRow = destRow;
				destRow = temp;
			}
			for (int i = sourceRow + 1; i < destRow; i++)
			{
				if (boardMatrix[i, sourceCol].Length > 0)
				{
					return false;
				}
			}
			return true;
		}

		if (sourceRow == destRow)
		{
			if (sourceCol > destCol)
			{
				int temp = sourceCol;
				sourceCol = destCol;
				destCol = temp;
			}
			for (int i = sourceCol + 1; i < destCol; i++)
			{
				if (boardMatrix[sourceRow, i].Length > 0)
				{
					return false;
				}
			}
			return true;
		}
		// Pieces not on a shared file or rank never give this kind of check.
		return false;
	}

	private static bool isKnightGivingCheck(int sourceRow, int sourceCol, int destRow, int destCol)
	{
		int rowDiff = Math.Abs(sourceRow - destRow);
		int colDiff = Math.Abs(sourceCol - destCol);
		// Knight attacks are pure geometry and need no board, since a knight jumps over pieces.
		return (rowDiff == 1 && colDiff == 2) || (rowDiff == 2 && colDiff == 1);
	}

	private static bool isBishopGivingCheck(int sourceRow, int sourceCol, int destRow, int destCol, string[,] boardMatrix)
	{
		if (Math.Abs(sourceRow - destRow) == Math.Abs(sourceCol - destCol))
		{
			// Swaps both coordinates together so the walk always goes upward in rows; diag then
			// says whether columns rise or fall. For example, from (0,2) to (3,5) the squares
			// checked are (1,3) and (2,4).
			if (sourceRow > destRow)
			{
				int temp = sourceRow;
				sourceRow = destRow;
				destRow = temp;

				temp = sourceCol;
				sourceCol = destCol;
				destCol = temp;
			}
			int diag = sourceCol < destCol ? 1 : -1;
			for (int i = sourceRow + 1; i < destRow; i++)
			{
				if (boardMatrix[i, sourceCol + ((i - sourceRow) * diag)].Length > 0)
				{
					return false;
				}
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// Applies moveName to boardSetup in place, updates the FEN fields, and writes the result as
	/// nine space-separated fields: placement, side, castling, en passant, halfmove, fullmove,
	/// notation, move name and annotation.
	/// </summary>
	private static string GetFenFromTheMove(string[,] boardSetup, string[] fenSplit, string moveName, string moveNotation, bool isFirstMove, string moveAnnotation, bool isSingleSideMove)
	{
		// A move name shorter than four characters means its from-square could not be found, so
		// the move and its notation are logged.
		if (moveName.Length < 4)
		{
			Debug.Log(moveName + " : " + moveNotation);
		}

		string whoseSideMove = fenSplit[1];
		int fullMoveCounter = int.Parse(fenSplit[5]);
		string epSquare = fenSplit[3];
		string castlingAvailability = fenSplit[2];
		// The halfmove clock is raised now and set back to 0 below for any capture or pawn move.
		int halfMoveCounter = int.Parse(fenSplit[4]) + 1;


		string boardMatrix = "";
		string fromSquareLetterPos = moveName.Substring(0, 1);
		string fromSquareNumberPos = moveName.Substring(1, 1);
		string toSquareLetterPos = moveName.Substring(2, 1);
		string toSquareNumberPos = moveName.Substring(3, 1);

		int fromArrayRowPos = 0, fromArrayColPos = 0;
		int toArrayRowPos = 0, toArrayColPos = 0;
		bool isWhiteMove = "w".Equals(whoseSideMove);
		string possibleEpSqaure = "-";

		// Turns the rank and file characters of both squares into matrix indexes by looking them
		// up in ROW_NAMES and COLUMN_NAMES; a name that is not found leaves index 0.
		for (int row = 0; row < GameConstants.TOTAL_ROWS; row++)
		{
			if (GameConstants.ROW_NAMES[row].Equals(fromSquareNumberPos))
			{
				for (int col = 0; col < GameConstants.TOTAL_COLUMNS; col++)
				{
					if (GameConstants.COLUMN_NAMES[col].Equals(fromSquareLetterPos))
					{
						fromArrayRowPos = row;
						fromArrayColPos = col;
						break;
					}
				}
			}
			if (GameConstants.ROW_NAMES[row].Equals(toSquareNumberPos))
			{
				for (int col = 0; col < GameConstants.TOTAL_COLUMNS; col++)
				{
					if (GameConstants.COLUMN_NAMES[col].Equals(toSquareLetterPos))
					{
						toArrayRowPos = row;
						toArrayColPos = col;
					}
				}
			}
		}
		string pawn = boardSetup[fromArrayRowPos, fromArrayColPos];
		// A fifth character is the promotion piece; otherwise the moving piece keeps its own
		// letter. Either way it is recased for the mover, so "q" becomes "Q" for white.
		string promotedPawn = moveName.Length > 4 ? moveName.Substring(4, 1) : pawn;
		promotedPawn = isWhiteMove ? promotedPawn.ToUpper() : promotedPawn.ToLower();
		if (boardSetup[toArrayRowPos, toArrayColPos].Length > 0)
		{
			halfMoveCounter = 0;
			string capturedPiece = boardSetup[toArrayRowPos, toArrayColPos];
			// Capturing a rook on its starting corner removes that corner's castling right from
			// the opponent. For example, taking an "R" on h1 removes "K", and taking an "r" on a8
			// removes "q".
			if ((toArrayColPos == 0 || toArrayColPos == GameConstants.TOTAL_COLUMNS - 1)
				&& (("R".Equals(capturedPiece) && toArrayRowPos == 0) || ("r".Equals(capturedPiece) && toArrayRowPos == GameConstants.TOTAL_ROWS - 1)))
			{
				string lostRight = toArrayColPos == 0 ? "Q" : "K";
				castlingAvailability = castlingAvailability.Replace("R".Equals(capturedPiece) ? lostRight : lostRight.ToLower(), "");
			}
		}
		// The destination is written before the source is cleared; together they move the piece
		// and replace any captured piece.
		boardSetup[toArrayRowPos, toArrayColPos] = promotedPawn;
		boardSetup[fromArrayRowPos, fromArrayColPos] = "";
		if ("P".Equals(pawn.ToUpper()))
		{
			halfMoveCounter = 0;
			//Handle en passant capture
			if (moveName.Substring(2).Equals(epSquare))
			{
				boardSetup[fromArrayRowPos, toArrayColPos] = "";
			} else if (Math.Abs(toArrayRowPos - fromArrayRowPos) > 1)//Pawn moved 2 squares forward in its first chance
			{
				string inFrontTarget = isWhiteMove ? "p" : "P";
				if ((toArrayColPos > 0 && inFrontTarget.Equals(boardSetup[toArrayRowPos, toArrayColPos - 1]))
					|| toArrayColPos < (GameConstants.TOTAL_COLUMNS - 1) && inFrontTarget.Equals(boardSetup[toArrayRowPos, toArrayColPos + 1]))
				{
					possibleEpSqaure = GameConstants.COLUMN_NAMES[toArrayColPos] + GameConstants .ROW_NAMES[(fromArrayRowPos + toArrayRowPos) / 2];
				}
			}
		}else if ("K".Equals(pawn.ToUpper()))
		{
			/*
			 * Castling move detected
			 */
			if (moveNotation.Contains("0-0") || moveNotation.Contains("O-O")) {
				string rook = isWhiteMove ? "R" : "r";
				int rookIndex = 0;
				int rookMoveTo = 5;//f1/f8
				//0-0-0
				if (moveNotation.Contains("0-0-0") || moveNotation.Contains("O-O-O"))
				{
					for (int col = fromArrayColPos - 1; col >= 0; col--)
					{
						if (rook.Equals(boardSetup[fromArrayRowPos, col]))
						{
							rookIndex = col;
							break;
						}
					}
					rookMoveTo = 3;
				}
				else
				{
					for (int col = fromArrayColPos + 1; col < GameConstants.TOTAL_COLUMNS; col++)
					{
						if (rook.Equals(boardSetup[fromArrayRowPos, col]))
						{
							rookIndex = col;
							break;
						}
					}
				}
				boardSetup[fromArrayRowPos, rookMoveTo] = boardSetup[fromArrayRowPos, rookIndex];
				boardSetup[fromArrayRowPos, rookIndex] = "";
			}
			// Any king move, castling or not, removes both of the mover's castling rights: the
			// first Replace removes the king's own letter and the second removes the queenside
			// letter.
			castlingAvailability = castlingAvailability.Replace(pawn, "");
			castlingAvailability = castlingAvailability.Replace(isWhiteMove ? "Q" : "q", "");
		} else if ("R".Equals(pawn.ToUpper()))
		{
			// A rook leaving its home row loses castling only for its side of the king. kingRow
			// actually holds the king's column on that row, and a rook to its left loses the
			// queenside right.
			if (isWhiteMove && fromArrayRowPos == 0)
			{
				if (castlingAvailability.Contains("K") || castlingAvailability.Contains("Q"))
				{
					int kingRow = 0;
					for (int row = 0; row < GameConstants.TOTAL_COLUMNS; row++)
					{
						if ("K".Equals(boardSetup[0, row]))
						{
							kingRow = row;
							break;
						}
					}
					if (fromArrayColPos < kingRow)
					{
						castlingAvailability = castlingAvailability.Replace("Q", "");
					}
					else
					{
						castlingAvailability = castlingAvailability.Replace("K", "");
					}
				}
			}
			else if (!isWhiteMove && fromArrayRowPos == (GameConstants.TOTAL_ROWS - 1))
			{
				if (castlingAvailability.Contains("k") || castlingAvailability.Contains("q"))
				{
					int kingRow = 0;
					for (int col = 0; col < GameConstants.TOTAL_COLUMNS; col++)
					{
						if ("k".Equals(boardSetup[(GameConstants.TOTAL_ROWS - 1), col]))
						{
							kingRow = col;
							break;
						}
					}
					if (fromArrayColPos < kingRow)
					{
						castlingAvailability = castlingAvailability.Replace("q", "");
					}
					else
					{
						castlingAvailability = castlingAvailability.Replace("k", "");
					}
				}
			}
		}

		// An empty castling field is written as "-", as FEN requires.
		if (castlingAvailability.Length == 0)
		{
			castlingAvailability = "-";
		}
		//Create fen
		for (int row = GameConstants.TOTAL_ROWS - 1, fullFen = 0; row >= 0; row--, fullFen++)
		{
			string rowFen = "";
			int count = 0;
			for (int column = 0, blankCounter = 0; column < GameConstants.TOTAL_COLUMNS; column++, blankCounter++)
			{
				string val = boardSetup[row, column];
				if (val == null || val.Length == 0)
				{
					count++;
				}
				else
				{
					if (count > 0)
					{
						rowFen += count;
					}
					count = 0;
					rowFen += val;
				}
			}
			if (count > 0)
			{
				rowFen += count;
			}
			boardMatrix += rowFen;
			if (row > 0)
			{
				boardMatrix += "/";
			}
		}
		// The template is only used for its field count of nine; none of its values are copied,
		// and field 0 stays unset because the placement is already in the output.
		String[] fenAssembly = ("rnbqkbnr/pppppppp/8/8/8/8/PPPPPPPP/RNBQKBNR w KQkq - 0 1 - - -").Split(' ');
		int FEN_TOTAL_PARTS = fenAssembly.Length;
		String[] fenParts = new String[FEN_TOTAL_PARTS];
		// The side to move normally switches; isSingleSideMove keeps the same side to move next.
		fenParts[1] = isSingleSideMove ? (isWhiteMove ? "w" : "b") : (isWhiteMove ? "b" : "w");
		// The full-move number stays the same when black moved or on the first move, and rises by
		// one after a white move otherwise.
		fenParts[5] = "" + (((isFirstMove) || "b".Equals(whoseSideMove)) ? fullMoveCounter : (fullMoveCounter + 1));
		fenParts[6] = moveNotation;
		fenParts[7] = moveName;
		fenParts[2] = castlingAvailability;
		fenParts[3] = possibleEpSqaure;
		fenParts[4] = "" + halfMoveCounter;
		fenParts[8] = moveAnnotation;
	
		// Appends fields 1 through 8 after the placement, each preceded by a space.
		for (int i = 1; i < FEN_TOTAL_PARTS; i++)
		{
			boardMatrix += " " + fenParts[i];
		}
		return boardMatrix;
	}

	/*
	 * Helper method to get the index of Column
	 */
	public static int GetColumnIndex(string columnName)
	{
		// Returns the position of columnName in COLUMN_NAMES, or -1 when it is not there.
		for (int col = 0; col < GameConstants.TOTAL_COLUMNS; col++)
		{
			if (GameConstants.COLUMN_NAMES[col].Equals(columnName))
			{
				return col;
			}
		}
		return -1;
	}

	private static int GetPawnCol(int rowIndex, string pawnName, string[,] boardMatrix)
	{
		// Returns the first column in the given row holding exactly pawnName, or -1 when there is
		// none; it is used to find the king for castling.
		for (int pawnCol = 0; pawnCol < GameConstants.TOTAL_COLUMNS; pawnCol++)
		{
			if (pawnName.Equals(boardMatrix[rowIndex, pawnCol]))
			{
				return pawnCol;
			}
		}
		return -1;
	}

	/// <summary>
	/// Returns either the cleaned id or a message that starts with "Error" and then the text to
	/// show. An empty input comes back unchanged.
	/// </summary>
	public static string ValidateLoginId(string loginId)
	{
		if (loginId.Length == 0)
		{
			return loginId;
		}
		//Remove Spaces
		loginId = loginId.Replace(" ", "");
		string parsedInfo;
		//If string has '@' its an email
		if (loginId.Contains("@"))
		{
			//Validate the email
			parsedInfo = ValidateEmail(loginId);
		}
		else if (Regex.Match(loginId, @"^(\+)?[0-9\-]*$").Success)
		{
			parsedInfo = ValidateMobile(loginId);
		}
		else
		{
			parsedInfo = "ErrorPlease enter a valid\nEmail Address or Mobile Number";
		}
		return parsedInfo;
	}

	//Validate Email is valid or not
	public static String ValidateEmail(String emailID)
	{
		emailID = emailID.Replace(" ", "").Trim();
		// An empty address is returned as valid. Otherwise it needs a local part, '@', a domain,
		// and a final dot followed by two to six letters.
		if (emailID.Length == 0 || Regex.Match(emailID, @"^[a-zA-Z0-9._%+-]+@[a-zA-Z0-9.-]+\.[a-zA-Z]{2,6}$").Success)
		{
			return emailID;
		}
		return "ErrorPlease enter a valid Email Address";
	}

	//Validate Mobile Number is valid or not
	public static String ValidateMobile(string mobileNumber)
	{
		string parsedInfo = "ErrorPlease enter a valid Mobile Number";
		mobileNumber = mobileNumber.Replace(" ", "").Trim();
		if (mobileNumber.Length == 0)
		{
			return mobileNumber;
		}
		// The length test counts '+' and '-' too, so it happens before they are removed.
		if (Regex.Match(mobileNumber, @"^(\+)?[0-9\-]*$").Success && mobileNumber.Length >= 10)
		{
			//Remove -
			mobileNumber = mobileNumber.Replace("-", "");
			//Remove +
			mobileNumber = mobileNumber.Replace("+", "");
			//Get the last 10 digit number
			mobileNumber = mobileNumber.Length >= 10 ? mobileNumber.Substring(mobileNumber.Length - 10) : mobileNumber;
			if (Regex.Match(mobileNumber, @"^[6789]\d{9}$").Success)
			{
				parsedInfo = mobileNumber;
			}
		}
		return parsedInfo;
	}

	public static Boolean ValidatePassword(string password)
	{
		string sep = " @ $ ! % * ? & # - + . < > [ ] { } ( ) ~ ^_ = ; : ,";
		// Every space in sep becomes a backslash, which escapes each symbol inside the regex
		// character class. The password must be at least six characters drawn from letters, digits
		// and those symbols.
		string validationString = "^[A-Za-z\\d" + sep.Replace(" ", @"\") + "]{6,}$";
		return Regex.Match(password, @validationString).Success;
	}

	public static Color GetColorFromString(string colorName)
	{
		// Any name not listed, including null, falls through to green, just as GetColorName
		// returns "Green" for any colour it does not recognise.
		switch (colorName)
		{
			case "White": return ValueConstants.COLOR_WHITE;
			case "Blue": return ValueConstants.COLOR_BLUE;
			case "Yellow": return ValueConstants.COLOR_YELLOW;
			case "Red": return ValueConstants.COLOR_RED;
			case "Magenta": return ValueConstants.COLOR_MAGENTA;
			case "Green":
			default: return ValueConstants.COLOR_GREEN;
		}
	}

	public static string GetColorName(Color color)
	{
		if (color.Equals(ValueConstants.COLOR_WHITE))
		{
			return "White";
		}
		else if (color.Equals(ValueConstants.COLOR_BLUE))
		{
			return "Blue";
		}
		else if (color.Equals(ValueConstants.COLOR_YELLOW))
		{
			return "Yellow";
		}
		else if (color.Equals(ValueConstants.COLOR_RED))
		{
			return "Red";
		}
		else if (color.Equals(ValueConstants.COLOR_MAGENTA))
		{
			return "Magenta";
		}
		return "Green";
	}

	public static string GetDateFormat(long receivedTimeTick)
	{
		// A zero or negative time gives an empty string.
		if (receivedTimeTick <= 0)
		{
			return "";
		}
    
		// The input is milliseconds since the Unix epoch in UTC. It is shifted forward 5.5 hours
		// and shown as a 12-hour time, with the date added in front when it is more than
		// ONE_DAY_MILLI older than the local clock.
		DateTime time = new DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc).AddMilliseconds(receivedTimeTick);
		time = time.AddHours(5.5);
		string resultFormat = time.ToString("hh:mm tt");
		long diffInMills = (DateTime.Now.Ticks - time.Ticks) / TimeSpan.TicksPerMillisecond;
		if (diffInMills > ValueConstants.ONE_DAY_MILLI)
		{
			resultFormat = time.ToString("dd-MMM-yyyy") + " " + resultFormat;
		}
		return resultFormat;
	}
  
	public static string GetGameTimeDisplay(long duration, long increment, int gameSubVariation, bool shortTimeForm)
	{
		string resultTime = "";
		// When gameSubVariation is 5, the duration is shown in whole days; otherwise it is shown
		// in whole minutes, with the increment in seconds appended after " | " when it is
		// positive.
		if (gameSubVariation == 5)
		{
			duration = duration / ValueConstants.ONE_SEC_MILLI / ValueConstants.ONE_DAY;
			resultTime = duration + " Day" + (duration > 1L ? "s" : "");
		}
		else
		{
			duration = duration / ValueConstants.ONE_SEC_MILLI / ValueConstants.MINUTE_IN_SECS;
			resultTime = "" + duration;
			string minsStr = "min" + (duration > 1L ? "s" : "");
			string incStr = "";
			if (increment > 0L)
			{
				string secondStr = "secs";
				if (shortTimeForm)
				{
					// The short units are used only when there is an increment; without one the
					// label stays "min" or "mins".
					minsStr = "m";
					secondStr = "s";
				}
				incStr = " | " + (increment / ValueConstants.ONE_SEC_MILLI) + secondStr;

			}
			resultTime += minsStr + incStr;
		}

		return resultTime;
	}

	/// <summary>
	/// Builds a duration from days down to seconds, leaving out units that are zero. For example,
	/// one hour and five seconds in short form gives "1h:5s"; the long form gives "1 hr : 5 secs".
	/// </summary>
	public static string GetTimeDisplay(long duration, bool shortTimeForm = true, bool showSeconds = true, bool colonDelimiter = true)
	{
		string timeResult = "";
		duration = duration / ValueConstants.ONE_SEC_MILLI;
		if (duration >= ValueConstants.ONE_DAY)
		{
			int days = (int)(duration / ValueConstants.ONE_DAY);
			duration %= ValueConstants.ONE_DAY;
			if (shortTimeForm)
			{
				timeResult = days + "D";
			}
			else
			{
				timeResult = days + " Day" + (days > 1 ? "s" : "");
			}
		}
		if (duration >= ValueConstants.ONE_HOUR)
		{
			if (timeResult.Length > 0) 
			{ 
				// The delimiter goes between parts only: ":" in short form, " : " in long form, or
				// a single space when colonDelimiter is false.
				timeResult += colonDelimiter ? shortTimeForm ? ":" : " : " : " ";
			}
			int hours = (int)(duration / ValueConstants.ONE_HOUR);
			duration %= ValueConstants.ONE_HOUR;
			if (shortTimeForm)
			{
				timeResult += hours + "h";
			}
			else
			{
				timeResult += hours + " hr" + (hours > 1 ? "s" : "");
			}
		}
		if (duration >= ValueConstants.MINUTE_IN_SECS)
		{
			if (timeResult.Length > 0)
			{
				timeResult += colonDelimiter ? shortTimeForm ? ":" : " : " : " ";
			}
			int mins = (int)(duration / ValueConstants.MINUTE_IN_SECS);
			duration %= ValueConstants.MINUTE_IN_SECS;
			if (shortTimeForm)
			{
				timeResult += mins + "m";
			}
			else
			{
				timeResult += mins + " min" + (mins > 1 ? "s" : "");
			}
		}
		// A duration under one second with no larger unit returns "", and so does any duration
		// with only seconds left when showSeconds is false.
		if (showSeconds && duration >= 1)
		{
			if (timeResult.Length > 0)
			{
				timeResult += colonDelimiter ? shortTimeForm ? ":" : " : " : " ";
			}
			if (shortTimeForm)
			{
				timeResult += duration + "s";
			}
			else
			{
				timeResult += duration + " sec" + (duration > 1 ? "s" : "");
			}
		}
		return timeResult;
	}

	/// <summary>
	/// Always returns two-digit hours and minutes, such as "01h 05m". Seconds are dropped and days
	/// are not split out, so 25 hours shows as "25h".
	/// </summary>
	public static string GetTimeDisplayInHoursAndMins(long duration)
	{
		duration = duration / ValueConstants.ONE_SEC_MILLI;
		string timeResult;
		if (duration >= ValueConstants.ONE_HOUR)
		{
			int hours = (int) (duration / ValueConstants.ONE_HOUR);
			duration %= ValueConstants.ONE_HOUR;
			timeResult = (hours > 9 ? "" : "0") + hours + "h";
		}
		else
		{
			timeResult = "00h";
		}
		timeResult += " ";
		if (duration >= ValueConstants.MINUTE_IN_SECS)
		{
			int mins = (int)(duration / ValueConstants.MINUTE_IN_SECS);
			timeResult += (mins > 9 ? "" : "0") + mins + "m";
		}
		else
		{
			timeResult += "00m";
		}
		return timeResult;
	}

	/// <summary>
	/// Always returns two-digit minutes and seconds, such as "02m 05s"; minutes are not capped at
	/// 59.
	/// </summary>
	public static string GetTimeDisplayInMinsAndSecs(long duration)
	{
		string timeResult = "";
		duration = duration / ValueConstants.ONE_SEC_MILLI;
		if (duration >= ValueConstants.MINUTE_IN_SECS)
		{
			int mins = (int)(duration / ValueConstants.MINUTE_IN_SECS);
			duration %= ValueConstants.MINUTE_IN_SECS;
			timeResult = (mins > 9 ? "" : "0") + mins + "m";
		}
		else
		{
			timeResult = "00m";
		}
		timeResult += " ";
		if (duration >= 1)
		{
			timeResult += (duration > 9 ? "" : "0") + duration + "s";
		}
		else
		{
			timeResult += "00s";
		}
		return timeResult;
	}

	/// <summary>
	/// True when the signed-in player, matched by PlayerInfo.Instance.playerId, is on either team's
	/// list.
	/// </summary>
	public static bool AmIPartOfTheGame(BaseGameLink gameLink)
	{
		//Check player playing as team A
		if (AmIPartOfTheTeam(gameLink.teamAPlayers))
		{
			return true;
		}

		//Check player playing as team B
		if (AmIPartOfTheTeam(gameLink.teamBPlayers))
		{
			return true;
		}
		return false;
	}

	public static bool AmIPartOfTheTeam(List<BasePlayer> playerData)
	{
		int noOfPlayers = playerData.Count;
		//Check player playing as team
		for (int i = 0; i < noOfPlayers; i++)
		{
			if (playerData[i].playerId == PlayerInfo.Instance.playerId)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Returns the milliseconds elapsed since the tick value stored under localStoreName, measured
	/// against the local clock.
	/// </summary>
	public static long GetTimeDifference(string localStoreName)
	{
		long localTimeTicks = LocalStorageUtils.getLongValue(localStoreName);
		return (DateTime.Now.Ticks - localTimeTicks) / TimeSpan.TicksPerMillisecond;
	}

	public static string GetLeftOverTimeDisplay(long countdownTimeInMilli, bool showFullCountdown = true, bool hideZero = false)
	{
		string timeText;
		long secondsLeft = (countdownTimeInMilli/ ValueConstants.ONE_SEC_MILLI);
		// Zero or negative time shows all zeros, and hideZero drops the hours group from that
		// display.
		if (secondsLeft <= 0)
		{
			timeText = hideZero ? "00:00" : "00:00:00";
		}
		else if (showFullCountdown || secondsLeft <= 10800L)
		{
			int hours = (int)(secondsLeft / ValueConstants.ONE_HOUR);
			int remainingSecondsLeft = (int)(secondsLeft % ValueConstants.ONE_HOUR);
			int min = remainingSecondsLeft / ValueConstants.MINUTE_IN_SECS;
			int second = remainingSecondsLeft % ValueConstants.MINUTE_IN_SECS;

			string strHours = string.Concat((hours < 10 ? "0" : ""), (hours));
			string strMins = string.Concat((min < 10 ? "0" : ""), (min));
			string strSeconds = string.Concat((second < 10 ? "0" : ""), (second));
			timeText = (((hours == 0) && hideZero ? "" : strHours + ":") + strMins + ":" + strSeconds);
		}
		else if (secondsLeft <= ValueConstants.ONE_DAY)//24h window to display hours left
		{
			int hours = (int)(secondsLeft / ValueConstants.ONE_HOUR);
			// Partial hours round up, so 10801 seconds with showFullCountdown false shows as "4
			// hours"; the days branch below rounds up in the same way.
			if ((secondsLeft / ((float)ValueConstants.ONE_HOUR)) > hours)
			{
				hours++;
			}
			timeText = hours + " hours";
		}
		else
		{
			int days = (int) (secondsLeft / ValueConstants.ONE_DAY);
			if ((secondsLeft / ((float) ValueConstants.ONE_DAY)) > days)
			{
				days++;
			}
			timeText = days + " days";
		}
		return timeText;
	}

	public static void SendSupportMail(string subject="")
	{
		// Opens the shared support popup on the second popup layer with the given subject.
		SupportPopup supportPopup = PrefabHandler.Instance.getSingleTonPrefabs<SupportPopup>(PopupLayer.Instance.Layer2, true);
		supportPopup.SetData(subject);
		supportPopup.showPopup(0f);
	}

	//Used for displaying date from Java or Database Date
	//Input : 2014-01-01 00:00:00.0
	//Output : Jan 01
	public static string ConvertJavaDateToReadableDate(string currentDate, int showYear = 0)
	{
		// Keeps the date part of "yyyy-mm-dd ..." and looks up the month name by number. showYear
		// 1 always appends the year, 2 appends it only when it differs from this year, and any
		// other value never does.
		string[] dateParts = currentDate.Split(' ')[0].Split('-');
		string transformedDate = ValueConstants.MONTH_LIST[Int32.Parse(dateParts[1]) - 1] + " " + dateParts[2];
		if((showYear == 1) || (showYear == 2 && Int32.Parse(dateParts[0])!= DateTime.Today.Year))
		{
			transformedDate += ", " + dateParts[0];
		}
		return transformedDate;
	}

	//Used for converting date from Java or Database Date
	//Input : 2014-01-01 00:00:00.0
	public static DateTime ConvertJavaDateToDateTime(string currentDate)
	{
		// Null or empty input returns the current local time. The fraction after '.' in the time
		// is discarded.
		if (currentDate != null && currentDate.Length > 0)
		{
			string[] dateParts = currentDate.Split(' ')[0].Split('-');
			string[] timeParts = currentDate.Split(' ')[1].Split('.')[0].Split(':');
			return new DateTime(Int32.Parse(dateParts[0]), Int32.Parse(dateParts[1]), Int32.Parse(dateParts[2]), Int32.Parse(timeParts[0]), Int32.Parse(timeParts[1]), Int32.Parse(timeParts[2]));
		}
		return System.DateTime.Now;
	}

	//Used for displaying date to Java or Database Date
	//Input : 12/30/2021 01:05:45
	//Output : 2021-12-30 01:05:45.0
	public static string ConvertDateToJavaDate(DateTime date)
	{
		// Zero-pads every field to two digits and always ends with ".0", matching the input format
		// expected by ConvertJavaDateToDateTime.
		string dayStr = (date.Day > 9 ? "" : "0") + date.Day;
		string monthStr = (date.Month > 9 ? "" : "0") + date.Month;
		string hourStr = (date.Hour > 9 ? "" : "0") + date.Hour;
		string minStr = (date.Minute > 9 ? "" : "0") + date.Minute;
		string secondStr = (date.Second > 9 ? "" : "0") + date.Second;
		return date.Year + "-" + monthStr + "-" + dayStr + " " + hourStr + ":" + minStr + ":" + secondStr + ".0";
	}

  //Format the amount with , in rupees format
  public static string GetRupeeDisplay(int amount, bool rupeeSymbol = false)
  {
	  // Groups digits from the right: three first, then groups of two. For example, 1234567
	  // becomes "12,34,567".
	  char[] arr = (amount + "").ToCharArray();
	  string strResult = "";
	  int len = arr.Length;
	  int interval = 3, count = 0;
	  for (int i = len - 1; i >= 0; i--)
	  {
		  if (count == interval)
		  {
			  count = 0;
			  interval = 2;
			  strResult = "," + strResult;
		  }
		  count++;
		  strResult = arr[i] + strResult;
	   }
	   return strResult;
  }

  public static Byte[] ReadFile(string path)
	{
		// A missing file gives an empty array, so ReadFileAsString returns "" for it.
		if (System.IO.File.Exists(path))
		{
			return System.IO.File.ReadAllBytes(path);
		}
		return new byte[0];
	}

	public static string ReadFileAsString(string path)
	{
		return Encoding.UTF8.GetString(ReadFile(path));
	}

	public static string SaveFileLocally(string fileData, string filePath)
	{
		// Creates the folder before the last '/' and then overwrites the file, so filePath must
		// contain at least one '/'.
		System.IO.Directory.CreateDirectory(filePath.Substring(0, filePath.LastIndexOf("/", StringComparison.Ordinal)));
		System.IO.File.WriteAllText(filePath, fileData);
		return filePath;
	}

	public static string SaveFileLocally(Byte[] fileData, string imagePath)
	{
		// Only the last folder name and the file name of imagePath are kept and placed under
		// persistentDataPath; "x/y/pics/a.png" is saved as persistentDataPath + "/pics/a.png".
		// GetImageFromLocalFile maps paths in the same way.
		string[] imagePathArr = imagePath.Split('/');
		string directoryPath = Application.persistentDataPath + "/" + imagePathArr[imagePathArr.Length - 2];
		string filePath = directoryPath + "/" + imagePathArr[imagePathArr.Length - 1];

		System.IO.Directory.CreateDirectory(directoryPath);
		System.IO.File.WriteAllBytes(filePath, fileData);
		return filePath;
	}

  public static int GetDaysInMonth(int month, int year)
  {
    if (month == 1 || month == 3 || month == 5 || month == 7 || month == 8 || month == 10
      || month == 12)
    {
      return 31;
    }else if(month == 4 || month == 6 || month == 9 || month == 11)
    {
      return 30;
    }else if(month == 2)
    {
      // Gregorian leap-year rule: 2000 gives 29, 1900 gives 28. A month outside 1–12 returns 0.
      if (((year % 400) == 0) || ((year % 100) != 0 && (year % 4) == 0))
      {
        return 29;
      }
      else
      {
        return 28;
      }
    }
    return 0;
  }

  /// <summary>
  /// Reads a move log from a fixed local file and writes a ".txt" beside it showing each side's
  /// remaining clock after every move.
  /// </summary>
  public static void ConvertGameMoveTimeToReadableFormat()
  {
    string testFileName = "Round7";
    string allContent = ReadFileAsString("/Users/zalrarex/Downloads/" + testFileName);
    string[] allLines = allContent.Split('\n');
    int len = allLines.Length;
    //30-Nov-0002 09:43:22.403
    DateTime previousTime = DateTime.MinValue, currentTime = DateTime.MinValue;
    //15 Mins, 900000 millis, 10 seconds increment 10000 millis
    long whitePendingMillis = 900000L,
      blackPendingMillis = whitePendingMillis;
    allContent = testFileName + "\n\n    White               | Black";
    try
    {
      for (int index = 0; index < len; index++)
      {
        string[] lineSplit = allLines[index].Split(' ');
        // Each line starts with a "dd-Mon-yyyy HH:mm:ss.fff" timestamp; the month is found by its
        // position in MONTH_LIST. The move is the quoted text after the last ':' of the line's
        // final token.
        string[] dateSplit = lineSplit[0].Split('-');
        string[] clockSplit = lineSplit[1].Split(':');
        string[] millisSplit = clockSplit[2].Split('.');
        //MonthToIndex
        if (index == 0)
        {
          previousTime = new DateTime(int.Parse(dateSplit[2]), ValueConstants.MONTH_LIST.IndexOf(dateSplit[1]) + 1,
          int.Parse(dateSplit[0]), int.Parse(clockSplit[0]), int.Parse(clockSplit[1]),
           int.Parse(millisSplit[0]), int.Parse(millisSplit[1]));
        }
        else
        {
          currentTime = new DateTime(int.Parse(dateSplit[2]), ValueConstants.MONTH_LIST.IndexOf(dateSplit[1]) + 1,
          int.Parse(dateSplit[0]), int.Parse(clockSplit[0]), int.Parse(clockSplit[1]),
           int.Parse(millisSplit[0]), int.Parse(millisSplit[1]));

          string moveNotation = lineSplit[lineSplit.Length - 1].Split(':')[1].Split('"')[1];

          TimeSpan moveTime = currentTime.Subtract(previousTime);
          // The first line only sets the start time. After it, odd lines are counted as white's
          // moves and even lines as black's. Each move subtracts the time since the previous line
          // and adds the 10000 ms increment.
          if (index % 2 == 1)
          {
            whitePendingMillis = whitePendingMillis - (long) moveTime.TotalMilliseconds + 10000L;
            allContent += "\n" + moveNotation + "  " + GetTimeDisplayInMinsAndSecs(whitePendingMillis);
          }
          else
          {
            blackPendingMillis = blackPendingMillis - (long) moveTime.TotalMilliseconds + 10000L;
            allContent += "  |  " + moveNotation + "  " + GetTimeDisplayInMinsAndSecs(blackPendingMillis);
          }
          previousTime = currentTime;
        }
      }
    }catch(Exception e)
    {
      // A line that fails to parse stops processing, but the text built so far is still written
      // below.
      Debug.Log(e.Message);
    }
    System.IO.File.WriteAllBytes("/Users/zalrarex/Downloads/" + testFileName + ".txt", Encoding.ASCII.GetBytes(allContent));
  }

  public static PlayerGameLobby ConvertPlayer(PlayerGame playerGame)
  {
    // The two ConvertPlayer overloads copy the same eight fields in opposite directions, so a
    // change to either list must be made in both.
    return new PlayerGameLobby() { appNo = playerGame.appNo, playerId = playerGame.playerId, name = playerGame.name, 
      rating = playerGame.rating, isCoach = playerGame.isCoach, fbId = playerGame.fbId, profilePicType = playerGame.profilePicType, 
      sessionId = playerGame.sessionId };
  }

  public static PlayerGame ConvertPlayer(PlayerGameLobby playerGameLobby)
  {
    return new PlayerGame()
    {
      appNo = playerGameLobby.appNo,
      playerId = playerGameLobby.playerId,
      name = playerGameLobby.name,
      rating = playerGameLobby.rating,
      isCoach = playerGameLobby.isCoach,
      fbId = playerGameLobby.fbId,
      profilePicType = playerGameLobby.profilePicType,
      sessionId = playerGameLobby.sessionId
    };
  }

  public static string GetParentPath(string nodePath){
    string parentPath = "";
    // Drops the last character of nodePath; null or a path of one character or less gives "".
    if(nodePath!=null && nodePath.Length > 1){
      parentPath = nodePath.Substring(0, nodePath.Length - 1);
    }
    return parentPath;
  }

  public static int GetTotalWrongAttempts<T>(List<T> wrongAttempts, List<T> submittedAnswerList, MessageDataConstants.CourseQuestionType questionType) where T : BasePuzzleVariation
  {
    int wrongCount = 0;
    //Get the available wrong attempts
    int len = wrongAttempts.Count;
    // For these two question types, each non-empty moveNames and moveNotations field in every
    // wrong attempt counts as one; IdentifyChessmen also counts a non-empty variationName.
    if (questionType == MessageDataConstants.CourseQuestionType.IdentifyChessmen || questionType == MessageDataConstants.CourseQuestionType.RelativeValueOfChessmen)
    {
      for (int index = 0; index < len; index++)
      {
        if (wrongAttempts[index].moveNames != null && wrongAttempts[index].moveNames.Length > 0)
        {
          wrongCount++;
        }
        if (wrongAttempts[index].moveNotations != null && wrongAttempts[index].moveNotations.Length > 0)
        {
          wrongCount++;
        }
        if (questionType == MessageDataConstants.CourseQuestionType.IdentifyChessmen && wrongAttempts[index].variationName != null && wrongAttempts[index].variationName.Length > 0)
        {
          wrongCount++;
        }
      }
      if (questionType == MessageDataConstants.CourseQuestionType.RelativeValueOfChessmen)
      {
        // Relative-value questions also look at the first submitted answer, so submittedAnswerList
        // must not be empty. If that answer is invalid, each field where it is a case-insensitive
        // prefix of the correct answer, but not equal to it, adds one more.
        BasePuzzleVariation temp = submittedAnswerList[0];
        // Correct answers are read only when the active controller is a GameTableController;
        // otherwise this extra counting is skipped.
        List<CourseAnswerVariation> correctAnswerList = BaseController.Instance is GameTableController ? GameTableController.Instance.CorrectAnswerList : null;
        if (!temp.isValid && correctAnswerList != null && correctAnswerList.Count > 0)
        {
          BasePuzzleVariation correctVariation = correctAnswerList[0];
          if (!correctVariation.moveNames.Equals(temp.moveNames) && correctVariation.moveNames.IndexOf(temp.moveNames, StringComparison.CurrentCultureIgnoreCase) == 0)
          {
            wrongCount++;
          }
          if (!correctVariation.moveNotations.Equals(temp.moveNotations) && correctVariation.moveNotations.IndexOf(temp.moveNotations, StringComparison.CurrentCultureIgnoreCase) == 0)
          {
            wrongCount++;
          }
        }
      }
    } else
    {
      // Other question types count one for each wrong attempt.
      wrongCount = wrongAttempts.Count;
    }
    return wrongCount;
  }

  /// <summary>
  /// Converts the string to bytes with CommonUtils, applies LZMA compression, and Base64-encodes
  /// the result; DecompressString undoes the same steps in reverse order.
  /// </summary>
  public static string CompressString(string value)
  {
    // Convert the string into byte array
    return Convert.ToBase64String(SevenZip.Compression.LZMA.SevenZipHelper.Compress(CommonLib.CommonUtils.stringToByteArray(value)));
  }

  public static string DecompressString(string value)
  {
    return CommonLib.CommonUtils.byteArrayToString(SevenZip.Compression.LZMA.SevenZipHelper.Decompress(Convert.FromBase64String(value)));
  }

  public static void OnExportPGNClick(String pgnData)
  {
    // The callback receives the chosen path. An existing file needs confirmation before it is
    // overwritten, and cancelling only hides the popup.
    UtilsLayer.Instance.ShowSaveFileDialog("Save PGN File", "PGN Files", new string[] { "pgn"}, (object path) => {
      string pathString = path.ToString();
      if (System.IO.File.Exists(pathString))
      {
        ConfirmationPopup confirmationPopup = PrefabHandler.Instance.getSingleTonPrefabs<ConfirmationPopup>(PopupLayer.Instance.Layer2, true);
        confirmationPopup.SetMessage("File Exists", "Overwrite '" + pathString.Substring(pathString.LastIndexOf("/", StringComparison.Ordinal) + 1) + "'?\nAny previous data will be lost.");
        confirmationPopup.SetCallback(() =>
        {
          continueExportPGN(pathString, pgnData);
          confirmationPopup.hidePopup();
        }, confirmationPopup.hidePopup);
        confirmationPopup.showPopup(0f);
      }
      else
      {
        continueExportPGN(pathString, pgnData);
      }
    });
    
  }

  static void continueExportPGN(string path, string pgnData)
  {
    // Saves the text with the directory-creating overload and then reports the full path in an
    // information popup.
    Utilities.SaveFileLocally(pgnData, path);
    InformationPopup informationPopup = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup>(PopupLayer.Instance.Layer2, true);
    informationPopup.SetMessage("Success", "PGN Exported successfully to\n" + path, "Okay");
    informationPopup.showPopup(0f);
  }

  public static String GetTypeOfGame(int gameType)
  {
    string typeValue = "";
    // Turns the numeric game type into a team-size label; values outside the four listed cases
    // return "".
    switch ((MessageDataConstants.GameType) gameType)
    {
      case MessageDataConstants.GameType.OneVsOne:
        typeValue = "1v1";
        break;
      case MessageDataConstants.GameType.OneVsTeam:
        typeValue = "1v4";
        break;
      case MessageDataConstants.GameType.TeamVsOne:
        typeValue = "4v1";
        break;
      case MessageDataConstants.GameType.TeamVsTeam:
        typeValue = "4v4";
        break;
    }
    return typeValue;
  }

  public static Texture2D GetImageFromLocalFile(string imagePath)
  {
    string[] imagePathArr = imagePath.Split('/');
    // Uses the same last-folder-and-file mapping as SaveFileLocally, so an image saved there can
    // be found again. Returns null when the file is missing.
    string suffix = imagePathArr[imagePathArr.Length - 2] + "/" + imagePathArr[imagePathArr.Length - 1];
    suffix = Application.persistentDataPath+ "/" + suffix;
    if (System.IO.File.Exists(suffix))
    {
      Byte[] memoryImageData = System.IO.File.ReadAllBytes(suffix);
      // The 2×2 texture is only a starting object; LoadImage resizes it to the image's real size.
      Texture2D tempTexture = new Texture2D(2, 2);
      tempTexture.LoadImage(memoryImageData);
      return tempTexture;
    }
    return null;
  }
}
