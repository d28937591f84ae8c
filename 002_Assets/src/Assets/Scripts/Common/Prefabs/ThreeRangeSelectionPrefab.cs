using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Three snap scrollers side by side: day, month and year, or hours, minutes and AM/PM (DateSelectionPanel).
/// </summary>
public class ThreeRangeSelectionPrefab : MonoBehaviour
{
    [SerializeField]
    private SnapScroller firstScroller;
    [SerializeField]
    private SnapScroller secondScroller;
    [SerializeField]
    private SnapScroller thirdScroller;

    private int scrollerCount = 3;

    public int ScrollerCount
    {
        get { return scrollerCount; }
    }

    public string FirstValue
    {
        get { return firstScroller.SelectedItem; }
    }

    public string SecondValue
    {
        get { return secondScroller.SelectedItem; }
    }

    public string ThirdValue
    {
        get { return scrollerCount > 2 ? thirdScroller.SelectedItem : ""; }
    }

    /// <summary>
    /// Shows only the first two scrollers when the count is 2 (24 hour time).
    /// </summary>
    public void SetScrollerCount(int count)
    {
        scrollerCount = count;
        thirdScroller.gameObject.SetActive(count > 2);
    }

    public void SetRange(List<string> firstRange, List<string> secondRange, List<string> thirdRange)
    {
        firstScroller.SetData(firstRange, null);
        secondScroller.SetData(secondRange, null);
        if (scrollerCount > 2)
        {
            thirdScroller.SetData(thirdRange, null);
        }
    }

    public void SetSelection(string firstValue, string secondValue, string thirdValue)
    {
        firstScroller.SelectValue(firstValue);
        secondScroller.SelectValue(secondValue);
        if (scrollerCount > 2)
        {
            thirdScroller.SelectValue(thirdValue);
        }
    }
}
