/*
 * Draws one board square and tracks its name, its square colour and the pawn on it, while
 * switching a set of overlay images on and off. Each highlight state lives only in whether its
 * image's GameObject is active, so the query properties read that flag back rather than keep
 * separate fields. A tap goes through PointerClick to the Board singleton. In square-selection
 * mode it toggles a yellow mark; otherwise a highlighted square becomes a free-placement spot, a
 * premove end or a move target.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class Square : MonoBehaviour
{

	[SerializeField]
	Image highlight;           

	[SerializeField]
	Image moveHighlight;         

	[SerializeField]
	Image checkHighlight;

	[SerializeField]
	Image dragHighlight;

	[SerializeField]
	Image selectionHighlight;

	[SerializeField]
	Image boardSetupHighlight;

	[SerializeField]
	Image squareSelectionHighlight;

	[SerializeField]
	Image premoveHighlight;

	private string squareName = "";    // references a particular square

	private Boolean isWhiteSquare = true;						//references this square color
    
    private SinglePawn currentPawn;										// Reference to the pawn currently on this square

	/// <summary>
	/// Hides all eight overlays at start, so a square begins unmarked whatever the prefab had
	/// active.
	/// </summary>
	void Start() {
        RemoveHighlight();
        RemoveMoveHighlight();
		RemoveDragHighlight();
		RemoveCheckHighlight();
        RemoveMarkedSquare();
		RemovePremoveHighlight();
	}

	public string SquareName {
		get { return squareName; }
		set { squareName = value; }
	}

	public Boolean IsWhiteSquare {
		get{ return isWhiteSquare;   }
		set{ isWhiteSquare = value;  }
	}

	public SinglePawn CurrentPawn {
		get { return currentPawn; }
		set { currentPawn = value; }
	}

	/// <summary>
	/// True if either the normal or the board-setup highlight is active; PointerClick acts on a
	/// move only for such squares.
	/// </summary>
	public Boolean IsHighlighted {
		get { return this.highlight.gameObject.activeSelf || this.boardSetupHighlight.gameObject.activeSelf; }
	} 

	public void ToggleSquareSelection(Color color){
		SelectSquare(!IsSquareSelected, color);
	}

	public void SelectSquare(bool select, string colorName = "Green"){
		SelectSquare(select, Utilities.GetColorFromString(colorName));
	}

	/// <summary>
	/// Takes only RGB from the given colour and keeps the image's current alpha, then notifies the
	/// Board on every call, both when marking and when clearing.
	/// </summary>
	public void SelectSquare(bool select, Color color){
		squareSelectionHighlight.gameObject.SetActive(select);
		squareSelectionHighlight.color = new Color(color.r, color.g, color.b, squareSelectionHighlight.color.a);
		Board.Instance.OnSquareSelectAsSelection (this);
	}

	public bool IsSquareSelected {
		get { return squareSelectionHighlight.gameObject.activeSelf; }
	}
		
	/// <summary>
	/// The three-argument Color constructor sets alpha to 1, so callers get the mark's colour fully
	/// opaque.
	/// </summary>
	public Color SelectedSquareColor{
		get { 
			Color selColor = squareSelectionHighlight.color;
			return new Color (selColor.r, selColor.g, selColor.b);
		}
	}

	public void HighlightDrag() {
		this.dragHighlight.gameObject.SetActive(true);
	}

	public void HighlightMove() {
        this.moveHighlight.gameObject.SetActive(true);
    }

	public void HighlightCheck() {
		this.checkHighlight.gameObject.SetActive (true);
	}
		
	/// <summary>
	/// Alpha is 0 when the board moves only one side's chessmen, so the square still counts as
	/// highlighted for taps while showing nothing; otherwise alpha is 0.6.
	/// </summary>
	public void HighlightSquare() {
		ViewUtils.SetAlpha(highlight, Board.Instance.MoveSingleSideChessmen ? 0.0f: 0.6f);
		highlight.gameObject.SetActive(true);
	}

	public void HighlightBoardSetup() {
		this.boardSetupHighlight.gameObject.SetActive(true);
	}

	public void SelectionHighlight(){
		selectionHighlight.gameObject.SetActive (true);
	}

	public void HighlightPreMove(){
		this.premoveHighlight.gameObject.SetActive (true);
	}

	public void RemoveDragHighlight() {
		this.dragHighlight.gameObject.SetActive(false);
	}

	public void RemoveMoveHighlight() {
		this.moveHighlight.gameObject.SetActive(false);
    }
    
    public void RemoveMarkedSquare(){
        squareSelectionHighlight.gameObject.SetActive(false);
    }

	public void RemovePremoveHighlight() {
		this.premoveHighlight.gameObject.SetActive(false);
	}

	public void RemoveHighlight() {
		this.highlight.gameObject.SetActive(false);
		this.boardSetupHighlight.gameObject.SetActive(false);
		this.selectionHighlight.gameObject.SetActive(false);
	}
		
	public void RemoveCheckHighlight() {
		this.checkHighlight.gameObject.SetActive(false);
	}
		
	/// <summary>
	/// Square-selection mode is checked first, so it works even while a move is playing; outside
	/// that mode, taps during a playing move are dropped.
	/// </summary>
	public void PointerClick() {
		if(Board.Instance.IsBoardSquareSelection){
			AudioObject.Instance.PlayButtonClick();
			SelectSquare (!squareSelectionHighlight.gameObject.activeSelf, ValueConstants.COLOR_YELLOW);
			return;
		}
		if (Board.Instance.IsPlayingMove) {
			return;
		}
		if (IsHighlighted) {
			// Free movement moves the selected pawn here and adds a new pawn of the same name at
			// its old local position, which then becomes the selection.
			if(Board.Instance.FreeMovement && Board.Instance.SelectedPawn!=null){
				SinglePawn sPawn = Board.Instance.AddPuzzlePawn (Board.Instance.SelectedPawn.PawnName, Board.Instance.SelectedPawn.transform.localPosition);
				Board.Instance.SelectedPawn.moveTo (this, false);
				Board.Instance.SelectedPawn = sPawn;
			}else if(Board.Instance.PreMovePawn!=null){
				Board.Instance.PreMoveEndSquare = this;
			}
			else{
				Board.Instance.MovePawnRequest (this);
            }
		}
	} // End of PointerClick
}
