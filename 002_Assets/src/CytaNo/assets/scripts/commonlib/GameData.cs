/*
 * Keeps one shared, newest-first list of puzzle links plus the current PGN link data.
 * StorePuzzleLink drops the stored link with the incoming puzzle id, ages the other links by the
 * milliseconds since the last receipt, then puts the new link first. The PuzzleLinkList setter
 * swaps in a whole list and restarts that receipt clock. Lookups scan the list by puzzle id and
 * return the first match or null.
 */
using CommonLib;
using System;
using System.Collections.Generic;

public class GameData {
	private static readonly GameData instance = new GameData();
	public static GameData Instance {
		get
		{
			return instance;
		}
	}
	private List<Messages.PuzzleLink> puzzleLinkList = new List<Messages.PuzzleLink>();
	public DateTime PuzzleReceivedTime 
	{
		get; private set;
	} = DateTime.Now;

	private GameData()
	{}

	public void StorePuzzleLink(Messages.PuzzleLink puzzleLink)
	{
		if (puzzleLink != null)
		{
			// Example: a link stored 2500 ms after the previous receipt adds 2500 to each other
			// link's timeElapsed and subtracts 2500 from its expiryTime.
			long diff = DateTime.Now.Subtract(PuzzleReceivedTime).Ticks / TimeSpan.TicksPerMillisecond;
			PuzzleReceivedTime = DateTime.Now;
			int count = puzzleLinkList.Count;
			Messages.PuzzleLink removeLink = null;
			for (int i = 0; i < count; i++)
			{
				if (puzzleLink.puzzle.puzzleId == puzzleLinkList[i].puzzle.puzzleId)
				{
					removeLink = puzzleLinkList[i];
				}
				else
				{
					puzzleLinkList[i].timeElapsed += diff;
					puzzleLinkList[i].expiryTime -= diff;
				}
			}
			if (removeLink != null)
			{
				puzzleLinkList.Remove(removeLink);
			}
			puzzleLinkList.Insert(0, puzzleLink);
		}
	}

	public List<Messages.PuzzleLink> PuzzleLinkList
	{
		get
		{
			return puzzleLinkList;
		}
		set
		{
			PuzzleReceivedTime = DateTime.Now;
			// Clears and refills the same list object rather than replacing it, so a list already
			// returned by the getter sees the new contents.
			puzzleLinkList.Clear();
			int count = value.Count;
			for (int i = 0; i < count; i++)
			{
				puzzleLinkList.Add(value[i]);
			}
		}
	}
	public int GetPuzzleRequestCount()
	{
		int result = 0;
		int count = puzzleLinkList.Count;
		for (int i = 0; i < count; i++)
		{
			// Counts only links that are Open and whose puzzle is owned by someone other than the
			// current player.
			if (puzzleLinkList[i].status == (int)Messages.MessageDataConstants.PuzzleStatus.Open && puzzleLinkList[i].puzzle.owner.playerId != PlayerInfo.Instance.playerId)
			{
				result++;
			}
		}
		return result;
	}

	public Messages.PuzzleLink GetPuzzleLink(long puzzleId)
	{
		int count = puzzleLinkList.Count;
		for (int i = 0; i < count; i++)
		{
			if (puzzleLinkList[i].puzzle.puzzleId == puzzleId)
			{
				return puzzleLinkList[i];
			}
		}
		return null;
	}

	public Messages.Puzzle GetPuzzle(long puzzleId)
	{
		int count = puzzleLinkList.Count;
		for (int i = 0; i < count; i++)
		{
			if (puzzleLinkList[i].puzzle.puzzleId == puzzleId)
			{
				return puzzleLinkList[i].puzzle;
			}
		}
		return null;
	}

	public PGNLinkData CurrentPGN { get; set; } = null;
}
