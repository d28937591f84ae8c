/*
 * Drives a popup for viewing and editing one day's homework progress, split into "other" (offline)
 * rows and Chess Era (app) rows on two sliding panels. Awake shows today's date and sends a
 * request for that date. SetData then fills the rows from the response, cloning row templates as
 * needed. The date label is the single source for the selected date: it is written only by
 * setDateText and parsed back by OnDateClicked and getDateInServerFormat. On update, the rows are
 * read back as HomeworkStatisticsItem objects, validated, compared with the stored response, and
 * sent back.
 */
using System;
using System.Collections.Generic;
using CommonLib;
using Messages;
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// The two template views from the inspector seed the row lists. Clones made in
/// SettingDataCoroutine are appended and reused on later SetData calls.
/// </summary>
public class AddProgressPopup : BasePopup
{
    [SerializeField] private Text dateText = null;

    [SerializeField] private HomeworkItemView otherHomeworkItemView = null;
    [SerializeField] private HomeworkItemView chessEraHomeworkItemView = null;

    [SerializeField] private Button otherHomeworkButton = null;
    [SerializeField] private Button chessEraHomeworkButton = null;

    [SerializeField] private Image otherHomeworkSelectedImage = null;
    [SerializeField] private Image chessEraHomeworkSelectedImage = null;

    [SerializeField] private List<Transform> panelList = null;

    /// <summary>
    /// True only while Awake selects the first tab, so that selectButton plays no click sound and
    /// passes false to SlidePanels.
    /// </summary>
    private bool isPreselecting;

    /// <summary>
    /// Joins day, month name and year in the label. Both parsers split on this same constant, so
    /// the label format and the parsers stay in step.
    /// </summary>
    private const string DATE_DIVIDER = " - ";

    private List<HomeworkItemView> otherHomeworkItemViewList = new List<HomeworkItemView>();
    private List<HomeworkItemView> chessEraHomeworkItemViewList = new List<HomeworkItemView>();

    /// <summary>
    /// Last response passed to SetData. It stays null until then, which makes OnUpdateMyDataClick
    /// do nothing and lets hidePopup always destroy.
    /// </summary>
    private MyHomeworkDetailsResponse myHomeworkDetails;


    protected override void Awake()
    {
        // The "dd" format gives a zero-padded day. The month is shown by name, taken from
        // MONTH_LIST at index Month - 1.
        base.Awake();
        setDateText(DateTime.Now.ToString("dd"), ValueConstants.MONTH_LIST[DateTime.Now.Month - 1], DateTime.Now.Year.ToString());
        
        otherHomeworkItemViewList.Add(otherHomeworkItemView);
        chessEraHomeworkItemViewList.Add(chessEraHomeworkItemView);

        // The templates start hidden, so a row appears only once SetData fills it.
        ClearAll();
        requestDataForTheSelectedDate();
        isPreselecting = true;
        SelectedOtherHomework();
        isPreselecting = false;
    }

    public void SetData(MyHomeworkDetailsResponse myHomeworkDetails)
    {
        ClearAll();

        this.myHomeworkDetails = myHomeworkDetails;

        // Takes the text before the first space and splits it on '-', so index 0 is the year, 1
        // the month number and 2 the day.
        string[] dateArray = myHomeworkDetails.date.Split(' ')[0].Split('-');
        setDateText(dateArray[2], ValueConstants.MONTH_LIST[int.Parse(dateArray[1]) - 1], dateArray[0]);

        // The two coroutines run side by side, one per list. Views left over from a previous day
        // stay hidden because ClearAll ran first.
        StartCoroutine(SettingDataCoroutine(myHomeworkDetails.offlineItemList, otherHomeworkItemViewList,
            otherHomeworkItemView, myHomeworkDetails.dateDiff));
        StartCoroutine(SettingDataCoroutine(myHomeworkDetails.appItemList, chessEraHomeworkItemViewList, chessEraHomeworkItemView,
            myHomeworkDetails.dateDiff));
    }

    private IEnumerator<object> SettingDataCoroutine(List<HomeworkStatisticsItem> statisticsList,
        List<HomeworkItemView> homeworkItemViewList, HomeworkItemView currentItemView, int dateDiff)
    {
        // Reuses existing views for the first min items, then clones the template for the rest.
        // With 3 views and 5 items, 3 are refilled and 2 are cloned. With 5 views and 2 items, the
        // last 3 stay inactive and are ignored by getUpdatedDetails.
        int totalHomeworkViews = homeworkItemViewList.Count;
        int totalStatisticsData = statisticsList.Count;
        int min = totalHomeworkViews < totalStatisticsData ? totalHomeworkViews : totalStatisticsData;
        for (int i = 0; i < min; ++i)
        {
            // Fills one row per frame instead of all in a single frame.
            yield return null;
            homeworkItemViewList[i].SetData(statisticsList[i], dateDiff);
        }

        for (int i = totalHomeworkViews; i < totalStatisticsData; ++i)
        {
            yield return null;
            HomeworkItemView homeworkItemView = Instantiate(currentItemView);
            // Passing false keeps the clone's local layout values when it is placed under the
            // template's parent.
            homeworkItemView.transform.SetParent(currentItemView.transform.parent, false);
            homeworkItemView.SetData(statisticsList[i], dateDiff);
            homeworkItemViewList.Add(homeworkItemView);
        }
    }

    public void OnDateClicked()
    {
        AudioObject.Instance.PlayButtonClick();
        DateSelectionPanel datePanel =
            PrefabHandler.Instance.getNewPrefab<DateSelectionPanel>(PopupLayer.Instance.Layer2, true);
        // The label's current date pre-fills the date picker.
        string[] dateArray = dateText.text.Split(new[] {DATE_DIVIDER}, StringSplitOptions.RemoveEmptyEntries);
        string dayString = dateArray[0];
        string monthString = dateArray[1];
        string yearString = dateArray[2];
        datePanel.SetSelectionType(DateSelectionPanel.SelectionType.OnlyDate);
        datePanel.SetMiscellaneousData("Select Work Date", "Get Data", () =>
        {
            string message = validateDate(datePanel.GetDay, datePanel.GetMonth, datePanel.GetYear);
            // An empty message means the date is not in the future. On error, the picker stays
            // open behind the information popup.
            if (message.Length == 0)
            {
                setDateText(datePanel.GetDay, datePanel.GetMonth, datePanel.GetYear);
                datePanel.hidePopup();
                requestDataForTheSelectedDate();
            }
            else
            {
                InformationPopup informationPopup =
                    PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup>(PopupLayer.Instance.Layer2, true);
                informationPopup.SetMessage("Error", message, "Okay");
                informationPopup.showPopup();
            }
        });
        datePanel.SetDateData(dayString, monthString, yearString);
        datePanel.showPopup();
    }

    private void requestDataForTheSelectedDate()
    {
        GetMyHomeworkDetails getMyHomeworkDetails = new GetMyHomeworkDetails();
        getMyHomeworkDetails.date = getDateInServerFormat();
        MessageHandler.Instance.SendMessage(getMyHomeworkDetails);
    }

    private string validateDate(string dayString, string monthString, string yearString)
    {
        // An empty string signals a valid date to the caller.
        const string MESSAGE = "";
        int year = int.Parse(yearString);
        // An unknown month name gives IndexOf -1, so month becomes 0 and never counts as future.
        int month = ValueConstants.MONTH_LIST.IndexOf(monthString) + 1;
        int day = int.Parse(dayString);
        DateTime today = DateTime.Now;
        // Compares year, then month, then day. Any earlier year passes whatever its month and day.
        if (year > today.Year) return "You cannot select a future date";
        if (year == today.Year)
        {
            if (month > today.Month)
                return "You cannot select a future date";
            if (month == today.Month)
            {
                if (day > today.Day)
                    return "You cannot select a future date";
            }
        }

        return MESSAGE;
    }

    private string getDateInServerFormat()
    {
        string[] dateArray = dateText.text.Split(new[] {DATE_DIVIDER}, StringSplitOptions.RemoveEmptyEntries);
        int month = ValueConstants.MONTH_LIST.IndexOf(dateArray[1]) + 1;
        string day = dateArray[0];
        // Pads the month to two digits, so index 2 gives "03" and index 10 gives "11". The day is
        // passed through exactly as it appears in the label.
        string monthString = (month < 10 ? "0" : "") + month;
        string yearString = dateArray[2];
        return yearString + "-" + monthString + "-" + day + " 00:00:00.0";
    }

    private void setDateText(string day, string month, string year)
    {
        dateText.text = day + DATE_DIVIDER + month + DATE_DIVIDER + year;
    }

    private void ClearAll()
    {
        // Only hides the views and never destroys them, so SettingDataCoroutine can reuse them.
        int totalChessEraHomework = chessEraHomeworkItemViewList.Count;
        for (int i = 0; i < totalChessEraHomework; i++)
        {
            chessEraHomeworkItemViewList[i].gameObject.SetActive(false);
        }

        int totalOtherHomework = otherHomeworkItemViewList.Count;
        for (int i = 0; i < totalOtherHomework; i++)
        {
            otherHomeworkItemViewList[i].gameObject.SetActive(false);
        }
    }

    public void OnUpdateMyDataClick()
    {
        AudioObject.Instance.PlayButtonClick();

        // hwDaysToAdd is the age in days at which a date becomes read-only.
        // HomeworkItemView.SetData uses the same threshold to disable every field.
        int dateLimit = GlobalData.Instance.GetStoredSocketMessage<ABFeatures>().hwDaysToAdd;

        if (myHomeworkDetails == null) return;

        if (myHomeworkDetails.dateDiff >= dateLimit)
        {
            InformationPopup informationPopup =
                PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup>(PopupLayer.Instance.Layer2, true);
            informationPopup.SetMessage("Error",
                "You cannot update any data which is older than " + dateLimit + "days.",
                "Okay");
            informationPopup.showPopup();
            return;
        }
        
        List<HomeworkStatisticsItem> otherStatistics = getUpdatedDetails(otherHomeworkItemViewList);
        long totalOtherTimeSpent = 0;
        int totalOtherData = otherStatistics.Count;
        for (int i = 0; i < totalOtherData; i++)
        {
            totalOtherTimeSpent += otherStatistics[i].timeSpent;
        }

        // 86400000 ms is 24 hours. Only the offline rows are summed, since their time comes from
        // user input.
        if (totalOtherTimeSpent > 86400000L)
        {
            InformationPopup informationPopup =
                PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup>(PopupLayer.Instance.Layer2, true);
            informationPopup.SetMessage("Error",
                "Working for more than 24hrs a day is humanly not possible.\nPlease enter the time spent properly.",
                "Okay");
            informationPopup.showPopup();
            return;
        }

        // Sends nothing unless at least one list differs from the stored response.
        if (!hasChanges(chessEraHomeworkItemViewList, myHomeworkDetails.appItemList) &&
            !hasChanges(otherHomeworkItemViewList, myHomeworkDetails.offlineItemList))
        {
            InformationPopup informationPopup =
                PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup>(PopupLayer.Instance.Layer2, true);
            informationPopup.SetMessage("Error", "There are no changes to update.", "Okay");
            informationPopup.showPopup();
            return;
        }

        List<HomeworkStatisticsItem> chessEraStatistics = getUpdatedDetails(chessEraHomeworkItemViewList);
        UpdateMyHomeworkData updateMyHomeworkData = new UpdateMyHomeworkData();
        updateMyHomeworkData.appItemList = chessEraStatistics;
        updateMyHomeworkData.offlineItemList = otherStatistics;
        // The date comes from the label, not from myHomeworkDetails.
        updateMyHomeworkData.date = getDateInServerFormat();
        MessageHandler.Instance.SendMessage(updateMyHomeworkData);
    }

    public override void hidePopup()
    {
        base.hidePopup();
        // The popup is destroyed only when there is no response or no unsaved edit. Otherwise the
        // object is kept after base.hidePopup.
        if (myHomeworkDetails == null ||
            (!hasChanges(chessEraHomeworkItemViewList, myHomeworkDetails.appItemList) &&
             !hasChanges(otherHomeworkItemViewList, myHomeworkDetails.offlineItemList)))
        {
            Destroy(gameObject);
        }
    }

    private bool hasChanges(List<HomeworkItemView> homeworkItemViews, List<HomeworkStatisticsItem> serverDataList)
    {
        // Each active row is matched against the first server item with the same type. Remarks,
        // time, count and rating are compared, and any difference returns true. A row whose type
        // is not in serverDataList, or a server item without a row, never counts as a change.
        List<HomeworkStatisticsItem> updatedDataList = getUpdatedDetails(homeworkItemViews);
        int totalCurrentItems = updatedDataList.Count;
        int totalData = serverDataList.Count;
        for (int i = 0; i < totalCurrentItems; i++)
        {
            for (int j = 0; j < totalData; j++)
            {
                if (updatedDataList[i].type == serverDataList[j].type)
                {
                    if (!updatedDataList[i].remarks.Equals(serverDataList[j].remarks))
                    {
                        return true;
                    }

                    if (updatedDataList[i].timeSpent != serverDataList[j].timeSpent)
                    {
                        return true;
                    }

                    if (updatedDataList[i].count != serverDataList[j].count)
                    {
                        return true;
                    }

                    if (updatedDataList[i].rating != serverDataList[j].rating)
                    {
                        return true;
                    }

                    break;
                }
            }
        }

        return false;
    }

    private List<HomeworkStatisticsItem> getUpdatedDetails(List<HomeworkItemView> homeworkItemViews)
    {
        List<HomeworkStatisticsItem> homeworkStatisticsItems = new List<HomeworkStatisticsItem>();
        int total = homeworkItemViews.Count;
        for (int i = 0; i < total; i++)
        {
            // Inactive views, which are hidden templates or leftovers beyond the current data, are
            // excluded. This keeps stale rows out of comparisons and updates.
            if (homeworkItemViews[i].gameObject.activeSelf)
            {
                // StatisticsItem builds a new object from the current UI text each time it is
                // read.
                homeworkStatisticsItems.Add(homeworkItemViews[i].StatisticsItem);
            }
        }

        return homeworkStatisticsItems;
    }

    public void ShowMyProgressClick()
    {
        AudioObject.Instance.PlayButtonClick();
        BaseController.Instance.OnShowProgressPopup(PlayerInfo.Instance.playerId);
    }

    /// <summary>
    /// panelList[0] is the panel for the other-homework tab, and panelList[1] is the one for the
    /// Chess Era tab.
    /// </summary>
    public void SelectedOtherHomework() =>
        selectButton(otherHomeworkSelectedImage, panelList[0], otherHomeworkButton);

    public void SelectedChessEraHomework() =>
        selectButton(chessEraHomeworkSelectedImage, panelList[1], chessEraHomeworkButton);

    private void selectButton(Image selectedImage, Transform currentPanel, Button selectedButton)
    {
        // Clicking the already-selected tab does nothing.
        if (!selectedImage.gameObject.activeSelf)
        {
            clearAllSelection();
            if (!isPreselecting)
            {
                AudioObject.Instance.PlayButtonClick();
            }

            ViewUtils.SlidePanels(panelList, currentPanel, !isPreselecting);
            selectedImage.gameObject.SetActive(true);
            // Moving the button to the last sibling makes Unity UI draw it above its siblings.
            selectedButton.transform.SetAsLastSibling();
        }
    }

    private void clearAllSelection()
    {
        otherHomeworkSelectedImage.gameObject.SetActive(false);
        chessEraHomeworkSelectedImage.gameObject.SetActive(false);
    }
}
