/*
 * Shows a chess move tree (PGN) as TextMeshPro rich text with clickable links, keeps the board on
 * the selected move, and lets the user navigate, play through, annotate, branch and delete moves.
 * The tree lives in pgnLinkData.MovesList as three parallel lists (entry kind, value, visit
 * state), where a "SubVariation" value is itself such a tree. Most methods walk it recursively
 * with a running move counter and return -1 once the target link is handled. The selection is
 * shown by splicing highlight tags into htmlMoveList, and selectedVariation holds the links of the
 * list containing it, for arrow and play navigation. In online coaching the controlling coach
 * mirrors changes to others through Messages sends, and visit states track which nodes students
 * have been shown.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using CommonLib;
using Messages;

public class PGNHolder : MonoBehaviour
{
	/// <summary>
	/// Controls what SetPGNData highlights after loading. SelectNone, or an empty tree, clears the
	/// selection and resets the board to the initial position. SelectFirst and SelectLast pick the
	/// first or last move of the top-level line. AsItIs highlights nothing and leaves the board
	/// untouched, so the caller can select afterwards.
	/// </summary>
	public enum SelectionType
	{
		AsItIs = 0,
		SelectFirst = 1,
		SelectLast = 2,
		SelectNone = 3
	}

	[SerializeField] private OpenHyperlinks		pgnText			= null;
	[SerializeField] private GameObject			textBeforeButton = null;
	[SerializeField] private GameObject			textAfterButton = null;
	[SerializeField] private GameObject			annotationButton = null;
	[SerializeField] private GameObject			leftMoveButton	= null;
	[SerializeField] private GameObject			playButton		= null;
	[SerializeField] private GameObject			stopButton		= null;
	[SerializeField] private GameObject			rightMoveButton	= null;
	[SerializeField] private GameObject			deleteVariationButton = null;
	[SerializeField] private GameObject			flipButton		= null;
	[SerializeField] private GameObject			exportButton	= null;

	[SerializeField] private Image				disabledLayer	= null;
	[SerializeField] private GameObject			bottomBar		= null;
	[SerializeField] private RectTransform		textScroller	= null;

	/// <summary>
	/// Move tree being shown. Every index-based operation in this class reads and edits its
	/// MovesList in place, so the three inner lists must always stay the same length.
	/// </summary>
	private PGNLinkData							pgnLinkData;
	/// <summary>
	/// Visit state of the node most recently reached. The link-based createVisitedMoveList writes
	/// it, and ShowSelection reads it to decide on green marking and broadcast. SelectNotation
	/// resets it to NotVisited before each selection.
	/// </summary>
	private PGNLinkData.NodeVisitState 			newNodeVisitState;
	/// <summary>
	/// Set by createVisitedMoveList when a subvariation already shown to students follows the
	/// selected move, before the next move. It suppresses the MakeCoachMove send and makes
	/// ShowSelection broadcast the selection.
	/// </summary>
	private bool								visitedMainLineAfterSub = false;
	/// <summary>
	/// Annotation received from another client. While it is non-null, iterateToAddText applies its
	/// text directly instead of opening the popup, then clears it.
	/// </summary>
	private Messages.MoveAnnotation				moveAnnotation = null;
	/// <summary>
	/// Rich text currently given to pgnText. Highlight and green tags are spliced into it, so while
	/// a move is selected it differs from GetHtmlMoveListString output.
	/// </summary>
	private string								htmlMoveList = "";
	/// <summary>
	/// Link IDs of the "Moves" entries, in order, of the one list (main line or a single
	/// subvariation) that holds the selection. The arrow buttons and playback index into it.
	/// </summary>
	private List<string>						selectedVariation = new List<string>();

	// Use this for initialization
	void Awake ()
	{
		// The flip button is hidden during online coaching.
		if (GameTableController.Instance.IsOnlineCoaching)
		{
			flipButton.gameObject.SetActive(false);
		}

		// The disabled overlay gets alpha 0 during online coaching on the game table, and 0.25
		// otherwise.
		ViewUtils.SetAlpha(disabledLayer, (BaseController.Instance is GameTableController) && GameTableController.Instance.IsOnlineCoaching ? 0f : 0.25f);
		// Registers the keyboard shortcuts and hides the overlay, so the holder starts editable.
		DisablePGNHolder = false;
	}

	private void addShortcuts()
	{
		// Each entry maps a key combination to a handler. The last two skip the confirmation popup
		// and delete straight from the current selection: Ctrl+Delete truncates and Shift+Delete
		// removes the full variation.
		List<ShortcutsLayer.ShortcutCallback> shortcutCallbacks = new List<ShortcutsLayer.ShortcutCallback>
		{
			new ShortcutsLayer.ShortcutCallback{ callback = OnLeftArrowClick, keyCombinations = new List<KeyCode> { KeyCode.LeftArrow }, description = "Previous Move" },
			new ShortcutsLayer.ShortcutCallback{ callback = OnRightArrowClick, keyCombinations = new List<KeyCode> { KeyCode.RightArrow }, description = "Next Move" },
			new ShortcutsLayer.ShortcutCallback{ callback = OnTextBeforeClick, keyCombinations = new List<KeyCode> { KeyCode.LeftAlt, KeyCode.LeftArrow }, description = "Add Text before" },
			new ShortcutsLayer.ShortcutCallback{ callback = OnTextAfterClick, keyCombinations = new List<KeyCode> { KeyCode.LeftAlt, KeyCode.RightArrow }, description = "Add Text after" },
			new ShortcutsLayer.ShortcutCallback{ callback = OnAnnotationClick, keyCombinations = new List<KeyCode> { KeyCode.LeftAlt, KeyCode.UpArrow }, description = "Add Annotation Symbol" },
			new ShortcutsLayer.ShortcutCallback{ callback = OnExportClick, keyCombinations = new List<KeyCode> { KeyCode.LeftControl, KeyCode.S }, description = "Export to a PGN file" },
			new ShortcutsLayer.ShortcutCallback{ callback = OnDeleteVariationClick, keyCombinations = new List<KeyCode> { KeyCode.Delete }, description = "Delete Moves" },
			new ShortcutsLayer.ShortcutCallback{ callback = delegate () { DeleteVariation(false, pgnText.SelectedLinkID); }, keyCombinations = new List<KeyCode> { KeyCode.LeftControl, KeyCode.Delete }, description = "Delete all the moves from the selection" },
			new ShortcutsLayer.ShortcutCallback{ callback = delegate () { DeleteVariation(true, pgnText.SelectedLinkID); }, keyCombinations = new List<KeyCode> { KeyCode.LeftShift, KeyCode.Delete }, description = "Delete full variation" }
		};
		ShortcutsLayer.Instance.AddShortcutCallback(shortcutCallbacks);
	}

	private void removeShortcuts()
	{
		// Lists the same nine combinations that addShortcuts registers, so the two lists must be
		// edited together.
		List<List<KeyCode>> shortcutCallbacks = new List<List<KeyCode>>
		{
			new List<KeyCode> { KeyCode.LeftArrow },
			new List<KeyCode> { KeyCode.RightArrow },
			new List<KeyCode> { KeyCode.LeftAlt, KeyCode.LeftArrow },
			new List<KeyCode> { KeyCode.LeftAlt, KeyCode.RightArrow },
			new List<KeyCode> { KeyCode.LeftAlt, KeyCode.UpArrow },
			new List<KeyCode> { KeyCode.LeftControl, KeyCode.S },
			new List<KeyCode> { KeyCode.Delete },
			new List<KeyCode> { KeyCode.LeftControl, KeyCode.Delete },
			new List<KeyCode> { KeyCode.LeftShift, KeyCode.Delete }
		};
		ShortcutsLayer.Instance.RemoveShortcutCallback(shortcutCallbacks);
	}

	/// <summary>
	/// Replaces the shown tree: clears old state, renders the HTML, wires link clicks to
	/// SelectNotation without animation, then applies the selection mode. data must not be null,
	/// since its HTML is built right away.
	/// </summary>
	public void SetPGNData(PGNLinkData data, SelectionType selection = SelectionType.SelectLast)
	{
		this.clearPGNData();
		this.pgnLinkData = data;
		this.htmlMoveList = data.GetHtmlMoveListString();
		this.selectedVariation.Clear();
		this.pgnText.SetData(this.htmlMoveList, delegate(TMP_LinkInfo linkInfo)
		{
			this.SelectNotation(linkInfo.GetLinkID(), false);
		});

		// An empty tree always goes through clearAllSelection, whatever mode was asked. That also
		// resets the board and, for the controlling coach, sends an empty selection.
		if (selection == SelectionType.SelectNone || !HasAnalysisMove)
		{
			this.clearAllSelection();
		}
		else if (selection == SelectionType.SelectFirst)
		{
			this.selectFirstNotation(false, true);
		}
		else if (selection == SelectionType.SelectLast)
		{
			this.selectLastNotation();
		}
	}

	/// <summary>
	/// True once a selection has filled selectedVariation. clearAllSelection and SetPGNData empty
	/// it again.
	/// </summary>
	public bool HasSelectedAnalysisMove
	{
		get
		{
			return (this.selectedVariation != null && this.selectedVariation.Count > 0);
		}
	}

	/// <summary>
	/// True when something is selected and it is not the first move of the top-level line. Only
	/// that one top-level move is compared, so a selection inside a subvariation also gives true.
	/// </summary>
	public bool HasSelectedAboveFirstMove
	{
		get
		{
			if (this.HasSelectedAnalysisMove)
			{
				List<List<object>> currentMoveList = this.pgnLinkData.MovesList;
				int count = currentMoveList [0].Count;
				for (int i = 0; i < count; i++)
				{
					if ("Moves".Equals(currentMoveList [0] [i]))
					{
						return (!pgnText.SelectedLinkID.Equals(currentMoveList [1] [i]));
					}
				}
			}

			return false;
		}
	}

	/// <summary>
	/// Any entry in the top-level list counts, so a tree holding only an annotation also reports
	/// moves.
	/// </summary>
	public bool HasAnalysisMove
	{
		get
		{
			return (pgnLinkData != null && pgnLinkData.MovesList != null && pgnLinkData.MovesList.Count > 0 && pgnLinkData.MovesList [0].Count > 0);
		}
	}

	/// <summary>
	/// Raw link ID of the highlighted move, empty when nothing is selected.
	/// </summary>
	public string CoachingSelectedLink
	{
		get { return pgnText.SelectedLinkID; }
	}

	/// <summary>
	/// Resets the board to its initial FEN and side; sendFenSetup is passed to the board unchanged.
	/// </summary>
	private void setInitialSetup(bool sendFenSetup)
	{
		Board.Instance.SetupInitialBoard(Board.Instance.InitialFEN, Board.Instance.AmIWhite, 0, true, sendFenSetup);
	}

	/// <summary>
	/// Selects the first "Moves" entry of the top-level list. When playMove is true, ShowSelection
	/// does not record selectedVariation, so markVariation must then be true for arrows and
	/// playback to keep working.
	/// </summary>
	private void selectFirstNotation(bool playMove, bool markVariation)
	{
		List<List<object>> currentMoveList = this.pgnLinkData.MovesList;
		if (currentMoveList.Count > 0)
		{
			int count = currentMoveList [0].Count;
			for (int i = 0; i < count; i++)
			{
				if ("Moves".Equals(currentMoveList [0] [i]))
				{
					string linkID = "" + currentMoveList [1] [i];
					this.SelectNotation(linkID, playMove);
					if (markVariation)
					{
						this.markSelectedVariation(-1, linkID, this.pgnLinkData.MovesList);
					}
					break;
				}
			}
		}
	}

	/// <summary>
	/// Scans backwards, so annotations and subvariations after the last top-level move are skipped.
	/// </summary>
	private void selectLastNotation()
	{
		List<List<object>> currentMoveList = this.pgnLinkData.MovesList;
		if (currentMoveList.Count > 0)
		{
			int count = currentMoveList [0].Count - 1;
			for (int i = count; i >= 0; i--)
			{
				if ("Moves".Equals(currentMoveList [0] [i]))
				{
					string linkID = "" + currentMoveList [1] [i];
					this.SelectNotation(linkID, false);
					break;
				}
			}
		}
	}

	/// <summary>
	/// Moves the board to the given link ID and highlights it. The board gets all the ID's
	/// space-separated fields to set up the position, or only index 7 to play it as a move when
	/// isPlaying is true. Returns true when the tree is empty (after clearing) or ShowSelection
	/// succeeds. An empty link, a link absent from htmlMoveList or a missing Board clears the
	/// selection and returns false.
	/// </summary>
	public bool SelectNotation(string fenString, bool isPlaying)
	{
		if (!this.HasAnalysisMove)
		{
			this.clearAllSelection();
			return true;
		}

		if (fenString != null && fenString.Length > 0)
		{
			if (!htmlMoveList.Contains(fenString))
			{
				this.clearAllSelection();
				return false;
			}
			
			if (Board.Instance != null)
			{
				if (Board.Instance.IsAnalysis)
				{
					Board.Instance.ClearRecordList();
				}

				// ControllingCoachID is -1 only while the board call runs and is restored right
				// after, so the board update runs with no controlling coach set.
				long controllingCoachID = GameTableController.Instance.ControllingCoachID;
				GameTableController.Instance.ControllingCoachID = -1;

				if (!isPlaying)
				{
					Board.Instance.setupBoard(fenString.Split(ValueConstants.SPACE_SPLIT_OPTION, StringSplitOptions.RemoveEmptyEntries), true, true);
				}
				else
				{
					Board.Instance.makeMovePawnRequest(fenString.Split(new char[] { ' ' })[7], true, true, false);
				}

				GameTableController.Instance.ControllingCoachID = controllingCoachID;

				// Reset here so that only createVisitedMoveList, called inside ShowSelection, can
				// mark this node as newly visited.
				this.newNodeVisitState = PGNLinkData.NodeVisitState.NotVisited;
				return this.ShowSelection(fenString, isPlaying);
			}
		}

		this.clearAllSelection();
		return false;
	}

	/// <summary>
	/// Drops the selection and returns the board to the initial position. When this client is the
	/// controlling coach, it broadcasts an empty selection.
	/// </summary>
	private void clearAllSelection()
	{
		selectedVariation.Clear();
		this.clearCurrentSelection(true);
		setInitialSetup(true);
		sendSelectMoveMessage("", true);
	}

	/// <summary>
	/// Highlights linkID inside htmlMoveList and redraws. A link shorter than 5 characters or not
	/// in the text returns false; an empty tree returns true without doing anything. For an online
	/// coach it first updates visit states through createVisitedMoveList, whose returned list is
	/// unused here. It then handles green student marking and the select message, and finally wraps
	/// the link text in white, bold, size-27 tags.
	/// </summary>
	private bool ShowSelection(string linkID, bool isPlaying)
	{
		if ((linkID == null) || (linkID.Length < 5)) { return false; }
		if (!this.HasAnalysisMove) { return true; }
		string searchPattern = "<link=\"" + linkID + "\">";

		int searchIndex = this.htmlMoveList.IndexOf(searchPattern);
		if (searchIndex < 0) { return false; }

		this.visitedMainLineAfterSub = false;
		if (GameTableController.Instance.AmIOnlineCoach)
		{
			this.createVisitedMoveList(linkID, Board.Instance.InitialFEN, PGNLinkData.NodeVisitState.VisitedForStudents, false, false, pgnLinkData.MovesList);
		}

		this.clearCurrentSelection(false);

		// Searched again because clearCurrentSelection may have removed tags before the link,
		// shifting its position.
		searchIndex = this.htmlMoveList.IndexOf(searchPattern);

		string fontColor = "<color=#FFFFFF>";
		string fontSize = "<size=27>";
		string closeTags = "</size></b></color>";
		string linkEnd = "</link>";

		string initialString = this.htmlMoveList.Substring(0, searchIndex);
		// Checks only the last 17 characters before the link for the green opening tag, which
		// tells whether this link is already wrapped as student-visited. Only an unwrapped link
		// can be newly marked.
		if (initialString.IndexOf("<color=#00FF00>", (initialString.Length - "<color=#00FF00>".Length - 2)) < 0)
		{
			// Live coaching only. A node that createVisitedMoveList just made VisitedForStudents
			// is wrapped in green, and searchIndex moves past the inserted tag so it still points
			// at the link. Students are then sent the updated PGN.
			if ((this.newNodeVisitState == PGNLinkData.NodeVisitState.VisitedForStudents) && GameTableController.Instance.IsLiveCoaching)
			{
				int index = this.htmlMoveList.IndexOf(linkEnd, searchIndex) + linkEnd.Length;
				string currentSelection = this.htmlMoveList.Substring(searchIndex, (index - searchIndex));
				this.htmlMoveList = initialString + "<color=#00FF00>" + currentSelection + "</color>" + this.htmlMoveList.Substring(index);
				searchIndex += "<color=#00FF00>".Length;

				this.updateStudentPGN(this.visitedMainLineAfterSub);
			}

			// Broadcast is false only when the node just received a visit state and no
			// student-visited subvariation follows it.
			sendSelectMoveMessage(linkID, this.newNodeVisitState == PGNLinkData.NodeVisitState.NotVisited || this.visitedMainLineAfterSub);
			this.newNodeVisitState = PGNLinkData.NodeVisitState.NotVisited;
		}
		else
		{
			// A link already marked green is always broadcast.
			sendSelectMoveMessage(linkID, true);
		}

		// The tags go inside the link, between its opening tag and </link>, so it stays clickable.
		// For example <link="id">X</link> becomes
		// <link="id"><color=#FFFFFF><b><size=27>X</size></b></color></link>. clearCurrentSelection
		// and AddPgnNAG search for exactly these tag strings.
		int secondPartIndex = searchIndex + searchPattern.Length;
		int linkEndIndex = this.htmlMoveList.IndexOf(linkEnd, secondPartIndex, StringComparison.OrdinalIgnoreCase);
		string firstString = this.htmlMoveList.Substring(0, secondPartIndex);
		string secondString = this.htmlMoveList.Substring(secondPartIndex, (linkEndIndex - secondPartIndex));
		string thirdString = this.htmlMoveList.Substring(linkEndIndex);

		this.htmlMoveList = firstString + fontColor + "<b>" + fontSize + secondString + closeTags + thirdString;

		this.pgnText.SetData(htmlMoveList);
		this.pgnText.SelectedLinkID = linkID;
		{
			// During playback selectedVariation is left as it is, so the next-step index stays
			// valid.
			if (!isPlaying)
			{
				this.markSelectedVariation(-1, linkID, this.pgnLinkData.MovesList);
			}
		}
		return true;
	}

	/// <summary>
	/// Removes the first white highlight found, up to its first &lt;/color&gt;, and forgets the
	/// selected link, so only one highlight is expected at a time. Pass false when the caller
	/// redraws pgnText itself afterwards.
	/// </summary>
	private void clearCurrentSelection(bool setHtmlMoveList)
	{
		string fontColor = "<color=#FFFFFF>";
		string fontSize = "<size=27>";
		string closeTags = "</size></b></color>";

		int searchIndex = this.htmlMoveList.IndexOf(fontColor, StringComparison.OrdinalIgnoreCase);
		if (searchIndex > -1)
		{
			int endIndex = this.htmlMoveList.IndexOf("</color>", searchIndex, StringComparison.OrdinalIgnoreCase) + "</color>".Length;
			string firstPart = this.htmlMoveList.Substring(0, searchIndex);
			string selection = this.htmlMoveList.Substring(searchIndex, (endIndex - searchIndex));
			string lastPart = this.htmlMoveList.Substring(endIndex);

			selection = selection.Replace((fontColor + "<b>" + fontSize), "").Replace(closeTags, "");
			this.htmlMoveList = firstPart + selection + lastPart;
			if (setHtmlMoveList)
			{
				this.pgnText.SetData(htmlMoveList);
			}
		}

		this.pgnText.SelectedLinkID = "";
	}

	/// <summary>
	/// Only the controlling coach sends; other clients do nothing. An empty linkID stands for no
	/// selection.
	/// </summary>
	private void sendSelectMoveMessage(string linkID, bool broadcast)
	{
		if (GameTableController.Instance.AmIControllingCoach)
		{
			Messages.SelectAMove selectAMove = new Messages.SelectAMove();
			selectAMove.coachingID = GameTableController.Instance.CoachingID;
			selectAMove.selectedLink = linkID;
			selectAMove.broadcast = broadcast;
			Messages.MessageHandler.Instance.SendMessage(selectAMove);
		}
	}

	/// <summary>
	/// Depth-first search for linkID. When it is found, selectedVariation becomes the moves of the
	/// list that directly contains it, and -1 is returned to stop every level. Otherwise it returns
	/// the running count of moves seen, which callers start at -1.
	/// </summary>
	private int markSelectedVariation(int currentIndex, string linkID, List<List<object>> moveList)
	{
		int count = moveList [0].Count;
		for (int i = 0; i < count; i++)
		{
			if ("SubVariation".Equals(moveList [0] [i]))
			{
				currentIndex = this.markSelectedVariation(currentIndex, linkID, (List<List<object>>)moveList [1] [i]);
				if (currentIndex == -1) { return -1; }
			}
			else if ("Moves".Equals(moveList [0] [i]))
			{
				currentIndex++;
				if (linkID.Equals(moveList [1] [i]))
				{
					this.setSelectedVariation(moveList);
					return -1;
				}
			}
		}

		return currentIndex;
	}

	/// <summary>
	/// Takes only "Moves" entries, so annotations and nested subvariations are skipped, and moves
	/// of a parent line before a subvariation are not included.
	/// </summary>
	private void setSelectedVariation(List<List<object>> moveList)
	{
		this.selectedVariation.Clear();
		int count = moveList [0].Count;
		for (int i = 0; i < count; i++)
		{
			if ("Moves".Equals(moveList [0] [i]))
			{
				selectedVariation.Add("" + moveList [1] [i]);
			}
		}
	}

	/// <summary>
	/// Applies an annotation from another client without a popup. The field is set before the walk
	/// so that iterateToAddText takes its direct branch.
	/// </summary>
	public void OnMoveAnnotation(Messages.MoveAnnotation moveAnnotation)
	{
		this.moveAnnotation = moveAnnotation;
		this.iterateToAddText(-1, this.moveAnnotation.selectedLink, pgnLinkData.MovesList, this.moveAnnotation.isBeforeMove);
	}

	/// <summary>
	/// Opens the text popup for the annotation just before the selected move.
	/// </summary>
	public void OnTextBeforeClick()
	{
		AudioObject.Instance.PlayButtonClick();
		iterateToAddText(-1, pgnText.SelectedLinkID, pgnLinkData.MovesList, true);
	}

	/// <summary>
	/// Opens the text popup for the annotation just after the selected move.
	/// </summary>
	public void OnTextAfterClick()
	{
		AudioObject.Instance.PlayButtonClick();
		iterateToAddText(-1, pgnText.SelectedLinkID, pgnLinkData.MovesList, false);
	}

	/// <summary>
	/// Finds linkID depth-first and edits the annotation next to it in the same list: the entry
	/// just before the move for left text, just after it for right text. insertIndex is where that
	/// annotation is or should go. For a move at i=3, an annotation at 2 gives 2 (replace), none
	/// gives 3 (insert, pushing the move to 4), and right text gives 4. Returns -1 once handled,
	/// else the running move count.
	/// </summary>
	private int iterateToAddText(int currentIndex, string linkID, List<List<object>> moveList, bool isLeftText)
	{
		int count = moveList [0].Count;
		for (int i = 0; i < count; i++)
		{
			if ("SubVariation".Equals(moveList [0][i]))
			{
				currentIndex = this.iterateToAddText(currentIndex, linkID, (List<List<object>>)moveList [1] [i], isLeftText);
				if (currentIndex == -1) { return -1; }
			}
			else if ("Moves".Equals(moveList [0][i]))
			{
				currentIndex++;
				if (linkID.Equals(moveList [1] [i]))
				{
					string text = "";
					if (isLeftText)
					{
						if ((i > 0) && "Annotation".Equals(moveList [0] [i - 1]))
						{
							text = "" + moveList [1] [i - 1];
						}
					}
					else
					{
						if ((i < count - 1) && "Annotation".Equals(moveList [0] [i + 1]))
						{
							text = "" + moveList [1] [i + 1];
						}
					}

					int insertIndex = (isLeftText ? (text.Length > 0 ? i - 1 : i) : i + 1);
					if (moveAnnotation != null)
					{
						// Skipped when both texts are empty. addAnnotationText with an empty new
						// text removes the entry at insertIndex, which would then not be an
						// annotation.
						if (text.Length > 0 || moveAnnotation.text.Length > 0)
						{
							addAnnotationText(text, moveAnnotation.text, moveList, insertIndex, linkID, PGNLinkData.NodeVisitState.NotVisited);
						}
						this.moveAnnotation = null;
					}
					else
					{
						PGNAddTextPopup addTextPopup = PrefabHandler.Instance.getSingleTonPrefabs<PGNAddTextPopup>(PopupLayer.Instance.Layer2);
						// Uses pgnText.SelectedLinkID rather than linkID, and hands the popup its
						// field at index 6. The button handlers pass the selected link, so for
						// them the two are the same.
						addTextPopup.SetData(text, isLeftText, pgnText.SelectedLinkID.Split(ValueConstants.SPACE_SPLIT_OPTION, StringSplitOptions.RemoveEmptyEntries)[6]);
						addTextPopup.showPopup();
						// Runs when the popup closes. The controlling coach sends the entered text
						// even when it is unchanged. Changed text is applied with the move's own
						// visit state, and the coach PGN is resent. Unchanged, non-empty text only
						// copies the move's visit state onto the existing annotation. The student
						// PGN is sent in every case.
						addTextPopup.PopupCloseCallback = delegate ()
						{
							string newText = addTextPopup.EnteredText;
							if (GameTableController.Instance.AmIControllingCoach)
							{
								Messages.MoveAnnotation moveAnnotation = new Messages.MoveAnnotation();
								moveAnnotation.coachingID = GameTableController.Instance.CoachingID;
								moveAnnotation.selectedLink = linkID;
								moveAnnotation.text = newText;
								moveAnnotation.isBeforeMove = isLeftText;
								Messages.MessageHandler.Instance.SendMessage(moveAnnotation);
							}
							if (!text.Equals(newText))
							{
								this.addAnnotationText(text, newText, moveList, insertIndex, linkID, (PGNLinkData.NodeVisitState)moveList[2][i]);
								this.updateCoachPGN();
							}
							else if (text.Length > 0)
							{
								moveList[2][insertIndex] = moveList[2][i];
							}
							this.updateStudentPGN(false);
						};
					}

					return -1;
				}
			}
		}

		return currentIndex;
	}

	/// <summary>
	/// Edits the annotation slot at insertIndex in all three lists. An empty newText removes it, an
	/// empty old text inserts a new "Annotation" entry there, and otherwise text and visit state
	/// are replaced. The HTML is rebuilt from the data, which drops the old highlight, so linkID is
	/// highlighted again.
	/// </summary>
	private void addAnnotationText(string text, string newText, List<List<object>> moveList, int insertIndex, string linkID, PGNLinkData.NodeVisitState visitState)
	{
		if (newText.Length == 0)
		{
			moveList[0].RemoveAt(insertIndex);
			moveList[1].RemoveAt(insertIndex);
			moveList[2].RemoveAt(insertIndex);
		}
		else if (text.Length == 0)
		{
			moveList[0].Insert(insertIndex, "Annotation");
			moveList[1].Insert(insertIndex, newText);
			moveList[2].Insert(insertIndex, visitState);
		}
		else
		{
			moveList[1][insertIndex] = newText;
			moveList[2][insertIndex] = visitState;
		}

		this.htmlMoveList = this.pgnLinkData.GetHtmlMoveListString();
		this.pgnText.SetData(htmlMoveList);
		this.ShowSelection(linkID, false);
	}

	/// <summary>
	/// Works only with a link selected (longer than 5 characters). The symbol is field index 8 of
	/// the link ID, where "-" means none, and the popup opens with it preselected. On close an
	/// empty choice becomes "-". The controlling coach sends the choice, and it is applied locally
	/// only if it changed.
	/// </summary>
	public void OnAnnotationClick()
	{
		if (pgnText.SelectedLinkID.Length > 5)
		{
			AudioObject.Instance.PlayButtonClick();
			string currentSymbol = pgnText.SelectedLinkID.Split(ValueConstants.SPACE_SPLIT_OPTION, StringSplitOptions.RemoveEmptyEntries)[8];
			if ((currentSymbol == null) || "-".Equals(currentSymbol))
			{
				currentSymbol = "";
			}

			AnnotationPopup annotationPopup = PrefabHandler.Instance.getSingleTonPrefabs<AnnotationPopup>(PopupLayer.Instance.Layer2);
			annotationPopup.showPopup();
			annotationPopup.SetSelected(currentSymbol);
			annotationPopup.PopupCloseCallback = delegate()
			{
				string selectedSymbol = annotationPopup.SelectedSymbol;
				if ((selectedSymbol == null) || (selectedSymbol.Length == 0))
				{
					selectedSymbol = "-";
				}

				if (GameTableController.Instance.AmIControllingCoach)
				{
					Messages.MoveNAG moveNAG = new Messages.MoveNAG();
					moveNAG.coachingID = GameTableController.Instance.CoachingID;
					moveNAG.selectedLink = pgnText.SelectedLinkID;
					moveNAG.notationAnnotation = selectedSymbol;
					Messages.MessageHandler.Instance.SendMessage(moveNAG);
				}

				if (!currentSymbol.Equals(selectedSymbol))
				{
					this.AddPgnNAG(selectedSymbol);
					this.updateCoachPGN();
				}
				this.updateStudentPGN(false);
			};
		}
	}

	/// <summary>
	/// Changes the selected move's symbol in three places: field index 8 of the link ID, the
	/// visible text inside the link in htmlMoveList, and the data node. The HTML edit relies on the
	/// link being highlighted, because the edited span ends at the highlight's closing tags.
	/// </summary>
	public void AddPgnNAG(string selectedSymbol)
	{
		if ((selectedSymbol == null) || (selectedSymbol.Length == 0))
		{
			selectedSymbol = "-";
		}

		string currentSymbol = pgnText.SelectedLinkID.Split(ValueConstants.SPACE_SPLIT_OPTION, StringSplitOptions.RemoveEmptyEntries)[8];
		if ((currentSymbol == null) || "-".Equals(currentSymbol))
		{
			currentSymbol = "";
		}

		string[] selectedLinkParts = pgnText.SelectedLinkID.Split(ValueConstants.SPACE_SPLIT_OPTION, StringSplitOptions.RemoveEmptyEntries);
		selectedLinkParts [8] = selectedSymbol;

		int partLength = selectedLinkParts.Length;
		string newSelectedLink = selectedLinkParts [0];
		for (int i = 1; i < partLength; i++)
		{
			newSelectedLink += " " + selectedLinkParts [i];
		}

		// The span runs from the selected link's opening tag to its highlight close tags.
		// Replacing the old ID inside it updates the link target, and the symbol text is then
		// adjusted.
		int index1 = htmlMoveList.IndexOf("<link=\"" + pgnText.SelectedLinkID);
		int index2 = htmlMoveList.IndexOf("</size></b></color>", index1, StringComparison.OrdinalIgnoreCase);
		string firstPart = htmlMoveList.Substring(0, index1);
		string linkPart = htmlMoveList.Substring(index1, (index2 - index1));
		string lastPart = htmlMoveList.Substring(index2);

		linkPart = linkPart.Replace(pgnText.SelectedLinkID, newSelectedLink);
		// Example: going from "-" to S appends " S"; from S to "-" removes " S"; from S to T
		// replaces S with T within the span.
		if ("-".Equals(selectedSymbol))
		{
			linkPart = linkPart.Replace(" " + currentSymbol, "");
		}
		else if ((currentSymbol == null) || (currentSymbol.Length == 0))
		{
			linkPart += " " + selectedSymbol;
		}
		else
		{
			linkPart = linkPart.Replace(currentSymbol, selectedSymbol);
		}

		htmlMoveList = firstPart + linkPart + lastPart;
		pgnText.SetData(htmlMoveList);
		
		// Must run before SelectedLinkID is reassigned, because it finds the node by the old ID.
		// It also rebuilds selectedVariation so its entries carry the new ID.
		this.updateCurrentSymbol(pgnText.SelectedLinkID, newSelectedLink, pgnLinkData.MovesList);
		pgnText.SelectedLinkID = newSelectedLink;
	}

	/// <summary>
	/// Replaces oldLinkID with newLinkID in a matching "Moves" entry, searching nested
	/// subvariations too. Scanning of a list stops where it matched, and that list becomes
	/// selectedVariation.
	/// </summary>
	private void updateCurrentSymbol(string oldLinkID, string newLinkID, List<List<object>> moveList)
	{
		int count = moveList [0].Count;
		for (int i = 0; i < count; i++)
		{
			if ("SubVariation".Equals(moveList [0][i]))
			{
				this.updateCurrentSymbol(oldLinkID, newLinkID, (List<List<object>>)moveList [1] [i]);
			}
			else if ("Moves".Equals(moveList [0][i]))
			{
				if (oldLinkID.Equals(moveList[1][i]))
				{
					moveList [1] [i] = newLinkID;
					this.setSelectedVariation(moveList);
					break;
				}
			}
		}
	}

	/// <summary>
	/// Steps back within selectedVariation. At the line's first move, selectPreviousVariation looks
	/// for the move before the branch point; if there is none, the selection is cleared to the
	/// initial position. Does nothing when nothing is selected.
	/// </summary>
	public void OnLeftArrowClick()
	{
		if (this.selectedVariation.Count > 0)
		{
			AudioObject.Instance.PlayButtonClick();
			int currentIndex = this.selectedVariation.IndexOf(pgnText.SelectedLinkID);
			if (currentIndex > 0)
			{
				this.SelectNotation(selectedVariation [currentIndex - 1], false);
				return;
			}

			if (this.selectPreviousVariation(pgnText.SelectedLinkID, pgnLinkData.MovesList) == 0)
			{
				clearAllSelection();
			}
		}
	}

	// 0: doesn't exists, 1: found the variation, -1: not checking
	private int selectPreviousVariation(string currentSelection, List<List<object>> checkingVariation)
	{
		// Walks depth-first. A move match answers 0 to the caller, and the parent list turns that
		// into a step back, as below.
		int count = checkingVariation [0].Count;
		for (int i = 0; i < count; i++)
		{
			if ("Moves".Equals(checkingVariation [0][i]))
			{
				// Found the current selected link
				if (currentSelection.Equals(checkingVariation[1][i]))
				{
					return 0;
				}
			}
			else if ("SubVariation".Equals(checkingVariation [0][i]))
			{
				int subVariationResult = this.selectPreviousVariation(currentSelection, (List<List<object>>)checkingVariation[1][i]);
				if (subVariationResult == 0)
				{
					// The selection began this subvariation. Scanning back, the first move found
					// is the one it replaces, so the move before that is selected. Example: in
					// [M1, M2, Sub(A1, A2)] with A1 selected, M2 is skipped and M1 selected. In
					// [M1, Sub(A1)] nothing precedes, so 0 passes up a level, and at the top the
					// caller clears the selection.
					bool reachedCurrent = false;
					for (int j = i - 1; j >= 0; j--)
					{
						if ("Moves".Equals(checkingVariation [0][j]))
						{
							if (!reachedCurrent)
							{
								reachedCurrent = true;
							}
							else
							{
								this.SelectNotation((string)checkingVariation [1] [j], false);
								return 1;
							}
						}
					}
					return 0;
				}
				else if (subVariationResult == 1)
				{
					return 1;
				}
			}
		}
		return -1;
	}

	/// <summary>
	/// Starts automatic playback along selectedVariation. If the selection is its last entry, the
	/// line's first move is selected first so playback restarts. With nothing selected but a tree
	/// present, it plays the first top-level move and continues from there. Showing the stop button
	/// marks playback as running.
	/// </summary>
	public void OnPlayClick()
	{
		AudioObject.Instance.PlayButtonClick();

		if (this.selectedVariation.Count > 0)
		{
			this.playButton.SetActive(false);
			this.stopButton.SetActive(true);

			if ((this.selectedVariation.IndexOf(pgnText.SelectedLinkID) + 1) >= this.selectedVariation.Count)
			{
				this.SelectNotation(this.selectedVariation [0], false);
			}

			this.playMoveAfterDelay(1.5f);
		}
		else if (this.HasAnalysisMove)
		{
			this.playButton.SetActive(false);
			this.stopButton.SetActive(true);
			this.selectFirstNotation(true, true);
			this.playMoveAfterDelay(1.5f);
		}
	}

	/// <summary>
	/// The active stop button is the running flag. It is checked before scheduling and again when
	/// the delay ends, so Stop ends the chain. Each step plays the next entry of selectedVariation
	/// with isPlaying true and schedules another 1.5 s step; after the last entry the buttons swap
	/// back.
	/// </summary>
	private void playMoveAfterDelay(float delaySeconds)
	{
		if (this.stopButton.activeSelf)
		{
			Scene0Controller.Instance.CallAfterDelay(delaySeconds, delegate()
			{
				if (this.stopButton.activeSelf)
				{
					int currentIndex = this.selectedVariation.IndexOf(pgnText.SelectedLinkID) + 1;
					if (currentIndex < this.selectedVariation.Count)
					{
						this.SelectNotation(this.selectedVariation [currentIndex], true);
						this.playMoveAfterDelay(1.5f);
					}
					else
					{
						this.updateStopView();
					}
				}
			});
		}
	}

	public void OnStopClick()
	{
		AudioObject.Instance.PlayButtonClick();
		this.updateStopView();
	}

	private void updateStopView()
	{
		this.playButton.SetActive(true);
		this.stopButton.SetActive(false);
	}

	/// <summary>
	/// With nothing selected, plays the first top-level move and records its line. Otherwise plays
	/// the next entry of selectedVariation, and nothing happens at the last entry. A selection
	/// missing from the list (IndexOf -1) moves to entry 0.
	/// </summary>
	public void OnRightArrowClick()
	{
		AudioObject.Instance.PlayButtonClick();

		if (this.selectedVariation.Count <= 0)
		{
			this.selectFirstNotation(true, true);
		}
		else
		{
			int currentIndex = this.selectedVariation.IndexOf(pgnText.SelectedLinkID);
			int variationCount = selectedVariation.Count;
			if (currentIndex < (variationCount - 1))
			{
				this.SelectNotation(this.selectedVariation [currentIndex + 1], true);
			}
		}
	}

	/// <summary>
	/// Needs a selected link. Yes deletes the full variation; No deletes from the selected move
	/// onward.
	/// </summary>
	public void OnDeleteVariationClick()
	{
		if (pgnText.SelectedLinkID.Length > 5)
		{
			AudioObject.Instance.PlayButtonClick();
			ConfirmationPopup popup = PrefabHandler.Instance.getSingleTonPrefabs<ConfirmationPopup>(PopupLayer.Instance.Layer2);
			popup.SetMessage ("Delete Variation", "Do you want to 'Delete Full Variation' or 'Delete all the Moves from the Selected Position'?");
			popup.SetYesNoButtonText ("Delete Full Variation", "Delete from Selection", 30);
			popup.SetCallback (() => 
				{
					DeleteVariation (true, pgnText.SelectedLinkID);
					popup.hidePopup ();
				}, 
			() => 
				{
					DeleteVariation (false, pgnText.SelectedLinkID);
					popup.hidePopup ();
				});

			popup.showPopup();
		}
	}

	/// <summary>
	/// An empty link, or deleteVariation returning -2 at the top level, empties the whole tree and
	/// redisplays it with no selection. -2 at the top level means the first top-level move, or a
	/// full delete of any top-level move. The controlling coach then sends the delete and both
	/// PGNs, even when nothing matched.
	/// </summary>
	public void DeleteVariation(bool deleteFullVariation, string selectedLinkID)
	{
		if ((selectedLinkID == null) || selectedLinkID.Length == 0 || (this.deleteVariation(-1, selectedLinkID, this.pgnLinkData.MovesList, deleteFullVariation) == -2))
		{
			this.pgnLinkData.MovesList.Clear();

			this.htmlMoveList = "";
			this.SetPGNData(this.pgnLinkData, SelectionType.SelectNone);
		}

		if (GameTableController.Instance.AmIControllingCoach)
		{
			Messages.DeleteCoachMove deleteCoachMove = new Messages.DeleteCoachMove();
			deleteCoachMove.coachingID = GameTableController.Instance.CoachingID;
			deleteCoachMove.deleteFullVariation = deleteFullVariation;
			deleteCoachMove.selectedLink = selectedLinkID;
			Messages.MessageHandler.Instance.SendMessage(deleteCoachMove);
			this.updateCoachPGN();
			this.updateStudentPGN();
		}
	}

	/// <summary>
	/// Depth-first delete. baseIndex+1 is the running count of this list's first move. Selecting
	/// that move, or asking for a full delete, returns -2, and the parent removes the whole
	/// SubVariation entry. Otherwise the move and every entry after it in this list are removed.
	/// Example: [M1, Ann, M2, M3] entered at -1, deleting from M2 leaves [M1, Ann]. Each edit
	/// re-renders, selecting the last top-level move, and returns -1.
	/// </summary>
	private int deleteVariation(int currentIndex, string linkID, List<List<object>> moveList, bool deleteFullVariation)
	{
		int baseIndex = currentIndex;
		int count = moveList [0].Count;
		for (int i = 0; i < count; i++)
		{
			if ("SubVariation".Equals(moveList [0][i]))
			{
				currentIndex = this.deleteVariation(currentIndex, linkID, (List<List<object>>)moveList [1] [i], deleteFullVariation);
				if (currentIndex == -1) { return -1; }
				else if (currentIndex == -2)
				{
					moveList[0].RemoveAt(i);
					moveList[1].RemoveAt(i);
					moveList[2].RemoveAt(i);
					this.SetPGNData(this.pgnLinkData);
					return -1;
				}
			}
			else if ("Moves".Equals(moveList [0][i]))
			{
				currentIndex++;
				if (linkID.Equals(moveList [1] [i]))
				{
					if (deleteFullVariation || (currentIndex == (baseIndex + 1)))
					{
						return -2;
					}
					else
					{
						for (int j = i; j < count; j++)
						{
							moveList[0].RemoveAt(i);
							moveList[1].RemoveAt(i);
							moveList[2].RemoveAt(i);
						}
						this.SetPGNData(this.pgnLinkData);
						return -1;
					}
				}
			}
		}

		return currentIndex;
	}

	/// <summary>
	/// Plays the click sound, then hands flipping to the game table controller.
	/// </summary>
	public void OnFlipClick()
	{
		AudioObject.Instance.PlayButtonClick();
		GameTableController.Instance.OnFlipBoardClick();
	}

	public void OnExportClick()
	{
		AudioObject.Instance.PlayButtonClick();
		Utilities.OnExportPGNClick(pgnLinkData.GetPGNString());
	}

	/// <summary>
	/// Adds the latest board move, the last element of moveList, to the tree. Its link ID is
	/// element 1, or element 0 when that is empty. Field index 8 is set to a pending coach move's
	/// symbol, or "-". An empty tree is rebuilt as three fresh lists before appending. Otherwise a
	/// pending coach move's selected link is highlighted first, so addNewMove inserts relative to
	/// it.
	/// </summary>
	public void AddAnalysisMove(List<string[]> moveList)
	{
		int count = moveList.Count;
		string[] moveInfo = moveList[count - 1];
		string moveFullPath = moveInfo[1];
		if (moveFullPath == null || moveFullPath.Length == 0)
		{
			moveFullPath = moveInfo[0];
		}

		string[] linkIDs = moveFullPath.Split(ValueConstants.SPACE_SPLIT_OPTION, StringSplitOptions.RemoveEmptyEntries);
		if ((BaseController.Instance is GameTableController) && (GameTableController.Instance.CoachMove != null))
		{
			linkIDs [8] = GameTableController.Instance.CoachMove.nextMove.Split (ValueConstants.SPACE_SPLIT_OPTION, StringSplitOptions.RemoveEmptyEntries) [8];
		}
		else
		{
			linkIDs [8] = "-";
		}

		moveFullPath = linkIDs[0];
		int partsCount = linkIDs.Length;
		for (int i = 1; i < partsCount; i++)
		{
			moveFullPath += " " + linkIDs[i];
		}

		if ((this.pgnLinkData.MovesList.Count < 1) || (this.pgnLinkData.MovesList[0].Count < 1))
		{
			this.pgnLinkData.MovesList.Clear();
			this.pgnLinkData.MovesList.Add(new List<object>());
			this.pgnLinkData.MovesList.Add(new List<object>());
			this.pgnLinkData.MovesList.Add(new List<object>());
			this.insertMove(moveFullPath, this.pgnLinkData.MovesList, 0, false);
		}
		else
		{
			if (GameTableController.Instance.CoachMove != null)
			{
				if ((GameTableController.Instance.CoachMove.selectedLink != null) && (GameTableController.Instance.CoachMove.selectedLink.Length > 0))
				{
					this.ShowSelection(GameTableController.Instance.CoachMove.selectedLink, false);
				}
			}
			this.addNewMove(-1, this.pgnLinkData.MovesList, moveFullPath);
		}
	}

	/// <summary>
	/// Places newMove after the selected move, or relative to the first top-level move when nothing
	/// is selected. If doesMoveExist finds it already there, it is only selected. Otherwise the
	/// scan finds the continuation move after i, the move after that (nextMoveIndex), and the last
	/// subvariation and annotation between them. With no continuation the move is appended; with
	/// one, a pending coach move decides, or the user chooses overwrite or a new branch.
	/// </summary>
	private int addNewMove(int currentIndex, List<List<object>> moveList, string newMove)
	{
		int totalMoves = moveList [0].Count;
		int moveCount = 0;

		for (int i = 0; i < totalMoves; i++)
		{
			if ("SubVariation".Equals(moveList [0][i]))
			{
				currentIndex = this.addNewMove(currentIndex, (List<List<object>>)moveList [1] [i], newMove);
				if (currentIndex == -1) { return -1; }
			}
			else if ("Moves".Equals(moveList [0][i]))
			{
				moveCount++;
				currentIndex++;
				if (!HasSelectedAnalysisMove || pgnText.SelectedLinkID.Equals(moveList [1] [i]))
				{
					if (this.doesMoveExist(currentIndex, i + (!HasSelectedAnalysisMove ? 0 : 1), moveList, newMove) == -1)
					{
						return -1;
					}
						
					int nextMoveIndex = totalMoves;
					int variationIndex = -1;
					int annotationIndex = -1;

					bool gotFirst = false;
					bool foundCurrent = false;

					if (HasSelectedAnalysisMove || (moveCount > 1))
					{
						// Example with the selection at i=0 in [M1, M2, Sub, Ann, M3]: M2 at 1
						// sets gotFirst, Sub gives variationIndex 2, Ann gives annotationIndex 3,
						// and M3 gives nextMoveIndex 4 and clears foundCurrent.
						for (int j = i + 1; j < totalMoves; j++)
						{
							if ("Moves".Equals(moveList [0][j]))
							{
								foundCurrent = true;

								if (gotFirst)
								{
									foundCurrent = false;
									nextMoveIndex = j;
									break;
								}
								else
								{
									gotFirst = true;
								}
							}
							else if (gotFirst)
							{
								if ("SubVariation".Equals(moveList [0][j]))
								{
									variationIndex = j;
								}
								else if ("Annotation".Equals(moveList [0][j]))
								{
									annotationIndex = j;
								}
							}
						}
					}
					else
					{
						// Reached only with nothing selected, since the walk stops at the first
						// move. The new move and the first top-level move are compared by field
						// index 1. A match counts as a clash and sets nextMoveIndex to i+2, so a
						// new variation lands at i+1; no match appends at the end.
						string secondMove = moveList [1] [i].ToString ().Split (ValueConstants.SPACE_SPLIT_OPTION, StringSplitOptions.RemoveEmptyEntries) [1];
						string secondNewMove = newMove.Split (ValueConstants.SPACE_SPLIT_OPTION, StringSplitOptions.RemoveEmptyEntries) [1];
						foundCurrent = secondMove.Equals (secondNewMove);
						if (foundCurrent)
						{
							nextMoveIndex = i + 2;
						}
					}

					if (!foundCurrent && (nextMoveIndex >= totalMoves))
					{
						this.insertMove(newMove, moveList, nextMoveIndex, false);
					}
					else
					{
						if (GameTableController.Instance.CoachMove != null)
						{
							this.addCoachViewNewVariation(variationIndex, newMove, moveList, nextMoveIndex, annotationIndex, i, totalMoves);
							GameTableController.Instance.CoachMove = null;
						}
						else
						{
							ConfirmationPopup popup = PrefabHandler.Instance.getSingleTonPrefabs<ConfirmationPopup>(PopupLayer.Instance.Layer2);
							// Outside click, back button and close button are turned off, so the
							// user has to pick one of the two answers.
							popup.CloseWithOutsideClick = false;
							popup.CloseWithBackButton = false;
							popup.ShowCloseButton = false;

							popup.SetMessage("New Variation?", "You are not at the end of the game. Do you want to <b>Overwrite</b> the following moves or create a <b>New Variation</b>?");
							popup.SetYesNoButtonText("New\nVariation", "Overwrite\nExisting", 30);
							popup.SetCallback(
								() =>
								{
									// The new variation goes after the last subvariation of the
									// continuation. Failing that, an annotation there triggers a
									// second question. Otherwise it goes at nextMoveIndex, one
									// less when nothing is selected.
									if (variationIndex > -1)
									{
										this.insertMove(newMove, moveList, variationIndex + 1, true);
									}
									else if (annotationIndex > -1)
									{
										// The second question is asked from the popup's close
										// callback, after a 0.1 s delay, reusing the same popup.
										// Before inserts at the annotation's index; After inserts
										// at the next index.
										popup.PopupCloseCallback = delegate ()
										{
											Scene0Controller.Instance.CallAfterDelay(0.1f, delegate ()
											{
												popup.CloseWithOutsideClick = false;
												popup.CloseWithBackButton = false;
												popup.ShowCloseButton = false;
												popup.SetMessage("Variation Position?", "Do you want to add the new variation <b>Before Annotation</b> or <b>After Annotation</b>?");
												popup.SetYesNoButtonText("Before\nAnnotation", "After\nAnnotation", 30);
												popup.SetCallback(
													() =>
													{
														this.insertMove(newMove, moveList, annotationIndex, true);
														popup.hidePopup();
													},
													() =>
													{
														this.insertMove(newMove, moveList, annotationIndex + 1, true);
														popup.hidePopup();
													});
												popup.showPopup();
											});
										};
									}
									else
									{
										this.insertMove(newMove, moveList, nextMoveIndex + (!HasSelectedAnalysisMove ? -1 : 0 ), true);
									}
									popup.hidePopup();
								},
								() =>
								{
									// Overwrite removes every entry after the selected move, or
									// the whole list when nothing is selected, and appends newMove
									// as a plain move.
									if (HasSelectedAnalysisMove)
									{
										for (int j = i + 1; j < totalMoves; j++)
										{
											moveList[0].RemoveAt(i + 1);
											moveList[1].RemoveAt(i + 1);
											moveList[2].RemoveAt(i + 1);
										}
									}
									else
									{
										moveList[0].Clear();
										moveList[1].Clear();
										moveList[2].Clear();
									}
									this.insertMove(newMove, moveList, moveList[0].Count);
									popup.hidePopup();
								});
							popup.showPopup();
						}
						return -1;
					}
				}
			}
		}

		return currentIndex;
	}

	/// <summary>
	/// Makes the same choices as the popup without asking. New variation versus overwrite, and
	/// before versus after annotation, are read from the pending CoachMove flags.
	/// </summary>
	private void addCoachViewNewVariation(int variationIndex, string newMove, List<List<object>> moveList, int nextMoveIndex, int annotationIndex, int i, int totalMoves)
	{
		if (GameTableController.Instance.CoachMove.isNewVariation)
		{
			if (variationIndex > -1)
			{
				this.insertMove(newMove, moveList, variationIndex + 1, true);
			}
			else if (annotationIndex > -1)
			{
				this.insertMove(newMove, moveList, annotationIndex + (GameTableController.Instance.CoachMove.beforeAnnotation ? 0 : 1), true);
			}
			else
			{
				this.insertMove(newMove, moveList, nextMoveIndex + (!HasSelectedAnalysisMove ? -1 : 0), true);
			}
		}
		else
		{
			if (HasSelectedAnalysisMove)
			{
				for (int j = i + 1; j < totalMoves; j++)
				{
					moveList[0].RemoveAt(i + 1);
					moveList[1].RemoveAt(i + 1);
					moveList[2].RemoveAt(i + 1);
				}
			}
			else
			{
				moveList[0].Clear();
				moveList[1].Clear();
				moveList[2].Clear();
			}
			this.insertMove(newMove, moveList, moveList[0].Count);
		}
	}

	/// <summary>
	/// Appends newMove as a plain "Moves" entry only when it is not a new variation and index is at
	/// or past the end. Any other call wraps it in a one-move SubVariation, inserted at index or
	/// appended. Each call re-renders without a selection, highlights the new move and, for the
	/// controlling coach, resends the coach PGN.
	/// </summary>
	private void insertMove(string newMove, List<List<object>> moveList, int index, bool isNewVariation = false)
	{
		int count = moveList [0].Count;
		if (!isNewVariation && index >= count)
		{
			moveList[0].Add("Moves");
			moveList[1].Add(newMove);
			moveList[2].Add(PGNLinkData.NodeVisitState.NotVisited);
		}
		else
		{
			List<List<object>> newVariation = new List<List<object>>();
			newVariation.Add(new List<object>());
			newVariation.Add(new List<object>());
			newVariation.Add(new List<object>());
			newVariation [0].Add("Moves");
			newVariation [1].Add(newMove);
			newVariation [2].Add(PGNLinkData.NodeVisitState.NotVisited);

			if (index < count)
			{
				moveList[0].Insert(index, "SubVariation");
				moveList[1].Insert(index, newVariation);
				moveList[2].Insert(index, PGNLinkData.NodeVisitState.NotVisited);
			}
			else
			{
				moveList[0].Add("SubVariation");
				moveList[1].Add(newVariation);
				moveList[2].Add(PGNLinkData.NodeVisitState.NotVisited);
			}
		}

		SetPGNData(this.pgnLinkData, SelectionType.AsItIs);
		this.ShowSelection(newMove, false);
		this.updateCoachPGN();
	}

	/// <summary>
	/// Looks for newMove from moveIndex onward in this list, and from the start of every
	/// subvariation it meets. A match is highlighted and -1 is returned; otherwise the running move
	/// count is returned.
	/// </summary>
	private int doesMoveExist(int currentIndex, int moveIndex, List<List<object>> moveList, string newMove)
	{
		int count = moveList [0].Count;
		for (int i = moveIndex; i < count; i++)
		{
			if ("SubVariation".Equals(moveList [0] [i]))
			{
				currentIndex = doesMoveExist(currentIndex, 0, (List<List<object>>)moveList[1][i], newMove);
				if (currentIndex < 0)
				{
					return currentIndex;
				}
			}
			else if ("Moves".Equals(moveList [0] [i]))
			{
				currentIndex++;
				if (moveList [1] [i].Equals(newMove))
				{
					this.ShowSelection("" + moveList [1] [i], false);
					return -1;
				}
			}
		}

		return currentIndex;
	}

	/// <summary>
	/// Reloads the tree from compressed PGN strings. An online coach loads the coach PGN with every
	/// node VisitedForCoaches, parses the student PGN into a separate tree, then marks the coach
	/// nodes that also appear there. Other clients load only the student PGN. A decompressed string
	/// shorter than 2 characters clears the tree first through DeleteVariation, which also sends a
	/// delete for a controlling coach. The HTML is then rebuilt and linkID selected.
	/// </summary>
	public void UpdateMovePGNs(string initialFEN, string coachPgn, string studentsPgn, string linkID)
	{
		pgnLinkData.QuestionType = MessageDataConstants.CourseQuestionType.Analysis;
		pgnLinkData.FEN = initialFEN;
		studentsPgn = Utilities.DecompressString(studentsPgn);
		if (GameTableController.Instance.AmIOnlineCoach)
		{
			coachPgn = Utilities.DecompressString(coachPgn);
			if (coachPgn == null || coachPgn.Length < 2)
			{
				DeleteVariation(true, "");
			}

			pgnLinkData.SetupMoves(PGNLinkData.LoadedDataTypeEnum.LoadingRawPGN, coachPgn, PGNLinkData.NodeVisitState.VisitedForCoaches);

			PGNLinkData studentPgnLinkData = new PGNLinkData();
			studentPgnLinkData.QuestionType = pgnLinkData.QuestionType;
			studentPgnLinkData.FEN = initialFEN;
			studentPgnLinkData.SetupMoves(PGNLinkData.LoadedDataTypeEnum.LoadingRawPGN, studentsPgn, PGNLinkData.NodeVisitState.NotVisited);

			this.createVisitedMoveList(pgnLinkData.MovesList, studentPgnLinkData.MovesList);
		}
		else
		{
			if (studentsPgn == null || studentsPgn.Length < 2)
			{
				DeleteVariation(true, "");
			}

			pgnLinkData.SetupMoves(PGNLinkData.LoadedDataTypeEnum.LoadingRawPGN, studentsPgn, PGNLinkData.NodeVisitState.NotVisited);
		}

		htmlMoveList = pgnLinkData.GetHtmlMoveListString();
		pgnText.SetData(htmlMoveList);
		this.SelectNotation(linkID, false);
	}

	/// <summary>
	/// Loads a student PGN update the same way as UpdateMovePGNs, but does not select again, so the
	/// redraw shows no highlight.
	/// </summary>
	public void OnStudentPgnSoFar(Messages.StudentPgnSoFar studentPgnSoFar)
	{
		string pgnMoveList = Utilities.DecompressString(studentPgnSoFar.pgn);
		if (GameTableController.Instance.AmIOnlineCoach)
		{
			PGNLinkData studentPgnLinkData = new PGNLinkData();
			studentPgnLinkData.QuestionType = pgnLinkData.QuestionType;
			studentPgnLinkData.FEN = pgnLinkData.FEN;
			studentPgnLinkData.SetupMoves(PGNLinkData.LoadedDataTypeEnum.LoadingRawPGN, pgnMoveList, PGNLinkData.NodeVisitState.NotVisited);

			this.createVisitedMoveList(pgnLinkData.MovesList, studentPgnLinkData.MovesList);
		}
		else
		{
			if (pgnMoveList == null || pgnMoveList.Length < 2)
			{
				DeleteVariation(true, "");
			}

			pgnLinkData.SetupMoves(PGNLinkData.LoadedDataTypeEnum.LoadingRawPGN, pgnMoveList, PGNLinkData.NodeVisitState.NotVisited);
		}

		htmlMoveList = pgnLinkData.GetHtmlMoveListString();
		pgnText.SetData(htmlMoveList);
	}

	/// <summary>
	/// onlyVisitedNodes gives the students' version. Compression matches the DecompressString used
	/// when these strings are received.
	/// </summary>
	public string GetPGNMoveListString(bool onlyVisitedNodes, bool getCompressedString)
	{
		string pgnString = this.pgnLinkData.GetPGNMoveListString(this.pgnLinkData.MovesList, onlyVisitedNodes);
		return (getCompressedString ? Utilities.CompressString(pgnString) : pgnString);
	}

	/// <summary>
	/// Sends the full tree, compressed, when this client is the controlling coach.
	/// </summary>
	private void updateCoachPGN()
	{
		if (GameTableController.Instance.AmIControllingCoach)
		{
			Messages.CoachPgnSoFar coachPgnSoFar = new Messages.CoachPgnSoFar();
			coachPgnSoFar.coachingID = GameTableController.Instance.CoachingID;
			coachPgnSoFar.pgn = this.GetPGNMoveListString(false, true);
			Messages.MessageHandler.Instance.SendMessage(coachPgnSoFar);
		}
	}

	/// <summary>
	/// Sends only visited nodes, compressed, when this client is the controlling coach.
	/// </summary>
	private void updateStudentPGN(bool broadcast = false)
	{
		if (GameTableController.Instance.AmIControllingCoach)
		{
			Messages.StudentPgnSoFar studentPgnSoFar = new Messages.StudentPgnSoFar();
			studentPgnSoFar.coachingID = GameTableController.Instance.CoachingID;
			studentPgnSoFar.pgn = this.GetPGNMoveListString(true, true);
			studentPgnSoFar.broadcast = broadcast;
			Messages.MessageHandler.Instance.SendMessage(studentPgnSoFar);
		}
	}

	/// <summary>
	/// Walks the student tree in order, with a cursor into the coach tree, marking matching coach
	/// entries VisitedForStudents, and returns whether anything matched. A student subvariation is
	/// tried against each coach subvariation before the cursor reaches a coach move. A student move
	/// that differs from the coach move at the cursor is tried, with the rest of the student list,
	/// against each subvariation following that coach move. The walk of this list ends there.
	/// </summary>
	private bool createVisitedMoveList(List<List<object>> coachMoveList, List<List<object>> studentMoveList)
	{
		bool foundMove = false;
		if (coachMoveList.Count > 0 && studentMoveList.Count > 0)
		{
			int coachMoveIndex = 0;
			int coachMoveCount = coachMoveList [0].Count;
			int studentMoveCount = studentMoveList [0].Count;
			for (int studentMoveIndex = 0; studentMoveIndex < studentMoveCount; studentMoveIndex++)
			{
				if ("SubVariation".Equals(studentMoveList [0] [studentMoveIndex]))
				{
					for (; coachMoveIndex < coachMoveCount; coachMoveIndex++)
					{
						// Reaching a coach move means this student branch has no counterpart
						// before it, so the walk stops.
						if ("Moves".Equals(coachMoveList [0] [coachMoveIndex]))
						{
							return foundMove;
						}
						else if ("SubVariation".Equals(coachMoveList [0] [coachMoveIndex]))
						{
							if (this.createVisitedMoveList((List<List<object>>)coachMoveList [1] [coachMoveIndex],
								(List<List<object>>)studentMoveList [1] [studentMoveIndex]))
							{
								foundMove = true;
								coachMoveList [2] [coachMoveIndex] = PGNLinkData.NodeVisitState.VisitedForStudents;
								coachMoveIndex++;
								break;
							}
						}
					}
				}
				else if ("Annotation".Equals(studentMoveList [0] [studentMoveIndex]))
				{
					for (; coachMoveIndex < coachMoveCount; coachMoveIndex++)
					{
						if ("Moves".Equals(coachMoveList [0] [coachMoveIndex]))
						{
							return foundMove;
						}
						else if ("Annotation".Equals(coachMoveList [0] [coachMoveIndex]))
						{
							// Annotations match only on equal text. The cursor moves past the
							// first coach annotation either way.
							if (coachMoveList [1] [coachMoveIndex].Equals(studentMoveList [1] [studentMoveIndex]))
							{
								foundMove = true;
								coachMoveList [2] [coachMoveIndex] = PGNLinkData.NodeVisitState.VisitedForStudents;
							}
							coachMoveIndex++;
							break;
						}
					}
				}
				else if ("Moves".Equals(studentMoveList [0] [studentMoveIndex]))
				{
					for (; coachMoveIndex < coachMoveCount; coachMoveIndex++)
					{
						if ("Moves".Equals(coachMoveList [0] [coachMoveIndex]))
						{
							if (coachMoveList [1] [coachMoveIndex].Equals(studentMoveList [1] [studentMoveIndex]))
							{
								foundMove = true;
								coachMoveList [2] [coachMoveIndex] = PGNLinkData.NodeVisitState.VisitedForStudents;
							}
							else
							{
								for (int i = coachMoveIndex + 1; i < coachMoveCount; i++)
								{
									if ("Moves".Equals(coachMoveList [0] [i]))
									{
										break;
									}
									else if ("SubVariation".Equals(coachMoveList [0] [i]))
									{
										List<List<object>> studentVariation = new List<List<object>>();
										studentVariation.Add(studentMoveList[0].GetRange(studentMoveIndex, (studentMoveCount - studentMoveIndex)));
										studentVariation.Add(studentMoveList[1].GetRange(studentMoveIndex, (studentMoveCount - studentMoveIndex)));
										studentVariation.Add(studentMoveList[2].GetRange(studentMoveIndex, (studentMoveCount - studentMoveIndex)));
										if (this.createVisitedMoveList((List<List<object>>)coachMoveList [1] [i], studentVariation))
										{
											foundMove = true;
											coachMoveList [2] [i] = PGNLinkData.NodeVisitState.VisitedForStudents;
											break;
										}
									}
								}
								return foundMove;
							}
							coachMoveIndex++;
							break;
						}
					}
				}
			}
		}
		return foundMove;
	}

	/// <summary>
	/// Marks linkID as visited in moveList and returns a copy holding only the entries counted as
	/// visited, recursing into subvariations. Returns null for anyone but an online coach. In live
	/// coaching a node becomes VisitedForStudents only if the move before it is student-visited;
	/// otherwise it becomes VisitedForCoaches. For the controlling coach, finding the node also
	/// sends MakeCoachMove, unless a student-visited subvariation follows it.
	/// </summary>
	private List<List<object>> createVisitedMoveList(string linkID, string prevLinkID, PGNLinkData.NodeVisitState prevNodeVisit, bool isNewVariation, bool beforeAnnotation, List<List<object>> moveList)
	{
		if (!GameTableController.Instance.AmIOnlineCoach) { return null; }

		bool isLiveCoaching = GameTableController.Instance.IsLiveCoaching;
		List<List<object>> newMoveList = new List<List<object>>();
		newMoveList.Add(new List<object>());
		newMoveList.Add(new List<object>());
		newMoveList.Add(new List<object>());

		int count = moveList [0].Count;
		for (int i = 0; i < count; i++)
		{
			if ("SubVariation".Equals(moveList [0] [i]))
			{
				bool foundPrev = false;
				PGNLinkData.NodeVisitState prevNodeState = prevNodeVisit;
				// The first move scanned backwards is the one this subvariation replaces. The
				// second is the branch point, and its link and state are passed into the recursive
				// call.
				for (int j = i - 1; j >= 0; j--)
				{
					if ("Moves".Equals(moveList [0] [j]))
					{
						if (foundPrev)
						{
							prevLinkID = "" + moveList [1] [j];
							prevNodeState = (PGNLinkData.NodeVisitState)moveList[2][j];
							break;
						}
						else
						{
							foundPrev = true;
						}
					}
				}

				// A visited annotation right after this subvariation sets beforeAnnotation, which
				// then stays true for later subvariations in this walk.
				if ((i < (count - 1)) && "Annotation".Equals(moveList [0] [i + 1]) && ((PGNLinkData.NodeVisitState)(moveList[2][i + 1]) != PGNLinkData.NodeVisitState.NotVisited))
				{
					beforeAnnotation = true;
				}

				List<List<object>> newVariation = this.createVisitedMoveList(linkID, prevLinkID, prevNodeState, true, beforeAnnotation, (List<List<object>>)moveList [1] [i]);
				int newVariationCount = newVariation[1].Count;
				for (int j = 0; j < newVariationCount; j++)
				{
					if ("Moves".Equals(newVariation[0][j]))
					{
						// Only the subvariation's first move decides whether it is kept: in live
						// coaching it must be VisitedForStudents, otherwise any first move keeps
						// it.
						if (((PGNLinkData.NodeVisitState)newVariation[2][j] == PGNLinkData.NodeVisitState.VisitedForStudents) || !isLiveCoaching)
						{
							newMoveList[0].Add("SubVariation");
							newMoveList[1].Add(newVariation);

							newMoveList[2].Add((isLiveCoaching ? PGNLinkData.NodeVisitState.VisitedForStudents : PGNLinkData.NodeVisitState.VisitedForCoaches));
							moveList[2][i] = (isLiveCoaching && (prevNodeState == PGNLinkData.NodeVisitState.VisitedForStudents)) ? PGNLinkData.NodeVisitState.VisitedForStudents : PGNLinkData.NodeVisitState.VisitedForCoaches;
						}

						break;
					}
				}
			}
			else if ("Moves".Equals(moveList [0] [i]))
			{
				// Only NotVisited moves are handled, plus coach-visited moves after a
				// student-visited one in live coaching. Other moves are neither copied nor allowed
				// to change prevNodeVisit.
				if (((PGNLinkData.NodeVisitState)moveList [2] [i] == PGNLinkData.NodeVisitState.NotVisited)
					|| (((PGNLinkData.NodeVisitState)moveList [2] [i] == PGNLinkData.NodeVisitState.VisitedForCoaches)
						&& (prevNodeVisit == PGNLinkData.NodeVisitState.VisitedForStudents)
						&& GameTableController.Instance.IsLiveCoaching))
				{
					if (linkID.Equals(moveList [1] [i]))
					{
						moveList [2] [i] = ((isLiveCoaching && (prevNodeVisit == PGNLinkData.NodeVisitState.VisitedForStudents)) ? PGNLinkData.NodeVisitState.VisitedForStudents : PGNLinkData.NodeVisitState.VisitedForCoaches);
						newMoveList [0].Add("Moves");
						newMoveList [1].Add(moveList [1] [i]);
						newMoveList [2].Add(moveList [2] [i]);

						if (GameTableController.Instance.AmIControllingCoach)
						{
							visitedMainLineAfterSub = false;
							// True when a student-visited subvariation sits between this move and
							// the next move.
							for (int j = i + 1; j < count; j++)
							{
								if ("Moves".Equals(moveList [0] [j])) { break; }
								else if ("SubVariation".Equals(moveList [0] [j]) && ((PGNLinkData.NodeVisitState)moveList [2] [j] == PGNLinkData.NodeVisitState.VisitedForStudents))
								{
									visitedMainLineAfterSub = true;
									break;
								}
							}

							if (!visitedMainLineAfterSub)
							{
								// The nearest earlier move in this list becomes the link sent, and
								// the move counts as a continuation rather than a new variation.
								// With no earlier move, the branch point and isNewVariation passed
								// down from the parent are kept.
								for (int j = i - 1; j >= 0; j--)
								{
									if ("Moves".Equals(moveList [0] [j]))
									{
										prevLinkID = "" + moveList [1] [j];
										isNewVariation = false;
										break;
									}
								}

								Messages.MakeCoachMove makeCoachMove = new Messages.MakeCoachMove();
								makeCoachMove.coachingID = GameTableController.Instance.CoachingID;
								makeCoachMove.selectedLink = prevLinkID;
								makeCoachMove.nextMove = linkID;
								makeCoachMove.isNewVariation = isNewVariation;
								makeCoachMove.beforeAnnotation = beforeAnnotation;
								makeCoachMove.updateStudents = ((PGNLinkData.NodeVisitState)moveList [2] [i] == PGNLinkData.NodeVisitState.VisitedForStudents);
								Messages.MessageHandler.Instance.SendMessage(makeCoachMove);
							}
						}
						if (GameTableController.Instance.AmIOnlineCoach)
						{
							// ShowSelection reads this right after the call returns.
							this.newNodeVisitState = (PGNLinkData.NodeVisitState)moveList [2] [i];
						}
						break;
					}
						
					// A coach-visited move followed by a subvariation before the next move is left
					// out of the copy and does not update prevNodeVisit.
					if ((PGNLinkData.NodeVisitState)moveList [2] [i] == PGNLinkData.NodeVisitState.VisitedForCoaches)
					{
						bool skip = false;
						for (int j = i + 1; j < count; j++)
						{
							if ("Moves".Equals(moveList [0] [j])) { break; }
							else if ("SubVariation".Equals(moveList [0] [j]))
							{
								skip = true;
								break;
							}
						}
						if (skip) { continue; }
					}

					prevNodeVisit = (PGNLinkData.NodeVisitState)moveList [2] [i];
					newMoveList [0].Add(moveList [0] [i]);
					newMoveList [1].Add(moveList [1] [i]);
					newMoveList [2].Add(moveList [2] [i]);
				}
			}
			else if (((PGNLinkData.NodeVisitState)moveList [2] [i] == PGNLinkData.NodeVisitState.VisitedForStudents))
			{
				newMoveList [0].Add(moveList [0] [i]);
				newMoveList [1].Add(moveList [1] [i]);
				newMoveList [2].Add(moveList [2] [i]);
			}
		}

		return newMoveList;
	}

	/// <summary>
	/// Empties the text, the selection and the data reference; SetPGNData calls it before loading
	/// new data.
	/// </summary>
	private void clearPGNData()
	{
		this.htmlMoveList = "";
		this.pgnLinkData = null;
		this.selectedVariation.Clear();
		this.pgnText.SetData("", null);
	}

	/// <summary>
	/// true unregisters the keyboard shortcuts and shows the overlay; false registers them again
	/// and hides it.
	/// </summary>
	public bool DisablePGNHolder
	{
		set
		{
			if (value)
			{
				this.removeShortcuts ();
			}
			else
			{
				this.addShortcuts ();
			}
			disabledLayer.gameObject.SetActive(value);
		}
	}

	/// <summary>
	/// Hiding the bottom bar lowers the text scroller's bottom edge from 80 to 10, so the list
	/// fills the space.
	/// </summary>
	public bool HidePGNBottomRow
	{
		set
		{
			bottomBar.SetActive(!value);
			textScroller.offsetMin = new Vector2 (10, (value ? 10 : 80));
		}
	}
		
	/// <summary>
	/// Online coaching only: the toast text depends on whether this client is the controlling
	/// coach, another coach, or neither.
	/// </summary>
	public void OnDisabledLayerClick()
	{
		if (GameTableController.Instance.IsOnlineCoaching)
		{
			string message = "";
			if (GameTableController.Instance.AmIControllingCoach)
			{
				message = "You cannot edit in Free Movement mode.";
			}
			else if (GameTableController.Instance.AmIOnlineCoach)
			{
				message = "Take Control to edit the moves.";
			}
			else
			{
				message = "You are not allowed to edit anything.";
			}

			Toast.Instance.ShowToast(message, 4, Toast.DisplayPosition.Bottom);
		}
	}

	void OnEnable()
	{
		// Reapplies the overlay's current state, so shortcuts come back on enable unless the
		// holder is disabled.
		DisablePGNHolder = disabledLayer.gameObject.activeSelf;
	}

	void OnDisable()
	{
		// Shortcuts are unregistered whenever the object is disabled, so a hidden list does not
		// react to the keys.
		removeShortcuts();
	}
}
