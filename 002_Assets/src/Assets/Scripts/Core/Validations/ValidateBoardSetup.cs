/*
 * Checks a puzzle position built in board setup and returns the first problem it finds as a
 * user-facing message, or an empty string when the position passes. It counts each piece type per
 * side, for pieces that sit on a square. It then checks, in order: exactly one king each, no pawn
 * on rank 1 or 8, piece counts reachable by promotion, and whether the material can ever end the
 * game.
 */
using System.Collections.Generic;
using UnityEngine;

public class ValidateBoardSetup {
	public static string ValidateBoard (List<SinglePawn> pawnsList)
	{
		// An empty list fails at once. Pieces with no square are skipped later, so a list of only
		// off-board pieces fails the king check instead.
		int pawnsCount = pawnsList.Count;
		if (pawnsCount <= 0)
			return "Please create a puzzle to continue.";
		
		bool whiteKing = false;
		bool blackKing = false;
		List<SinglePawn> whitePawns = new List<SinglePawn> ();
		List<SinglePawn> whiteBishops = new List<SinglePawn> ();
		List<SinglePawn> blackBishops = new List<SinglePawn> ();
		int whiteRooks = 0;
		int whiteKnights = 0;
		int whiteBishopCount = 0;
		int whitePawnCount = 0;
		int whiteQueen = 0;
		int blackRooks = 0;
		int blackKnights = 0;
		int blackBishopCount = 0;
		int blackPawnCount = 0;
		int blackQueen = 0;

		for (int i = 0; i < pawnsCount; ++i) {
			SinglePawn pawn = pawnsList [i];
			if (pawn.MySquare != null) {
				switch (pawn.PawnName) {
				// Pawns of both colours go into whitePawns, so the rank check below covers black
				// pawns too.
				case "P":
					whitePawnCount++;
					whitePawns.Add (pawn);
					break;
				case "p":
					blackPawnCount++;
					whitePawns.Add (pawn);
					break;
				case "R":
					whiteRooks++;
					break;
				case "r":
					blackRooks++;
					break;
				case "N":
					whiteKnights++;
					break;
				case "n":
					blackKnights++;
					break;
				case "B":
					whiteBishopCount++;
					whiteBishops.Add (pawn);
					break;
				case "b":
					blackBishopCount++;
					blackBishops.Add (pawn);
					break;
				case "Q":
					whiteQueen++;
					break;
				case "q":
					blackQueen++;
					break;
				// A second king of either colour returns at once, before the rest of the list is
				// counted.
				case "K":
					if (!whiteKing)
						whiteKing = true;
					else
						return "A Puzzle should contain\nonly One <0> King".Replace ("<0>", "White");
					break;
				case "k":
					if (!blackKing)
						blackKing = true;
					else
						return "A Puzzle should contain\nonly One <0> King".Replace ("<0>", "Black");
					break;
				}
			}
		}
		if (!whiteKing)
			return "A Puzzle should contain\na <0> King".Replace ("<0>", "White");
		if (!blackKing)
			return "A Puzzle should contain\na <0> King".Replace ("<0>", "Black");

		pawnsCount = whitePawnCount + blackPawnCount;
		for (int i = 0; i < pawnsCount; ++i) {
			// The rank is parsed from the square name after its first character, so a square named
			// e8 gives 8 and fails.
			int rowNumber = int.Parse(whitePawns [i].MySquare.SquareName.Substring (1));
			if (rowNumber == 1 || rowNumber == 8) {
				string id = rowNumber == 1 ? "1st" : "8th";
				return "Pawns cannot be placed in <0> Rank".Replace ("<0>", id);
			}
		}

		// Each side's balancer starts at 8, the promotion budget. Every pawn on the board uses
		// one, and each rook, knight or bishop beyond 2, or queen beyond 1, needs one more.
		// Example: 6 white pawns leave 2; 4 rooks use both, leaving 0; a third knight then gives 1
		// > 0 and fails.
		int maxCountBalancer = 8;
		int blackCountBalancer = 8;
		if (whitePawnCount > maxCountBalancer)
			return "<0> has more than 8 pawns".Replace ("<0>", "White");
		if (blackPawnCount > blackCountBalancer)
			return "<0> has more than 8 pawns".Replace ("<0>", "Black");
		maxCountBalancer -= whitePawnCount;
		blackCountBalancer -= blackPawnCount;

		if (whiteRooks - 2 > maxCountBalancer)
			return "<0> has more Rooks than possible".Replace ("<0>", "White");
		if (blackRooks - 2 > blackCountBalancer)
			return "<0> has more Rooks than possible".Replace ("<0>", "Black");
		maxCountBalancer -= whiteRooks > 2 ? whiteRooks - 2 : 0;			
		blackCountBalancer -= blackRooks > 2 ? blackRooks - 2 : 0;

		if (whiteKnights - 2 > maxCountBalancer)
			return "<0> has more Knights than possible".Replace ("<0>", "White");
		if (blackKnights - 2 > blackCountBalancer)
			return "<0> has more Knights than possible".Replace ("<0>", "Black");
		maxCountBalancer -= whiteKnights > 2 ? whiteKnights - 2 : 0;			
		blackCountBalancer -= blackKnights > 2 ? blackKnights - 2 : 0;

		if (whiteBishopCount - 2 > maxCountBalancer)
			return "<0> has more Bishops than possible".Replace ("<0>", "White");
		if (blackBishopCount - 2 > blackCountBalancer)
			return "<0> has more Bishops than possible".Replace ("<0>", "Black");
		maxCountBalancer -= whiteBishopCount > 2 ? whiteBishopCount - 2 : 0;
		blackCountBalancer -= blackBishopCount > 2 ? blackBishopCount - 2 : 0;

		// Queens are checked last against the remaining budget and are not subtracted, since
		// nothing after uses the budget.
		if (whiteQueen - 1 > maxCountBalancer)
			return "<0> has more Queens than possible".Replace ("<0>", "White");
		if (blackQueen - 1 > blackCountBalancer)
			return "<0> has more Queens than possible".Replace ("<0>", "Black");

		// This branch runs only with no pawns, rooks or queens, and with each side lacking either
		// bishops or knights; a side with bishops therefore has no knights.
		if (whitePawnCount == 0 && blackPawnCount == 0 && whiteRooks == 0 && blackRooks == 0
		    && whiteQueen == 0 && blackQueen == 0 && (whiteBishopCount <= 0 || whiteKnights <= 0)) {
			if (blackBishopCount <= 0 || blackKnights <= 0) {
				// A side stays "same colour" if all its bishops stand on one square colour, or if
				// it has no bishops and at most one knight; black is checked only when white
				// passes.
				bool whiteBishopSameColor = true;
				bool blackBishopSameColor = true;
				if (whiteBishopCount > 0) {
					bool color0 = whiteBishops [0].MySquare.IsWhiteSquare;
					for (int i = 1; i < whiteBishopCount; ++i) {
						if (color0 != whiteBishops [i].MySquare.IsWhiteSquare) {
							whiteBishopSameColor = false;
							break;
						}
					}
				} else {
					//others puzzle where we need atleast 2 knight buckets
					if (whiteKnights > 1) {
						whiteBishopSameColor = false;
					}
				}
				if (whiteBishopSameColor) {
					if (blackBishopCount > 0) {
						bool color0 = blackBishops [0].MySquare.IsWhiteSquare;
						for (int i = 1; i < blackBishopCount; ++i) {
							if (color0 != blackBishops [i].MySquare.IsWhiteSquare) {
								blackBishopSameColor = false;
								break;
							}
						}
					} else {
						//others puzzle where we need atleast 2 knight buckets
						if (blackKnights > 1) {
							blackBishopSameColor = false;
						}
					}
				}
				// If both sides are limited this way, the insufficient-material message is
				// returned, e.g. king and one knight against a lone king; two knights, or bishops
				// on both square colours, pass.
				if (whiteBishopSameColor && blackBishopSameColor)
					return "Insufficient pieces to end the game";
			}				
		}

		return "";
	}
}
