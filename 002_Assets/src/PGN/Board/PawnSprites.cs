/*
 * Holds the piece sprites assigned in the editor and maps a one-letter piece name to its normal or
 * captured sprite. Other code reaches it through a static Instance that Awake sets and OnDestroy
 * clears.
 */
using UnityEngine;

public class PawnSprites : MonoBehaviour {

	[SerializeField]
	private Sprite whiteRook, whiteKnight, whiteBishop, whiteQueen, whiteKing, whitePawn;
	[SerializeField]
	private Sprite blackRook, blackKnight, blackBishop, blackQueen, blackKing, blackPawn;

	[SerializeField]
	private Sprite capturedWhiteRook, capturedWhiteKnight, capturedWhiteBishop, capturedWhiteQueen, capturedWhiteKing, capturedWhitePawn;
	[SerializeField]
	private Sprite capturedBlackRook, capturedBlackKnight, capturedBlackBishop, capturedBlackQueen, capturedBlackKing, capturedBlackPawn;


	private static PawnSprites instance;


	/// <summary>
	/// Null before Awake runs and again after the object is destroyed.
	/// </summary>
	public static PawnSprites Instance {
		get { return instance; }
	}

	private void Awake() {
		instance = this;
	}

	private void OnDestroy() {
		instance = null;
	}

	/// <summary>
	/// Matching is case-sensitive: an uppercase letter picks the white piece and a lowercase one
	/// the black, so "q" gives blackQueen. Any other string returns null.
	/// </summary>
	public Sprite getPawnSprite(string pawnName) {
		switch (pawnName) {
			case "R":    return  whiteRook;
			case "r":    return  blackRook;
			case "N":    return  whiteKnight;
			case "n":    return  blackKnight;
			case "B":    return  whiteBishop;
			case "b":    return  blackBishop;
			case "Q":    return  whiteQueen;
			case "q":    return  blackQueen;
			case "K":    return  whiteKing;
			case "k":    return  blackKing;
			case "P":    return  whitePawn;
			case "p":    return  blackPawn;
			default: return null;
		}
	}

	/// <summary>
	/// Uses the same letter mapping as getPawnSprite but returns the captured-style sprites.
	/// </summary>
	public Sprite getCapturedPawnSprite(string pawnName) {
		switch (pawnName) {
			case "R":    return  capturedWhiteRook;
			case "r":    return  capturedBlackRook;
			case "N":    return  capturedWhiteKnight;
			case "n":    return  capturedBlackKnight;
			case "B":    return  capturedWhiteBishop;
			case "b":    return  capturedBlackBishop;
			case "Q":    return  capturedWhiteQueen;
			case "q":    return  capturedBlackQueen;
			case "K":    return  capturedWhiteKing;
			case "k":    return  capturedBlackKing;
			case "P":    return  capturedWhitePawn;
			case "p":    return  capturedBlackPawn;
			default: return null;
		}
	}

}
