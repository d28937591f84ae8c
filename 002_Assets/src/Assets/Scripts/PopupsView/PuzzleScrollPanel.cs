/*
 * Shows a scrolling list of PuzzleLinkPrefab cells for one tab, reusing cells instead of
 * destroying them. A full refresh hides every cell and marks it stale, then reuses cells by index
 * and creates new ones past the end: one per frame through a coroutine when active, or all at once
 * when inactive. SetPuzzleLink first updates a live cell with the same puzzle ID, then recycles a
 * hidden stale cell, and only then creates a new cell at the top. RemovePuzzle marks a cell stale
 * and shrinks it. The show flags filter cells by institution ID, with 0 as global and above 0 as
 * academy.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using CommonLib;
using Messages;
using System.Collections;

public class PuzzleScrollPanel : MonoBehaviour
{
	[SerializeField] GameObject listHolder;
	[SerializeField] Text emptyMessage;
	List<PuzzleLinkPrefab> puzzleList = new List<PuzzleLinkPrefab>();
	/// <summary>
	/// Cells whose data is no longer current; they stay in puzzleList for reuse but are skipped by
	/// ID lookups and never shown by a filter change.
	/// </summary>
	HashSet<PuzzleLinkPrefab> staleCells = new HashSet<PuzzleLinkPrefab>();
	/// <summary>
	/// The running refresh, kept so a newer refresh can stop it first.
	/// </summary>
	Coroutine setListCoroutine;
	/// <summary>
	/// Filter flags read whenever a cell's visibility is decided; with both true every puzzle is
	/// shown.
	/// </summary>
	bool showAcademyPuzzles = true;
	bool showGlobalPuzzles = true;
	MessageDataConstants.PuzzleListType puzzleListType = MessageDataConstants.PuzzleListType.MyPuzzles;

	public void SetPanelType(MessageDataConstants.PuzzleListType puzzleListType)
	{
		this.puzzleListType = puzzleListType;
		switch(this.puzzleListType)
		{
			case MessageDataConstants.PuzzleListType.MyPuzzles:
				emptyMessage.text = "You did not pick or start any puzzle.\nTry posting a puzzle of your own.";
				break;
			case MessageDataConstants.PuzzleListType.PuzzleRequests:
				emptyMessage.text = "No puzzle requests.\nTry posting a puzzle of your own.";
				break;
		}
	}

	public void SetPuzzlesList(List<PuzzleLink> puzzleDataList)
	{
		// Set from the new count here, then recalculated from the cells once they are filled.
		emptyMessage.gameObject.SetActive(puzzleDataList.Count <= 0);
		int totalData = puzzleDataList.Count;
		int existingCount = puzzleList.Count;
		for (int i = 0; i < existingCount; i++)
		{
			puzzleList[i].gameObject.SetActive(false);
			staleCells.Add(puzzleList[i]);
		}

		// When the panel's own object is inactive, no coroutine is started and the list is filled
		// synchronously in this call.
		if (gameObject.activeSelf)
		{
			// Stopping the previous run keeps two coroutines from writing the same cells; cells it
			// already filled were re-marked stale above.
			if (setListCoroutine != null)
				StopCoroutine(setListCoroutine);
			setListCoroutine = StartCoroutine(SetPuzzleListCoroutine(puzzleDataList));
		}
		else
		{
			for (int i = 0; i < totalData; i++)
			{
				PuzzleLink puzzleLink = puzzleDataList[i];
				bool show = (showGlobalPuzzles && puzzleLink.puzzle.institutionId == 0) ||
								(showAcademyPuzzles && puzzleLink.puzzle.institutionId > 0);
				// Example: with 3 existing cells and 5 links, indexes 0 to 2 reuse cells and 3 and
				// 4 create new ones; with 5 cells and 3 links, cells 3 and 4 stay hidden and
				// stale.
				if (i >= existingCount)
				{
					PuzzleLinkPrefab newCell = PrefabHandler.Instance.getNewPrefab<PuzzleLinkPrefab>(listHolder.transform, show);
					newCell.SetPuzzleLink(puzzleLink);
					puzzleList.Add(newCell);
				}
				else
				{
					staleCells.Remove(puzzleList[i]);
					puzzleList[i].SetPuzzleLink(puzzleLink);
					puzzleList[i].gameObject.SetActive(show);
				}
			}
			displayEmptyMessage();
		}
	}

	IEnumerator SetPuzzleListCoroutine(List<PuzzleLink> puzzleDataList)
	{
		int totalData = puzzleDataList.Count;
		int existingCount = puzzleList.Count;
		for (int i = 0; i < totalData; i++)
		{
			// Waits one frame before each cell, so a list of N links takes N frames to finish.
			yield return null;
			PuzzleLink puzzleLink = puzzleDataList[i];
			bool show = (showGlobalPuzzles && puzzleLink.puzzle.institutionId == 0) ||
							(showAcademyPuzzles && puzzleLink.puzzle.institutionId > 0);
			if (i >= existingCount)
			{
				PuzzleLinkPrefab newCell = PrefabHandler.Instance.getNewPrefab<PuzzleLinkPrefab>(listHolder.transform, show);
				newCell.SetPuzzleLink(puzzleLink);
				puzzleList.Add(newCell);
			}
			else
			{
				staleCells.Remove(puzzleList[i]);
				puzzleList[i].SetPuzzleLink(puzzleLink);
				puzzleList[i].gameObject.SetActive(show);
			}
		}
		displayEmptyMessage();
	}

	public void SetPuzzleLink(PuzzleLink puzzleLink)
	{
		bool show = (showGlobalPuzzles && puzzleLink.puzzle.institutionId == 0) ||
						(showAcademyPuzzles && puzzleLink.puzzle.institutionId > 0);
		int totalData = puzzleList.Count;
		for (int i = 0; i < totalData; i++)
		{
			// First choice: a live cell already showing this puzzle ID is updated in place and
			// keeps its current visibility.
			if (!staleCells.Contains(puzzleList[i]) && puzzleList[i].PuzzleID == puzzleLink.puzzle.puzzleId)
			{
				puzzleList[i].SetPuzzleLink(puzzleLink);
				return;
			}
		}

		for (int i = 0; i < totalData; i++)
		{
			// Second choice, only when the link passes the filter: a hidden stale cell is recycled
			// at its existing position, using the two-argument SetPuzzleLink.
			if (show && !puzzleList[i].gameObject.activeSelf && staleCells.Contains(puzzleList[i]))
			{
				staleCells.Remove(puzzleList[i]);
				puzzleList[i].SetPuzzleLink(puzzleLink, true);
				return;
			}
		}

		//if we reach here then just add one new panel
		PuzzleLinkPrefab newCell = PrefabHandler.Instance.getNewPrefab<PuzzleLinkPrefab>(listHolder.transform, show);
		newCell.SetPuzzleLink(puzzleLink);
		// The new cell is placed at the top of the holder but appended to the end of puzzleList,
		// so list index and display order can differ.
		newCell.transform.SetAsFirstSibling();
		puzzleList.Add(newCell);
		displayEmptyMessage();
	}

	/// <summary>
	/// when a puzzle is picked show the puzzle in other tab
	/// </summary>
	/// <param name="puzzleLink">Puzzle link.</param>
	public void RemovePuzzle(PuzzleLink puzzleLink)
	{
		int totalCount = puzzleList.Count;
		for (int i = 0; i < totalCount; i++)
		{
			PuzzleLinkPrefab prefab = puzzleList[i];
			// Only the first live cell with the ID is marked stale and shrunk without animation;
			// this path returns before the empty message is recalculated.
			if (!staleCells.Contains(prefab) && prefab.PuzzleID == puzzleLink.puzzle.puzzleId)
			{
				staleCells.Add(prefab);
				prefab.ShrinkMe(false);
				return;
			}
		}
		displayEmptyMessage();
	}

	/// <summary>
	/// Shows the message first and hides it once an active cell is found, so it stays visible when
	/// puzzleList is empty.
	/// </summary>
	void displayEmptyMessage()
	{
		emptyMessage.gameObject.SetActive(true);
		int totalCount = puzzleList.Count;
		for (int i = 0; i < totalCount; i++)
		{
			if (puzzleList[i].gameObject.activeSelf)
			{
				emptyMessage.gameObject.SetActive(false);
				break;
			}
		}
	}

	public void ShowAllPuzzles()
	{
		showGlobalPuzzles = true;
		showAcademyPuzzles = true;
		int count = puzzleList.Count;
		for (int i = 0; i < count; i++)
		{
			// Stale cells are skipped, so they stay as they are.
			if (!staleCells.Contains(puzzleList[i]))
				appearanceChangeEffect(puzzleList[i], true, true);
		}
	}

	public void ShowOnlyGlobalPuzzles()
	{
		showGlobalPuzzles = true;
		showAcademyPuzzles = false;
		int count = puzzleList.Count;
		for (int i = 0; i < count; i++)
		{
			// Stale cells are always passed show false, so this filter change also hides any stale
			// cell still active.
			appearanceChangeEffect(puzzleList[i], true, !staleCells.Contains(puzzleList[i]) && !puzzleList[i].isAcademicPuzzle);
		}
	}

	public void ShowOnlyAcademyPuzzles()
	{
		showGlobalPuzzles = false;
		showAcademyPuzzles = true;
		int count = puzzleList.Count;
		for (int i = 0; i < count; i++)
		{
			appearanceChangeEffect(puzzleList[i], true, !staleCells.Contains(puzzleList[i]) && puzzleList[i].isAcademicPuzzle);
		}
	}

	void appearanceChangeEffect(PuzzleLinkPrefab view, bool animate, bool show)
	{
		// Returns early when the cell is already in the requested state, so repeated filter calls
		// start no new expand or shrink.
		if (view.gameObject.activeSelf == show)
			return;

		if (show)
		{
			view.ExpandMe(animate);
		}
		else
		{
			view.ShrinkMe(animate);
		}
	}
}
