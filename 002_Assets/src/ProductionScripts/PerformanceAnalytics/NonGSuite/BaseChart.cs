/*
 * Base for charts over a homework date range. It stores the range, the item lookup and a click
 * callback, writes the chart header, shows the chart, and forwards clicks on wider ranges.
 */
using CommonLib;
using Messages;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class BaseChart : MonoBehaviour
{
    [SerializeField]
    protected Text chartHeaderText;

    protected HomeworkDataRange homeworkDataRange;
    protected Dictionary<string, HomeworkStatisticsItemDetails> statisticsItemDetails;
    protected CommonUtils.GenericCallbackWithData clickCallback;

    public virtual void SetData(HomeworkDataRange homeworkDataRange, Dictionary<string, HomeworkStatisticsItemDetails> statisticsItemDetails, CommonUtils.GenericCallbackWithData clickCallback)
    {
        this.homeworkDataRange = homeworkDataRange;
        this.statisticsItemDetails = statisticsItemDetails;
        this.clickCallback = clickCallback;

        // Equal start and end offsets mean a single day, so only one date is shown.
        if(this.homeworkDataRange.startDateDiff == this.homeworkDataRange.endDateDiff)
        {
            chartHeaderText.text = Utilities.ConvertJavaDateToReadableDate(homeworkDataRange.startDate, 2);
        }
        else
        {
            chartHeaderText.text = Utilities.ConvertJavaDateToReadableDate(homeworkDataRange.startDate, 2) + " - " + Utilities.ConvertJavaDateToReadableDate(homeworkDataRange.endDate, 2);
        }
        gameObject.SetActive(true);
    }

    public virtual void OnChartClick()
    {
        // The callback fires only for ranges spanning more than one unit, for example offsets 0
        // and 7, and it receives the range itself.
        if (clickCallback != null && Mathf.Abs(homeworkDataRange.endDateDiff - homeworkDataRange.startDateDiff) > 1)
        {
            AudioObject.Instance.PlayButtonClick();
            clickCallback.Invoke(homeworkDataRange);
        }
    }
}
