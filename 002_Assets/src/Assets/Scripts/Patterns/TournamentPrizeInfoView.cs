/*
 * Shows the prize categories matching one tournament category as rows, using a pool of
 * PrizeCategoryView objects. The serialized view is both the clone template and the first pooled
 * row, and Awake hides it until RefreshView fills it. SetTournamentPrizeList stores the list, so
 * it must run before RefreshView is called directly.
 */
using Messages;
using System.Collections.Generic;
using UnityEngine;

public class TournamentPrizeInfoView : MonoBehaviour
{
	[SerializeField]
	private PrizeCategoryView prizeCategoryView;

	private TournamentPrizeInfoList prizeInfoList;
	private List<PrizeCategoryView> categoryViewList = new List<PrizeCategoryView>();

	private void Awake()
	{
		categoryViewList.Add(prizeCategoryView);
		prizeCategoryView.gameObject.SetActive(false);
	}

	public void SetSizeAndPosition(float topPadding, float bottomPadding, float scaleValue)
	{
		transform.localScale = new Vector3(scaleValue, scaleValue);

		// Height is divided by the scale so the scaled panel fills the gap. For example, with
		// screen height 1000, paddings 100 and 100 and scale 0.8, the height is 800 / 0.8 = 1000,
		// and the last Y term adds 1000 * 0.2 * 0.5 = 100.
		float actualHeight = (GameConstants.TOTAL_SCREEN_HEIGHT - (topPadding + bottomPadding)) / scaleValue;
		ViewUtils.SetHeight(transform, actualHeight);
		ViewUtils.SetYPos(transform, GameConstants.TOP_END - (topPadding + (actualHeight * 0.5f)) + (actualHeight * (1 - scaleValue) * 0.5f));
	}

	public void SetTournamentPrizeList(TournamentPrizeInfoList prizeInfoList, TournamentCategory selectedCategory)
	{
		this.prizeInfoList = prizeInfoList;
		RefreshView(selectedCategory);
	}

	public void RefreshView(TournamentCategory selectedCategory)
	{
		int totalCategories = prizeInfoList.prizeCategoryList != null ? prizeInfoList.prizeCategoryList.Count : 0;
		List<PrizeCategory> displayList = new List<PrizeCategory>();
		for (int i = 0; i < totalCategories; i++)
		{
			if (prizeInfoList.prizeCategoryList[i].categoryID == selectedCategory.categoryID)
			{
				displayList.Add(prizeInfoList.prizeCategoryList[i]);
			}
		}

		int categoryCount = displayList.Count;
		int categoryViewCount = categoryViewList.Count;
		int minValue = categoryCount < categoryViewCount ? categoryCount : categoryViewCount;
		// First clone extra rows when there are more categories than views, then fill the reused
		// views, then hide views past the category count. Clones share the template's parent.
		for (int i = categoryViewCount; i < categoryCount; i++)
		{
			PrizeCategoryView view = Instantiate<PrizeCategoryView>(prizeCategoryView);
			view.transform.SetParent(prizeCategoryView.transform.parent, false);
			view.gameObject.SetActive(true);
			view.SetPrizeCategory(displayList[i]);
			categoryViewList.Add(view);
		}
		for (int i = 0; i < minValue; i++)
		{
			categoryViewList[i].gameObject.SetActive(true);
			categoryViewList[i].SetPrizeCategory(displayList[i]);
		}
		for (int i = categoryCount; i < categoryViewCount; i++)
		{
			categoryViewList[i].gameObject.SetActive(false);
		}
	}
}
