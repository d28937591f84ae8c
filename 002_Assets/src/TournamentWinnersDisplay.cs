/*
 * Shows tournament winners grouped by prize category inside a scroll view, reusing a pool of
 * TournamentCategoryWinners blocks. Slot 0 serves as the template for cloning extra blocks, so the
 * serialized list must hold at least one entry. Each refresh waits for the category blocks to
 * report that they have loaded. It then rebuilds the scroller and calls the caller's loadCallback.
 */
using System.Collections.Generic;
using CommonLib;
using Messages;
using UnityEngine;
using UnityEngine.UI;

public class TournamentWinnersDisplay : MonoBehaviour {
	[SerializeField]
	private ScrollRect scrollList;

	[SerializeField]
	private List<TournamentCategoryWinners> tournamentCategoryWinners;

	void Awake() {
		//deactivate everything
		clearAll ();
	}

	/// <summary>
	/// The height is the screen height minus both paddings, and the centre sits below TOP_END by
	/// topPadding plus half the height. Example: screen 1000, paddings 100 and 50 give height 850,
	/// with the centre at TOP_END - 525.
	/// </summary>
	public void SetSizeAndPosition(float topPadding, float bottomPadding) {
		ViewUtils.SetHeight (transform, GameConstants.TOTAL_SCREEN_HEIGHT - (topPadding + bottomPadding));
		ViewUtils.SetYPos (transform, GameConstants.TOP_END - (topPadding + ((RectTransform)transform).sizeDelta.y * 0.5f));
	}

	/// <summary>
	/// This single-category view hides every block and uses only slot 0, passing false where the
	/// list view passes true.
	/// </summary>
	public void RefreshView(PrizeCategory selectedCategory, TournamentItem tournamentItem, CommonUtils.GenericCallback loadCallback, string searchString){
		clearAll ();
		gameObject.SetActive (true);
		tournamentCategoryWinners[0].SetPrizeCategory (selectedCategory, false, tournamentItem, delegate() {
			RefreshScroller();
			loadCallback?.Invoke ();
		}, searchString);
	}

	/// <summary>
	/// Unlike the single-category overload, this one does not clear first. It refills existing
	/// blocks, clones new ones and hides leftovers.
	/// </summary>
	public void RefreshView(List<PrizeCategory> categoryList, TournamentItem tournamentItem, CommonUtils.GenericCallback loadCallback, string searchString){
		gameObject.SetActive (true);
		int totalCategories = categoryList.Count;
		int rewardsUpdated = tournamentCategoryWinners.Count;

		// Example: 5 categories and 3 blocks refill blocks 0 to 2 and clone 2 new blocks. 2
		// categories and 3 blocks refill 2 and hide the third.
		int filledRewardsInList = totalCategories < rewardsUpdated ? totalCategories : rewardsUpdated;
		int finishedListItem = 0;
		// Shared by every block. The callbacks fire only after all categories report back, so an
		// empty categoryList never invokes loadCallback.
		CommonUtils.GenericCallback colorCallback = delegate {
			finishedListItem ++;
			if(finishedListItem == totalCategories) {
				RefreshScroller();
				loadCallback?.Invoke();
			}
		};

		//filled
		for(int iter=0; iter<filledRewardsInList; iter++) {
			tournamentCategoryWinners[iter].SetPrizeCategory (categoryList[iter], true, tournamentItem, colorCallback, searchString);
		}

		//new creation
		for(int iter=rewardsUpdated; iter<totalCategories; iter++) {
			// Clones go under slot 0's parent and are added to the pool, so later refreshes reuse
			// them.
			TournamentCategoryWinners clone = Instantiate<TournamentCategoryWinners> (tournamentCategoryWinners[0], tournamentCategoryWinners[0].transform.parent, false);
			clone.SetPrizeCategory (categoryList[iter], true, tournamentItem, colorCallback, searchString);
			tournamentCategoryWinners.Add (clone);
		}

		//deactivate the leftover
		for(int iter=totalCategories; iter<rewardsUpdated; iter++) {
			tournamentCategoryWinners [iter].gameObject.SetActive (false);
		}
	}

	public void RefreshScroller(){
		// adding to update the layout after grids are draw
		Scene0Controller.Instance.CallAfterDelay(0.1f, delegate {
			scrollList.enabled = false;
			scrollList.enabled = true;

			tournamentCategoryWinners[0].SnapToMyPosition();
		});
	}

	public void FilterResults(string searchString){
		foreach (TournamentCategoryWinners categoryWinner in tournamentCategoryWinners) {
			// Hidden blocks are skipped, so only the categories currently shown are filtered.
			if (categoryWinner.gameObject.activeSelf) {
				categoryWinner.FilterResults (searchString);
			}
		}
	}

	private void clearAll() {
		foreach(TournamentCategoryWinners categoryWinner in tournamentCategoryWinners) {
			categoryWinner.gameObject.SetActive (false);
		}
	}
}
