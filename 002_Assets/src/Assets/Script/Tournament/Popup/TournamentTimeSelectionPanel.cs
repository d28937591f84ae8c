/*
 * Lets the player pick a time control with snap scrollers. The first scroller chooses the type
 * (daily, live or custom), and its scroll position slides three value panels up and down so the
 * matching one is in view. Awake creates the scrollers, and SetData must then fill the value lists
 * from the game type's sub-variations and the server's game times. Every selection change goes
 * through onTimeSelectionChange. It maps the shown label back to a duration, increment and
 * sub-variation by walking the data in the same order the lists were built. The result is stored
 * for the public properties and the label is passed to the callback.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using CommonLib;
using System.Collections.Generic;

public class TournamentTimeSelectionPanel : MonoBehaviour {
    [SerializeField]
    private RectTransform timeTypeScrollParent;

    [SerializeField]
    private RectTransform liveChessScrollParent;

    [SerializeField]
    private RectTransform dailyChessScrollParent;

    [SerializeField]
    private RectTransform customChessScrollParent;

    [SerializeField]
    private RectTransform liveChessPanel;

    [SerializeField]
    private RectTransform dailyChessPanel;

    [SerializeField]
    private RectTransform customChessPanel;

    [SerializeField]
    private Transform timeTypeScrollHolder;

    [SerializeField]
    private Transform timeValueScrollHolder;

    /// <summary>
    /// All five scrollers are created in Awake. The two custom scrollers share one parent and are
    /// placed side by side at the end of SetData.
    /// </summary>
    SnapScroller timeTypeScroller;
    SnapScroller liveChessScroller;
    SnapScroller dailyChessScroller;
    SnapScroller customDurationScroller;
    SnapScroller customIncrementScroller;

    /// <summary>
    /// Base vertical positions of the value panels: daily one panel height above centre, live at
    /// centre and custom one height below.
    /// </summary>
    private float timePanelHeight;
    private float liveChessYPos;
    private float dailyChessYPos;
    private float customChessYPos;
    private const string MIN = " min";
    private const string SEC = " sec";

    /// <summary>
    /// selectedTimeTypeIndex is an index into this list and is switched on against the
    /// Constants.TimeType cases. The scroll mapping in Start also shows the first entry at position
    /// 0 and the last at 1, so reordering this list changes which panel each label brings up.
    /// </summary>
    List<string> timeTypeList = new List<string>() { "Daily Chess", "Live Chess", "Custom Time" };
    List<string> liveTimeList = new List<string>();
    List<string> dailyTimeList = new List<string>();
    List<string> customDurationList = new List<string>();
    List<string> customIncrementList = new List<string>();

    string seletedTimeType = "";
    Messages.GameTypeData gameTypeData;
    List<Messages.GameTime> gameTimeList;
    /// <summary>
    /// Stays 0 until the type scroller reports a selection.
    /// </summary>
    int selectedTimeTypeIndex;

    long selectedDuration;
    long selectedIncrement;
    int selectedSubVariation;

    CommonUtils.GenericCallbackWithData onTimeChangeCallback;

    /// <summary>
    /// When daily games are enabled, the type scroller and the value scroller sit side by side.
    /// When they are not, the type scroller is pushed far left and the value scroller is centred.
    /// </summary>
    private void Awake () {
        Messages.ABFeatures abFeatures = GlobalData.Instance.GetStoredSocketMessage<Messages.ABFeatures>();
        if (abFeatures.dailyGameEnabled) {
            ViewUtils.SetXPos(timeTypeScrollHolder, -175);
            ViewUtils.SetXPos(timeValueScrollHolder, 125);
        } else {
            ViewUtils.SetXPos(timeTypeScrollHolder, -500);
            ViewUtils.SetXPos(timeValueScrollHolder, 0);
        }

        timePanelHeight = liveChessPanel.sizeDelta.y;
        dailyChessYPos = timePanelHeight;
        liveChessYPos = 0;
        customChessYPos = -timePanelHeight;
        
        // SetData uses the value scrollers, so it only works after Awake has run.
        timeTypeScroller = PrefabHandler.Instance.getNewPrefab<SnapScroller>(timeTypeScrollParent, true);
        liveChessScroller = PrefabHandler.Instance.getNewPrefab<SnapScroller>(liveChessScrollParent, true);
        dailyChessScroller = PrefabHandler.Instance.getNewPrefab<SnapScroller>(dailyChessScrollParent, true);
        customDurationScroller = PrefabHandler.Instance.getNewPrefab<SnapScroller>(customChessScrollParent, true);
        customIncrementScroller = PrefabHandler.Instance.getNewPrefab<SnapScroller>(customChessScrollParent, true);
    }

    void Start () {
        // The index is looked up again from the label rather than taken from selectedIndex, so it
        // always matches the position in timeTypeList.
        timeTypeScroller.SetData(timeTypeList, delegate (string selectedItem, int selectedIndex) {
            seletedTimeType = selectedItem;
            selectedTimeTypeIndex = timeTypeList.IndexOf(seletedTimeType);
            onTimeSelectionChange();
        },
        delegate (object scrollPosition) {
            // Positions within 0.03 of either end snap to exactly 0 or 1, so a panel settles fully
            // centred.
            float scrollPosFloat = (float)scrollPosition;
            if (scrollPosFloat < 0.03f) {
                scrollPosFloat = 0;
            } else if (scrollPosFloat > 0.97f) {
                scrollPosFloat = 1;
            }

            // Maps 0..1 to -height..+height. At 0 the daily panel is at 0 and in view, at 0.5 the
            // live panel is, and at 1 the custom panel (base -height plus height) is.
            scrollPosFloat = ((scrollPosFloat * 2) - 1) * timePanelHeight;

            float liveChessPosY = liveChessYPos + scrollPosFloat;
            float dailyChessPosY = dailyChessYPos + scrollPosFloat;
            float customChessPosY = customChessYPos + scrollPosFloat;

            ViewUtils.SetYPos(liveChessPanel, liveChessPosY);
            ViewUtils.SetYPos(dailyChessPanel, dailyChessPosY);
            ViewUtils.SetYPos(customChessPanel, customChessPosY);

            // A panel stays active only while it lies within 95% of a panel height of centre. At
            // 0.25, daily sits at +0.5h and live at -0.5h, so both show during the slide.
            float bound = timePanelHeight * 0.95f;
            liveChessPanel.gameObject.SetActive(liveChessPosY > -bound && liveChessPosY < bound);
            dailyChessPanel.gameObject.SetActive(dailyChessPosY > -bound && dailyChessPosY < bound);
            customChessPanel.gameObject.SetActive(customChessPosY > -bound && customChessPosY < bound);
        }, timeTypeScrollParent.sizeDelta.x);
    }

    /// <summary>
    /// Values in milliseconds. They stay 0 until a selection has been handled.
    /// </summary>
    public long SelectedDuration {
        get {
            return selectedDuration;
        }
    }

    public long SelectedIncrement {
        get {
            return selectedIncrement;
        }
    }

    public int SelectedSubVariation {
        get {
            return selectedSubVariation;
        }
    }

    /// <summary>
    /// Live and daily labels are built by looping over sub-variations, then game times, then
    /// duration index. handleTimeSelection repeats exactly this order, so a label's index can be
    /// turned back into its data. incrementList is read at the same index as durationList.
    /// </summary>
    public void SetData(Messages.GameTypeData gameTypeData, List<Messages.GameTime> gameTimeList, CommonUtils.GenericCallbackWithData timeChangeCallback) {
        this.gameTypeData = gameTypeData;
        this.gameTimeList = gameTimeList;
        onTimeChangeCallback = timeChangeCallback;

        List<int> gameSubVariationList = this.gameTypeData.gameSubVariationList;
        int gameSubVariationListCount = gameSubVariationList.Count;
        int gameTimeListCount = this.gameTimeList.Count;
        
        // Clearing first keeps repeated calls from adding duplicate labels.
        liveTimeList.Clear();
        dailyTimeList.Clear();
        customDurationList.Clear();
        customIncrementList.Clear();

        for (int i = 0; i < gameSubVariationListCount; i++) {
            int currentGameSubVariation = gameSubVariationList[i];
            for (int j = 0; j < gameTimeListCount; j++) {
                Messages.GameTime gameTime = this.gameTimeList[j];
                if (gameTime.gameSubVariation == currentGameSubVariation) {
                    int durationCount = gameTime.durationList.Count;
                    for (int k = 0; k < durationCount; k++) {
                        long duration = gameTime.durationList[k];
                        long increment = gameTime.incrementList[k];
                        string stringTemp = "";
                        if (currentGameSubVariation == (int)Messages.MessageDataConstants.GameSubVariation.DailyChess) {
                            // Daily durations go from milliseconds to whole days with truncation,
                            // so 1.5 days shows as "1 Day".
                            duration = duration / 1000 / 86400;
                            stringTemp = duration + " Day" + (duration > 1 ? "s" : "");
                            dailyTimeList.Add(stringTemp);
                        } else {
                            // Other durations become whole minutes and increments whole seconds.
                            // 180000 ms with a 2000 ms increment gives "3 mins | 2 sec".
                            duration = duration / 1000 / 60;
                            stringTemp = duration + MIN + (duration > 1 ? "s" : "");
                            if (increment > 0) {
                                stringTemp += " | " + (increment / 1000) + SEC;
                            }
                            liveTimeList.Add(stringTemp);
                        }
                    }
                }
            }
        }

        int customDurationMin, customDurationMax, customIncrementMin, customIncrementMax;
        // Game type 1 offers 1–60 minutes and 0–60 seconds; any other type offers 15–120 minutes
        // and 10–120 seconds. "s" is added only above 1, so the labels read "1 min" and "0 sec".
        if (this.gameTypeData.gameType == 1) {
            customDurationMin = 1;
            customIncrementMin = 0;
            customDurationMax = customIncrementMax = 60;
        } else {
            customDurationMin = 15;
            customIncrementMin = 10;
            customDurationMax = customIncrementMax = 120;
        }
        for (int i = customDurationMin; i <= customDurationMax; i++) {
            customDurationList.Add(i + MIN + (i > 1 ? "s" : ""));
        }
        for (int i = customIncrementMin; i <= customIncrementMax; i++) {
            customIncrementList.Add(i + SEC + (i > 1 ? "s" : ""));
        }

        // Every value scroller's change runs the whole recomputation, whatever type is selected.
        liveChessScroller.SetData(liveTimeList, delegate (string selectedItem, int selectedIndex) {
            onTimeSelectionChange();
        }, null, liveChessScrollParent.sizeDelta.x);
        dailyChessScroller.SetData(dailyTimeList, delegate (string selectedItem, int selectedIndex) {
            onTimeSelectionChange();
        }, null, dailyChessScrollParent.sizeDelta.x);

        customDurationScroller.SetData(customDurationList, delegate (string selectedItem, int selectedIndex) {
            onTimeSelectionChange();
        }, null, 150);
        customIncrementScroller.SetData(customIncrementList, delegate (string selectedItem, int selectedIndex) {
            onTimeSelectionChange();
        }, null, 150);

        ViewUtils.SetXPos(customDurationScroller.transform, -70);
        ViewUtils.SetXPos(customIncrementScroller.transform, 70);
    }

    /// <summary>
    /// Recomputes the selection when the panel is shown, so the callback receives the current
    /// choice.
    /// </summary>
    public void ShowingView() {
        onTimeSelectionChange();
    }

    void onTimeSelectionChange() {
        switch (selectedTimeTypeIndex) {
            case Constants.TimeType.DAILY:
                // If SelectedItem is not in the list the index is -1. handleTimeSelection then
                // finds nothing, keeps the previous values and does not call the callback.
                int selectedTimeIndex = dailyTimeList.IndexOf(dailyChessScroller.SelectedItem);
                
                handleTimeSelection(selectedTimeIndex, dailyChessScroller.SelectedItem, true);
                break;
            case Constants.TimeType.LIVE:
                selectedTimeIndex = liveTimeList.IndexOf(liveChessScroller.SelectedItem);
                
                handleTimeSelection(selectedTimeIndex, liveChessScroller.SelectedItem, false);
                break;
            case Constants.TimeType.CUSTOM:
                handleCustomTimeSelection();
                break;
        }
    }

    /// <summary>
    /// Counts entries in SetData's order, skipping sub-variations of the other kind. Daily entries
    /// went only into dailyTimeList and the rest only into liveTimeList, so this filtered count
    /// lines up with the index in the chosen list. With duplicate labels, IndexOf has already
    /// picked the first one.
    /// </summary>
    void handleTimeSelection(int selectedTimeIndex, string selectedTimeText, bool isDailyChess) {
        int currentTimeIndex = 0;
        List<int> gameSubVariationList = gameTypeData.gameSubVariationList;
        int gameSubVariationListCount = gameSubVariationList.Count;
        int gameTimeListCount = gameTimeList.Count;
        for (int i = 0; i < gameSubVariationListCount; i++) {
            int currentGameSubVariation = gameSubVariationList[i];
            if (isDailyChess && currentGameSubVariation != (int)Messages.MessageDataConstants.GameSubVariation.DailyChess) {
                continue;
            } else if (!isDailyChess && currentGameSubVariation == (int)Messages.MessageDataConstants.GameSubVariation.DailyChess) {
                continue;
            }
            for (int j = 0; j < gameTimeListCount; j++) {
                Messages.GameTime gameTime = gameTimeList[j];
                if (gameTime.gameSubVariation == currentGameSubVariation) {
                    int durationCount = gameTime.durationList.Count;
                    for (int k = 0; k < durationCount; k++) {
                        if (currentTimeIndex == selectedTimeIndex) {
                            selectedDuration = gameTime.durationList[k];
                            selectedIncrement = gameTime.incrementList[k];
                            selectedSubVariation = currentGameSubVariation;
							
                            if (onTimeChangeCallback != null) {
                                onTimeChangeCallback(selectedTimeText);
                            }
                            return;
                        }
                        currentTimeIndex++;
                    }
                }
            }
        }
    }

    void handleCustomTimeSelection() {
        string selectedDurationText = customDurationScroller.SelectedItem;
        string selectedIncrementText = customIncrementScroller.SelectedItem;

        // Takes the number in front of " min" or " sec". "45 mins" gives 45, which is 2700000 ms,
        // and "10 secs" gives 10000 ms.
        int indexOfMin = selectedDurationText.IndexOf(MIN, System.StringComparison.CurrentCulture);
        int indexOfsec = selectedIncrementText.IndexOf(SEC, System.StringComparison.CurrentCulture);

        selectedDuration = int.Parse(selectedDurationText.Substring(0, indexOfMin)) * 60000L;
        selectedIncrement = int.Parse(selectedIncrementText.Substring(0, indexOfsec)) * 1000;

        // Sub-variation comes from the total duration: up to 5 min gives 1, up to 10 min gives 2,
        // under 60 min gives 3, under one day gives 4, and anything longer is daily chess. 45
        // minutes gives 3, and the largest custom value, 120 minutes, gives 4.
        if (selectedDuration <= 300000) {
            selectedSubVariation = 1;
        } else if (selectedDuration <= 600000) {
            selectedSubVariation = 2;
        } else if (selectedDuration < 3600000) {
            selectedSubVariation = 3;
        } else if (selectedDuration < 86400000) {
            selectedSubVariation = 4;
        } else {
            selectedSubVariation = (int)Messages.MessageDataConstants.GameSubVariation.DailyChess;
        }

        if (onTimeChangeCallback != null) {
            // The label reported back matches the live list format, for example "45 mins | 10
            // secs". When the increment is zero, only the duration is shown.
            string sel = selectedDurationText;
            if (selectedIncrement > 0) {
                sel += " | " + selectedIncrementText;
            }
            onTimeChangeCallback(sel);
        }
    }
}
