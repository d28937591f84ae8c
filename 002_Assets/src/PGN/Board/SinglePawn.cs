/*
 * Drives one chess piece on the board, turning pointer down, drag and up events into selection,
 * moves, premoves or, in free-movement mode, placing and deleting pieces. The pawn and its square
 * link both ways through Square.CurrentPawn, and MySquare, moveTo and remove keep that link in
 * step. MouseDown decides whether this pawn becomes Board.Instance.SelectedPawn and records the
 * press point. MouseDrag starts a drag only after such a press, and MouseUp ends the drag and
 * resets the press state.
 */
using System;
using UnityEngine;
using System.Text.RegularExpressions;
using DG.Tweening;
using UnityEngine.UI;

public class SinglePawn : MonoBehaviour {

	[SerializeField]
	private Image pawnImage;
	private string pawnName = "";
	private Square mySquare;
	private bool isWhitePawn;
	private bool moveAnimate;
	private bool selectedMe;
	private bool isDragging;
	private Square dragOnSquare;
	/// <summary>
	/// Set for pieces kept off the board, which are not removed when they have no square.
	/// </summary>
	private bool puzzlePawn;
	private Vector2 initialMousePosition;

	/// <summary>
	/// Setting also points the square back at this pawn and repositions it, animated only if moveTo
	/// set moveAnimate beforehand.
	/// </summary>
	public Square MySquare {
		get { return mySquare; }
		set {
			mySquare = value;
			mySquare.CurrentPawn = this;
			setPawnPosition(moveAnimate);
		}
	}

	public bool PuzzlePawn {
		get { return puzzlePawn; }
		set { puzzlePawn = value; }
	}

	public string PawnName {
		get { return pawnName; }
		set {
			pawnName = value;
			pawnImage.sprite = PawnSprites.Instance.getPawnSprite(pawnName);
			// The pawn counts as white when its name contains an uppercase letter, so "K" is white
			// and "k" is black.
			isWhitePawn = Regex.IsMatch(pawnName, "[A-Z]");
		}
	}

	public bool IsWhitePawn {
		get { return isWhitePawn; }
	}

	public string PawnColor {
		get {
			// Same "w"/"b" form that MouseDown compares against Board.Instance.MoveColor.
			return isWhitePawn ? "w" : "b";
		}
	}


	/// <summary>
	/// A different pawn already on the target is removed first, acting as a capture. moveAnimate
	/// must be set before the MySquare assignment, because the setter reads it.
	/// </summary>
	public void moveTo(Square newSquare, bool animate) {
		if (newSquare != null) {
			bool isSamePawn = newSquare.Equals(mySquare);
			if (!isSamePawn && newSquare.CurrentPawn != null) {
				newSquare.CurrentPawn.remove();
			}
			Board.Instance.ClearAllMoveHighlights();

			if (!Board.Instance.FreeMovement) {
				mySquare.HighlightMove();
				newSquare.HighlightMove();
			}

			moveAnimate = animate;
			// Frees the old square unless it is also the target, which the setter relinks anyway.
			if (!isSamePawn && mySquare != null) {
				mySquare.CurrentPawn = null;
			}
			MySquare = newSquare;
			Board.Instance.SelectedPawn = null;
			if (Board.Instance.FreeMovement) {
				Board.Instance.FreeMovementBoardChangeCallback?.Invoke();
			}
		}
	}

	/// <summary>
	/// Unlinks the pawn and its square in both directions and deactivates the object rather than
	/// destroying it.
	/// </summary>
	public void remove() {
		if (mySquare != null) {
			mySquare.CurrentPawn = null;
			mySquare = null;
		}
		gameObject.SetActive(false);

	}

	/// <summary>
	/// A pawn with no square is removed unless it is a puzzle pawn. moveAnimate is cleared
	/// afterwards, so later square assignments snap into place unless moveTo sets it again.
	/// </summary>
	public void setPawnPosition(bool animate) {
		if (mySquare != null) {
			if (animate) {
				transform.DOLocalMove(mySquare.transform.localPosition, 0.2f);
				transform.DOScale(1, 0.2f);
			} else {
				ViewUtils.SetPosition(transform, mySquare.transform.localPosition);
				transform.localScale = new Vector3(1, 1, 1);
			}
		} else if (!puzzlePawn) {
			remove();
		}
		moveAnimate = false;
	}


	public void MouseDown() {

		// In square-marking mode, a press on a placed pawn marks its square instead of selecting
		// the pawn.
		if (Board.Instance.IsBoardSquareSelection && mySquare != null) {
			mySquare.PointerClick();
			return;
		}

		// In free movement, a press with nothing selected, or with this pawn selected, only
		// prepares a drag. If the selected pawn has the same letter, this pawn is deleted. If the
		// letter differs, a copy of the selected pawn is left where it stood, the selected pawn
		// moves onto this square and captures this pawn, and the copy stays selected for further
		// placing.
		if (Board.Instance.FreeMovement) {
			if (Board.Instance.SelectedPawn == null || Board.Instance.SelectedPawn.Equals(this)) {
				initialMousePosition = transform.parent.InverseTransformPoint(Input.mousePosition);
				selectedMe = true;
			} else if (Board.Instance.SelectedPawn.PawnName.Equals(PawnName, StringComparison.Ordinal)) {
				remove();
				Board.Instance.FreeMovementBoardChangeCallback?.Invoke();
			} else {
				SinglePawn tempPawn = Board.Instance.AddPuzzlePawn(Board.Instance.SelectedPawn.PawnName, Board.Instance.SelectedPawn.transform.localPosition);
				Board.Instance.SelectedPawn.moveTo(mySquare, false);
				Board.Instance.SelectedPawn = tempPawn;
			}
			return;
		}

		if (Board.Instance.IsPlayingMove) { return; }

		string moveColor = Board.Instance.MoveColor;
		bool isPlayerWhite = Board.Instance.AmIWhite;
		bool isRecording = Board.Instance.IsRecording;
		bool isAnalysis = Board.Instance.IsAnalysis;
		// A highlighted square is a target of the selected pawn, so a click on this pawn there is
		// a capture. When a premove is pending, the click sets the premove's end square instead.
		if (MySquare.IsHighlighted) {
			if (Board.Instance.PreMovePawn != null) {
				Board.Instance.PreMoveEndSquare = mySquare;
			} else {
				Board.Instance.MovePawnRequest(mySquare);
			}
		} else {
			if (this.Equals(Board.Instance.SelectedPawn)) {
				Board.Instance.SelectedPawn = null;
			} else if (
				(isWhitePawn && moveColor.Equals("w") && (isPlayerWhite || (!GameTableController.Instance.IsPuzzleSolving && (isRecording || isAnalysis)))
				|| !isWhitePawn && moveColor.Equals("b") && (!isPlayerWhite || (!GameTableController.Instance.IsPuzzleSolving && (isRecording || isAnalysis))))
			) {
				Board.Instance.PreMovePawn = null;
				selectedMe = true;
				Board.Instance.SelectedPawn = this;
				initialMousePosition = transform.parent.InverseTransformPoint(Input.mousePosition);
			} else {
				//Premove other's pawn
				if (!isAnalysis && !isRecording && GameTableController.Instance.BoardID > 00) {
					if ((isWhitePawn && isPlayerWhite) || (!isWhitePawn && !isPlayerWhite)) {
						Board.Instance.PreMovePawn = this;
						selectedMe = true;
						Board.Instance.SelectedPawn = this;
						initialMousePosition = transform.parent.InverseTransformPoint(Input.mousePosition);
						return;
					}
				}
				Board.Instance.SelectedPawn = null;
			}
		}
	}

	public void MouseDrag() {
		if (selectedMe) {
			if (isDragging) {
				transform.localPosition = transform.parent.InverseTransformPoint(Input.mousePosition);
				// Grows to 1.35 while dragged; the tween starts only while the scale is still
				// below 1.1.
				if (transform.localScale.x < 1.1f) {
					transform.DOScale(1.35f, 0.2f);
				}
				Board.Instance.ClearAllDragHighlights();
				dragOnSquare = Board.Instance.GetSquareByPosition(transform.localPosition);
				if (dragOnSquare != null) {
					// Keeps the square as drop target only if it is highlighted or free movement
					// is on.
					if (dragOnSquare.IsHighlighted || Board.Instance.FreeMovement) {
						dragOnSquare.HighlightDrag();
					} else {
						dragOnSquare = null;
					}
				}
			} else {

				// A drag starts only after the pointer moves more than 0.25 local units from the
				// press point, and a zero press point means MouseDown recorded none. Dragging a
				// pawn that has no square first leaves a fresh copy in its place. SetAsLastSibling
				// draws the dragged pawn on top of its siblings.
				if (initialMousePosition.magnitude > 0 && Vector2.Distance(initialMousePosition, transform.parent.InverseTransformPoint(Input.mousePosition)) > 0.25) {
					if (mySquare == null) {
						puzzlePawn = false;
						Board.Instance.AddPuzzlePawn(pawnName, transform.localPosition);
					}
					isDragging = true;
					transform.SetAsLastSibling();
				}
			}
		}
	}

	public void MouseUp() {

		if (Board.Instance.IsBoardSquareSelection && mySquare != null) { return; }

		// In free movement the pawn is dropped onto the target square, or removed when released
		// with no target. Otherwise a drop on a different legal square sends a move request. Any
		// other drop animates the pawn back and clears the selection.
		if (selectedMe && isDragging) {
			isDragging = false;
			Board.Instance.ClearAllDragHighlights();
			if (Board.Instance.FreeMovement) {
				if (dragOnSquare != null) {
					moveTo(dragOnSquare, true);
				} else {
					remove();
					Board.Instance.FreeMovementBoardChangeCallback?.Invoke();
				}
			} else if (dragOnSquare != null && !dragOnSquare.Equals(mySquare)) {
				Board.Instance.MovePawnRequest(dragOnSquare);
				dragOnSquare = null;
			} else {
				setPawnPosition(true);
				Board.Instance.SelectedPawn = null;
			}
		} else if (Board.Instance.FreeMovement && mySquare == null) {
			if (Board.Instance.SelectedPawn == null || !Board.Instance.SelectedPawn.Equals(this)) {
				Board.Instance.SelectedPawn = this;
			} else {
				Board.Instance.SelectedPawn = null;
			}
		}
		// Resetting the press point to zero makes the next MouseDrag wait for a new MouseDown.
		initialMousePosition.x = 0;
		initialMousePosition.y = 0;
		selectedMe = false;
	}


}
