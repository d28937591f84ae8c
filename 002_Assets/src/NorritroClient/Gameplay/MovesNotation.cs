using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Notation of the moves of the game, in a scroll view under the board.
/// </summary>
public class MovesNotation : MonoBehaviour {
	[SerializeField] private Text notationText;
	[SerializeField] private ScrollRect scroller;

	private static MovesNotation instance;

	public static MovesNotation Instance {
		get { return instance; }
	}

	void Awake () {
		instance = this;
		notationText.text = "";
	}

	void OnDestroy () {
		instance = null;
	}

	/// <summary>
	/// Shows the moves of the game so far (the board's move list).
	/// </summary>
	public void AppendMove (List<string[]> moveList) {
		List<string> notations = Utilities.GetMoveNameNotations (moveList)[1];
		string text = "";
		for (int i = 0, count = notations.Count; i < count; i += 2) {
			text += (i / 2 + 1) + ". " + notations[i];
			if (i + 1 < count) {
				text += " " + notations[i + 1];
			}
			text += "  ";
		}
		notationText.text = text;
		SelectEndNotation (false);
	}

	public void ClearAllMoves () {
		notationText.text = "";
	}

	/// <summary>
	/// Scrolls to the last move.
	/// </summary>
	public void SelectEndNotation (bool animate) {
		scroller.horizontalNormalizedPosition = 1;
	}
}
