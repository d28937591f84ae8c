/*
 * Draws progress charts into a scrolling list from homework date-range statistics, keeping chart
 * objects in a pool that persists between calls. CurrentGraphType must be set before SetChart,
 * which picks line charts for rating progress and bar charts for the other two types. Each call
 * first hides every pooled chart, then refills pooled charts in order and asks PrefabHandler for
 * new ones when the pool is too small. Line mode draws one chart per rated statistics item from at
 * most seven sampled ranges, while bar mode draws one bar per date range.
 */
using System.Collections.Generic;
using CommonLib;
using Messages;
using UnityEngine;
using UnityEngine.UI;

public class ChartsScrollPanel : MonoBehaviour
{
    public enum GraphType
    {
        TimeTaken,
        RatingProgress,
        PlayCount
    }

    [SerializeField] private Transform listHolder = null;
    [SerializeField] private ScrollRect scroll = null;
    [SerializeField] private Text emptyMessage = null;
    [SerializeField] private GameObject emptyListHolder = null;
    /// <summary>
    /// Pooled charts under listHolder; entries are only ever appended, never removed, so the pool
    /// keeps its largest size.
    /// </summary>
    private List<BaseChart> chartList = new List<BaseChart>();

    /// <summary>
    /// SetChart never resets this, so it keeps the last assigned value and defaults to TimeTaken.
    /// </summary>
    private GraphType currentGraphType;

    public GraphType CurrentGraphType
    {
        set => currentGraphType = value;
    }

    public void SetChart(List<HomeworkDataRange> homeworkDataRangeList,
        Dictionary<string, HomeworkStatisticsItemDetails> statisticsItemDetails, CommonUtils.GenericCallbackWithData graphClickCallback)
    {
        if (currentGraphType == GraphType.RatingProgress)
        {
            setLineChart(homeworkDataRangeList, statisticsItemDetails);
        }
        else
            setBarChart(homeworkDataRangeList, statisticsItemDetails, graphClickCallback);
    }

    private void setLineChart(List<HomeworkDataRange> homeworkDataRangeList,
        Dictionary<string, HomeworkStatisticsItemDetails> statisticsItemDetails)
    {
        int totalPoints = homeworkDataRangeList.Count;
        int totalChildren = chartList.Count;
        // Hides every pooled chart, so charts left over from an earlier, larger set stay hidden.
        for (int i = 0; i < totalChildren; i++)
        {
            chartList[i].gameObject.SetActive(false);
        }

        // This is totalPoints / 7 rounded up, so at most seven ranges are sampled; with 10 ranges
        // the gap is 2.
        int gap = (totalPoints / 7) + ((totalPoints % 7) > 0 ? 1 : 0); // to reduce points listed per item

        int chartIndex = 0;
        foreach (KeyValuePair<string, HomeworkStatisticsItemDetails> item in statisticsItemDetails)
        {
            HomeworkStatisticsItemDetails itemDetails = item.Value;
            // Items without a rating get no chart, so chartIndex counts rated items only.
            if (itemDetails.hasRating)
            {
                List<string> xValues = new List<string>();
                List<int> xDateValues = new List<int>();
                List<int> yValues = new List<int>();
            
                int minY = int.MaxValue, maxY = 0;
            
                // find min and max rating
                HomeworkStatisticsItem statistics =
                    GetHomeworkStatisticsItem(homeworkDataRangeList[0], itemDetails.type);
                // Min and max are seeded from the first range's rating, so the extra starting
                // point added below stays inside the bounds.
                maxY = statistics.rating > maxY ? statistics.rating : maxY;
                minY = statistics.rating < minY ? statistics.rating : minY;
            
            
                // initialise with the starting index
                xValues.Add(homeworkDataRangeList[0].startDate);
                xDateValues.Add(homeworkDataRangeList[0].startDateDiff);
                yValues.Add(GetHomeworkStatisticsItem(homeworkDataRangeList[0], itemDetails.type).rating);
            
                for (int i = 0; i < totalPoints; i += gap)
                {
                    // Each sample takes the last range of its gap-sized block, clamped to the list
                    // end, so the final range is always included; with 9 ranges and gap 2, i = 8
                    // gives index 8, not 9.
                    HomeworkDataRange data = homeworkDataRangeList[((i + gap) > totalPoints ? totalPoints : (i + gap)) - 1];
                    statistics = GetHomeworkStatisticsItem(data, itemDetails.type);
                    maxY = statistics.rating > maxY ? statistics.rating : maxY;
                    minY = statistics.rating < minY ? statistics.rating : minY;
                }
            
                // This repeats the sampling of the min/max pass and adds end-date points after the
                // start-date point, so a chart has at most eight points.
                for (int i = 0; i < totalPoints; i += gap)
                {
                    HomeworkDataRange data = homeworkDataRangeList[((i + gap) > totalPoints ? totalPoints : (i + gap)) - 1];
                    xValues.Add(data.endDate);
                    xDateValues.Add(data.endDateDiff);
                    yValues.Add(GetHomeworkStatisticsItem(data, itemDetails.type).rating);
                }
            
                LineChart lineGraph;
                // Pooled charts are reused in order, and each new chart is appended to the pool.
                if (chartIndex < totalChildren)
                {
                    lineGraph = (LineChart) chartList[chartIndex++];
                }
                else
                {
                    lineGraph = PrefabHandler.Instance.getNewPrefab<LineChart>(listHolder, true);
                    chartList.Add(lineGraph);
                }

                lineGraph.SetData(yValues, minY, maxY, xValues, xDateValues, itemDetails, null);
            }
        }
    }

    /// <summary>
    /// Returns the first entry whose type matches, or null when the range has none of that type.
    /// </summary>
    private HomeworkStatisticsItem GetHomeworkStatisticsItem(HomeworkDataRange dataRange, int type)
    {
        int totalItems = dataRange.dataList.Count;
        for (int i = 0; i < totalItems; i++)
        {
            if (dataRange.dataList[i].type == type)
                return dataRange.dataList[i];
        }

        return null;
    }

    private void setBarChart(List<HomeworkDataRange> homeworkDataRangeList,
        Dictionary<string, HomeworkStatisticsItemDetails> statisticsItemDetails, CommonUtils.GenericCallbackWithData graphClickCallback)
    {
        int totalPoints = homeworkDataRangeList.Count;
        int totalChildren = chartList.Count;
        for (int i = 0; i < totalChildren; i++)
        {
            chartList[i].gameObject.SetActive(false);
        }
        
        // The first min(pooled, ranges) charts are refilled with range i; with 5 pooled and 8
        // ranges, charts 0 to 4 take ranges 0 to 4.
        int maxResetCount = totalChildren < totalPoints ? totalChildren : totalPoints;
        for (int i = 0; i < maxResetCount; i++)
        {
            chartList[i].SetData(homeworkDataRangeList[i], statisticsItemDetails, graphClickCallback);
        }

        // Requests the shortfall, which is 3 new bars in that example.
        List<BarChart> barList = PrefabHandler.Instance.getPrefabList<BarChart>(totalPoints - totalChildren, listHolder, true);

        int totalBarsInList = barList.Count;
        for (int i = 0; i < totalBarsInList; i++)
        {
            chartList.Add(barList[i]);
            barList[i].IsTimeTaken = (currentGraphType == GraphType.TimeTaken);
            // New bar i is offset by totalChildren so it continues after the reused charts, which
            // gives ranges 5 to 7 in the example.
            barList[i].SetData(homeworkDataRangeList[i + totalChildren], statisticsItemDetails, graphClickCallback);
        }
    }
}
