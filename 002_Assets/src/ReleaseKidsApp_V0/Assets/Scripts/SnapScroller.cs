/*
 * A vertical picker that lists strings and snaps to the entry nearest its centre. SetData reuses
 * or clones item views from a template, widens them all to the widest text, and animates the
 * container to a middle entry. OnValueChange, called with a Vector2 as a scroll change handler,
 * snaps the container once movement nearly stops. setItemsView then scales and fades each item by
 * its distance from the current position, and reports the selection and the normalized offset
 * through the stored callbacks. isAnimating stops a snap from starting while a tween runs.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using CommonLib;

public class SnapScroller : MonoBehaviour
{
    public delegate void SnapScrollerCallback(string  selectedName, int selectedIndex);

	[SerializeField] private ScrollRect scrollRect;
	[SerializeField] private RectTransform itemsContainer;
	[SerializeField] private ScrollDisplayHolder scrollItem;

	private float previousPos;
	private float itemHeight;
	private bool adjustPosition = false;
	private bool isAnimating = false;
	private float startingPos;
	private float boundary;
	private float totalHeight;
	private int totalItems;
	private float xScaleFactor;
	private float yScaleFactor;
	private float alphaFactor;
	private float maxWidth = 0;
	private string selectedItem = "";

	private bool sentSelectedItem = false;

	List<ScrollDisplayHolder> childrenList = new List<ScrollDisplayHolder>();

	private SnapScrollerCallback dataChangeCallback;
	private CommonUtils.GenericCallbackWithData scrollPositionCallback = null;

	public void SetData(List<string> dataList, SnapScrollerCallback changeCallback, CommonUtils.GenericCallbackWithData scrollCallback = null, float scrollerWidth = 200)
	{
		dataChangeCallback = changeCallback;
        scrollPositionCallback = scrollCallback;
		int existingChildrenCount = childrenList.Count;
		totalItems = dataList.Count;
		int itemsNeedsNow = totalItems - existingChildrenCount;

		int j = 0;
		// Existing views are reused first; j carries the data index on into the loop that creates
		// the remaining views.
		for (int i = 0; i < existingChildrenCount && i < totalItems; i++, j++)
		{
			var item = childrenList [i];
			item.SetDisplayText (dataList[j], selectedValue);
			item.gameObject.SetActive (true);
			if (maxWidth < item.PreferredWidth)
			{
				maxWidth = item.PreferredWidth;
			}
		}

		// When the list shrinks, itemsNeedsNow is negative and nothing is created; the surplus
		// views are hidden once the tween in autoScrollToTheValue completes.
		for (int i = 0; i < itemsNeedsNow; i++, j++)
		{
			var item = Instantiate (scrollItem);
			item.transform.SetParent (scrollItem.transform.parent, false);
			item.SetDisplayText (dataList[j], (selectedItem) =>
			{
				SelectValue (selectedItem + "");
			});
			item.gameObject.SetActive (true);
			childrenList.Add (item);
			if (maxWidth < item.PreferredWidth + 30)
			{
				maxWidth = item.PreferredWidth + 30;
			}
		}

		// maxWidth is never reset, so the width can only grow across calls and is never below
		// scrollerWidth.
		maxWidth = scrollerWidth > maxWidth ? scrollerWidth : maxWidth;
		ViewUtils.SetWidth (transform, maxWidth);

		existingChildrenCount = childrenList.Count;
		for (int i = 0; i < existingChildrenCount; i++)
		{
			if (childrenList [i].gameObject.activeSelf) 
			{
				ViewUtils.SetWidth (childrenList [i].transform, maxWidth);
			}
		}

		itemHeight = scrollItem.transform.GetComponent<RectTransform> ().sizeDelta.y;
		// Example: itemHeight 100 with 5 items gives startingPos 50, boundary 450 and totalHeight
		// 400.
		startingPos = itemHeight * 0.5f;
		boundary = (totalItems * itemHeight) - startingPos;
		totalHeight = boundary - startingPos;
		// At two item heights from the centre, an item is 0.2 narrower, 0.1 taller and 0.7 more
		// transparent.
		xScaleFactor = 0.2f / (itemHeight * 2);
		yScaleFactor = 0.1f / (itemHeight * 2);
		alphaFactor = 0.7f / (itemHeight * 2);

		// Picks the middle entry: 5 items gives 2 + 0 = 2, and 4 items gives 2 - 1 = 1.
		int selectedIndexAfterLastItemChange = totalItems / 2 + ((totalItems % 2) - 1);
		autoScrollToTheValue(selectedIndexAfterLastItemChange);
	}

	public void selectedValue(object value)
	{
		SelectValue (value + "");
	}

	public float MaxWidth => maxWidth;

	public string SelectedItem => selectedItem;

	public void SelectValue(string value)
	{
		// Matches by display text, so the first item with an equal text wins; an unmatched value
		// does nothing.
		for (int i = 0; i < totalItems; ++i) 
		{
			if (value.Equals (childrenList [i].Text)) 
			{
				autoScrollToTheValue (i);
				break;
			}
		}
	}

	private void autoScrollToTheValue(int value)
	{
        float moveValue = value * itemHeight;
        selectedItem = childrenList[value].Text;
        isAnimating = true;
        itemsContainer.DOLocalMoveY(startingPos + moveValue, 0.5f).OnComplete(() =>
        {
            // Hides pooled views beyond totalItems only after the move finishes.
            for (int i = childrenList.Count, j = totalItems; j < i; ++j)
            {
                childrenList[j].gameObject.SetActive(false);
            }

            isAnimating = false;
        });
	}

	public void OnValueChange(Vector2 vector2)
	{
		// The offset is measured from the first item, so 0 means item 0 is centred.
		float containerYPos = itemsContainer.localPosition.y - startingPos;
		float change = Mathf.Abs (containerYPos - previousPos);
		// Any move above 1% of an item height allows a new selection report.
		if (change > itemHeight * 0.01f)
		{
			sentSelectedItem = false;
		}

		if (!isAnimating) 
		{
			// A snap happens only after a move has been seen and the position has then settled
			// below the 1% threshold.
			if (adjustPosition && change < itemHeight * 0.01f)
			{
				// adjust position to select the item that is close to the center
				isAnimating = true;
				adjustPosition = false;
				scrollRect.StopMovement ();
				previousPos = 0;
				// Example with itemHeight 100: 230 leaves 30, so it rounds down to 200 (250 after
				// adding startingPos); 270 leaves 70, so it rounds up to 300 (350).
				float diffToMove = containerYPos % itemHeight;
				float adjustingValue = 0;
				if (diffToMove < itemHeight * 0.5f) 
				{
					adjustingValue = containerYPos - diffToMove;
				}
				else
				{
					adjustingValue = containerYPos + itemHeight - diffToMove;
				}
				adjustingValue += startingPos;
				// The target is clamped only when it is more than 10% of an item past either end.
				if (adjustingValue < startingPos - (itemHeight * 0.1f)) 
				{
					adjustingValue = startingPos;
				}
				else if (adjustingValue > boundary + (itemHeight * 0.1f))
				{
					adjustingValue = boundary;
				}
				itemsContainer.DOLocalMoveY (adjustingValue, 0.5f).OnComplete (() => 
				{
					isAnimating = false;
				});
			}
			else if (change > itemHeight * 0.01f) 
			{
				adjustPosition = true;
			}
		}

		previousPos = containerYPos;
		setItemsView (containerYPos);
	}

	void setItemsView(float containerYPos)
	{
		for (int i = 0; i < totalItems; ++i) 
		{
			float itemYPos = i * itemHeight;
			float diff = Mathf.Abs (containerYPos - itemYPos);
			float xScale = 1 - (diff * xScaleFactor);
			float yScale = 1 + (diff * yScaleFactor);
			float alpha = 1 - (diff * alphaFactor);
			childrenList [i].transform.localScale = new Vector3 (xScale, yScale);
			childrenList[i].SetAlpha (alpha);
	
			// An alpha above 0.98 means the item is within about 0.057 item heights of the centre,
			// and it is reported once per movement.
			if (!sentSelectedItem && alpha > 0.98f) {
				sentSelectedItem = true;
				selectedItem = childrenList [i].Text;
				if (dataChangeCallback != null) {
					dataChangeCallback (selectedItem, i);
				}
			}
		}

		if (scrollPositionCallback != null) {
			// Runs from 0 at the first item to 1 at the last.
			float diff = (itemsContainer.localPosition.y - startingPos) / totalHeight;
			scrollPositionCallback (diff);
		}
	}

	void clearAll()
	{
		// This local variable hides the field of the same name and counts every pooled view,
		// including hidden ones.
		int totalItems = childrenList.Count;
		for (int i = 0; i < totalItems; ++i) 
		{
			childrenList [i].gameObject.SetActive (false);
		}
	}
}
