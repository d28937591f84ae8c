/*
 * Draws one bar per entry of a homework data range, scaled either by time spent or by count, and
 * reuses bar views across calls. The bar placed in the scene doubles as the template, and extra
 * bars are cloned from it and kept in barList for later calls. SetData hides every bar, fills as
 * many existing bars as there is data, clones the rest, and grows the chart height to fit.
 */
using CommonLib;
using Messages;
using System.Collections.Generic;
using UnityEngine;

public class BarChart : BaseChart
{
    [SerializeField]
    private Bar bar;

    /// <summary>
    /// Holds the template bar and every clone. It only grows, so views beyond the current data
    /// count stay hidden after SetData.
    /// </summary>
    private List<Bar> barList = new List<Bar>();

    private const int BASE_HEIGHT = 160;
    private const int INCREMENT = 60;
    private float startYPos;

    /// <summary>
    /// Chooses the graph kind and defaults to time. Set IsTimeTaken before calling SetData.
    /// </summary>
    private bool isTimeTaken = true;

    private void Awake()
    {
        barList.Add(bar);
        startYPos = bar.transform.localPosition.y;
    }

    public bool IsTimeTaken
    {
        set
        {
            this.isTimeTaken = value;
        }
    }

    public override void SetData(HomeworkDataRange homeworkDataRange, Dictionary<string, HomeworkStatisticsItemDetails> statisticsItemDetails, CommonUtils.GenericCallbackWithData clickCallback)
    {
        base.SetData(homeworkDataRange, statisticsItemDetails, clickCallback);
        int totalBarView = barList.Count;
        int totalBarData = this.homeworkDataRange.dataList.Count;

        for (int i = 0; i < totalBarView; i++)
        {
            barList[i].gameObject.SetActive(false);
            
        }

        if(isTimeTaken) { showTimeGraph(totalBarView, totalBarData); }
        else { showCountGraph(totalBarView, totalBarData);}
        

        // Height grows by 60 for each entry beyond the first, so 4 entries give 160 + 3*60 = 340.
        ViewUtils.SetHeight(transform, BASE_HEIGHT + (totalBarData - 1) * INCREMENT);
        
    }


    private void showTimeGraph(int totalBarView, int totalBarData)
    {
        long maxValue = 0;

        // The largest timeSpent is passed to every bar as the scale maximum.
        for (int i = 0; i < totalBarData; i++)
        {
            long value = homeworkDataRange.dataList[i].timeSpent;
            if (maxValue < value) { maxValue = value; }
        }

        int activeBarCount = totalBarView < totalBarData ? totalBarView : totalBarData;

        for (int i = 0; i < activeBarCount; i++)
        {
            // Each entry's type, converted to a string, keys the label and colour lookup. A
            // missing key throws KeyNotFoundException.
            HomeworkStatisticsItemDetails itemDetails = statisticsItemDetails["" + homeworkDataRange.dataList[i].type];
            barList[i].SetData(itemDetails.label, homeworkDataRange.dataList[i].timeSpent, maxValue, itemDetails.color, itemDetails.isTextWhite, true);
        }

        // Entries beyond the existing views get a clone parented beside the template and placed 60
        // units lower per index, so index 3 sits at startYPos - 180.
        for (int i = totalBarView; i < totalBarData; i++)
        {
            HomeworkStatisticsItemDetails itemDetails = statisticsItemDetails["" + homeworkDataRange.dataList[i].type];

            Bar viewToAdd = Instantiate(bar);
            viewToAdd.transform.SetParent(bar.transform.parent, false);
            ViewUtils.SetYPos(viewToAdd.transform, startYPos - i * INCREMENT);
            viewToAdd.SetData(itemDetails.label, homeworkDataRange.dataList[i].timeSpent, maxValue, itemDetails.color, itemDetails.isTextWhite, true);
            barList.Add(viewToAdd);
        }
    }

    /// <summary>
    /// Follows the same steps as showTimeGraph but uses count values and passes false as the last
    /// bar flag.
    /// </summary>
    private void showCountGraph(int totalBarView, int totalBarData)
    {
        int maxValue = 0;

        for (int i = 0; i < totalBarData; i++)
        {
            int value = homeworkDataRange.dataList[i].count;
            if (maxValue < value) { maxValue = value; }
        }

        int activeBarCount = totalBarView < totalBarData ? totalBarView : totalBarData;

        for (int i = 0; i < activeBarCount; i++)
        {
            HomeworkStatisticsItemDetails itemDetails = statisticsItemDetails["" + homeworkDataRange.dataList[i].type];
            barList[i].SetData(itemDetails.label, homeworkDataRange.dataList[i].count, maxValue, itemDetails.color, itemDetails.isTextWhite, false);
        }

        for (int i = totalBarView; i < totalBarData; i++)
        {
            HomeworkStatisticsItemDetails itemDetails = statisticsItemDetails["" + homeworkDataRange.dataList[i].type];

            Bar viewToAdd = Instantiate(bar);
            viewToAdd.transform.SetParent(bar.transform.parent, false);
            ViewUtils.SetYPos(viewToAdd.transform, startYPos - i * INCREMENT);
            viewToAdd.SetData(itemDetails.label, homeworkDataRange.dataList[i].count, maxValue, itemDetails.color, itemDetails.isTextWhite, false);
            barList.Add(viewToAdd);
        }
    }


}
