/*
 * Shows one tournament's pairings for a round and lets the user switch round or category. SetData
 * fills the header and picks the category once: the stored choice keyed by tournament ID, or else
 * the first category. It then hands the data to the TournamentPairing child created in Awake and
 * rebuilds the round choices. Picking a round only asks BaseController for that round's list,
 * while picking a category redraws the child in place. Round numbers are read back from the "Round
 * - N" labels, so label text and ROUND_PREFIX must stay in step.
 */
using System;
using System.Collections.Generic;

using CommonLib;
using Messages;
using UnityEngine;
using UnityEngine.UI;

public class PairingPopup : BasePopup
{
	[SerializeField] Text tournamentName;
	[SerializeField] Text roundText;
	[SerializeField] Transform pairingHolder;
	[SerializeField] Transform roundButton;
	[SerializeField] Transform categoryButton;
	[SerializeField] Text categoryText;
	[SerializeField] GameObject downloadButton;

	TournamentPairing tournamentPairing;
	TournamentItem tournamentItem;
	PairingListResponse pairingList;

	List<string> roundList = new List<string>();
	const string ROUND_PREFIX = "Round - ";

	protected override void Awake()
	{
		base.Awake();
		roundButton.gameObject.SetActive(false);
		categoryButton.gameObject.SetActive(false);
		categoryText.text = "";

		tournamentPairing = PrefabHandler.Instance.getNewPrefab<TournamentPairing>(pairingHolder);
		tournamentPairing.SetSizeAndPosition(215f, 7f);

		// Visibility is set once here when the popup wakes, not on each SetData.
		downloadButton.SetActive(GlobalData.Instance.CurrentInstitutionID == 1);
	}

	public void SetData(PairingListResponse pairingList, TournamentItem tournament)
	{
		// The category is resolved only while the label is empty, so later SetData calls for other
		// rounds keep the user's chosen category. If the stored ID matches no category, the label
		// stays empty and the next call tries again.
		if(categoryText.text.Length == 0)
		{
			if(LocalStorageUtils.hasEntry("TournamentCategory" + tournament.tID))
			{
				int categoryValue = LocalStorageUtils.getIntValue("TournamentCategory" + tournament.tID);
				for(int i = 0, count = tournament.categoryList.Count;i < count; i++)
				{
					if(categoryValue == tournament.categoryList[i].categoryID)
					{
						categoryText.text = tournament.categoryList[i].categoryName;
						break;
					}
				}
			}
			else
			{
				// Assumes at least one category; an empty list throws here.
				categoryText.text = tournament.categoryList[0].categoryName;
			}
		}

		// With several categories the two buttons sit side by side at +150 and -150; otherwise the
		// round button is centred alone.
		if(tournament.categoryList.Count > 1)
		{
			categoryButton.gameObject.SetActive(true);
			ViewUtils.SetXPos(categoryButton, 150f);
			ViewUtils.SetXPos(roundButton, -150f);
		}
		else
		{
			categoryButton.gameObject.SetActive(false);
			ViewUtils.SetXPos(roundButton, 0);
		}
		
		roundButton.gameObject.SetActive(true);

		this.pairingList = pairingList;
		tournamentItem = tournament;
		setPairingList();

		tournamentName.text = tournamentItem.name;
		roundText.text = ROUND_PREFIX + pairingList.currentRound;

		roundList.Clear();
		// Lists the rounds before the current one, plus the current one once the tournament is
		// completed. currentRound 4 gives Round - 1 to 3 while running and Round - 1 to 4 when
		// completed.
		int maxRounds = tournamentItem.currentRound;
		if(tournamentItem.isCompleted)
		{
			maxRounds++;
		}
		for(int i = 1; i < maxRounds; i++)
		{
			roundList.Add(ROUND_PREFIX + i);
		}
	}

	public void OnRoundButtonClick()
	{
		AudioObject.Instance.PlayButtonClick();
		RangeSelectionPopup popup = PrefabHandler.Instance.getNewPrefab<RangeSelectionPopup>(PopupLayer.Instance.Layer2);
		popup.SetData("Select Round", roundText.text, roundList, onPairingSelect);
		popup.showPopup();
	}

	private void onPairingSelect(string selectedItem, int selectedIndex)
	{
		// Strips the prefix to get the number, so "Round - 3" gives 3. Nothing here redraws the
		// view; new data has to arrive through SetData.
		int roundNumber = int.Parse(selectedItem.Substring(ROUND_PREFIX.Length));

		BaseController.Instance.RequestPairingList(roundNumber, tournamentItem.tID);
	}

	public void OnCategoryButtonClick()
	{
		AudioObject.Instance.PlayButtonClick();
		List<string> categoryNameList = new List<string>();
		for(int i = 0, count = tournamentItem.categoryList.Count; i < count; i++)
		{
			categoryNameList.Add(tournamentItem.categoryList[i].categoryName);
		}
		RangeSelectionPopup popup = PrefabHandler.Instance.getSingleTonPrefabs<RangeSelectionPopup>(PopupLayer.Instance.Layer2);
		// The chosen name is matched back to its category by name, and the pairing data already
		// held is redrawn without a new request.
		popup.SetData("Category", categoryText.text, categoryNameList, (string selectedName, int selectedIndex)=>
		{
			categoryText.text = selectedName;
			TournamentCategory category = null;
			for(int i = 0, count = tournamentItem.categoryList.Count; i < count; i++)
			{
				if(tournamentItem.categoryList[i].categoryName.Equals(categoryText.text))
				{
					category = tournamentItem.categoryList[i];
					break;
				}
			}

			tournamentPairing.RefreshView(category, "");
		});
		popup.showPopup();
	}

	/// <summary>
	/// Finds the category whose name equals the label text. Null is passed on when none matches,
	/// e.g. while the label is still empty.
	/// </summary>
	void setPairingList()
	{
		TournamentCategory category = null;
		for(int i = 0, count = tournamentItem.categoryList.Count; i < count; i++)
		{
			if(tournamentItem.categoryList[i].categoryName.Equals(categoryText.text))
			{
				category = tournamentItem.categoryList[i];
				break;
			}
		}

		tournamentPairing.SetPairingList(pairingList, tournamentItem, category, false);
	}

	public void OnDownloadGamesClick()
	{
		AudioObject.Instance.PlayButtonClick();
		// Exports the round currently displayed, parsed from roundText as set by SetData.
		BaseController.Instance.ExportTournamentGames(tournamentItem.tID, int.Parse(roundText.text.Substring(ROUND_PREFIX.Length)));
	}
}
