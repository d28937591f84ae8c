/*
 * Shows one homework row: its label, remarks, time spent, rating and play count for a single
 * homework type. SetData picks the label and visible fields from the type and spaces them evenly.
 * It then sets which fields are editable from how many days old the data is. StatisticsItem reads
 * the edited UI text back into a new HomeworkStatisticsItem, turning the "Xh Ym" time text into
 * milliseconds.
 */
using System;
using System.Collections.Generic;
using CommonLib;
using Messages;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class HomeworkItemView : MonoBehaviour
{
    /// <summary>
    /// When true, time, rating and count are never editable; only the remarks can be.
    /// </summary>
    [SerializeField] private bool isChessEraItem = false;

    [SerializeField] private RectTransform mySize = null;

    [SerializeField] private Text itemName = null;
    [SerializeField] private InputField description = null;

    /// <summary>
    /// Its active state marks the time as editable, and OnOfflineTimeSpentClick checks it before
    /// opening the picker.
    /// </summary>
    [SerializeField] private Image timeSpentBG = null;
    [SerializeField] private Text timeSpent = null;
    [SerializeField] private InputField ratingProgress = null;
    [SerializeField] private InputField playCount = null;

    [SerializeField] private RectTransform timeSpentHolder = null;
    [SerializeField] private RectTransform ratingProgressHolder = null;
    [SerializeField] private RectTransform playCountHolder = null;

    private EventSystem eventSystem;

    private int itemType;
    private HomeworkStatisticsItemDetails currentItemInfo;

    private void Start()
    {
        eventSystem = FindObjectOfType<EventSystem>();
    }

    public void SetData(HomeworkStatisticsItem statistics, int dateDiff)
    {
        setHomeworkItemView(statistics.type);
        description.text = statistics.remarks;
        // Zero time gets a fixed "00h 00m" label, which getTimeSpent parses back to 0.
        if (statistics.timeSpent == 0)
        {
            timeSpent.text = "00h 00m";
        }
        else
        {
            timeSpent.text = Utilities.GetTimeDisplayInHoursAndMins(statistics.timeSpent);
        }

        ratingProgress.text = "" + statistics.rating;
        playCount.text = "" + statistics.count;

        ABFeatures features = GlobalData.Instance.GetStoredSocketMessage<ABFeatures>();
        // The data is split into three age bands. At or beyond hwDaysToAdd, nothing is editable.
        // From hwDaysToEdit up to that limit, only empty fields can be filled. Below hwDaysToEdit,
        // all allowed fields are editable. For example, with hwDaysToEdit 2, hwDaysToAdd 7 and
        // dateDiff 3, only blank fields open.
        if (features.hwDaysToAdd <= dateDiff)
        {
            disableAllFields();
        }
        else if (features.hwDaysToEdit <= dateDiff)
        {
            timeSpentBG.gameObject.SetActive(statistics.timeSpent == 0 && !isChessEraItem);
            enableInputField(description, (statistics.remarks.Length == 0));
            enableInputField(ratingProgress, (statistics.rating == 0 && !isChessEraItem));
            enableInputField(playCount, (statistics.count == 0 && !isChessEraItem));
        }
        else
        {
            timeSpentBG.gameObject.SetActive(!isChessEraItem);
            enableInputField(description, true);
            enableInputField(ratingProgress, !isChessEraItem);
            enableInputField(playCount, !isChessEraItem);
        }

        // Activating the row makes AddProgressPopup.getUpdatedDetails include it.
        gameObject.SetActive(true);
    }

    private void disableAllFields()
    {
        timeSpentBG.gameObject.SetActive(false);
        enableInputField(description, false);
        enableInputField(ratingProgress, false);
        enableInputField(playCount, false);
    }

    private void enableInputField(InputField inputField, bool enable)
    {
        // Hides the field's background image together with disabling input, so a locked field
        // looks like plain text.
        inputField.image.enabled = enable;
        inputField.interactable = enable;
    }

    private void setHomeworkItemView(int type)
    {
        itemType = type;
        ABFeatures abFeatures = GlobalData.Instance.GetStoredSocketMessage<ABFeatures>();
        int totalItems = abFeatures.homeworkItemList.Count;
        for (int i = 0; i < totalItems; i++)
        {
            // Takes the first matching entry in the homeworkItemList from ABFeatures for this
            // type.
            if (itemType == abFeatures.homeworkItemList[i].type)
            {
                currentItemInfo = abFeatures.homeworkItemList[i];
                break;
            }
        }

        itemName.text = currentItemInfo.label;

        // Every holder is assumed to be as wide as timeSpentHolder.
        float objectSize = timeSpentHolder.sizeDelta.x;
        float containerSize = mySize.sizeDelta.x;

        List<RectTransform> holders = new List<RectTransform>();
        holders.Add(timeSpentHolder);
        if (currentItemInfo.hasRating)
        {
            holders.Add(ratingProgressHolder);
            ratingProgressHolder.gameObject.SetActive(true);
        }
        else
        {
            ratingProgressHolder.gameObject.SetActive(false);
        }

        if (currentItemInfo.hasCount)
        {
            holders.Add(playCountHolder);
            playCountHolder.gameObject.SetActive(true);
        }
        else
        {
            playCountHolder.gameObject.SetActive(false);
        }

        int totalHolders = holders.Count;
        // Spaces n holders with n+1 equal gaps. With a container of 600, holders of 100 and n = 3,
        // gap = 75, and the x values are -175, 0 and 175. The values are symmetric about zero, so
        // they are measured from the container's centre.
        float gap = (containerSize - totalHolders * objectSize) / (totalHolders + 1);
        for (int i = 0; i < totalHolders; i++)
        {
            ViewUtils.SetXPos(holders[i], (gap + objectSize) * (i + 1) - objectSize * 0.5f - containerSize * 0.5f);
        }
    }

    public void OnDescriptionClick()
    {
        AudioObject.Instance.PlayButtonClick();
        // Passes a synthetic click to the InputField, so tapping the wider row area behaves like
        // tapping the field itself.
        description.OnPointerClick(new PointerEventData(eventSystem));
    }

    public void OnOnlineTimeSpentClick()
    {
        AudioObject.Instance.PlayButtonClick();
        Toast.Instance.ShowToast("Time Spent on " + itemName.text + "\nin Chess Era: " + timeSpent.text, 3);
    }

    public void OnOnlineRatingProgressClick()
    {
        AudioObject.Instance.PlayButtonClick();
        Toast.Instance.ShowToast("Rating Progress of " + itemName.text + "\nin Chess Era: " + ratingProgress.text, 3);
    }

    public void OnOnlinePlayCountClick()
    {
        AudioObject.Instance.PlayButtonClick();
        Toast.Instance.ShowToast("Played " + playCount.text + " " + itemName.text + " in Chess Era", 3);
    }

    public void OnOfflineTimeSpentClick()
    {
        if (timeSpentBG.gameObject.activeSelf)
        {
            AudioObject.Instance.PlayButtonClick();
            TimeSelectionPopup timePanel =
                PrefabHandler.Instance.getNewPrefab<TimeSelectionPopup>(PopupLayer.Instance.Layer2, true);
            // Pre-fills the picker from the label. "01h 30m" gives "01" and "30", and a single
            // token such as "45m" gives minutes only.
            string[] time = timeSpent.text.Split(' ');
            string hours = "00";
            string minutes = "00";
            if (time.Length > 1)
            {
                hours = time[0].Substring(0, time[0].IndexOf("h"));
                minutes = time[1].Substring(0, time[1].IndexOf("m"));
            }
            else
            {
                minutes = time[0].Substring(0, time[0].IndexOf("m"));
            }

            timePanel.SetData(hours, minutes, "Select Time Spent", "Okay", () =>
            {
                // Writes back in the "Hh Mm" form that getTimeSpent expects.
                timeSpent.text = timePanel.Hour + "h " + timePanel.Minutes + "m";
                timePanel.hidePopup();
            });
            timePanel.showPopup();
        }
    }

    public void OnOfflineRatingProgressClick()
    {
        AudioObject.Instance.PlayButtonClick();
        ratingProgress.OnPointerClick(new PointerEventData(eventSystem));
    }

    public void OnOfflinePlayCountClick()
    {
        AudioObject.Instance.PlayButtonClick();
        playCount.OnPointerClick(new PointerEventData(eventSystem));
    }

    public HomeworkStatisticsItem StatisticsItem =>
        new HomeworkStatisticsItem()
        {
            type = itemType,
            remarks = description.text,
            timeSpent = getTimeSpent(timeSpent.text),
            rating = parseIntOrZero(ratingProgress.text),
            count = parseIntOrZero(playCount.text)
        };

    /// <summary>
    /// Empty or non-numeric text, such as a cleared field, counts as 0.
    /// </summary>
    private static int parseIntOrZero(string text)
    {
        int value;
        return int.TryParse(text, out value) ? value : 0;
    }

    private long getTimeSpent(string timeText)
    {
        string[] time = timeText.Split(' ');
        int totalHours = 0;
        int totalMinutes = 0;
        if (time.Length > 1)
        {
            totalHours = int.Parse(time[0].Substring(0, time[0].IndexOf("h")));
            totalMinutes = int.Parse(time[1].Substring(0, time[1].IndexOf("m")));
        }
        else
        {
            totalMinutes = int.Parse(time[0].Substring(0, time[0].IndexOf("m")));
        }

        // "01h 30m" becomes 3600000 + 1800000 = 5400000 ms. The long literals make the arithmetic
        // 64-bit.
        return totalHours * 3600000L + totalMinutes * 60000L;
    }
}
