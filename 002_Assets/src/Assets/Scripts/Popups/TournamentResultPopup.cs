/*
 * Builds a tournament results popup: an info view with category and search controls, one or more
 * winners panels, and a bottom bar of buttons that slide between the panels. SetData records the
 * local player's prizes, picks a category, and calls refreshView. refreshView lays out panels and
 * buttons that share indices. Each panel's load callback counts down totalDisplayingWindows, and
 * the last one selects the first button without animation.
 */
using CommonLib;
using Messages;
using System.Collections.Generic;
using UnityEngine;

public class TournamentResultPopup : BasePopup
{
	[SerializeField]
	private Transform contentHolder;
	[SerializeField]
	private GameObject bottomBar;
	[SerializeField]
	private List<BottomBarButton> prizeButtonList;
	/// <summary>
	/// Filled in parallel with MyPrizeItemList, so entry i names the category of prize i.
	/// </summary>
	public List<string> MyCategoryNameList { get; } = new List<string>();
	public List<PrizeItem> MyPrizeItemList { get; } = new List<PrizeItem>();

	private TournamentInfoView infoView;
	private List<TournamentWinnersDisplay> winnersDisplayList;
	private List<Transform> winnersDisplayTransformList;
	private TournamentResultResponse resultResponse;

	private bool animatePanelSlide = false;
	private int totalDisplayingWindows = 0;

    protected override void Awake()
    {
        base.Awake();
		infoView = PrefabHandler.Instance.getNewPrefab<TournamentInfoView>(contentHolder, true);
		winnersDisplayList = new List<TournamentWinnersDisplay>();
		winnersDisplayTransformList = new List<Transform>();
		winnersDisplayList.Add(PrefabHandler.Instance.getNewPrefab<TournamentWinnersDisplay>(contentHolder, true));
	}

	public void SetData(TournamentResultResponse tournamentResult)
	{
		resultResponse = tournamentResult;

		MyPrizeItemList.Clear();
		MyCategoryNameList.Clear();
		foreach(PrizeCategory prizeCategory in resultResponse.prizeCategoryList)
        {
			foreach (PrizeItem prize in prizeCategory.prizeList)
			{
				if (prize.player.playerId == PlayerInfo.Instance.playerId)
				{
					MyPrizeItemList.Add(prize);
					MyCategoryNameList.Add(prizeCategory.prizeListName);
				}
			}
		}

		// The first callback rebuilds the panels. The second re-filters every panel with the
		// current search text.
		infoView.SetData(tournamentResult.tournamentInfo, true, ()=>
		{
			refreshView();
		}, ()=>
		{
			string searchString = infoView.SearchString;
			foreach(TournamentWinnersDisplay display in winnersDisplayList)
            {
				display.FilterResults(infoView.SearchString);
            }			
		});		

		// With no selection yet, use the category stored under "TournamentCategory" plus the
		// tournament ID if there is one, otherwise the first category in the list.
		if (infoView.SelectedCategory == null)
		{
			int defaultCategory = 0;
			if (LocalStorageUtils.hasEntry("TournamentCategory" + tournamentResult.tournamentInfo.tID))
			{
				defaultCategory = LocalStorageUtils.getIntValue("TournamentCategory" + tournamentResult.tournamentInfo.tID);
            }
			else
            {
				defaultCategory = tournamentResult.tournamentInfo.categoryList[0].categoryID;
            }
			infoView.SetCurrentCategory(defaultCategory, false);
		}
		refreshView();
	}

	/// <summary>
	/// Hides the previously shown panels, keeps the prize categories of the selected category, and
	/// sums their prize counts into CategoryPlayersCount.
	/// </summary>
	private void refreshView()
	{
		clearAll();

		int totalCategories = resultResponse.prizeCategoryList.Count;
		List<PrizeCategory> displayList = new List<PrizeCategory>();
		int categoryPlayers = 0;
		for (int i = 0; i < totalCategories; i++)
		{
			if (infoView.SelectedCategory.categoryID == resultResponse.prizeCategoryList[i].categoryID)
			{
				categoryPlayers += resultResponse.prizeCategoryList[i].prizeList.Count;
				displayList.Add(resultResponse.prizeCategoryList[i]);
			}
		}
		infoView.CategoryPlayersCount = categoryPlayers;

		winnersDisplayTransformList.Clear();
		totalCategories = displayList.Count;
		int winnersViewers = winnersDisplayList.Count;
		int minValue = totalCategories < winnersViewers ? totalCategories : winnersViewers;
		float topPadding = infoView.GetComponent<RectTransform>().sizeDelta.y + 20;
		// The larger bottom padding leaves room for the button bar, which is shown only when there
		// are two or more panels.
		float bottomPadding = totalCategories < 2 ? 10 : 110;
		// Up to three categories each get their own panel and button. Missing ones are created
		// from the first button and a new display prefab.
		if (totalCategories <= 3)
		{
			for (int i = 0; i < minValue; i++)
			{
				totalDisplayingWindows++;
				setWinnersDisplay(winnersDisplayList[i], prizeButtonList[i], i, topPadding, bottomPadding, displayList[i]);
			}
			for(int i = winnersViewers; i < totalCategories; i++)
            {
				totalDisplayingWindows++;
				TournamentWinnersDisplay display = PrefabHandler.Instance.getNewPrefab<TournamentWinnersDisplay>(contentHolder, true);
				winnersDisplayList.Add(display);
				BottomBarButton button = Instantiate<BottomBarButton>(prizeButtonList[0], prizeButtonList[0].transform.parent, false);
				prizeButtonList.Add(button);
				setWinnersDisplay(display, button, i, topPadding, bottomPadding, displayList[i]);
			}
		}
		else
        {
			// With more than three categories, the first gets its own panel and all the rest share
			// a second panel labelled "Category Prizes". Two buttons are then laid out.
			totalCategories = 2;
			totalDisplayingWindows = 2;
			setWinnersDisplay(winnersDisplayList[0], prizeButtonList[0], 0, topPadding, bottomPadding, displayList[0]);
			TournamentWinnersDisplay display2;
			BottomBarButton button2;
			if (winnersViewers < 2)
			{
				display2 = PrefabHandler.Instance.getNewPrefab<TournamentWinnersDisplay>(contentHolder, true);
				winnersDisplayList.Add(display2);
				button2 = Instantiate<BottomBarButton>(prizeButtonList[0], prizeButtonList[0].transform.parent, false);
                prizeButtonList.Add(button2);
            }
			else
            {
				display2 = winnersDisplayList[1];
				button2 = prizeButtonList[1];
			}			
			display2.SetSizeAndPosition(topPadding, bottomPadding);
			display2.RefreshView(
				displayList.GetRange(1, (displayList.Count - 1)), 
				resultResponse.tournamentInfo, 
				viewLoadCallback,
				infoView.SearchString);
			winnersDisplayTransformList.Add(display2.transform);
			button2.ShowButton(1, "Category Prizes", bottomBarButtonSelect);
		}

		// Only the displays that existed before this refresh are reordered. Walking downward
		// leaves display 0 as the last sibling.
		for (int i = winnersViewers - 1; i >= 0; i--)
		{
			winnersDisplayList[i].transform.SetAsLastSibling();
		}
		if (totalCategories > 1)
		{
			bottomBar.SetActive(true);
			float barWidth = GameConstants.TOTAL_SCREEN_WIDTH;
			float buttonWidth = barWidth / totalCategories;
			// This spreads the buttons evenly. For example, a width of 1080 and 3 buttons give 360
			// each, at x = -360, 0 and 360.
			float startingX = (buttonWidth - barWidth) * 0.5f;
			for (int i = 0; i < totalCategories; i++)
			{
				ViewUtils.SetWidth(prizeButtonList[i].transform, buttonWidth);
				ViewUtils.SetXPos(prizeButtonList[i].transform, startingX);
				startingX += buttonWidth;
			}
			ViewUtils.SetWidth(bottomBar.transform, barWidth);
		}
		else
		{
			bottomBar.SetActive(false);
		}
	}

	private void setWinnersDisplay(TournamentWinnersDisplay winnersDisplay, BottomBarButton prizeButton, int index, float topPadding, float bottomPadding, PrizeCategory displayPrize)
	{
		winnersDisplay.SetSizeAndPosition(topPadding, bottomPadding);
		winnersDisplay.RefreshView(
			displayPrize, 
			resultResponse.tournamentInfo, 
			viewLoadCallback,
			infoView.SearchString);
		winnersDisplayTransformList.Add(winnersDisplay.transform);
		prizeButton.ShowButton(index, displayPrize.prizeListName, bottomBarButtonSelect);
	}

	/// <summary>
	/// Reads resultResponse, so it is valid only after SetData.
	/// </summary>
	public TournamentItem TournamentItem
	{
		get
		{
			return resultResponse.tournamentInfo;
		}
	}

	/// <summary>
	/// Runs once per loaded panel. When the count reaches zero, animation is turned off so the
	/// first selection jumps to panel 0 instead of sliding.
	/// </summary>
	private void viewLoadCallback()
    {
		totalDisplayingWindows--;
		if (totalDisplayingWindows <= 0)
		{
			animatePanelSlide = false;
			prizeButtonList[0].SelectButton(true);
		}
	}

    /// <summary>
    /// The button index matches the panel index because both are set from the same index. After the
    /// first selection, later switches animate.
    /// </summary>
    private void bottomBarButtonSelect(object button)
    {
		BottomBarButton btn = (BottomBarButton)button;
		int totalBtns = prizeButtonList.Count;
		for (int i = 0; i < totalBtns; i++)
		{
			prizeButtonList[i].Deselect();
		}
		ViewUtils.SlidePanels(winnersDisplayTransformList, winnersDisplayTransformList[btn.ButtonIndex], animatePanelSlide);
		winnersDisplayList[btn.ButtonIndex].RefreshScroller();
		animatePanelSlide = true;
	}

	/// <summary>
	/// Uses the shown panel count to index prizeButtonList, since each panel was added alongside
	/// the button at the same index.
	/// </summary>
	private void clearAll()
    {
		int totalDisplays = winnersDisplayTransformList.Count;
		for (int i = 0; i < totalDisplays; i++)
		{
			winnersDisplayTransformList[i].gameObject.SetActive(false);
			prizeButtonList[i].gameObject.SetActive(false);
		}
		winnersDisplayTransformList.Clear();
	}
}
