/*
 * Lets the user pick a time control in two steps: a type scroller chooses between daily, live and
 * custom modes, and its scroll position slides three stacked panels so the matching one is shown.
 * SetData turns the GameTime entries into display strings for the daily and live scrollers, and
 * builds fixed minute and second ranges for the two custom scrollers. Any selection change runs
 * onTimeSelectionChange, which maps the chosen text back to a duration, an increment and a
 * sub-variation, then calls the owner's callback. The owner reads the results through the three
 * properties. SetData has to run before a selection is handled, because the handlers read
 * gameTypeData and gameTimeList.
 */
using CommonLib;
using Messages;
using System;
using System.Collections.Generic;
using UnityEngine;

public class TimeSelectionPanel : MonoBehaviour
{
    [SerializeField] RectTransform timeTypeScrollParent;
    [SerializeField] RectTransform liveChessScrollParent;
    [SerializeField] RectTransform dailyChessScrollParent;
    [SerializeField] RectTransform customChessScrollParent;

    [SerializeField] RectTransform liveChessPanel;
    [SerializeField] RectTransform dailyChessPanel;
    [SerializeField] RectTransform customChessPanel;

    [SerializeField] Transform timeTypeScrollHolder;
    [SerializeField] Transform timeValueScrollHolder;

    /// <summary>
    /// Five scrollers are created in Awake. The custom duration and increment scrollers share one
    /// parent and are spread apart at the end of SetData.
    /// </summary>
    SnapScroller timeTypeScroller;
    SnapScroller liveChessScroller;
    SnapScroller dailyChessScroller;
    SnapScroller customDurationScroller;
    SnapScroller customIncrementScroller;

    /// <summary>
    /// Panel height, and each panel's resting Y when the live panel is centred: daily sits one
    /// height above it and custom one height below.
    /// </summary>
    private float timePanelHeight;
    private float liveChessYPos;
    private float dailyChessYPos;
    private float customChessYPos;

    /// <summary>
    /// Order matters here: the index into this list is what onTimeSelectionChange switches on (0
    /// daily, 1 live, 2 custom), and it matches the top-to-bottom order of the stacked panels.
    /// </summary>
    private List<string> timeTypeList = new List<string> { "Daily Chess", "Live Chess", "Custom Time" };
    private List<string> liveTimeList = new List<string>();
    private List<string> dailyTimeList = new List<string>();
    private List<string> customDurationList = new List<string>();
    private List<string> customIncrementList = new List<string>();
    private string seletedTimeType = "";

    private const string MIN = " min";
    private const string SEC = " sec";

    private GameTypeData gameTypeData;
    private List<GameTime> gameTimeList;
    /// <summary>
    /// Stays 0 until the type scroller reports a selection, so the handlers treat the daily mode as
    /// chosen by default.
    /// </summary>
    private int selectedTimeTypeIndex;
    /// <summary>
    /// Both values are in milliseconds, copied from a GameTime entry or parsed from the custom
    /// scrollers.
    /// </summary>
    private long selectedDuration;
    private long selectedIncrement;
    private int selectedSubVariation;
    private CommonUtils.GenericCallbackWithData onTimeChangeCallback;

    private void Awake()
    {
        // With the daily game feature on, the type and value holders use one pair of X positions;
        // otherwise they use another fixed pair.
        if(GlobalData.Instance.GetStoredSocketMessage<ABFeatures>().dailyGameEnabled)
        {
            ViewUtils.SetXPos(timeTypeScrollHolder, -175);
            ViewUtils.SetXPos(timeValueScrollHolder, 125);
        }
        else
        {
            ViewUtils.SetXPos(timeTypeScrollHolder, -500);
            ViewUtils.SetXPos(timeValueScrollHolder, 0);
        }

        // The live panel's height is used as the height of all three stacked panels.
        timePanelHeight = liveChessPanel.sizeDelta.y;
        dailyChessYPos = timePanelHeight;
        liveChessYPos = 0;
        customChessYPos = -timePanelHeight;

        // Start and SetData both use these scrollers, so they are created here first.
        timeTypeScroller = PrefabHandler.Instance.getNewPrefab<SnapScroller>(timeTypeScrollParent);
        liveChessScroller = PrefabHandler.Instance.getNewPrefab<SnapScroller>(liveChessScrollParent);
        dailyChessScroller = PrefabHandler.Instance.getNewPrefab<SnapScroller>(dailyChessScrollParent);
        customDurationScroller = PrefabHandler.Instance.getNewPrefab<SnapScroller>(customChessScrollParent);
        customIncrementScroller = PrefabHandler.Instance.getNewPrefab<SnapScroller>(customChessScrollParent);
    }

    private void Start()
    {
        timeTypeScroller.SetData(timeTypeList, (selectedItem, selectedIndex)=> {
            seletedTimeType = selectedItem;
            // Store the index rather than the text, because onTimeSelectionChange switches on the
            // index.
            selectedTimeTypeIndex = timeTypeList.IndexOf(seletedTimeType);
            onTimeSelectionChange();
        }, (scrollPosition)=> {
            float sp = (float)scrollPosition;
            // Positions within 0.03 of either end snap to that end, so the outer panel comes to
            // rest exactly at centre.
            if (sp < 0.03f) sp = 0; else if (sp > 0.97f) sp = 1;
            // Maps 0..1 to an offset from -height to +height. At 0 the offset is -height, so daily
            // (resting at +height) lands on 0 and is centred. At 0.5 live is centred, and at 1
            // custom is centred.
            sp = (sp * 2 - 1) * timePanelHeight;

            float liveChessPos = liveChessYPos + sp;
            float dailyChessPos = dailyChessYPos + sp;
            float customChessPos = customChessYPos + sp;

            ViewUtils.SetYPos(liveChessPanel, liveChessPos);
            ViewUtils.SetYPos(dailyChessPanel, dailyChessPos );
            ViewUtils.SetYPos(customChessPanel, customChessPos);

            // A panel stays active only while it is within 95 percent of one height from centre.
            // Example: at position 0.5 with height 100, live at 0 stays active, while daily at 100
            // and custom at -100 are hidden.
            float panelActiveHeight = timePanelHeight * 0.95f; 
            liveChessPanel.gameObject.SetActive(liveChessPos > -panelActiveHeight && liveChessPos < panelActiveHeight);
            dailyChessPanel.gameObject.SetActive(dailyChessPos > -panelActiveHeight && dailyChessPos < panelActiveHeight);
            customChessPanel.gameObject.SetActive(customChessPos > -panelActiveHeight && customChessPos < panelActiveHeight);

        }, timeTypeScrollParent.sizeDelta.x);
    }

    /// <summary>
    /// Clears and rebuilds all four value lists and rebinds every value scroller, so it can be
    /// called again when the game type changes.
    /// </summary>
    public void SetData(GameTypeData gameTypeData, List<GameTime> gameTimeList, CommonUtils.GenericCallbackWithData timeChangeCallback)
    {
        this.gameTypeData = gameTypeData;
        this.gameTimeList = gameTimeList;
        onTimeChangeCallback = timeChangeCallback;

        List<int> subvariationList = this.gameTypeData.gameSubVariationList;
        int variationCount = subvariationList.Count;
        int gameTimeCount = this.gameTimeList.Count;
        liveTimeList.Clear();
        dailyTimeList.Clear();
        customDurationList.Clear(); 
        customIncrementList.Clear();
        
        // Entries are added in order of sub-variation, then GameTime, then duration index.
        // handleTimeSelection walks the same order to turn a list index back into an entry, so the
        // two loops have to stay in step.
        for(int i = 0; i < variationCount; i++)
        {
            int variation = subvariationList[i];
            for (int j = 0; j < gameTimeCount; j++)
            {
                GameTime gameTime = this.gameTimeList[j];
                if (gameTime.gameSubVariation == variation)
                {
                    int count = gameTime.durationList.Count;
                    for (int k = 0; k < count; k++)
                    {
                        long duration = gameTime.durationList[k];
                        // Increments are read at the same index as durations, so each
                        // incrementList needs at least as many items as its durationList.
                        long increment = gameTime.incrementList[k];
                        string gameTimeText = "";

                        // Sub-variation 5 is shown in days and goes to the daily list. Example:
                        // 172800000 ms becomes 172800 s, then 2, giving "2 Days".
                        if (variation == 5)
                        {
                            duration /= 1000;
                            duration /= 86400;
                            gameTimeText = duration + " Day" + (duration > 1 ? "s" : "");
                            dailyTimeList.Add(gameTimeText);
                        }
                        else
                        {
                            // All other sub-variations are shown in minutes, and integer division
                            // drops any remainder. Example: 300000 ms with an increment of 2000
                            // gives "5 mins | 2 sec".
                            duration /= 1000;
                            duration /= 60;
                            gameTimeText = duration + MIN + (duration > 1 ? "s" : "");
                            if (increment > 0)
                            {
                                gameTimeText += " | " + increment / 1000 + SEC;
                            }

                            liveTimeList.Add(gameTimeText);
                        }
                    }
                }
            }
        }

        int minDuration;
        int maxDuration;
        int minIncrement;
        int maxIncrement;
        // Game type 1 offers 1 to 60 minutes and 0 to 60 seconds. Any other type offers 15 to 120
        // minutes and 10 to 120 seconds.
        if (this.gameTypeData.gameType == 1)
        {
            minIncrement = 0;
            maxIncrement = 60;
            minDuration = 1;
            maxDuration = 60;
        }
        else
        {
            minIncrement = 10;
            maxIncrement = 120;
            minDuration = 15;
            maxDuration = 120;
        }

        // Each text starts with the number followed by MIN or SEC, which handleCustomTimeSelection
        // relies on when it parses the text back.
        for (int i = minDuration; i <= maxDuration; i++)
        {
            customDurationList.Add(i + MIN + (i > 1 ? "s" : ""));
        }

        for (int i = minIncrement; i <= maxIncrement; i++)
        {
            customIncrementList.Add(i + SEC + (i > 1 ? "s" : ""));
        }

        // A value scroller only signals that something changed; onTimeSelectionChange then reads
        // the selected text back from the scroller itself.
        liveChessScroller.SetData(liveTimeList, (selectedItem, selectedIndex) =>
        {
            onTimeSelectionChange();
        }, null, liveChessScrollParent.sizeDelta.x);

        dailyChessScroller.SetData(dailyTimeList, (selectedItem, selectedIndex) =>
        {
            onTimeSelectionChange();
        }, null, dailyChessScrollParent.sizeDelta.x);

        customDurationScroller.SetData(customDurationList, (selectedItem, selectedIndex) =>
        {
            onTimeSelectionChange();
        }, null, 150);

        customIncrementScroller.SetData(customIncrementList, (selectedItem, selectedIndex) =>
        {
            onTimeSelectionChange();
        }, null, 150);

        // The two custom scrollers share a parent, so they are moved apart to sit side by side.
        ViewUtils.SetXPos(customDurationScroller.transform, -70);
        ViewUtils.SetXPos(customIncrementScroller.transform, 70);
    }

    /// <summary>
    /// Re-runs the selection handling, so the callback fires for whatever is currently selected.
    /// </summary>
    public void ShowingView()
    {
        onTimeSelectionChange();
    }

    private void onTimeSelectionChange()
    {
        // Any index outside 0 to 2 does nothing.
        switch (selectedTimeTypeIndex)
        {
            case 0:
                // IndexOf returns the first matching text, so two entries with identical display
                // text both resolve to the first one.
                handleTimeSelection(dailyTimeList.IndexOf(dailyChessScroller.SelectedItem), dailyChessScroller.SelectedItem, true);
                break;
            case 1:
                handleTimeSelection(liveTimeList.IndexOf(liveChessScroller.SelectedItem), liveChessScroller.SelectedItem, false);
                break;
            case 2:
                handleCustomTimeSelection();
                break;
        }
    }

    /// <summary>
    /// Counts the entries of one mode in the order SetData listed them until the count reaches
    /// selectedTimeIndex, then stores that entry's values. An index of -1 never matches, so the
    /// stored values and the callback are left untouched.
    /// </summary>
    private void handleTimeSelection(int selectedTimeIndex, string selectedTimeText, bool isDailyChess)
    {
        int timeCount = 0;
        List<int> subvariationList = gameTypeData.gameSubVariationList;
        int variationCount = subvariationList.Count;
        int gameTimeCount = gameTimeList.Count;

        for (int i = 0; i < variationCount; i++)
        {
            int variation = subvariationList[i];
            // Keeps only sub-variation 5 for daily and skips it for live, mirroring the list
            // SetData put each entry in.
            if(isDailyChess && variation != 5)
            {
                continue;
            }
            else if(!isDailyChess && variation == 5)
            {
                continue;
            }

            for (int j = 0; j < gameTimeCount; j++)
            {
                GameTime gameTime = gameTimeList[j];
                if (gameTime.gameSubVariation == variation)
                {
                    int count = gameTime.durationList.Count;
                    for (int k = 0; k < count; k++)
                    {
                        if (timeCount == selectedTimeIndex)
                        {
                            selectedDuration = gameTime.durationList[k];
                            selectedIncrement = gameTime.incrementList[k];
                            selectedSubVariation = variation;
                            onTimeChangeCallback?.Invoke(selectedTimeText);
                            // Stops at the first match so that later entries cannot overwrite it.
                            return;
                        }
                        ++timeCount;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Parses the two custom texts back to milliseconds and derives the sub-variation from the
    /// duration.
    /// </summary>
    private void handleCustomTimeSelection()
    {
        string seletedDurationText = customDurationScroller.SelectedItem;
        string seletedIncrementText = customIncrementScroller.SelectedItem;

        // The number always comes before " min" or " sec", and IndexOf also finds these inside the
        // plurals " mins" and " secs".
        int minIndex = seletedDurationText.IndexOf(MIN, StringComparison.CurrentCulture);
        int secIndex = seletedIncrementText.IndexOf(SEC, StringComparison.CurrentCulture);

        // Example: "15 mins" gives 15, then 15 * 60 * 1000 = 900000 ms. The product is computed as
        // an int, and the 120-minute maximum keeps it far below overflow.
        selectedDuration = (long)(int.Parse(seletedDurationText.Substring(0, minIndex)) * 60 * 1000);
        selectedIncrement = int.Parse(seletedIncrementText.Substring(0, secIndex)) * 1000;

        // Up to 5 minutes gives 1, up to 10 minutes 2, under an hour 3, under a day 4, and a day
        // or more 5. Example: 900000 ms is 15 minutes, which gives 3.
        if (selectedDuration <= 300000)
        {
            selectedSubVariation = 1;
        }
        else if (selectedDuration <= 600000)
        {
            selectedSubVariation = 2;
        }
        else if (selectedDuration < 3600000)
        {
            selectedSubVariation = 3;
        }
        else if (selectedDuration < 86400000)   //1 Day
        {
            selectedSubVariation = 4;
        }
        else
        {
            selectedSubVariation = 5;
        }

        if(onTimeChangeCallback != null)
        {
            string displayText = seletedDurationText;

            // The increment part is appended only when it is above zero, matching the format of
            // the live list.
            if (selectedIncrement > 0)
            {
                displayText += " | " + seletedIncrementText;
            }
            onTimeChangeCallback(displayText);
        }
    }

    /// <summary>
    /// The owner reads these inside its change callback; duration and increment are in
    /// milliseconds.
    /// </summary>
    public long SelectedDuration
    {
        get
        {
            return selectedDuration;
        }
    }

    public long SelectedIncrement
    {
        get
        {
            return selectedIncrement;
        }
    }

    public int SelectedSubVariation
    {
        get
        {
            return selectedSubVariation;
        }
    }
}
