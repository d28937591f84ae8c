/*
 * A popup for picking a date, a time, or both through two three-column scroller prefabs: one holds
 * day, month and year, and the other holds hour, minute and AM/PM. Awake fills the option lists.
 * Callers then choose the layout with SetSelectionType, may switch hours to 24-hour form with
 * Set24HourFormat, and load ranges and the first selection with SetDateData or SelectDateTime.
 * Set24HourFormat must come before SelectDateTime, because the hour list and the hour format both
 * depend on the scroller count. The getters read the scrollers back as strings or as a DateTime,
 * and the okay button checks the day against the month and leap year before it invokes the stored
 * callback.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using CommonLib;

public class DateSelectionPanel : BasePopup
{
    [SerializeField]
    private ThreeRangeSelectionPrefab dateSelectionPrefab;

    [SerializeField]
    private ThreeRangeSelectionPrefab timeSelectionPrefab;

    [SerializeField]
    private Text panelHeader;

    [SerializeField]
    private Text buttonText;

    [SerializeField]
    private Transform okayButtonTransform;

    [SerializeField]
    private Transform selectNowTransform;

    [SerializeField]
    private Text selectNowButtonText;

    /// <summary>
    /// Option strings fed to the scrollers. All are filled in Awake, and the year and hour lists
    /// are rebuilt by SetYearRange and Set24HourFormat.
    /// </summary>
    private List<string> yearList = new List<string>();
    private List<string> dayList = new List<string>();
    private List<string> hourList = new List<string>();
    private List<string> minuteList = new List<string>();
    private List<string> timePeriodList = new List<string>();

    /// <summary>
    /// Set by SetMiscellaneousData. When either one is null, its button just hides the popup.
    /// </summary>
    private CommonUtils.GenericCallback okayClickCallback;
    private CommonUtils.GenericCallback selectNowCallback;

    protected override void Awake()
    {
        base.Awake();

        int startDay = 1;
        int endDay = 31;

        int startHour = 1;
        int endHour = 12;

        int startMinute = 0;
        int endMinute = 59;

        // Years run from 1900 through the current year inclusive. Callers can replace this with
        // SetYearRange before they load data.
        SetYearRange(1900, System.DateTime.Now.Year);

        // Day and hour labels are zero-padded to two digits, so 7 becomes "07", which matches the
        // "dd" and "hh" strings that SelectDateTime selects.
        for (int i = startDay; i <= endDay; i++)
            dayList.Add((i < 10 ? "0" : "") + i);

        for (int i = startHour; i <= endHour; i++)
            hourList.Add((i < 10 ? "0" : "") + i);

        // Minutes go in steps of five from 0 to 55, which makes twelve entries; the loop stops
        // before 59, so 60 is never added.
        for (int i = startMinute; i < endMinute; i = i + 5)
            minuteList.Add((i < 10 ? "0" : "") + i);

        timePeriodList.Add("AM");
        timePeriodList.Add("PM");
    }

    public string GetDay
    {
        get
        {
            return dateSelectionPrefab.FirstValue;
        }
    }

    public string GetMonth
    {
        get
        {
            return dateSelectionPrefab.SecondValue;
        }
    }

    public string GetYear
    {
        get
        {
            return dateSelectionPrefab.ThirdValue;
        }
    }

    public string GetHours
    {
        get
        {
            return timeSelectionPrefab.FirstValue;
        }
    }

    /// <summary>
    /// Converts a 12-hour pick to 24-hour text: "03" with PM becomes "15", "12" with AM becomes
    /// "00", and "12" with PM or any other AM hour stays as shown. The PM shift only runs with more
    /// than two scrollers, so hours picked in 24-hour mode pass through unchanged.
    /// </summary>
    public string Get24Hours
    {
        get
        {
            string ret = GetHours;
            string timePeriod = GetTimePeriod;

            if(timeSelectionPrefab.ScrollerCount > 2 && !ret.Equals("12") && timePeriod.Equals("PM"))
                ret = (int.Parse(ret) + 12) + "";
            else if (ret.Equals("12") && timePeriod.Equals("AM"))
                ret = "00";
            
            return ret;
        }
    }

    public string GetMinutes
    {
        get
        {
            return timeSelectionPrefab.SecondValue;
        }
    }

    public string GetTimePeriod
    {
        get
        {
            return timeSelectionPrefab.ThirdValue;
        }
    }

    /// <summary>
    /// Builds a timestamp in the form year-month-day hour:minute:00.0 with 24-hour hours. When the
    /// date scroller is hidden, the date part stays "0000-00-00". The month number is the name's
    /// position in MONTH_LIST plus one, zero-padded, so the third entry gives "03".
    /// </summary>
    public string GetSelectedInString
    {
        get
        {
            string day = "00";
            string month = "00";
            string year = "0000";

            if (dateSelectionPrefab.gameObject.activeSelf)
            {
                int monthCount = ValueConstants.MONTH_LIST.IndexOf(GetMonth) + 1;
                day = GetDay;
                month = ((monthCount < 10 ? "0" : "") + monthCount);
                year = GetYear;
            }

            string hour = Get24Hours;
            string minute = GetMinutes;

            if(day.Length > 0)
                return year + "-" + month + "-" + day + " " + hour + ":" + minute + ":00.0";
            return "";
        }
    }

    /// <summary>
    /// Parses the same picks into a DateTime. Without the date scroller, the result is the default
    /// DateTime, midnight on the first day of year 1, plus the chosen hours and minutes. An
    /// impossible day, such as 31 with April, makes the constructor throw; evaluateDate rejects
    /// such combinations.
    /// </summary>
    public System.DateTime GetSelectedInDateTime
    {
        get
        {
            int hour = int.Parse(Get24Hours);
            int minute = int.Parse(GetMinutes);

            if (dateSelectionPrefab.gameObject.activeSelf)
            {
                int day = int.Parse(GetDay);
                int monthCount = ValueConstants.MONTH_LIST.IndexOf(GetMonth) + 1;
                int year = int.Parse(GetYear);

                return new System.DateTime(year, monthCount, day, hour, minute, 0);
            }
            else
            {
                System.DateTime time = new System.DateTime();
                time = time.AddHours(hour);
                time = time.AddMinutes(minute);

                return time;
            }
        }
    }

    /// <summary>
    /// Shows only the scrollers the type needs and resizes the popup to 700 tall for date and time,
    /// or 440 otherwise. When both scrollers show, the time scroller moves to y -244 below the date
    /// scroller; when it shows alone, it moves to y 16. With OnlyDate it is hidden and left in
    /// place.
    /// </summary>
    public void SetSelectionType(SelectionType type)
    {
        dateSelectionPrefab.gameObject.SetActive(type != SelectionType.OnlyTime);
        timeSelectionPrefab.gameObject.SetActive(type != SelectionType.OnlyDate);

        this.popupSize = new Vector2(popupSize.x, type == SelectionType.DateAndTime ? 700 : 440); 

        if(type == SelectionType.DateAndTime)
            ViewUtils.SetYPos(timeSelectionPrefab.transform, -244);
        else if(type == SelectionType.OnlyTime)
            ViewUtils.SetYPos(timeSelectionPrefab.transform, 016);
    }

    /// <summary>
    /// Replaces the year options with every year from startYear to endYear inclusive; a start after
    /// the end leaves the list empty. The change takes effect at the next SetDateData or
    /// SelectDateTime.
    /// </summary>
    public void SetYearRange(int startYear, int endYear)
    {
        yearList.Clear();

        for (int i = startYear; i <= endYear; i++)
            yearList.Add(i.ToString());
    }

    /// <summary>
    /// Switches the hour options to "00" through "23" and drops the scroller count to two. This
    /// turns off the PM shift in Get24Hours and makes SelectDateTime format hours with "HH".
    /// </summary>
    public void Set24HourFormat()
    {
        hourList.Clear();

        int startHour = 00;
        int endHour = 24;
        for (int i = startHour; i < endHour; i++)
            hourList.Add((i < 10 ? "0" : "") + i);

        timeSelectionPrefab.SetScrollerCount(2);
    }

    /// <summary>
    /// Loads only the date scroller; the time scroller keeps whatever range it had.
    /// </summary>
    public void SetDateData(string selectedDay, string selectedMonth, string selectedYear)
    {
        dateSelectionPrefab.SetRange(dayList, ValueConstants.MONTH_LIST, yearList);
        dateSelectionPrefab.SetSelection(selectedDay, selectedMonth, selectedYear);
    }

    public void SelectDateTime(string dateTime)
    {
        SelectDateTime(Utilities.ConvertJavaDateToDateTime(dateTime));
    }

    /// <summary>
    /// Splits the DateTime into the strings the scrollers list. The month uses the "MMM"
    /// abbreviation, so it is found only if it matches an entry in MONTH_LIST. Minutes are rounded
    /// up to the next five-minute option by getSelectedMin.
    /// </summary>
    public void SelectDateTime(System.DateTime dateTime)
    {
        string day = dateTime.ToString("dd");
        string month = dateTime.ToString("MMM");
        string year = $"{dateTime.Year}";
        string hour = dateTime.ToString(timeSelectionPrefab.ScrollerCount > 2 ? "hh" : "HH");
        string min = getSelectedMin(dateTime.ToString("mm"));
        string timePeriod = dateTime.ToString("tt");

        dateSelectionPrefab.SetRange(dayList, ValueConstants.MONTH_LIST, yearList);
        dateSelectionPrefab.SetSelection(day, month, year);

        timeSelectionPrefab.SetRange(hourList, minuteList, timePeriodList);
        timeSelectionPrefab.SetSelection(hour, min, timePeriod);
    }

    /// <summary>
    /// Returns the first option at or above the given minute, so "07" gives "10" and "05" stays
    /// "05". Minutes above 55 match no option and come back unchanged.
    /// </summary>
    string getSelectedMin(string min)
    {
        int minInt = int.Parse(min);

        foreach(string s in minuteList)
        {
            if (int.Parse(s) >= minInt)
                return s;
        }

        return min;
    }

    /// <summary>
    /// With select-now text, both buttons show side by side at x 125 and x -125. With an empty
    /// string, the select-now button is hidden and the okay button is centred.
    /// </summary>
    public void SetMiscellaneousData(string headerText, string buttonText, CommonUtils.GenericCallback okayClickCallback, string selectNowText = "", CommonUtils.GenericCallback selectNowCallback = null)
    {
        panelHeader.text = headerText;
        this.buttonText.text = buttonText;
        this.okayClickCallback = okayClickCallback;

        selectNowButtonText.text = selectNowText;
        this.selectNowCallback = selectNowCallback;

        if (selectNowText.Length > 0)
        {
            selectNowTransform.gameObject.SetActive(true);
            ViewUtils.SetXPos(selectNowTransform, 125f);
            ViewUtils.SetXPos(okayButtonTransform, -125f);
        }
        else
        {
            selectNowTransform.gameObject.SetActive(false);
            ViewUtils.SetXPos(okayButtonTransform, 0f);
        }
    }

    /// <summary>
    /// Validation runs only when the date scroller is shown. A non-empty message opens an error
    /// popup on Layer2, and the callback is not called.
    /// </summary>
    public void OnOkayClick()
    {
        AudioObject.Instance.PlayButtonClick();

        string ret = dateSelectionPrefab.gameObject.activeSelf ? evaluateDate() : "";

        if (ret.Length > 0)
        {
            InformationPopup info = PrefabHandler.Instance.getSingleTonPrefabs<InformationPopup>(PopupLayer.Instance.Layer2, true);
            info.SetMessage("Error", ret, "Okay");
            info.showPopup();
        }
        else
        {
            if (okayClickCallback != null)
                okayClickCallback();
            else
                hidePopup();
        }
    }

    public void OnSelectNowClick()
    {
        AudioObject.Instance.PlayButtonClick();

        if (selectNowCallback != null)
            selectNowCallback();
        else
            hidePopup();
    }

    /// <summary>
    /// Returns an error message for an impossible day, or an empty string otherwise. Day 31 fails
    /// for months 2, 4, 6, 9 and 11. In February, day 30 or later fails, and day 29 fails unless
    /// the year is a leap year: 2000 passes as a multiple of 400, 1900 fails as a multiple of 100,
    /// and 1996 passes as a multiple of 4.
    /// </summary>
    private string evaluateDate()
    {
        string ret = "";

        int day = int.Parse(GetDay);
        // A month name that is not in MONTH_LIST makes IndexOf return -1, giving month 0, which
        // none of the checks reject.
        int month = ValueConstants.MONTH_LIST.IndexOf(GetMonth) + 1;
        int year = int.Parse(GetYear);

        if(day > 30)
        {
            switch(month)
            {
                case 02:
                case 04:
                case 06:
                case 09:
                case 11:
                    ret = "Please enter a valid Date";                    
                    break;
            }
        }

        if (day > 29 && month == 2)
            ret = "Please enter a valid Date";
        else if (day > 28 && month == 2 && year % 400 != 0)
        {
            if (year % 100 == 0 || year % 4 != 0)
                ret = "Please enter a valid Date";
        }

        return ret;
    }

    public enum SelectionType
    {
        OnlyDate,
        OnlyTime,
        DateAndTime
    }
}
