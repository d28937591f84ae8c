/*
 * Shows a player's homework statistics as charts. Choosing a player or a day range sends a
 * HomeworkStatisticsRequest. SetData stores the returned ranges and draws them, and the three
 * graph buttons switch which chart is shown. Each graph type gets its own panel, created on first
 * use next to the serialized one, and only the current type's panel stays active.
 */
using System.Collections.Generic;
using Messages;
using UnityEngine;

/// <summary>
/// Charts of a player's homework progress (time spent, rating progress, play count) over a range of days.
/// </summary>
public class ProgressViewPopup : BasePopup
{
    /// <summary>
    /// Serialized panel that serves as the TimeTaken panel; its parent also receives the panels
    /// created for the other types.
    /// </summary>
    [SerializeField] private ChartsScrollPanel chartsScrollPanel = null;

    // a panel per graph type: a panel keeps the charts of the type it was first given
    private Dictionary<ChartsScrollPanel.GraphType, ChartsScrollPanel> chartsPanels = new Dictionary<ChartsScrollPanel.GraphType, ChartsScrollPanel>();
    private ChartsScrollPanel.GraphType currentGraphType = ChartsScrollPanel.GraphType.TimeTaken;
    private long selectedPlayerID;
    private int selectedDayRange;
    private List<HomeworkDataRange> dataList;

    /// <summary>
    /// Requests the progress of the player over the first range of days.
    /// </summary>
    public void SelectedPlayer(long selectedPlayerID)
    {
        this.selectedPlayerID = selectedPlayerID;
        // A new player always starts at range index 0, the first entry of
        // homeworkStatisticsDayRange.
        selectedDayRange = 0;
        sendStatisticsRequest();
    }

    /// <summary>
    /// Replaces the stored ranges and redraws the current graph type.
    /// </summary>
    public void SetData(List<HomeworkDataRange> dataList, int daysDiffType)
    {
        this.dataList = dataList;
        showChart();
    }

    #region Button Clicks

    public void OnTimeSpentClick()
    {
        AudioObject.Instance.PlayButtonClick();
        selectGraph(ChartsScrollPanel.GraphType.TimeTaken);
    }

    public void OnRatingProgressClick()
    {
        AudioObject.Instance.PlayButtonClick();
        selectGraph(ChartsScrollPanel.GraphType.RatingProgress);
    }

    public void OnPlayCountClick()
    {
        AudioObject.Instance.PlayButtonClick();
        selectGraph(ChartsScrollPanel.GraphType.PlayCount);
    }

    /// <summary>
    /// Raised when a range of days is selected (index in ABFeatures.homeworkStatisticsDayRange).
    /// </summary>
    public void OnDayRangeSelect(int dayRangeIndex)
    {
        AudioObject.Instance.PlayButtonClick();
        selectedDayRange = dayRangeIndex;
        sendStatisticsRequest();
    }

    #endregion

    public void OnAddProgressClick()
    {
        AudioObject.Instance.PlayButtonClick();
        BaseController.Instance.OnAddProgressPopup();
    }

    private void selectGraph(ChartsScrollPanel.GraphType graphType)
    {
        currentGraphType = graphType;
        showChart();
    }

    private void showChart()
    {
        // While there is no data, nothing is redrawn and the panels keep their last state.
        if (dataList == null || dataList.Count == 0)
        {
            return;
        }
        // Maps each enabled homework item's type, as a string, to its details; when a type
        // repeats, the first enabled item is kept.
        Dictionary<string, HomeworkStatisticsItemDetails> itemDetails = new Dictionary<string, HomeworkStatisticsItemDetails>();
        foreach (HomeworkStatisticsItemDetails item in GlobalData.Instance.GetStoredSocketMessage<ABFeatures>().homeworkItemList)
        {
            if (item.isEnabled && !itemDetails.ContainsKey("" + item.type))
            {
                itemDetails.Add("" + item.type, item);
            }
        }
        // On the first draw, the serialized panel is registered under TimeTaken so no duplicate
        // panel is created for that type.
        if (chartsPanels.Count == 0)
        {
            chartsPanels.Add(ChartsScrollPanel.GraphType.TimeTaken, chartsScrollPanel);
        }
        if (!chartsPanels.ContainsKey(currentGraphType))
        {
            chartsPanels.Add(currentGraphType, PrefabHandler.Instance.getNewPrefab<ChartsScrollPanel>(chartsScrollPanel.transform.parent, true));
        }
        foreach (KeyValuePair<ChartsScrollPanel.GraphType, ChartsScrollPanel> panel in chartsPanels)
        {
            panel.Value.gameObject.SetActive(panel.Key == currentGraphType);
        }
        chartsPanels[currentGraphType].CurrentGraphType = currentGraphType;
        chartsPanels[currentGraphType].SetChart(dataList, itemDetails, null);
    }

    private void sendStatisticsRequest()
    {
        List<int> dayRange = GlobalData.Instance.GetStoredSocketMessage<ABFeatures>().homeworkStatisticsDayRange;

        HomeworkStatisticsRequest request = new HomeworkStatisticsRequest();
        request.selectedPlayerId = selectedPlayerID;
        request.academyId = GlobalData.Instance.CurrentInstitutionID;
        request.dayStart = 0;
        // Days run from 0 to the selected range's value; a missing list or an index past its end
        // falls back to 7. For example, index 2 of [7, 30] gives 7.
        request.dayEnd = dayRange != null && dayRange.Count > selectedDayRange ? dayRange[selectedDayRange] : 7;
        MessageHandler.Instance.SendMessage(request);
    }
}
