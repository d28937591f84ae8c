/*
 * Plots a series of integer values as connected Line segments with one date label per point,
 * scaled between minValue and maxValue. The scene's template line and label seed two pools in
 * Awake. Each SetData call hides the pooled lines and blanks the labels, reuses as many pooled
 * items as needed, and instantiates and keeps new copies when there are more dates than pooled
 * items.
 */
using CommonLib;
using Messages;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

public class LineChart : BaseChart
{
    [SerializeField]
    private Image topBG;
    [SerializeField]
    private Image bottomBG;
    [SerializeField]
    private Text columnName;
    [SerializeField]
    private Line line;
    [SerializeField]
    private RectTransform panelSize;

    
    /// <summary>
    /// Both pools grow only; items added for a long series stay and are reused on later calls.
    /// </summary>
    private List<Line> lineList = new List<Line>();
    private List<Text> columnNameList = new List<Text>();

    private float columnNameWidth;
    private float topEnd, bottomEnd;

    private void Awake()
    {
        lineList.Add(line);
        columnNameList.Add(columnName);
        columnNameWidth = columnName.rectTransform.sizeDelta.x;
        // For a panel 400 high, points are plotted between bottomEnd -180 and topEnd 160, relative
        // to the panel centre.
        topEnd = panelSize.sizeDelta.y * 0.5f - 40;
        bottomEnd = panelSize.sizeDelta.y * -0.5f + 20;
    }

    public override void SetData(HomeworkDataRange homeworkDataRange, Dictionary<string, HomeworkStatisticsItemDetails> statisticsItemDetails, CommonUtils.GenericCallbackWithData clickCallback)
    {
        base.SetData(homeworkDataRange, statisticsItemDetails, clickCallback);
    }

    public override void OnChartClick()
    {
    }

    /// <summary>
    /// Expects at least one date and at least as many values as dates, since it reads dateList[0],
    /// dateList[varCount - 1] and currentValueList by date index. Awake must have run so the pools
    /// and plot range are set.
    /// </summary>
    public void SetData(List<int> currentValueList, int minValue, int maxValue, List<string> dateList, List<int> dateDiffList, HomeworkStatisticsItemDetails statisticsItemDetails, CommonUtils.GenericCallbackWithData clickCallback)
    {
        clearAll();
        int columnCount = columnNameList.Count;
        int varCount = dateList.Count;
        this.clickCallback = clickCallback;        

        chartHeaderText.text = statisticsItemDetails.label + " : " + Utilities.ConvertJavaDateToReadableDate(dateList[0], 2) + " - " + Utilities.ConvertJavaDateToReadableDate(dateList[varCount - 1], 2);
        chartHeaderText.color = statisticsItemDetails.isTextWhite ? Color.white : Color.black;

        string[] colors = statisticsItemDetails.color.Split(':');
        topBG.color = new Color(float.Parse(colors[0], CultureInfo.InvariantCulture), float.Parse(colors[1], CultureInfo.InvariantCulture), float.Parse(colors[2], CultureInfo.InvariantCulture));
        bottomBG.color = new Color(float.Parse(colors[0], CultureInfo.InvariantCulture), float.Parse(colors[1], CultureInfo.InvariantCulture), float.Parse(colors[2], CultureInfo.InvariantCulture));

        // Only the pooled items that are needed are filled; with fewer dates than pooled items,
        // the remaining lines stay hidden from clearAll.
        int activeViewCount = columnCount < varCount ? columnCount : varCount;

        // The labels are spread evenly across the panel width. For a width of 800, 5 dates and
        // 100-wide labels, xGap = (800 - 500) / 6 = 50, and the first label centre is 50 - 400 +
        // 50 = -300.
        float xGap = (panelSize.sizeDelta.x - varCount * columnNameWidth) / (varCount + 1);
        float xPos = xGap - panelSize.sizeDelta.x * 0.5f + columnNameWidth * 0.5f;

        // When minValue equals maxValue, the float division gives infinity or NaN, so the scale is
        // reset to 0. Every point is then drawn flat at bottomEnd.
        float scale = (topEnd - bottomEnd) / (maxValue - minValue);

        if (float.IsInfinity(scale) || float.IsNaN(scale))
        {
            scale = 0;
        }

        // Starting from the first point itself makes the first segment zero-length, so it shows
        // only its dot and label.
        Vector2 previousPos = new Vector2(xPos, scale * (currentValueList[0] - minValue) + bottomEnd);
        for (int i = 0; i < activeViewCount; i++)
        {
            columnNameList[i].text = Utilities.ConvertJavaDateToReadableDate(dateList[i], 0);
            columnNameList[i].color = statisticsItemDetails.isTextWhite ? Color.white : Color.black;
            ViewUtils.SetXPos(columnNameList[i].transform, xPos);
            Vector2 currentPos = new Vector2(xPos, scale * (currentValueList[i] - minValue) + bottomEnd);
            lineList[i].SetData("" + currentValueList[i], previousPos, currentPos, statisticsItemDetails.color);
            xPos += columnNameWidth + xGap;
            previousPos = currentPos;
            
        }

        // Runs only when there are more dates than pooled items. It continues from the xPos and
        // previousPos left by the first loop, so the new segments join the pooled ones.
        for (int i = columnCount; i < varCount; i++)
        {
            Vector2 currentPos = new Vector2(xPos, scale * (currentValueList[i] - minValue) + bottomEnd);

            Text columnNameToAdd = Instantiate(columnName);
            // The copies are reparented with worldPositionStays false, so their local layout
            // matches the template's siblings.
            columnNameToAdd.transform.SetParent(columnName.transform.parent, false);
            columnNameToAdd.text = Utilities.ConvertJavaDateToReadableDate(dateList[i], 0);
            columnNameToAdd.color = statisticsItemDetails.isTextWhite ? Color.white : Color.black;

            Line lineToAdd = Instantiate(line);
            lineToAdd.transform.SetParent(line.transform.parent, false);
            lineToAdd.SetData("" + currentValueList[i], previousPos, currentPos, statisticsItemDetails.color);

            ViewUtils.SetXPos(columnNameToAdd.transform, xPos);
            xPos += columnNameWidth + xGap;
            previousPos = currentPos;

            columnNameList.Add(columnNameToAdd);
            lineList.Add(lineToAdd);
        }

        gameObject.SetActive(true);
       
    }

    /// <summary>
    /// Lines are hidden, but labels are only emptied; an unused label stays active with no text.
    /// </summary>
    private void clearAll()
    {
        int lineCount = lineList.Count;
        for (int i = 0; i < lineCount; i++)
        {
            lineList[i].gameObject.SetActive(false);
        }

        int columnCount = columnNameList.Count;
        for (int i = 0; i < columnCount; i++)
        {
            columnNameList[i].text = "";
        }
    }
}
